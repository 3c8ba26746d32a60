/*
 * Drives the app's account, session, home, sync, notification and web-page screens through the
 * Device helper as a user would, then checks both the screen text and the test server's Store. All
 * tests share one phone and, between tests, one live session as maria with password "maria1". Each
 * test starts with Phone.Home(). Tests that log out, change a password or cut the network put that
 * state back in a finally block, through LogBackIn or by resetting the passwords, so later tests
 * find it as before. Server data that tests create carries a Unique() suffix so it never collides
 * with earlier rows.
 */
using System.Globalization;
using Android.App;
using Android.Webkit;
using EldaTia.App.Core;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Droid;
using EldaTia.App.Droid.Activities;
using EldaTia.Server;
using Newtonsoft.Json.Linq;
using Xunit;
using Xunit.Abstractions;

namespace EldaTia.Tests;

/// <summary>Account, session, home, sync, notifications and web-page jobs, driven on the phone as the user does.</summary>
public class AccountJobTests
{
    /// <summary>
    /// xUnit's per-test output sink; Screen writes each captured screen here, so a failing run
    /// shows what the phone displayed.
    /// </summary>
    private readonly ITestOutputHelper output;

    public AccountJobTests(ITestOutputHelper output) => this.output = output;

    /// <summary>
    /// Captures the screen text once, logs it and returns it, so one capture serves both the log
    /// and the asserts that search it.
    /// </summary>
    private string Screen()
    {
        var s = Phone.Screen();
        output.WriteLine(s);
        return s;
    }

    /// <summary>
    /// Looked up again on every access, and it is the Store's own Agent: tests read and set its
    /// Password and PasswordExpired directly, and changes the app makes through the server show up
    /// on it.
    /// </summary>
    internal static Agent Maria => TestServer.Store.AgentByUser("maria");

    /// <summary>Logs out through the drawer and its confirmation: the login screen opens.</summary>
    internal static void LogOut()
    {
        // The drawer opens from the toolbar's left button, and log-out asks for confirmation,
        // which is answered "OK" before waiting for the login screen.
        Device.Tap("toolbar_leftBtn");
        Device.PickMenu("nav_logout");
        Device.AnswerDialog("OK");
        Device.WaitFor(() => Device.CurrentActivity is LoginActivity);
    }

    /// <summary>Back to the login screen, then logs in as maria again, so the session is left as found.</summary>
    internal static void LogBackIn()
    {
        // At most 10 steps: each one answers an open alert positively, or else presses Back, until
        // the login screen or the home activity (MainJust) is on top. The bound stops the loop if
        // neither ever appears.
        for (int i = 0; i < 10 && Device.CurrentActivity is not LoginActivity && Device.CurrentActivity is not MainJust; i++)
        {
            if (Device.TopDialog is AlertDialog)
                Device.AnswerDialog("positive");
            else
                Device.Back();
        }
        // Logging in happens only from the login screen; if the loop stopped at MainJust, the
        // session is still live and is kept.
        if (Device.CurrentActivity is LoginActivity)
        {
            Device.Type("etxtUsername", "maria");
            Device.Type("etxtPassword", "maria1");
            Device.Tap("btnLogin");
            Device.WaitFor(() => Device.CurrentActivity is MainJust);
        }
        // Every path ends on the home screen, where the next test expects to start.
        Phone.Home();
    }

    /// <summary>Picks a birth date on the three buttons (day / month / year number pickers).</summary>
    private static void PickBirthDate(string dayButton, string monthButton, string yearButton, DateTime date)
    {
        // Day, month and year each open a picker dialog with the same field id,
        // "dateTimePickerHours". The month goes in as its Italian name, so 10 May 1992 types "10",
        // "maggio", "1992".
        Device.Tap(dayButton);
        Device.Type("dateTimePickerHours", date.Day.ToString(CultureInfo.InvariantCulture));
        Device.AnswerDialog("positive");
        Device.Tap(monthButton);
        Device.Type("dateTimePickerHours", CultureInfo.GetCultureInfo("it-IT").DateTimeFormat.GetMonthName(date.Month));
        Device.AnswerDialog("positive");
        Device.Tap(yearButton);
        Device.Type("dateTimePickerHours", date.Year.ToString(CultureInfo.InvariantCulture));
        Device.AnswerDialog("positive");
    }

