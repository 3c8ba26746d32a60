/*
 * Keeps the app's local database and its web services in step, and also hosts one-off server calls
 * for event invitations, special-sale bookings and recruitment uploads. SyncAll runs up to three
 * groups in a fixed order: context tables, then event and recruitment tables through
 * IWebApiHelper, then V2 entities through a Sync engine built for each run. Failures collect in a
 * shared error buffer that is raised once through OnSyncMessage. An abort from the web helper sets
 * a flag that each later step checks. The IsThereSomeToSync methods only count local changes, and
 * recruitment API calls switch the shared helper's address with Init and back.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace EldaTia.App.Core.Sync
{
    /// <summary>
    /// Per-run state lives in instance fields that each public sync entry point resets when it
    /// starts. The paging offset and the notification counter are static, so every instance shares
    /// them.
    /// </summary>
    public class SyncAllData : ISyncAllData
    {
        #region Properties

        /// <summary>
        /// Page size for the paged event download in MergeOnlineListWithDb. Each non-empty page
        /// moves the offset forward by this amount.
        /// </summary>
        static int itemToGet = 50;

        /// <summary>
        /// Row offset of the next page requested from the server. It is static, so all instances
        /// share it. It goes 0, 50, 100 and so on while pages come back non-empty, and returns to 0
        /// when a page is empty.
        /// </summary>
        static int rowToDisplay = 0;

        /// <summary>
        /// Web service client, assigned only by the constructor. The notification code and
        /// UpdatePartecipants cast it to the concrete WebApiHelper to reach ListQueue, so any other
        /// implementation makes those casts throw; each cast sits inside a try that logs the
        /// exception.
        /// </summary>
        public IWebApiHelper WebApiHelper
        {
            get { return _webApihelper; }
            private set { _webApihelper = value; }
        }

        /// <summary>
        /// Supplies the folder that holds recruitment document images, read by
        /// UploadRecruitmentDocument when it builds the file path.
        /// </summary>
        IFileService FileHelper
        {
            get { return _fileHelper; }
            set { _fileHelper = value; }
        }

        /// <summary>
        /// Platform notification service. RemoveNotification deletes scheduled notifications
        /// through it by the ids stored in the queue.
        /// </summary>
        public ILocalNotifications LocalNotifications
        {
            get { return _localNotifications; }
            private set { _localNotifications = value; }
        }

        /// <summary>
        /// Settings used throughout this class: the access token and device id for the V2 sync,
        /// CodAzienda and CodIncaricata for participant queries, and the IsIncaricataOCapogruppo
        /// and IsRecruitmentsAviable checks that switch whole steps on or off.
        /// </summary>
        IJustSyncProperties SyncPorpertiesJust
        {
            get { return _syncProperties; }
            set { _syncProperties = value; }
        }

        /// <summary>
        /// Read-only. Each network path first awaits IsInternetAvailableAsync on this object, and a
        /// negative answer becomes the CheckInternetConnection message or event instead of an
        /// exception.
        /// </summary>
        public INetworkManager NetworkManager
        {
            get { return _networkManager; }
        }

        #endregion Properties

        #region Fields

        private IWebApiHelper _webApihelper;
        private IFileService _fileHelper;
        private ILocalNotifications _localNotifications;
        private IJustSyncProperties _syncProperties;
        private INetworkManager _networkManager;
        /// <summary>
        /// Set only by SyncAll. The upload progress events fire only while it is true, and the
        /// other entry points leave whatever value the last SyncAll stored.
        /// </summary>
        private bool _isProgressBarEnabled;
        /// <summary>
        /// Raised by HandleAbortSync during a run. Each sync step and trySyncTable tests it first,
        /// and once it is set they skip their work and report failure.
        /// </summary>
        private bool _isSyncAborted;
        /// <summary>
        /// Error text gathered through AppendErrorMessage during one run and shown once at the end
        /// through OnSyncMessage. Each sync entry point resets it to empty.
        /// </summary>
        private string _errorMessage;
        /// <summary>
        /// Number of messages appended in the current run. It decides whether the buffer holds the
        /// first message itself or the generic completed-with-errors text, and how long the error
        /// message stays on screen.
        /// </summary>
        private int _messageAppendedCount;
        /// <summary>
        /// Source of the token handed to Task.Run by the IsThereSomeToSync methods. It is replaced
        /// on every check, and StopCheckIsThereSomeToSync cancels and clears it.
        /// </summary>
        private CancellationTokenSource _cancellationToken;

        #endregion Fields

        #region Initializers

        /// <summary>
        /// Only stores the injected services. No network or database work happens here; the first
        /// sync call is where connectivity and the data context are first used.
        /// </summary>
        public SyncAllData(
            IWebApiHelper iWebApiHelper, 
            IFileService iFileHelper,
            ILocalNotifications iLocalNotifications,
            IJustSyncProperties iSyncPorpertiesJust,
            INetworkManager iNetworkManager)
        {
            WebApiHelper = iWebApiHelper;
            FileHelper = iFileHelper;
            LocalNotifications = iLocalNotifications;
            SyncPorpertiesJust = iSyncPorpertiesJust;
            _networkManager = iNetworkManager;
        }

        #endregion Initializers

        #region PublicMethods

        /// <summary>
        /// Counts pending local changes for the groups that FastPushForWebview pushes, checking
        /// parties, then Cliente tables, then Appuntamento. It returns the first non-zero count
        /// rather than a total. Example: 0 changed parties and 3 changed Cliente rows give 3, and
        /// Appuntamento is never queried.
        /// </summary>
        public async Task<int> IsThereSomeToSyncForFastPush()
        {
            // A new source replaces the previous one without cancelling it, so
            // StopCheckIsThereSomeToSync reaches only the latest check.
            _cancellationToken = new CancellationTokenSource();

            // The token only stops the delegate from starting. If it is cancelled before the work
            // is scheduled, the await throws a cancellation exception; a delegate that is already
            // running finishes normally.
            return await Task.Run(() =>
            {
                int numOfItemsToSync = 0;

                try
                {
                    numOfItemsToSync = partiesToSync();
                    if (numOfItemsToSync > 0)
                    {
                        return numOfItemsToSync;
                    }

                    numOfItemsToSync = clientiToSync();
                    if (numOfItemsToSync > 0)
                    {
                        return numOfItemsToSync;
                    } 

                    numOfItemsToSync = appuntamentiToSync();
                    if (numOfItemsToSync > 0)
                    {
                        return numOfItemsToSync;
                    }
                }
                catch
                {
                }

                // Reaching this line means every checked group returned 0 or a query threw, and in
                // both cases the value is 0. A positive count returns earlier, and a query that
                // throws never completes its assignment.
                return numOfItemsToSync;
            }, _cancellationToken.Token);
        }

        /// <summary>
        /// Uses the same early-exit counting over two optional groups: events, participants and
        /// recruitments when checkOtherTables is set, then the V2 tables when checkV2Tables is set.
        /// Example: with both flags set, 0 events and 2 participants return 2 before recruitments
        /// or any V2 table is read. With both flags false nothing is queried and 0 is returned.
        /// </summary>
        public async Task<int> IsThereSomeToSync(bool checkOtherTables, bool checkV2Tables)
        {
            _cancellationToken = new CancellationTokenSource();

            return await Task.Run(() =>
            {
                int numOfItemsToSync = 0;

                try
                {
                    if (checkOtherTables)
                    {
                        numOfItemsToSync = eventsToSync();
                        if (numOfItemsToSync > 0)
                        {
                            return numOfItemsToSync;
                        }

                        numOfItemsToSync = partecipantsToSync();
                        if (numOfItemsToSync > 0)
                        {
                            return numOfItemsToSync;
                        }

                        numOfItemsToSync = recruitmentsToSync();
                        if (numOfItemsToSync > 0)
                        {
                            return numOfItemsToSync;
                        }
                    }

                    if (checkV2Tables)
                    {
                        numOfItemsToSync = partiesToSync();
                        if (numOfItemsToSync > 0)
                        {
                            return numOfItemsToSync;
                        }

                        numOfItemsToSync = clientiToSync();
                        if (numOfItemsToSync > 0)
                        {
                            return numOfItemsToSync;
                        }

                        numOfItemsToSync = appuntamentiToSync();
                        if (numOfItemsToSync > 0)
                        {
                            return numOfItemsToSync;
                        }
                    }
                }
                catch
                {
                }

                // As in the fast-push check, an exception or an all-zero result both end here with
                // 0.
                return numOfItemsToSync;
            }, _cancellationToken.Token);
        }

        /// <summary>
        /// Cancels the latest check and drops the source, so a second call does nothing. A count
        /// query that is already running is not interrupted.
        /// </summary>
        public void StopCheckIsThereSomeToSync()
        {
            if (_cancellationToken != null)
            {
                _cancellationToken.Cancel();
                _cancellationToken = null;
            }
        }

        /// <summary>
        /// Changed Party rows plus changed PartyPartecipante rows. Each count is measured against
        /// the last sync date stored for its own entity type, which GetLastSyncDate looks up when
        /// handed a new instance of that type.
        /// </summary>
        int partiesToSync()
        {
            var ctx = ApplicationDataContext.CtxV2Extender;

            // The date is nullable, and a null date is passed to GetChangedItems unchanged.
            DateTime? lastSyncDate = ctx.SyncObjectRepo.GetLastSyncDate(new Party());
            int changedPartiesCount = ctx.PartyRepo.GetChangedItems(lastSyncDate).Count();

            lastSyncDate = ctx.SyncObjectRepo.GetLastSyncDate(new PartyPartecipante());
            int changedPartyPartecipantsCount = ctx.PartyPartecipanteRepo.GetChangedItems(lastSyncDate).Count();

            return changedPartiesCount + changedPartyPartecipantsCount;
        }

        /// <summary>
        /// Sum of changes over the four Cliente tables, each measured against its own last sync
        /// date. Example: 2 changed Cliente rows, 0 notes, 1 relation and 0 tags give 3.
        /// </summary>
        int clientiToSync()
        {
            var ctx = ApplicationDataContext.CtxV2Extender;

            DateTime? lastSyncDate = ctx.SyncObjectRepo.GetLastSyncDate(new Cliente());
            int changedClientiCount = ctx.ClienteRepo.GetChangedItems(lastSyncDate).Count();

            lastSyncDate = ctx.SyncObjectRepo.GetLastSyncDate(new ClienteNote());
            int changedClienteNoteCount = ctx.ClienteNoteRepo.GetChangedItems(lastSyncDate).Count();

            lastSyncDate = ctx.SyncObjectRepo.GetLastSyncDate(new ClienteRelazione());
            int changedClienteRelazioneCount = ctx.ClienteRelazioneRepo.GetChangedItems(lastSyncDate).Count();

            lastSyncDate = ctx.SyncObjectRepo.GetLastSyncDate(new ClienteTag());
            int changedClienteTagCount = ctx.ClienteTagRepo.GetChangedItems(lastSyncDate).Count();

            return changedClientiCount + changedClienteNoteCount + changedClienteRelazioneCount + changedClienteTagCount;
        }

        /// <summary>
        /// Changed Appuntamento rows since that entity's last sync date.
        /// </summary>
        int appuntamentiToSync()
        {
            var ctx = ApplicationDataContext.CtxV2Extender;
            DateTime? lastSyncDate = ctx.SyncObjectRepo.GetLastSyncDate(new Appuntamento());

            return ctx.AppuntamentoRepo.GetChangedItems(lastSyncDate).Count();
        }

        /// <summary>
        /// Events that the event repository reports as still to send; UpdateEvents sends the same
        /// query's results.
        /// </summary>
        int eventsToSync()
        {
            return DBRepository.DBEventoRepo.GetItemsToSync().Count();
        }

        /// <summary>
        /// Counts recruitments that have no COD_INC_RECL yet and still pass CanEdit.
        /// SetRecruitmentSynced fills COD_INC_RECL after a complete upload, which removes the
        /// recruitment from this count.
        /// </summary>
        int recruitmentsToSync()
        {
            int numOfRecruitmentsToSync = 0;
            foreach (Reclutamento recluta in DBRepository.DBReclutamentoRepo.GetItems())
            {
                if (string.IsNullOrEmpty(recluta.COD_INC_RECL) && recluta.CanEdit())
                {
                    numOfRecruitmentsToSync++;
                }
            }

            return numOfRecruitmentsToSync;
        }

        /// <summary>
        /// The path depends on the role. When IsIncaricataOCapogruppo is false, the
        /// CheckPartecipantsToSyncNew count is tried first and returned if positive; otherwise the
        /// autobeep count for the current company and operator is returned. When it is true, only
        /// the autobeep count is used.
        /// </summary>
        int partecipantsToSync()
        {
            int numOfPartecipantsToSync = 0;

            if (!SyncPorpertiesJust.IsIncaricataOCapogruppo())
            {
                numOfPartecipantsToSync = DBRepository.DBEventoRepo.CheckPartecipantsToSyncNew();

                if (numOfPartecipantsToSync > 0)
                {
                    return numOfPartecipantsToSync;
                }

                // The variable is 0 here, because a positive value returned just above, so the
                // result is simply the autobeep count.
                numOfPartecipantsToSync += DBRepository.DBEventoPartecipantiRepo.CheckPartecipantsToSyncAutobeep(SyncPorpertiesJust.CodAzienda, SyncPorpertiesJust.CodIncaricata);

                return numOfPartecipantsToSync;
            }
            else
            {
                numOfPartecipantsToSync = DBRepository.DBEventoPartecipantiRepo.CheckPartecipantsToSyncAutobeep(SyncPorpertiesJust.CodAzienda, SyncPorpertiesJust.CodIncaricata);
                return numOfPartecipantsToSync;
            }
        }

        /// <summary>
        /// Pushes local V2 changes after checking connectivity and awaiting CheckTokenValidity. The
        /// two tables that syncV2Tables always pulls are still pulled. Unlike SyncAll it does not
        /// subscribe to the abort event; it only clears the flag. Engine warnings are appended even
        /// when a table succeeds, so one push can raise the success message followed by the error
        /// message.
        /// </summary>
        public async Task<bool> PushV2Tables()
        {
            bool syncOk = false;
            _errorMessage = string.Empty;
            _messageAppendedCount = 0;
            _isSyncAborted = false;
            // Everything runs inside Task.Run. syncOk is written inside the delegate and read only
            // after the await has completed.
            await Task.Run(async () =>
            {
                if (await NetworkManager.IsInternetAvailableAsync())
                {
                    await WebApiHelper.CheckTokenValidity();

                    bool v2syncOk = await syncV2Tables(SyncObject.SyncDirection.PushOnly);

                    if (v2syncOk)
                    {
                        OnSyncMessage?.Invoke(
                            Localization.AppResources.SyncAllData_Success,
                            Localization.AppResources.SyncAllData_SyncUpdateCompleted,
                            LanguageKeys.MessageType.Success,
                            new TimeSpan(0, 0, 3));
                    }

                    // The error text stays 7 seconds when a single message was appended, because
                    // the buffer holds that message, and 5 seconds when several were, because the
                    // buffer then holds the generic completed-with-errors text.
                    if (!string.IsNullOrEmpty(_errorMessage))
                    {
                        OnSyncMessage?.Invoke(
                            Localization.AppResources.SyncAllData_Error,
                            _errorMessage,
                            LanguageKeys.MessageType.Error,
                            _messageAppendedCount > 1 ? new TimeSpan(0, 0, 5) : new TimeSpan(0, 0, 7));
                    }

                    // The result reflects only the V2 run. An error text shown above does not
                    // change it when the tables themselves succeeded.
                    syncOk = v2syncOk;
                }
                else
                {
                    OnSyncMessage?.Invoke(
                            Localization.AppResources.SyncAllData_Info,
                            Localization.AppResources.SyncAllData_CheckInternetConnection,
                            LanguageKeys.MessageType.Info,
                            new TimeSpan(0, 0, 3));
                }
            });

            return syncOk;
        }

        /// <summary>
        /// Pushes only Cliente, Party, Appuntamento and PartyPartecipante, in that order, and stops
        /// at the first table that fails. It builds its own Sync engine instead of calling
        /// syncV2Tables, so OnSyncV2TablesEnd is not raised and engine exceptions reach the caller
        /// through the awaited task.
        /// </summary>
        public async Task<bool> FastPushForWebview()
        {
            bool syncOk = false;
            _errorMessage = string.Empty;
            _messageAppendedCount = 0;
            _isSyncAborted = false;
            await Task.Run(async () =>
            {
                if (await NetworkManager.IsInternetAvailableAsync())
                {
                    await WebApiHelper.CheckTokenValidity();

                    string token = SyncPorpertiesJust.AccessToken;
                    string url = StaticConf.SyncServiceNames.ServerAppAPI;
                    // The client is built from the stored access token, the server-side device id
                    // and the sync service address, after CheckTokenValidity has been awaited.
                    LanterexSyncApi lanterexSyncApi = new LanterexSyncApi(token, AppManager.Instance.SyncPropertiesJust.DeviceIDServer, url);

                    var dbContext = ApplicationDataContext.CtxV2Extender;
                    var sync = new Sync(lanterexSyncApi, dbContext);

                    // ok starts true and each step runs only while it is still true. trySyncTable
                    // also returns false once the abort flag is set, so one failure skips every
                    // later table. Example: if Party fails, Appuntamento and PartyPartecipante are
                    // not attempted and the method returns false.
                    bool ok = true;
                    if (ok) { ok = ok && trySyncTable(sync, "Cliente", new Cliente(), true, SyncObject.SyncDirection.PushOnly); }
                    if (ok) { ok = ok && trySyncTable(sync, "Party", new Party(), true, SyncObject.SyncDirection.PushOnly); }
                    if (ok) { ok = ok && trySyncTable(sync, "Appuntamento", new Appuntamento(), true, SyncObject.SyncDirection.PushOnly); }
                    if (ok) { ok = ok && trySyncTable(sync, "PartyPartecipante", new PartyPartecipante(), true, SyncObject.SyncDirection.PushOnly); }

                    if (ok)
                    {
                        OnSyncMessage?.Invoke(
                            Localization.AppResources.SyncAllData_Success,
                            Localization.AppResources.SyncAllData_SyncUpdateCompleted,
                            LanguageKeys.MessageType.Success,
                            new TimeSpan(0, 0, 3));
                    }

                    if (!string.IsNullOrEmpty(_errorMessage))
                    {
                        OnSyncMessage?.Invoke(
                            Localization.AppResources.SyncAllData_Error,
                            _errorMessage,
                            LanguageKeys.MessageType.Error,
                            _messageAppendedCount > 1 ? new TimeSpan(0, 0, 5) : new TimeSpan(0, 0, 7));
                    }

                    syncOk = ok;
                }
                else
                {
                    OnSyncMessage?.Invoke(
                            Localization.AppResources.SyncAllData_Info,
                            Localization.AppResources.SyncAllData_CheckInternetConnection,
                            LanguageKeys.MessageType.Info,
                            new TimeSpan(0, 0, 3));
                }
            });

            return syncOk;
        }

        /// <summary>
        /// Runs a full two-way sync of Cliente and then Party, with the same message handling as
        /// FastPushForWebview. A Cliente failure skips Party.
        /// </summary>
        public async Task<bool> FastPullOnlyClientsAndParties()
        {
            bool syncOk = false;
            _errorMessage = string.Empty;
            _messageAppendedCount = 0;
            _isSyncAborted = false;
            await Task.Run(async () =>
            {
                if (await NetworkManager.IsInternetAvailableAsync())
                {
                    await WebApiHelper.CheckTokenValidity();

                    string token = SyncPorpertiesJust.AccessToken;
                    string url = StaticConf.SyncServiceNames.ServerAppAPI;
                    LanterexSyncApi lanterexSyncApi = new LanterexSyncApi(token, AppManager.Instance.SyncPropertiesJust.DeviceIDServer, url);

                    var dbContext = ApplicationDataContext.CtxV2Extender;
                    var sync = new Sync(lanterexSyncApi, dbContext);

                    bool ok = true;
                    if (ok) { ok = ok && trySyncTable(sync, "Cliente", new Cliente(), true, SyncObject.SyncDirection.Full); }
                    if (ok) { ok = ok && trySyncTable(sync, "Party", new Party(), true, SyncObject.SyncDirection.Full); }

                    if (ok)
                    {
                        OnSyncMessage?.Invoke(
                            Localization.AppResources.SyncAllData_Success,
                            Localization.AppResources.SyncAllData_SyncUpdateCompleted,
                            LanguageKeys.MessageType.Success,
                            new TimeSpan(0, 0, 3));
                    }

                    if (!string.IsNullOrEmpty(_errorMessage))
                    {
                        OnSyncMessage?.Invoke(
                            Localization.AppResources.SyncAllData_Error,
                            _errorMessage,
                            LanguageKeys.MessageType.Error,
                            _messageAppendedCount > 1 ? new TimeSpan(0, 0, 5) : new TimeSpan(0, 0, 7));
                    }

                    syncOk = ok;
                }
                else
                {
                    OnSyncMessage?.Invoke(
                            Localization.AppResources.SyncAllData_Info,
                            Localization.AppResources.SyncAllData_CheckInternetConnection,
                            LanguageKeys.MessageType.Info,
                            new TimeSpan(0, 0, 3));
                }
            });

            return syncOk;
        }

        /// <summary>
        /// Main entry point. The three flags choose which groups run, always in the order context
        /// tables, event tables, V2 tables. Each flag is overwritten with its group's result, so
        /// resetTimerLastAllSync restarts only the timers of groups that were requested and
        /// succeeded; context tables have no timer. Returns true only when every requested group
        /// succeeded.
        /// </summary>
        public async Task<bool> SyncAll(
            bool progressBarEnabled,
            bool _syncContextTables,
            bool _syncOtherTables,
            bool _syncV2Tables)
        {
            bool isSyncOk = false;

            // Recruitment upload progress events in this run follow this switch, and so do those
            // of later non-SyncAll calls.
            _isProgressBarEnabled = progressBarEnabled;
            _errorMessage = string.Empty;
            _messageAppendedCount = 0;

            await Task.Run(async () =>
            {
                if (await NetworkManager.IsInternetAvailableAsync())
                {
                    await WebApiHelper.CheckTokenValidity();

                    // Cleared only inside the online branch, so an offline call leaves the
                    // previous value in place.
                    _isSyncAborted = false;
                    // Removing the handler before adding it keeps a single subscription even if an
                    // earlier run did not reach its unsubscribe.
                    WebApiHelper.OnSyncAborted -= HandleAbortSync;
                    WebApiHelper.OnSyncAborted += HandleAbortSync;

                    bool contextOk = true;
                    if (_syncContextTables)
                    {
                        contextOk = await SyncContextTables();
                        _syncContextTables = contextOk;
                    }

                    bool othersOk = true;
                    if (_syncOtherTables)
                    {
                        othersOk = await SyncOtherTables();
                        _syncOtherTables = othersOk;
                    }

                    bool v2syncOk = true;
                    if (_syncV2Tables)
                    {
                        v2syncOk = await syncV2Tables();
                        _syncV2Tables = v2syncOk;
                    }

                    // Removed once the groups are done. HandleAbortSync also removes itself when
                    // it fires, and removing a handler that is not attached has no effect.
                    WebApiHelper.OnSyncAborted -= HandleAbortSync;

                    // Each result starts as true, so a group that was not requested does not hold
                    // back the success message.
                    if (contextOk & othersOk & v2syncOk)
                    {
                        OnSyncMessage?.Invoke(
                            Localization.AppResources.SyncAllData_Success,
                            Localization.AppResources.SyncAllData_SyncUpdateCompleted,
                            LanguageKeys.MessageType.Success,
                            new TimeSpan(0, 0, 3));

                        isSyncOk = true;
                    }

                    if (!string.IsNullOrEmpty(_errorMessage))
                    {
                        OnSyncMessage?.Invoke(
                            Localization.AppResources.SyncAllData_Error,
                            _errorMessage,
                            LanguageKeys.MessageType.Error,
                            _messageAppendedCount > 1 ? new TimeSpan(0, 0, 5) : new TimeSpan(0, 0, 7));
                    }

                    // Runs even after a partial failure. Example: if the event tables failed and
                    // V2 succeeded, only the V2 timer is reset.
                    resetTimerLastAllSync(_syncOtherTables, _syncV2Tables);
                }
                else
                {
                    // The offline case uses the GenericMultiFile_Info title, where the other entry
                    // points use SyncAllData_Info, and the method returns false.
                    OnSyncMessage?.Invoke(
                        Localization.AppResources.GenericMultiFile_Info,
                        Localization.AppResources.SyncAllData_CheckInternetConnection,
                        LanguageKeys.MessageType.Info,
                        new TimeSpan(0, 0, 3));
                }
            });

            return isSyncOk;
        }
            
        /// <summary>
        /// Resets the sync timers only when a fresh count finds nothing left for the chosen groups.
        /// The single-event UpdatePartecipants calls it after uploading that event's participants.
        /// </summary>
        async Task checkAndResetTimerLastAllSync(bool checkOtherTables, bool checkV2Tables)
        {
            int numOfItemsToSync = await IsThereSomeToSync(checkOtherTables, checkV2Tables);
            if (numOfItemsToSync == 0)
            {
                resetTimerLastAllSync(checkOtherTables, checkV2Tables);
            }
        }

        /// <summary>
        /// Stores the current local time as milliseconds elapsed since DateTime.MinValue and sets
        /// the matching timer counter to zero, separately for the event group and the V2 group.
        /// </summary>
        void resetTimerLastAllSync(bool checkOtherTables, bool checkV2Tables)
        {
            if (checkOtherTables)
            {
                // Example: a moment one second after DateTime.MinValue would be stored as 1000.
                // Readers must compare against the same origin and local time.
                AppManager.Instance.JustUserPreferences.DateLastSync = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
                AppManager.Instance.JustUserPreferences.DateLastSyncTimer = 0;
            }

            if (checkV2Tables)
            {
                AppManager.Instance.JustUserPreferences.DateLastV2Sync = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
                AppManager.Instance.JustUserPreferences.DateLastV2SyncTimer = 0;
            }
        }

        /// <summary>
        /// Handles the web helper's abort event. It removes itself so it runs once per
        /// subscription, then sets the flag that the remaining steps check.
        /// </summary>
        void HandleAbortSync()
        {
            WebApiHelper.OnSyncAborted -= HandleAbortSync;
            _isSyncAborted = true;
        }

        /// <summary>
        /// Only the first message is kept as written; from the second on, the buffer is replaced
        /// with the generic completed-with-errors text. Example: warnings A then B leave the
        /// generic text and a count of 2. An empty first message adds no text but still raises the
        /// count, so the next real message becomes the generic text.
        /// </summary>
        void AppendErrorMessage(string message)
        {
            if (_messageAppendedCount > 0)
            {
                _errorMessage = Localization.AppResources.SyncAllData_SyncUpdateCompletedWithErrors;
            }
            else
            {
                _errorMessage += !string.IsNullOrEmpty(message) ? message : string.Empty;
            }

            _messageAppendedCount++;
        }

        /// <summary>
        /// Runs the context-table download unless the run is already aborted, and appends any error
        /// text. OnSyncContextTablesEnd is raised whether or not the run was aborted.
        /// </summary>
        async Task<bool> SyncContextTables()
        {
            bool res = true;
            if (!_isSyncAborted)
            {
                string err = await UpdateContextTables();
                if (!string.IsNullOrEmpty(err))
                {
                    AppendErrorMessage(err);
                    res = false;
                }
            }
            else
            {
                res = false;
            }

            OnSyncContextTablesEnd?.Invoke();

            return res;
        }

        /// <summary>
        /// Runs four steps in order: upload local events, merge the server event list, upload
        /// recruitments, upload participants. Once the run is aborted, each remaining step is
        /// skipped with a false result. Recruitment errors reach the user but, unlike the other
        /// steps, do not make the group fail. OnSyncOtherTablesEnd is raised at the end in every
        /// case.
        /// </summary>
        async Task<bool> SyncOtherTables()
        {
            bool res = true;

            string err = string.Empty;
            if (!_isSyncAborted)
            {
                err = await UpdateEvents();
                if (!string.IsNullOrEmpty(err))
                {
                    AppendErrorMessage(err);
                    res = false;
                }
            }
            else
            {
                res = false;
            }

            if (!_isSyncAborted)
            {
                err = await MergeOnlineListWithDb();
                if (!string.IsNullOrEmpty(err))
                {
                    AppendErrorMessage(err);
                    res = false;
                }
            }
            else
            {
                res = false;
            }

            // Recruitments are uploaded only when IsRecruitmentsAviable is true; otherwise the
            // step is skipped and counts as successful.
            if (!_isSyncAborted)
            {
                if (SyncPorpertiesJust.IsRecruitmentsAviable())
                {
                    err = await UploadReclutamenti();
                    if (!string.IsNullOrEmpty(err))
                    {
                        AppendErrorMessage(err);
                    }
                }
            }
            else
            {
                res = false;
            }

            if (!_isSyncAborted)
            {
                err = await UpdatePartecipants();
                if (!string.IsNullOrEmpty(err))
                {
                    AppendErrorMessage(err);
                    res = false;
                }
            }
            else
            {
                res = false;
            }

            OnSyncOtherTablesEnd?.Invoke();

            return res;
        }

        /// <summary>
        /// Syncs the V2 entities in a fixed order, Appuntamento, the four Cliente tables, Party and
        /// PartyPartecipante, in the requested direction, then TipoRelazioneCliente and
        /// TipologiaAppuntamenti as PullOnly. The first failing table stops the chain. A lost
        /// connection or any exception becomes an appended error and a false result, and
        /// OnSyncV2TablesEnd is raised afterwards.
        /// </summary>
        async Task<bool> syncV2Tables(SyncObject.SyncDirection syncDirection = SyncObject.SyncDirection.Full)
        {
            bool res = false;
            try
            {
                if (await NetworkManager.IsInternetAvailableAsync())
                {
                    string token = SyncPorpertiesJust.AccessToken;
                    string url = StaticConf.SyncServiceNames.ServerAppAPI;
                    LanterexSyncApi lanterexSyncApi = new LanterexSyncApi(token, AppManager.Instance.SyncPropertiesJust.DeviceIDServer, url);

                    var dbContext = ApplicationDataContext.CtxV2Extender;
                    var sync = new Sync(lanterexSyncApi, dbContext);

                    bool ok = true;
                    if (ok) { ok = ok && trySyncTable(sync, "Appuntamento", new Appuntamento(), true, syncDirection); }
                    if (ok) { ok = ok && trySyncTable(sync, "Cliente", new Cliente(), true, syncDirection); }
                    if (ok) { ok = ok && trySyncTable(sync, "ClienteRelazione", new ClienteRelazione(), true, syncDirection); }
                    if (ok) { ok = ok && trySyncTable(sync, "ClienteTag", new ClienteTag(), true, syncDirection); }
                    if (ok) { ok = ok && trySyncTable(sync, "ClienteNote", new ClienteNote(), true, syncDirection); }

                    if (ok) { ok = ok && trySyncTable(sync, "Party", new Party(), true, syncDirection); }
                    if (ok) { ok = ok && trySyncTable(sync, "PartyPartecipante", new PartyPartecipante(), true, syncDirection); }

                    // These two tables are always pull-only, even in PushOnly runs such as
                    // PushV2Tables.
                    if (ok) { ok = ok && trySyncTable(sync, "TipoRelazioneCliente", new TipoRelazioneCliente(), true, SyncObject.SyncDirection.PullOnly); }
                    if (ok) { ok = ok && trySyncTable(sync, "TipologiaAppuntamenti", new TipologiaAppuntamenti(), true, SyncObject.SyncDirection.PullOnly); }

                    res = ok;
                }
                else
                {
                    res = false;
                    AppendErrorMessage(Localization.AppResources.SyncAllData_CheckInternetConnection);
                }
            }
            catch
            {
                res = false;
                AppendErrorMessage(Localization.AppResources.SyncAllData_synchronizationFailed);
            }

            OnSyncV2TablesEnd?.Invoke();
            return res;
        }

        /// <summary>
        /// Syncs one entity unless the run is aborted, and returns the engine's Success. Every
        /// warning and any non-empty error is appended to the run's buffer, so a table can succeed
        /// and still add text.
        /// </summary>
        bool trySyncTable<T>(Sync sync, string name, T table, bool useLastSyncDate, SyncObject.SyncDirection syncDirection = 
            SyncObject.SyncDirection.Full) where T : IBaseSyncEntity, new()
        {
            bool res = false;
            if (!_isSyncAborted)
            {
                // Every caller in this class passes true for useLastSyncDate.
                Sync.SyncResult result = sync.SyncEntity(table, useLastSyncDate, syncDirection);               
                res = result.Success;
                foreach (string warn in result.Warnings)
                {
                    AppendErrorMessage(warn);
                }

                if (!string.IsNullOrEmpty(result.Error))
                {
                    AppendErrorMessage(result.Error);
                }
            }
            return res;
        }

        /// <summary>
        /// Uploads the local SQLite database file and returns a success flag with a localized
        /// message. When offline it returns false and the connection message without calling the
        /// server.
        /// </summary>
        public async Task<System.Tuple<bool, string>> UploadDB()
        {
            var tupleObj = await Task.Run(
            async () =>
            {
                if (await NetworkManager.IsInternetAvailableAsync())
                {
                    // Points the shared helper at the main API before the upload; UploadDatabase
                    // does not switch it.
                    WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPI);
                    return await UploadDatabase();
                }
                else
                {
                    return new System.Tuple<bool, string>(false, Localization.AppResources.SyncAllData_CheckInternetConnection);
                }
            });
            return tupleObj;
        }

        /// <summary>
        /// Checks connectivity a second time, reads the file path from the open connection and
        /// hands it to the helper. The helper's own message is replaced by one of two localized
        /// texts, chosen by its success flag.
        /// </summary>
        async Task<System.Tuple<bool, string>> UploadDatabase()
        {
            var tupleObj = await Task.Run(
            async () =>
            {
                if (await NetworkManager.IsInternetAvailableAsync())
                {
                    SQLite.SQLiteConnection sql = ApplicationDataContext.Instance.GetDB();
                    System.Tuple<bool, string> resUploadDBandZIP = await WebApiHelper.UploadDatabase(sql.DatabasePath);

                    if (resUploadDBandZIP.Item1)
                    {
                        return new System.Tuple<bool, string>(resUploadDBandZIP.Item1, Localization.AppResources.SyncAllData_RiceviAssistenza);
                    }
                    else
                    {
                        return new System.Tuple<bool, string>(resUploadDBandZIP.Item1, Localization.AppResources.SyncAllData_SiEVerificatoProblema);
                    }
                }
                else
                {
                    return new System.Tuple<bool, string>(false, Localization.AppResources.SyncAllData_CheckInternetConnection);
                }
            });
            return tupleObj;
        }

        #endregion PublicMethods

        #region BusinessLogic

        /// <summary>
        /// Each of these three events is raised at the end of its sync group, whether the group
        /// succeeded, failed or was aborted.
        /// </summary>
        public event Action OnSyncContextTablesEnd;
        public event Action OnSyncOtherTablesEnd;
        public event Action OnSyncV2TablesEnd;
        public event Action<string, string, LanguageKeys.MessageType, TimeSpan> OnSyncMessage; //title, msg, type, timeout
        /// <summary>
        /// The three progress events fire only while the current run has the progress bar enabled:
        /// start carries the text and total, update carries the text and number done, and end has
        /// no arguments.
        /// </summary>
        public event Action<string, int?> OnUploadProgressStart;
        public event Action<string, int?> OnUploadProgressUpdate;
        public event Action OnUploadProgressEnd;

        /// <summary>
        /// Downloads the server's event list page by page and merges it into the local event table.
        /// Events missing locally, matched on COD_EVENTO, COD_AZ and COD_HOTEL, are inserted as
        /// already synced; known ones are refreshed through UpdateItemFast. Each event's
        /// participants are saved either way. An exception stops the merge and returns the generic
        /// failure text.
        /// </summary>
        async Task<string> MergeOnlineListWithDb()
        {
            string message = string.Empty;
            await Task.Run(
            async () =>
            {
                if (await NetworkManager.IsInternetAvailableAsync())
                {
                    try
                    {
                        // carico tutti gli eventi locali
                        List<EventItem> dbEventiList = DBRepository.DBEventoRepo.GetAllItemsList().ToList();

                        List<EventiEliminatoModels> onlineEventiList = null;
                        do
                        {
                            // Requests itemToGet rows starting at the shared rowToDisplay offset.
                            onlineEventiList = await WebApiHelper.GetRecuperaTuttiEventiAz(itemToGet, rowToDisplay);
                            // A null page leaves the delegate with an empty message, so the step
                            // counts as successful, and rowToDisplay keeps its current offset for
                            // the next call.
                            if (onlineEventiList == null )
                            {
                                return;
                            }

                            foreach (EventiEliminatoModels item in onlineEventiList)
                            {
                                // Existence is tested against the local list loaded before paging,
                                // using the three-part key.
                                if (!dbEventiList.Exists(p => p.COD_EVENTO == item.COD_EVENTO && p.COD_AZ == item.COD_AZ && p.COD_HOTEL == item.COD_HOTEL))
                                {
                                    // Each insert has its own try. The .Value reads on COD_TIPO,
                                    // CREATO_IL and DATA throw when the server leaves them null;
                                    // that row is then logged and skipped, and the rest of the
                                    // page still merges.
                                    try
                                    {
                                        // Creo ed eseguo modifiche ad un oggetto Evento
                                        Evento evento = new Evento
                                        {
                                            AUTO_QRCODE = item.AUTO_QRCODE, // stringa base64 immagine
                                            ELIMINATO = item.ELIMINATO,
                                            COD_AZ = item.COD_AZ,
                                            COD_AZI = item.COD_AZI,
                                            COD_EVENTO = item.COD_EVENTO,
                                            COD_EVENTO_SERVER = item.COD_EVENTO_SERVER,
                                            COD_HOTEL = item.COD_HOTEL,
                                            COD_TIPO = item.COD_TIPO.Value,
                                            CREATO_IL = item.CREATO_IL.Value,
                                            DATA = item.DATA.Value,
                                            NOTE = item.NOTE,
                                            SINCRONIZZATO_IL = item.SINCRONIZZATO_IL,
                                            TITOLO = item.TITOLO,
                                            ULTIMA_LATITUDINE = item.ULTIMA_LATITUDINE,
                                            ULTIMA_LONGITUDINE = item.ULTIMA_LONGITUDINE,
                                            IS_SYNCED = true
                                        };

                                        // Salvo o Creo l'evento
                                        DBRepository.DBEventoRepo.SaveItem(evento);
                                    }
                                    catch (Exception ex)
                                    {
                                        Analytics.Track(ex.Message, ex.Source + " Funzione MergeOnlineListWithDb > save evento", ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                                    }
                                }
                                else
                                {
                                    // Rows already stored locally are refreshed, with the current
                                    // company and operator codes passed along.
                                    DBRepository.DBEventoRepo.UpdateItemFast(item, SyncPorpertiesJust.CodAzienda, SyncPorpertiesJust.CodIncaricata);
                                }

                                // Runs for new and known events alike, so an insert that failed
                                // still gets its participants attempted. SavePartecipants ignores
                                // a null or empty list.
                                SavePartecipants(item.COD_AZI, item.COD_EVENTO, item.Partecipanti);
                            }

                            // Example with 120 server events: offsets 0, 50 and 100 return 50, 50
                            // and 20 rows, the request at 150 returns none, and the loop ends.
                            if (onlineEventiList.Count > 0) { 
                                rowToDisplay = rowToDisplay + itemToGet;
                            }
                            else
                            {
                                // no more events to display so reset to first.
                                rowToDisplay = 0;
                            }
                        } while (onlineEventiList.Count > 0);
                        // Reset after the loop so that the next merge starts from the first page.
                        rowToDisplay = 0;
                    }
                    catch (Exception ex)
                    {
                        message = Localization.AppResources.SyncAllData_synchronizationFailed;
                        Analytics.Track(ex.Message, ex.Source, ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                    }
                }
                else
                {
                    message = Localization.AppResources.SyncAllData_CheckInternetConnection;
                }
            });
            
            return message;
        }

        /// <summary>
        /// For each local event awaiting sync, asks the server to check it and, when the reply has
        /// no error and Success is true, uploads it with UplaodEvent. Each failing event sets
        /// message and later ones overwrite it, so only the last problem is returned. The
        /// presenzeAdEvento reminder is rescheduled whatever happened, even offline.
        /// </summary>
        async Task<string> UpdateEvents()
        {
            string message = string.Empty;
            if (await NetworkManager.IsInternetAvailableAsync())
            {
                try
                {
                    IEnumerable<Evento> eventiDaInviare = DBRepository.DBEventoRepo.GetItemsToSync();

                    if (eventiDaInviare.Count() > 0)
                    {
                        foreach (Evento ev in eventiDaInviare)
                        {
                            // The check reply is JSON read into RootObject. A body that fails to
                            // parse, or a null result, ends the loop through the outer catch with
                            // the generic failure text.
                            RootObject res = Newtonsoft.Json.JsonConvert.DeserializeObject<RootObject>(await WebApiHelper.PostCheckEvent(ev));
                            
                            if (string.IsNullOrEmpty(res.ErrorMessage))
                            {
                                if (res.Success)
                                {
                                    string uploadMessage = await UplaodEvent(ev);
                                    if (!string.IsNullOrEmpty(uploadMessage))
                                    {
                                        message = uploadMessage;
                                    }
                                }
                                else
                                {
                                    message = Localization.AppResources.SyncAllData_ErroreDeserializzazioneEventi;
                                    Analytics.Track("deserializeEvents.Success is: " + res.Success,
                                    GetType().Name + "-> Funzione UpdateEvents -> if ( deserializeEvents.Success ){...};",
                                    string.Empty,
                                    AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                                }
                            }
                            else
                            {
                                message = Localization.AppResources.SyncAllData_ErroreDeserializzazioneEventi;
                                Analytics.Track(res.ErrorMessage,
                                GetType().Name + "->Funzione UpdateEvents -> if (string.IsNullOrEmpty(deserializeEvents.ErrorMessage)){...};;",
                                string.Empty,
                                AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    message = Localization.AppResources.SyncAllData_synchronizationFailed;
                    Analytics.Track(ex.Message, ex.Source, ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                }
            }
            else
            {
                message = Localization.AppResources.SyncAllData_CheckInternetConnection;
            }

            // Called without await because the method is async void; it catches and logs its own
            // errors.
            SetNotificationReminder("presenzeAdEvento");

            return message;
        }

        /// <summary>
        /// Posts one event to the main API and, when the server returns a code, stores that code
        /// locally through SalvaInLocale. Returns empty on success, otherwise the server's error
        /// text, a wrong-data text or the connection text.
        /// </summary>
        public async Task<string> UplaodEvent(Evento ev)
        {
            string message = string.Empty;
            string cod_evento_server = string.Empty;

            Guid? Cod_Evento_Server = null;

            await Task.Run(
            async () =>
            {
                if (await NetworkManager.IsInternetAvailableAsync())
                {
                    if (Cod_Evento_Server.HasValue && Cod_Evento_Server != Guid.Empty)
                    {
                        return;
                    }
                    else
                    {
                        string resPost = string.Empty;

                        try
                        {
                            WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPI);
                            System.Tuple<string, string> resp = await WebApiHelper.PostSaveEvent(ev);

                            if (!string.IsNullOrEmpty(resp.Item1))
                            {
                                // Item1 is itself a JSON string holding the server event code.
                                // Guid.Parse below throws on a malformed value, which lands in the
                                // catch as wrong data.
                                cod_evento_server = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(resp.Item1);

                                if (!string.IsNullOrEmpty(cod_evento_server))
                                {
                                    SalvaInLocale(ev, Guid.Parse(cod_evento_server));
                                }
                            }
                            else
                            {
                                // With no code returned, the server's Item2 text is preferred; an
                                // empty Item2 falls back to the generic wrong-data text.
                                if (!string.IsNullOrEmpty(resp.Item2))
                                {
                                    message = resp.Item2;
                                }
                                else
                                {
                                    message = Localization.AppResources.SyncAllData_receivingWrongData;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            message = Localization.AppResources.SyncAllData_receivingWrongData;

                            Analytics.Track("resPost = " + resPost + " \n e.Message: " + ex.Message,
                            ex.Source,
                            ex.StackTrace,
                            AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                        }
                    }
                }
                else
                {
                    message = Localization.AppResources.SyncAllData_CheckInternetConnection;
                }   
            });

            return message;
        }

        /// <summary>
        /// Marks a stored event as uploaded. It records the server code and the current time,
        /// stamps each participant of the event as synced, clears IS_SYNCED again if autobeep
        /// participants for this event are still pending, and saves the event.
        /// </summary>
        void SalvaInLocale(Evento ev, Guid? codEventoServer)
        {
            // IS_SYNCED is set only on a first upload. An event that already had a sync date keeps
            // its previous flag unless the check below clears it.
            if (!ev.SINCRONIZZATO_IL.HasValue)
            {
                ev.IS_SYNCED = true;
            }
            ev.COD_EVENTO_SERVER = codEventoServer;
            ev.SINCRONIZZATO_IL = DateTime.Now;

            foreach (EventoPartecipanti evPartecipant in DBRepository.DBEventoPartecipantiRepo.GetItems(ev.COD_AZI, ev.COD_EVENTO))
            {
                DBRepository.DBEventoPartecipantiRepo.UpdateSyncDateTimeItem(evPartecipant);
            }

            // Unlike the count in partecipantsToSync, this overload also filters by the event
            // code.
            var numOfPartecipantToSync = DBRepository.DBEventoPartecipantiRepo
                        .CheckPartecipantsToSyncAutobeep(AppManager.Instance.SyncPropertiesJust.CodAzienda, ev.COD_EVENTO, AppManager.Instance.SyncPropertiesJust.CodIncaricata);
            if (numOfPartecipantToSync > 0)
            {
                ev.IS_SYNCED = false;
            }

            DBRepository.DBEventoRepo.SaveItem(ev);
        }

        /// <summary>
        /// Fetches event invitations and never returns a null list. An offline call or an exception
        /// gives an empty list with a message.
        /// </summary>
        public async Task<Tuple<List<InvitiAdEventoModel>, string>> GetInvitiAdEvento()
        {
            List<InvitiAdEventoModel> inviti = null;
            string message = string.Empty;

            await Task.Run(
            async () =>
            {
                if (await NetworkManager.IsInternetAvailableAsync())
                {
                    try
                    {
                        WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPI);
                        inviti = await WebApiHelper.InvitiAdEvento();
                    }
                    catch (Exception ex)
                    {
                        // An exception maps to the ItProbablyAlreadyAnswered text rather than to a
                        // generic failure.
                        message = Localization.AppResources.SyncAllData_ItProbablyAlreadyAnswered;

                        Analytics.Track(ex.Message,
                        ex.Source,
                        ex.StackTrace,
                        AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                    }
                }
                else
                {
                    message = Localization.AppResources.SyncAllData_CheckInternetConnection;
                }
            });

            if (inviti == null)
            {
                inviti = new List<InvitiAdEventoModel>();
            }

            return new Tuple<List<InvitiAdEventoModel>, string>(inviti, message);
        }

        /// <summary>
        /// Sends the answer to an invitation and maps stato to a text and a colour: 0 is No and
        /// BLACK, 1 is Yes and GREEN, 2 is Maybe and BLUE. Any other value keeps BLACK and leaves
        /// the message ending with the prompt and a space. A rejected post yields
        /// ItProbablyAlreadyAnswered.
        /// </summary>
        public async Task<Tuple<string, InvitiAdEventoModel.ColorStates>> SendInvitationResponse(Guid? codEvento, int stato)
        {
            string message = string.Empty;
            InvitiAdEventoModel.ColorStates state = InvitiAdEventoModel.ColorStates.BLACK;

            await Task.Run(
            async () =>
            {
                if (await NetworkManager.IsInternetAvailableAsync())
                {
                    if (await WebApiHelper.PostConfermaPartecipazione(codEvento, stato))
                    {
                        message = Localization.AppResources.SyncAllData_RequestToParticipateToTheCurrentEventYouAnswered + " ";
                        switch (stato)
                        {
                            case 0:
                                message += Localization.AppResources.SyncAllData_No + ".";
                                state = InvitiAdEventoModel.ColorStates.BLACK;
                                break;
                            case 1:
                                message += Localization.AppResources.SyncAllData_Yes + ".";
                                state = InvitiAdEventoModel.ColorStates.GREEN;
                                break;
                            case 2:
                                message += Localization.AppResources.SyncAllData_Maybe + ".";
                                state = InvitiAdEventoModel.ColorStates.BLUE;
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        message = Localization.AppResources.SyncAllData_ItProbablyAlreadyAnswered;
                    }

                }
                else
                {
                    message = Localization.AppResources.SyncAllData_CheckInternetConnection;
                }
            });

            return new Tuple<string, InvitiAdEventoModel.ColorStates>(message, state);
        }

        /// <summary>
        /// Posts every participant row awaiting upload to the autobeep endpoint, one at a time. An
        /// OK reply whose local sync-date update does not return -1 marks the owning event as
        /// synced. Any failure sets the error text, with the last one winning, and the loop
        /// continues. Afterwards the beepate reminder is replaced.
        /// </summary>
        async Task<string> UpdatePartecipants()
        {
            string message = string.Empty;
            if (await NetworkManager.IsInternetAvailableAsync())
            {
                var listEventoPartecipanti = DBRepository.DBEventoPartecipantiRepo.GetItemsToUpdate();

                foreach (var ev_p in listEventoPartecipanti)
                {
                    var res = await WebApiHelper.PostSaveAutoBeep(ev_p);

                    if (res.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // -1 is the repository's failure value here; any other result counts as
                        // saved.
                        if (DBRepository.DBEventoPartecipantiRepo.UpdateSyncDateTimeItem(ev_p) != -1)
                        {
                            // Rows returned by GetItemsToUpdate must carry an event code, since
                            // .Value throws when it is missing.
                            DBRepository.DBEventoRepo.UpdateCustomIsSyncItem(ev_p.COD_AZI, ev_p.COD_EVENTO.Value, true);
                        }
                        else
                        {
                            message = Localization.AppResources.SyncAllData_ErrorUpdatePartecipants;

                            Analytics.Track("resSave == -1",
                            GetType().Name + " Funzione UpdatePartecipants -> int resSave = DBRepository.DBEventoPartecipantiRepo.UpdateSyncDataItem(ev_p);",
                            string.Empty,
                            AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                        }
                    }
                    else
                    {
                        message = Localization.AppResources.SyncAllData_ErrorUpdatePartecipants;

                        Analytics.Track(" - res.StatusCode is: " + res.StatusCode.ToString() + "\n - res.Content is: " + res.Content,
                        GetType().Name + " Funzione UpdatePartecipants -> RestResponse res = WebApiHelper.PostSaveAutoBeep(ev_p);",
                        string.Empty,
                        AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                    }
                }

                try
                {
                    await RemoveNotification("beepate");
                    ((WebApiHelper)WebApiHelper).ListQueue.RemoveAll(p => p.FunctionToCall.Equals("beepate") && p.DateForNotification.Date <= DateTime.Now.Date);
                    // Entries dated today or earlier were just removed, so the check in
                    // SetWhenFunctionStartsAgain finds none and adds an entry dated now. Its
                    // background RemoveNotification then matches that new entry too, because the
                    // entry's date is today.
                    SetWhenFunctionStartsAgain("beepate", DateTime.Now.Add(new TimeSpan(0, 0, 0, 0)));
                }
                catch (Exception ex)
                {
                    Analytics.Track(ex.Message, ex.Source, ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                }

            }
            else
            {
                message = Localization.AppResources.SyncAllData_CheckInternetConnection;
            }

            return message;
        }

        /// <summary>
        /// Uploads the participants of one event. An event never synced is uploaded first, and a
        /// failure there skips the participants and returns the per-event error. Otherwise each
        /// pending participant is posted, the server counters and list are pulled back, the event
        /// timer is reset if nothing remains, and IS_SYNCED is recomputed.
        /// </summary>
        public async Task<string> UpdatePartecipants(string codAzi, Guid? codEvento, Guid? codEventoServer)
        {
            string message = string.Empty;
            if (await NetworkManager.IsInternetAvailableAsync())
            {
                string resCode = null;

                // Leggo l'evento d'interesse
                Evento ev = DBRepository.DBEventoRepo.GetItem(codAzi, codEvento.Value);
                // A missing local event skips the upload attempt. resCode stays null and the
                // participants are still processed.
                if (ev != null)
                {
                    // Se l'evento non è sincronizzato tento la sincronizzazione di quest'ultimo prima di continuare
                    if (!ev.SINCRONIZZATO_IL.HasValue)
                    {
                        resCode = await UplaodEvent(ev);

                        // After an upload, the stored server code replaces the argument only when
                        // the caller passed none.
                        if (ev.COD_EVENTO_SERVER.HasValue && !codEventoServer.HasValue)
                        {
                            // Aggiorno il cod evento server così da disporre di uno più recente in caso di necessità
                            codEventoServer = ev.COD_EVENTO_SERVER;
                        }

                        // The event is marked synced right away when the upload returned no error
                        // text.
                        if (string.IsNullOrEmpty(resCode))
                        {
                            DBRepository.DBEventoRepo.UpdateCustomIsSyncItem(ev.COD_AZI, ev.COD_EVENTO.Value, true);
                        }
                    }
                }

                if (string.IsNullOrEmpty(resCode))
                {
                    var listEventoPartecipanti = DBRepository.DBEventoPartecipantiRepo.GetItemsToUpdate(codAzi, codEvento);
                    foreach (var ev_p in listEventoPartecipanti)
                    {
                        var res = await WebApiHelper.PostSaveAutoBeep(ev_p);

                        if (res.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            if (DBRepository.DBEventoPartecipantiRepo.UpdateSyncDateTimeItem(ev_p) != -1)
                            {
                                DBRepository.DBEventoRepo.UpdateCustomIsSyncItem(ev_p.COD_AZI, ev_p.COD_EVENTO.Value, true);
                            }
                            else
                            {
                                message = Localization.AppResources.SyncAllData_ErrorUpdatePartecipantsCurrentEvent;

                                Analytics.Track("resSave == -1",
                                GetType().Name + " Funzione UpdatePartecipants (codAzi, codEvento, codEventoServer) -> int resSave = DBRepository.DBEventoPartecipantiRepo.UpdateSyncDataItem(ev_p);",
                                string.Empty,
                                AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                            }
                        }
                        else
                        {
                            message = Localization.AppResources.SyncAllData_ErrorUpdatePartecipantsCurrentEvent;

                            Analytics.Track(" - res.StatusCode is: " + res.StatusCode.ToString() + "\n - res.Content is: " + res.Content,
                            GetType().Name + " Funzione UpdatePartecipants (codAzi, codEvento, codEventoServer) -> RestResponse res = WebApiHelper.PostSaveAutoBeep(ev_p);",
                            string.Empty,
                            AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                        }
                    }

                    // Pulls the server counters and participant list for the event, using the
                    // current time as the update stamp.
                    await UpdatePartecipantsDBTable(codAzi, codEvento, codEventoServer, DateTime.Now);

                    await checkAndResetTimerLastAllSync(true, false);

                    // Read again because the counter update and SavePartecipants saved newer
                    // copies of the row.
                    ev = DBRepository.DBEventoRepo.GetItem(codAzi, codEvento.Value);
                    if (ev != null && !ev.IS_SYNCED)
                    {
                        // IS_SYNCED is set to the opposite of CheckItemNotSynced.
                        ev.IS_SYNCED = !ev.CheckItemNotSynced();
                        DBRepository.DBEventoRepo.SaveItem(ev);
                    }
                }
                else
                {
                    message = Localization.AppResources.SyncAllData_ErrorUpdatePartecipantsCurrentEvent;

                    Analytics.Track(resCode,
                    GetType().Name + " Funzione UpdatePartecipants (codAzi, codEvento, codEventoServer) -> UploadSingoloEvento",
                    string.Empty,
                    AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                }
            }
            else
            {
                message = Localization.AppResources.SyncAllData_CheckInternetConnection;
            }

            return message;
        }

        /// <summary>
        /// Fetches the server's participant counters for one event, stores the count in M_NUMBER
        /// with the update time, and merges the server's participant list. Runs only when a company
        /// code or an event code is given, and returns the Task.Run task without awaiting it.
        /// </summary>
        Task UpdatePartecipantsDBTable(string codAzi, Guid? codEvento, Guid? codEventoServer, DateTime dateTimeNow)
        {
            return Task.Run(
            async () =>
            {

                if (!string.IsNullOrEmpty(codAzi) || codEvento.HasValue)
                {
                    if (await NetworkManager.IsInternetAvailableAsync())
                    {
                        BeepateRicevuteContatoriEventoModel beepatePartecipantiContatori = await WebApiHelper.RecuperaBeepateContatoriEvento(codAzi, codEvento, codEventoServer);

                        if (beepatePartecipantiContatori != null)
                        {
                            // Reads the local event, which is updated only after a non-null reply.
                            Evento item = DBRepository.DBEventoRepo.GetItem(codAzi, codEvento.Value);
                            item.M_NUMBER = beepatePartecipantiContatori.NumBeeppateEventoServer;
                            item.PARTECIPANTS_DATE_UPDATE = dateTimeNow;
                            DBRepository.DBEventoRepo.SaveItem(item);

                            SavePartecipants(codAzi, codEvento.Value, beepatePartecipantiContatori);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Merges the server's participant list for one event into the local table, keyed by
        /// COD_INC. Unknown codes are inserted with the current time as sync date; known ones get
        /// NOME, BARCODE_LETTO and CREATO_IL refreshed. A null list does nothing, and a failure on
        /// one row is logged while the rest continue.
        /// </summary>
        void SavePartecipants(string codAzi, Guid? codEvento, BeepateRicevuteContatoriEventoModel beepatePartecipantiContatori)
        {
            if (beepatePartecipantiContatori.ListBeeppateEvento != null)
            {
                var beepateEvento = DBRepository.DBEventoPartecipantiRepo.GetItems(codAzi, codEvento);
                // The existing codes are collected once, before the loop.
                List<string> beepateEventoCodInc = beepateEvento.Select(p => p.COD_INC).ToList();

                foreach (BeepateRicevuteEventoModel bpm in beepatePartecipantiContatori.ListBeeppateEvento)
                {
                    if (beepateEvento != null)
                    {
                        if (!beepateEventoCodInc.Contains(bpm.CodIncaricata))
                        {
                            int res = 0;
                            try
                            {
                                // Aggiungo l'item
                                EventoPartecipanti evPartMod = new EventoPartecipanti();
                                evPartMod.COD_AZI = codAzi;
                                evPartMod.COD_EVENTO = codEvento;
                                evPartMod.COD_INC = bpm.CodIncaricata;
                                evPartMod.NOME = bpm.Nome;
                                evPartMod.CREATO_IL = bpm.Creato_il;
                                evPartMod.BARCODE_LETTO = bpm.Barcode_letto;
                                evPartMod.SINCRONIZZATO_IL = DateTime.Now;
                                res = DBRepository.DBEventoPartecipantiRepo.SaveItem(evPartMod);
                            }
                            catch (Exception ex)
                            {
                                Analytics.Track("res = " + res.ToString() + " \n e.Message: " + ex.Message,
                                GetType().Name + " Funzione SavePartecipants",
                                ex.StackTrace,
                                AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                            }
                        }
                        else
                        {
                            try
                            {
                                int res = 0;
                                try
                                {
                                    // Modifico l'item
                                    EventoPartecipanti evPart = DBRepository.DBEventoPartecipantiRepo.GetItem(codAzi, codEvento.Value, bpm.CodIncaricata);
                                    if (evPart != null)
                                    {
                                        evPart.NOME = bpm.Nome;
                                        evPart.BARCODE_LETTO = bpm.Barcode_letto;
                                        evPart.CREATO_IL = bpm.Creato_il;
                                        res = DBRepository.DBEventoPartecipantiRepo.UpdateItem(ref evPart);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Analytics.Track("res = " + res.ToString() + " \n e.Message: " + ex.Message,
                                    GetType().Name + " Funzione SavePartecipants",
                                    ex.StackTrace,
                                    AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                                }
                            }
                            catch (Exception ex)
                            {
                                Analytics.Track(ex.Message,
                                    GetType().Name + "Funzione SavePartecipants -> DBEventoPartecipantiRepo.GetItem",
                                    ex.StackTrace,
                                    AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same merge for the participant list embedded in a downloaded event. New rows take
        /// COD_AZI and COD_EVENTO from the server item, missing coordinates become 0.0, updated
        /// rows also get a fresh sync date and coordinates, and the event's
        /// PARTECIPANTS_DATE_UPDATE is stamped at the end. A null or empty list returns without
        /// touching the event.
        /// </summary>
        void SavePartecipants(string codAzi, Guid? codEvento, List<EventiPartecipantiModels> Partecipanti)
        {
            if (Partecipanti != null && Partecipanti.Count > 0)
            {
                try
                {
                    var beepateEvento = DBRepository.DBEventoPartecipantiRepo.GetItems(codAzi, codEvento);
                    List<string> beepateEventoCodInc = beepateEvento.Select(p => p.COD_INC).ToList();

                    foreach (EventiPartecipantiModels bpm in Partecipanti)
                    {
                        if (beepateEvento != null)
                        {
                            if (!beepateEventoCodInc.Contains(bpm.COD_INC))
                            {
                                try
                                {
                                    // Aggiungo l'item
                                    EventoPartecipanti evPartMod = new EventoPartecipanti();

                                    evPartMod.COD_AZI = bpm.COD_AZI;
                                    evPartMod.COD_EVENTO = bpm.COD_EVENTO;
                                    evPartMod.COD_INC = bpm.COD_INC;
                                    evPartMod.BARCODE_LETTO = bpm.BARCODE_LETTO;
                                    evPartMod.CREATO_IL = bpm.CREATO_IL;
                                    evPartMod.SINCRONIZZATO_IL = DateTime.Now;
                                    // Example: a null ULTIMA_LATITUDE stores 0.0; a present value
                                    // is cast to double.
                                    evPartMod.ULTIMA_LATITUDINE = bpm.ULTIMA_LATITUDINE.HasValue ? (double)bpm.ULTIMA_LATITUDINE.Value : 0.0;
                                    evPartMod.ULTIMA_LONGITUDINE = bpm.ULTIMA_LONGITUDINE.HasValue ? (double)bpm.ULTIMA_LONGITUDINE.Value : 0.0;

                                    DBRepository.DBEventoPartecipantiRepo.SaveItem(evPartMod);
                                }
                                catch (Exception ex)
                                {
                                    Analytics.Track(ex.Message,
                                        GetType().Name + "Funzione SavePartecipants (.., List<EventiPartecipantiModels>)",
                                        ex.StackTrace,
                                        AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                                }
                            }
                            else
                            {
                                try
                                {
                                    try
                                    {
                                        // Existing rows come from the list already loaded rather
                                        // than from a new query, matched on company, event and
                                        // code.
                                        var evPart = beepateEvento.FirstOrDefault(x =>
                                                            x.COD_AZI == codAzi &&
                                                            x.COD_EVENTO == codEvento &&
                                                            x.COD_INC == bpm.COD_INC);

                                        if (evPart != null)
                                        {
                                            evPart.BARCODE_LETTO = bpm.BARCODE_LETTO;
                                            evPart.CREATO_IL = bpm.CREATO_IL;
                                            evPart.SINCRONIZZATO_IL = DateTime.Now;
                                            evPart.ULTIMA_LATITUDINE = bpm.ULTIMA_LATITUDINE.HasValue ? (double)bpm.ULTIMA_LATITUDINE.Value : 0.0;
                                            evPart.ULTIMA_LONGITUDINE = bpm.ULTIMA_LONGITUDINE.HasValue ? (double)bpm.ULTIMA_LONGITUDINE.Value : 0.0;

                                            DBRepository.DBEventoPartecipantiRepo.UpdateItem(ref evPart);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Analytics.Track(ex.Message,
                                            GetType().Name + " Funzione SavePartecipants (.., List<EventiPartecipantiModels>)",
                                            ex.StackTrace,
                                            AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Analytics.Track(ex.Message,
                                        GetType().Name + " Funzione SavePartecipants (.., List<EventiPartecipantiModels>) -> DBEventoPartecipantiRepo.GetItem",
                                        ex.StackTrace,
                                        AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                                }
                            }
                        }
                    }

                    // The event is read and stamped even when every row above failed. A missing
                    // event throws, and the outer catch logs it.
                    Evento ev = DBRepository.DBEventoRepo.GetItem(codAzi, codEvento.Value);
                    ev.PARTECIPANTS_DATE_UPDATE = DateTime.Now;
                    DBRepository.DBEventoRepo.UpdateItem(ev);
                }
                catch (Exception ex)
                {
                    Analytics.Track(ex.Message,
                        GetType().Name + " Funzione SavePartecipants (.., List<EventiPartecipantiModels>)",
                        ex.StackTrace,
                        AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                }
            }
        }

        /// <summary>
        /// Downloads reference data: hotels (only when IsIncaricataOCapogruppo is false), then
        /// event types, then recruitment document types. Each step overwrites message, so only the
        /// last step's text is returned. The hotel reminder is rescheduled in every case.
        /// </summary>
        async Task<string> UpdateContextTables()
        {
            string message = string.Empty;
            // The helper is pointed at the main API before the connectivity check.
            // UpdateTipoDocumentoReclutamenti switches it away and back again.
            WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPI);

            if (await NetworkManager.IsInternetAvailableAsync())
            {
                if (!SyncPorpertiesJust.IsIncaricataOCapogruppo())
                {
                    message = await UpdateHotels();
                }

                message = await UpdateTipoEventi();

                message = await UpdateTipoDocumentoReclutamenti();
            }
            else
            {
                message = Localization.AppResources.SyncAllData_CheckInternetConnection;
            }

            SetNotificationReminder("hotel");

            return message;
        }

        /// <summary>
        /// Returns empty without any call when recruitments are not enabled. Otherwise it downloads
        /// the document types from the recruitment API, saves each type and each of its dima
        /// entries, and restores the main API address. An empty list gives an error text, and a
        /// null list is also logged.
        /// </summary>
        async Task<string> UpdateTipoDocumentoReclutamenti()
        {
            string message = string.Empty;
            if (SyncPorpertiesJust.IsRecruitmentsAviable())
            {
                WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPIReclutamenti);
                List<ReclutamentiTipoDocumentoSync> listaTipiDocumenti = await WebApiHelper.GetElencoTipologiaDocumento("RECLUTAMENTI", true);
                // Switched back right after the request so that later calls in the run reach the
                // main API.
                WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPI);

                if (listaTipiDocumenti != null && listaTipiDocumenti.Count > 0)
                {
                    foreach (ReclutamentiTipoDocumentoSync tipoDoc in listaTipiDocumenti)
                    {
                        ReclutamentiTipoDocumento tDoc = new ReclutamentiTipoDocumento();

                        tDoc.COD_AZI = tipoDoc.COD_AZI;
                        tDoc.COD_DOCUMENTO = tipoDoc.COD_DOCUMENTO;
                        tDoc.DESCRIZIONE_DOCUMENTO = tipoDoc.DESCRIZIONE_DOCUMENTO;
                        tDoc.DISPONIBILE_APP = tipoDoc.DISPONIBILE_APP;
                        tDoc.OPZIONALE = tipoDoc.OPZIONALE;
                        tDoc.ORDINAMENTO = tipoDoc.ORDINAMENTO;
                        tDoc.TIPO_USO = tipoDoc.TIPO_USO;
                        tDoc.WIDTH_DOC = tipoDoc.WIDTH_DOC;
                        tDoc.HEIGHT_DOC = tipoDoc.HEIGHT_DOC;
                        DBRepository.DBReclutamentiTipoDocumentoRepo.SaveItem(tDoc);

                        foreach (ReclutamentiTipoDocumentoSyncDima docDima in tipoDoc.LIST_DIME_DOC)
                        {
                            ReclutamentiTipoDocumentoDime rtdDoc = new ReclutamentiTipoDocumentoDime();
                            rtdDoc.ID = docDima.ID_DIMA;
                            rtdDoc.BUFFER = docDima.BUFFER;
                            rtdDoc.COD_AZI = tipoDoc.COD_AZI;
                            rtdDoc.COD_DOCUMENTO = tipoDoc.COD_DOCUMENTO;
                            rtdDoc.DIMA = docDima.NOME;
                            rtdDoc.ORDINE_DIMA = docDima.ORDINE_DIMA;

                            DBRepository.DBReclutamentiTipoDocumentoDimaRepo.SaveItem(rtdDoc);
                        }

                    }
                }
                else
                {
                    message = Localization.AppResources.SyncAllData_ErrorUpdateDocumentsTypes;
                    if (listaTipiDocumenti == null)
                    {
                        Analytics.Track(Localization.AppResources.SyncAllData_ErrorUpdateDocumentsTypes,
                            GetType().Name + " Funzione UpdateContextTables -> if ( listaTipiDocumenti != null && listaTipiDocumenti.Count > 0 ){...};",
                            string.Empty,
                            AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                    }
                }
            }

            return message;
        }

        /// <summary>
        /// Replaces the local event-type table only when the download has rows. A failed or empty
        /// download keeps the previous types and returns an error text, and only a null result is
        /// logged.
        /// </summary>
        async Task<string> UpdateTipoEventi()
        {
            string message = string.Empty;
            List<TipoEvento> listTypeEvent = await WebApiHelper.GetTipologie();

            if (listTypeEvent != null && listTypeEvent.Count > 0)
            {
                // Delete first, then insert, so the table holds exactly the downloaded list.
                DBRepository.DBTipoEventoRepo.DeleteAllItems();

                DBRepository.DBTipoEventoRepo.InsertAllItems(listTypeEvent);
            }
            else
            {
                message = Localization.AppResources.SyncAllData_ErrorDownloadEventTypes;
                if (listTypeEvent == null)
                {
                    Analytics.Track(Localization.AppResources.SyncAllData_ErrorUpdateEventTypes 
                        + "\n listTypeEvent: " + listTypeEvent,
                        GetType().Name + " Funzione UpdateContextTables -> if ( listTypeEvent != null && listTypeEvent.Count > 0 ){...};",
                        string.Empty,
                        AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                }
            }
            return message;
        }

        /// <summary>
        /// Rebuilds the hotel and activation tables from the HotelsAutorizzatiModel rows. Hotels
        /// are de-duplicated by COD_HOTEL, while each row becomes its own activation with a new
        /// Guid. Example: two rows for one COD_HOTEL with different activation dates give one hotel
        /// and two activations. Negative insert results are only logged. An empty list keeps the
        /// old tables.
        /// </summary>
        async Task<string> UpdateHotels()
        {
            string message = string.Empty;
            List<HotelsAutorizzatiModel> listHotels = await WebApiHelper.GetHotels();

            if (listHotels != null && listHotels.Count > 0)
            {
                DBRepository.DBHotelsRepo.DeleteAllItems();

                DBRepository.DBHotelsAttivazioniRepo.DeleteAllItems();

                var HotelsSaveAllObj = new List<Hotels>();
                var HotelsAttivazioniSaveAllObj = new List<HotelsAttivazioni>();

                foreach (HotelsAutorizzatiModel hotAut in listHotels)
                {
                    //        //Crea Oggetto Hotels e HotelsAttivazioni
                    Hotels hotel = new Hotels()
                    {
                        COD_AZI = hotAut.COD_AZI,
                        COD_HOTEL = hotAut.COD_HOTEL,
                        CATENA = hotAut.CATENA,
                        NOME = hotAut.NOME,
                        INDIRIZZO = hotAut.INDIRIZZO,
                        CAP = hotAut.CAP,
                        TELEFONO = hotAut.TELEFONO,
                        FAX = hotAut.FAX,
                        LOCALITA = hotAut.LOCALITA,
                        EMAIL = hotAut.EMAIL,
                        PROVINCIA = hotAut.PROVINCIA,
                        CONTATTO_1 = hotAut.CONTATTO_1,
                        CONTATTO_2 = hotAut.CONTATTO_2,
                        CONTATTO_3 = hotAut.CONTATTO_3,
                        NOTE = hotAut.NOTE,
                        LATITUDINE = hotAut.LATITUDINE,
                        LONGITUDINE = hotAut.LONGITUDINE,
                        VISIBILE = hotAut.VISIBILE
                    };
                    // Keeps only the first row seen for each COD_HOTEL; an activation is still
                    // added below for every row.
                    if (!HotelsSaveAllObj.Any(x => x.COD_HOTEL == hotel.COD_HOTEL))
                    {
                        HotelsSaveAllObj.Add(hotel);
                    }

                    HotelsAttivazioni hotAttivazioni = new HotelsAttivazioni()
                    {
                        ID = Guid.NewGuid(),
                        COD_AZI = hotAut.COD_AZI,
                        COD_HOTEL = hotAut.COD_HOTEL,
                        DATA_ATTIVAZIONE = hotAut.DATA_ATTIVAZIONE,
                        DATA_DISATTIVAZIONE = hotAut.DATA_DISATTIVAZIONE
                    };
                    HotelsAttivazioniSaveAllObj.Add(hotAttivazioni);
                }

                var res1 = DBRepository.DBHotelsRepo.InsertAllItem(HotelsSaveAllObj);
                var res2 = DBRepository.DBHotelsAttivazioniRepo.InsertAllItem(HotelsAttivazioniSaveAllObj);

                if (res1 < 0)
                {
                    Analytics.Track("res is: " + res1.ToString(),
                        GetType().Name + " Funzione UpdateContextTables -> Hotels -> if (res < 0){...};",
                        string.Empty,
                        AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                }
                if (res2 < 0)
                {
                    Analytics.Track("res2 is: " + res2.ToString(),
                        GetType().Name + " Funzione UpdateContextTables -> Hotels -> if (res2 < 0){...};",
                        string.Empty,
                        AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                }
            }
            else
            {
                if (listHotels == null)
                {
                    message = Localization.AppResources.SyncAllData_ErrorUpdateHotels;
                    Analytics.Track(Localization.AppResources.SyncAllData_ErrorUpdateHotels
                        + "\n listHotels: " + listHotels,
                        GetType().Name + " Funzione UpdateContextTables -> if ( listHotels != null && listHotels.Count > 0 ){...};",
                        string.Empty,
                        AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                }
                else if (listHotels.Count == 0)
                {
                    message = Localization.AppResources.SyncAllData_ErrorUpdateHotelsNotAssociated;
                }
            }

            return message;
        }

        /// <summary>
        /// Fetches the available special sales, including closed ones when loadClosedVS is set. An
        /// exception is only logged, leaving an empty list and an empty message.
        /// </summary>
        public async Task<Tuple<List<VenditeSpecialiAttiveTotali>, string>> GetSpecialSales(bool loadClosedVS)
        {
            List<VenditeSpecialiAttiveTotali> activeSpecialSales = new List<VenditeSpecialiAttiveTotali>();
            string message = string.Empty;

            await Task.Run(
            async () =>
            {
                if (await NetworkManager.IsInternetAvailableAsync())
                {
                    try
                    {
                        WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPI);
                        activeSpecialSales = await WebApiHelper.GetAvailableSpecialSales(loadClosedVS);
                    }
                    catch (Exception ex)
                    {
                        Analytics.Track(ex.Message, ex.Source, ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                    }
                }
                else
                {
                    message = Localization.AppResources.SyncAllData_CheckInternetConnection;
                }
            });

            return new Tuple<List<VenditeSpecialiAttiveTotali>, string>(activeSpecialSales, message);
        }

        /// <summary>
        /// Books a quantity of a special sale for a week and returns the reply text. The text
        /// starts as the not-possible message and is replaced by Risposta only when a response
        /// arrived and its Esito reads as a bool. The Esito value itself is discarded, so a false
        /// Esito still returns the server text.
        /// </summary>
        async Task<string> SendPrenotaVenditaSpeciale(VenditeSpecialiAttiveTotali venditaSpeciale, int numero, string numberoSettimana)
        {
            string message = string.Empty;
            await Task.Run(
            async () =>
            {
                if (await NetworkManager.IsInternetAvailableAsync())
                {

                    Newtonsoft.Json.Linq.JObject response = null;
                    try
                    {
                        response = await WebApiHelper.PostPrenotaVenditaSpeciale(venditaSpeciale.COD_AZI, venditaSpeciale.SIGLA, numero, numberoSettimana);
                    }
                    catch (Exception ex)
                    {
                        Analytics.Track(ex.Message,
                        GetType().Name + " Funzione SendPrenotaVenditaSpeciale -> PostPrenotaVenditaSpeciale",
                        ex.StackTrace,
                        AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                    }

                    // Default text kept whenever the reply is missing or cannot be read.
                    message = Localization.AppResources.SyncAllData_notPossibleToForwardTheRequest;
                    string codice = "";

                    try
                    {
                        if (response != null)
                        {
                            // The cast throws when Esito is missing or is not a bool, which keeps
                            // the default message.
                            _ = (bool)response["Esito"];
                            message = response["Risposta"].ToString();
                            codice = response["Codice"]?.ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        Analytics.Track(ex.Message, GetType().Name + " Funzione SendPrenotaVenditaSpeciale", ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                    }

                    // ToUpper makes the CODE_NO_MSG check case-insensitive, and the caller then
                    // receives an empty message.
                    if (!string.IsNullOrEmpty(codice) && codice.ToUpper() == "CODE_NO_MSG")
                    {
                        message = string.Empty;
                    }
                }
                else
                {
                    message = Localization.AppResources.SyncAllData_CheckInternetConnection;
                }

            });

            return message;
        }

        /// <summary>
        /// Signs the quantity by control: true sends value unchanged, false sends its negation.
        /// Example: value 3 with control false books -3.
        /// </summary>
        public async Task<string> GetConferma(VenditeSpecialiAttiveTotali venditaSpeciale, int value, bool control, string numberoSettimana)
        {
            return await SendPrenotaVenditaSpeciale(venditaSpeciale, control ? value : value * -1, numberoSettimana);
        }

        /// <summary>
        /// Reads the booked quantity for a special sale and week. -1 from the helper is the failure
        /// value and yields false, 0 and the ItProbablyAlreadyAnswered text.
        /// </summary>
        public async Task<Tuple<bool, int, String>> GetAmount(VenditeSpecialiAttiveTotali venditaSpeciale, String numberoSettimana)
        {
            string message = string.Empty;
            int quantitaPrenotate = 0;
            bool requestOk = false;

            await Task.Run(
                async () =>
                {
                    if (await NetworkManager.IsInternetAvailableAsync())
                    {
                        int resp = await WebApiHelper.GetVenditeSpecialiSaldo(venditaSpeciale.COD_VSP, numberoSettimana);
                        if (resp != -1)
                        {
                            quantitaPrenotate = resp;
                            requestOk = true;
                        }
                        else
                        {
                            message = Localization.AppResources.SyncAllData_ItProbablyAlreadyAnswered;
                        }
                    }
                    else
                    {
                        message = Localization.AppResources.SyncAllData_CheckInternetConnection;
                    }
                });

            return new Tuple<bool, int, String>(requestOk, quantitaPrenotate, message);
        }

        /// <summary>
        /// Current week code from the server, or an empty string when the call throws.
        /// </summary>
        async Task<string> GetCurrentWeek()
        {
            var week = string.Empty;
            try
            {
                week = await WebApiHelper.GetCurrentWeek();
            }
            catch (Exception ex)
            {
                Analytics.Track(ex.Message, ex.Source, ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
            }

            return week;
        }

        /// <summary>
        /// Cancels a special-sale booking for a week. The server's Risposta is returned only when
        /// Esito is true; a missing response, a false Esito or an unreadable reply all give the
        /// not-possible text.
        /// </summary>
        public async Task<string> BtnAnnulla_Clicked(VenditeSpecialiAttiveTotali venditaSpeciale, string numberoSettimana)
        {
            string message = string.Empty;

            await Task.Run(
            async () =>
            {
                if (await NetworkManager.IsInternetAvailableAsync())
                {
                    Newtonsoft.Json.Linq.JObject response = null;
                    try
                    {
                        response = await WebApiHelper.PostAnnullaVenditaSpeciale(venditaSpeciale.COD_AZI, venditaSpeciale.SIGLA, numberoSettimana);
                    }
                    catch (Exception ex)
                    {
                        Analytics.Track(ex.Message,
                        GetType().Name + " Funzione BtnAnnulla_Clicked -> PostAnnullaVenditaSpeciale",
                        ex.StackTrace,
                        AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                    }

                    bool resp = false;
                    try
                    {
                        if (response != null)
                        {
                            resp = (bool)response["Esito"];

                            if (resp)
                            {
                                message = (string)response["Risposta"];
                            }
                            else
                            {
                                message = Localization.AppResources.SyncAllData_notPossibleToForwardTheRequest;
                            }
                        }
                        else
                        {
                            message = Localization.AppResources.SyncAllData_notPossibleToForwardTheRequest;
                        }
                    }
                    catch (Exception ex)
                    {
                        resp = false;
                        message = Localization.AppResources.SyncAllData_notPossibleToForwardTheRequest;
                        
                        Analytics.Track(ex.Message,
                        GetType().Name + " Funzione BtnAnnulla_Clicked",
                        ex.StackTrace,
                        AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                    }

                    // Final guard that forces the not-possible text whenever Esito was not read as
                    // true.
                    if (!resp)
                    {
                        message = Localization.AppResources.SyncAllData_notPossibleToForwardTheRequest;
                    }
                }
                else
                {
                    message = Localization.AppResources.SyncAllData_CheckInternetConnection;
                }
            });

            return message;
        }

        /// <summary>
        /// Invites each agent code that is non-empty and not yet invited, one post per code. The
        /// result is null offline, true with a completed text when every post succeeded, and false
        /// with a partial text otherwise. A failed post does not stop the loop, but an exception
        /// does. Example: codes A, empty, B, with A already invited, send only B.
        /// </summary>
        public async Task<Tuple<bool?, string>> BtnInviaPartecipazioni_Clicked(List<string> invitationList, List<RecoverAgenteModel> listInvitedAgent, Guid codEvento)
        {
            bool? requestStatus = null;
            string message = string.Empty;

            await Task.Run(
            async () =>
            {
                if (await NetworkManager.IsInternetAvailableAsync())
                {
                    bool resp = true;
                    try
                    {
                        foreach (string ag in invitationList)
                        {
                            if (!string.IsNullOrEmpty(ag) && !listInvitedAgent.Exists(p => p.COD_AG == ag))
                            {
                                bool invitationSent = await WebApiHelper.PostConvocaPartecipanti(codEvento, ag);
                                resp = resp && invitationSent;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        resp = false;
                        Analytics.Track(ex.Message, ex.Source, ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                    }

                    if (resp)
                    {
                        message = Localization.AppResources.SyncAllData_RegistrationCompleted;
                        requestStatus = true;
                    }
                    else
                    {
                        message = Localization.AppResources.SyncAllData_RegistrationPartiallyCompleted;
                        requestStatus = false;
                    }
                }
                else
                {
                    message = Localization.AppResources.SyncAllData_CheckInternetConnection;
                }
            });

            return new Tuple<bool?, string>(requestStatus, message);
        }

        /// <summary>
        /// Loads all agents and the event's invitation rows, then annotates each agent. Invited
        /// agents get Yes, No, Maybe and waiting counts for STATO 1, 0, 2 and null, and each agent
        /// gets INVITATA, NOT_INVITATA and isChecked from whether it was invited. An empty or
        /// failed agent download raises an info message and continues with an empty list.
        /// </summary>
        public async Task<Tuple<List<RecoverAgenteModel>, List<RecoverAgenteModel>, string>> LoadListAnsweredAgent(Guid codEvento)
        {
            List<RecoverAgenteModel> listAgent = new List<RecoverAgenteModel>();
            List<RecoverAgenteModel> listInvitedAgent = new List<RecoverAgenteModel>();

            string message = string.Empty;

            await Task.Run(
            async () =>
            {
                if (await NetworkManager.IsInternetAvailableAsync())
                {
                    try
                    {
                        listAgent = await WebApiHelper.PostRecuperaAG();
                    }
                    catch (Exception ex)
                    {
                        Analytics.Track(ex.Message, ex.Source, ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                    }

                    if (listAgent == null || listAgent.Count == 0)
                    {
                        listAgent = new List<RecoverAgenteModel>();
                        OnSyncMessage?.Invoke(
                            Localization.AppResources.SyncAllData_Info,
                            Localization.AppResources.SyncAllData_NessunPartecipante,
                            LanguageKeys.MessageType.Info,
                            new TimeSpan(0, 0, 3));
                    }

                    // Not wrapped in a try, so an exception here reaches the caller through the
                    // awaited task. A null result skips the annotation and is returned unchanged.
                    listInvitedAgent = await WebApiHelper.GetMonitorConvocazioni(codEvento);

                    if (listInvitedAgent != null)
                    {
                        foreach (var ag in listAgent)
                        {
                            var isInvited = listInvitedAgent.Exists(p => p.COD_AG == ag.COD_AG);
                            if (isInvited)
                            {
                                // Example: rows for agent X with STATO 1, 1 and null give Yes:2,
                                // No:0, Maybe:0 and waiting:1, each after its localized label.
                                ag.yesResponse = Localization.AppResources.SyncAllData_Yes + ":" + listInvitedAgent.Count(p => p.STATO == 1 && p.COD_AG == ag.COD_AG).ToString();
                                ag.noResponse = Localization.AppResources.SyncAllData_No + ":" + listInvitedAgent.Count(p => p.STATO == 0 && p.COD_AG == ag.COD_AG).ToString();
                                ag.maybeResponse = Localization.AppResources.SyncAllData_Maybe + ":" + listInvitedAgent.Count(p => p.STATO == 2 && p.COD_AG == ag.COD_AG).ToString();
                                ag.pendingResponse = Localization.AppResources.SyncAllData_WaitingForAnswer + ":" + listInvitedAgent.Count(p => !p.STATO.HasValue && p.COD_AG == ag.COD_AG).ToString();
                            }

                            ag.INVITATA = isInvited;
                            ag.NOT_INVITATA = !ag.INVITATA;
                            ag.isChecked = ag.INVITATA;
                        }
                    }
                }
                else
                {
                    message = Localization.AppResources.SyncAllData_CheckInternetConnection;
                }
            });

            return new Tuple<List<RecoverAgenteModel>, List<RecoverAgenteModel>, string>(listAgent, listInvitedAgent, message);
        }

        /// <summary>
        /// Returns only the invitation rows of one agent for the event. Offline it returns an empty
        /// list and the connection text.
        /// </summary>
        public async Task<Tuple<List<RecoverAgenteModel>, string>> LoadListAnsweredAgentDetail(Guid codEvento, string codAg)
        {
            List<RecoverAgenteModel> listInvitedAgent = new List<RecoverAgenteModel>();
            string message = string.Empty;

            await Task.Run(
            async () =>
            {
                if (await NetworkManager.IsInternetAvailableAsync())
                {
                    listInvitedAgent = await WebApiHelper.GetMonitorConvocazioni(codEvento);
                    listInvitedAgent = listInvitedAgent.FindAll(p => p.COD_AG == codAg);
                }
                else
                {
                    message = Localization.AppResources.SyncAllData_CheckInternetConnection;
                }
            });

            return new Tuple<List<RecoverAgenteModel>, string>(listInvitedAgent, message);
        }

        /// <summary>
        /// Uploads each editable recruitment in turn through SingleRecuitmentUploadProcess, with
        /// document types sorted by ORDINAMENTO. message is overwritten for each recruitment, so
        /// the returned text is the last recruitment's result, which is empty if that one went
        /// through.
        /// </summary>
        async Task<string> UploadReclutamenti()
        {
            string message = string.Empty;
            await Task.Run(
            async () =>
            {
                if (await NetworkManager.IsInternetAvailableAsync())
                {
                    // Carico l'elenco dei reclutamenti da caricare
                    var reclutamentiList = DBRepository.DBReclutamentoRepo.GetItems()
                                                .Where(x => x.CanEdit())
                                                .GetEnumerator();

                    // Carico l'elenco dei tipi documenti disponibie
                    IEnumerable<ReclutamentiTipoDocumento> listaTipologieDocumenti = DBRepository.DBReclutamentiTipoDocumentoRepo.GetItems()
                            .OrderBy(p => p.ORDINAMENTO);

                    if (reclutamentiList != null)
                    {
                        while (reclutamentiList.MoveNext())
                        {
                            message = await SingleRecuitmentUploadProcess(reclutamentiList.Current, listaTipologieDocumenti);
                        }
                        reclutamentiList.Dispose();
                    }
                }
                else
                {
                    message = Localization.AppResources.SyncAllData_CheckInternetConnection;
                }
            });

            return message;
        }

        /// <summary>
        /// Uploads one recruitment when it has no COD_INC_RECL yet and its documents allow sending:
        /// first the personal data, then the images. Documents that block sending return
        /// CannotSendRecruitment even for an already sent recruitment. An already sent recruitment
        /// with valid documents returns empty without any call.
        /// </summary>
        async Task<string> SingleRecuitmentUploadProcess(Reclutamento reclutamento, IEnumerable<ReclutamentiTipoDocumento> listaTipologieDocumenti)
        {
            string message = string.Empty;
            var listaDocumentiDB = DBRepository.DBReclutamentiDocumentoRepo.GetItems(reclutamento.COD_AZI, reclutamento.GUID_RECLUTAMENTO).ToList();
            var listaDocumenti = GetRecruitmentDocuments(reclutamento, listaTipologieDocumenti, listaDocumentiDB);
            bool canSendRecruitment = IsPossibleToSendRecruitment(listaDocumenti);

            if (string.IsNullOrEmpty(reclutamento.COD_INC_RECL) & canSendRecruitment)
            {
                if (!await UploadRecruitmentData(reclutamento))
                {
                    // A rejected data upload stops here, and no document is sent.
                    message = "Errore reclutamento di " + reclutamento.NOME + " " + reclutamento.COGNOME + ". Potrebbe essere già esistente";
                }
                else
                {
                    message = await UploadRecruitmentDocuments(reclutamento, listaDocumenti);
                }
            }
            else if (!canSendRecruitment)
            {
                message = Localization.AppResources.SyncAllData_CannotSendRecruitment;
            }

            return message;
        }

        /// <summary>
        /// Builds one entry per document type, in the order the types are given: a copy of the
        /// stored document when one exists for that type, otherwise an empty placeholder without an
        /// image path.
        /// </summary>
        static List<ReclutamentiDocumento> GetRecruitmentDocuments(Reclutamento reclutamento, IEnumerable<ReclutamentiTipoDocumento> listaTipologieDocumenti, List<ReclutamentiDocumento> listaDocumentiDB)
        {
            var listaDocumenti = new List<ReclutamentiDocumento>();
            foreach (var tipo in listaTipologieDocumenti)
            {
                listaDocumenti.Add(GetDocReclutaToUpload(reclutamento, listaDocumentiDB, tipo));
            }

            return listaDocumenti;
        }

        /// <summary>
        /// Uploads each document that has an image and is not yet synced, reporting progress as
        /// done/total, and saves each uploaded one as synced. After a failed upload the
        /// recruitment's server status is fetched; a valid status is stored, otherwise the upload's
        /// error text becomes the message. The recruitment is marked sent only when every pending
        /// image went up.
        /// </summary>
        async Task<string> UploadRecruitmentDocuments(Reclutamento reclutamento, List<ReclutamentiDocumento> listaDocumenti)
        {
            string message = string.Empty;
            int documentsSuccessfullySent = 0;
            List<ReclutamentiDocumento> imagesToUploadList = GetImagesToUpload(listaDocumenti);

            ShowProgressBar("0 / " + imagesToUploadList.Count, imagesToUploadList.Count);

            foreach (var doc in imagesToUploadList)
            {
                var res = await UploadRecruitmentDocument(doc);
                if (res.Item1)
                {
                    ++documentsSuccessfullySent;
                    doc.IsSync = true;
                    DBRepository.DBReclutamentiDocumentoRepo.SaveItem(doc);
                }
                else
                {
                    // The status call goes through AppManager.Instance.WebApiHelper rather than
                    // the WebApiHelper property.
                    System.Tuple<string, string> res2 = await AppManager.Instance.WebApiHelper.GetStatoReclutamento(reclutamento.GUID_RECLUTAMENTO);
                    if (res2 != null && Reclutamento.IsValid_RECLUTAMENTO_STATO(res2.Item1))
                    {
                        reclutamento.RECLUTAMENTO_STATO = res2.Item1;
                        reclutamento.RECLUTAMENTO_DESCRIZIONE = res2.Item2;
                        DBRepository.DBReclutamentoRepo.SaveItem(reclutamento);
                    }
                    else
                    {
                        message = res.Item2;
                    }
                }

                UpdateProgressBar(documentsSuccessfullySent.ToString() + " / " + imagesToUploadList.Count, documentsSuccessfullySent);
            }

            // Example: 3 pending images with 2 uploaded give false, so COD_INC_RECL stays empty
            // and the recruitment is processed again on the next run. 0 pending images give 0 == 0
            // and mark it sent at once.
            bool reclutamentoSent = documentsSuccessfullySent == imagesToUploadList.Count;
            HideProgressBar();

            if (reclutamentoSent)
            {
                SetRecruitmentSynced(reclutamento);
            }

            return message;
        }

        /// <summary>
        /// Builds the upload for one document: a JSON header with the recruitment guid and document
        /// type, the file bytes read from the recruitments folder joined with PATH_IMAGE, a CRC of
        /// those bytes from HashingHelper, and the bare file name.
        /// </summary>
        async Task<Tuple<bool, string>> UploadRecruitmentDocument(ReclutamentiDocumento doc)
        {
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(new ReclutamentoDocumentoSync()
            {
                GUID_RECLUTAMENTO = doc.GUID_RECLUTAMENTO,
                COD_TIPO_DOC = doc.COD_TIPO_DOCUMENTO
            });

            // ReadAllBytes throws when the file is missing. Nothing in this chain catches that
            // exception, so it propagates to the caller.
            byte[] buffer = System.IO.File.ReadAllBytes(System.IO.Path.Combine(FileHelper.GetRecruitmentsPath(), doc.PATH_IMAGE));
            string checksum = Helpers.HashingHelper.CalculateCRC(buffer);
            string fileName = System.IO.Path.GetFileName(doc.PATH_IMAGE);
            return await UploadSingoloDocumentoGenerico(json, buffer, checksum, fileName);
        }

        /// <summary>
        /// Marks a recruitment as sent by writing the fixed COD_INC_RECL and RECLUTAMENTO_STATO
        /// values shown plus the localized sent description, then saves it and stores the save's
        /// return value as GUID_RECLUTAMENTO. The non-empty COD_INC_RECL removes it from
        /// recruitmentsToSync and from the upload condition.
        /// </summary>
        static void SetRecruitmentSynced(Reclutamento reclutamento)
        {
            reclutamento.COD_INC_RECL = "RECLUTAMENTO_INVIATO";
            reclutamento.RECLUTAMENTO_STATO = "A";
            reclutamento.RECLUTAMENTO_DESCRIZIONE = Localization.AppResources.SyncAllData_InviatoAlComputer;
            reclutamento.GUID_RECLUTAMENTO = DBRepository.DBReclutamentoRepo.SaveItem(reclutamento);
        }

        /// <summary>
        /// Like the hide and show helpers below, it raises its event only when the current run
        /// enabled the progress bar.
        /// </summary>
        void UpdateProgressBar(string text, int progress)
        {
            if (_isProgressBarEnabled)
            {
                OnUploadProgressUpdate?.Invoke(text, progress);
            }
        }

        void HideProgressBar()
        {
            if (_isProgressBarEnabled)
            {
                OnUploadProgressEnd?.Invoke();
            }
        }

        /// <summary>
        /// Receives the total so that listeners can size the bar; the first text passed in is 0 /
        /// total.
        /// </summary>
        void ShowProgressBar(string text, int total)
        {
            if (_isProgressBarEnabled)
            {
                OnUploadProgressStart?.Invoke(text, total);
            }
        }

        /// <summary>
        /// Sends the recruitment's personal data to the recruitment API, switches the helper back
        /// to the main API, and returns the helper's result.
        /// </summary>
        async Task<bool> UploadRecruitmentData(Reclutamento reclutamento)
        {
            WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPIReclutamenti);
            var ret = await WebApiHelper.UploadDatiAnagraficiReclutamento(reclutamento);
            WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPI);

            return ret;
        }

        /// <summary>
        /// Finds the stored document of this type by COD_TIPO_DOCUMENTO and returns a new copy of
        /// it, or a new empty document when none exists.
        /// </summary>
        static ReclutamentiDocumento GetDocReclutaToUpload(Reclutamento reclutamento, List<ReclutamentiDocumento> listaDocumentiDB, ReclutamentiTipoDocumento tipo)
        {
            ReclutamentiDocumento doc = listaDocumentiDB.Find(x => x.COD_TIPO_DOCUMENTO == tipo.COD_DOCUMENTO);
            if (doc == null)
            {
                return CreateEmptyReclutamentiDocumento(reclutamento, tipo);
            }
            else
            {
                return CreateReclutamentiDocumentoType(doc);
            }
        }

        /// <summary>
        /// The placeholder has no PATH_IMAGE. IsPossibleToSendRecruitment therefore rejects it
        /// unless the type is OPZIONALE, and GetImagesToUpload skips it.
        /// </summary>
        static ReclutamentiDocumento CreateEmptyReclutamentiDocumento(Reclutamento reclutamento, ReclutamentiTipoDocumento tipo)
        {
            return new ReclutamentiDocumento()
            {
                COD_TIPO_DOCUMENTO = tipo.COD_DOCUMENTO,
                COD_AZI = reclutamento.COD_AZI,
                GUID_RECLUTAMENTO = reclutamento.GUID_RECLUTAMENTO,
                DESCRIZIONE_DOCUMENTO = tipo.DESCRIZIONE_DOCUMENTO,
                DISPONIBILE_APP = tipo.DISPONIBILE_APP,
                OPZIONALE = tipo.OPZIONALE,
                ORDINAMENTO = tipo.ORDINAMENTO
            };
        }

        /// <summary>
        /// Copies the listed fields into a new document. That new object is the one marked IsSync
        /// and saved after a successful upload.
        /// </summary>
        static ReclutamentiDocumento CreateReclutamentiDocumentoType(ReclutamentiDocumento document)
        {
            return new ReclutamentiDocumento()
            {
                COD_DOCUMENTO = document.COD_DOCUMENTO,
                COD_TIPO_DOCUMENTO = document.COD_TIPO_DOCUMENTO,
                COD_AZI = document.COD_AZI,
                GUID_RECLUTAMENTO = document.GUID_RECLUTAMENTO,
                DESCRIZIONE_DOCUMENTO = document.DESCRIZIONE_DOCUMENTO,
                DISPONIBILE_APP = document.DISPONIBILE_APP,
                OPZIONALE = document.OPZIONALE,
                ORDINAMENTO = document.ORDINAMENTO,
                PATH_IMAGE = document.PATH_IMAGE,
                IsSync = document.IsSync
            };
        }

        /// <summary>
        /// Returns false for an empty list, for any required (non-OPZIONALE) document without an
        /// image, and for any other document whose IsScartato is true; otherwise true. Example:
        /// type A required with an image and type B optional without one give true; if B were
        /// required the result would be false.
        /// </summary>
        bool IsPossibleToSendRecruitment(List<ReclutamentiDocumento> imagesToUploadList)
        {
            if (imagesToUploadList.Count <= 0)
            {
                return false;
            }
            foreach (var tipo in imagesToUploadList)
            {
                if (string.IsNullOrEmpty(tipo.PATH_IMAGE) && !tipo.OPZIONALE)
                {
                    return false;
                }
                else if (tipo.IsScartato.HasValue)
                {
                    if (tipo.IsScartato.Value)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Keeps documents that have an image path and are not yet synced, so images already
        /// uploaded are not sent again on a retry.
        /// </summary>
        List<ReclutamentiDocumento> GetImagesToUpload(List<ReclutamentiDocumento> listaDocumenti)
        {
            List<ReclutamentiDocumento> imagesToUploadList = new List<ReclutamentiDocumento>();
            foreach (ReclutamentiDocumento rd in listaDocumenti)
            {
                if (!string.IsNullOrEmpty(rd.PATH_IMAGE) && !rd.IsSync)
                {
                    imagesToUploadList.Add(rd);
                }
            }

            return imagesToUploadList;
        }

        /// <summary>
        /// Queries recruitment states from the recruitment API, then switches back to the main API.
        /// Offline it returns an empty list and the connection text.
        /// </summary>
        public async Task<Tuple<List<ReclutamentoStato>, string>> RecuperaListStatoReclutamento(ReclutamentiStatiSync listaReclutamenti)
        {
            List<ReclutamentoStato> reclutamentiStato = new List<ReclutamentoStato>();
            string message = string.Empty;

            await Task.Run(
            async () =>
            {
                if (await NetworkManager.IsInternetAvailableAsync())
                {
                    WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPIReclutamenti);
                    reclutamentiStato = await WebApiHelper.RecuperaListStatoReclutamento(listaReclutamenti);
                    WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPI);
                }
                else
                {
                    message = Localization.AppResources.SyncAllData_CheckInternetConnection;
                }
            });

            return new Tuple<List<ReclutamentoStato>, string>(reclutamentiStato, message);
        }

        /// <summary>
        /// Queries one recruitment's documents from the recruitment API, then switches back to the
        /// main API. Offline it returns an empty list and the connection text.
        /// </summary>
        public async Task<Tuple<List<ReclutamentoDocumentoConStatoReclutamentoModel>, string>> RecuperaDocumentiReclutamento(Guid guidReclutamento)
        {
            List<ReclutamentoDocumentoConStatoReclutamentoModel> documentoStato = new List<ReclutamentoDocumentoConStatoReclutamentoModel>();
            string message = string.Empty;

            await Task.Run(
            async () =>
            {
                if (await NetworkManager.IsInternetAvailableAsync())
                {
                    WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPIReclutamenti);
                    documentoStato = await WebApiHelper.RecuperaDocumentiReclutamento(guidReclutamento);
                    WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPI);
                }
                else
                {
                    message = Localization.AppResources.SyncAllData_CheckInternetConnection;
                }
            });

            return new Tuple<List<ReclutamentoDocumentoConStatoReclutamentoModel>, string>(documentoStato, message);
        }

        /// <summary>
        /// Sends one document to the recruitment API and returns the success flag and text. When
        /// the server text contains the fragment checked below, it is replaced with the localized
        /// ReclutamentoChiuso text. The helper is switched back to the main API afterwards.
        /// </summary>
        public async Task<Tuple<bool, string>> UploadSingoloDocumentoGenerico(string json, byte[] buffer, string checksum, string fileName)
        {
            string message = string.Empty;
            bool result = false;

            await Task.Run(
            async () =>
            {
                if (await NetworkManager.IsInternetAvailableAsync())
                {
                    WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPIReclutamenti);
                    var response = await WebApiHelper.UploadSingoloDocumentoGenerico(json, buffer, checksum, fileName);
                    result = response.Item1;
                    message = response.Item2;
                    if (!string.IsNullOrEmpty(response.Item2) && response.Item2.Contains("non modificabile"))
                    {
                        message = Localization.AppResources.SyncAllData_ReclutamentoChiuso;
                    }

                    WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPI);
                }
                else
                {
                    message = Localization.AppResources.SyncAllData_CheckInternetConnection;
                }
            });

            return new Tuple<bool, string>(result, message);
        }

        #endregion BusinessLogic

        #region NotificationMethods

        /// <summary>
        /// Static counter behind NotificationId, shared by all instances.
        /// </summary>
        static int _notificationId = 0;

        /// <summary>
        /// Each read returns the current value and then increments it, so the first three reads
        /// give 0, 1 and 2. A read uses up an id, so read it once per new notification.
        /// </summary>
        public static int NotificationId
        {
            get
            {
                return _notificationId++;
            }
            private set
            {
                _notificationId = value;
            }
        }

        /// <summary>
        /// Reschedules one function code's reminder. It deletes notifications for queue entries
        /// dated today or earlier, removes those entries, and adds one for the next Friday with the
        /// hour set to 10, unless an entry dated on or before that day already exists. It is async
        /// void, so callers cannot await it; errors are logged here.
        /// </summary>
        public async void SetNotificationReminder(string codice) 
        {
            try
            {
                await RemoveNotification(codice);
                ((WebApiHelper)WebApiHelper).ListQueue.RemoveAll(
                    p => p.FunctionToCall.Equals(codice)
                    && p.DateForNotification.Date <= DateTime.Now.Date);
                DateTime data = GetFridayDay();
                SetWhenFunctionStartsAgain(codice, data);
            }
            catch (Exception ex)
            {
                Analytics.Track(ex.Message, ex.Source, ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
            }
        }

        /// <summary>
        /// Deletes the platform notifications whose queue entries match functionName and are dated
        /// today or earlier; the queue itself is left as it is. The trailing await completes at
        /// once, so all the work is done before the method returns.
        /// </summary>
        public async Task RemoveNotification(string functionName)
        {
            try
            {
                var listOfNotificationToDelete = ((WebApiHelper)WebApiHelper).ListQueue
                            .Where(w =>
                            {
                                if (w.FunctionToCall.Equals(functionName))
                                {
                                    return w.DateForNotification.Date <= DateTime.Now.Date;
                                }
                                return false;
                            })
                            .Select(s => s.NotificationID);

                // The Where query runs against the live queue as this loop enumerates it.
                foreach (int t in listOfNotificationToDelete)
                {
                    LocalNotifications.DeleteNotification(t);
                }

                await Task.FromResult(0);
            }
            catch (Exception ex)
            {
                Analytics.Track(ex.Message, ex.Source, ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
            }
        }

        /// <summary>
        /// Adds a queue entry for functionName at data with a fresh NotificationId, then starts
        /// RemoveNotification in the background without waiting for it.
        /// </summary>
        void SetWhenFunctionStartsAgain(string functionName, DateTime data)
        {
            // Any queued entry for the same function dated on or before the target day stops the
            // new reminder from being added.
            var res = ((WebApiHelper)WebApiHelper).ListQueue.Exists(p => p.FunctionToCall.Equals(functionName) && p.DateForNotification.Date <= data.Date);
            if (!res)
            {
                try
                {
                    ((WebApiHelper)WebApiHelper).ListQueue.Add(new SchedulerTaskModel()
                    {
                        FunctionToCall = functionName,
                        DateForNotification = data,
                        NotificationID = NotificationId
                    });
                    // Deletes notifications for entries of this function dated today or earlier,
                    // which includes the entry just added when data falls on today.
                    Task.Run(async () => { await RemoveNotification(functionName); });
                }
                catch (Exception ex)
                {
                    Analytics.Track(ex.Message, ex.Source, ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                }
            }
        }

        /// <summary>
        /// Returns the next Friday strictly after today: Monday adds 4 days, Wednesday 2, Thursday
        /// 1, Saturday 6, Sunday 5, and Friday itself adds 7.
        /// </summary>
        DateTime GetFridayDay()
        {
            var day = DateTime.Now.DayOfWeek;
            var data = DateTime.Now;

            switch (day)
            {
                case DayOfWeek.Monday:
                    data = data.AddDays(4);
                    break;
                case DayOfWeek.Tuesday:
                    data = data.AddDays(3);
                    break;
                case DayOfWeek.Wednesday:
                    data = data.AddDays(2);
                    break;
                case DayOfWeek.Thursday:
                    data = data.AddDays(1);
                    break;
                case DayOfWeek.Friday:
                    data = data.AddDays(7);
                    break;
                case DayOfWeek.Saturday:
                    data = data.AddDays(6);
                    break;
                case DayOfWeek.Sunday:
                    data = data.AddDays(5);
                    break;
                default:
                    break;
            }
            // Subtracting the current hour and adding 10 sets the hour to 10 and keeps the minutes
            // and seconds. Example: Wednesday 15:42 becomes Friday 00:42 and then Friday 10:42.
            data = data.AddHours(-data.Hour);
            data = data.AddHours(10);

            return data;
        }

        #endregion NotificationMethods
    }
}
