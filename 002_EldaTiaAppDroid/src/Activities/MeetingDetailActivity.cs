/*
 * Provides the form for creating or editing a meeting. The form holds a title, a meeting type, and
 * a start date and time chosen through picker dialogs. A participant autocomplete also controls
 * which level radio buttons can be seen. OnCreate runs DefineUI, SetHandlers, AddFabButton and
 * then LoadIncaricate, in that order. DefineUI creates the views and the participant adapter that
 * the later steps use. The date and the time are kept apart in ViewModel.DataInizio and
 * ViewModel.OraInizio. When the toolbar's save item is tapped, PopulateMeeting merges them into
 * MeetingItem before Salva runs.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Fragments;
using MvvmCross.Binding.BindingContext;
using System;
using System.Threading.Tasks;
using Color = Android.Graphics.Color;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = nameof(MeetingDetailActivity))]
    public class MeetingDetailActivity : BasePageActivity<MeetingDetailViewModel>
    {
        private EditText title;
        private RadioGroup typeRadioGroup;
        private EditText startDate;
        private EditText startHour;
        private RadioButton liberoRadio;
        private RadioButton assembleaRadio;
        private RadioButton radioINC;
        private RadioButton radioAG;
        private RadioButton radioAZ;
        private RadioButton radioSA;
        private RadioButton radioSC;
        private RadioButton radioAZI;
        private AutoCompleteTextView autocompletePartecipants;
        private MeetingPartecipantsSearchAdapter adapterIncaricate;
        private Button btnAddPartecipant;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            LayoutInflater.Inflate(Resource.Layout.activity_meeting_detail, frameLayout);
            DefineUI();  
            SetHandlers();
            AddFabButton(bundle);
            LoadIncaricate();
        }

        /// <summary>
        /// Runs LoadIncaricate on a background task, then pushes the loaded list into the
        /// autocomplete adapter. It depends on DefineUI having already created adapterIncaricate.
        /// The finally block hides the loading indicator even when loading throws.
        /// </summary>
        private void LoadIncaricate()
        {
            ShowUILoadingIndicator();
            Task.Run(() =>
            {
                try
                {
                    ViewModel.LoadIncaricate.Execute();
                    RefreshListIncaricate();

                }                
                finally
                {
                    HideUILoadingIndicator();
                }    
            });
        }

        private void SetHandlers()
        {
            startDate.Click += (object sender, EventArgs e) =>
            {
                // The picker opens on the chosen date, or on the current date and time when no
                // date is set yet.
                var datePickerFragment = DatePickerFragment.NewInstance(SetStartDate, ViewModel.DataInizio ?? DateTime.Now);
                datePickerFragment.Show(SupportFragmentManager, "datedialog");
            };

            startHour.Click += (object sender, EventArgs e) =>
            {
                // OraInizio is a TimeSpan, so its ticks are turned into a DateTime that has the
                // same time of day. For example, 14:30 opens the picker at 14:30. The current time
                // is used when no time is set.
                var timePickerFragment = TimePickerFragment.NewInstance(setStartTime, ViewModel.OraInizio.HasValue ? new DateTime(ViewModel.OraInizio.Value.Ticks) : DateTime.Now);
                timePickerFragment.Show(SupportFragmentManager, "timedialog");
            };
            
            toolbar.MenuItemClick += (sender, e) =>
            {
                var itemId = e.Item.ItemId;

                switch (itemId)
                {
                    // Resource.Id.save comes from the menu that SetToolBar inflates. The form is
                    // copied into MeetingItem before Salva receives it.
                    case Resource.Id.save:
                        PopulateMeeting();
                        ViewModel.Salva.Execute(ViewModel.MeetingItem);
                        break;
                }
            };

            autocompletePartecipants.ItemClick += Autocomplete_ItemClick;
            btnAddPartecipant.Click += BtnAddPartecipant_Click;
        }

        private void BtnAddPartecipant_Click(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Copies the form into ViewModel.MeetingItem. The date is only replaced when both a date
        /// and a time are set. For example, a DataInizio at midnight plus an OraInizio of 09:15
        /// gives that day at 09:15. If either one is missing, MeetingItem.Date keeps its earlier
        /// value.
        /// </summary>
        private void PopulateMeeting()
        {
            ViewModel.MeetingItem.Title = title.Text;

            if (ViewModel.DataInizio.HasValue && ViewModel.OraInizio.HasValue)
            {
                ViewModel.MeetingItem.Date = ViewModel.DataInizio.Value.Add(ViewModel.OraInizio.Value);
            }

            // Only the assemblea radio gives ASS; the libero radio, or no radio at all, gives LIB.
            ViewModel.MeetingItem.Type = assembleaRadio.Checked ? MeetingType.ASS.ToString() : MeetingType.LIB.ToString();
        }

        /// <summary>
        /// The text shows the time in 24-hour HH:mm form. The stored TimeSpan also keeps the
        /// seconds from the picked value.
        /// </summary>
        private void setStartTime(DateTime time)
        {
            startHour.Text = time.ToString("HH:mm");
            ViewModel.OraInizio = new TimeSpan(time.Hour, time.Minute, time.Second);
        }

        private void SetStartDate(DateTime date)
        {
            startDate.Text = date.ToString("dd/MM/yyyy");
            // Keeping only the Date part lets PopulateMeeting add OraInizio without counting a
            // time of day twice.
            ViewModel.DataInizio = date.Date;
        }

        private void AddFabButton(Bundle bundle)
        {
            // Adds two buttons at positions 0 and 1 in the order they are added;
            // SelectActionButton receives these positions.
            addActionButton(Resource.Drawable.play_fill, "{Avvia meeting}");
            addActionButton(Resource.Drawable.trash_fill, "{Elimina meeting}");
            initFab(bundle);
        }

        /// <summary>
        /// Fills the form from an existing MeetingItem. The title is bound through MvvmCross. The
        /// date and time fields go through the same setters the pickers use, so DataInizio and
        /// OraInizio are also set. A save with no changes therefore writes the same Date back. The
        /// binding set only takes effect when Apply is called.
        /// </summary>
        private void SetBinding()
        {
            var set = this.CreateBindingSet<MeetingDetailActivity, MeetingDetailViewModel>();
            set.Bind(title).To(vm => vm.MeetingItem.Title);
            SetStartDate(ViewModel.MeetingItem.Date);
            setStartTime(ViewModel.MeetingItem.Date);

            // The type is compared as a string with MeetingType.ASS; any other value, including
            // null, checks the libero radio.
            if (ViewModel.MeetingItem.Type == MeetingType.ASS.ToString())
            {
                typeRadioGroup.Check(Resource.Id.radioTypeAss);
            }
            else
            {
                typeRadioGroup.Check(Resource.Id.radioTypeLib);
            }

            set.Apply();
        }

        private void DefineUI()
        {
            // SetToolBar runs first so that activateUIEditMode and the edit menu are in place
            // before the fields are filled.
            SetToolBar();
            btnAddPartecipant = FindViewById<Button>(Resource.Id.btnAddPartecipant);
            title = FindViewById<EditText>(Resource.Id.txtMeetingTitle);
            typeRadioGroup = FindViewById<RadioGroup>(Resource.Id.radioMeetingType);
            startDate = FindViewById<EditText>(Resource.Id.txtStartDate);
            startHour = FindViewById<EditText>(Resource.Id.txtStartHour);
            liberoRadio = FindViewById<RadioButton>(Resource.Id.radioTypeLib);
            assembleaRadio = FindViewById<RadioButton>(Resource.Id.radioTypeAss);
            radioINC = FindViewById<RadioButton>(Resource.Id.radioPostazioni_INC);
            radioAG = FindViewById<RadioButton>(Resource.Id.radioPostazioni_AG);
            radioAZ = FindViewById<RadioButton>(Resource.Id.radioPostazioni_AZ);
            radioSA = FindViewById<RadioButton>(Resource.Id.radioPostazioni_SA);
            radioSC = FindViewById<RadioButton>(Resource.Id.radioPostazioni_SC);
            radioAZI = FindViewById<RadioButton>(Resource.Id.radioPostazioni_AZI);

            // The form is filled in edit mode, and also whenever a MeetingItem came in the page
            // parameters even if the mode is not EDIT.
            if (ViewModel.Parameters.EditMode == StaticConf.EntityEditPageMode.EDIT || (ViewModel.Parameters.MeetingItem != null))
            {
                SetBinding();
            }
            
            SetListPartecipants();
            
            // The autocomplete view must be found before SetAutocompletePartecipants gives it an
            // adapter, and before SetHandlers subscribes to its ItemClick.
            autocompletePartecipants = FindViewById<AutoCompleteTextView>(Resource.Id.autocompletePartecipants);
            SetAutocompletePartecipants();
        }

        private void SetAutocompletePartecipants()
        {
            adapterIncaricate = new MeetingPartecipantsSearchAdapter(this);
            // Seeds the adapter with whatever ViewModel.Incaricate holds at this point.
            // RefreshListIncaricate supplies the list again after the background load.
            adapterIncaricate.UpdateItems(ViewModel.Incaricate);
            autocompletePartecipants.Adapter = adapterIncaricate;
        }

        /// <summary>
        /// The tapped position indexes the adapter's OriginalItems. A null entry falls back to the
        /// enum value 0 before its level is applied to the radios.
        /// </summary>
        private void Autocomplete_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var index = e.Position;
            var adapter = autocompletePartecipants.Adapter as MeetingPartecipantsSearchAdapter;
            var incaricatoFilter = adapter.OriginalItems[index];
            SetVisibilityRadioLevel((IncaricateLevel)(incaricatoFilter?.Level ?? 0));
        }

        /// <summary>
        /// The levels build on each other in the order INC, AG, AZ, SA, SC, AZI. A level shows its
        /// own radio and every radio below it, and hides the rest. For example, SA shows INC, AG,
        /// AZ and SA and hides SC and AZI. DIR shows all six, the same as AZI. Any value without a
        /// case hides all six.
        /// </summary>
        private void SetVisibilityRadioLevel(IncaricateLevel level)
        {
            switch (level)
            {
                case IncaricateLevel.INC:
                    showView(radioINC);
                    hideView(radioAG);
                    hideView(radioAZ);
                    hideView(radioSA);
                    hideView(radioSC);
                    hideView(radioAZI);
                    break;

                case IncaricateLevel.AG:
                    showView(radioINC);
                    showView(radioAG);
                    hideView(radioAZ);
                    hideView(radioSA);
                    hideView(radioSC);
                    hideView(radioAZI);
                    break;

                case IncaricateLevel.AZ:
                    showView(radioINC);
                    showView(radioAG);
                    showView(radioAZ);
                    hideView(radioSA);
                    hideView(radioSC);
                    hideView(radioAZI);
                    break;

                case IncaricateLevel.SA:
                    showView(radioINC);
                    showView(radioAG);
                    showView(radioAZ);
                    showView(radioSA);
                    hideView(radioSC);
                    hideView(radioAZI);
                    break;

                case IncaricateLevel.SC:
                    showView(radioINC);
                    showView(radioAG);
                    showView(radioAZ);
                    showView(radioSA);
                    showView(radioSC);
                    hideView(radioAZI);
                    break;

                case IncaricateLevel.AZI:
                    showView(radioINC);
                    showView(radioAG);
                    showView(radioAZ);
                    showView(radioSA);
                    showView(radioSC);
                    showView(radioAZI);
                    break;

                case IncaricateLevel.DIR:
                    showView(radioINC);
                    showView(radioAG);
                    showView(radioAZ);
                    showView(radioSA);
                    showView(radioSC);
                    showView(radioAZI);
                    break;

                default:
                    hideView(radioINC);
                    hideView(radioAG);
                    hideView(radioAZ);
                    hideView(radioSA);
                    hideView(radioSC);
                    hideView(radioAZI);
                    break;
            }
        }

        private void SetListPartecipants()
        {
        }

        private void RefreshListPartecipants()
        {
           
        }

        private void RefreshListIncaricate()
        {
            // The adapter is touched on the UI thread, because this is called from the background
            // task in LoadIncaricate.
            RunOnUiThread(() =>
            {
                adapterIncaricate.NotifyDataSetChanged();
                adapterIncaricate.UpdateItems(ViewModel.Incaricate);
            });
        }

        private void SetToolBar()
        {
            activateUIEditMode();
            toolbar.InflateMenu(Resource.Menu.topbar_edit_menu);
            // The title says "modify" only in EDIT mode; every other mode gets the create-new
            // title.
            titleToolbar.Text = ViewModel.Parameters.EditMode == StaticConf.EntityEditPageMode.EDIT ? GetString(Resource.String.mtg_edt_modifica_meeting) : GetString(Resource.String.mtg_edt_crea_nuovo_meeting);
        }

        protected override void SelectActionButton(int position)
        {
            switch (position)
            {
                case 0:

                    break;

                default:
                    break;
            }
        }
    }
}
