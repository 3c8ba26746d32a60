using System.Reflection;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Services;
using MvvmCross;
using Newtonsoft.Json;
using Newtonsoft.Json.Schema;
using Newtonsoft.Json.Schema.Generation;
using SQLite;
using Xunit;
using CoreSync = EldaTia.App.Core.Sync.Sync;

namespace EldaTia.Tests;

/// <summary>
/// ApplicationDataContext and DB are process-wide singletons, so the database is prepared and
/// opened once here: an app-folder database left by an older version (snapshot version 3, table
/// E_HOTELS_ATTIVAZIONI and column E_EVENTO.NOTE missing both in the file and in the snapshot),
/// opened the way the app opens it at start-up.
/// </summary>
public sealed class CoreDatabaseFixture
{
    private static readonly Lazy<string> prepared = new(Prepare);

    public string AppFolder => prepared.Value;

    private static string Prepare()
    {
        var appFolder = Path.Combine(Path.GetTempPath(), "eldatia-core-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(appFolder);
        // FileService roots the database in LocalApplicationData, which is $XDG_DATA_HOME here.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", appFolder);
        Mvx.IoCProvider.RegisterSingleton<IFileService>(new FileService());

        string dbPath = Mvx.IoCProvider.Resolve<IFileService>().GetFileDBPath();
        using (var old = new SQLiteConnection(dbPath))
        {
            old.CreateTable<MigrationModel>();
            var snapshot = new List<JSchema>();
            var generator = new JSchemaGenerator { SchemaIdGenerationHandling = SchemaIdGenerationHandling.AssemblyQualifiedName };
            foreach (var type in typeof(Evento).Assembly.GetTypes().Where(t => t.IsClass && t.Namespace == "EldaTia.App.Core.Models" && t.GetCustomAttribute<TableAttribute>() != null))
            {
                if (type == typeof(HotelsAttivazioni))
                    continue;
                old.CreateTable(type);
                var schema = generator.Generate(type);
                if (type == typeof(Evento))
                    schema.Properties.Remove("NOTE");
                snapshot.Add(schema);
            }
            old.Execute("ALTER TABLE E_EVENTO DROP COLUMN NOTE");
            old.Insert(new MigrationModel { Version = 3, Time = DateTime.Now, SerializeTypes = JsonConvert.SerializeObject(snapshot) });
        }

        ApplicationDataContext.Init(true);
        return appFolder;
    }
}

public class CoreTests : IClassFixture<CoreDatabaseFixture>
{
    private readonly CoreDatabaseFixture fixture;

    public CoreTests(CoreDatabaseFixture fixture)
    {
        this.fixture = fixture;
        _ = fixture.AppFolder;
    }

    [Fact]
    public void Upgrade_AddsTableAndColumnMissingFromSnapshot()
    {
        SQLiteConnection db = ApplicationDataContext.Instance.GetDB();

        Assert.StartsWith(fixture.AppFolder, db.DatabasePath);
        Assert.Empty(ApplicationDataContext.Instance.GetErrors());
        Assert.NotEmpty(db.GetTableInfo("E_HOTELS_ATTIVAZIONI"));
        Assert.Contains(db.GetTableInfo("E_EVENTO"), c => c.Name == "NOTE");
        // The new snapshot is recorded, so the next start does not compare again.
        Assert.Equal(4, db.Table<MigrationModel>().ToList().Max(m => m.Version));
    }

    [Fact]
    public void RepositorySave_IsPushedByNextSync()
    {
        var ctx = ApplicationDataContext.CtxV2Extender;
        var server = new RecordingSyncServer();
        var sync = new CoreSync(server, ctx);

        var cliente = new Cliente { Nome = "Maria", Cognome = "Rossi" };
        ctx.ClienteRepo.Insert(cliente);
        Assert.True(sync.SyncEntity(new Cliente(), true, SyncObject.SyncDirection.PushOnly).Success);
        Assert.Contains(cliente.Id, server.Pushed);

        // After a successful push nothing is left to send...
        server.Pushed.Clear();
        sync.SyncEntity(new Cliente(), true, SyncObject.SyncDirection.PushOnly);
        Assert.Empty(server.Pushed);

        // ...until the row is saved again.
        cliente.Telefono = "3330000000";
        ctx.ClienteRepo.Update(cliente);
        sync.SyncEntity(new Cliente(), true, SyncObject.SyncDirection.PushOnly);
        Assert.Equal(new[] { cliente.Id }, server.Pushed);
    }

    /// <summary>
    /// Server side of the push: records the pushed rows and accepts them all.
    /// </summary>
    private class RecordingSyncServer : ISyncApi
    {
        public List<Guid> Pushed { get; } = new List<Guid>();

        public PullResponseModel PullSync(IBaseSyncEntity table, string tableName, string serverTableName, DateTime? since = null)
            => throw new NotSupportedException();

        public PushResponseModel PushSync(PushRequestModel syncModel)
        {
            var response = new PushResponseModel();
            response.ApiServiceResponse.Success = true;
            foreach (var entity in syncModel.Entities.SelectMany(e => e.Entities))
            {
                Pushed.Add(entity.Id);
                response.ApiServiceResponse.Entities.Add(new PushResponseModel.ServiceResponse.Entity { Id = entity.Id.ToString(), RowState = (int)RowStateEnum.Ok });
            }
            return response;
        }
    }
}
