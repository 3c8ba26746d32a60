using System;
using System.Linq;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Models;
using MvvmCross.Commands;

namespace EldaTia.App.Core.ViewModels
{
    /// <summary>
    /// Screen that hands a lead to a group leader chosen among the agents in its Distances list.
    /// The view toggles isSelected on those agents; Assegna asks for confirmation, writes the
    /// chosen agent on the lead, marks it to be managed and closes with Params.isAssigned set, so the caller can tell an
    /// assignment from an abandoned screen and store the lead.
    /// </summary>
    public class IndiAssegnaViewModel : JustViewModelBase<IndiAssegnaViewModel.Params>
    {
        public class Params : VQMvxParams
        {
            public Params(Individuazioni individuazione)
            {
                Individuazione = individuazione;
            }

            public Individuazioni Individuazione { get; set; }
            /// <summary>
            /// Stays false unless the user confirms an assignment; closing the screen any other
            /// way never sets it.
            /// </summary>
            public bool isAssigned { get; set; } = false;
        }

        private MvxCommand _commandAssegna = null;
        public MvxCommand Assegna => _commandAssegna = _commandAssegna ?? new MvxCommand(ExecuteAssegna);

        /// <summary>
        /// The lead has one assignee, so exactly one agent must be selected; with none or several
        /// an alert is shown and nothing changes. The lead is changed only in the confirm
        /// callback; cancelling leaves it and the screen as they were.
        /// </summary>
        private void ExecuteAssegna()
        {
            var selected = Parameters.Individuazione.Distances.Where(d => d.isSelected).ToList();
            if (selected.Count != 1)
            {
                OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, TextSource.GetText("SelezionaUnCapogruppo"), LanguageKeys.MessageType.Info);
                return;
            }

            var capogruppo = selected[0];
            OnDefaultMessage?.Invoke(
                TextSource.GetText("ConfirmAssignTitle"),
                string.Format(TextSource.GetText("ConfirmAssignText"), Parameters.Individuazione.DisplayName, capogruppo.NameAG),
                TextSource.GetText("Assegna"),
                TextSource.GetText("Annulla"),
                () =>
                {
                    // A lead without an outcome counts as not yet assigned, so the assignment
                    // also puts it back to DaGestire: with an agent it then reads DaContattare.
                    Parameters.Individuazione.SetAssignedAG(capogruppo.CodeAG, DateTime.Now);
                    Parameters.Individuazione.AssignedNameAG = capogruppo.NameAG;
                    Parameters.Individuazione.SetEsito(IndividuazioniEsito.DaGestire);
                    // Set before closing, because the caller reads it as the screen closes.
                    Parameters.isAssigned = true;
                    CloseViewModel();
                },
                () => { }
            );
        }
    }
}
