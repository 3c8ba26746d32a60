/*
 * Lets the user view a note and attach an optional reminder date and time to it, then schedules or
 * cancels a matching Android alarm for that reminder. The layout is inflated into the base page's
 * frame. Views are looked up and bound to the view model, and the memo panel's visibility and
 * click handlers are set from the edit mode. Date and time pickers write both the text fields and
 * the view model's reminder values, and the view model's schedule event drives the alarm code.
 * SetBinding must run before SetEventMemo, because SetEventMemo uses the views that SetBinding
 * finds.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Fragments;
using EldaTia.App.Droid.Src.Notifications;
using AndroidX.AppCompat.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Commands;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;

namespace EldaTia.App.Droid.Activities
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CreateEditIndiNoteActivity : BasePageActivity<CreateIndiNoteViewModel>
    {
        private TextView note_create_date_text, nota_text;
        private EditText memo_date_start, memo_hour_start;
        private Button btn_memo;
        private LinearLayout layout_indi_note_memo;

        protected override void OnCreate(Bundle bundle)
        {
            // The theme has to be applied before base.OnCreate creates the views, or they would be
            // styled with the manifest theme.
            SetTheme(Resource.Style.JustTheme_NoActionBar);
            base.OnCreate(bundle);
            LayoutInflater.Inflate(Resource.Layout.activity_create_edit_indi_note, frameLayout);
            titleToolbar.Text = GetString(Resource.String.titleView_indi_note);
            toolbar.InflateMenu(Resource.Menu.save_menu);
            // Only the save item triggers saving; other menu items are ignored.
            toolbar.MenuItemClick += (sender, e) =>
            {
                if (e.Item.ItemId == Resource.Id.action_save)
                    ViewModel.SaveChanges();
            };
            SetBinding();
            SetEventMemo();
            // The view model raises this with the reminder time and the note's id; a null time
            // only cancels an earlier alarm.
            ViewModel.OnNeedScheduleLocalNotification += scheduleLocalNotification;
            nota_text.Focusable = false;
        }

        private void SetEventMemo()
        {
            layout_indi_note_memo.Visibility = ViewStates.Gone;
            // An existing reminder on an edited note is shown read-only: the toggle button is
            // hidden and both fields are disabled, so it cannot be changed here.
            if(ViewModel.Parameters.editMode == Core.Config.StaticConf.EntityEditPageMode.EDIT)
            {
                if(ViewModel.Parameters.Note.DataRemember.HasValue)
                {
                    btn_memo.Visibility = ViewStates.Gone;
                    layout_indi_note_memo.Visibility = ViewStates.Visible;
                    memo_date_start.Enabled = false;
                    memo_hour_start.Enabled = false;
                }

            }
            // The fields cannot take focus, so they never open the keyboard; taps reach the click
            // handlers, which open pickers instead.
            memo_date_start.Focusable = false;
            memo_hour_start.Focusable = false;
            memo_date_start.Click += (a, c) =>
            {
                DatePickerFragment dialog = DatePickerFragment.NewInstance(setStartDate, ViewModel.DateRemember ?? DateTime.Now);
                dialog.Show(SupportFragmentManager, "datedialog"); ;
            };
            memo_hour_start.Click += (a, c) =>
            {

                // HoursRemember is a time of day, so its ticks become a DateTime on the first day
                // of year 1 carrying that time; the picker opens at the current time when none is
                // set.
                TimePickerFragment frag2 = TimePickerFragment.NewInstance(setStartTime,ViewModel.HoursRemember.HasValue ? new DateTime(ViewModel.HoursRemember.Value.Ticks) : DateTime.Now);
                frag2.Show(SupportFragmentManager, "timedialog");
            };
            btn_memo.Click += Memo_Text_Click;

        }

        /// <summary>
        /// Keeps only the time of day: picking 14:30 shows "14:30" and stores a TimeSpan of
        /// 14:30:00 with no date part.
        /// </summary>
        private void setStartTime(DateTime time)
        {
            memo_hour_start.Text = time.ToString("HH:mm");
            ViewModel.HoursRemember = new TimeSpan(time.Hour, time.Minute, time.Second);
        }
        private void setStartDate(DateTime date)
        {
            memo_date_start.Text = date.ToString("dd/MM/yyyy");
            ViewModel.DateRemember = date;
        }


        void SetBinding()
        {
            note_create_date_text = FindViewById<TextView>(Resource.Id.tv_noteCreateDate);
            nota_text = FindViewById<TextView>(Resource.Id.tv_noteText);
            btn_memo = FindViewById<Button>(Resource.Id.btn_memo);
            layout_indi_note_memo = FindViewById<LinearLayout>(Resource.Id.layout_indi_note_memo);
            memo_date_start = FindViewById<EditText>(Resource.Id.et_indi_note_start);
            memo_hour_start = FindViewById<EditText>(Resource.Id.et_indi_note_start_time);

            // The created date is shown with seconds, and the reminder date with dots as
            // separators.
            var set = this.CreateBindingSet<CreateEditIndiNoteActivity, CreateIndiNoteViewModel>();
            set.Bind(nota_text).To(vm => vm.NoteText);
            set.Bind(note_create_date_text).To(vm => vm.DateCreated).WithConversion("StringFormat", "dd/MM/yyyy HH:mm:ss");
            set.Bind(memo_date_start).To(vm => vm.DateRemember).WithConversion("StringFormat", "dd.MM.yyyy");
            set.Bind(memo_hour_start).To(vm => vm.HoursRemember);

            set.Apply();
        }

        /// <summary>
        /// Hiding the panel also clears both fields and the reminder they set, so a closed memo saves none.
        /// </summary>
        void Memo_Text_Click(object sender, EventArgs e)
        {
            if (layout_indi_note_memo.Visibility == ViewStates.Visible)
            {
                layout_indi_note_memo.Visibility = ViewStates.Invisible;
                ClearMemoView();
            }
            else
            {
                layout_indi_note_memo.Visibility = ViewStates.Visible;
            }
            hideSoftKeyboard();
        }

        void ClearMemoView()
        {
            memo_date_start.Text = "";
            memo_hour_start.Text = "";
            ViewModel.DateRemember = null;
            ViewModel.HoursRemember = null;
        }

        /// <summary>
        /// Cancels any alarm for this id first, then registers a new one if a time is given. The
        /// cancel intent carries no extras and still matches, because Android compares pending
        /// intents without their extras; the request code taken from the id's hash separates alarms
        /// by note id.
        /// </summary>
        void scheduleLocalNotification(DateTime? time, string indiID)
        {
                AlarmManager alarmManager = (AlarmManager)GetSystemService(Context.AlarmService);
                Intent intent = new Intent(this, typeof(IndividuazioniReminderReceiver));
                // From Android 12 a pending intent must declare its mutability, so Immutable is
                // added there.
                PendingIntentFlags flags = Build.VERSION.SdkInt >= BuildVersionCodes.S
                    ? PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable
                    : PendingIntentFlags.UpdateCurrent;
                PendingIntent pendingDeleteIntent = PendingIntent.GetBroadcast(this, indiID.GetHashCode(), intent, flags);
                alarmManager.Cancel(pendingDeleteIntent);
                // A null time stops here, leaving the alarm cancelled.
                if (!time.HasValue)
                    return;

                // A DateTime of Local or Unspecified kind is read with the device's local offset
                // when it is turned into epoch milliseconds.
                long triggerAtMillis = new DateTimeOffset(time.Value).ToUnixTimeMilliseconds();
            String titolo = ViewModel.Parameters.Individuazione.DisplayName + " " + time.Value.ToString("dd MMMM yyyy - HH:mm");

                // The extras carry the id, a title made of the display name and the formatted
                // time, and the note text as subtitle.
                intent.PutExtra(IndividuazioniReminderModel.INDIVIDUAZIONE_ID_KEY, indiID);
                intent.PutExtra(IndividuazioniReminderModel.TITLE_KEY, titolo);
                intent.PutExtra(IndividuazioniReminderModel.SUBTITLE_KEY, ViewModel.Parameters.Note.Note);

                PendingIntent pendingIntent = PendingIntent.GetBroadcast(this, indiID.GetHashCode(), intent, flags);
                // RTC_WAKEUP fires at the wall-clock time and wakes the device if it is asleep.
                alarmManager.SetExact(AlarmType.RtcWakeup, triggerAtMillis, pendingIntent);


        }

    }
}
