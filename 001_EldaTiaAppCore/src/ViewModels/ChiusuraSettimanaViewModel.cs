/*
 * Backs the week-closing web page. getAppDataString hand-builds the JSON the page receives, taking
 * values from Param and falling back to the sync properties. BattezzaPartyWeekCurrentAndSync
 * assigns the parties to close to the named week in the local database and then syncs. RemoveOrder
 * deletes the week's order through the web API, after a confirmation dialog when started through
 * ConfirmRemoveOrder. Activate must run first, because it is what sets the database context.
 */
using System;
using System.Collections.Generic;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DBEngine;
using System.Linq;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Repositories;
using Newtonsoft.Json;
using static EldaTia.App.Core.Config.StaticConf;

namespace EldaTia.App.Core.ViewModels
{
    public class ChiusuraSettimanaViewModel : JustViewModelBase<ChiusuraSettimanaViewModel.Param>
    {
        /// <summary>
        /// Set in Activate. It is null before Activate runs.
        /// </summary>
        private IDB db;

        public IJustSyncProperties SyncPropertiesJust { get; private set; }

        public ChiusuraSettimanaViewModel(IJustSyncProperties iSyncPropertiesJust)
        {
            this.SyncPropertiesJust          = iSyncPropertiesJust;
        }

        public readonly string PRODOTTI = "PRODOTTI";

        /// <summary>
        /// Built once per instance from the configured web view server address.
        /// </summary>
        public readonly string CHIUSURA_SETTIMANA_URL = $"{SyncServiceNames.ServerWebView}/#/week-closing";

        public string AppBackString     = "javascript:window.AppBack()";

        public string AppAutoSaveString = "javascript:window.AppAutoSave()";

        /// <summary>
        /// Set when an empty week name arrives. Nothing in this class resets it.
        /// </summary>
        public bool isOnDelete { get; private set; } = false;

        public override void Activate()
        {
            base.Activate();
            this.db = ApplicationDataContext.CtxV2Extender;
        }

        /// <summary>
        /// Values are concatenated as they are, so prodottiList must already be valid JSON. Counts
        /// and booleans are sent as quoted strings; numPres 3 becomes "numPres": "3" and true
        /// becomes "True". codAzi and codInc fall back to the sync properties when null.
        /// partiesToClose is serialized by Json.NET, so a null list is written as null.
        /// </summary>
        public string getAppDataString(string prodottiList)
        {
            string partiesToClose = JsonConvert.SerializeObject(Parameters.partiesToClose);

            return "{\"token\": \"" + this.SyncPropertiesJust.AccessToken + 
                   "\", \"products\": " + prodottiList + 
                   ", \"numPres\": \"" + Parameters.numPres.ToString() +
                   "\", \"numParty\": \"" + Parameters.numParty.ToString() +
                   "\", \"numApp\": \"" + Parameters.numApp.ToString() +
                   "\" , \"partiesToClose\": " + partiesToClose + 
                   " , \"codAzi\": \"" + (Parameters.codAzi ?? this.SyncPropertiesJust.CodAzienda) + 
                   "\" , \"codInc\": \"" + (Parameters.codInc ?? this.SyncPropertiesJust.CodIncaricata) + 
                   "\" , \"codWeek\": \"" + Parameters.codWeek + 
                   "\" , \"orderAvailable\": \"" + this.SyncPropertiesJust.IsOrdersAvailable().ToString() + 
                   "\" , \"fromConfirm\": \"" + Parameters.fromConfirm.ToString() + 
                   "\" , \"onlyProgram\": \"" + Parameters.onlyProgram.ToString() + "\" }";
        }


        public void BattezzaPartyWeekCurrentAndSync(string weekName)
        {
            // Only the empty string takes the delete path. A null weekName still goes to the
            // database call.
            if (weekName != "")
            {
                this.db.PartyRepo.BattezzaPartySettimanaCorrente(weekName, Parameters.partiesToClose);
            }
            else
            {
                isOnDelete = true;
            }
            // The sync runs in both branches.
            SyncV2Data(false, false);
        }
        
        /// <summary>
        /// isInProgram is not set by the constructor, so it stays false unless it is assigned
        /// afterwards. RemoveOrder sends its negation.
        /// </summary>
        public class Param : VQMvxParams
        {
            public int                   numParty;
            public int                   numPres;
            public int                   numApp;
            public List<Guid>            partiesToClose;
            public string                codWeek;
            public bool                  onlyProgram;
            public bool                  isInProgram;
            public string                codAzi;
            public string                codInc;
            public bool                  fromConfirm;

            public Param(int numParty, int numPres, int numApp, List<Guid> partiesToClose, string codWeek = null, bool onlyProgram = false, 
                string codAzi = null, string codInc = null, bool fromConfirm = false)
            {
                this.numParty       = numParty;
                this.numPres        = numPres;
                this.numApp         = numApp;
                this.partiesToClose = partiesToClose;
                this.codWeek        = codWeek;
                this.onlyProgram    = onlyProgram;
                this.codAzi         = codAzi;
                this.codInc         = codInc;
                this.fromConfirm    = fromConfirm;
            }
        }
        /// <summary>
        /// RemoveOrder runs only if the user confirms, and its returned task is not awaited.
        /// </summary>
        public void ConfirmRemoveOrder() {
            
            OnDefaultMessage?.Invoke(
                AppResources.JustViewModelBase_Attenzione,
                AppResources.ChiusuraSettimanaViewModel_DeleteOrderConfirmation,
                AppResources.GenericMultiFile_Ok,
                TextSource.GetText("Annulla"),
                resultAction: () =>
                {
                    RemoveOrder();
                });
        }

        public async Task<bool> RemoveOrder () {
            
            OnLoadingStart?.Invoke();
            // FirstOrDefault on an empty result gives a default pair, whose Key is false, so it is
            // treated as a failure.
            var result = (await AppManager.Instance.WebApiHelper.EliminaOrdine(this.SyncPropertiesJust.CodAzienda, this.SyncPropertiesJust.CodIncaricata,  Parameters.codWeek, !Parameters.isInProgram)).FirstOrDefault();
            var isOK = result.Key;
            var message = result.Value ?? "";
            // On failure the server message, or an empty string, is appended after the error text,
            // separated by a space.
            OnAlertMessage?.Invoke(isOK ? AppResources.ChiusuraSettimanaViewModel_Successo : AppResources.GenericMultiFile_Error,
                isOK ? AppResources.ChiusuraSettimanaViewModel_OrderDeleteSuccess : AppResources.ChiusuraSettimanaViewModel_OrderDeleteError + " " + message, 
                isOK ? LanguageKeys.MessageType.Success : LanguageKeys.MessageType.Error,TimeSpan.FromSeconds( 3));
            OnLoadingEnd?.Invoke();
            // The page closes only after a successful deletion; on failure it stays open.
            if (isOK) {
                CloseViewModel();
            }

            return isOK;
        }

        public void GoBackHome() {
            
            // The back-home flag is set before closing, so it is already in place when the page
            // closes.
            SetBackHome(true);
            CloseViewModel();
        }
    }
}