    /// <summary>
    /// Six characters taken from a GUID in "N" format (32 hex digits, no hyphens), for example
    /// "3f2a9c".
    /// </summary>
    private static string Unique() => Guid.NewGuid().ToString("N").Substring(0, 6);

    // ---------------------------------------------------------------- sign-up

    [Fact]
    public void SignUp_RequestCodeThenRegisterWithSmsCode_CreatesTheAccountOnTheServer()
    {
        Phone.Home();
        // Agent 00300 must start without a username, so the username asserted below can only have
        // come from this sign-up.
        var paola = TestServer.Store.AgentByCode(Store.Company, "00300");
        Assert.Null(paola.Username);
        LogOut();
        try
        {
            Device.Tap("txtView_signup");
            Device.Type("signup_user", "00300");
            PickBirthDate("birthday_day", "birthday_month", "birthday_year", new DateTime(1992, 5, 10));
            Device.Tap("signup_button");
            Device.WaitFor(() => Device.CurrentActivity is SignupWithCodeActivity);
            Screen();
            SmsCode sms;
            // Single requires exactly one REG code for 00300 in the server's SMS list, and it is
            // read under the store's lock because the server writes that list.
            lock (TestServer.Store.Gate)
                sms = TestServer.Store.Sms.Single(x => x.Kind == "REG" && x.CodInc == "00300");

            // A fresh username on every run, so it never matches a name already in the store.
            string username = "paola." + Unique();
            Device.Type("codice_sms_sms_edit", sms.Code);
            Device.Type("edit_text_user_name", username);
            Device.Type("editTextPassword", "paola.2024!");
            Device.Type("editTextPasswordConfirm", "paola.2024!");
            Device.Tap("buttonRegistra");
            // The app reports the outcome in a dialog, so the server-side checks wait for that
            // dialog first.
            Device.WaitFor(() => Device.TopDialog != null);

            Assert.Equal(username, paola.Username);
            // Another agent's code is stored on this phone, so the app does not log her in.
            Assert.Contains("Registrazione completata", Screen());
            Assert.Equal("paola.2024!", paola.Password);
        }
        finally
        {
            LogBackIn();
        }
    }

    [Fact]
    public void SignUp_AgentCodeNotFiveCharacters_IsRefused()
    {
        Phone.Home();
        LogOut();
        try
        {
            // The code "0030" has four characters; the SMS count taken here shows afterwards that
            // the refusal happened before any code was requested from the server.
            int smsBefore = TestServer.Store.Sms.Count;
            Device.Tap("txtView_signup");
            Device.Type("signup_user", "0030");
            PickBirthDate("birthday_day", "birthday_month", "birthday_year", new DateTime(1992, 5, 10));
            Device.Tap("signup_button");
            Assert.Contains("Il codice non ha la lunghezza corretta", Screen());
            Assert.IsType<SignupActivity>(Device.CurrentActivity);
            Assert.Equal(smsBefore, TestServer.Store.Sms.Count);
        }
        finally
        {
            LogBackIn();
        }
    }

    // ---------------------------------------------------------------- reset password

