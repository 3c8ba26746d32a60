/*
 * Collects notes, and for the InAttesa outcome a recontact date, about one Individuazioni item,
 * and closes only once they pass validation. The caller passes in labels, the outcome and the item
 * through Params. A successful save sets isEvaluated on that same Params instance before closing,
 * so whoever holds it can tell a save from an exit. Exit asks for confirmation first. Validation
 * failures raise an error alert and leave the view open.
 */
using System;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Models;
using MvvmCross.Commands;

namespace EldaTia.App.Core.ViewModels
{
    public class IndiEsitoNoteViewModel : JustViewModelBase<IndiEsitoNoteViewModel.Params>
    {
        /// <summary>
        /// Carries the texts and outcome in, and the isEvaluated result back out, since the view
        /// model writes to this object rather than a copy.
        /// </summary>
        public class Params : VQMvxParams
        {
            public Params(Individuazioni item, string labelInfo, string labelButton, string confirmExitTitle, string confirmExitText, IndividuazioniEsito indiEsito, string labelPauseTitle = null)
            {
                Individuazione = item;
                LabelButton = labelButton;
                LabelInfo = labelInfo;
                ConfirmExitTitle = confirmExitTitle;
                ConfirmExitText = confirmExitText;
                IndiEsito = indiEsito;
                LabelPauseTitle = labelPauseTitle;
            }

            public string LabelInfo { get; set; }
            public string LabelButton { get; set; }
            public string ConfirmExitTitle { get; set; }
            public string ConfirmExitText { get; set; }
            public IndividuazioniEsito IndiEsito { get; set; }
            public Individuazioni Individuazione { get; set; }
            public string LabelPauseTitle { get; set; }
            /// <summary>
            /// Stays false unless ExecuteSave passes validation, including when the view is left
            /// through the exit confirmation.
            /// </summary>
            public bool isEvaluated { get; set; } = false;
        }

        private MvxCommand _commandEsci = null;
        private MvxCommand<Individuazioni> _commandSalva = null;
        private string _notes;
        public string Notes
        {
            get { return _notes; }
            set { SetProperty(ref _notes, value); }
        }
        public DateTime? _pausedDate = null;
        public DateTime? PausedDate
        {
            get { return _pausedDate; }
            set { SetProperty(ref _pausedDate, value); }
        }
        /// <summary>
        /// Created on first access and cached in the backing field, so bindings always get the same
        /// command instance.
        /// </summary>
        public MvxCommand Esci => _commandEsci = _commandEsci ?? new MvxCommand(ExecuteEsci);
        public MvxCommand<Individuazioni> Salva => _commandSalva = _commandSalva ?? new MvxCommand<Individuazioni>(ExecuteSave);
        private void ExecuteEsci()
        {
            // Passes the continue and cancel labels with two callbacks: the first closes the view,
            // the second does nothing and keeps the user on the page.
            OnDefaultMessage?.Invoke(
                Parameters.ConfirmExitTitle,
                Parameters.ConfirmExitText,
                AppResources.IndiEsitoNoteViewModel_Continua,
                TextSource.GetText("Annulla"),
                () => CloseViewModel(),
                () => { }
            );
        }
        private void ExecuteSave(Individuazioni obj)
        {
            if (isPossibileToSave())
            {
                // Set before CloseViewModel so the flag is already true when the view closes.
                Parameters.isEvaluated = true;
                CloseViewModel();
            }
        }

        /// <summary>
        /// Checks run in a fixed order: the date, then required notes, then note length. The first
        /// failure shows its own alert and returns false, so the user sees one error at a time.
        /// </summary>
        private bool isPossibileToSave()
        {
            if (Parameters.IndiEsito == IndividuazioniEsito.InAttesa)
            {
                // A missing date and an out-of-range date get the same message.
                if (!PausedDate.HasValue || !IsDateInRange(PausedDate.Value))
                {
                    OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Error, AppResources.IndiEsitoNoteViewModel_CampoObbligatorioDataRicontatto, Config.LanguageKeys.MessageType.Error);
                    return false;
                }
            }

            // TroppoLontana is the only outcome that allows empty notes. IsNullOrEmpty accepts
            // whitespace-only text.
            if (Parameters.IndiEsito != IndividuazioniEsito.TroppoLontana && string.IsNullOrEmpty(Notes))
            {
                OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Error, AppResources.IndiEsitoNoteViewModel_CampoObbligatorioNote, Config.LanguageKeys.MessageType.Error);
                return false;
            }

            // Applies to every outcome, TroppoLontana included: 1000 characters pass, 1001 fail.
            if (Notes != null && Notes.Length > 1000)
            {
                OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Error, AppResources.IndiEsitoNoteViewModel_CampoNoteTroppoLungo, Config.LanguageKeys.MessageType.Error);
                return false;
            }
            return true;
        }

        private bool IsDateInRange(DateTime date)
        {
            DateTime currentDate = DateTime.Now;
            DateTime dateComparationPlusOneMonth = currentDate.AddMonths(1);
            // The date must be strictly after now and no later than one month ahead. With now at
            // 10 Jan 10:00, 10 Feb 10:00 passes, 10 Feb 10:01 fails, and a date equal to now
            // fails. Because the current time of day is included, a date at today's midnight is
            // rejected.
            return date.CompareTo(currentDate) > 0 && date.CompareTo(dateComparationPlusOneMonth) <= 0;
        }
    }
}
