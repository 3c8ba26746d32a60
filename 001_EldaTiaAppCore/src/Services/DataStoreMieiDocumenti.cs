/*
 * Implements IDataStore for the MieiDocumenti documents area over the injected IWebApiHelper.
 * Listing reaches the server through GetFilesDirectoriesMieiDocumenti, with null for the top
 * listing or a parent id for the contents under that parent, and Log posts a record of a document
 * operation. Each of these first initialises the helper for ServerAppAPI, while Count uses the
 * helper as it stands.
 */
#nullable enable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime;
using System.Threading.Tasks;
using EldaTia.App.Core;
using EldaTia.App.Core.Services;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Maui.Devices.Sensors;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using Newtonsoft.Json.Schema.Generation;
using static SQLite.TableMapping;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Messages;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Config;

namespace EldaTia.App.Core.Services
{
    public class DataStoreMieiDocumenti : IDataStore<MieiDocumenti>
    {



        public DataStoreMieiDocumenti(IWebApiHelper webApiHelper)
        {
            WebApiHelper = webApiHelper;
        }
        public IWebApiHelper WebApiHelper { get; }

        public Task<bool> AddItemAsync(MieiDocumenti item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Unlike the other calls it does not run Init first, so it relies on the helper already
        /// being set for the right service; the number comes from GetCountIndividuazioniToManage.
        /// </summary>
        public async Task<int> Count()
        {
            return await WebApiHelper.GetCountIndividuazioniToManage();
        }

        public Task<bool> DeleteItemAsync(string id)
        {
            throw new NotImplementedException();
        }

        public async Task<MieiDocumenti> GetItemAsync(string id)
        {
            return await Task.FromException<MieiDocumenti>(new NotImplementedException());
        }


        /// <summary>
        /// take, skip and forceRefresh are ignored; passing null instead of a parent id asks for
        /// the top listing.
        /// </summary>
        public async Task<IEnumerable<MieiDocumenti>> GetItemsAsync(int? take = null, int? skip = null, bool forceRefresh = false)
        {
            WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAppAPI);
            return await WebApiHelper.GetFilesDirectoriesMieiDocumenti(null);
        }


        /// <summary>
        /// The parent id is handed to the same helper call, so a folder's contents come back in the
        /// same shape as the top listing.
        /// </summary>
        public async Task<IEnumerable<MieiDocumenti>> GetItemsAsyncFromReferenceID(string parentID, bool forceRefresh = false)
        {

            WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAppAPI);
            return await WebApiHelper.GetFilesDirectoriesMieiDocumenti(parentID);


        }



        public async Task<bool> UpdateItemAsync(MieiDocumenti item)
        {
            return await Task.FromException<bool>(new NotImplementedException());
        }
        public Task<bool> UpdateItemsAsync(IEnumerable<MieiDocumenti> items)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Posts one log entry with the file id, its path, the kind of operation and the search
        /// text; the helper's boolean result is returned as is.
        /// </summary>
        public async Task<bool> Log(Guid? idFile,string pathFile, string tipoOperazione, string testoRicerca)
        {
            WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAppAPI);
            return await WebApiHelper.PostDocumentiLog(idFile, pathFile, tipoOperazione, testoRicerca);
        }

        public Task<IEnumerable<MieiDocumenti>> GetItemsAsyncFromReferenceID(string parentID, int? take = null, int? skip = null, bool forceRefresh = false)
        {
            throw new NotImplementedException();
        }

        public Task<int> Count(string parentID)
        {
            throw new NotImplementedException();
        }
    }
}
