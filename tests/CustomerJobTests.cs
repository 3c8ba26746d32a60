using Android.App;
using Android.Gms.Maps;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Droid.Activities;
using EldaTia.Server;
using Xunit;

namespace EldaTia.Tests;

/// <summary>
/// Customer and appointment jobs done on the phone as the organiser does them.
/// </summary>
public class CustomerJobTests
{
    static string Unique() => Guid.NewGuid().ToString("N").Substring(0, 6);
    static string Mobile() => "347" + Random.Shared.Next(1000000, 9999999);

    static void ClearErrors() { while (Device.Errors.TryDequeue(out _)) { } }

    /// <summary>The customer list loads all customers in the background when it opens; a search typed before that lands is overwritten by it.</summary>
    static void WaitPreloadedList() => Assert.True(Device.WaitFor(() => Device.FindView("listResults") is Android.Widget.ListView l && l.Count > 0));

    static void Home() => Phone.Home();

    /// <summary>A screen whose OnCreate threw (numeric resource ids) is closed, as Android closes a crashed screen.</summary>
    static void CloseCrashedScreen()
    {
        Device.Run(() => Device.CurrentActivity.Finish());
        Device.WaitIdle();
        ClearErrors();
    }

    /// <summary>A customer of the logged-in organiser already on the phone.</summary>
    static Cliente SavedCustomer(string cognome, string cellulare = null)
    {
        Home();
        var c = new Cliente { Nome = "Ada", Cognome = cognome, Sesso = "F", TipoCliente = "P", AnnoNascitaPresunto = 1980, Cellulare = cellulare, Citta = "Milano", Provincia = "MI", Lat = 45.47f, Lng = 9.19f };
        ApplicationDataContext.CtxV2Extender.ClienteRepo.Insert(c);
        return c;
    }

    static Newtonsoft.Json.Linq.JObject ServerRow(string table, Guid id)
    {
        lock (TestServer.Store.Gate)
            return TestServer.Store.Sync[table].TryGetValue(id, out var r) ? r.Data : null;
    }

    /// <summary>Home card "Nuovo appuntamento": the customer list (ChooseCliente) without the FAB.</summary>
    static void OpenCustomerChooser()
    {
        Home();
        ClearErrors();
        Device.Tap("calendario_card/Nuovo appuntamento");
        Assert.IsType<ChooseClienteActivity>(Device.CurrentActivity);
        WaitPreloadedList();
    }

    // The search box narrows the customer list to the matching customer.
    [Fact]
    public void BrowseCustomers_SearchNarrowsTheList()
    {
        var surname = "Srch" + Unique();
        SavedCustomer(surname);
        OpenCustomerChooser();

        Device.Type("editSearch", surname.ToLower());
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Ada " + surname)));
        var screen = Phone.Screen();
        Assert.DoesNotContain("Franca Galli", screen);
        Assert.Contains("listResults 1 rows", screen.Replace("ListView #", ""));
        Assert.Empty(Device.Errors);
    }

    // A new customer is saved on the phone, reaches the server by the sync that follows, and her detail opens.
    [Fact]
    public void CreateCustomer_SavedAndPushedToServer()
    {
        Home();
        ClearErrors();
        var surname = "Nuova" + Unique();
        var mobile = Mobile();
        Device.Tap("clienti_card/Nuovo cliente");
        Device.Tap("privateRadioButton");
        Device.Tap("womanRadioButton");
        Device.Type("addressNameEditText", "Zoe");
        Device.Type("addressSurnameEditText", surname);
        Device.Type("addressMobileEditText", mobile);
        Device.Type("addressEtaPresunta", "40");
        Device.PickMenu("action_save");

        Assert.Contains("Nuovo cliente creato", Phone.Screen());
        var saved = Assert.Single(ApplicationDataContext.CtxV2Extender.ClienteRepo.Search(surname));
        Assert.Equal("00100", saved.CodInc);
        Assert.Equal(DateTime.Now.Year - 40, saved.AnnoNascitaPresunto);
        // The detail screen is asked for; it cannot build its page (numeric layout id).
        Assert.IsType<ClienteDetailActivity>(Device.CurrentActivity);
        CloseCrashedScreen();

        // The save's own sync follows the geocoding (an address-less customer gets "no results").
        Assert.True(Device.WaitFor(() => ServerRow("CLIENTI", saved.Id) != null));
        Assert.Equal(mobile, (string)ServerRow("CLIENTI", saved.Id)["Cellulare"]);
        ClearErrors();
    }

