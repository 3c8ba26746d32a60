/*
 * Checks start-up through Phone.Home: the organiser ends on the home screen with no log-in
 * activity left, a server session, her cards shown and no queued errors. It also checks that the
 * home date is written in Italian and that settings opens without the loading text. Both tests
 * share one phone, so the second goes back home after opening settings.
 */
using Android.App;
using EldaTia.App.Core.Config;
using EldaTia.App.Droid.Activities;
using Xunit;

namespace EldaTia.Tests;

/// <summary>The app started as Android starts it (MainApplication → Setup → App → SplashActivity) and logged in from there.</summary>
public class StartTests
{
    [Fact]
    public void Organiser_logs_in_from_the_start_and_home_shows_her_cards()
    {
        Phone.Home();

        Assert.IsType<MainJust>(Device.CurrentActivity);
        Assert.DoesNotContain(Device.Activities, a => a is LoginActivity);
        Assert.True(StaticConf.isLogged);
        Assert.Contains(TestServer.Store.Sessions.Values, s => s.Agent.Username == "maria");
        var home = Phone.Screen();
        Assert.Contains("Vendite speciali", home);
        Assert.Contains("Reclutamenti", home);
        Assert.Empty(Device.Errors);
    }

    [Fact]
    public void Home_reads_todays_date_in_Italian_and_a_screen_opens_without_the_loading_text()
    {
        Phone.Home();
        // The "dd MMMM yyyy" format under it-IT gives a two-digit day, the full Italian month name
        // and the year.
        Assert.Contains("Oggi " + DateTime.Now.ToString("dd MMMM yyyy", new System.Globalization.CultureInfo("it-IT")), Phone.Screen());

        Device.Tap("toolbar_leftBtn");
        Device.PickMenu("nav_settings");
        Assert.IsType<SettingsActivity>(Device.CurrentActivity);
        Assert.DoesNotContain("Caricamento in corso", Phone.Screen());
        Phone.Home();
    }
}
