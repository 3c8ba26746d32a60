/*
 * Backs the order-proposal page for one party participant, which loads a web page at
 * PROPOSTA_ORDINE_URL. Param carries the participant, its colour and the party. getAppDataString
 * packs these with the access token, device id and company codes into a JSON text for the page.
 * InsertTotaleOrdine stores an order total on the participant, and EliminaPropostaOrdine removes
 * the proposal through the web API, then clears the stored total and closes the page. db is set in
 * Activate, so the methods that use it need Activate to have run.
 */
using System;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.Utilities;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Config;
using static EldaTia.App.Core.Config.StaticConf.SyncServiceNames;

namespace EldaTia.App.Core.ViewModels
{
    public class PropostaOrdineViewModel : JustViewModelBase<PropostaOrdineViewModel.Param>
    {
        private IDB db;
        public IJustSyncProperties SyncPropertiesJust { get; private set; }

        public bool ShowDeletePdo
        {
            // True only when the participant has a positive total and the party's week is
            // "CURRENT"; a null Parameters or participant makes the lifted comparison false. The
            // empty setter ignores any assignment.
            get { return this?.Parameters?.PartyPartecipanteItem?.TotalOrder > 0 && this?.Parameters?.Party.Settimana=="CURRENT"; }
            private set { }
        }

        public readonly string PRODOTTI = "PRODOTTI";
        /// <summary>
        /// Built once per instance from the server web-view base and the order-proposal route after
        /// the hash.
        /// </summary>
        public readonly string PROPOSTA_ORDINE_URL = StaticConf.SyncServiceNames.ServerWebView + "/#/order-proposal";
        /// <summary>
        /// A javascript: URL that calls AppBack on the page's window.
        /// </summary>
        public string AppBackString = "javascript:window.AppBack()";

        /// <summary>
        /// Put your construtor logic here
        /// </summary>
        /// <param name="iSyncPropertiesJust">Instance of IJustSyncProperties interface.</param>
        public PropostaOrdineViewModel(IJustSyncProperties iSyncPropertiesJust)
        {
            SyncPropertiesJust = iSyncPropertiesJust;
        }

        /// <summary>
        /// Then you must override this method to initial the values
        /// </summary>
        public override void Activate()
        {
            base.Activate();

            db = EldaTia.App.Core.DBEngine.ApplicationDataContext.CtxV2Extender;
        }

        /// <summary>
        /// Save the order value to partecipant
        /// </summary>
        /// <param name="totaleOrdine"></param>
        public void InsertTotaleOrdine(float totaleOrdine)
        {
            // The in-memory item is updated before the database, so it keeps the new total even if
            // the lookup or update below fails and is only logged.
            Parameters.PartyPartecipanteItem.TotalOrder = totaleOrdine;

            // Get the PartyPartecipante and update it
            try
            {
                var partecipante = db.PartyPartecipanteRepo.Get(Parameters.PartyPartecipanteItem.Id);
                partecipante.TotalOrder = totaleOrdine;
                db.PartyPartecipanteRepo.Update(partecipante);
            }
            catch (Exception ex)
            {
                Analytics.Track(ex.Message, GetType().Name + " Funzione InsertTotaleOrdine()", ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.CRITICAL);
            }
        }

        public string getAppDataString(string prodottiList)
        {
            // prodottiList is placed unquoted, so it must already be a JSON value such as an
            // array; every other field is wrapped in quotes as a string. The token and codes come
            // from the injected sync properties, the device id from AppManager's.
            return "{\"token\": \"" + SyncPropertiesJust.AccessToken + "\",  \"partyId\": \"" + Parameters.Party.Id.ToString() + "\", \"deviceId\": \"" + AppManager.Instance.SyncPropertiesJust.DeviceIDServer + "\", \"week\": \"" + Parameters.Party.Settimana + "\", \"idPartecipante\": \"" + Parameters.PartyPartecipanteItem.ClienteId.ToString() + "\", \"color\": \"" + Parameters.color + "\", \"products\": " + prodottiList + ",  \"codAzi\": \"" + SyncPropertiesJust.CodAzienda + "\" , \"codInc\": \"" + SyncPropertiesJust.CodIncaricata + "\" }";
        }

        public void ConfirmRemovePDO()
        {
            // Deletion runs only when the message invokes this callback.
            OnDefaultMessage?.Invoke(AppResources.JustViewModelBase_Attenzione, AppResources.PropostaOrdineViewModel_DeletePDOConfirmation, AppResources.GenericMultiFile_Ok, TextSource.GetText("Annulla"),
                () =>
                {
                    EliminaPropostaOrdine();
                });
        }

        public async Task<bool> EliminaPropostaOrdine()
        {
            OnLoadingStart?.Invoke();
            var partecipante = Parameters.PartyPartecipanteItem;

            var result = await AppManager.Instance.WebApiHelper.EliminaPropostaOrdine(partecipante.ClienteId, Parameters.Party.Id);

            // Only a server-side success touches local state: the total is zeroed, the stored
            // total cleared, and the page closes even if the local clear fails. That failure turns
            // result false, so the alert below reports an error.
            if (result)
            {
                Parameters.PartyPartecipanteItem.TotalOrder = 0;

                try
                {
                    db.PartyPartecipanteRepo.DeleteTotalOrder(partecipante.Id);
                }
                catch (Exception ex)
                {
                    Analytics.Track(ex.Message, GetType().Name + " PropostaOrdineViewModel - Funzione EliminaPropostaOrdine", ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.CRITICAL);
                    result = false;
                }
                CloseViewModel();

            }

            // Shown after the local update, so it reflects both the web call and the database
            // step; it lasts three seconds.
            OnAlertMessage?.Invoke(result ? AppResources.PropostaOrdineViewModel_Successo : AppResources.GenericMultiFile_Error,
                result ? AppResources.PropostaOrdineViewModel_PropostaEliminataSuccess : AppResources.PropostaOrdineViewModel_PropostaEliminataErrore,
                result ? LanguageKeys.MessageType.Success : LanguageKeys.MessageType.Error, TimeSpan.FromSeconds(3));

            OnLoadingEnd?.Invoke();

            return result;
        }
        public class Param : VQMvxParams
        {
            /// <summary>
            /// color is passed through unchanged into the JSON text for the web page.
            /// </summary>
            public PartyPartecipanteItem PartyPartecipanteItem;
            public string color;
            public Party Party;

            /// <summary>
            /// Standard constructor
            /// </summary>
            /// <param name="partyPartecipanteItem">The party partecipant the order proposal belongs to</param>
            /// <param name="color">The partecipant color</param>
            /// <param name="party">The party</param>
            public Param(PartyPartecipanteItem partyPartecipanteItem, string color, Party party) : base()
            {
                PartyPartecipanteItem = partyPartecipanteItem;
                this.color = color;
                Party = party;
            }

        }
    }
}
