/*
 * Calls the app's web API helper and sync client directly, without the phone screens, against the
 * server started for the run. The constructor runs App.Initialize only when IWebApiHelper cannot
 * yet be resolved from the MvvmCross container, so services are registered once per process
 * whichever test runs first. It then resolves the helper that each test uses.
 */
using System.Net;
using EldaTia.App.Core;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Sync;
using MvvmCross;
using Xunit;

namespace EldaTia.Tests;

/// <summary>WebApiHelper and the sync client against the replacement server, with the services App registers.</summary>
public class ServerTests
{
    private readonly IWebApiHelper api;

    public ServerTests()
    {
        if (!Mvx.IoCProvider.CanResolve<IWebApiHelper>())
            new EldaTia.App.Core.App().Initialize();
        api = Mvx.IoCProvider.Resolve<IWebApiHelper>();
    }

    [Fact]
    public async Task LogIn_GoodCredentialsGiveTokenWrongAndExpiredAreRefused()
    {
        // LoginAccess returns a tuple: the status code, an error text that is checked by prefix,
        // and the JSON body that holds access_token.
        var ok = await api.LoginAccess("maria", "maria1");
        Assert.Equal(HttpStatusCode.OK, ok.Item1);
        Assert.False(string.IsNullOrEmpty(ok.Item3.Value<string>("access_token")));

        var wrong = await api.LoginAccess("maria", "sbagliata");
        Assert.Equal(HttpStatusCode.BadRequest, wrong.Item1);
        Assert.StartsWith("invalid_grant", wrong.Item2);

        // Correct credentials for anna are still refused, with a password_expired error rather
        // than invalid_grant.
        var expired = await api.LoginAccess("anna", "anna1");
        Assert.Equal(HttpStatusCode.BadRequest, expired.Item1);
        Assert.StartsWith("password_expired", expired.Item2);
    }

    [Fact]
    public async Task Sync_CustomerPushedByOneDeviceComesBackOnPullFromAnother()
    {
        string token = (await api.LoginAccess("lucia", "lucia1")).Item3.Value<string>("access_token");
        var cliente = new Cliente { Id = Guid.NewGuid(), Nome = "Giulia", Cognome = "Verdi" };

        var push = new PushRequestModel();
        // The entity list is keyed by the customer's ServerKeyName; the response must list its id
        // with RowState Ok.
        push.Entities.Add(new PushRequestModel.Entity { Key = cliente.ServerKeyName, Entities = new[] { cliente } });
        var pushed = new LanterexSyncApi(token, "device-A", StaticConf.SyncServiceNames.ServerAppAPI).PushSync(push);
        Assert.True(pushed.ApiServiceResponse.Success);
        Assert.Contains(pushed.ApiServiceResponse.Entities, e => e.Id == cliente.Id.ToString() && e.RowState == (int)RowStateEnum.Ok);

        // The same token pulls under another device id, so the customer must come back to a second
        // device.
        var pulled = new LanterexSyncApi(token, "device-B", StaticConf.SyncServiceNames.ServerAppAPI)
            .PullSync(new Cliente(), "CLIENTI", "CLIENTI");
        var back = Assert.Single(pulled.Entities.Cast<Cliente>(), c => c.Id == cliente.Id);
        Assert.Equal("Verdi", back.Cognome);
        // The pushed customer had no CodInc set, yet it comes back as 00200.
        Assert.Equal("00200", back.CodInc);
    }

    [Fact]
    public void Sync_PushWithoutValidTokenIsRefused()
    {
        var push = new PushRequestModel();
        push.Entities.Add(new PushRequestModel.Entity { Key = "CLIENTI", Entities = new[] { new Cliente { Id = Guid.NewGuid(), Nome = "X" } } });
        // "scaduto" is not a token the server issued, so the push must get 401 and an unsuccessful
        // response.
        var pushed = new LanterexSyncApi("scaduto", "device-A", StaticConf.SyncServiceNames.ServerAppAPI).PushSync(push);
        Assert.Equal(HttpStatusCode.Unauthorized, pushed.HttpStatusCode);
        Assert.False(pushed.ApiServiceResponse.Success);
    }
}
