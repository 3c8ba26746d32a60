using EldaTia.App.Core.Enums;
using Android.App;
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Droid.Activities;
using Newtonsoft.Json.Linq;
using Xunit;
using Xunit.Abstractions;

namespace EldaTia.Tests;

/// <summary>Leads, my documents, surveys, meetings and settings, driven on the stand-in phone.</summary>
public class LeadJobTests
{
    readonly ITestOutputHelper output;
    public LeadJobTests(ITestOutputHelper output) => this.output = output;

    /// <summary>A lead of its own for a test that changes it (assigned to maria, to be contacted), newest of the list.</summary>
    static JObject NewLead(string lastName)
    {
        var lead = new JObject
        {
            ["ID"] = Guid.NewGuid().ToString(), ["COD_AZI"] = EldaTia.Server.Store.Company, ["FirstName"] = "Lia", ["LastName"] = lastName, ["CreatedDate"] = DateTime.Now,
            ["Address"] = "Via Verdi 1", ["CAP"] = "20900", ["Province"] = "MB", ["Country"] = "Monza", ["Sex"] = "F",
            ["Cellular"] = "34" + Random.Shared.Next(10000000, 99999999), ["Phone"] = "", ["Email"] = lastName.ToLower() + "@example.com",
            ["Latitude"] = 45.58f, ["Longitude"] = 9.27f,
            ["Options"] = new JObject { ["Party"] = true, ["Products"] = false, ["Consulente"] = false, ["ContactedBy"] = false, ["ConsulenteName"] = "", ["Other"] = false, ["IsCustomer"] = false },
            ["InfoContact"] = "", ["GlobalNote"] = "", ["BirthDate"] = null, ["Esito"] = "A", ["EsitoCreatedDate"] = DateTime.Now,
            ["ContactedDate"] = null, ["RecontactDate"] = null, ["AssignedCodeAG"] = "00100", ["AssignedNameAG"] = "ROSSI  MARIA",
            ["OriginDescription"] = "Sito web", ["AssignedDateAG"] = DateTime.Now,
        };
        lock (TestServer.Store.Gate) TestServer.Store.Individuazioni.Add(lead);
        return lead;
    }

    static JObject OnServer(JObject lead) { lock (TestServer.Store.Gate) return TestServer.Store.Individuazioni.First(i => (string)i["ID"] == (string)lead["ID"]); }
    static List<JObject> NotesOnServer(JObject lead) { lock (TestServer.Store.Gate) return TestServer.Store.NoteIndividuazioni.Where(n => (string)n["IndividuazioneID"] == (string)lead["ID"]).ToList(); }
    static void Drop(JObject lead) { lock (TestServer.Store.Gate) TestServer.Store.Individuazioni.RemoveAll(i => (string)i["ID"] == (string)lead["ID"]); }

    void OpenLead(string name)
    {
        Phone.Home();
        Device.Tap("individuazioni_card");
        if (!Device.WaitFor(() => Phone.Screen().Contains(name), 5000)) Show();
        Device.TapItem("listView", name);
        Device.WaitFor(() => Device.CurrentActivity is IndiDetailActivity && !Phone.Screen().Contains("Caricamento in corso"), 5000);
    }

    /// <summary>Opens the floating speed-dial and taps one of its actions.</summary>
    static void Fab(string action)
    {
        Device.Tap("fab_layout/card_view");
        Device.Tap(action);
    }

    void Show() { output.WriteLine(Phone.Screen()); while (Device.Errors.TryDequeue(out var e)) output.WriteLine("!! " + e); }

    // The paged list from the server, search, and a lead's detail with its notes and agent distances.
    [Fact]
    public void Browse_leads_and_view_one()
    {
        Phone.Home();
        Device.Tap("individuazioni_card");
        Device.WaitFor(() => Phone.Screen().Contains("Carla Moretti"));
        var list = Phone.Screen();
        Assert.Contains("Silvia Riva", list);
        Assert.Contains("Da contattare", list);

        Device.Type("inputSearch", "riva");
        var found = Phone.Screen();
        Assert.Contains("Silvia Riva", found);
        Assert.DoesNotContain("Carla Moretti", found);
        Device.Tap("imgViewDelete");

        Device.TapItem("listView", "Carla Moretti");
        var detail = (IndiDetailActivity)Device.CurrentActivity;
        Device.WaitFor(() => Phone.Screen().Contains("Richiamare giovedì"));
        Show();
        var screen = Phone.Screen();
        Assert.Contains("Via Manzoni 4", screen);
        Assert.Contains("Richiamare giovedì", screen);
        Assert.True(Device.WaitFor(() => detail.ViewModel.IndividuazioniItem.Distances.Count > 0));
        Assert.Contains(detail.ViewModel.IndividuazioniItem.Distances, d => d.CodeAG == "00100");
    }

