/*
 * Binds the event held by the view model to text fields and two spinners. The pickers keep the day
 * and the time apart in dayTime and hourTime and merge them into EventItem.DATA, and each change
 * of day reloads the hotel list through the view model. Spinner choices write their codes onto
 * EventItem at once, but title and notes are copied only when saving, by populateEvent just before
 * SaveChanges. In edit mode the fields are filled from the item before loadHotels runs, so the
 * hotels are filtered on the stored date.
 */
using System;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Fragments;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Creates or edits an event: title, date and time, type, hotel among those active on the
    /// event's date, and the notes that the default hotel requires.
    /// </summary>
    [Activity(Label = "EventDetailEditActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class EventDetailEditActivity : BasePageActivity<EventDetailEditViewModel>
    {
        private EditText eventTitleEditText, eventDateEditText, eventHourEditText, eventNoteEditText;
        private Spinner eventTypeSpinner, eventHotelSpinner;
        /// <summary>
        /// Null until a value is picked or, in edit mode, filled from the stored start;
        /// setEventDate uses only the date part of dayTime and only the hour and minute of
        /// hourTime.
        /// </summary>
        private DateTime? dayTime, hourTime;

        protected override void OnCreate(Bundle bundle)
        {
            SetTheme(Resource.Style.JustTheme_NoActionBar);
            base.OnCreate(bundle);
            activateUIEditMode();
            LayoutInflater.Inflate(Resource.Layout.activity_event_detail_edit, frameLayout);

            eventTitleEditText = FindViewById<EditText>(Resource.Id.et_event_title);
            eventDateEditText = FindViewById<EditText>(Resource.Id.et_event_date);
            eventHourEditText = FindViewById<EditText>(Resource.Id.et_event_hour);
            eventNoteEditText = FindViewById<EditText>(Resource.Id.et_event_note);
            eventTypeSpinner = FindViewById<Spinner>(Resource.Id.sp_event_type);
            eventHotelSpinner = FindViewById<Spinner>(Resource.Id.sp_event_hotel);

            // Date and time change only through the pickers.
            eventDateEditText.Focusable = false;
            eventHourEditText.Focusable = false;
            eventDateEditText.Click += (sender, e) =>
            {
                // The picker opens on the day already chosen, or on today when none is.
                DatePickerFragment.NewInstance(setDate, dayTime ?? DateTime.Now).Show(SupportFragmentManager, "datedialog");
            };
            eventHourEditText.Click += (sender, e) =>
            {
                TimePickerFragment.NewInstance(setTime, hourTime ?? DateTime.Now).Show(SupportFragmentManager, "timedialog");
            };

            eventTypeSpinner.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, ViewModel.EventsTypesList.Select(t => t.DESCRIZIONE).ToList());
            eventTypeSpinner.ItemSelected += (sender, e) =>
            {
                // The position indexes EventsTypesList directly, which works because the adapter
                // was built from that list in the same order.
                ViewModel.EventItem.COD_TIPO = ViewModel.EventsTypesList[e.Position].ID;
            };
            eventHotelSpinner.ItemSelected += (sender, e) =>
            {
                // HotelsList is replaced on every reload, and loadHotels rebuilds the adapter from
                // the new list, so positions keep matching.
                ViewModel.EventItem.COD_HOTEL = ViewModel.HotelsList[e.Position].COD_HOTEL;
                setNoteVisibility();
            };

            toolbar.InflateMenu(Resource.Menu.menu_save);
            toolbar.MenuItemClick += (sender, e) =>
            {
                if (e.Item.ItemId == Resource.Id.action_save)
                {
                    // Must run before SaveChanges, because title and notes are not written to the
                    // item as the user types.
                    populateEvent();
                    ViewModel.SaveChanges();
                }
            };

            if (ViewModel.Parameters.EditMode == StaticConf.EntityEditPageMode.EDIT)
            {
                titleToolbar.Text = GetString(Resource.String.event_edit);
                // Both hold the full stored start, so a later pick of only the day or only the
                // time keeps the other part.
                dayTime = hourTime = ViewModel.EventItem.DATA;
                eventTitleEditText.Text = ViewModel.EventItem.TITOLO;
                eventDateEditText.Text = ViewModel.EventItem.DATA.ToString("dd/MM/yyyy");
                eventHourEditText.Text = ViewModel.EventItem.DATA.ToString("HH:mm");
                eventNoteEditText.Text = ViewModel.EventItem.NOTE;
                var typeIndex = ViewModel.EventsTypesList.FindIndex(t => t.ID == ViewModel.EventItem.COD_TIPO);
                // A type code not found in the list gives -1, and the first type is shown instead.
                eventTypeSpinner.SetSelection(typeIndex == -1 ? 0 : typeIndex);
            }
            else
            {
                titleToolbar.Text = GetString(Resource.String.event_add);
            }

            // Runs in both modes after the fields are filled, so the hotel list matches the item's
            // current date.
            loadHotels();
        }

        void setDate(DateTime date)
        {
            eventDateEditText.Text = date.ToString("dd/MM/yyyy");
            dayTime = date;
            setEventDate();
        }

        void setTime(DateTime time)
        {
            eventHourEditText.Text = time.ToString("HH:mm");
            hourTime = time;
            setEventDate();
        }

        /// <summary>
        /// The start is written once the day is picked (at 00:00 until a time is picked, seconds
        /// dropped), and the hotels are reloaded for that day.
        /// </summary>
        void setEventDate()
        {
            if (dayTime.HasValue)
            {
                // For example, a day picked with hourTime at 9:30:45 gives that day at 09:30:00;
                // with no time picked it gives 00:00:00.
                ViewModel.EventItem.DATA = new DateTime(dayTime.Value.Year, dayTime.Value.Month, dayTime.Value.Day, hourTime?.Hour ?? 0, hourTime?.Minute ?? 0, 0);
                loadHotels();
            }
        }

        /// <summary>
        /// The event's hotel stays chosen while it is active on the date; otherwise the first
        /// hotel of the list is.
        /// </summary>
        void loadHotels()
        {
            // Returns the position of the event's hotel in the reloaded list, or -1 when that
            // hotel is not active on the date.
            var index = ViewModel.ReloadActiveHotelsList();
            eventHotelSpinner.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, ViewModel.HotelsList.Select(h => h.NOME).ToList());
            eventHotelSpinner.SetSelection(index == -1 ? 0 : index);
            setNoteVisibility();
        }

        void setNoteVisibility()
        {
            eventNoteEditText.Visibility = ViewModel.IsNoteVisible ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Empty notes are stored as null.
        /// </summary>
        private void populateEvent()
        {
            ViewModel.EventItem.TITOLO = eventTitleEditText.Text;
            // Only an empty field counts as no notes; text made of spaces is stored as written.
            ViewModel.EventItem.NOTE = eventNoteEditText.Text.Length > 0 ? eventNoteEditText.Text : null;
        }
    }
}
