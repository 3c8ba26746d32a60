/*
 * Creates or edits a party for a hostess: its start date and hour, place, notes and week. Date and
 * hour are kept in two private fields set by the pickers and merged into the view model's
 * PartyItem by populateParty. That merge runs before saving, before leaving and before a location
 * lookup. populateFields works the other way, copying PartyItem back into the fields. A week
 * stored as the literal "CURRENT" is shown as a localized label, and only in that case are the
 * date, hour and location pickers wired; leaving with changes compares the view model's stored
 * hash with a fresh one and asks for confirmation.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Fragments;
using EldaTia.App.Droid.Src.Utilities;
using EldaTia.App.Droid.Src.Views;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;
using System.Threading.Tasks;
using static Android.Icu.Text.CaseMap;
using static Java.Util.Zip.ZipFile;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "CreateEditPartyActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CreateEditPartyActivity : BasePageActivity<CreateEditPartyViewModel>
    {
        private IconTextView clientePhoneIcon, clienteWhatsappIcon;
        private TextView padronaInitialsTextView, padronaNameTextView;
        private EditText partyDateEditText, partyHourEditText, partyPlaceEditText, partyNoteEditText, partyWeekEditText;
        private ImageView calendarImageView, clockImageView, positionImageView;
        /// <summary>
        /// Picked day and picked hour are kept apart until populateParty joins the date of one with
        /// the hour and minute of the other.
        /// </summary>
        private DateTime? dayTime, hourTime;
        private JustScreen screen;

        protected override void OnCreate(Bundle bundle)
        {
            SetTheme(Resource.Style.JustTheme_NoActionBar);
            base.OnCreate(bundle);
            activateUIEditMode();
            LayoutInflater.Inflate(Resource.Layout.activity_create_edit_party, frameLayout);

            partyDateEditText = FindViewById<EditText>(Resource.Id.et_party_date);
            partyHourEditText = FindViewById<EditText>(Resource.Id.et_party_hour);
            partyPlaceEditText = FindViewById<EditText>(Resource.Id.partyplace_edit_text);
            partyNoteEditText = FindViewById<EditText>(Resource.Id.partynote_edit_text);

            padronaInitialsTextView = FindViewById<TextView>(Resource.Id.tv_party_padrona_initials);
            padronaNameTextView = FindViewById<TextView>(Resource.Id.tv_party_padrona_name);
            calendarImageView = FindViewById<ImageView>(Resource.Id.img_party_date);
            clockImageView = FindViewById<ImageView>(Resource.Id.img_party_hour);
            positionImageView = FindViewById<ImageView>(Resource.Id.img_party_location);
            partyWeekEditText = FindViewById<EditText>(Resource.Id.et_party_week);
            clientePhoneIcon = FindViewById<IconTextView>(Resource.Id.img_telephone);
            clienteWhatsappIcon = FindViewById<IconTextView>(Resource.Id.img_chat);

            // When editing, both are seeded from the stored start, so a merge without new picks
            // keeps the stored value.
            if (ViewModel.Parameters.EditMode == Core.Config.StaticConf.EntityEditPageMode.EDIT)
            {
                dayTime = ViewModel.PartyItem.DataOraInizio;
                hourTime = ViewModel.PartyItem.DataOraInizio;
            }


            toolbar.InflateMenu(Resource.Menu.menu_save);
            toolbar.MenuItemClick += (sender, e) =>
            {
                int itemId = e.Item.ItemId;
                if (itemId == Resource.Id.action_save)
                {
                    // Fields are copied into PartyItem first, so the save sees what is on screen.
                    populateParty();
                    ViewModel.SaveChanges();
                }
            };

            // The call and chat handlers are attached only if at least one number exists, and
            // preferredNumber receives both numbers to choose from; otherwise the icons are greyed
            // and get no handler.
            if (ViewModel.PadronaDiCasa.Cellulare != null || ViewModel.PadronaDiCasa.Telefono != null)
            {
                clientePhoneIcon.Click += (sender, e) =>
                {
                    Utilities.startPhoneCall(this, Utilities.preferredNumber(ViewModel.PadronaDiCasa.Cellulare, ViewModel.PadronaDiCasa.Telefono));
                };

                clienteWhatsappIcon.Click += (sender, e) =>
                {
                    Utilities.tryStartWhatsAppChat(this, Utilities.preferredNumber(ViewModel.PadronaDiCasa.Cellulare, ViewModel.PadronaDiCasa.Telefono));
                };
            }
            else
            {
                clientePhoneIcon.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.color_1_disabled_text_and_images)));
                clienteWhatsappIcon.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.color_1_disabled_text_and_images)));
            }

            if (ViewModel.Parameters.EditMode == Core.Config.StaticConf.EntityEditPageMode.EDIT)
            {
                titleToolbar.Text = GetString(Resource.String.module_party);
                populateFields();

                // Only parties of the current week keep an editable place; for other weeks the
                // field cannot take focus.
                if (ViewModel.PartyItem.Settimana != "CURRENT")
                {
                    partyPlaceEditText.Focusable = false;
                }
            }
            else
            {
                titleToolbar.Text = GetString(Resource.String.titleCreateParty);
            }

            setupWeekChooser();
            // Shows the localized label for "CURRENT" and the raw week value otherwise; in create
            // mode this is the only place the week text is set.
            partyWeekEditText.Text = ViewModel.PartyItem.Settimana == "CURRENT" ? GetString(Resource.String.partyCurrent) : ViewModel.PartyItem.Settimana;


            padronaNameTextView.Text = $"{ViewModel.PadronaDiCasa.Nome} {ViewModel.PadronaDiCasa.Cognome}";
            padronaInitialsTextView.Text = ViewModel.GetPadronaInitials();

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                // The badge colour comes from the initials text, so the same hostess shows the
                // same colour each time.
                ViewCompat.SetBackgroundTintList(padronaInitialsTextView, Android.Content.Res.ColorStateList.ValueOf(ColorHelper.GetColorForText(padronaInitialsTextView.Text)));
            }

            screen = new JustScreen(this);
            screen.SetIconColor(calendarImageView, Resource.Color.color_1_primary);
            screen.SetIconColor(clockImageView, Resource.Color.color_1_primary);
            screen.SetIconColor(positionImageView, Resource.Color.color_1_primary);

            // Pickers and location lookup are wired only for the current week, so other parties
            // show their date, hour and place with no way to pick new ones.
            if (ViewModel.PartyItem.Settimana == "CURRENT")
            {
                positionImageView.Click += (sender, e) =>
                {
                    // Typed values go into PartyItem before the lookup, because a successful
                    // lookup refills every field from PartyItem and would otherwise drop unsaved
                    // edits.
                    populateParty();
                    // The lookup is started from a pool thread, but RunOnUiThread hands the async
                    // call back to the UI thread.
                    Task.Run(() =>
                    {
                        RunOnUiThread(async () => await ViewModel.GetCurrentPositionAndStartReverseGeocode());
                    });
                };
                calendarImageView.Click += (sender, e) =>
                {
                    partyDateClicked();
                };
                clockImageView.Click += (sender, e) =>
                {
                    partyHourClicked();
                };
                partyDateEditText.Click += (sender, e) =>
                {
                    partyDateClicked();
                };
                partyHourEditText.Click += (sender, e) =>
                {
                    partyHourClicked();
                };

            }

            // The refill is posted to the UI thread, since views may only be changed there.
            ViewModel.OnReverseGeocodeSuccess += () =>
            {
                RunOnUiThread(populateFields);
            };
        }

        /// <summary>
        /// Uses the same check as OnBackPressed, but with no changes it closes through the view
        /// model instead of the base back handling.
        /// </summary>
        protected override void ToolbarNavClick(object sender, Toolbar.NavigationClickEventArgs e)
        {
            populateParty();
            // populateParty runs first so the fresh hash includes what is on screen; if it differs
            // from partyHash, a dialog asks first, and its confirm action closes the screen.
            if (ViewModel.partyHash != ViewModel.getPartyHash())
            {
                ViewModel.OnDefaultMessage(GetString(Resource.String.messageConfirmTitle), GetString(Resource.String.exitModalMessage), GetString(Resource.String.exitModalSave), GetText(Resource.String.labelButtonCancel), BackConfirmed, null);
            }
            else
            {
                BackConfirmed();
            }
        }

        void setupWeekChooser()
        {
            // One dialog instance is created and reused on each tap; its callback writes the
            // chosen week, again showing "CURRENT" as the localized label.
            WeekPickerDialogFragment weekPickerDialog = new WeekPickerDialogFragment(this, (obj) =>
            {
                partyWeekEditText.Text = obj == "CURRENT" ? GetString(Resource.String.partyCurrent) : obj;
            });

            partyWeekEditText.Click += (sender, e) =>
            {
                weekPickerDialog?.Show(SupportFragmentManager, "weekPicker");
            };

        }

        void partyDateClicked()
        {
            // In edit mode the picker opens at the stored start if nothing was picked yet, and at
            // the current time otherwise.
            if (!dayTime.HasValue
                && ViewModel.Parameters.EditMode == Core.Config.StaticConf.EntityEditPageMode.EDIT)
            {
                dayTime = ViewModel.PartyItem.DataOraInizio;
            }

            DatePickerFragment dialog = DatePickerFragment.NewInstance(setDate, dayTime ?? DateTime.Now);
            dialog.Show(SupportFragmentManager, "datedialog");
        }

        void partyHourClicked()
        {
            // Mirrors partyDateClicked for the hour picker.
            if (!hourTime.HasValue
                && ViewModel.Parameters.EditMode == Core.Config.StaticConf.EntityEditPageMode.EDIT)
            {
                hourTime = ViewModel.PartyItem.DataOraInizio;
            }

            TimePickerFragment dialog = TimePickerFragment.NewInstance(setTime, hourTime ?? DateTime.Now);
            dialog.Show(SupportFragmentManager, "timedialog");
        }

        void setTime(DateTime time)
        {
            partyHourEditText.Text = time.ToString("HH:mm");
            hourTime = time;
        }
        void setDate(DateTime date)
        {
            partyDateEditText.Text = date.ToString("dd/MM/yyyy");
            dayTime = date;
        }

        /// <summary>
        /// Writes the screen values into PartyItem. The start changes only when both a day and an
        /// hour exist, and seconds are zeroed: an hour of 18:45:30 gives 18:45:00 on the picked
        /// day.
        /// </summary>
        private void populateParty()
        {
            if (dayTime != null && hourTime != null)
            {
                DateTime dataOraInizio = new DateTime(dayTime.Value.Year, dayTime.Value.Month, dayTime.Value.Day, hourTime.Value.Hour, hourTime.Value.Minute, 0);
                ViewModel.PartyItem.DataOraInizio = dataOraInizio;
            }

            // Empty fields are stored as null rather than as empty strings.
            ViewModel.PartyItem.Luogo = partyPlaceEditText.Text.Length > 0 ? partyPlaceEditText.Text : null;
            ViewModel.PartyItem.Note = partyNoteEditText.Text.Length > 0 ? partyNoteEditText.Text : null;

            // Empty text, or text whose lowercase form equals the localized current label, maps
            // back to "CURRENT"; any other text is stored as typed.
            if (partyWeekEditText.Text.Length == 0 || (partyWeekEditText.Text.ToLower() == GetString(Resource.String.partyCurrent)))
            {
                ViewModel.PartyItem.Settimana = "CURRENT";
            }
            else
            {
                ViewModel.PartyItem.Settimana = partyWeekEditText.Text;
            }
        }

        /// <summary>
        /// A null DataOraInizio leaves date and hour empty, because ?. yields a null string.
        /// </summary>
        private void populateFields()
        {
            partyDateEditText.Text = ViewModel.PartyItem.DataOraInizio?.ToString("dd/MM/yyyy");
            partyHourEditText.Text = ViewModel.PartyItem.DataOraInizio?.ToString("HH:mm");
            partyPlaceEditText.Text = ViewModel.PartyItem.Luogo;
            partyNoteEditText.Text = ViewModel.PartyItem.Note;
            partyWeekEditText.Text = ViewModel.PartyItem.Settimana == "CURRENT" ? GetString(Resource.String.partyCurrent) : ViewModel.PartyItem.Settimana;
        }

        /// <summary>
        /// Also serves as the confirm action of the unsaved-changes dialog.
        /// </summary>
        public void BackConfirmed()
        {
            ViewModel.CloseViewModel();
        }

        /// <summary>
        /// With no changes it falls back to the default back handling; otherwise the dialog
        /// decides.
        /// </summary>
        public override void OnBackPressed()
        {
            populateParty();
            if (ViewModel.partyHash != ViewModel.getPartyHash())
            {
                ViewModel.OnDefaultMessage(GetString(Resource.String.messageConfirmTitle), GetString(Resource.String.exitModalMessage), GetString(Resource.String.exitModalSave), GetText(Resource.String.labelButtonCancel), BackConfirmed, null);
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