    [Fact]
    public void ResetPassword_RequestCodeThenSetNewPassword_ChangesThePasswordOnTheServer()
    {
        Phone.Home();
        // A fresh agent with code "9" plus 1000–9999, giving five characters such as "94512", a
        // birth date to match in step 1, and the APP_CRM role. The agent is added to the store
        // under its lock and stays there after the test.
        var agent = new Agent { CodAzi = Store.Company, CodInc = "9" + Random.Shared.Next(1000, 9999), Nome = "BIANCHI  ANNA", Livello = "70", CodAg = "00100", Username = "anna." + Unique(), Password = "old.pass1!", Cellulare = "3331009999", Localita = "Milano", DataNascita = new DateTime(1990, 1, 15), Ruoli = new() { "APP_CRM" } };
        lock (TestServer.Store.Gate)
            TestServer.Store.Agents.Add(agent);
        LogOut();
        try
        {
            Device.Tap("btnResetPassword");
            Screen();
            Device.Type("reset_password_cod_incaricata_edit", agent.CodInc);
            PickBirthDate("reset_password_birthDay", "reset_password_birthMonth", "reset_password_birthYear", agent.DataNascita);
            Device.Tap("button_conferma");
            Device.WaitFor(() => Device.CurrentActivity is ResetPasswordStep2Activity);
            // Step 2's button back to step 1 shows step 1 again, to ask for a new code.
            Device.Tap("reset_password_button_generateCode");
            // Checked at once, with no wait: the step-2 button must already have brought step 1 to
            // the top.
            Assert.IsType<ResetPasswordStep1Activity>(Device.CurrentActivity);
            // This is the second request for a code. Single below still requires exactly one RESET
            // entry for this agent in the SMS list.
            Device.Tap("button_conferma");
            Device.WaitFor(() => Device.CurrentActivity is ResetPasswordStep2Activity);
            Screen();
            SmsCode sms;
            lock (TestServer.Store.Gate)
                sms = TestServer.Store.Sms.Single(x => x.Kind == "RESET" && x.CodInc == agent.CodInc);

            Device.Type("reset_password_codiceSMS_edit", sms.Code);
            Device.Type("reset_password_password_edit", "new.pass2!");
            Device.Type("reset_password_password_conferma_edit", "new.pass2!");
            Device.Tap("reset_password_button");
            Device.WaitFor(() => Device.TopDialog != null);
            var screen = Screen();

            Assert.Equal("new.pass2!", agent.Password);
            // Another agent's code is stored on this phone, so the app does not log her in.
            Assert.Contains("Password aggiornata", screen);
            // Confirming the dialog leaves the user on the login screen, so LogBackIn then logs
            // maria in again.
            Device.AnswerDialog("OK");
            Assert.IsType<LoginActivity>(Device.CurrentActivity);
        }
        finally
        {
            LogBackIn();
        }
    }

    // ---------------------------------------------------------------- change password

    [Fact]
    public void ChangePassword_FromSettings_ChangesThePasswordAndLogsInAgain()
    {
        Phone.Home();
        try
        {
            Device.Tap("toolbar_leftBtn");
            Device.PickMenu("nav_settings");
            // The settings screen is a list, and its items are picked by their visible Italian
            // label.
            Device.TapItem("list", "Cambia password");
            Device.WaitFor(() => Device.CurrentActivity is ChangePasswordActivity);
            Device.Type("user_changepassword_passwordEditText", "maria.2025!");
            Device.Type("user_changepassword_passwordConfirmEditText", "maria.2025!");
            Device.Tap("user_confermaRegistrazioneButton");
            Device.WaitFor(() => Device.TopDialog != null);

            Assert.Contains("Password aggiornata", Screen());
            Assert.Equal("maria.2025!", Maria.Password);
            // The new password must reach both the server's agent and the app's stored
            // preferences, and the session must survive the change.
            Assert.Equal("maria.2025!", AppManager.Instance.JustUserPreferences.Password);
            Assert.True(StaticConf.isLogged);
            Device.AnswerDialog("positive");
        }
        finally
        {
            // maria's password is put back for the other tests (the app's rule would refuse "maria1").
            Maria.Password = "maria1";
            // The app keeps its own copies of the password, in user preferences and in the sync
            // settings. They are set back to match the server's "maria1", so later logins and
            // syncs use the same password.
            AppManager.Instance.JustUserPreferences.Password = "maria1";
            AppManager.Instance.SyncPropertiesJust.HTTPPassword = "maria1";
        }
    }

