/*
 * Shows a list of agents that the server returns for one event and one agent, reloaded on every
 * refresh. The event GUID and the agent come in through Param. Refresh passes them to
 * LoadListAnsweredAgentDetail, keeps the previous AgentsItems when the returned list is null,
 * raises OnSyncEnd, and then shows any error text. Activate and Dispose add and remove the
 * token-validity handler.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Localization;
using MvvmCross;
using System;
using System.Collections.Generic;

namespace EldaTia.App.Core.ViewModels
{
    #region ResponseInvitedViewModel
    public class ResponseInvitedViewModel : JustViewModelBase<ResponseInvitedViewModel.Param>
    {
        /// <summary>
        /// Lista Agenti
        /// </summary>
        public List<RecoverAgenteModel> AgentsItems { get; private set; }

        /// <summary>
        /// Costruttore
        /// </summary>
        public ResponseInvitedViewModel()
        {
            // Starts empty so the view has a list to show before the first refresh.
            AgentsItems = new List<RecoverAgenteModel>();
        }

        /// <summary>
        /// Init
        /// </summary>
        /// <param name="parameter"></param>
        protected override void Init(Param parameter)
        {
        }

        /// <summary>
        /// Chiamato da Activate
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage += HandleTokenValidityMessage;
        }

        /// <summary>
        /// Chiamato da Dispose
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage -= HandleTokenValidityMessage;
        }

        /// <summary>
        /// Refresh
        /// </summary>
        public override async void Refresh()
        {
            base.Refresh();
            // Parameters must already be set; the event GUID and the agent's COD_AG select the
            // list.
            var result = await AttachLoading(() => AppManager.Instance.SyncAllData.LoadListAnsweredAgentDetail(Parameters._codEvento, Parameters.AgentItem.COD_AG));

            // A null list leaves the previous AgentsItems in place, which is empty before the
            // first successful load.
            if (result.Item1 != null)
            {
                AgentsItems = result.Item1;
            }
            // OnSyncEnd is raised before the error alert, so the view updates even when an error
            // message follows.
            OnSyncEnd?.Invoke();
            if (!string.IsNullOrEmpty(result.Item2))
            {
                OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info,
                    result.Item2,
                    Config.LanguageKeys.MessageType.Error);
            }
        }

        #region Param
        /// <summary>
        /// Param
        /// </summary>
        public class Param : VQMvxParams
        {
            /// <summary>
            /// Agente da passare come param
            /// </summary>
            public RecoverAgenteModel AgentItem { get; set; }

            /// <summary>
            /// Codice Evento
            /// </summary>
            public Guid _codEvento { get; set; }

            public Param(RecoverAgenteModel agentItem, Guid codEvento)
            {
                AgentItem = agentItem;
                _codEvento = codEvento;
            }
        }
        #endregion
    }
    #endregion
}
