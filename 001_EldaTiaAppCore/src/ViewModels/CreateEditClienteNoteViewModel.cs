using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Repositories;

namespace EldaTia.App.Core.ViewModels
{
    /// <summary>
    /// Il VM per creare o editare una nota per il cliente
    /// </summary>
    public class CreateEditClienteNoteViewModel : JustViewModelBase<CreateEditClienteNoteViewModel.Params>
    {
        #region Parameters
        public class Params : VQMvxParams
        {
            public Cliente Cliente;
            public ClienteNote Note;
            public StaticConf.EntityEditPageMode editMode;

            public Params(Cliente cliente, ClienteNote note, StaticConf.EntityEditPageMode editMode)
            {
                Cliente = cliente;
                Note = note;
                this.editMode = editMode;
            }
        }

        #endregion

        #region Proprierties & Fields
        /// <summary>
        /// Access to DB
        /// </summary>
        private IDB db;

        /// <summary>
        /// Il ModelsUtilities che serve per controllare il salvataggio
        /// </summary>
        private IModelsUtilities ModelsUtilities { get; set; }

        public ClienteNote ClienteNote { get; set; }

        public Cliente ClienteItem { get; set; }
        #endregion

        public CreateEditClienteNoteViewModel(IModelsUtilities iModelsUtilities)
        {
            ModelsUtilities = iModelsUtilities;
        }

        /// <summary>
        /// init senza parametri!!
        /// </summary>
        public override void Activate()
        {
            base.Activate();

            // init con parametri che abbiamo non troppo indietro, giusto per caricare quello che serve
            db = ApplicationDataContext.CtxV2Extender;

            ClienteItem = Parameters.Cliente;
            // In NEW mode Parameters.Note is ignored and a fresh note bound to the customer is
            // created.
            if (Parameters.editMode == StaticConf.EntityEditPageMode.NEW)
            {// Se sono in modalità creazione nuova nota
                ClienteNote = new ClienteNote();
                ClienteNote.ClienteId = ClienteItem.Id;
            }
            else
            {
                // The passed note object itself is edited, so changes show in the caller even if
                // saving fails.
                ClienteNote = Parameters.Note;
            }
        }

        // salva o aggiorna nel Db interno
        public void SaveChanges()
        {
            if (ModelsUtilities.IsPossibleSave(ClienteNote))
            {
                var res = 0;
                if (Parameters.editMode == StaticConf.EntityEditPageMode.NEW)
                {// Se sono in modalità creazione nuova nota
                    res = db.ClienteNoteRepo.Insert(ClienteNote);
                }
                else
                {
                    res = db.ClienteNoteRepo.Update(ClienteNote, false); 
                }

                // Insert and Update are expected to touch exactly one row; any other count is
                // shown as a storage error.
                if (res == 1)
                {
                    OnAlertMessage?.Invoke(Localization.AppResources.GenericMultiFile_Info, Localization.AppResources.CreateEditClienteNoteViewModel_DatiAggiornati, LanguageKeys.MessageType.Success);
                    Close(this);
                }
                else
                {
                    OnAlertMessage?.Invoke(Localization.AppResources.GenericMultiFile_Info, Localization.AppResources.CreateEditClienteNoteViewModel_ProblemWithStoring, LanguageKeys.MessageType.Error);
                }
            }
            else
            {// Non ho dati sufficienti. Informa l'utente che mancano campi obbligatori
                OnAlertMessage?.Invoke(Localization.AppResources.GenericMultiFile_Info, Localization.AppResources.CreateEditClienteNoteViewModel_CheckFieldsBeforeSave, LanguageKeys.MessageType.Error);
            }
        }
    }
}
