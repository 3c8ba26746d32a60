/*
 * Synchronizes one local table with the server through ISyncApi, using IDB for the table's
 * repository and its last-sync timestamp. SyncEntity resolves local and server table names by
 * reflection and optionally reads the last sync date. It then pushes rows changed since that date
 * and writes the server's per-row state back into local rows. Next it pulls server rows changed
 * since the same date and inserts or updates them locally. The nested SyncResult gathers the
 * outcome, and the stored sync date moves forward only when every step that ran succeeded.
 */
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.Types;
using Newtonsoft.Json;
using System.Net;

namespace EldaTia.App.Core.Sync
{
    /// <summary>
    /// uno per db
    /// </summary>
    public class Sync
    {
        /// <summary>
        /// alla dichiarazione
        /// </summary>
        /// <param name="server"></param>
        /// <param name="db"></param>
        public Sync(ISyncApi server, IDB db)
        {
            _server = server;
            this.db = db;
        }

        private readonly ISyncApi _server;
        private IDB db;


        /// <summary>
        /// Synchronizza l'entity table
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="table"></param>
        /// <param name="useLastSyncDate"></param>
        /// <param name="syncDirection"></param>
        /// <returns></returns>
        public SyncResult SyncEntity<T>(T table,
            bool useLastSyncDate = true, SyncObject.SyncDirection syncDirection =  SyncObject.SyncDirection.Full) where T : IBaseSyncEntity, new()
        {
            // Success starts true and each step ANDs its own outcome into it, so any single
            // failure leaves it false.
            var sr = new SyncResult();

            

            var tableName = Reflection.GetSyncTableName(table);
            var serverTableName = Reflection.GetSyncServerTableName(table);

            var repo = db.GetGenericRepo<T>(tableName);

            DateTime? since = null;
            if (useLastSyncDate)
            {
                // This same since value feeds both the push query and the pull request.
                since = db.SyncObjectRepo.GetLastSyncDate(tableName);
            }
            // The snapshot is loaded once. Push writes server row states into these same objects,
            // so the pull step later copies those updated states.
            var items = repo.GetItems().ToList();

            if(syncDirection == SyncObject.SyncDirection.Full || syncDirection == SyncObject.SyncDirection.PushOnly)
            {
                //righe da pushare
                var changedItems = repo.GetChangedItems(since);

                //rigenera l'entity
                var reqModel = new PushRequestModel();

                var e = new PushRequestModel.Entity();
                e.Key = serverTableName;
                e.Entities = (IEnumerable<IBaseSyncEntity>)changedItems.ToList();
                reqModel.Entities.Add(e);

                // With no changed rows the push is skipped and Success is left unchanged.
                if (reqModel.Entities[0].Entities.Count() > 0)
                {
                    var pushResult = _server.PushSync(reqModel);                    
                    sr.Success &= pushResult.ApiServiceResponse.Success;
                    sr.AddMessage("PushSync.Result:" + pushResult.ToString());
                    if (pushResult.ApiServiceResponse.Success)
                    {


                        //upd dei flags c# object
                        foreach (var ent in pushResult.ApiServiceResponse.Entities)
                        {
                            // A returned Id that is not a valid GUID makes new Guid throw, ending
                            // SyncEntity. Ids missing from the snapshot are ignored.
                            var row = items.Where(x => x.Id == new Guid(ent.Id)).FirstOrDefault();
                            //l'update è mandatorio (per cap del db mobile volutamente incompleta...)
                            if (row != null)
                            {
                                if (row.Id != Guid.Empty)
                                {
                                    // Rows the server flags as not Ok are still saved locally,
                                    // with their state and message; the message is also added as a
                                    // warning.
                                    if (ent.RowStateValue != RowStateEnum.Ok)
                                    {
                                        sr.AddWarning(ent.RowErrorMessage);
                                    }
                                    row.RowState = ent.RowStateValue;
                                    row.RowErrorState = ent.RowErrorMessage;

                                    repo.Update(row, true);
                                }
                            }
                        }

                    }
                    else
                    {
                        // Error may end up null when the failure carried no exception.
                        sr.Error = pushResult.ApiServiceResponse?.Ex?.Message;
                    }
                }
                else
                {
                    sr.AddMessage($"PushSync {tableName} nothing to push");
                }
            }



            // The new sync time is taken before the pull request. Server changes stamped after
            // this moment are therefore requested again on the next run.
            var since2 = DateTime.UtcNow;

            if (syncDirection == SyncObject.SyncDirection.Full || syncDirection == SyncObject.SyncDirection.PullOnly)
            {

                //fetch
                var rowIns = 0;
                var rowUpd = 0;
                var rowDel = 0;
                var success2 = false;
                // The pull uses the original since, not since2.
                var pullResult = _server.PullSync(table, tableName, serverTableName, since);
                // Only HTTP 200 counts as success; any other code sets Error to the status name
                // and leaves success2 false.
                if (pullResult.HttpStatusCode == System.Net.HttpStatusCode.OK)
                {
                    success2 = true;
                    foreach (IBaseSyncEntity row in pullResult.Entities)
                    {
                        var lRow = items.Where(x => x.Id == row.Id).FirstOrDefault();

                        // Rows absent from the snapshot are inserted. For example, with local rows
                        // A and B, a pull returning B and C updates B and inserts C.
                        if (lRow == null || lRow.Id == Guid.Empty)
                        {
                            repo.Insert((T)row);
                            rowIns++;
                        }
                        else
                        {
                            // A row with Deleted set is still written through Update, as a soft
                            // delete, and is counted in rowDel.
                            if (row.Deleted != null)
                            {
                                repo.Update((T)row, true);
                                rowDel++;
                            }
                            else
                            {
                                //mantiene lo stato corrente locale
                                row.RowState = lRow.RowState;
                                row.RowErrorState = lRow.RowErrorState;

                                repo.Update((T)row, true);
                                rowUpd++;
                            }
                        }
                    }
                }
                else
                {
                    sr.Error = pullResult.HttpStatusCode.ToString();
                }

                // A failed pull clears Success even when the push succeeded.
                sr.Success &= success2;
                sr.AddMessage("Pull.Result:" + pullResult.ToString());
                sr.AddMessage($"Pull:rowIns={rowIns}");
                sr.AddMessage($"Pull:rowUpd={rowUpd}");
                sr.AddMessage($"Pull:rowDel={rowDel}");
            }

            // On failure the old date stays in place, so the next run resends and refetches the
            // same window.
            if (sr.Success)
            {
                //SUPER L'UPDATE ULTIMA DATA DI SINCRONIZZAZIONE, 
                db.SyncObjectRepo.UpdateLastSyncDate(tableName, since2, sr.ToJson());

                // This message is added after ToJson, so it is missing from the stored snapshot.
                sr.AddMessage($"UpdateLastSyncDate({tableName}, {since2})");
            }

            //END SYNC


            return sr;
        }

        #region SyncResult

        /// <summary>
        /// The debugger does not step into these members.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public class SyncResult
        {
            public bool Success = true;
            public List<string> Messages = [];

            public List<string> Warnings = [];
            public string Error = "";

            public void AddMessage(string text)
            {
                Messages.Add(text);
            }
            public void AddWarning(string text)
            {
                Warnings.Add(text);
            }

            /// <summary>
            /// For Success true, one message "x" and no error, the result is "success: True", then
            /// "i: x", each on its own line.
            /// </summary>
            public override string ToString()
            {
                string nl = Environment.NewLine;
                string ret = $"success: {Success}{nl}";

                foreach (var m in Messages)
                {
                    ret += $"i: {m}" + nl;
                }
                foreach (var m in Warnings)
                {
                    ret += $"w: {m}" + nl;
                }
                if (!string.IsNullOrEmpty(Error))
                {
                    ret += $"e: {Error}" + nl;
                }
                return ret;
            }

            public string ToJson()
            {
                // Newtonsoft serializes the public fields Success, Messages, Warnings and Error.
                var val = JsonConvert.SerializeObject(this);
                return val;                
            }
        }


        #endregion

    }
}
