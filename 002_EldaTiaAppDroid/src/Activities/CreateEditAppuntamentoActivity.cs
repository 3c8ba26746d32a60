/*
 * Android screen that creates or edits an appointment by binding form widgets to
 * CreateEditAppuntamentoViewModel. OnCreate inflates the layout, wires date and time pickers whose
 * callbacks keep the date part and the time-of-day part apart in the view model, fills the two
 * spinners and, in edit mode, prefills the fields. On save, populateAppuntamento merges each date
 * with its time into the item's start and end, copies the text fields and works out the reminder
 * moment, and only then is SaveChanges called. The view model is given scheduleLocalNotification
 * as a callback; it cancels any pending alarm for an appointment id and, when a time is supplied,
 * sets an exact wake-up alarm that broadcasts to AppuntamentoReminderReceiver.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Fragments;
using EldaTia.App.Droid.Src.Utilities;
using EldaTia.App.Droid.Src.Notifications;
using EldaTia.App.Droid.Src.Views;
using AndroidX.Core.View;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "CreateEditAppuntamentoActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CreateEditAppuntamentoActivity : BasePageActivity<CreateEditAppuntamentoViewModel>
    {
        private RelativeLayout clienteView;
        private IconTextView clientePhoneIcon;
        private IconTextView clienteWhatsappIcon;
        private TextView clienteInitialsTextView;
        private TextView clienteNameTextView;

        /// <summary>
        /// The date and hour fields only display values; the values read on save are DataInizio,
        /// OraInizio, DataFine and OraFine on the view model.
        /// </summary>
        EditText appuntamentoStartDateEditText, appuntamentoStartHourEditText, appuntamentoEndDateEditText, appuntamentoEndHourEditText, appuntamentoPlaceEditText, appuntamentoTitleEditText, appuntamentoNoteEditText;
        Spinner appuntamentoNotificaSpinner;
        Spinner tipoAppuntamentoSpinner;

        protected override void OnCreate(Bundle bundle)
        {
            SetTheme(Resource.Style.CreateEditViewTheme);
            base.OnCreate(bundle);
            activateUIEditMode();

            // The layout goes into frameLayout, the container taken from the base page activity,
            // under its toolbar.
            LayoutInflater.Inflate(Resource.Layout.createeditappuntamento_activity, frameLayout);

            appuntamentoTitleEditText = FindViewById<EditText>(Resource.Id.appuntamentoDescrizioneEdit);
            appuntamentoStartDateEditText = FindViewById<EditText>(Resource.Id.appuntamentoDataInizioEdit);
            appuntamentoStartHourEditText = FindViewById<EditText>(Resource.Id.appuntamentoOraInizioEdit);
            appuntamentoEndDateEditText = FindViewById<EditText>(Resource.Id.appuntamentoDataFineEdit);
            appuntamentoEndHourEditText = FindViewById<EditText>(Resource.Id.appuntamentoOraFineEdit);
            appuntamentoPlaceEditText = FindViewById<EditText>(Resource.Id.appuntamentoLuogoEdit);
            appuntamentoNoteEditText = FindViewById<EditText>(Resource.Id.appuntamentoNoteEdit);

            clienteInitialsTextView = FindViewById<TextView>(Resource.Id.textViewClienteIniziali);
            clienteNameTextView = FindViewById<TextView>(Resource.Id.clienteNomeTextView);

            clientePhoneIcon = FindViewById<IconTextView>(Resource.Id.clienteCallIcon);
            clienteWhatsappIcon = FindViewById<IconTextView>(Resource.Id.clienteWhatsAppIcon);
            // Calling and WhatsApp shortcuts are hidden on this screen; only the client's name and
            // initials are shown.
            clientePhoneIcon.Visibility = ViewStates.Gone;
            clienteWhatsappIcon.Visibility = ViewStates.Gone;

            this.tipoAppuntamentoSpinner = FindViewById<Spinner>(Resource.Id.appuntamentoTipoDropDown);
            this.appuntamentoNotificaSpinner = FindViewById<Spinner>(Resource.Id.appuntamentoReminderNotifica);

            clienteView = FindViewById<RelativeLayout>(Resource.Id.clienteView);

            // Non-focusable fields open no keyboard, so a tap raises Click and opens the matching
            // picker instead of allowing free typing.
            appuntamentoStartDateEditText.Focusable = false;
            appuntamentoStartHourEditText.Focusable = false;
            appuntamentoEndHourEditText.Focusable = false;
            appuntamentoEndDateEditText.Focusable = false;

            appuntamentoStartDateEditText.Click +=
                (sender, e) => {
                    // The picker opens on the stored start date, or on today when none has been
                    // chosen yet.
                    var dateDialog = DatePickerFragment.NewInstance(setStartDate, this.ViewModel.DataInizio ?? DateTime.Now);
                    dateDialog.Show(this.SupportFragmentManager, "datedialog");
                };

            appuntamentoStartHourEditText.Click +=
                (sender, e) => {
                    // The stored TimeSpan becomes a DateTime by ticks, so 09:30 turns into 09:30
                    // on the first day of year 1; only the time of day carries meaning here.
                    var timeDialog = TimePickerFragment.NewInstance(setStartTime, this.ViewModel.OraInizio != null ? new DateTime(((TimeSpan)this.ViewModel.OraInizio).Ticks) : DateTime.Now);
                    timeDialog.Show(this.SupportFragmentManager, "timedialog");
                };

            appuntamentoEndDateEditText.Click +=
                (sender, e) => {
                    var dateDialog = DatePickerFragment.NewInstance(setEndDate, this.ViewModel.DataFine ?? DateTime.Now);
                    dateDialog.Show(this.SupportFragmentManager, "datedialog");
                };

            appuntamentoEndHourEditText.Click +=
                (sender, e) => {
                    // With no end time stored, the picker proposes one hour after now.
                    var timeDialog = TimePickerFragment.NewInstance(setEndTime, this.ViewModel.OraFine != null ? new DateTime(((TimeSpan)this.ViewModel.OraFine).Ticks) : DateTime.Now.AddHours(1));
                    timeDialog.Show(this.SupportFragmentManager, "timedialog");
                };

            toolbar.InflateMenu(Resource.Menu.create_edit_toolbar_menu);
            toolbar.MenuItemClick += (object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e) => {
                var itemId = e.Item.ItemId;
                // Only the save item is handled; the form is copied into the item first so
                // SaveChanges sees the merged dates and texts.
                if (itemId == Resource.Id.save)
                {
                    populateAppuntamento();
                    this.ViewModel.SaveChanges();
                }
            };

            // Descriptions are listed in the same order as TipoAppuntamentiList, so a spinner
            // position is also an index into that list.
            var spinnerArrayAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, this.ViewModel.TipoAppuntamentiList.Select(arg => arg.Descrizione).ToList());
            spinnerArrayAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            this.tipoAppuntamentoSpinner.Adapter = spinnerArrayAdapter;
            this.tipoAppuntamentoSpinner.ItemSelected += (object sender, AdapterView.ItemSelectedEventArgs e) => {
                // Row 0 stands for "no type" and clears Tipologia, so the first entry of the list
                // is never stored as a type.
                if (e.Position != 0)
                {
                    this.ViewModel.AppuntamentoItem.Tipologia = this.ViewModel.TipoAppuntamentiList[e.Position].Id;
                }
                else
                {
                    this.ViewModel.AppuntamentoItem.Tipologia = null;
                }
            };

            var spinnerReminderArrayAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, LanguageKeys.AppointmentReminderValuesList);
            spinnerReminderArrayAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            this.appuntamentoNotificaSpinner.Adapter = spinnerReminderArrayAdapter;
            this.appuntamentoNotificaSpinner.ItemSelected += (object sender, AdapterView.ItemSelectedEventArgs e) => {
                // Spinner positions index NotificationReminderValues, so that list and
                // AppointmentReminderValuesList must have the same length and order.
                ViewModel.ReminderNotifica = CreateEditAppuntamentoViewModel.NotificationReminderValues[e.Position];
            };
            // FindIndex gives -1 when the item has no type or an id not in the list; both show the
            // empty row 0.
            var index = this.ViewModel.TipoAppuntamentiList.FindIndex(obj => obj.Id == this.ViewModel.AppuntamentoItem.Tipologia); // also -1 is considered
            this.tipoAppuntamentoSpinner.SetSelection(index == -1 ? 0 : index); // show empty row

            // Edit mode relies on DataInizio and DataFine being set; if either is null, .Value
            // throws InvalidOperationException.
            if (this.ViewModel.Parameters.EditMode == StaticConf.EntityEditPageMode.EDIT)
            {
                titleToolbar.Text = GetString(Resource.String.edit_appuntamento);
                appuntamentoPlaceEditText.Text = this.ViewModel.AppuntamentoItem.Luogo;
                appuntamentoTitleEditText.Text = this.ViewModel.AppuntamentoItem.Titolo;
                appuntamentoNoteEditText.Text = this.ViewModel.AppuntamentoItem.Note;

                this.appuntamentoStartDateEditText.Text = this.ViewModel.DataInizio.Value.ToString("dd/MM/yyyy");
                this.appuntamentoEndDateEditText.Text = this.ViewModel.DataFine.Value.ToString("dd/MM/yyyy");
                // The hour fields are filled from DataInizio and DataFine, not from OraInizio and
                // OraFine.
                this.appuntamentoStartHourEditText.Text = this.ViewModel.DataInizio.Value.ToString("HH:mm");
                this.appuntamentoEndHourEditText.Text = this.ViewModel.DataFine.Value.ToString("HH:mm");

                // With no reminder, or a value missing from the list, the spinner keeps its
                // default row.
                if (this.ViewModel.ReminderNotifica != null)
                {
                    var reminderIndex = CreateEditAppuntamentoViewModel.NotificationReminderValues.IndexOf(this.ViewModel.ReminderNotifica.Value);
                    if (reminderIndex != -1)
                    {
                        this.appuntamentoNotificaSpinner.SetSelection(reminderIndex);
                    }
                }
            }
            else
            {
                titleToolbar.Text = GetString(Resource.String.creazione_appuntamento);
            }

            // The client panel appears only when the appointment has a linked client.
            if (this.ViewModel.AppuntamentoCliente != null)
            {
                this.showView(clienteView);
                this.clienteNameTextView.Text = this.ViewModel.AppuntamentoCliente.Nome + " " + this.ViewModel.AppuntamentoCliente.Cognome;
                this.clienteInitialsTextView.Text = this.ViewModel.GetClienteInitials();
            }
            else
            {
                this.hideView(clienteView);
            }

            // The initials badge is tinted with a colour derived from the initials text, and only
            // on Lollipop and later.
            if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop)
            {
                ViewCompat.SetBackgroundTintList(clienteInitialsTextView, Android.Content.Res.ColorStateList.ValueOf(ColorHelper.GetColorForText(clienteInitialsTextView.Text)));
            }

            // Hands the view model the method it can call to set or cancel this appointment's
            // reminder alarm.
            this.ViewModel.onNeedScheduleLocalNotification = this.scheduleLocalNotification;
        }

        /// <summary>
        /// Choosing a start time also sets the end one hour later; AddHours wraps past midnight, so
        /// 23:30 gives an end of 00:30 while the end date is left unchanged.
        /// </summary>
        void setStartTime(DateTime time)
        {
            this.appuntamentoStartHourEditText.Text = time.ToString("HH:mm");
            this.appuntamentoEndHourEditText.Text = time.AddHours(1).ToString("HH:mm"); // +1 hour

            // Only hour, minute and second are kept; the picker's date part is dropped.
            this.ViewModel.OraInizio = new TimeSpan(time.Hour, time.Minute, time.Second);
            this.ViewModel.OraFine = new TimeSpan(time.AddHours(1).Hour, time.AddHours(1).Minute, time.AddHours(1).Second);
        }

        /// <summary>
        /// Choosing a start date resets the end date to that same day, replacing any end date
        /// picked before.
        /// </summary>
        void setStartDate(DateTime date)
        {
            this.appuntamentoStartDateEditText.Text = date.ToString("dd/MM/yyyy");
            this.appuntamentoEndDateEditText.Text = date.ToString("dd/MM/yyyy");
            this.ViewModel.DataInizio = date;
            this.ViewModel.DataFine = date;
        }

        /// <summary>
        /// Changes only the end time; the start time is left as it is.
        /// </summary>
        void setEndTime(DateTime time)
        {
            this.appuntamentoEndHourEditText.Text = time.ToString("HH:mm");

            this.ViewModel.OraFine = new TimeSpan(time.Hour, time.Minute, time.Second);
        }

        /// <summary>
        /// Changes only the end date; the start date is left as it is.
        /// </summary>
        void setEndDate(DateTime date)
        {
            this.appuntamentoEndDateEditText.Text = date.ToString("dd/MM/yyyy");

            this.ViewModel.DataFine = date;
        }

        /// <summary>
        /// Rebuilds the item from the form before saving. If a date or its time is still null, the
        /// item's existing start or end is kept; for example, day D with 09:30 gives D at 09:30:00.
        /// </summary>
        void populateAppuntamento()
        {
            if (this.ViewModel.DataInizio != null && this.ViewModel.OraInizio != null)
            {
                this.ViewModel.AppuntamentoItem.DataOraInizio = new DateTime(this.ViewModel.DataInizio.Value.Year, this.ViewModel.DataInizio.Value.Month, this.ViewModel.DataInizio.Value.Day, this.ViewModel.OraInizio.Value.Hours, this.ViewModel.OraInizio.Value.Minutes, this.ViewModel.OraInizio.Value.Seconds);
            }

            if (this.ViewModel.DataFine != null && this.ViewModel.OraFine != null)
            {
                this.ViewModel.AppuntamentoItem.DataOraFine = new DateTime(this.ViewModel.DataFine.Value.Year, this.ViewModel.DataFine.Value.Month, this.ViewModel.DataFine.Value.Day, this.ViewModel.OraFine.Value.Hours, this.ViewModel.OraFine.Value.Minutes, this.ViewModel.OraFine.Value.Seconds);
            }

            // Empty text fields are stored as null, not as empty strings.
            this.ViewModel.AppuntamentoItem.Titolo = appuntamentoTitleEditText.Text.Length > 0 ? appuntamentoTitleEditText.Text : null;
            this.ViewModel.AppuntamentoItem.Luogo = appuntamentoPlaceEditText.Text.Length > 0 ? appuntamentoPlaceEditText.Text : null;
            this.ViewModel.AppuntamentoItem.Note = appuntamentoNoteEditText.Text.Length > 0 ? appuntamentoNoteEditText.Text : null;

            // The reminder falls at the start minus the chosen offset: a 10:00 start with a
            // 15-minute offset gives 09:45. With no start, DataReminder is left unchanged.
            if (this.ViewModel.ReminderNotifica != null)
            {
                if (ViewModel.AppuntamentoItem.DataOraInizio != null)
                {
                    this.ViewModel.AppuntamentoItem.DataReminder = ((DateTime)ViewModel.AppuntamentoItem.DataOraInizio).Add(-((TimeSpan)ViewModel.ReminderNotifica));
                }
            }  
        }

        /// <summary>
        /// Cancels first, then reschedules only when a time is given, so passing null removes an
        /// appointment's reminder. The request code is the id's hash, which makes repeated calls
        /// for one appointment address the same alarm.
        /// </summary>
        void scheduleLocalNotification(DateTime? time, System.Guid id)
        {
            AlarmManager alarmManager = (AlarmManager)this.GetSystemService(AlarmService);

            Intent alarmIntent = new Intent(this, typeof(AppuntamentoReminderReceiver));

            // Android 12 (API S) and later require an explicit mutability flag on PendingIntent;
            // Immutable is given there.
            var flag = (int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.S ? 
                            PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable
                            : PendingIntentFlags.UpdateCurrent; 

            // PendingIntent matching ignores extras, so this extras-free intent matches an alarm
            // set earlier with extras, and Cancel can remove it.
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(this, id.GetHashCode(), alarmIntent, flag);

            alarmManager.Cancel(pendingIntent);

            // A null time leaves only the cancellation in effect.
            if (time == null)
            {
                return;
            }

            // DateTimeOffset reads a Local or Unspecified DateTime with the device's local offset,
            // and the alarm needs milliseconds since the Unix epoch.
            var triggerAtMillis = new DateTimeOffset((DateTime)time).ToUnixTimeMilliseconds();

            // The extras carry the appointment id, its title and its formatted start, for the
            // receiver to build the notification.
            alarmIntent.PutExtra(AppuntamentoReminderModel.APPUNTAMENTO_ID_KEY, id.ToString());
            alarmIntent.PutExtra(AppuntamentoReminderModel.TITLE_KEY, ViewModel.AppuntamentoItem.Titolo);
            alarmIntent.PutExtra(AppuntamentoReminderModel.SUBTITLE_KEY, ViewModel.AppuntamentoItem.DataOraInizio?.ToString("dd MMMM yyyy - HH:mm"));
            // UpdateCurrent replaces the extras of any matching PendingIntent with the ones just
            // added.
            var pintent = PendingIntent.GetBroadcast(this, id.GetHashCode(), alarmIntent, flag);

            // RtcWakeup fires at that wall-clock time and wakes the device if it is asleep.
            alarmManager.SetExact(AlarmType.RtcWakeup, triggerAtMillis, pintent);
        }

    }
}