    /// <summary>
    /// "abcdefgh" fails the app's password rule: the message appears, the server password is
    /// untouched and the screen stays open. Nothing changes, so there is nothing to restore.
    /// </summary>
    [Fact]
    public void ChangePassword_WeakPassword_IsRefused()
    {
        Phone.Home();
        Device.Tap("toolbar_leftBtn");
        Device.PickMenu("nav_settings");
        Device.TapItem("list", "Cambia password");
        Device.WaitFor(() => Device.CurrentActivity is ChangePasswordActivity);
        Device.Type("user_changepassword_passwordEditText", "abcdefgh");
        Device.Type("user_changepassword_passwordConfirmEditText", "abcdefgh");
        Device.Tap("user_confermaRegistrazioneButton");

        Assert.Contains("La password non rispetta i requisiti", Screen());
        Assert.Equal("maria1", Maria.Password);
        Assert.IsType<ChangePasswordActivity>(Device.CurrentActivity);
    }

    // ---------------------------------------------------------------- log out

    [Fact]
    public void LogOut_FromDrawer_ShowsTheLoginScreen()
    {
        Phone.Home();
        try
        {
            LogOut();
            Screen();
            Assert.IsType<LoginActivity>(Device.CurrentActivity);
            // The shared static login flag must drop on log-out. The check after finally shows
            // that LogBackIn raised it again.
            Assert.False(StaticConf.isLogged);
        }
        finally
        {
            LogBackIn();
        }
        Assert.True(StaticConf.isLogged);
    }

    // ---------------------------------------------------------------- profile

    [Fact]
    public void Profile_FromToolbarName_ShowsNameAndCode()
    {
        Phone.Home();
        Device.Tap("toolbar_nomeutenteLinearLayout");
        Device.WaitFor(() => Device.CurrentActivity is ProfileUserActivity);
        var screen = Screen();
        // The profile must show maria's agent code 00100 and her name, in any letter case.
        Assert.Contains("00100", screen);
        Assert.Contains("Maria", screen, StringComparison.OrdinalIgnoreCase);
    }

    // ---------------------------------------------------------------- dashboard

    [Fact]
    public void Dashboard_CardCountersMatchTheLocalData()
    {
        Phone.Home();
        // Expected counts come from the local database at test time: valid customers, future
        // appointments and future events.
        var db = ApplicationDataContext.CtxV2Extender;
        int clienti = db.ClienteRepo.GetValidItems().Count();
        int appuntamenti = db.AppuntamentoRepo.GetFutureAppuntamentiCount();
        int eventi = DBRepository.DBEventoRepo.GetFutureEventsCount();
        // The counters fill in after the screen opens, so the test waits on the customer card
        // before reading all three cards.
        Device.WaitFor(() => Device.FindView("clienti_card/numberTextView") is Android.Widget.TextView t && t.Text == clienti.ToString());
        Screen();
        Assert.Equal(clienti.ToString(), ((Android.Widget.TextView)Device.FindView("clienti_card/numberTextView")).Text);
        Assert.Equal(appuntamenti.ToString(), ((Android.Widget.TextView)Device.FindView("calendario_card/numberTextView")).Text);
        Assert.Equal(eventi.ToString(), ((Android.Widget.TextView)Device.FindView("eventi_card/numberTextView")).Text);
    }

    // ---------------------------------------------------------------- manual sync

