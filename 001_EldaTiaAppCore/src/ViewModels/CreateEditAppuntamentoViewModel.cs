/*
 * Drives the create and edit form for an appointment. Activate needs the db set in Init. It loads
 * the client given in Params and the valid appointment types behind a leading no-selection entry.
 * It then loads either the stored appointment, split into start, end and reminder form fields, or
 * a new appointment tied to the client; a party or type in Params overrides those fields.
 * SaveChanges validates the item, stamps it with the sync company and agent codes, and writes it
 * to the local database and then the web API. Only when both succeed does it schedule the
 * reminder, publish RefreshCalendar and close.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Repositories;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EldaTia.App.Core.ViewModels
{
    /// <summary>
    /// Il VM per creare o editare un appuntamento
    /// </summary>
    public class CreateEditAppuntamentoViewModel : JustViewModelBase<CreateEditAppuntamentoViewModel.Params>
    {
        #region Parameters
        public class Params : VQMvxParams
        {
            public Guid? AppuntamentoClienteId;
            public StaticConf.EntityEditPageMode EditMode { get; set; }
            public Party Party;
            public Guid AppuntamentoId;
            public Guid? TipoAppuntamento { get; }
            public bool showCalendarAfterSave;

            /// <summary>
            /// Only the client id, party, appointment id and edit mode are required; the calendar
            /// flag defaults to false and the type to null, which leaves the appointment's type
            /// untouched.
            /// </summary>
            public Params(Guid? appuntamentoClienteId, Party party, Guid appuntamentoId, StaticConf.EntityEditPageMode editMode, bool showCalendarAfterSave = false, Guid? tipoAppuntamento = null)
            {
                AppuntamentoClienteId = appuntamentoClienteId;
                Party = party;
                AppuntamentoId = appuntamentoId;
                EditMode = editMode;
                this.showCalendarAfterSave = showCalendarAfterSave;
                TipoAppuntamento = tipoAppuntamento;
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
        private IModelsUtilities ModelsUtilities;
        /// <summary>
        /// Tipologia di appuntamenti, pescata dall'API dei movimenti (recuperata quanto facciamo il reload di consulenti.
        /// </summary>
        public List<TipologiaAppuntamenti> TipoAppuntamentiList = new List<TipologiaAppuntamenti>();

        /// <summary>
        /// Appuntamento
        /// </summary>
        public Appuntamento AppuntamentoItem;

        public IWebApiHelper WebApiHelper { get; set; }

        /// <summary>
        /// Movimenti API Token
        /// </summary>
        public IJustSyncProperties SyncPropertiesJust { get; private set; }

        /// <summary>
        /// Activate fills these form fields only in EDIT mode; in NEW mode it leaves them null.
        /// </summary>
        public DateTime? DataInizio;

        public DateTime? DataFine;

        public TimeSpan? OraInizio;

        public TimeSpan? OraFine;

        /// <summary>
        /// Lead time between the reminder and the start; SaveChanges subtracts it from
        /// DataOraInizio to get the notification time.
        /// </summary>
        public TimeSpan? ReminderNotifica;

        public Cliente AppuntamentoCliente;

        /// <summary>
        /// Serve per salvare il valore che viene passato alla push notification del client (se nullo non lo salva deve caccia l'appuntamento
        /// </summary>
        public Action<DateTime?, Guid> onNeedScheduleLocalNotification;

        /// <summary>
        /// The reminder choices, from zero up to one day before the start; SaveChanges treats zero
        /// specially when editing.
        /// </summary>
        public static List<TimeSpan> NotificationReminderValues = new List<TimeSpan>() {
            TimeSpan.Zero,
            TimeSpan.FromMinutes(5),
            TimeSpan.FromMinutes(15),
            TimeSpan.FromMinutes(30),
            TimeSpan.FromHours(1),
            TimeSpan.FromHours(2),
            TimeSpan.FromDays(1),
        };
        #endregion

        #region Lifecycle
        public CreateEditAppuntamentoViewModel(
            IModelsUtilities iModelsUtilities,
            IWebApiHelper iWebApiHelper,
            IJustSyncProperties iJustSyncProperties)
        {
            ModelsUtilities = iModelsUtilities;
            WebApiHelper = iWebApiHelper;
            SyncPropertiesJust = iJustSyncProperties;
        }

        protected override void Init(Params parameter)
        {
            // db is set here, so Init must run before Activate, which reads from db straight away.
            base.Init(parameter);

            // init con parametri che abbiamo non troppo indietro, giusto per caricare quello che serve
            db = ApplicationDataContext.CtxV2Extender;
        }

        /// <summary>
        /// init senza parametri!!
        /// </summary>
        public override void Activate()
        {
            base.Activate();

            // Null when no customer id is passed, so GetClienteInitials must not be called in that
            // case.
            AppuntamentoCliente = Parameters.AppuntamentoClienteId != null ? db.ClienteRepo.Get(Parameters.AppuntamentoClienteId.Value) : null;

            // A placeholder type with only a localized description is inserted at index 0, so the
            // real types start at index 1.
            TipoAppuntamentiList = db.TipologiaAppuntamentiRepo.GetValidItems().ToList();
            TipoAppuntamentiList.Insert(0, new TipologiaAppuntamenti() { Descrizione = Localization.AppResources.CreateEditAppuntamentoViewModel_NessunaSelezione });

            // In EDIT mode a null stored start or end falls back to the current time. The form's
            // date and time-of-day fields are both derived from it, with seconds kept in the
            // time-of-day value.
            if (Parameters.EditMode == StaticConf.EntityEditPageMode.EDIT)
            {
                AppuntamentoItem = db.AppuntamentoRepo.Get(Parameters.AppuntamentoId);
                DataInizio = AppuntamentoItem.DataOraInizio ?? DateTime.Now;
                DataFine = AppuntamentoItem.DataOraFine ?? DateTime.Now;
                OraInizio = new TimeSpan(DataInizio.Value.Hour, DataInizio.Value.Minute, DataInizio.Value.Second);
                OraFine = new TimeSpan(DataFine.Value.Hour, DataFine.Value.Minute, DataFine.Value.Second);
                // Only a stored reminder sets ReminderNotifica, as the gap before the start: a
                // start at 10:00 with a reminder at 9:45 gives 15 minutes.
                if (AppuntamentoItem.DataReminder != null)
                    ReminderNotifica = DataInizio.Value - AppuntamentoItem.DataReminder.Value;
            }
            else
            {
                AppuntamentoItem = new Appuntamento();
                AppuntamentoItem.ClienteId = AppuntamentoCliente?.Id;
            }

            // Applied after either branch, so a passed party or type replaces whatever the stored
            // appointment had.
            if (Parameters.Party != null)
            {
                AppuntamentoItem.PartyId = Parameters.Party.Id;
            }

            if (Parameters.TipoAppuntamento != null)
            {
                AppuntamentoItem.Tipologia = Parameters.TipoAppuntamento.Value;
            }
        }

        public string GetClienteInitials()
        {
            return StringHelper.GetClienteInitials(AppuntamentoCliente.Nome, AppuntamentoCliente.Cognome);
        }

        #endregion

        #region Actions
        // salva o aggiorna nel Db interno e sul Server
        public async void SaveChanges()
        {
            if (ModelsUtilities.IsPossibleSave(AppuntamentoItem))
            {
                AppuntamentoItem.CodAzi = SyncPropertiesJust.CodAzienda;
                AppuntamentoItem.CodInc = SyncPropertiesJust.CodIncaricata;

                // The date check runs after the codes are stamped but before any write; if either
                // date is null the lifted comparison is false and the check passes.
                if (AppuntamentoItem.DataOraFine < AppuntamentoItem.DataOraInizio)
                {
                    OnAlertMessage?.Invoke(Localization.AppResources.JustViewModelBase_Attenzione, Localization.AppResources.CreateEditAppuntamentoViewModel_NotValidDates, LanguageKeys.MessageType.Error, TimeSpan.FromSeconds(5));
                    return;
                }
                if (Parameters.EditMode == StaticConf.EntityEditPageMode.NEW)
                {
                    // Insert must report exactly one row before the web API is called. If either
                    // step fails the storing-problem alert is shown and the form stays open, with
                    // the local row already inserted when only the API call failed.
                    var result = db.AppuntamentoRepo.Insert(AppuntamentoItem) == 1;
                    if (result)
                        result = await SaveAppointment(AppuntamentoItem);
                    if (result)
                    {
                        // For a new appointment any chosen reminder, zero included, schedules a
                        // notification at the start minus the lead time, so zero notifies at the
                        // start itself.
                        if (ReminderNotifica != null)
                            onNeedScheduleLocalNotification?.Invoke(AppuntamentoItem.DataOraInizio.Value.Add(-ReminderNotifica.Value), AppuntamentoItem.Id);

                        MessengerInstance.Publish(new RefreshCalendar(this));
                        OnAlertMessage?.Invoke(Localization.AppResources.GenericMultiFile_Info, Localization.AppResources.CreateEditAppuntamentoViewModel_NuovoAppuntamentoCreato, LanguageKeys.MessageType.Success);
                        // Close runs before the optional calendar navigation requested by
                        // showCalendarAfterSave.
                        Close(this);
                        if (Parameters.showCalendarAfterSave)
                            ShowViewModel<CalendarViewModel>();
                    }
                    else
                    {
                        OnAlertMessage?.Invoke(Localization.AppResources.GenericMultiFile_Info, Localization.AppResources.CreateEditAppuntamentoViewModel_ProblemWithStoring, LanguageKeys.MessageType.Error);
                    }
                }
                else
                {
                    // The update path mirrors the insert path: the local Update must affect one
                    // row, and then the web API update must succeed.
                    var result = db.AppuntamentoRepo.Update(AppuntamentoItem, false) == 1;

                    if (result)
                        result = await UpdateAppointment(AppuntamentoItem);
                    if (result)
                    {
                        if (ReminderNotifica != null)
                        {
                            DateTime? actualRemind = null;
                            // When editing, a zero lead time sends null instead of a time: a 10:00
                            // start gives null with zero and 9:30 with 30 minutes.
                            if (ReminderNotifica.Value != TimeSpan.Zero)
                            {
                                actualRemind = AppuntamentoItem.DataOraInizio.Value.Add(-ReminderNotifica.Value);
                            }
                            onNeedScheduleLocalNotification?.Invoke(actualRemind, AppuntamentoItem.Id);
                        }

                        MessengerInstance.Publish(new RefreshCalendar(this));
                        OnAlertMessage?.Invoke(Localization.AppResources.GenericMultiFile_Info, Localization.AppResources.CreateEditAppuntamentoViewModel_DatiAggiornati, LanguageKeys.MessageType.Success);
                        Close(this);
                    }
                    else
                    {
                        OnAlertMessage?.Invoke(Localization.AppResources.GenericMultiFile_Info, Localization.AppResources.CreateEditAppuntamentoViewModel_ProblemWithStoring, LanguageKeys.MessageType.Error);
                    }
                }
            }
            else
            {// Non ho dati sufficienti. Informa l'utente che mancano campi obbligatori
                OnAlertMessage?.Invoke(Localization.AppResources.GenericMultiFile_Info, Localization.AppResources.CreateEditAppuntamentoViewModel_CheckFieldsBeforeSave, LanguageKeys.MessageType.Error);
            }
        }

        /// <summary>
        /// Returns the web API helper's success flag; SaveAppointment below does the same for
        /// creation.
        /// </summary>
        private async Task<bool> UpdateAppointment(Appuntamento appuntamentoItem)
        {
            return await WebApiHelper.UpdateAppointment(appuntamentoItem);
        }

        private async Task<bool> SaveAppointment(Appuntamento appuntamentoItem)
        {
            return await WebApiHelper.CreateAppointment(appuntamentoItem);
        }
        #endregion
    }
}