    // Calling the lead stamps the contact date on the server (and leaves a note).
    [Fact]
    public void Calling_a_lead_records_the_contact_date()
    {
        var name = "Contatto" + Guid.NewGuid().ToString("N")[..6];
        var lead = NewLead(name);
        try
        {
            OpenLead(name);
            int intents = Device.ExternalIntents.Count;
            Device.Tap("material_phone");
            Show();
            Assert.True(Device.WaitFor(() => OnServer(lead)["ContactedDate"] is JToken d && d.Type != JTokenType.Null));
            Assert.Equal(DateTime.Today, OnServer(lead)["ContactedDate"].Value<DateTime>().Date);
            Assert.True(Device.WaitFor(() => NotesOnServer(lead).Count == 1));
            Assert.True(Device.ExternalIntents.Count > intents);
        }
        finally { Drop(lead); }
    }

    // Outcome "nothing done": the note is required (refusal), then the lead is closed with its note on the server.
    [Fact]
    public void Nothing_done_needs_a_note_then_closes_the_lead()
    {
        var name = "Nulla" + Guid.NewGuid().ToString("N")[..6];
        var lead = NewLead(name);
        try
        {
            OpenLead(name);
            Fab("Nulla di fatto");
            Assert.IsType<IndiEsitoNoteActivity>(Device.CurrentActivity);
            Device.PickMenu("action_save");
            Show();
            Assert.IsType<IndiEsitoNoteActivity>(Device.CurrentActivity);
            Assert.Equal("A", (string)OnServer(lead)["Esito"]);

            Device.Type("indiTxtInNota", "Non interessata " + name);
            Device.PickMenu("action_save");
            Assert.True(Device.WaitFor(() => (string)OnServer(lead)["Esito"] == "N"));
            var note = Assert.Single(NotesOnServer(lead));
            Assert.Equal("NULLADF", (string)note["Type"]);
            Assert.Equal("Non interessata " + name, (string)note["Note"]);
        }
        finally { Drop(lead); }
    }

    // Outcome "on hold": the recontact date is required (refusal), then the lead is put on hold until that date.
    [Fact]
    public void On_hold_needs_a_recontact_date()
    {
        var name = "Attesa" + Guid.NewGuid().ToString("N")[..6];
        var lead = NewLead(name);
        try
        {
            OpenLead(name);
            Fab("Contatta più avanti");
            Device.Type("indiTxtInNota", "Richiamare dopo le ferie");
            Device.PickMenu("action_save");
            Show();
                        Assert.IsType<IndiEsitoNoteActivity>(Device.CurrentActivity);

            var when = DateTime.Today.AddDays(7);
            Device.Tap("indiTxtDateAttesa");
            Device.AnswerDialog(when.ToString("yyyy-MM-dd"));
            Device.PickMenu("action_save");
            Assert.True(Device.WaitFor(() => (string)OnServer(lead)["Esito"] == "S"));
            Assert.Equal(when, OnServer(lead)["RecontactDate"].Value<DateTime>().Date);
            Assert.Equal("ATTESA", (string)Assert.Single(NotesOnServer(lead))["Type"]);
        }
        finally { Drop(lead); }
    }

    // Converting a lead makes a customer on the phone, closes the lead on the server and opens the appointment editor.
    [Fact]
    public void Convert_lead_to_customer_and_appointment()
    {
        var name = "Cliente" + Guid.NewGuid().ToString("N")[..6];
        var lead = NewLead(name);
        try
        {
            OpenLead(name);
            Fab("Fissa app.to conoscitivo");
            Show();
            Device.AnswerDialog("positive");
            Assert.True(Device.WaitFor(() => (string)OnServer(lead)["Esito"] == "F"));
            Assert.True(Device.WaitFor(() => Device.CurrentActivity is CreateEditAppuntamentoActivity));
            Show();
            var cliente = ApplicationDataContext.CtxV2Extender.ClienteRepo.Search(name);
            Assert.Contains(cliente, c => c.Cognome == name && c.Nome == "Lia" && c.Cellulare == (string)lead["Cellular"]);
        }
        finally { Drop(lead); }
    }