    // Without the required fields nothing is saved and the form says so.
    [Fact]
    public void CreateCustomer_RequiredFieldsMissing_Refused()
    {
        Home();
        ClearErrors();
        var surname = "Manca" + Unique();
        Device.Tap("clienti_card/Nuovo cliente");
        Device.Type("addressSurnameEditText", surname);
        Device.PickMenu("action_save");

        var screen = Phone.Screen();
        Assert.IsType<CreateEditClienteActivity>(Device.CurrentActivity);
        Assert.Contains("error", screen);
        Assert.DoesNotContain("Nuovo cliente creato", screen);
        Assert.Empty(ApplicationDataContext.CtxV2Extender.ClienteRepo.Search(surname));
        Assert.Empty(Device.Errors);
        // Leaving the form asks to drop the changes.
        Device.Back();
        Device.AnswerDialog("positive");
    }

    // A phone contact whose number is already a customer opens her in edit mode.
    [Fact]
    public void EditCustomer_FromPhoneContact_UpdatedAndPushed()
    {
        var surname = "Edit" + Unique();
        var mobile = Mobile();
        var cliente = SavedCustomer(surname, mobile);
        Device.AddContact("Ada " + surname, mobile);
        OpenCustomerChooser();

        Device.Tap("buttonContactsSearch");
        Device.Pick("Ada " + surname);
        Assert.IsType<CreateEditClienteActivity>(Device.CurrentActivity);
        Assert.Contains(surname, Phone.Screen());

        Device.Type("addressEmailEditText", surname.ToLower() + "@example.com");
        Device.PickMenu("action_save");

        Assert.Contains("aggiornat", Phone.Screen());
        Assert.Equal(surname.ToLower() + "@example.com", ApplicationDataContext.CtxV2Extender.ClienteRepo.Get(cliente.Id).Email);
        Assert.True(Device.WaitFor(() => (string)ServerRow("CLIENTI", cliente.Id)?["Email"] == surname.ToLower() + "@example.com"));
        ClearErrors();
    }

    // The map shows the organiser's own pin and one pin per customer with a position.
    [Fact]
    public void CustomersMap_ShowsOwnAndCustomerPins()
    {
        var surname = "Mappa" + Unique();
        SavedCustomer(surname);
        OpenCustomerChooser();

        Device.PickMenu("menu_map");
        Assert.IsType<ClienteMapActivity>(Device.CurrentActivity);
        var map = Device.Run(() => Device.CurrentActivity is AndroidX.Fragment.App.FragmentActivity a ? a.SupportFragmentManager.Fragments.OfType<SupportMapFragment>().FirstOrDefault()?.Map : null);
        Assert.NotNull(map);
        Assert.Contains(map.Markers, m => m.Title == "IO");
        Assert.Contains(map.Markers, m => m.Title.Contains(surname));
        Assert.Empty(Device.Errors);
    }

    /// <summary>From the home card: pick Franca Galli and fill title, type and times of a new appointment.</summary>
    static void FillNewAppointment(string title, string start, string end)
    {
        OpenCustomerChooser();
        Device.TapItem("listResults", "Franca Galli");
        Assert.IsType<CreateEditAppuntamentoActivity>(Device.CurrentActivity);
        var day = DateTime.Today.AddDays(3).ToString("yyyy-MM-dd");
        Device.Type("appuntamentoDescrizioneEdit", title);
        Device.Type("appuntamentoTipoDropDown", "Appuntamento");
        Device.Tap("appuntamentoDataInizioEdit"); Device.AnswerDialog(day);
        Device.Tap("appuntamentoOraInizioEdit"); Device.AnswerDialog(start);
        Device.Tap("appuntamentoDataFineEdit"); Device.AnswerDialog(day);
        Device.Tap("appuntamentoOraFineEdit"); Device.AnswerDialog(end);
    }