    [Fact]
    public void ManualSync_ToolbarIcon_BringsACustomerCreatedOnTheServer()
    {
        Phone.Home();
        var id = Guid.NewGuid();
        string nome = "Sync" + Unique();
        lock (TestServer.Store.Gate)
        {
            // DeepClone copies Franca's sync row, so changing Id and Nome leaves her own row
            // untouched. PutSyncRow then serves the copy as a new customer.
            var row = (JObject)TestServer.Store.Sync["CLIENTI"][Store.ClienteFranca].Data.DeepClone();
            row["Id"] = id;
            row["Nome"] = nome;
            TestServer.Store.PutSyncRow("CLIENTI", row);
        }
        var db = ApplicationDataContext.CtxV2Extender;
        // The customer must be absent locally before the tap, so only the manual sync can bring
        // it.
        Assert.DoesNotContain(db.ClienteRepo.GetValidItems(), c => c.Id == id);

        Device.Tap("toolbar_syncIcon");
        // Polls the local database until the sync has stored the new customer.
        Device.WaitFor(() => db.ClienteRepo.GetValidItems().Any(c => c.Id == id));
        Assert.Contains("Sincronizzazione completata", Screen());
        Assert.Equal(nome, db.ClienteRepo.GetValidItems().Single(c => c.Id == id).Nome);
    }

    // ---------------------------------------------------------------- database to support

    [Fact]
    public void SendDatabaseToSupport_FromSettings_UploadsTheDatabase()
    {
        Phone.Home();
        // Upload count before the request, so the wait below only ends on a new upload.
        int before = TestServer.Store.DatabaseUploads.Count;
        Device.Tap("toolbar_leftBtn");
        Device.PickMenu("nav_settings");
        Device.TapItem("list", "Aiuto");
        Assert.Contains("Vuoi inviare i dati dell'app all'assistenza?", Screen());
        Device.AnswerDialog("positive");
        Device.WaitFor(() => TestServer.Store.DatabaseUploads.Count > before);
        Assert.Contains("Dati inviati all'assistenza", Screen());
        var upload = TestServer.Store.DatabaseUploads.Last();
        Assert.Equal("00100", upload.CodInc);
        // The first 16 bytes of every SQLite 3 database file are "SQLite format 3" followed by a
        // zero byte, so this proves the upload is a SQLite database file.
        Assert.Equal("SQLite format 3\0", System.Text.Encoding.ASCII.GetString(upload.Bytes, 0, 16));
    }

    // ---------------------------------------------------------------- notifications

    /// <summary>The row of the notification list that shows this title, or null.</summary>
    private static Android.Views.View NotificationRow(string title) => Device.Run(() =>
    {
        // Null when the list view or its adapter does not exist yet, so callers can poll this
        // until the list is ready.
        if (Device.FindView("notification_recyclerview_element_list") is not AndroidX.RecyclerView.Widget.RecyclerView list || list.GetAdapter() is not { } rows)
            return null;
        // Walks every adapter position through Row and matches the title TextView exactly. If no
        // row matches, the result is null, which also serves as proof that a row was deleted.
        return Enumerable.Range(0, rows.ItemCount).Select(i => rows.Row(list, i).ItemView)
            .FirstOrDefault(v => v.FindViewById<Android.Widget.TextView>(Resource.Id.notificationTitleText).Text == title);
    });

    [Fact]
    public void Notifications_ListShowsThemAndMarkReadAndDeleteReachTheServer()
    {
        Phone.Home();
        string title = "Avviso " + Unique();
        // A notification in the shape of the server's list, addressed to agent 00100, unread and
        // not deleted. The test keeps this same JObject, so the flags the server sets on it can be
        // read directly.
        var notifica = JObject.FromObject(new { notification_id = Guid.NewGuid(), notification_icon = "info", notification_date = DateTime.Now, notification_group = "GENERALE", notification_priority = "N", already_read = false, title, short_text = "Testo breve", body = "Corpo", notification_image_preview = "", notification_image = "", notification_type = "INFO", actions = new object[0], COD_INC = "00100", DELETED = false });
        lock (TestServer.Store.Gate)
            TestServer.Store.Notifiche.Add(notifica);

        // The toolbar's right-hand animated icon opens the notification list.
        Device.Tap("toolbar_rightImage_animated");
        Device.WaitFor(() => NotificationRow(title) != null);
        var screen = Screen();
        Assert.IsType<NotificationListActivity>(Device.CurrentActivity);
        // "Benvenuta" belongs to a notification already in the store, and it must be listed next
        // to the new one.
        Assert.Contains("Benvenuta", screen);
        Assert.Contains(title, screen);

        // A tap on the row opens it and marks it read.
        Device.TapItem("notification_recyclerview_element_list", title);
        Device.WaitFor(() => (bool)notifica["already_read"]);
        Assert.True((bool)notifica["already_read"]);

        // The row's bin icon deletes it.
        Device.Tap($"notification_recyclerview_element_list/{title}/notificationDeleteButton");
        Device.WaitFor(() => NotificationRow(title) == null);
        Assert.True((bool)notifica["DELETED"]);
        Assert.DoesNotContain(title, Screen());
    }