    // A tap on the lead's map opens the full map, which hands the address to the maps app.
    [Fact]
    public void Lead_on_map()
    {
        OpenLead("Carla Moretti");
        Device.Tap("map");
        Assert.IsType<IndiDetailMapActivity>(Device.CurrentActivity);
        Show();
        Device.Tap("btn_open_map");
        Assert.Contains(Device.ExternalIntents, i => i.Data?.ToString()?.StartsWith("geo:0,0?q=45.58") == true && i.Data.ToString().Contains("Carla Moretti"));
    }

    // A folder, then a file in it: the file is opened and the access is logged on the server.
    [Fact]
    public void Browse_and_open_my_documents()
    {
        Phone.Home();
        Device.Tap("mieidocumenti_card");
        Device.WaitFor(() => Phone.Screen().Contains("Listini"));
        Device.TapItem("grid", "Listini");
        Show();
        Device.WaitFor(() => Phone.Screen().Contains("Listino 2025.txt"));
        Assert.True(Device.WaitFor(() => !Phone.Screen().Contains("Caricamento in corso"), 5000), Phone.Screen());
        int logs; lock (TestServer.Store.Gate) logs = TestServer.Store.LogDocumenti.Count;
        Device.TapItem("listMieiDoc", "Listino 2025.txt");
        Show();
        Assert.True(Device.WaitFor(() => { lock (TestServer.Store.Gate) return TestServer.Store.LogDocumenti.Skip(logs).Any(l => (string)l["idFile"] == "d0c00000-0000-0000-0000-000000000002"); }));
    }

    // Tapping an openable meeting opens its join address.
    [Fact]
    public void Join_a_meeting()
    {
        Phone.Home();
        Device.Tap("meeting_card");
        Device.WaitFor(() => Phone.Screen().Contains("Assemblea di zona"));
        Device.TapItem("list_mtg", "Assemblea di zona");
        Show();
        Assert.True(Device.WaitFor(() => Microsoft.Maui.ApplicationModel.Browser.OpenedAddresses.Contains("https://meet.invalid/j/assemblea")
                                        || Device.ExternalIntents.Any(i => i.Data?.ToString() == "https://meet.invalid/j/assemblea")));
    }

    // The settings screen lists its entries; the change-password entry leads to the password screen.
    [Fact]
    public void Settings_lists_entries_and_leads_to_change_password()
    {
        Phone.Home();
        Device.Tap("individuazioni_card");
        Device.PickMenu("nav_settings");
        Assert.IsType<SettingsActivity>(Device.CurrentActivity);
        var screen = Phone.Screen();
        output.WriteLine(screen);
        Assert.Contains("MARIA", screen, StringComparison.OrdinalIgnoreCase);
        var list = (Android.Widget.ListView)Device.FindView("list");
        var settings = ((SettingsActivity)Device.CurrentActivity).ViewModel.Settings;
        Assert.Equal(settings.Count + 1, Device.Run(() => list.Count));   // the header, then one row an entry
        int change = settings.FindIndex(s => s.Action == SettingsAction.ChangePsw);
        Device.TapItem("list", (change + 1).ToString());
        Assert.Equal("ChangePasswordActivity", Device.CurrentActivity.GetType().Name);
    }
    // "Nuovo meeting" from the meetings' speed-dial; saving with no title nor date is refused, then title, date, time and type reach the server.
    [Fact]
    public void Create_a_meeting()
    {
        var title = "Riunione " + Guid.NewGuid().ToString("N")[..6];
        Phone.Home();
        Device.Tap("meeting_card");
        Fab("Nuovo meeting");
        Assert.IsType<MeetingDetailActivity>(Device.CurrentActivity);

        Device.PickMenu("save");
        Assert.Contains("snackbar: Controlla i campi prima di salvare", Phone.Screen());
        Assert.IsType<MeetingDetailActivity>(Device.CurrentActivity);

        var when = DateTime.Today.AddDays(3);
        Device.Type("txtMeetingTitle", title);
        Device.Tap("txtStartDate"); Device.AnswerDialog(when.ToString("yyyy-MM-dd"));
        Device.Tap("txtStartHour"); Device.AnswerDialog("18:30");
        Device.Type("radioMeetingType", "radioTypeAss");
        Device.PickMenu("save");
        Show();
        JObject Saved() { lock (TestServer.Store.Gate) return TestServer.Store.Meetings.FirstOrDefault(m => (string)m["Title"] == title); }
        Assert.True(Device.WaitFor(() => Saved() != null));
        Assert.Equal(when.AddHours(18).AddMinutes(30), Saved()["Date"].Value<DateTime>());
        Assert.Equal("ASS", (string)Saved()["Type"]);
    }
    /// <summary>A push whose action is an app address (action type 2) arrives; its notification is tapped.</summary>
    void PushAndTap(string title, string action)
    {
        Phone.Home();
        var payload = new JObject
        {
            ["android"] = new JObject { ["title"] = title, ["body"] = "Apri " + title },
            ["action"] = new JObject { ["action_type"] = "2", ["action"] = action },
        };
        lock (Device.Notifications) Device.Notifications.Clear();
        Device.ReceiveMessage(new Dictionary<string, string> { ["message"] = payload.ToString() });
        Assert.True(Device.WaitFor(() => { lock (Device.Notifications) return Device.Notifications.ContainsKey(0); }));
        Device.TapNotification(title);
        Show();
    }

