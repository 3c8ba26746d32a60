/*
 * Checks the analytics tracker end to end against a local HTTP listener: the report is posted as
 * JSON with the application id header, the test answers with a chosen status, and Track's result
 * must follow that status.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using AnalyticsTrack.SDK.Class;
using AnalyticsTrack.SDK.Model;
using Xunit;

namespace EldaTia.Tests;

public class AnalyticsTrackerTests
{
    [Theory]
    [InlineData(200, true)]
    [InlineData(500, false)]
    public async Task Track_PostsReportAndAnswersByStatus(int status, bool expected)
    {
        // Binding to port 0 and stopping at once yields a free loopback port for HttpListener to
        // take.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();

        var tracker = new AnalyticsApiTracker("APP-ID", $"http://127.0.0.1:{port}/analytics");
        // Track stays pending until the listener's response is closed below, so it is not awaited
        // here.
        Task<bool> track = tracker.Track(new AnalyticsApiRequestModel { Application = "AppEldaTia", Level = "Error", Message = "boom", Date = new DateTime(2024, 5, 6) });

        // The timeout makes a tracker that never sends fail the test instead of hanging it.
        HttpListenerContext ctx = await listener.GetContextAsync().WaitAsync(TimeSpan.FromSeconds(10));
        string body = await new StreamReader(ctx.Request.InputStream).ReadToEndAsync();
        ctx.Response.StatusCode = status;
        ctx.Response.Close();

        // Status 200 must give true; 500 must give false.
        Assert.Equal(expected, await track.WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.Equal("POST", ctx.Request.HttpMethod);
        Assert.Equal("/analytics", ctx.Request.Url.AbsolutePath);
        Assert.Equal("APP-ID", ctx.Request.Headers["X-JUST-ANALYTICS"]);
        Assert.StartsWith("application/json", ctx.Request.ContentType);
        JsonElement json = JsonDocument.Parse(body).RootElement;
        Assert.Equal("AppEldaTia", json.GetProperty("Application").GetString());
        Assert.Equal("Error", json.GetProperty("Level").GetString());
        Assert.Equal("boom", json.GetProperty("Message").GetString());
        Assert.Equal(new DateTime(2024, 5, 6), json.GetProperty("Date").GetDateTime());
        // A StackTrace left unset must be absent from the body, not sent as null.
        Assert.False(json.TryGetProperty("StackTrace", out _));
    }
}
