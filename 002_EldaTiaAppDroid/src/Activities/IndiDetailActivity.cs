/*
 * Shows one record taken from the view model as a detail page. It fills the contact rows, hides
 * any row whose value is empty, and sets the assignment and outcome text according to the record's
 * state. It builds a floating action menu whose items depend on that state, and lets the contact
 * icons start a call, SMS, WhatsApp chat or email, each of which saves a note and a contact date.
 * It also adds a map fragment the first time the view model raises OnUIUpdate. OnCreate must run
 * DefineUI before the other setup steps, because they all read the view fields it assigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics;
using AndroidX.Core.View;
using EldaTia.App.Core.ViewModels;
using Java.Util.Concurrent;
using MvvmCross.Binding.BindingContext;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Services;
using EldaTia.App.Core.Utilities;
using System.Security.Cryptography;
using AndroidX.AppCompat.App;
using Android.App;
using EldaTia.App.Droid.Src.Utilities;
using EldaTia.App.Droid.Src.Views;
using Dialog = Android.App.Dialog;
using Android.Webkit;
using Newtonsoft.Json;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "IndiDetailActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class IndiDetailActivity : BasePageActivity<IndiDetailViewModel>, IOnMapReadyCallback
    {
        /// <summary>
        /// Reads through to the view model on each access, so it always reflects the current item
        /// rather than a copy taken at creation.
        /// </summary>
        public Individuazioni indi_selezionata => ViewModel.IndividuazioniItem;

        /// <summary>
        /// Stays null until OnMapReady runs; SetUpMap uses that null check to decide whether the
        /// map fragment still has to be added.
        /// </summary>
        private GoogleMap GMap;
        TextView indi_initials_text, indi_name_text, indi_dateRequest_text, indi_cel_text, indi_phone_text, indi_mail_text, indi_date_contact_text, indi_date_birth_text,
           indi_address_text, indi_det_assignAG_text, text_myNote, indi_det_esito_text;
        IconTextView smsIcon, phoneIcon, whatsappIcon, emailIcon;
        LinearLayout icon_container_layout, indi_layout_cell, indi_layout_phone, indi_layout_mail, indi_layout_contact, indi_layout_birth, indi_layout_myNotes, indi_layout_origin;
        ListView list_notes;
        IndiDetailNoteAdapter indiNoteAdapter;
        /// <summary>
        /// Assigned in OnCreate and used by SetNotesList as the adapter's context.
        /// </summary>
        Activity activity;
        ScrollView scroll_view;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            toolbar.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.white)));
            // The page layout goes into the base class's frameLayout, and this must happen before
            // DefineUI, whose FindViewById calls need the inflated views.
            LayoutInflater.Inflate(Resource.Layout.IndiDetailPage, frameLayout);

            DefineUI();
            SetVisibility();
            // Set before the OnUIUpdate subscription below, so SetNotesList never builds an
            // adapter with a null context.
            activity = this;
            SetBinding();
            SetIcons();

            // Rejected records get no action menu at all.
            if (indi_selezionata.State != IndividuazioniStato.Rifiutata)
            {
                AddFabButton(bundle);
            }

            // Subscribed only after every view and binding is ready, because UpdateUI touches the
            // notes list, the scroll view and the map.
            ViewModel.OnUIUpdate += UpdateUI;
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Runs the connectivity check on every return to the screen, not only on first
            // creation.
            RunOnUiThread(() => ViewModel.CheckConnectivity.Execute());
        }

        /// <summary>
        /// The order of the addActionButton calls fixes the positions that SelectActionButton
        /// switches on. An unassigned record gets a single item at position 0. Any other
        /// non-rejected record gets five items: 0 wrong address, 1 nothing done, 2 contact later, 3
        /// party, 4 introductory appointment.
        /// </summary>
        private void AddFabButton(Bundle bundle)
        {
            if (indi_selezionata.State == IndividuazioniStato.DaAssegnare)
            {
                addActionButton(Resource.Drawable.ic_add_white, GetString(Resource.String.IndiFabEditReport));
            }
            else if (indi_selezionata.State != IndividuazioniStato.Rifiutata)
            {
                addActionButton(Resource.Drawable.ic_maps_and_flags_48, 
                    "Segnala indirizzo errato");
                addActionButton(Resource.Drawable.ic_action_search, "Nulla di fatto");
                addActionButton(Resource.Drawable.ic_action_chias_later, "Contatta più avanti");
                addActionButton(Resource.Drawable.ic_party_icon, "Fissa party");
                addActionButton(Resource.Drawable.ic_action_clock, "Fissa app.to conoscitivo");
            }

            // Runs after all the items are added, so the menu is built from the complete list.
            initFab(bundle);
        }

        private void DefineUI()
        {
            indi_initials_text = FindViewById<TextView>(Resource.Id.indi_initials_text);
            indi_name_text = FindViewById<TextView>(Resource.Id.indi_name_text);
            indi_dateRequest_text = FindViewById<TextView>(Resource.Id.indi_dateRequest_text);

            smsIcon = FindViewById<IconTextView>(Resource.Id.material_message);
            phoneIcon = FindViewById<IconTextView>(Resource.Id.material_phone);
            whatsappIcon = FindViewById<IconTextView>(Resource.Id.material_whatsapp);
            emailIcon = FindViewById<IconTextView>(Resource.Id.material_email);

            indi_cel_text = FindViewById<TextView>(Resource.Id.indi_cel_text);
            indi_phone_text = FindViewById<TextView>(Resource.Id.indi_phone_text);
            indi_mail_text = FindViewById<TextView>(Resource.Id.indi_mail_text);
            indi_date_contact_text = FindViewById<TextView>(Resource.Id.indi_date_contact_text);
            indi_date_birth_text = FindViewById<TextView>(Resource.Id.indi_date_birth_text);
            indi_address_text = FindViewById<TextView>(Resource.Id.indi_address_text);
            indi_det_assignAG_text = FindViewById<TextView>(Resource.Id.indi_det_assignAG_text);
            indi_det_esito_text = FindViewById<TextView>(Resource.Id.indi_det_esito_text);

            icon_container_layout = FindViewById<LinearLayout>(Resource.Id.icon_container_layout);
            indi_layout_cell = FindViewById<LinearLayout>(Resource.Id.indi_layout_cell);
            indi_layout_phone = FindViewById<LinearLayout>(Resource.Id.indi_layout_phone);
            indi_layout_mail = FindViewById<LinearLayout>(Resource.Id.indi_layout_mail);
            indi_layout_contact = FindViewById<LinearLayout>(Resource.Id.indi_layout_contact);
            indi_layout_birth = FindViewById<LinearLayout>(Resource.Id.indi_layout_birth);
            indi_layout_origin = FindViewById<LinearLayout>(Resource.Id.indi_layout_origin);

            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                // The badge tint is computed from the initials through ColorHelper, so records
                // with the same initials get the same colour.
                ViewCompat.SetBackgroundTintList(indi_initials_text, ColorStateList.ValueOf(ColorHelper.GetColorForText(ViewModel.IndividuazioniItem.Initials)));
            }

            scroll_view = FindViewById<ScrollView>(Resource.Id.myScrollView);

            text_myNote = FindViewById<TextView>(Resource.Id.text_myNote);
            indi_layout_myNotes = FindViewById<LinearLayout>(Resource.Id.indi_layout_myNotes);
            list_notes = FindViewById<ListView>(Resource.Id.list_notes);
        }

        /// <summary>
        /// Handler for the view model's OnUIUpdate, which may be raised off the UI thread, so the
        /// view work is marshalled with RunOnUiThread. While the view model reports isInClosure,
        /// nothing is refreshed and the action button is only hidden.
        /// </summary>
        void UpdateUI()
        {
            if (!ViewModel.isInClosure)
            {
                RunOnUiThread(() =>
                {
                    SetNotesList(ViewModel.IndividuazioniItem.Notes);

                    // Adds the map fragment only on the first refresh; later refreshes leave the
                    // existing map as it is.
                    SetUpMap();
                });
            }
            else
            {
                HideFab();
            }
        }

        /// <summary>
        /// The bound fields follow the view model. The request list, the origin, the date text and
        /// the notes header are assigned once here and are not refreshed later.
        /// </summary>
        private void SetBinding()
        {
            var set = this.CreateBindingSet<IndiDetailActivity, IndiDetailViewModel>();
            set.Bind(indi_name_text).To(vm => vm.IndividuazioniItem.DisplayName);
            set.Bind(indi_initials_text).To(vm => vm.IndividuazioniItem.Initials);
            set.Bind(indi_cel_text).To(vm => vm.IndividuazioniItem.Cellular);
            set.Bind(indi_phone_text).To(vm => vm.IndividuazioniItem.Phone);
            set.Bind(indi_mail_text).To(vm => vm.IndividuazioniItem.Email);
            set.Bind(indi_date_contact_text).To(vm => vm.IndividuazioniItem.InfoContact);
            set.Bind(indi_date_birth_text).To(vm => vm.IndividuazioniItem.BirthDate);
            set.Bind(indi_address_text).To(vm => vm.IndividuazioniItem.AddressAndCountryFormatted);
            set.Apply();

            SetRequestList(ViewModel.IndividuazioniItem.Options);

            TextView indi_request_text = FindViewById<TextView>(Resource.Id.indi_request_text);
            indi_request_text.Text = GetString(Resource.String.IndiOptText);

            SetOrigin();

            if (ViewModel.IndividuazioniItem.State == IndividuazioniStato.Rifiutata)
            {
                // For rejected records the bare creation date gets a prefix so it reads as the
                // request date.
                indi_dateRequest_text.Text = "Richiesta del " + ViewModel.IndividuazioniItem.CreatedDateFormatted;
            }
            else
            {
                indi_dateRequest_text.Text = ViewModel.IndividuazioniItem.CreatedDateFormatted;

            }

            text_myNote.Text = GetString(Resource.String.IndiMyNote);
        }

        /// <summary>
        /// Appends one TextView holding the origin description, capped at three lines with an
        /// ellipsis at the end. It adds a new view on each call, so it must run only once per
        /// screen.
        /// </summary>
        void SetOrigin()
        {
            TextView indi_origin_text = FindViewById<TextView>(Resource.Id.indi_origin_text);
            indi_origin_text.Text = GetString(Resource.String.IndiOriText);

            string text_origin = indi_selezionata.OriginDescription;

            if (!String.IsNullOrEmpty(text_origin))
            {
                LinearLayout indi_layout_origin = FindViewById<LinearLayout>(Resource.Id.indi_layout_origin);

                TextView text = new TextView(this);
                RelativeLayout.LayoutParams rel_btn_text = new RelativeLayout.LayoutParams(
                                    ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                rel_btn_text.AddRule(LayoutRules.AlignParentTop);

                text.Text = text_origin;
                text.SetMaxLines(3);
                text.Ellipsize = TextUtils.TruncateAt.End;
                indi_layout_origin.AddView(text);
            }
        }

        /// <summary>
        /// Hides each contact row whose string is null or empty. The birth date is checked only
        /// against null.
        /// </summary>
        private void SetVisibility()
        {
            if (String.IsNullOrEmpty(indi_selezionata.Cellular))
            {
                hideView(indi_layout_cell);
            }

            if (String.IsNullOrEmpty(indi_selezionata.Phone))
            {
                hideView(indi_layout_phone);
            }

            if (String.IsNullOrEmpty(indi_selezionata.Email))
            {
                hideView(indi_layout_mail);
            }

            if (String.IsNullOrEmpty(indi_selezionata.InfoContact))
            {
                hideView(indi_layout_contact);
            }

            if (indi_selezionata.BirthDate == null)
            {
                hideView(indi_layout_birth);
            }

            if (String.IsNullOrEmpty(indi_selezionata.OriginDescription))
            {
                hideView(indi_layout_origin);
            }

            SetVisibilityByState();
        }

        /// <summary>
        /// Unassigned records lose the contact icons, the assignment text and the outcome text.
        /// Every other state shows the icons and then fills the two texts according to the specific
        /// state.
        /// </summary>
        private void SetVisibilityByState()
        {
            if (indi_selezionata.State != IndividuazioniStato.DaAssegnare)
            {
                showView(icon_container_layout);

                string assigned_date = string.Empty;
                string assigned_code_AG = indi_selezionata.AssignedCodeAG;
                string assigned_name_AG = indi_selezionata.AssignedNameAG;
                DateTime? assigned_date_AG = indi_selezionata.AssignedDateAG;

                indi_det_esito_text.SetTextColor(ColorStateList.ValueOf(new Color(ContextCompat.GetColor(this, Resource.Color.dark_grey))));
                indi_det_assignAG_text.SetTextColor(ColorStateList.ValueOf(new Color(ContextCompat.GetColor(this, Resource.Color.silver))));

                // In the contact and concluded states the assignment text uses the relative
                // wording from SetDaysAssigned; in the rejected state it uses an absolute
                // timestamp.
                switch (ViewModel.IndividuazioniItem.State)
                {
                    case IndividuazioniStato.DaContattare:
                        showView(indi_det_assignAG_text);

                        // The cast needs AssignedDateAG to have a value; a null date throws
                        // InvalidOperationException here.
                        assigned_date = new IndividuazioniUtils().SetDaysAssigned((DateTime)assigned_date_AG);
                        indi_det_assignAG_text.Text = String.Format(GetString(Resource.String.IndiDetailAssigned), assigned_name_AG, Environment.NewLine + assigned_date);
                        hideView(indi_det_esito_text);
                        break;

                    case IndividuazioniStato.Conclusa:
                        showView(indi_det_assignAG_text);

                        assigned_date = new IndividuazioniUtils().SetDaysAssigned((DateTime)assigned_date_AG);
                        indi_det_assignAG_text.Text = String.Format(GetString(Resource.String.IndiDetailAssigned), assigned_name_AG, Environment.NewLine + assigned_date);

                        showView(indi_det_esito_text);
                        // Only the first entry of Esito is decoded, after converting it to int and
                        // then to IndividuazioniEsito, so the list must not be empty.
                        indi_det_esito_text.Text = new IndividuazioniUtils().DecodeEsito((IndividuazioniEsito)(int)ViewModel.IndividuazioniItem.Esito[0]);
                        break;

                    case IndividuazioniStato.Rifiutata:
                        showView(indi_det_esito_text);
                        indi_det_esito_text.Text = new IndividuazioniUtils().DecodeEsito((IndividuazioniEsito)(int)ViewModel.IndividuazioniItem.Esito[0]);

                        showView(indi_det_assignAG_text);

                        // Uses a day/month/year plus 24-hour time format with an "il " prefix,
                        // instead of the relative day text used by the other states.
                        assigned_date = "il " + assigned_date_AG.Value.ToString("dd/MM/yyyy HH:mm:ss");
                        indi_det_assignAG_text.Text = String.Format(GetString(Resource.String.IndiDetailAssigned), assigned_name_AG, Environment.NewLine + assigned_date);
                        break;

                    // Any other state leaves both texts with the colours just set but with their
                    // layout content unchanged.
                    default: break;
                }
            }
            else
            {
                hideView(indi_det_assignAG_text);
                hideView(indi_det_esito_text);
                hideView(icon_container_layout);
            }
        }

        /// <summary>
        /// Rebuilds the notes adapter on every refresh. With no notes, the section and the list are
        /// hidden.
        /// </summary>
        void SetNotesList(List<IndividuazioniNotes> notes)
        {
            if (notes.Count > 0)
            {
                showView(indi_layout_myNotes);
                showView(list_notes);

                // Gives the list a fixed height of 200 pixels per row so it sits inside the scroll
                // view without scrolling itself; three notes, for example, give 600.
                list_notes.LayoutParameters.Height = 200 * notes.Count();

                indiNoteAdapter = new IndiDetailNoteAdapter(activity, notes);
                list_notes.Adapter = indiNoteAdapter;
                // Resets the page to the top, since replacing the adapter and the height can shift
                // the scroll position.
                scroll_view.ScrollTo(0, 0);
                // Unsubscribing before subscribing keeps exactly one handler attached, however
                // many times UpdateUI rebuilds the list.
                list_notes.ItemClick -= List_Notes_ItemClick;
                list_notes.ItemClick += List_Notes_ItemClick;
            }
            else
            {
                hideView(indi_layout_myNotes);
                hideView(list_notes);
            }
        }

        [Obsolete]
        private void List_Notes_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            var note_to_delete = indiNoteAdapter.items[e.Position];

            ViewModel.OnDefaultMessage(GetString(Resource.String.attention),
                GetString(Resource.String.IndiNoteDeletePrompt),
                GetString(Resource.String.yes),
                GetText(Resource.String.no),
                () =>
                {
                    ViewModel.DeleteNota.Execute(note_to_delete);
                }, null);
        }

        /// <summary>
        /// Looks up the tapped note in the adapter currently attached and passes it to ShowNota.
        /// </summary>
        private void List_Notes_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var note = indiNoteAdapter.items[e.Position];

            ViewModel.ShowNota.Execute(note);
        }

        /// <summary>
        /// Maps a menu position to a view model command, matching the order used in AddFabButton.
        /// Position 0 means assign for an unassigned record and wrong address for any other state.
        /// Positions 1 to 4 exist only in the five-item menu.
        /// </summary>
        protected override void SelectActionButton(int position)
        {
            bool buildGestisci = false;

            //in attesa di assegnazione
            if (indi_selezionata.State == IndividuazioniStato.DaAssegnare)
            {
                // Only the unassigned state sets this flag, so every other state falls through to
                // the wrong-address command at position 0.
                buildGestisci = true;
            }

            //assegnato
            if (indi_selezionata.State == IndividuazioniStato.DaContattare)
            {
                buildGestisci = false;
            }

            switch (position)
            {
                case 0:

                    if (buildGestisci)
                    {
                        ViewModel.ShowAssegnaCapougruppo.Execute(indi_selezionata);
                    }
                    else
                    {
                        ViewModel.TroppoLontano.Execute(ViewModel.IndividuazioniItem);
                    }

                    break;

                case 1:
                    ViewModel.NullaDiFatto.Execute(ViewModel.IndividuazioniItem);
                    break;

                case 2:
                    ViewModel.MettiInAttesa.Execute(indi_selezionata);
                    break;

                case 3:
                    ViewModel.CreaParty.Execute(ViewModel.IndividuazioniItem);
                    break;

                case 4:
                    ViewModel.CreaAppuntamento.Execute(indi_selezionata);
                    break;
            }
        }

        /// <summary>
        /// Adds one TextView for each string that DecodeContactOptions returns for the selected
        /// record; an empty result adds nothing.
        /// </summary>
        void SetRequestList(IndividuazioniRequestOptions options)
        {
            LinearLayout indi_layout_requests = FindViewById<LinearLayout>(Resource.Id.indi_layout_requests);

            List<string> raw_list = new IndividuazioniUtils().DecodeContactOptions(indi_selezionata);

            for (int i = 0; i < raw_list.Count; i++)
            {
                TextView text = new TextView(this);
                RelativeLayout.LayoutParams rel_btn_text = new RelativeLayout.LayoutParams(
                                    ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                rel_btn_text.AddRule(LayoutRules.AlignParentTop);

                text.Text = raw_list[i];
                indi_layout_requests.AddView(text);
            }
        }

        /// <summary>
        /// Icons whose contact data is missing are shown in silver and get no click handler, so
        /// tapping them does nothing. The phone icon works with either number, while SMS and
        /// WhatsApp need the cellular number.
        /// </summary>
        void SetIcons()
        {
            if (!String.IsNullOrEmpty(indi_selezionata.Cellular) || !String.IsNullOrEmpty(indi_selezionata.Phone))
            {
                // Unsubscribing first keeps a single handler attached if this setup runs again.
                phoneIcon.Click -= PhoneClick;
                phoneIcon.Click += PhoneClick;
            }
            else
            {
                phoneIcon.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.silver)));
            }

            if (!String.IsNullOrEmpty(indi_selezionata.Email))
            {
                emailIcon.Click -= EmailClick;
                emailIcon.Click += EmailClick;
            }
            else
            {
                emailIcon.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.silver)));
            }

            if (!String.IsNullOrEmpty(indi_selezionata.Cellular))
            {
                smsIcon.Click -= SmsClick;
                smsIcon.Click += SmsClick;

                whatsappIcon.Click -= WhatsappClick;
                whatsappIcon.Click += WhatsappClick;
            }
            else //cel nullo, disabilito tutto 
            {
                smsIcon.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.silver)));
                whatsappIcon.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.silver)));
            }
        }

        /// <summary>
        /// Every contact handler follows the same sequence: open the external app, save a fixed
        /// note text through SaveNota, then record the contact date.
        /// </summary>
        private void WhatsappClick(object sender, EventArgs e)
        {
            // The fallback to Phone happens when Cellular is null or empty.
            Utilities.tryStartWhatsAppChat(this, Utilities.preferredNumber(indi_selezionata.Cellular, indi_selezionata.Phone));
            ViewModel.SaveNota.Execute(GetString(Resource.String.IndiSaveNoteWhatsapp));

            ConfirmSaveDataContatto();
        }

        private void PhoneClick(object sender, EventArgs e)
        {
            Utilities.startPhoneCall(this, Utilities.preferredNumber(indi_selezionata.Cellular, indi_selezionata.Phone));
            ViewModel.SaveNota.Execute(GetString(Resource.String.IndiSaveNotePhone));

            ConfirmSaveDataContatto();
        }

        private void SmsClick(object sender, EventArgs e)
        {
            // Uses only the cellular number, since this handler is attached only when that number
            // is present.
            Utilities.sendSMS(this, indi_selezionata.Cellular);
            ViewModel.SaveNota.Execute(GetString(Resource.String.IndiSaveNoteSms));

            ConfirmSaveDataContatto();
        }

        private void EmailClick(object sender, EventArgs e)
        {
            Utilities.sendEmail(this, indi_selezionata.Email);
            ViewModel.SaveNota.Execute(GetString(Resource.String.IndiSaveNoteEmail));

            ConfirmSaveDataContatto();
        }

        /// <summary>
        /// Passes the whole record to SaveDataContatto after each contact action.
        /// </summary>
        void ConfirmSaveDataContatto()
        {
            ViewModel.SaveDataContatto.Execute(ViewModel.IndividuazioniItem);
        }

        /// <summary>
        /// Called once the fragment added by SetUpMap has its map ready. It centres the camera on
        /// the record at zoom 10 with a green marker, disables panning, and attaches the tap
        /// handlers that open the full map.
        /// </summary>
        void IOnMapReadyCallback.OnMapReady(GoogleMap googleMap)
        {
            GMap = googleMap;

            GMap.UiSettings.ZoomControlsEnabled = true;
            GMap.UiSettings.CompassEnabled = true;
            GMap.UiSettings.ScrollGesturesEnabled = false;

            // The record's coordinates are cast to double; both must have values for the position
            // to be built.
            LatLng indiPosition = new LatLng((double)indi_selezionata.Latitude, (double)indi_selezionata.Longitude);
            CameraUpdate update = CameraUpdateFactory.NewLatLngZoom(indiPosition, 10f);
            GMap.MoveCamera(update);

            var color_selectedMarker = BitmapDescriptorFactory.HueGreen;
            var MarkerOptionsSelected = new MarkerOptions().SetPosition(indiPosition)
            .SetIcon(BitmapDescriptorFactory.DefaultMarker(color_selectedMarker));
            GMap.AddMarker(MarkerOptionsSelected);

            // Loads the distances from the view model only when none are cached, then adds one
            // marker for each. The await resumes on the UI thread, which AddMarker needs.
            Task.Run(() => RunOnUiThread(async () =>
            {
                if (indi_selezionata.Distances.Count == 0)
                {
                    await ViewModel.ExeceuteLoadDistance(indi_selezionata.ID);
                }

                foreach (var distance in indi_selezionata.Distances)
                {
                    var latlng = new LatLng((double)distance.Latitude, (double)distance.Longitude);
                    // Hue 0 is the default red marker, which sets these apart from the record's
                    // green marker.
                    var color_markerAG = (float)0;
                    var MarkerOptions = new MarkerOptions().SetPosition(latlng).SetIcon(BitmapDescriptorFactory.DefaultMarker(color_markerAG));
                    GMap.AddMarker(MarkerOptions);
                }
            }));

            // Both a tap on the map and a tap on a marker open the detailed map view.
            GMap.MapClick += GMap_MapClick;
            GMap.MarkerClick += GMap_MarkerClick;
        }

        private void GMap_MarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            OpenDetailMap();
        }

        /// <summary>
        /// Adds a new SupportMapFragment to the map container and requests its map asynchronously.
        /// CommitAllowingStateLoss lets the commit go through even if the activity state has
        /// already been saved.
        /// </summary>
        private void SetUpMap()
        {
            if (GMap == null)
            {
                var mapFragment = SupportMapFragment.NewInstance();
                SupportFragmentManager.BeginTransaction().Add(Resource.Id.map, mapFragment).CommitAllowingStateLoss();
                mapFragment.GetMapAsync(this);
            }
        }

        private void GMap_MapClick(object sender, GoogleMap.MapClickEventArgs e)
        {
            OpenDetailMap();
        }

        /// <summary>
        /// Passes the selected record to ShowDetailMap.
        /// </summary>
        public void OpenDetailMap()
        {
            ViewModel.ShowDetailMap.Execute(indi_selezionata);
        }
    }
}
