/*
 * Lists the agents for an event with their invitation state and lets the user tick uninvited
 * agents, then sends them invitations. Activate creates empty lists and subscribes to
 * token-validity messages from the web API helper. Refresh loads agents and invited agents for
 * Parameters._codEvento. CheckInvitationAlreadySent either toggles an agent's selection or, for an
 * agent already invited, opens that agent's response page. SendInvitations posts the ticked codes
 * and then reloads the list.
 */
using System;
using System.Collections.Generic;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Repositories;
using static EldaTia.App.Core.Config.StaticConf;

namespace EldaTia.App.Core.ViewModels
{
    public class ChoiceInvitedViewModel : JustViewModelBase<ChoiceInvitedViewModel.Params>
    {
        public Action OnSendInvitationEnd;
        /// <summary>
        /// The list shown by the view. It is replaced only when a load returns at least one agent.
        /// </summary>
        private List<RecoverAgenteModel> _agentsItems;

        public List<RecoverAgenteModel> AgentsItems
        {
            get => this._agentsItems;

            set => this._agentsItems = value;
        }

        private List<RecoverAgenteModel> _invitedAgentsList;

        private List<RecoverAgenteModel> InvitedAgentsList
        {
            get => this._invitedAgentsList;

            set => this._invitedAgentsList = value;
        }

        /// <summary>
        /// Codes of the ticked agents. It is created in Activate and is not cleared after sending.
        /// </summary>
        private List<string> InvitationToSend { get; set; }

        public ChoiceInvitedViewModel() { }

        protected override void Init(Params parameter)
        {
            // Nothing is stored here; the event code is always taken from Parameters.
        }

        public override void Activate()
        {
            base.Activate();
            // Removed again in Dispose. Activate and Dispose must come in pairs so the handler is
            // not attached twice.
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage += HandleTokenValidityMessage;

            AgentsItems        = new List<RecoverAgenteModel>();
            InvitationToSend   = new List<string>();
        }

        public override void Dispose()
        {
            base.Dispose();
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage -= HandleTokenValidityMessage;
        }

        /// <summary>
        /// async void: callers cannot await the reload, and OnSyncEnd marks its end.
        /// </summary>
        public override async void Refresh()
        {
            base.Refresh();

            // message is an extra notice, which is shown only when it is not empty.
            var (agents, invitedAgents, message) = await AttachLoading(() => AppManager.Instance.SyncAllData.LoadListAnsweredAgent(Parameters._codEvento));

            // With no agents, an info message is shown and the previously loaded lists are kept.
            if ((agents == null) || (agents.Count == 0))
            {
                OnAlertMessage?.Invoke(TextSource.GetText("Info"), TextSource.GetText("NessunPartecipante"),
                    LanguageKeys.MessageType.Info);
            }
            else
            {
                AgentsItems       = agents;
                InvitedAgentsList = invitedAgents;
            }

            // Raised on every outcome, so the view can stop any refresh indicator.
            OnSyncEnd?.Invoke();

            // A null message also counts as different from empty, so a null notice would still
            // trigger an alert.
            if (message != string.Empty)
            {
                OnAlertMessage?.Invoke(TextSource.GetText("Info"), message, LanguageKeys.MessageType.Info);
            }
        }

        /// <summary>
        /// Returns true when the agent was already invited, telling the view that navigation
        /// happened instead of a toggle. For example, tapping an unticked agent adds its code and
        /// ticks it; tapping again removes the code and unticks it.
        /// </summary>
        public bool CheckInvitationAlreadySent(RecoverAgenteModel item)
        {
            if (item.INVITATA)
            {
                GoToResponseInvitedPage(item);
            }
            else
            {
                if (!item.isChecked)
                {
                    InvitationToSend.Add(item.COD_AG);
                }
                else
                {
                    InvitationToSend.Remove(item.COD_AG);
                }

                item.isChecked = !item.isChecked;
            }

            return item.INVITATA;
        }

        private void GoToResponseInvitedPage(RecoverAgenteModel item)
        {
            var param = new ResponseInvitedViewModel.Param(item, Parameters._codEvento);

            ShowViewModel<ResponseInvitedViewModel, ResponseInvitedViewModel.Param>(param);
        }

        public async void SendInvitations()
        {
            // With nothing ticked, only an info message is shown.
            if (InvitationToSend.Count > 0)
            {
                var (requestStatus, message) =
                    await AttachLoading(() => AppManager.Instance.SyncAllData.BtnInviaPartecipazioni_Clicked(InvitationToSend,
                        InvitedAgentsList, Parameters._codEvento));

                // requestStatus is a nullable bool. null shows the message as info without
                // reloading; true or false shows success or error for 7 seconds and then reloads.
                if (requestStatus != null)
                {
                    if ((bool)requestStatus)
                    {
                        OnAlertMessage?.Invoke(TextSource.GetText("Info"), message, LanguageKeys.MessageType.Success,
                            TimeSpan.FromSeconds(7));
                    }
                    else
                    {
                        OnAlertMessage?.Invoke(TextSource.GetText("Info"), message, LanguageKeys.MessageType.Error,
                            TimeSpan.FromSeconds(7));
                    }

                    // Refresh is async void, so OnSendInvitationEnd fires before the reload
                    // finishes.
                    Refresh();
                    OnSendInvitationEnd?.Invoke();
                }
                else
                {
                    OnAlertMessage?.Invoke(TextSource.GetText("Info"), message, LanguageKeys.MessageType.Info);
                }
            }
            else
            {
                OnAlertMessage?.Invoke(TextSource.GetText("Info"), AppResources.ChoiceInvitedViewModel_NessunPartecipanteSelezionato,
                    LanguageKeys.MessageType.Info);
            }
        }

        public class Params : VQMvxParams
        {
            public bool IsSelectionEnabled { get; set; }

            /// <summary>
            /// Event code used for loading, sending and the response page.
            /// </summary>
            public Guid _codEvento;

            public Params(bool isSelectionEnabled, Guid codEvento)
            {
                IsSelectionEnabled = isSelectionEnabled;
                _codEvento         = codEvento;
            }
        }
    }
}
