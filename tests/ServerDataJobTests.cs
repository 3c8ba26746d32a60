/*
 * Drives the logged-in app through Device the way a user would, while reading or editing the
 * in-process server's Store, so each test can seed data for the app to fetch and then check what
 * the screens show. Every test starts at Home, which answers leftover dialogs, goes back to the
 * home screen through Phone.Home and empties the error queue, so errors from earlier tests cannot
 * fail the next one. Edits to TestServer.Store are made under the Store.Gate lock. The
 * notification and log-in tests undo their changes in finally blocks. The tests rely on the serial
 * run that TestServer turns on.
 */
using System.Text.RegularExpressions;
using Android.App;
using EldaTia.App.Core;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Droid;
using EldaTia.App.Droid.Activities;
using EldaTia.Server;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EldaTia.Tests;

/// <summary>
/// Jobs whose outcome hangs on what the replacement server seeds and sends (events, notification actions, my documents,
/// meetings, version and password warnings), driven on the phone as the organiser does them.
/// </summary>
public class ServerDataJobTests
{
    /// <summary>
    /// Six hex characters from a new GUID, enough to tell this run's notification title apart from
    /// others left in the shared server store.
    /// </summary>
    static string Unique() => Guid.NewGuid().ToString("N").Substring(0, 6);
    /// <summary>
    /// Drains the queue without looking at the items, so only errors raised after Home remain for
    /// Assert.Empty.
    /// </summary>
    static void ClearErrors() { while (Device.Errors.TryDequeue(out _)) { } }

    /// <summary>
    /// Answers up to five open dialogs with the positive button, then lets Phone.Home reach the
    /// home screen, then drops errors queued until then.
    /// </summary>
    static void Home()
    {
        for (int i = 0; i < 5 && Device.TopDialog != null; i++) Device.AnswerDialog("positive");
        Phone.Home();
        ClearErrors();
    }

