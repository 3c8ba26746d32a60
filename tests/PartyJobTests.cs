using Android.App;
using Android.Webkit;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Droid.Activities;
using EldaTia.App.Droid.Src.Utilities;
using EldaTia.Server;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EldaTia.Tests;

/// <summary>
/// Party, order, route and special-sale jobs done on the phone as the organiser does them.
/// </summary>
public class PartyJobTests
{
    static string Unique() => Guid.NewGuid().ToString("N").Substring(0, 6);
    static void ClearErrors() { while (Device.Errors.TryDequeue(out _)) { } }

    /// <summary>Phone.Home, first answering any alert left open (e.g. the "data not synced for long" reminder).</summary>
    static void Home()
    {
        for (int i = 0; i < 10 && !(Device.CurrentActivity is MainJust && Device.TopDialog == null); i++)
            if (Device.TopDialog != null) Device.AnswerDialog("positive"); else Device.Back();
        Phone.Home();
    }
    static EldaTia.App.Core.Repositories.IDB Db => ApplicationDataContext.CtxV2Extender;

    /// <summary>A customer of the logged-in organiser already on the phone.</summary>
    static Cliente SavedCustomer(string cognome)
    {
        Home();
        var c = new Cliente { Nome = "Ada", Cognome = cognome, Sesso = "F", TipoCliente = "P", AnnoNascitaPresunto = 1980, Citta = "Milano", Provincia = "MI" };
        Db.ClienteRepo.Insert(c);
        return c;
    }

    /// <summary>A party already on the phone, its host as participant (with an order total).</summary>
    static Party SavedParty(Cliente host, string settimana, float totale = 0)
    {
        var p = new Party { ClienteId = host.Id, Settimana = settimana, DataOraInizio = DateTime.Today.AddHours(17), Luogo = "Casa " + host.Cognome };
        Db.PartyRepo.Insert(p);
        Db.PartyPartecipanteRepo.Insert(new PartyPartecipante { PartyId = p.Id, ClienteId = host.Id, TotalOrder = totale });
        return p;
    }

