using Android.App;
using EldaTia.App.Droid;
using EldaTia.App.Droid.Activities;

namespace EldaTia.Tests;

/// <summary>
/// The app on the stand-in phone, started the way Android starts it (MainApplication → Setup → App, then the launcher
/// activity) against the test server, and logged in as the seeded organiser (maria). Tests drive it as a user does.
/// </summary>
public static class Phone
{
    private static bool started;

    /// <summary>Starts the app once and logs in; afterwards goes back to the home screen.</summary>
    public static void Home()
    {
        if (!started)
        {
            // The database is the one CoreTests prepares (ApplicationDataContext opens once per process).
            _ = new CoreDatabaseFixture().AppFolder;
            Device.DataFolder = Path.Combine(Path.GetTempPath(), "eldatia-phone-" + Guid.NewGuid().ToString("N"));
            Device.Start(typeof(MainApplication));
            Device.Launch();
            Device.Type("etxtUsername", "maria");
            Device.Type("etxtPassword", "maria1");
            Device.Tap("btnLogin");
            // First log-in on this device: the welcome dialog starts the full download.
            Device.AnswerDialog("OK");
            Device.WaitFor(() => Device.CurrentActivity is MainJust && Device.Messages.Any(m => m.Text.StartsWith("Sincronizzazione completata")), 60000);
            started = true;
        }
        // A dialog left open (home's "Ci sono dati non sincronizzati" does not close on Back) is answered; a screen that Back
        // does not leave (a web page takes Back for itself) is closed.
        for (int i = 0; i < 5 && Device.OpenDialogs.Count > 0; i++) Device.AnswerDialog("positive");
        for (int i = 0; i < 10 && Device.CurrentActivity is not MainJust; i++) Device.Back();
        for (int i = 0; i < 10 && Device.CurrentActivity is not MainJust; i++) { Device.Run(() => Device.CurrentActivity.Finish()); Device.WaitIdle(); }
        for (int i = 0; i < 5 && Device.OpenDialogs.Count > 0; i++) Device.AnswerDialog("positive");
    }

    /// <summary>The screen as the user sees it (activity, views with their texts, list rows, dialogs, messages).</summary>
    public static string Screen() => Device.Screen();
}