    // ---------------------------------------------------------------- web pages

    internal static WebView Page()
    {
        WebView web = null;
        // Screens name their web view either "webViewPuro" or "webview". The wait ends once one of
        // them has a URL, so the page load has started.
        Device.WaitFor(() => (web = (Device.FindView("webViewPuro") ?? Device.FindView("webview")) as WebView) is { Url: not null });
        return web;
    }

    /// <summary>Home, then the drawer's item; the page that its screen loads.</summary>
    private static WebView PageFromDrawer<TActivity>(string menuItem)
    {
        // Starts from home, so the drawer item is picked from the same state in every test.
        Phone.Home();
        Device.Tap("toolbar_leftBtn");
        Device.PickMenu(menuItem);
        Device.WaitFor(() => Device.CurrentActivity is TActivity);
        return Page();
    }

    /// <summary>
    /// Back hands the key to the page (window.AppBack()); the page then asks the app to close it through
    /// AppHandler.CloseWebView(), which the test does in the page's place.
    /// </summary>
    private static void LeavePage(WebView web)
    {
        // The activity is kept so the wait can tell when another activity has replaced it.
        var pageActivity = Device.CurrentActivity;
        Device.Back();
        Assert.Contains("window.AppBack()", web.ScriptsRun);
        // The page's close request to the app, played by the test, which must close the page
        // activity.
        Device.Page("closeWebView");
        Device.WaitFor(() => Device.CurrentActivity != pageActivity);
        Assert.NotSame(pageActivity, Device.CurrentActivity);
    }

    [Fact]
    public void Help_FromDrawer_LoadsTheHelpPage()
    {
        var web = PageFromDrawer<TutorialActivity>("nav_tutorial");
        // Only the start of the URL is checked, so the help page may carry a query string.
        Assert.StartsWith(TestServer.BaseUrl + "web/help", web.Url);
        LeavePage(web);
    }

    [Fact]
    public void CureNature_FromSettings_LoadsTheNaturePage()
    {
        Phone.Home();
        Device.Tap("toolbar_leftBtn");
        Device.PickMenu("nav_settings");
        Device.TapItem("list", "Ho cura della natura");
        Device.WaitFor(() => Device.CurrentActivity is CureNatureActivity);
        var web = Page();
        // The page is a route of the web app: the base path is checked, then the route after "#".
        Assert.StartsWith(TestServer.BaseUrl + "web/", web.Url);
        Assert.EndsWith("#/ho-cura-della-natura", web.Url);
        LeavePage(web);
    }

    [Fact]
    public void ProductInfo_FromDrawer_LoadsTheProductInfoPage()
    {
        var web = PageFromDrawer<InfoProductsActivity>("nav_info_products");
        Assert.Equal(TestServer.BaseUrl + "web/infoproducts", web.Url);
        LeavePage(web);
    }

    [Fact]
    public void DigitalBadge_FromDrawer_LoadsTheBadgePage()
    {
        var web = PageFromDrawer<DigitalCardActivity>("nav_digital_badge");
        Assert.StartsWith(TestServer.BaseUrl + "web/", web.Url);
        Assert.EndsWith("#/digital-card", web.Url);
        LeavePage(web);
    }