    // The upcoming event from the server counts on the home card; its detail shows its hotel and,
    // from the first participant, the scanning countdown of the event type's duration (2 hours).
    [Fact]
    public void Events_UpcomingCountedOnHome_DetailShowsHotelAndCountdown()
    {
        Home();
        // The future event may already be in the local database from the first download; a sync is
        // asked for from the toolbar only when it is missing.
        if (DBRepository.DBEventoRepo.GetItem(Store.Company, Store.EventoFuturo) == null)
            Device.Tap("toolbar_syncIcon");
        // Waits until the event has been written locally before anything reads the count.
        Assert.True(Device.WaitFor(() => DBRepository.DBEventoRepo.GetItem(Store.Company, Store.EventoFuturo) != null));
        // The expected count comes from the local database rather than a constant: events dated
        // after now and not marked deleted, so events that other tests add are counted too.
        var upcoming = DBRepository.DBEventoRepo.GetItems().Count(e => e.DATA > DateTime.Now && e.ELIMINATO != true);
        Assert.True(upcoming > 0);
        // The card shows the count as text, so 3 upcoming events must read "3"; the screen dump
        // becomes the failure message.
        Assert.True(Device.WaitFor(() => (Device.FindView("eventi_card/numberTextView") as Android.Widget.TextView)?.Text == upcoming.ToString()), Phone.Screen());

        // The participant's CREATO_IL is now, so a two-hour countdown from this participant should
        // read between 01:00:00 and 01:59:59 when it is checked.
        lock (TestServer.Store.Gate)
            TestServer.Store.Partecipanti.Add(JObject.FromObject(new { COD_AZI = Store.Company, COD_EVENTO = Store.EventoFuturo, COD_INC = "00400", CREATO_IL = DateTime.Now, SINCRONIZZATO_IL = DateTime.Now, BARCODE_LETTO = "00400 MARINI CARLA", ULTIMA_LATITUDINE = 45.4855, ULTIMA_LONGITUDINE = 9.2040, REGISTRATION_TYPE = "QRE" }));
        Device.Tap("eventi_card");
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is EventActivity));
        Device.WaitIdle();
        // Opens the event by its listed title.
        Device.TapItem("list_view", "Riunione del mese");
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is EventDetailActivity));
        Device.WaitIdle();
        // Dialogs that appear on arrival are answered so the tap below reaches the participants
        // container.
        for (int i = 0; i < 5 && Device.TopDialog != null; i++) Device.AnswerDialog("positive");
        Device.Tap("event_detail_partecipants_count_container");
        // The countdown's view sits in a container the screen keeps hidden: its text is read from the view.
        string Countdown() => Device.Run(() => Device.CurrentActivity.FindViewById<Android.Widget.TextView>(Resource.Id.timer_down)?.Text ?? "");
        // The pattern accepts 01:00:00 to 01:59:59, which means less than an hour of the two has
        // passed; on failure both the countdown text and the screen are reported.
        Assert.True(Device.WaitFor(() => Regex.IsMatch(Countdown(), @"Tempo rimanente: 01:[0-5]\d:\d\d")), Countdown() + Phone.Screen());
        var screen = Phone.Screen();
        Assert.Contains("Hotel Centrale", screen);
        Assert.DoesNotContain("Nessun hotel", screen);
    }

    // The seeded notification's "Apri" action opens the events.
    [Fact]
    public void Notification_OpenAction_OpensTheEvents()
    {
        Home();
        // A unique title lets the row be found even though notifications from earlier runs stay in
        // the store.
        var title = "Avviso " + Unique();
        JObject notifica;
        lock (TestServer.Store.Gate)
        {
            // The seeded notification is deep-cloned so that its actions are kept while the id,
            // title and COD_INC are replaced, leaving the seeded row itself unchanged.
            notifica = (JObject)TestServer.Store.Notifiche.First(n => (string)n["notification_id"] == "0a000000-0000-0000-0000-000000000001").DeepClone();
            notifica["notification_id"] = Guid.NewGuid(); notifica["title"] = title; notifica["COD_INC"] = "00100";
            TestServer.Store.Notifiche.Add(notifica);
        }
        try
        {
            Device.Tap("toolbar_rightImage_animated");
            Assert.True(Device.WaitFor(() => Phone.Screen().Contains(title)));
            Device.TapItem("notification_recyclerview_element_list", title);
            // The button is looked for and clicked on the UI thread inside WaitFor; a false result
            // from the missing button or from PerformClick makes WaitFor try again.
            Assert.True(Device.WaitFor(() => Device.Run(() =>
            {
                var list = (AndroidX.RecyclerView.Widget.RecyclerView)Device.FindView("notification_recyclerview_element_list");
                // A row is bound for every adapter position through Row, and the row whose title
                // text equals the unique title is kept.
                var row = Enumerable.Range(0, list.GetAdapter().ItemCount).Select(i => list.GetAdapter().Row(list, i).ItemView)
                    .First(v => v.FindViewById<Android.Widget.TextView>(Resource.Id.notificationTitleText).Text == title);
                var actions = row.FindViewById<Android.Widget.LinearLayout>(Resource.Id.notificationActionsContainer);
                var apri = Enumerable.Range(0, actions.ChildCount).Select(actions.GetChildAt).OfType<Android.Widget.Button>().FirstOrDefault(b => b.Text == "Apri");
                return apri?.PerformClick() ?? false;
            })));
            Assert.True(Device.WaitFor(() => Device.CurrentActivity is EventActivity), Phone.Screen());
            // "non trovat" matches the Italian not-found texts whatever their ending.
            Assert.DoesNotContain("non trovat", Phone.Screen());
        }
        finally
        {
            // Flags the added notification DELETED in the finally block, so the flag is set even
            // when an assertion above fails.
            lock (TestServer.Store.Gate)
                notifica["DELETED"] = true;
        }
    }

    // Every item of the documents' root opens as a folder (its name and file count), with no cover to fetch.
    [Fact]
    public void MyDocuments_EveryRootItemOpensAsAFolder()
    {
        Home();
        Device.Tap("mieidocumenti_card");
        // Waits for the root grid to list Listini; a file named Benvenuta.txt must not show at the
        // root.
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Listini")));
        Assert.DoesNotContain("Benvenuta.txt", Phone.Screen());
        foreach (var folder in new[] { "Guide", "Listini" })
        {
            Device.TapItem("grid", folder);
            // Each folder must open the detail screen, and its dump must show script_location with
            // the quoted folder name and a count of one document.
            Assert.True(Device.WaitFor(() => Device.CurrentActivity is MieiDocumentiDetailActivity && Phone.Screen().Contains($"script_location \"{folder}\"") && Phone.Screen().Contains("1 documento")), Phone.Screen());
            Device.Back();
            Assert.True(Device.WaitFor(() => Device.CurrentActivity is MieiDocumentiActivity));
        }
        // Any error queued while walking through both folders fails the test.
        Assert.Empty(Device.Errors);
    }

    // The seeded meeting is listed with its type as the app writes it (ASS / LIB).
    [Fact]
    public void Meetings_ListedWithTheirType()
    {
        Home();
        Device.Tap("meeting_card");
        Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Assemblea di zona")));
        // Adapter views are built on the UI thread for every list position, so types are read for
        // rows that are off screen too.
        var types = Device.Run(() =>
        {
            var list = (Android.Widget.ListView)Device.FindView("list_mtg");
            return Enumerable.Range(0, list.Count).Select(i => list.Adapter.GetView(i, null, list).FindViewById<Android.Widget.TextView>(Resource.Id.meetingTypeText).Text).ToList();
        });
        Assert.Contains("ASS", types);
        // Every listed type must be one of the two codes, not just the seeded one.
        Assert.All(types, t => Assert.Contains(t, new[] { "ASS", "LIB" }));
    }

    /// <summary>
    /// Types the seeded organiser's credentials and submits; the caller must already be on the
    /// log-in screen.
    /// </summary>
    static void LogIn()
    {
        Device.Type("etxtUsername", "maria");
        Device.Type("etxtPassword", "maria1");
        Device.Tap("btnLogin");
    }

    // Below the server's minimum version the log-in asks to upgrade (the store opens); a password about to expire
    // is announced after log-in.
    [Fact]
    public void Login_UpgradeRequired_ThenPasswordExpiring()
    {
        Home();
        // The agent record and the current minimum version are kept so that the finally block can
        // restore them.
        var maria = TestServer.Store.AgentByUser("maria");
        var minimum = TestServer.Store.MinAppVersion;
        AccountJobTests.LogOut();
        try
        {
            // With the minimum raised to 99.0, the log-in is expected to stop at the upgrade
            // dialog.
            TestServer.Store.MinAppVersion = "99.0";
            LogIn();
            Assert.True(Device.WaitFor(() => Phone.Screen().Contains("Aggiornamento obbligatorio")), Phone.Screen());
            Assert.Contains("È necessario aggiornare l’app.", Phone.Screen());
            Device.AnswerDialog("Aggiorna ora");
            Assert.Contains(Device.ExternalIntents, i => i.Data?.ToString()?.StartsWith("market://details?id=") == true);
            Assert.False(StaticConf.isLogged);
            // Remaining dialogs are closed before the second log-in.
            for (int i = 0; i < 5 && Device.TopDialog != null; i++) Device.AnswerDialog("positive");

            TestServer.Store.MinAppVersion = minimum;
            maria.PasswordInScadenza = true;
            LogIn();
            Assert.True(Device.WaitFor(() => Device.CurrentActivity is MainJust && Phone.Screen().Contains("La password sta per scadere")), Phone.Screen());
            Device.AnswerDialog("Annulla");
        }
        finally
        {
            TestServer.Store.MinAppVersion = minimum;
            maria.PasswordInScadenza = false;
            // The expiry flag is cleared on the server agent and in both app-side copies, and the
            // message-shown flag is reset, so later log-ins do not bring the warning back; then
            // the organiser logs back in for the other tests.
            AppManager.Instance.JustUserPreferences.PasswordInScadenza = false;
            AppManager.Instance.SyncPropertiesJust.PasswordInScadenza = false;
            StaticConf.isPasswordExpiredMessageShowed = false;
            AccountJobTests.LogBackIn();
        }
        // Checked after the finally block, so it confirms that the log-back-in worked.
        Assert.True(StaticConf.isLogged);
    }
}
