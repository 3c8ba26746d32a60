/*
 * Drives the screen that writes or edits a note attached to an individuazione, and the note object
 * lives in the navigation parameters. Properties read and write straight through to that object.
 * SaveChanges checks the text, then adds or updates the note through an IDataStore taken from the
 * MvvmCross container, waiting on the async call. After a successful add, it asks the view to
 * schedule a local reminder from the combined date and time.
 */
using System;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Localization;

namespace EldaTia.App.Core.ViewModels
{
    public class CreateIndiNoteViewModel : JustViewModelBase<CreateIndiNoteViewModel.Params>, System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// Receives FullDataRemember, which is null when the date or the time is missing, and the
        /// individuazione ID. It is called without a null check after a new note is saved, so it
        /// must be set.
        /// </summary>
        public Action<DateTime?, string> OnNeedScheduleLocalNotification;

        /// <summary>
        /// Resolved from the container on every access.
        /// </summary>
        public IDataStore<IndividuazioniNotes> DataStore => MvvmCross.Mvx.IoCProvider.Resolve<IDataStore<IndividuazioniNotes>>();

        public class Params : VQMvxParams
        {
            public Individuazioni Individuazione;
            public IndividuazioniNotes Note;
            public StaticConf.EntityEditPageMode editMode;

            /// <summary>
            /// In NEW mode without a note, creates one linked to the individuazione, with a new
            /// string ID and the current time as its creation date. A passed note is kept as given.
            /// </summary>
            public Params(Individuazioni individuazione, IndividuazioniNotes note, StaticConf.EntityEditPageMode editMode)
            {
                Individuazione = individuazione;
                this.editMode = editMode;
                if (editMode == StaticConf.EntityEditPageMode.NEW && note == null)
                {
                    note = new IndividuazioniNotes
                    {
                        IndividuazioneID = this.Individuazione.ID,
                        ID = Guid.NewGuid().ToString(),
                        CreatedDate = DateTime.Now
                    };
                }
                Note = note;
            }
        }

        #region Notes Property
        /// <summary>
        /// Setters write straight into Parameters.Note, so edits change the passed object even if
        /// the note is never saved.
        /// </summary>
        public DateTime? DateCreated
        {
            get { return this.Parameters.Note.CreatedDate; }
            set { this.Parameters.Note.CreatedDate = value; }
        }

        public DateTime? DateRemember
        {
            get { return this.Parameters.Note.DataRemember; }
            set { this.Parameters.Note.DataRemember = value; }
        }
        public TimeSpan? HoursRemember
        {
            get { return this.Parameters.Note.HoursRemember; }
            set { this.Parameters.Note.HoursRemember = value; }
        }
        public string NoteText
        {
            get { return this.Parameters.Note.Note; }
            set { this.Parameters.Note.Note = value; }
        }

        /// <summary>
        /// Combines the day of DateRemember with the hours, minutes and seconds of HoursRemember. A
        /// time of 14:30:00 gives that day at 14:30:00, and any days or milliseconds in the
        /// TimeSpan are dropped. Null when either part is missing.
        /// </summary>
        private DateTime? FullDataRemember
        {
            get
            {
                if (DateRemember != null && HoursRemember != null)
                {
                    return new DateTime(DateRemember.Value.Year, DateRemember.Value.Month, DateRemember.Value.Day, HoursRemember.Value.Hours, HoursRemember.Value.Minutes, HoursRemember.Value.Seconds);
                }
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Blocks on .Result until the store finishes. A reminder is scheduled only for a newly
        /// added note; edits only show the result and close on success.
        /// </summary>
        public void SaveChanges()
        {
            bool result = false;
            if (this.isPossibileToSave())
            {
                if (this.Parameters.editMode == StaticConf.EntityEditPageMode.NEW)
                {
                    // The link to the individuazione is set again at save time, even for a note
                    // passed in by the caller.
                    Parameters.Note.IndividuazioneID = Parameters.Individuazione.ID;
                    result = DataStore.AddItemAsync(this.Parameters.Note).Result;
                    if (result)
                    {
                        OnNeedScheduleLocalNotification.Invoke(FullDataRemember, Parameters.Individuazione.ID);
                    }
                }
                else //EDIT
                {
                    result = DataStore.UpdateItemAsync(Parameters.Note).Result;
                }

                if (result)
                {
                    this.OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, AppResources.CreateIndiNoteViewModel_DatiAggiornati, LanguageKeys.MessageType.Success);
                    this.Close(this);
                }
                else
                {
                    this.OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, AppResources.CreateIndiNoteViewModel_ProblemWithStoring, LanguageKeys.MessageType.Error);
                }
            }
        }

        /// <summary>
        /// The note text is required and limited to 1000 characters, so 1000 passes and 1001 fails;
        /// the reminder date is optional.
        /// </summary>
        private bool isPossibileToSave()
        {
            if (string.IsNullOrEmpty(NoteText))
            {
                //Per le Note non è obbligatoria la data
                OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Error, AppResources.CreateIndiNoteViewModel_CampoObbligatorioNote, EldaTia.App.Core.Config.LanguageKeys.MessageType.Error);
                return false;
            }
            else if (NoteText.Length > 1000)
            {
                //Per le Note non è obbligatoria la data
                OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Error, AppResources.CreateIndiNoteViewModel_CampoNoteTroppoLungo, EldaTia.App.Core.Config.LanguageKeys.MessageType.Error);
                return false;
            }
            return true;
        }
    }
}