    [Fact]
    public void Statistics_FromDrawer_LoadsTheStatisticsPage()
    {
        var web = PageFromDrawer<StatisticsActivity>("nav_statistiche");
        Assert.StartsWith(TestServer.BaseUrl + "web/", web.Url);
        Assert.EndsWith("#/statistics", web.Url);
        LeavePage(web);
    }
    // ---------------------------------------------------------------- expired password at log-in (+ stale-data warning)

    [Fact]
    public void ExpiredPassword_ChangedAtLogIn_CompletesTheLoginWithoutStaleDataWarning()
    {
        Phone.Home();
        LogOut();
        // The flag is set after logging out, so the next log-in receives the expired-password
        // answer.
        Maria.PasswordExpired = true;
        try
        {
            // Inserts a local customer the server has not received, so there is local data that
            // has not yet been sent to the server while this login runs.
            ApplicationDataContext.CtxV2Extender.ClienteRepo.Insert(new EldaTia.App.Core.DataModels.Cliente { Nome = "Ada", Cognome = "Scaduta" + Unique(), Sesso = "F", TipoCliente = "P" });
            Device.Type("etxtUsername", "maria");
            Device.Type("etxtPassword", "maria1");
            Device.Tap("btnLogin");
            Device.WaitFor(() => Device.TopDialog != null);
            Assert.Contains("La password è scaduta", Screen());
            Device.AnswerDialog("Aggiorna");
            Assert.IsType<ChangePasswordActivity>(Device.CurrentActivity);
            Device.Type("user_changepassword_passwordEditText", "maria.2026!");
            Device.Type("user_changepassword_passwordConfirmEditText", "maria.2026!");
            Device.Tap("user_confermaRegistrazioneButton");
            Device.WaitFor(() => Device.TopDialog != null);
            Assert.Contains("Password aggiornata", Screen());
            Device.AnswerDialog("positive");

            // Screen() is the failure message, so a failed wait logs what the phone showed.
            Assert.True(Device.WaitFor(() => Device.CurrentActivity is MainJust), Screen());
            Assert.Equal("maria.2026!", Maria.Password);
            Assert.True(StaticConf.isLogged);
            // Half a second of idle time lets a late warning appear before the check that it is
            // absent.
            Device.WaitIdle(500);
            Assert.DoesNotContain("non sincronizzati", Screen());
        }
        finally
        {
            // The flag and every copy of the password go back to "maria1" before LogBackIn logs in
            // with it.
            Maria.PasswordExpired = false;
            Maria.Password = "maria1";
            AppManager.Instance.JustUserPreferences.Password = "maria1";
            AppManager.Instance.SyncPropertiesJust.HTTPPassword = "maria1";
            LogBackIn();
        }
    }
    [Fact]
    public void Statistics_Offline_SaysTheyNeedAConnection()
    {
        Phone.Home();
        // Network access reported as none, so opening statistics must stop at the connectivity
        // check.
        Microsoft.Maui.Networking.Connectivity.NetworkAccess = Microsoft.Maui.Networking.NetworkAccess.None;
        try
        {
            Device.Tap("toolbar_leftBtn");
            Device.PickMenu("nav_statistiche");
            // Polls with Phone.Screen, which writes nothing to the output, so only the final
            // screen is logged if the wait fails.
            Assert.True(Device.WaitFor(() => Phone.Screen().Contains("snackbar: Le statistiche richiedono una connessione a internet")), Screen());
        }
        finally
        {
            // Connection restored even on failure, so the later tests run online.
            Microsoft.Maui.Networking.Connectivity.NetworkAccess = Microsoft.Maui.Networking.NetworkAccess.Internet;
        }
        // After the snackbar the statistics screen must not stay open.
        Assert.True(Device.WaitFor(() => Device.CurrentActivity is not StatisticsActivity));
    }
}
