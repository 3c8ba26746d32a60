/*
 * Lists the participants of one event, read from the local repository. The event arrives in
 * Params.EventItem, and Refresh rebuilds PartecipantsList from it, showing an info alert when no
 * participant matches.
 */
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Repositories;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using System.Collections.Generic;
using System.Linq;

namespace EldaTia.App.Core.ViewModels
{
    public class PartecipantsListViewModel : JustViewModelBase<PartecipantsListViewModel.Params>
    {
        public List<EventoPartecipanti> PartecipantsList { get; private set; }

        public PartecipantsListViewModel()
        {
            PartecipantsList = new List<EventoPartecipanti>();
        }

        /// <summary>
        /// The parameters are read later, in Refresh, so no setup happens here.
        /// </summary>
        protected override void Init(Params parameter)
        {
        }

        public override void Refresh()
        {
            base.Refresh();
            if (this.PartecipantsList != null)
            {
                this.PartecipantsList.Clear();
            }
            this.GetListaPartecipanti();
        }

        void GetListaPartecipanti()
        {
            // Rows must match both COD_AZI and COD_EVENTO of the event and are sorted by NOME. The
            // query assigns a new list object, so the Clear in Refresh only empties the previous
            // list.
            this.PartecipantsList = DBRepository.DBEventoPartecipantiRepo.GetItems().Where(p => p.COD_AZI == Parameters.EventItem.COD_AZI && p.COD_EVENTO == Parameters.EventItem.COD_EVENTO).OrderBy(p => p.NOME).Distinct().ToList();
            if (this.PartecipantsList == null || this.PartecipantsList.Count == 0)
            {
                this.OnAlertMessage?.Invoke(this.TextSource.GetText("Info"), this.TextSource.GetText("NessunPartecipante"), Config.LanguageKeys.MessageType.Info);
            }
        }

        public class Params : VQMvxParams
        {
            public Evento EventItem { get; set; }

            public Params(Evento _event)
            {
                this.EventItem = _event;
            }
        }
    }
}
