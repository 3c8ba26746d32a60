using System.Runtime.CompilerServices;
using EldaTia.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EldaTia.Tests;

/// <summary>
/// The replacement server, started once for the test run on a free loopback port before any test
/// touches the app: ELDATIA_SERVER points the app's addresses (StaticConf.SyncServiceNames) at it, ELDATIA_GEOCODING
/// the map service's (Utilities/Geolocate).
/// </summary>
public static class TestServer
{
    public static WebApplication Host { get; private set; }
    public static string BaseUrl { get; private set; }
    public static Store Store => Host.Services.GetRequiredService<Store>();

    [ModuleInitializer]
    internal static void Start()
    {
        Host = ServerHost.Build("http://127.0.0.1:0");
        Host.StartAsync().GetAwaiter().GetResult();
        BaseUrl = Host.Urls.First().TrimEnd('/') + "/";
        Environment.SetEnvironmentVariable("ELDATIA_SERVER", BaseUrl);
        Environment.SetEnvironmentVariable("ELDATIA_GEOCODING", BaseUrl);
    }
}