    /// <summary>Home → Party list → the party's detail (current week).</summary>
    static void OpenPartyDetail(Party p, string host)
    {
        Home();
        ClearErrors();
        Device.Tap("party_card");
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains(host), 60000), Phone.Screen());
        Device.TapItem("listview_partiesList", host);
        Assert.IsType<PartyDetailActivity>(Device.CurrentActivity);
    }

    /// <summary>Picks a customer in the ChooseCliente list by searching her surname.</summary>
    static void ChooseCustomer(string surname)
    {
        Assert.IsType<ChooseClienteActivity>(Device.CurrentActivity);
        Device.Type("editSearch", surname.ToLower());
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains(surname), 60000), Phone.Screen());
        Device.TapItem("listResults", surname);
    }

    static void PickFab(string action)
    {
        Device.Tap("card_view");
        Device.Tap(action);
    }

    /// <summary>Answers the dialog while the server holds every request for up to 5 s: the answer must not wait for the server.</summary>
    static void AnswerWhileServerWaits(string answer)
    {
        using var held = new ManualResetEventSlim();
        using var release = new ManualResetEventSlim();
        var server = new Thread(() => { lock (TestServer.Store.Gate) { held.Set(); release.Wait(5000); } });
        server.Start();
        held.Wait();
        var answering = System.Diagnostics.Stopwatch.StartNew();
        Device.AnswerDialog(answer);
        var answered = answering.ElapsedMilliseconds;
        release.Set();
        server.Join();
        Assert.True(answered < 4000, answered + " ms");
    }

    static string Week() => Device.Run(() => ((Android.Widget.TextView)Device.FindView("currentWeekText")).Text);

    /// <summary>On the party list, taps the back arrow, at most taps times, until the given week is shown; each tap waits for the label to change.</summary>
    static void TapPreviousWeekUntil(string week, int taps)
    {
        for (int i = 0; i < taps && Week() != "Settimana " + week; i++)
        {
            var shown = Week();
            Device.Tap("previous_week_button");
            Assert.True(Device.WaitFor(() => Week() != shown), shown);
        }
    }

    /// <summary>The web page on screen: its view and the bridge the page talks to.</summary>
    static (WebView view, JavaScriptInterface page) WebPage(string id)
    {
        var view = (WebView)Device.FindView(id);
        Assert.True(Device.WaitFor(() => view.Url != null));
        return (view, (JavaScriptInterface)view.JavascriptInterfaces["AppHandler"]);
    }

    static JObject ServerRow(string table, Guid id)
    {
        lock (TestServer.Store.Gate)
            return TestServer.Store.Sync[table].TryGetValue(id, out var r) ? r.Data : null;
    }

    // The list shows the current week's parties and summary; the back arrow goes to an older week.
    [Fact]
    public void BrowseParties_ByWeek()
    {
        var now = SavedCustomer("Wk" + Unique());
        var old = SavedCustomer("Wk" + Unique());
        var lastWeek = Store.WeekCode(DateTime.Today.AddDays(-7));
        SavedParty(now, "CURRENT", 30);
        SavedParty(old, lastWeek, 12);
        Home();
        ClearErrors();

        Device.Tap("party_card");
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains(now.Cognome), 60000), Phone.Screen());
        var screen = Phone.Screen();
        Assert.Contains("Settimana corrente", screen);
        Assert.DoesNotContain(old.Cognome, screen);
        var current = Db.PartyRepo.GetItemsBySettimana("CURRENT").ToList();
        Assert.Contains($"#numberPartyText \"{current.Count}\"", screen);

        TapPreviousWeekUntil(lastWeek, 10);
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains(old.Cognome)), Phone.Screen());
        screen = Phone.Screen();
        Assert.Contains("Settimana " + lastWeek, screen);
        Assert.DoesNotContain(now.Cognome, screen);
        Assert.Empty(Device.Errors);
    }

    // A new party for a chosen host, date and time: stored for week CURRENT with the host as participant, its detail opens.
    [Fact]
    public void CreateParty_StoredWithHostAsParticipant()
    {
        var host = SavedCustomer("Host" + Unique());
        Home();
        ClearErrors();

        Device.Tap("party_card/Nuovo party");
        ChooseCustomer(host.Cognome);
        Assert.IsType<CreateEditPartyActivity>(Device.CurrentActivity);
        Device.Tap("et_party_date");
        Device.AnswerDialog(DateTime.Today.ToString("yyyy-MM-dd"));
        Device.Tap("et_party_hour");
        Device.AnswerDialog("18:30");
        Device.Type("partyplace_edit_text", "Casa " + host.Cognome);
        Device.PickMenu("action_save");

        Assert.IsType<PartyDetailActivity>(Device.CurrentActivity);
        Assert.Contains("Nuovo party creato", Phone.Screen());
        var party = Assert.Single(Db.PartyRepo.GetItemsBySettimana("CURRENT"), p => p.ClienteId == host.Id);
        Assert.Equal(DateTime.Today.AddHours(18.5), party.DataOraInizio);
        Assert.Equal("Casa " + host.Cognome, party.Luogo);
        Assert.Equal(host.Id, Assert.Single(Db.PartyRepo.GetPartyPartecipantiWithRawQuery(party.Id)).ClienteId);
        Assert.Empty(Device.Errors);
    }

    // Without a start date the party is not saved.
    [Fact]
    public void CreateParty_WithoutStartDateRefused()
    {
        var host = SavedCustomer("NoDate" + Unique());
        Home();
        ClearErrors();

        Device.Tap("party_card/Nuovo party");
        ChooseCustomer(host.Cognome);
        Device.PickMenu("action_save");

        Assert.IsType<CreateEditPartyActivity>(Device.CurrentActivity);
        Assert.Contains("Controlla i campi prima di salvare", Phone.Screen());
        Assert.DoesNotContain(Db.PartyRepo.GetItemsBySettimana("CURRENT"), p => p.ClienteId == host.Id);
    }

    // Editing place and notes from the detail updates the stored party and the detail.
    [Fact]
    public void EditParty_PlaceAndNotesUpdated()
    {
        var host = SavedCustomer("Edit" + Unique());
        var party = SavedParty(host, "CURRENT");
        OpenPartyDetail(party, host.Cognome);

        Device.PickMenu("editPartyBtn");
        Assert.IsType<CreateEditPartyActivity>(Device.CurrentActivity);
        Device.Type("partyplace_edit_text", "Oratorio");
        Device.Type("partynote_edit_text", "Portare i campioni");
        Device.PickMenu("action_save");

        Assert.IsType<PartyDetailActivity>(Device.CurrentActivity);
        var saved = Db.PartyRepo.Get(party.Id);
        Assert.Equal("Oratorio", saved.Luogo);
        Assert.Equal("Portare i campioni", saved.Note);
        Assert.Equal(party.DataOraInizio, saved.DataOraInizio);
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("#placeEditText \"Oratorio\"")));
        Assert.Empty(Device.Errors);
    }

    // The detail shows the participants with their order totals; deleting the party removes it.
    [Fact]
    public void ViewAndDeleteParty()
    {
        var host = SavedCustomer("Del" + Unique());
        var party = SavedParty(host, "CURRENT", 25.5f);
        OpenPartyDetail(party, host.Cognome);
        var screen = Phone.Screen();
        Assert.Contains($"Ada {host.Cognome} | Padrona di casa", screen);
        Assert.Contains("Totale 25,5", screen);

        PickFab("Elimina party");
        Device.AnswerDialog("positive");

        Assert.IsType<PartiesActivity>(Device.CurrentActivity);
        Assert.Null(Db.PartyRepo.GetItemsBySettimana("CURRENT").FirstOrDefault(p => p.Id == party.Id));
        Assert.DoesNotContain(Db.PartyRepo.GetPartyPartecipati(host), p => p.Id == party.Id); // the host's Party tab
        Assert.Empty(Device.Errors);
    }

    // A chosen customer joins the party; choosing one already there adds no second row.
    [Fact]
    public void AddParticipant_DuplicateNotAdded()
    {
        var host = SavedCustomer("Add" + Unique());
        var guest = SavedCustomer("Guest" + Unique());
        var party = SavedParty(host, "CURRENT");
        OpenPartyDetail(party, host.Cognome);

        PickFab("Aggiungi partecipante");
        ChooseCustomer(guest.Cognome);
        Assert.IsType<PartyDetailActivity>(Device.CurrentActivity);
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Ada " + guest.Cognome)));
        Assert.Equal(2, Db.PartyRepo.GetPartyPartecipantiWithRawQuery(party.Id).Count());

        PickFab("Aggiungi partecipante");
        ChooseCustomer(guest.Cognome);
        // The "already a participant" info is raised while the detail is paused (its alert handler is off then), so it is not seen.
        Assert.IsType<PartyDetailActivity>(Device.CurrentActivity);
        Assert.Equal(2, Db.PartyRepo.GetPartyPartecipantiWithRawQuery(party.Id).Count());
        Assert.Empty(Device.Errors);
    }

    // A guest swiped open and removed, after the confirmation, leaves the party.
    [Fact]
    public void RemoveParticipant_BySwipe()
    {
        var host = SavedCustomer("Rem" + Unique());
        var guest = SavedCustomer("Guest" + Unique());
        var party = SavedParty(host, "CURRENT");
        Db.PartyPartecipanteRepo.Insert(new PartyPartecipante { PartyId = party.Id, ClienteId = guest.Id });
        OpenPartyDetail(party, host.Cognome);

        Device.Swipe("partecipantsList", guest.Cognome, "Elimina partecipante");
        Device.AnswerDialog("positive");
        Assert.DoesNotContain(Db.PartyRepo.GetPartyPartecipantiWithRawQuery(party.Id), p => p.ClienteId == guest.Id);
        Assert.True(Device.WaitFor(() => !Phone.Screen().Contains(guest.Cognome)));
        Assert.Empty(Device.Errors);
    }

    // The proposal page for a participant gets her data; the total it reports is kept on her; deleting the proposal clears it here and on the server.
    [Fact]
    public void OrderProposal_TotalKeptThenDeleted()
    {
        var host = SavedCustomer("Pdo" + Unique());
        var party = SavedParty(host, "CURRENT");
        OpenPartyDetail(party, host.Cognome);

        Device.TapItem("partecipantsList", host.Cognome);
        Assert.IsType<PropostaOrdineActivity>(Device.CurrentActivity);
        var (view, _) = WebPage("vistaWeb");
        Assert.Equal(TestServer.BaseUrl + "web/#/order-proposal", view.Url);
        Assert.Contains($"\"partyId\": \"{party.Id}\"", Device.Page("getAppData"));
        Assert.Contains($"\"idPartecipante\": \"{host.Id}\"", Device.Page("getAppData"));
        Device.Page("totalOrderRetrieved", "42.50");
        Device.Page("closeWebView");

        var row = Assert.Single(Db.PartyRepo.GetPartyPartecipantiWithRawQuery(party.Id));
        Assert.Equal(42.5f, row.TotalOrder);
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Totale 42,5")));

        Device.TapItem("partecipantsList", host.Cognome);
        WebPage("vistaWeb");
        Assert.NotNull(ServerRow("PARTY_PARTECIPANTI", row.Id));
        Device.PickMenu("action_delete_pdo");
        AnswerWhileServerWaits("positive");

        Assert.True(Device.WaitFor(() => Device.CurrentActivity is PartyDetailActivity));
        Assert.Equal(0f, Db.PartyPartecipanteRepo.Get(row.Id).TotalOrder);
        Assert.Equal(0f, (float)ServerRow("PARTY_PARTECIPANTI", row.Id)["TotalOrder"]);
        Assert.Empty(Device.Errors);
    }

    // The team-orders page is loaded with the group leader's data.
    [Fact]
    public void ConfirmTeamOrders_PageLoaded()
    {
        Home();
        ClearErrors();

        Device.Tap("orderConfirm_card");
        Assert.IsType<ConfermaOrdiniActivity>(Device.CurrentActivity);
        var (view, _) = WebPage("webViewPuro");
        Assert.Equal(TestServer.BaseUrl + "web/#/confirm-orders", view.Url);
        Assert.Contains("\"codInc\": \"00100\"", Device.Page("getAppData"));
        Device.Page("closeWebView");
        Assert.IsType<MainJust>(Device.CurrentActivity);
        Assert.Empty(Device.Errors);
    }

    static string Pezzi() => Device.Run(() => ((Android.Widget.TextView)Device.FindView("numero_quantita")).Text);

    // The special-sales list shows the open sales the server offers, with their weeks.
    [Fact]
    public void BrowseSpecialSales_ListFromServer()
    {
        Home();
        ClearErrors();

        Device.Tap("venditeSpeciali_card");
        Assert.IsType<SpecialSaleActivity>(Device.CurrentActivity);
        var w0 = Store.WeekMonday(DateTime.Today).ToString("dd/MM/yyyy");
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Crema mani alla calendula")), Phone.Screen());
        var screen = Phone.Screen();
        Assert.Contains("Promozione di stagione: crema mani", screen);
        Assert.Contains("Settimana: " + w0, screen);
        Assert.DoesNotContain("Set viaggio", screen); // closed on the server
        Assert.Empty(Device.Errors);
    }

    // Booking 3 pieces for a week, taking 1 away, then cancelling: the server's balance follows, the screen shows it.
    [Fact]
    public void SpecialSale_BookReduceCancel()
    {
        var w0 = Store.WeekMonday(DateTime.Today).ToString("dd/MM/yyyy");
        var key = ("00100", "VSP01", w0);
        lock (TestServer.Store.Gate) TestServer.Store.Prenotazioni.Remove(key);
        int Booked() { lock (TestServer.Store.Gate) return TestServer.Store.Prenotazioni.TryGetValue(key, out var n) ? n : 0; }
        Home();
        ClearErrors();

        Device.Tap("venditeSpeciali_card");
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Crema mani alla calendula")), Phone.Screen());
        Device.TapItem("special_sale_list", "Crema mani alla calendula");
        Assert.IsType<SpecialSaleDetailActivity>(Device.CurrentActivity);
        Device.Type("dateTimePickerHours", w0);
        Device.AnswerDialog("Scegli la settimana");

        Device.Tap("plus_button");
        Device.Type("dateTimePickerHours", "3");
        Device.AnswerDialog("Conferma");
        Assert.True(Device.WaitFor(() => Booked() == 3), "booked " + Booked());
        Assert.True(Device.WaitFor(() => Pezzi() == "3 pezzi"), Phone.Screen());

        Device.Tap("minus_button");
        Device.Type("dateTimePickerHours", "1");
        Device.AnswerDialog("Conferma");
        Assert.True(Device.WaitFor(() => Booked() == 2), "booked " + Booked());
        Assert.True(Device.WaitFor(() => Pezzi() == "2 pezzi"), Phone.Screen());

        Device.Tap("buttonAnnulla");
        Assert.True(Device.WaitFor(() => Booked() == 0), "booked " + Booked());
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Prenotazione annullata (2 pezzi)")), Phone.Screen());
        Assert.True(Device.WaitFor(() => Pezzi() == "0 pezzi"), Phone.Screen());
        Assert.Empty(Device.Errors);
    }

    static List<Tratta> ServerRoutes(string week)
    {
        lock (TestServer.Store.Gate)
            return TestServer.Store.Tratte.Where(t => t.CodAg == "00100" && t.Week == week).ToList();
    }

    static void ClearCurrentRoutes()
    {
        lock (TestServer.Store.Gate)
            TestServer.Store.Tratte.RemoveAll(t => t.CodAg == "00100" && t.Week == TestServer.Store.CurrentWeek);
    }

    // A route chosen for an associate and confirmed reaches the server for the current week.
    [Fact]
    public void AssignRoute_ConfirmedOnServer()
    {
        ClearCurrentRoutes();
        Home();
        ClearErrors();

        Device.Tap("orderConfirm_card/Tratte");
        Assert.IsType<TratteListActivity>(Device.CurrentActivity);
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("VERDI LUCIA")), Phone.Screen());
        Device.TapItem("listTratte", "VERDI LUCIA");
        Device.Tap("listSelectTratte/0/trattaButton"); // "Milano centro"
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Indirizzo: Milano centro")), Phone.Screen());
        Device.Tap("confirmTratte");
        if (Device.TopDialog != null) Device.AnswerDialog("positive");

        var week = TestServer.Store.CurrentWeek;
        Assert.True(Device.WaitFor(() => ServerRoutes(week).Any(t => t.Code == "00200")), Phone.Screen());
        Assert.Equal("MI01", ServerRoutes(week).Single(t => t.Code == "00200").AddressCode);
        Assert.Empty(Device.Errors);
    }

    // Copying last week's routes confirms them for the current week.
    [Fact]
    public void CopyRoutes_FromPreviousWeek()
    {
        ClearCurrentRoutes();
        var lastWeek = Store.WeekCode(DateTime.Today.AddDays(-7));
        Home();
        ClearErrors();

        Device.Tap("orderConfirm_card/Tratte");
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("VERDI LUCIA")), Phone.Screen());
        Device.Tap("copyTratte");
        Assert.IsType<TratteCopyActivity>(Device.CurrentActivity);
        Device.Tap(lastWeek.Substring(5));
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Indirizzo: Monza e Brianza")), Phone.Screen());
        Device.Tap("confirmTratte");
        if (Device.TopDialog != null) Device.AnswerDialog("positive");

        var week = TestServer.Store.CurrentWeek;
        Assert.True(Device.WaitFor(() => ServerRoutes(week).Count == 2), Phone.Screen());
        Assert.Equal("MB01", ServerRoutes(week).Single(t => t.Code == "00200").AddressCode);
        var altro = ServerRoutes(week).Single(t => t.Code == "00300");
        Assert.Equal(("ZZ/ALTRO", "Fiera di Rho"), (altro.AddressCode, altro.AddressNotes));
        Assert.Empty(Device.Errors);
    }

    // A new order from the home closes the week for the selected party: the page gets the parties and counts,
    // and when the page reports the week name the party takes it, here and on the server.
    [Fact]
    public void CloseWeek_PartyTakesWeekAndIsPushed()
    {
        var host = SavedCustomer("Close" + Unique());
        var party = SavedParty(host, "CURRENT", 18);
        Home();
        ClearErrors();

        // the order card's actions show once the home data has arrived
        Assert.True(Device.WaitFor(() => Device.FindView("order_card/Nuovo ordine") != null), Phone.Screen());
        Device.Tap("order_card/Nuovo ordine");
        Assert.IsType<PartiesActivity>(Device.CurrentActivity);
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains(host.Cognome), 60000), Phone.Screen());
        // every party starts selected: deselect all, then pick this one
        var deselectAll = Device.CurrentActivity.GetString(EldaTia.App.Droid.Resource.String.deselect_all);
        string Toggle() => Device.Run(() => ((Android.Widget.Button)Device.FindView("toggle_all_parties_button")).Text);
        Device.Tap("toggle_all_parties_button");
        if (Toggle() == deselectAll) Device.Tap("toggle_all_parties_button");
        Device.TapItem("listview_partiesList", host.Cognome);
        Device.Tap("sealOrderButton");

        Assert.IsType<ChiusuraSettimanaActivity>(Device.CurrentActivity);
        var (view, _) = WebPage("chiusuraWebview");
        Assert.Equal(TestServer.BaseUrl + "web/#/week-closing", view.Url);
        var data = JObject.Parse(Device.Page("getAppData"));
        Assert.Equal(party.Id, Assert.Single((JArray)data["partiesToClose"]).ToObject<Guid>());
        Assert.Equal(("JUST1", "00100"), ((string)data["codAzi"], (string)data["codInc"]));

        var week = TestServer.Store.CurrentWeek;
        Device.Page("weekNameRetrieved", week);
        Assert.Equal(week, Db.PartyRepo.Get(party.Id).Settimana);
        Assert.True(Device.WaitFor(() => (string)ServerRow("PARTY", party.Id)?["Settimana"] == week, 60000));
        Device.Page("closeOrderWebView", "true");
        Assert.Empty(Device.Errors);
    }

    // My orders list shows the server's orders with week, state and sales.
    [Fact]
    public void BrowseMyOrders_ListFromServer()
    {
        var week = "2001-" + Random.Shared.Next(10, 53);
        lock (TestServer.Store.Gate)
            if (!TestServer.Store.Ordini.Any(o => (string)o["CodInc"] == "00100" && (string)o["CodWeek"] == week))
                TestServer.Store.Ordini.Add(JObject.FromObject(new { ID = "o-00100-" + week, CodAzi = Store.Company, CodInc = "00100", CodWeek = week, OrderState = "C", NumParty = 2, NumPartyWeek1 = 2, NumPartyWeek2 = 0, NumAppointments = 3, NumPresence = 9, Sales = 215.5m, Motivation = "", IsStateVisible = true, IsLoadingRow = false }));
        Home();
        ClearErrors();

        Device.Tap("order_card");
        Assert.IsType<OrdersActivity>(Device.CurrentActivity);
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Settimana " + week)), Phone.Screen());
        var screen = Phone.Screen();
        Assert.Contains("215,5", screen);
        Assert.Empty(Device.Errors);
    }

    // A speed party near here: the nearby search finds the one customer at the phone's position, "Crea party" stores a party now at her city.
    [Fact]
    public void SpeedParty_NearbyHostParty()
    {
        Home();
        ClearErrors();
        int Parties() => Db.PartyRepo.GetItemsBySettimana("CURRENT").Count(p => p.ClienteId == Store.ClienteFranca);
        var before = Parties();

        Device.Tap("party_card/Party veloce");
        // one result: a dialog offers the party with her; several (customers without position from other tests): the list, nearest first
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is ChooseClienteActivity && (Device.TopDialog != null || Phone.Screen().Contains("Più lontano"))), Phone.Screen());
        if (Device.TopDialog != null)
        {
            Assert.Contains("Vuoi creare un party con Franca Galli?", Phone.Screen());
            Device.AnswerDialog("Crea party");
        }
        else
            Device.TapItem("listResults", "Franca Galli");

        Assert.True(Device.WaitFor(() => Parties() == before + 1), Phone.Screen());
        var party = Db.PartyRepo.GetItemsBySettimana("CURRENT").Where(p => p.ClienteId == Store.ClienteFranca).OrderBy(p => p.DataOraInizio).Last();
        Assert.Equal("Milano", party.Luogo);
        Assert.Equal(DateTime.Today, party.DataOraInizio?.Date);
        Assert.Empty(Device.Errors);
    }
    // An order opened from my orders: the week-closing page asks to delete it; once confirmed the server drops
    // the order and the page closes. Its address is the web view's base with the page's route.
    [Fact]
    public void DeleteOrder_FromWeekClosingPage()
    {
        var week = "2002-" + Random.Shared.Next(10, 53);
        var order = JObject.FromObject(new { ID = "o-00100-" + week, CodAzi = Store.Company, CodInc = "00100", CodWeek = week, OrderState = "B", NumParty = 1, NumPartyWeek1 = 1, NumPartyWeek2 = 0, NumAppointments = 0, NumPresence = 4, Sales = 80m, Motivation = "", IsStateVisible = true, IsLoadingRow = false });
        lock (TestServer.Store.Gate)
            TestServer.Store.Ordini.Add(order);
        Home();
        ClearErrors();

        Device.Tap("order_card");
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Settimana " + week)), Phone.Screen());
        Device.TapItem("orders_list", "Settimana " + week);
        Assert.IsType<ChiusuraSettimanaActivity>(Device.CurrentActivity);
        var (view, _) = WebPage("chiusuraWebview");
        Assert.Equal(TestServer.BaseUrl + "web/#/week-closing", view.Url);

        Device.Page("deleteOrder");
        Assert.True(Device.WaitFor(() => Device.TopDialog != null));
        // The phone is not held up while the server has not answered yet.
        AnswerWhileServerWaits("positive");
        Assert.True(Device.WaitFor(() => (string)order["OrderState"] == "A" && (decimal)order["Sales"] == 0m), Phone.Screen());
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is not ChiusuraSettimanaActivity));
    }

    // A week picked for a party is stored as the "yyyy-ww" code every week list uses.
    [Fact]
    public void EditParty_WeekPickedStoredAsWeekCode()
    {
        var host = SavedCustomer("Week" + Unique());
        var party = SavedParty(host, "CURRENT");
        OpenPartyDetail(party, host.Cognome);

        Device.PickMenu("editPartyBtn");
        Device.Tap("et_party_week");
        Device.Type("material_week_picker_week", "7");
        Device.AnswerDialog("positive");
        Device.PickMenu("action_save");

        Assert.True(Device.WaitFor(() => Db.PartyRepo.Get(party.Id).Settimana == DateTime.Today.Year + "-07"), Db.PartyRepo.Get(party.Id).Settimana);

        // The only party of the oldest week on the list moves to a week already there: back on the list, the
        // oldest week left is shown.
        var oldHost = SavedCustomer("Old" + Unique());
        SavedParty(oldHost, "2001-01");
        Home();
        ClearErrors();
        Device.Tap("party_card");
        TapPreviousWeekUntil("2001-01", 30);
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains(oldHost.Cognome)), Phone.Screen());
        Device.TapItem("listview_partiesList", oldHost.Cognome);
        Device.PickMenu("editPartyBtn");
        Device.Tap("et_party_week");
        Device.Type("material_week_picker_week", "7");
        Device.AnswerDialog("positive");
        Device.PickMenu("action_save");
        Device.Back();
        Assert.IsType<PartiesActivity>(Device.CurrentActivity);
        Assert.True(Device.WaitFor(() => Week() == "Settimana " + Db.PartyRepo.GetLastSettimane(0).Last()), Week());
        Assert.Empty(Device.Errors);

        // A party with no host (ClienteId not set) opens in the editor too, with a blank host.
        var hostless = new Party { Settimana = "CURRENT", DataOraInizio = DateTime.Today.AddHours(17), Luogo = "Senza padrona " + Unique() };
        Db.PartyRepo.Insert(hostless);
        OpenPartyDetail(hostless, hostless.Luogo);
        Device.PickMenu("editPartyBtn");
        Assert.IsType<CreateEditPartyActivity>(Device.CurrentActivity);
        Assert.Empty(Device.Errors);
    }

    // Picked in the nearby list, a host with a position but no address gets the address of the position (the map
    // service's nearest town), and the speed party takes that town as its place.
    [Fact]
    public void SpeedParty_PlaceFromThePosition()
    {
        Home();
        ClearErrors();
        Cliente Nearby()
        {
            var c = new Cliente { Nome = "Ada", Cognome = "Pos" + Unique(), Sesso = "F", TipoCliente = "P", AnnoNascitaPresunto = 1980, Lat = 45.6960f, Lng = 9.6690f };
            Db.ClienteRepo.Insert(c);
            lock (TestServer.Store.Gate)
            {
                var row = (JObject)TestServer.Store.Sync["CLIENTI"][Store.ClienteFranca].Data.DeepClone();
                row["Id"] = c.Id; row["Nome"] = c.Nome; row["Cognome"] = c.Cognome; row["Lat"] = c.Lat; row["Lng"] = c.Lng;
                row["Indirizzo"] = row["Cap"] = row["Localita"] = row["Provincia"] = null;
                TestServer.Store.PutSyncRow("CLIENTI", row);
            }
            return c;
        }
        var host = Nearby();
        Nearby();
        var before = Microsoft.Maui.Devices.Sensors.Geolocation.CurrentLocation;
        Microsoft.Maui.Devices.Sensors.Geolocation.CurrentLocation = new Microsoft.Maui.Devices.Sensors.Location(45.6960, 9.6690);
        try
        {
            Device.Tap("party_card/Party veloce");
            Assert.True(Device.WaitFor(() => Device.CurrentActivity is ChooseClienteActivity && Phone.Screen().Contains(host.Cognome)), Phone.Screen());
            Device.TapItem("listResults", host.Cognome);

            Assert.True(Device.WaitFor(() => Db.PartyRepo.GetItemsBySettimana("CURRENT").Any(p => p.ClienteId == host.Id)), Phone.Screen());
            Assert.Equal("Bergamo", Db.PartyRepo.GetItemsBySettimana("CURRENT").Single(p => p.ClienteId == host.Id).Luogo);
            var saved = Db.ClienteRepo.Get(host.Id);
            Assert.Equal(("Piazza Matteotti", "24121", "Bergamo", "BG"), (saved.Indirizzo, saved.Cap, saved.Citta, saved.Provincia));
            Assert.Empty(Device.Errors);
        }
        finally { Microsoft.Maui.Devices.Sensors.Geolocation.CurrentLocation = before; }
    }
}