    // The appointment is stored on the phone and on the server, with its reminder.
    [Fact]
    public void PlanAppointment_SavedLocallyAndOnServer()
    {
        var title = "Visita " + Unique();
        FillNewAppointment(title, "10:00", "11:00");
        Device.Type("appuntamentoReminderNotifica", "15 minuti prima");
        Device.PickMenu("save");

        Assert.Contains("Nuovo appuntamento creato", Phone.Screen());
        var saved = ApplicationDataContext.CtxV2Extender.AppuntamentoRepo.GetItems().Single(a => a.Titolo == title);
        Assert.Equal(Store.ClienteFranca, saved.ClienteId);
        Assert.Equal(DateTime.Today.AddDays(3).AddHours(10), saved.DataOraInizio);
        Assert.Equal(saved.DataOraInizio.Value.AddMinutes(-15), saved.DataReminder);
        Assert.True(Device.WaitFor(() => (string)ServerRow("APPUNTAMENTI", saved.Id)?["Titolo"] == title));
        // Afterwards the calendar is opened (it cannot build its action button).
        Assert.IsType<CalendarActivity>(Device.CurrentActivity);
        CloseCrashedScreen();
    }

    // An end before the start is refused.
    [Fact]
    public void PlanAppointment_EndBeforeStart_Refused()
    {
        var title = "Rifiutato " + Unique();
        FillNewAppointment(title, "10:00", "09:00");
        Device.PickMenu("save");

        Assert.Contains("Le date non sono valide", Phone.Screen());
        Assert.IsType<CreateEditAppuntamentoActivity>(Device.CurrentActivity);
        Assert.DoesNotContain(ApplicationDataContext.CtxV2Extender.AppuntamentoRepo.GetItems(), a => a.Titolo == title);
        Assert.Empty(Device.Errors);
    }

