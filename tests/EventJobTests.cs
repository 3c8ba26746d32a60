/*
 * End-to-end xUnit tests for the events and recruitment screens, driven by taps, typing and dialog
 * answers on the emulated Android device. The checks read three things: the app's local database
 * through DBRepository, the in-process TestServer store, and the screen text. The navigation
 * helpers build on one another. HomeSynced makes sure the server's events are local, OpenEvents
 * and OpenEvent reach the list and detail screens, and Fab picks a speed-dial action. Every read
 * or change of the server store happens under TestServer.Store.Gate. Tests that change shared
 * state (routes, location, the user's level) put it back in a finally block.
 */
using System.Reflection;
using Android.App;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Activities;
using EldaTia.Server;
using Microsoft.Maui.Devices.Sensors;
using MvvmCross;
using Xunit;
using Xunit.Abstractions;

namespace EldaTia.Tests;

/// <summary>Events (organiser maria) and recruitments, driven on the stand-in phone.</summary>
public class EventJobTests
{
    private readonly ITestOutputHelper output;
    public EventJobTests(ITestOutputHelper output) { this.output = output; }

    /// <summary>
    /// The event type every created event uses. It is parsed again on each read. CreateEvent looks
    /// it up with First, so it throws if the synced types lack it.
    /// </summary>
    static Guid TipoRiunione => Guid.Parse("f1000000-0000-0000-0000-000000000001");

    /// <summary>Home, then the toolbar sync icon until the server's events are in the local database.</summary>
    static void HomeSynced()
    {
        Phone.Home();
        // Syncing is skipped when today's seeded event is already in the local database, so later
        // tests don't tap the sync icon again.
        if (DBRepository.DBEventoRepo.GetItem(Store.Company, Store.EventoOggi) == null)
        {
            Device.Tap("toolbar_syncIcon");
            // WaitFor returns false on timeout, so Assert.True turns a sync that never lands into
            // a failure.
            Assert.True(Device.WaitFor(() => DBRepository.DBEventoRepo.GetItem(Store.Company, Store.EventoOggi) != null));
            // Lets the UI settle after the sync before the caller taps anything else.
            Device.WaitIdle();
        }
    }