    // A "survey" push shows a notification; tapping it opens the survey screen (the survey card and menu are hidden by design).
    [Fact]
    public void Survey_push_notification_opens_the_survey()
    {
        PushAndTap("Sondaggio in corso", "just/survey");
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is SurveyActivity));
    }

    // A push for a lead opens that lead's detail (not the newest lead); an unknown lead leaves the app usable.
    [Fact]
    public void Lead_push_notification_opens_the_lead()
    {
        var newest = NewLead("Recente" + Guid.NewGuid().ToString("N")[..6]);
        try
        {
            PushAndTap("Individuazione Moretti", "x/individuazioni/1d000000-0000-0000-0000-000000000001");
            Assert.True(Device.WaitFor(() => Device.CurrentActivity is IndiDetailActivity d && d.ViewModel.IndividuazioniItem.ID == "1d000000-0000-0000-0000-000000000001", 10000), Phone.Screen());

            PushAndTap("Individuazione sparita", "x/individuazioni/" + Guid.NewGuid());
            Device.Tap("individuazioni_card");
            Assert.True(Device.WaitFor(() => Device.CurrentActivity is IndividuazioniActivity && Phone.Screen().Contains("Carla Moretti")));
        }
        finally { Drop(newest); }
    }
    // A lead not yet assigned goes to the group leader picked on the distances screen; the list reloads.
    [Fact]
    public void Assign_a_lead_to_a_group_leader()
    {
        var name = "Assegna" + Guid.NewGuid().ToString("N")[..6];
        var lead = NewLead(name);
        lock (TestServer.Store.Gate) { lead["Esito"] = null; lead["AssignedCodeAG"] = null; lead["AssignedNameAG"] = null; }
        try
        {
            OpenLead(name);
            var detail = (IndiDetailActivity)Device.CurrentActivity;
            Assert.True(Device.WaitFor(() => detail.ViewModel.IndividuazioniItem.Distances.Count > 0));
            Fab("Assegna a capogruppo");
            Assert.IsType<IndiDetailDistanceActivity>(Device.CurrentActivity);
            Device.TapItem("list_ag", "BIANCHI ANNA");
            Device.PickMenu("action_save");
            Show();
            Device.AnswerDialog("positive");
            Assert.True(Device.WaitFor(() => (string)OnServer(lead)["AssignedCodeAG"] == "00150"));
            Assert.True(Device.WaitFor(() => Device.CurrentActivity is IndividuazioniActivity && Phone.Screen().Contains("Carla Moretti") && !Phone.Screen().Contains(name)));
            // The total is asked again with the rows: nothing more to load.
            Assert.True(Device.WaitFor(() => !Phone.Screen().Contains("Carica altre individuazioni")), Phone.Screen());
        }
        finally { Drop(lead); }
    }

    // After an outcome the list is loaded again from the server, so a lead that arrived meanwhile shows.
    [Fact]
    public void Leads_list_reloads_after_an_outcome()
    {
        var name = "Esito" + Guid.NewGuid().ToString("N")[..6];
        var lead = NewLead(name);
        JObject later = null;
        try
        {
            OpenLead(name);
            later = NewLead("Nuova" + name);
            Fab("Nulla di fatto");
            Device.Type("indiTxtInNota", "Non interessata");
            Device.PickMenu("action_save");
            Assert.True(Device.WaitFor(() => Device.CurrentActivity is IndividuazioniActivity && Phone.Screen().Contains("Nuova" + name)), Phone.Screen());
        }
        finally { Drop(lead); if (later != null) Drop(later); }
    }

    /// <summary>A new lead with one note without reminder; the note is opened in the editor and a reminder picked.</summary>
    JObject NoteWithReminderPicked(string name, DateTime when)
    {
        var lead = NewLead(name);
        var note = new JObject { ["ID"] = Guid.NewGuid().ToString(), ["CreatedDate"] = DateTime.Now, ["Note"] = "Sentire " + name, ["DataRemember"] = null, ["HoursRemember"] = null, ["IndividuazioneID"] = lead["ID"], ["Type"] = null };
        lock (TestServer.Store.Gate) TestServer.Store.NoteIndividuazioni.Add(note);
        try
        {
            OpenLead(name);
            Device.WaitFor(() => Phone.Screen().Contains("Sentire " + name));
            Device.TapItem("list_notes", "Sentire " + name);
            Assert.IsType<CreateEditIndiNoteActivity>(Device.CurrentActivity);
            Device.Tap("btn_memo");
            Device.Tap("et_indi_note_start"); Device.AnswerDialog(when.ToString("yyyy-MM-dd"));
            Device.Tap("et_indi_note_start_time"); Device.AnswerDialog("09:15");
        }
        catch { Drop(lead); throw; }
        return lead;
    }

    // A reminder set on a lead's note is saved with the note on the server; one taken off again ("Promemoria") is not.
    [Fact]
    public void Reminder_on_a_lead_note()
    {
        var when = DateTime.Today.AddDays(2);
        var lead = NoteWithReminderPicked("Promemoria" + Guid.NewGuid().ToString("N")[..6], when);
        try
        {
            Device.PickMenu("action_save");
            Show();
            Assert.True(Device.WaitFor(() => NotesOnServer(lead).Single()["DataRemember"] is JToken d && d.Type != JTokenType.Null));
            var saved = NotesOnServer(lead).Single();
            Assert.Equal(when, saved["DataRemember"].Value<DateTime>().Date);
            Assert.Equal("09:15:00", (string)saved["HoursRemember"]);
            Assert.True(Device.WaitFor(() => Device.CurrentActivity is IndiDetailActivity));
        }
        finally { Drop(lead); }

        lead = NoteWithReminderPicked("SenzaPromemoria" + Guid.NewGuid().ToString("N")[..6], when);
        try
        {
            Device.Tap("btn_memo");
            Device.PickMenu("action_save");
            Show();
            Assert.True(Device.WaitFor(() => Device.CurrentActivity is IndiDetailActivity));
            var saved = NotesOnServer(lead).Single();
            Assert.Equal(JTokenType.Null, saved["DataRemember"].Type);
            Assert.Equal(JTokenType.Null, saved["HoursRemember"].Type);
        }
        finally { Drop(lead); }
    }

    // A long press on a meeting opens it for editing; the new title reaches the server.
    [Fact]
    public void Edit_a_meeting()
    {
        var title = "Riunione " + Guid.NewGuid().ToString("N")[..6];
        var meeting = new JObject { ["ID"] = Guid.NewGuid().ToString(), ["COD_AZI"] = EldaTia.Server.Store.Company, ["Title"] = title, ["Date"] = DateTime.Today.AddDays(4).AddHours(17), ["Type"] = "A", ["Status"] = "N", ["JoinURL"] = "", ["StartURL"] = "", ["Supervisor"] = "ROSSI  MARIA", ["Deleted"] = null };
        lock (TestServer.Store.Gate) TestServer.Store.Meetings.Add(meeting);
        Phone.Home();
        Device.Tap("meeting_card");
        Device.WaitFor(() => Phone.Screen().Contains(title));
        Device.LongTapItem("list_mtg", title);
        Assert.IsType<MeetingDetailActivity>(Device.CurrentActivity);
        Device.Type("txtMeetingTitle", title + " bis");
        Device.PickMenu("save");
        Show();
        Assert.True(Device.WaitFor(() => { lock (TestServer.Store.Gate) return TestServer.Store.Meetings.Any(m => (string)m["ID"] == (string)meeting["ID"] && (string)m["Title"] == title + " bis"); }));
    }
}