    /// <summary>Clienti card: search the customer by surname and open her detail.</summary>
    static void OpenCustomerDetail(string surname)
    {
        Home();
        ClearErrors();
        Device.Tap("clienti_card");
        WaitPreloadedList();
        Device.Type("editSearch", surname.ToLower());
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains(surname)));
        Device.TapItem("listResults", "0");
        Assert.IsType<ClienteDetailActivity>(Device.CurrentActivity);
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("clienteNameTextView \"Ada " + surname)));
    }

    // The tabs show the customer's local note and appointment, and Articoli her purchases from the server.
    [Fact]
    public void CustomerDetail_TabsFromLocalDataAndPurchasesFromServer()
    {
        var surname = "Det" + Unique();
        var cliente = SavedCustomer(surname, Mobile());
        var db = ApplicationDataContext.CtxV2Extender;
        db.ClienteNoteRepo.Insert(new ClienteNote { ClienteId = cliente.Id, Note = "Nota " + surname });
        var item = "Crema " + surname;
        lock (TestServer.Store.Gate)
            TestServer.Store.Acquisti.Add(Newtonsoft.Json.Linq.JObject.FromObject(new { ClienteId = cliente.Id, CodInc = "00100", PartyID = Guid.NewGuid(), PdcName = "Ada " + surname, PartyDate = DateTime.Today.AddDays(-2), ItemCode = "CR" + surname, ItemName = item, Qty = 2, PriceList = "A1" }));
        OpenCustomerDetail(surname);

        Assert.Contains(cliente.Cellulare, Phone.Screen());
        Device.TapItem("clienteTabLayout", "Note");
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Nota " + surname)));
        Device.TapItem("clienteTabLayout", "Articoli");
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains(item), 60000));
        Assert.Empty(Device.Errors);
    }

    // A note added from the detail's action button is stored for the customer and shown in the Note tab.
    [Fact]
    public void AddNote_SavedForTheCustomer()
    {
        var surname = "Nota" + Unique();
        var cliente = SavedCustomer(surname);
        OpenCustomerDetail(surname);

        Device.Tap("card_view");
        Device.Tap("Aggiungi nota");
        Assert.IsType<CreateEditClienteNoteActivity>(Device.CurrentActivity);
        Device.Type("detailsNoteEditText", "Richiamare " + surname);
        Device.PickMenu("action_save");

        var note = Assert.Single(ApplicationDataContext.CtxV2Extender.ClienteNoteRepo.GetItems(), n => n.ClienteId == cliente.Id);
        Assert.Contains("Richiamare " + surname, note.Note);
        Assert.IsType<ClienteDetailActivity>(Device.CurrentActivity);
        Device.TapItem("clienteTabLayout", "Note");
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Richiamare " + surname)));
        Assert.Empty(Device.Errors);
    }

    // The appointment opened from the customer's Appuntamenti tab is shown, and deleting it is confirmed locally and on the server.
    [Fact]
    public void AppointmentDetail_ShownAndDeleted()
    {
        var surname = "App" + Unique();
        var cliente = SavedCustomer(surname);
        var title = "Incontro " + surname;
        var app = new Appuntamento { ClienteId = cliente.Id, Titolo = title, DataOraInizio = DateTime.Today.AddDays(2).AddHours(9), DataOraFine = DateTime.Today.AddDays(2).AddHours(10), Tipologia = Store.TipoAppuntamento };
        ApplicationDataContext.CtxV2Extender.AppuntamentoRepo.Insert(app);
        Device.Tap("toolbar_syncIcon");
        Assert.True(Device.WaitFor(() => ServerRow("APPUNTAMENTI", app.Id) != null));
        OpenCustomerDetail(surname);

        Device.TapItem("clienteTabLayout", "Appuntamenti");
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains(title)));
        Device.TapItem("appuntamentiListView", "0");
        Assert.IsType<AppuntamentoDetailActivity>(Device.CurrentActivity);
        Assert.Contains(title, Phone.Screen());
        Device.Tap("deleteAppuntamentoButton");
        Device.AnswerDialog("Conferma");

        Assert.True(Device.WaitFor(() => ServerRow("APPUNTAMENTI", app.Id)?["Deleted"]?.Type is Newtonsoft.Json.Linq.JTokenType.String or Newtonsoft.Json.Linq.JTokenType.Date));
        Assert.NotNull(ApplicationDataContext.CtxV2Extender.AppuntamentoRepo.GetItems().Single(a => a.Id == app.Id).Deleted);
        Assert.IsNotType<AppuntamentoDetailActivity>(Device.CurrentActivity);
        Assert.Empty(Device.Errors);
    }

    // A long press on a relation and the confirmation remove it.
    [Fact]
    public void RemoveRelation_AfterConfirmation()
    {
        var tag = Unique();
        var other = SavedCustomer("Ex" + tag);
        var cliente = SavedCustomer("Tolta" + tag);
        var db = ApplicationDataContext.CtxV2Extender;
        db.ClienteRelazioneRepo.Insert(new ClienteRelazione { ClienteId = other.Id, ClientePadreId = cliente.Id, TipoRelazioneId = db.TipoRelazioneClienteRepo.GetValidItems().First().Id });
        OpenCustomerDetail("Tolta" + tag);

        Device.TapItem("clienteTabLayout", "Relazioni");
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Ex" + tag)));
        Device.LongTapItem("relazioniList", "0");
        Device.AnswerDialog("positive");

        Assert.DoesNotContain(db.ClienteRelazioneRepo.GetClienteRelations(cliente), r => r.ClienteRelazioneId == other.Id);
        Assert.True(Device.WaitFor(() => !Phone.Screen().Contains("Ex" + tag)));
        Assert.Empty(Device.Errors);
    }

    // A note opened from the Note tab is edited, then a long press deletes it.
    [Fact]
    public void EditThenDeleteNote()
    {
        var surname = "Modn" + Unique();
        var cliente = SavedCustomer(surname);
        var db = ApplicationDataContext.CtxV2Extender;
        var note = new ClienteNote { ClienteId = cliente.Id, Note = "Prima " + surname };
        db.ClienteNoteRepo.Insert(note);
        OpenCustomerDetail(surname);

        Device.TapItem("clienteTabLayout", "Note");
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Prima " + surname)));
        Device.TapItem("clienteNoteList", "0");
        Assert.IsType<CreateEditClienteNoteActivity>(Device.CurrentActivity);
        Device.Type("detailsNoteEditText", "Dopo " + surname);
        Device.PickMenu("action_save");
        Assert.Equal("Dopo " + surname, db.ClienteNoteRepo.Get(note.Id).Note);

        Assert.IsType<ClienteDetailActivity>(Device.CurrentActivity);
        Device.TapItem("clienteTabLayout", "Note");
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Dopo " + surname)));
        Device.LongTapItem("clienteNoteList", "0");
        Device.AnswerDialog("positive");
        Assert.NotNull(db.ClienteNoteRepo.Get(note.Id).Deleted);
        Assert.Empty(Device.Errors);
    }

    // An appointment opened from the customer's detail is edited; the phone and the server get the new title.
    [Fact]
    public void EditAppointment_UpdatedLocallyAndOnServer()
    {
        var surname = "Mod" + Unique();
        var cliente = SavedCustomer(surname);
        var app = new Appuntamento { ClienteId = cliente.Id, Titolo = "Prima " + surname, DataOraInizio = DateTime.Today.AddDays(4).AddHours(15), DataOraFine = DateTime.Today.AddDays(4).AddHours(16), Tipologia = Store.TipoAppuntamento };
        ApplicationDataContext.CtxV2Extender.AppuntamentoRepo.Insert(app);
        Device.Tap("toolbar_syncIcon");
        Assert.True(Device.WaitFor(() => ServerRow("APPUNTAMENTI", app.Id) != null));
        OpenCustomerDetail(surname);

        Device.TapItem("clienteTabLayout", "Appuntamenti");
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Prima " + surname)));
        Device.TapItem("appuntamentiListView", "0");
        Device.PickMenu("action_edit_app");
        Assert.IsType<CreateEditAppuntamentoActivity>(Device.CurrentActivity);
        Device.Type("appuntamentoDescrizioneEdit", "Dopo " + surname);
        Device.PickMenu("save");

        Assert.Equal("Dopo " + surname, ApplicationDataContext.CtxV2Extender.AppuntamentoRepo.GetItems().Single(a => a.Id == app.Id).Titolo);
        Assert.True(Device.WaitFor(() => (string)ServerRow("APPUNTAMENTI", app.Id)?["Titolo"] == "Dopo " + surname));
        Assert.Empty(Device.Errors);
    }

    // A customer with no links is deleted after the confirmation.
    [Fact]
    public void DeleteCustomer_WithoutLinks_SoftDeleted()
    {
        var surname = "Canc" + Unique();
        var cliente = SavedCustomer(surname);
        OpenCustomerDetail(surname);

        Device.Tap("card_view");
        Device.Tap("Elimina cliente");
        Device.AnswerDialog("Procedi");

        Assert.Empty(ApplicationDataContext.CtxV2Extender.ClienteRepo.Search(surname));
        Assert.IsNotType<ClienteDetailActivity>(Device.CurrentActivity);
        Assert.Empty(Device.Errors);
    }

    // From the detail's action button another customer is picked and linked; the Relazioni tab lists her.
    [Fact]
    public void LinkRelatedCustomer_RelationSaved()
    {
        var tag = Unique();
        var other = SavedCustomer("Amica" + tag);
        var cliente = SavedCustomer("Padre" + tag);
        OpenCustomerDetail("Padre" + tag);

        Device.Tap("card_view");
        Device.Tap("Aggiungi relazione");
        Assert.IsType<AddRelationsActivity>(Device.CurrentActivity);
        Device.Type("addRelazioniSearchText", "Amica" + tag);
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Amica" + tag)), Phone.Screen());
        Device.TapItem("addRelazioniList", "0");

        var db = ApplicationDataContext.CtxV2Extender;
        Assert.Contains(db.ClienteRelazioneRepo.GetClienteRelations(cliente), r => r.ClienteRelazioneId == other.Id);
        Device.Back();
        Assert.IsType<ClienteDetailActivity>(Device.CurrentActivity);
        Device.TapItem("clienteTabLayout", "Relazioni");
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Amica" + tag)));
        Assert.Empty(Device.Errors);
    }

    // The calendar card opens the server's calendar page in the web view.
    [Fact]
    public void BrowseCalendar_LoadsTheCalendarPage()
    {
        Home();
        ClearErrors();
        Device.Tap("calendario_card");
        Assert.IsType<CalendarActivity>(Device.CurrentActivity);
        // The page loads once the screen's connection check (a thread-pool task) has answered.
        var web = AccountJobTests.Page();
        Assert.StartsWith(TestServer.BaseUrl.TrimEnd('/') + "/web/calendar", web.Url);
        Device.Run(() => Device.CurrentActivity.Finish());
    }

    // The advanced search with a 2 km distance filter brings back to the list only the customers near the phone (Milan).
    [Fact]
    public void AdvancedSearch_DistanceFilterNarrowsTheList()
    {
        Home();
        ClearErrors();
        Device.Tap("clienti_card");
        WaitPreloadedList();

        Device.PickMenu("menu_add_client");
        Assert.IsType<AdvancedSearchActivity>(Device.CurrentActivity);
        Device.Type("distanceSeekBar", "1");
        Assert.Contains("2", ((Android.Widget.TextView)Device.FindView("distanceSeekValueTextView")).Text);
        Device.Tap("resultCountButton");

        Assert.True(Device.WaitFor(() => Device.CurrentActivity is ChooseClienteActivity && Phone.Screen().Contains("Franca Galli")), Phone.Screen());
        var screen = Phone.Screen();
        Assert.DoesNotContain("Elena Ferri", screen);
        Assert.DoesNotContain("Giulia Conti", screen);
        Assert.Empty(Device.Errors);
    }

    // A new customer's address is geocoded (the map service answers from its town), her position reaches the
    // server with her, and she has a pin on the map.
    [Fact]
    public void CreateCustomer_GeocodedToHerTown_PushedAndOnTheMap()
    {
        Home();
        ClearErrors();
        var surname = "Geo" + Unique();
        Device.Tap("clienti_card/Nuovo cliente");
        Device.Tap("privateRadioButton");
        Device.Tap("womanRadioButton");
        Device.Type("addressNameEditText", "Ada");
        Device.Type("addressSurnameEditText", surname);
        Device.Type("addressMobileEditText", Mobile());
        Device.Type("addressEtaPresunta", "40");
        Device.Type("addressAddressEditText", "Via Italia 5");
        Device.Type("addressZipEditText", "20900");
        Device.Type("addressCityEditText", "Monza");
        Device.Type("addressProvinceEditText", "MB");
        Device.PickMenu("action_save");
        CloseCrashedScreen();

        var id = Assert.Single(ApplicationDataContext.CtxV2Extender.ClienteRepo.Search(surname)).Id;
        Assert.True(Device.WaitFor(() => (double?)ServerRow("CLIENTI", id)?["Lat"] is double lat && Math.Abs(lat - 45.5839) < 0.001));
        var saved = ApplicationDataContext.CtxV2Extender.ClienteRepo.Get(id);
        Assert.Equal(45.5839, saved.Lat.Value, 3);
        Assert.Equal(9.2735, saved.Lng.Value, 3);

        OpenCustomerChooser();
        Device.PickMenu("menu_map");
        var map = Device.Run(() => Device.CurrentActivity is AndroidX.Fragment.App.FragmentActivity a ? a.SupportFragmentManager.Fragments.OfType<SupportMapFragment>().FirstOrDefault()?.Map : null);
        var pin = Assert.Single(map.Markers, m => m.Title.Contains(surname));
        Assert.Equal(45.5839, pin.Position.Latitude, 3);
        Assert.Empty(Device.Errors);
    }

    // The product picked in the advanced search (sent as CodArt) brings back only the customers who bought it.
    [Fact]
    public void AdvancedSearch_ProductFilter_OnlyItsBuyers()
    {
        var acquisto = Newtonsoft.Json.Linq.JObject.FromObject(new { ClienteId = Store.ClienteFranca, CodInc = "00100", PartyID = Guid.NewGuid(), PdcName = "Franca Galli", PartyDate = DateTime.Today.AddDays(-3), ItemCode = "CR100", ItemName = "Crema viso idratante", Qty = 1, PriceList = "A1" });
        lock (TestServer.Store.Gate)
            TestServer.Store.Acquisti.Add(acquisto);
        try
        {
            Home();
            ClearErrors();
            Device.Tap("clienti_card");
            WaitPreloadedList();
            Device.PickMenu("menu_add_client");
            Assert.True(Device.WaitFor(() => ((Android.Widget.TextView)Device.FindView("prodottiTextView")).Hint.StartsWith("Click")));
            Device.Tap("prodottiTextView");
            Device.TapItem("listView", "CR100 - Crema viso idratante");
            Device.Tap("resultCountButton");

            Assert.True(Device.WaitFor(() => Device.CurrentActivity is ChooseClienteActivity && Phone.Screen().Contains("Franca Galli")), Phone.Screen());
            Assert.Contains("listResults 1 rows", Phone.Screen().Replace("ListView #", ""));
            Assert.Empty(Device.Errors);
        }
        finally
        {
            lock (TestServer.Store.Gate)
                TestServer.Store.Acquisti.Remove(acquisto);
        }
    }
}