    static void OpenEvents()
    {
        Device.Tap("eventi_card");
        // The tap starts the activity asynchronously, so the helper polls for EventActivity before
        // returning.
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is EventActivity));
        Device.WaitIdle();
    }

    static void OpenEvent(string title)
    {
        OpenEvents();
        // Picks the row by its visible title, so titles must be unique in the list; that is why
        // the tests add random suffixes.
        Device.TapItem("list_view", title);
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is EventDetailActivity));
        Device.WaitIdle();
    }

    /// <summary>Opens the floating speed-dial and taps one of its actions.</summary>
    static void Fab(string action)
    {
        // The speed-dial must be opened first, because its actions are only reachable once it has
        // expanded.
        Device.Tap("fab_layout/card_view");
        Device.Tap(action);
    }

    /// <summary>A new event, created through the view model the app's navigation builds for "Nuovo evento".</summary>
    static (EventDetailEditViewModel vm, List<string> alerts) NewEventViewModel()
    {
        // Builds the view model from the IoC container. It then calls both Prepare overloads and
        // Initialize, in the same order the app's navigation uses.
        var vm = Mvx.IoCProvider.IoCConstruct<EventDetailEditViewModel>();
        vm.Prepare();
        // No item and an empty id in NEW mode: the view model starts a blank event.
        vm.Prepare(new EventDetailEditViewModel.Params(null, Guid.Empty, StaticConf.EntityEditPageMode.NEW));
        // Initialize is blocked on, so the type and hotel lists are loaded before the caller reads
        // them.
        vm.Initialize().Wait();
        var alerts = new List<string>();
        // Only the message text is kept. Callers join the messages with "|" and search for a
        // phrase.
        vm.OnAlertMessage += (title, message, type, d, t, x) => alerts.Add(message);
        // Activate and Refresh go through Device.Run, as SaveChanges does later.
        Device.Run(() => { vm.Activate(); vm.Refresh(); });
        return (vm, alerts);
    }

    static Evento CreateEvent(string title)
    {
        var (vm, alerts) = NewEventViewModel();
        Assert.NotEmpty(vm.EventsTypesList);
        vm.EventItem.TITOLO = title;
        // Three days ahead at 18:00. For example, a run on the 10th dates the event the 13th at
        // 18:00.
        vm.EventItem.DATA = DateTime.Today.AddDays(3).AddHours(18);
        // HotelsList is read just below, so it is reloaded first.
        vm.ReloadActiveHotelsList();
        vm.EventItem.COD_TIPO = vm.EventsTypesList.First(t => t.ID == TipoRiunione).ID;
        // HTL02 is the hotel the detail screen is expected to show as "Hotel Lago". First throws
        // if the list lacks it.
        vm.EventItem.COD_HOTEL = vm.HotelsList.First(h => h.COD_HOTEL == "HTL02").COD_HOTEL;
        Device.Run(vm.SaveChanges);
        // Success is recognised only by the alert text, matched without regard to case.
        Assert.Contains("Nuovo evento creato", string.Join("|", alerts), StringComparison.OrdinalIgnoreCase);
        // The event is re-read by the company and the id the save assigned. COD_EVENTO.Value
        // throws if no id was assigned.
        return DBRepository.DBEventoRepo.GetItem(vm.EventItem.COD_AZI, vm.EventItem.COD_EVENTO.Value);
    }

    static void DismissDialogs()
    {
        // Answers only the "non sincronizzati" notice, repeating while one is on top. Any other
        // dialog is left open for the test.
        while (Device.TopDialog != null && Phone.Screen().Contains("non sincronizzati"))
            Device.AnswerDialog("OK");
    }

    /// <summary>Holds a code in front of the open scanner's camera.</summary>
    static void Scan(string code) => Device.Scan(code);

    /// <summary>
    /// Loads every local participation and filters it in memory by event.
    /// </summary>
    static List<EventoPartecipanti> Partecipanti(Guid codEvento) =>
        DBRepository.DBEventoPartecipantiRepo.GetItems().Where(p => p.COD_EVENTO == codEvento).ToList();

    [Fact]
    public void BrowseEvents_ListsTheOrganisersEventsAndFiltersToLastMonth()
    {
        HomeSynced();
        OpenEvents();
        var screen = Phone.Screen();
        Assert.Contains("Riunione di oggi", screen);
        Assert.Contains("Riunione del mese", screen);
        Assert.Contains("Tutti gli eventi", screen);
        Device.Tap("fab_filter");
        Assert.Contains("Eventi in corso", Phone.Screen());
    }

    // Create (view model the navigation builds), view, send to the server
    [Fact]
    public void CreateEvent_ThenSendIt_ReachesTheServer()
    {
        HomeSynced();
        // Six hex digits from a fresh GUID make the title unique, so list and server lookups by
        // title can't match an earlier run.
        var title = "Evento " + Guid.NewGuid().ToString("N")[..6];
        var ev = CreateEvent(title);
        Assert.Equal("00100", ev.COD_AZ);
        // The event was only saved on the phone, so it has no server id yet.
        Assert.Null(ev.COD_EVENTO_SERVER);

        OpenEvent(title);
        // The detail screen may open with the unsynced-data notice over it.
        DismissDialogs();
        var screen = Phone.Screen();
        Assert.Contains("Hotel Lago", screen);
        Assert.Contains("Riunione di gruppo", screen);
        Fab("Invia invito");
        // The local event gets COD_EVENTO_SERVER only after the send returns, so this waits for
        // the round trip.
        Assert.True(Device.WaitFor(() => DBRepository.DBEventoRepo.GetItem(ev.COD_AZI, ev.COD_EVENTO.Value).COD_EVENTO_SERVER != null));
        // The server store is shared with the server's threads, so it is read under its Gate.
        lock (TestServer.Store.Gate)
            Assert.Contains(TestServer.Store.Eventi, e => (string)e["TITOLO"] == title && e["COD_EVENTO_SERVER"] != null);
    }

    // The default hotel requires notes
    [Fact]
    public void CreateEvent_AtTheDefaultHotelWithoutNotes_IsRefused()
    {
        HomeSynced();
        var (vm, alerts) = NewEventViewModel();
        vm.EventItem.TITOLO = "Evento " + Guid.NewGuid().ToString("N")[..6];
        vm.EventItem.DATA = DateTime.Today.AddDays(3).AddHours(18);
        vm.ReloadActiveHotelsList();
        vm.EventItem.COD_TIPO = TipoRiunione;
        // The server's default hotel, which refuses a save without notes.
        vm.EventItem.COD_HOTEL = TestServer.Store.DefaultHotel; // the default hotel (HomeData)
        Device.Run(vm.SaveChanges);
        Assert.Contains("Controlla i campi", string.Join("|", alerts));
        // The refusal must also leave nothing saved under that title.
        Assert.DoesNotContain(DBRepository.DBEventoRepo.GetAllItemsList(), e => e.TITOLO == vm.EventItem.TITOLO);
    }

    // Delete an unsynced event without participants
    [Fact]
    public void DeleteEvent_UnsyncedWithoutParticipants_RemovesIt()
    {
        HomeSynced();
        var title = "Evento " + Guid.NewGuid().ToString("N")[..6];
        var ev = CreateEvent(title);
        OpenEvent(title);
        DismissDialogs();
        Fab("Elimina evento");
        // Confirms the delete dialog with its "Elimina" button.
        Device.AnswerDialog("Elimina");
        Assert.True(Device.WaitFor(() => DBRepository.DBEventoRepo.GetItem(ev.COD_AZI, ev.COD_EVENTO.Value) == null));
    }

    [Fact]
    public void RefreshParticipants_ShowsTheServersCount()
    {
        HomeSynced();
        lock (TestServer.Store.Gate)
        {
            // Drops every server row for 00250, then adds exactly one for the upcoming event, so
            // reruns start from the same state.
            TestServer.Store.Partecipanti.RemoveAll(p => (string)p["COD_INC"] == "00250");
            TestServer.Store.Partecipanti.Add(Newtonsoft.Json.Linq.JObject.FromObject(new { COD_AZI = Store.Company, COD_EVENTO = Store.EventoFuturo, COD_INC = "00250", CREATO_IL = DateTime.Now, SINCRONIZZATO_IL = DateTime.Now, BARCODE_LETTO = "00250 GIALLI SARA", ULTIMA_LATITUDINE = 45.0, ULTIMA_LONGITUDINE = 9.0, REGISTRATION_TYPE = "QRE" }));
        }
        OpenEvent("Riunione del mese");
        DismissDialogs();
        // Tapping the count reloads the participants from the server. The wait ends once the added
        // row is local.
        Device.Tap("event_detail_partecipants_count_container");
        Assert.True(Device.WaitFor(() => Partecipanti(Store.EventoFuturo).Any(p => p.COD_INC == "00250")));
        Device.WaitIdle();
        int onServer;
        lock (TestServer.Store.Gate)
            onServer = TestServer.Store.Partecipanti.Count(p => (string)p["COD_EVENTO"] == Store.EventoFuturo.ToString());
        Assert.Equal(onServer.ToString(), ((Android.Widget.TextView)Device.FindView("n_number_label")).Text);
    }

    // A code of another company is refused
    [Fact]
    public void SelfRegisterByQr_OtherCompanyCode_IsRefused()
    {
        HomeSynced();
        // A fresh event id, so no participations for it can exist before the scan.
        var cod = Guid.NewGuid();
        OpenEvents();
        Fab("Scansiona");
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is ScannerQRActivity));
        Device.WaitIdle();
        // Only messages shown after this point count, so an older "Codice non valido" can't
        // satisfy the check.
        int shown = Device.Messages.Count;
        // Codes have the form company;event, as the good-code test uses. "ALTRA" is not the app's
        // company.
        Scan("ALTRA;" + cod);
        Assert.True(Device.WaitFor(() => Device.Messages.Skip(shown).Any(m => m.Text.Contains("Codice non valido"))),
            "no refusal; company code \"" + EldaTia.App.Core.AppManager.Instance.SyncPropertiesJust.CodAzienda + "\"");
        // A refused code must create no local participation.
        Assert.Empty(Partecipanti(cod));
    }

    static bool OnServer(Func<Newtonsoft.Json.Linq.JObject, bool> partecipante)
    {
        lock (TestServer.Store.Gate)
            return TestServer.Store.Partecipanti.Any(partecipante);
    }

    // The event screen, from the events list to the server
    [Fact]
    public void CreateEventOnItsScreen_AppearsInTheListAndReachesTheServer()
    {
        HomeSynced();
        var title = "Evento " + Guid.NewGuid().ToString("N")[..6];
        OpenEvents();
        Fab("Nuovo evento");
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is EventDetailEditActivity));
        Device.WaitIdle();
        // Two letters, short enough to trigger the title-length refusal.
        Device.Type("et_event_title", "AB");
        Device.PickMenu("action_save");
        // The screen text is passed as the failure message, to show what appeared instead.
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Il titolo è troppo corto")), Phone.Screen());
        DismissDialogs();
        // A refused save keeps the editor open.
        Assert.IsType<EventDetailEditActivity>(Device.CurrentActivity);
        Device.Type("et_event_title", title);
        Device.Tap("et_event_date");
        // Dates are answered as yyyy-MM-dd. Four days ahead distinguishes this event from
        // CreateEvent's three.
        Device.AnswerDialog(DateTime.Today.AddDays(4).ToString("yyyy-MM-dd"));
        Device.Tap("et_event_hour");
        Device.AnswerDialog("18:30");
        // Typing into a spinner selects the entry with that text.
        Device.Type("sp_event_type", "Riunione di gruppo");
        Device.Type("sp_event_hotel", "Hotel Lago");
        Device.PickMenu("action_save");
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is EventActivity));
        Assert.Contains(title, Phone.Screen());
        Device.TapItem("list_view", title);
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is EventDetailActivity));
        Device.WaitIdle();
        DismissDialogs();
        Fab("Invia invito");
        Assert.True(Device.WaitFor(() =>
        {
            // 18:30 picked above arrives as the date plus 18.5 hours, and "Hotel Lago" arrives as
            // HTL02.
            lock (TestServer.Store.Gate)
                return TestServer.Store.Eventi.Any(e => (string)e["TITOLO"] == title && (string)e["COD_HOTEL"] == "HTL02" && Api.D(e["DATA"]) == DateTime.Today.AddDays(4).AddHours(18.5));
        }));
    }

    // The organiser scans a badge at her event (already sent); it reaches the server with the counters refresh
    [Fact]
    public void ScanBadgeAtMyEvent_ReachesTheServerWithTheCountersRefresh()
    {
        HomeSynced();
        var ev = CreateEvent("Evento " + Guid.NewGuid().ToString("N")[..6]);
        OpenEvent(ev.TITOLO);
        DismissDialogs();
        Fab("Invia invito");
        // The event is sent first, so it has a server id before any badge is scanned for it.
        Assert.True(Device.WaitFor(() => DBRepository.DBEventoRepo.GetItem(ev.COD_AZI, ev.COD_EVENTO.Value).COD_EVENTO_SERVER != null));
        Device.WaitIdle();
        Fab("Scansiona");
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is ScannerQRActivity));
        Device.WaitIdle();
        Scan("00250 GIALLI SARA");
        // A badge code starts with the participant code, here 00250.
        Assert.True(Device.WaitFor(() => Partecipanti(ev.COD_EVENTO.Value).Any(p => p.COD_INC == "00250")));
        // Waiting past the 3-second gap lets the second scan be read. The single row below then
        // shows the duplicate was refused, not throttled.
        Thread.Sleep(3100); // the scanner takes one code every 3 seconds
        Scan("00250 GIALLI SARA");
        Assert.Single(Partecipanti(ev.COD_EVENTO.Value), p => p.COD_INC == "00250");
        // Back to the detail screen, where tapping the counters refreshes them and sends the
        // pending scan.
        Device.Back();
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is EventDetailActivity));
        Device.Tap("event_detail_partecipants_count_container");
        Assert.True(Device.WaitFor(() => OnServer(p => (string)p["COD_EVENTO"] == ev.COD_EVENTO.ToString() && (string)p["COD_INC"] == "00250")));
    }

    // A good code registers the user, and the participation reaches the server as "QRE"
    [Fact]
    public void SelfRegisterByQr_GoodCode_ReachesTheServerAsQre()
    {
        HomeSynced();
        // The user's participations in the upcoming event are cleared both locally and on the
        // server, so the scan registers afresh.
        foreach (var p in DBRepository.DBEventoPartecipantiRepo.GetItems(Store.Company, Store.EventoFuturo, "00100").ToList())
            DBRepository.DBEventoPartecipantiRepo.DeleteItem(p);
        lock (TestServer.Store.Gate)
            TestServer.Store.Partecipanti.RemoveAll(p => (string)p["COD_EVENTO"] == Store.EventoFuturo.ToString() && (string)p["COD_INC"] == "00100");
        OpenEvents();
        Fab("Scansiona");
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is ScannerQRActivity));
        Device.WaitIdle();
        // The app's own company and a real event, the form a good code takes.
        Scan(Store.Company + ";" + Store.EventoFuturo);
        Assert.True(Device.WaitFor(() => OnServer(p => (string)p["COD_EVENTO"] == Store.EventoFuturo.ToString() && (string)p["COD_INC"] == "00100" && (string)p["REGISTRATION_TYPE"] == "QRE")));
    }

    // Events list: the nearby-events call refused (a stale token) leaves the list open, with no nearby events
    [Fact]
    public void EventsList_NearbyEventsRefused_StaysOpen()
    {
        DismissDialogs();
        HomeSynced();
        // The location is saved for the finally block.
        var before = Geolocation.CurrentLocation;
        var asked = new ManualResetEventSlim();
        // Replaces the nearby-events route with one that signals the call and refuses it.
        Api.Add("GetEventiVicinanze", c => { asked.Set(); return Api.Denied(); });
        // The location the nearby route answers for in the GPS test, so the call is made.
        Geolocation.CurrentLocation = new Location(45.4855, 9.2040);
        try
        {
            OpenEvents();
            // Waits up to 20 seconds for the app to ask, before judging the screen.
            Assert.True(asked.Wait(20000));
            Device.WaitIdle();
            var screen = Phone.Screen();
            Assert.Contains("Riunione di oggi", screen);
            // The nearby section must not appear when the call is refused.
            Assert.DoesNotContain("Eventi nelle vicinanze", screen);
        }
        finally { EventRoutes.Register(); Geolocation.CurrentLocation = before; }
    }

    /// <summary>Home, past the "data not synced for a while" notice a recruitment screen may leave open.</summary>
    static void HomeClear()
    {
        // The notice is dismissed first, since it would block the Home navigation.
        DismissDialogs();
        Phone.Home();
    }

    static void NewRecruitment(string name, string surname, string phone)
    {
        HomeClear();
        // Taps the "Nuovo reclutamento" entry inside the recruitments card.
        Device.Tap("reclutamenti_card/Nuovo reclutamento");
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is RecruitmentDataActivity));
        Device.WaitIdle();
        Device.Type("nomeDaTastiera", name);
        Device.Type("cognomeDaTastiera", surname);
        Device.Type("telefonoDaTastiera", phone);
        // Submits the form. The caller checks whether it moved on or was refused.
        Device.Tap("fabButtonSimple");
        Device.WaitIdle();
    }

    /// <summary>
    /// A GUID's hex letters are only a to f. Up to six are taken and padded with 'a', so
    /// "3f9a0b21..." gives "fabaaa". Surnames stay letters only, which the name check accepts.
    /// </summary>
    static string Letters() => new string(Guid.NewGuid().ToString("N").Where(char.IsLetter).Take(6).ToArray()).PadRight(6, 'a');

    [Fact]
    public void StartRecruitment_SavesTheRecruitAndOpensTheDocumentGrid()
    {
        var surname = "Test" + Letters();
        NewRecruitment("Anna", surname, "3401234567");
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is RecruitamentGridDocumentsActivity));
        Device.WaitIdle();
        DismissDialogs();
        // Names are stored upper-cased, so "Testfabaaa" is found as "TESTFABAAA".
        var rec = Assert.Single(DBRepository.DBReclutamentoRepo.GetItems(), r => r.COGNOME == surname.ToUpper());
        Assert.Equal("ANNA", rec.NOME);
        Assert.Equal("3401234567", rec.CELLULARE);
        // The recruit is credited to the logged-in user's code.
        Assert.Equal("00100", rec.COD_AG_LANCIO);
    }

    // The name check
    [Fact]
    public void StartRecruitment_NameWithDigits_IsRefused()
    {
        var surname = "Test" + Letters();
        // A digit in the first name must be refused before anything is saved.
        NewRecruitment("Anna1", surname, "3401234567");
        Assert.Contains("Il nome non è valido", Phone.Screen());
        Assert.True(Device.CurrentActivity is RecruitmentDataActivity);
        Assert.DoesNotContain(DBRepository.DBReclutamentoRepo.GetItems(), r => r.COGNOME == surname.ToUpper());
    }

    // A document photographed with the phone's camera is kept for the recruit
    [Fact]
    public void PhotographDocument_KeepsThePhotoForTheRecruit()
    {
        var surname = "Test" + Letters();
        NewRecruitment("Anna", surname, "3401234569");
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is RecruitamentGridDocumentsActivity));
        Device.WaitIdle();
        DismissDialogs();
        // Opens the identity-card tile, whose document type is "CI" below.
        Device.TapItem("documentsGridView", "Carta d'identità");
        Device.Tap("Scatta");
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is RecruitamentGridDocumentsActivity));
        var rec = DBRepository.DBReclutamentoRepo.GetItems().Single(r => r.COGNOME == surname.ToUpper());
        var doc = DBRepository.DBReclutamentiDocumentoRepo.GetItem(rec.COD_AZI, rec.GUID_RECLUTAMENTO, "CI");
        // The saved document only names the image. The file lives under the app's recruitments
        // path.
        Assert.True(File.Exists(Path.Combine(EldaTia.App.Core.AppManager.Instance.FileHelper.GetRecruitmentsPath(), doc.PATH_IMAGE)));
    }

    [Fact]
    public void FollowRecruitments_ShowsTheServerStateOfTheSeededRecruit()
    {
        HomeClear();
        // The seeded recruit as this phone keeps it once sent (the app downloads no recruits of its own).
        DBRepository.DBReclutamentoRepo.SaveItem(new Reclutamento { COD_AZI = Store.Company, GUID_RECLUTAMENTO = Store.Recluta, NOME = "MARTA", COGNOME = "LONGO", CELLULARE = "3405550100", COD_AG_LANCIO = "00100", CREATO_IL = DateTime.Today.AddDays(-6), COD_INC_RECL = "", RECLUTAMENTO_STATO = "A" });
        Device.Tap("reclutamenti_card");
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is RecruitamentsActivity));
        // The row shows name, creation date and the server's state text for the seeded recruit.
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains($"MARTA LONGO | {DateTime.Today.AddDays(-6):dd/MM/yyyy} | Documenti da ricaricare")));
        // Saved locally as "A", the recruit must now hold "R", so opening the list updated it from
        // the server.
        Assert.Equal("R", DBRepository.DBReclutamentoRepo.GetItems().Single(r => r.GUID_RECLUTAMENTO == Store.Recluta).RECLUTAMENTO_STATO);
        // Leaves the list so a later test starts from Home.
        HomeClear();
    }

    [Fact]
    public void ParticipantList_ShowsTheEventsParticipants()
    {
        DismissDialogs();
        HomeSynced();
        OpenEvent("Riunione di oggi");
        DismissDialogs();
        Fab("Lista partecipanti");
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is PartecipantsActivity));
        Device.WaitIdle();
        // A participant's code appears in brackets in the list.
        Assert.Contains("(00200)", Phone.Screen());
    }

    [Fact]
    public void InviteAgents_SendsTheInvitations()
    {
        DismissDialogs();
        HomeSynced();
        lock (TestServer.Store.Gate)
            TestServer.Store.Inviti.RemoveAll(i => i.CodEvento == Store.EventoFuturo && i.CodInc == "00150");
        OpenEvent("Riunione del mese");
        DismissDialogs();
        Fab("Filtra invitati");
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is ChoiceInvitedActivity));
        Device.WaitIdle();
        // The organiser's row with her answer counts.
        Assert.Contains("ROSSI  MARIA | Sì:1  No:0  Forse:0  In attesa:1", Phone.Screen());
        Device.PickMenu("invitaMenuItem");
        Device.TapItem("listView", "BIANCHI");
        Device.Tap("sendButton");
        Device.WaitIdle();
        Assert.Contains("Registrazione completata", Phone.Screen());
        lock (TestServer.Store.Gate)
            Assert.Contains(TestServer.Store.Inviti, i => i.CodEvento == Store.EventoFuturo && i.CodInc == "00150");
    }

    [Fact]
    public void RegisterNearbyEventByGps_SavesAndSendsTheParticipation()
    {
        DismissDialogs();
        HomeSynced();
        var before = Geolocation.CurrentLocation;
        // Near the seeded hotel, so the nearby-events section appears.
        Geolocation.CurrentLocation = new Location(45.4855, 9.2040);
        try
        {
            OpenEvents();
            Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Eventi nelle vicinanze")));
            // Rows created before this moment don't count, so a registration from an earlier run
            // can't pass.
            var since = DateTime.Now;
            Device.TapItem("list", "Hotel Centrale - ROSSI  MARIA");
            // Waits for the new participation with the exact latitude used and a sync time set,
            // which shows it was sent.
            Assert.True(Device.WaitFor(() => Partecipanti(Store.EventoOggi).Any(p => p.COD_INC == "00100" && p.CREATO_IL >= since && p.ULTIMA_LATITUDINE == 45.4855 && p.SINCRONIZZATO_IL != null)));
            Assert.Contains("Registrazione inviata al server", Phone.Screen());
            Device.AnswerDialog("OK");
            lock (TestServer.Store.Gate)
                Assert.Contains(TestServer.Store.Partecipanti, p => (string)p["COD_EVENTO"] == Store.EventoOggi.ToString() && (string)p["COD_INC"] == "00100" && (string)p["REGISTRATION_TYPE"] == "GEO");
        }
        finally { Geolocation.CurrentLocation = before; }
    }

    [Fact]
    public void DeleteRecruitment_RemovesItLocally()
    {
        var surname = "Test" + Letters();
        NewRecruitment("Anna", surname, "3401234568");
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is RecruitamentGridDocumentsActivity));
        Device.WaitIdle();
        DismissDialogs();
        Fab("Elimina reclutamento");
        Device.AnswerDialog("OK");
        Assert.True(Device.WaitFor(() => !DBRepository.DBReclutamentoRepo.GetItems().Any(r => r.COGNOME == surname.ToUpper())));
        Assert.Contains("Reclutamento eliminato", Phone.Screen());
        Device.AnswerDialog("OK");
    }

    // As an associate (maria made one on the server for the test), "Rispondi Sì" records Sì (1) on the server
    [Fact]
    public void AnswerInvitationAsAssociate_RispondiSi_RecordsYes()
    {
        DismissDialogs();
        Phone.Home();
        // The level is kept to restore it in finally.
        var livello = AccountJobTests.Maria.Livello;
        var invito = new Invito { CodEvento = Store.EventoFuturo, CodAg = "00150", CodInc = "00100" };
        // Logged out before the level changes, so the next login reads the new level.
        AccountJobTests.LogOut();
        // Level "70" and the invitation are both set under the Gate, before logging back in as an
        // associate.
        lock (TestServer.Store.Gate) { AccountJobTests.Maria.Livello = "70"; TestServer.Store.Inviti.Add(invito); }
        try
        {
            AccountJobTests.LogBackIn();
            OpenEvents();
            Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Riunione del mese")), Phone.Screen());
            Device.TapItem("list_view", "Riunione del mese");
            Assert.True(Device.WaitFor(() => Device.CurrentActivity is EventDetailActivity));
            Fab("Rispondi Sì");
            Assert.True(Device.WaitFor(() => Phone.Screen().Contains("hai risposto: Sì.")), Phone.Screen());
            lock (TestServer.Store.Gate)
                Assert.Equal(1, invito.Stato);
        }
        finally
        {
            // Logs out only if the test didn't already end on the login screen.
            if (Device.CurrentActivity is not LoginActivity) { Phone.Home(); AccountJobTests.LogOut(); }
            lock (TestServer.Store.Gate) { AccountJobTests.Maria.Livello = livello; TestServer.Store.Inviti.Remove(invito); }
            // Logs back in with the restored level, so later tests run as the organiser again.
            AccountJobTests.LogBackIn();
        }
    }
}
