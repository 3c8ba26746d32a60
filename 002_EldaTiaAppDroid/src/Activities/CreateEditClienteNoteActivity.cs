/*
 * Lets the user write or edit a dated note for a customer, whose name and tinted initials head the
 * page. OnCreate binds the views and hides the phone and WhatsApp icons. In EDIT mode it loads the
 * note's text and date. Only a new note gets a date picker, so an edited note keeps its date. The
 * save menu item copies the text and date into ClienteNote through populateNote before calling
 * SaveChanges, whose result is not checked.
 */
using EldaTia.App.Core.ViewModels;
using Android.App;
using Android.Util;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using System;
using Android.Widget;
using static EldaTia.App.Core.Config.StaticConf;
using static EldaTia.App.Core.Config.LanguageKeys;
using Android.Views;
using EldaTia.App.Droid.Src.Fragments;
using Google.Android.Material.TextField;
using EldaTia.App.Core.DataModels;
using AndroidX.AppCompat.Widget;
using EldaTia.App.Droid.Src.Views;
using EldaTia.App.Core.Helpers;
using AndroidX.Core.View;
using Android.Content.Res;
using EldaTia.App.Droid.Src.Utilities;
using Android.Text;
using Android.Text.Style;
using Android.Graphics;
using EldaTia.App.Core.Interfaces;

namespace EldaTia.App.Droid.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class CreateEditClienteNoteActivity : BasePageActivity<CreateEditClienteNoteViewModel>
    {
        IconTextView clientePhoneIcon;
        IconTextView clienteWhatsappIcon;
        TextView clienteNameTextView;
        TextView textInitials;
        EditText noteEditText;
        EditText dateEditText;

        /// <summary>
        /// Starts at now, so a new note is dated today unless a date is picked.
        /// </summary>
        DateTime? noteDate = DateTime.Now;

        protected override void OnCreate(Bundle bundle)
        {
            SetTheme(Resource.Style.AppThemeWithNoBar);
            base.OnCreate(bundle);

            activateUIEditMode();

            // Inflated into the base page's frame, so the views found below exist only after this
            // call.
            LayoutInflater.Inflate(Resource.Layout.create_edit_cliente_note, frameLayout);

            titleToolbar.Text = GetString(Resource.String.Settings_NoteCliente); // Note Clienti

            clienteNameTextView = FindViewById<TextView>(Resource.Id.clienteNameTextView);
            textInitials = FindViewById<TextView>(Resource.Id.em_item_text_initials);
            clientePhoneIcon = FindViewById<IconTextView>(Resource.Id.clientePhoneIcon);
            clienteWhatsappIcon = FindViewById<IconTextView>(Resource.Id.clienteWhatsappIcon);
            // The call and WhatsApp icons are hidden on this screen.
            clientePhoneIcon.Visibility = ViewStates.Gone;
            clienteWhatsappIcon.Visibility = ViewStates.Gone;
            noteEditText = FindViewById<EditText>(Resource.Id.detailsNoteEditText);
            dateEditText = FindViewById<EditText>(Resource.Id.detailsDateEditText);

            clienteNameTextView.Text = ViewModel.ClienteItem.Nome + " " + ViewModel.ClienteItem.Cognome;

            toolbar.InflateMenu(Resource.Menu.eldatia_toolbarmenu);
            toolbar.MenuItemClick += (sender, e) =>
            {
                switch (e.Item.ItemId)
                {
                    case Resource.Id.action_save:
                        populateNote();
                        ViewModel.SaveChanges();
                        break;
                }
            };

            // Initials come from the first and last name, and the background tint is chosen from
            // the initials text. The tint is applied only on Lollipop or later.
            string initials = StringHelper.GetClienteInitials(ViewModel.ClienteItem.Nome,ViewModel.ClienteItem.Cognome);
            textInitials.Text = initials;
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                ViewCompat.SetBackgroundTintList(textInitials, ColorStateList.ValueOf(ColorHelper.GetColorForText(initials)));
            }
            if (ViewModel.Parameters.editMode == EntityEditPageMode.EDIT)
            {
                // Editing replaces the starting value of now with the note's own creation date.
                noteDate = ViewModel.ClienteNote.DateCreated;
                noteEditText.Text = ViewModel.ClienteNote.Note;
            }
            else
            {
                // Only new notes get the picker. In EDIT mode, tapping the date does nothing.
                dateEditText.Click += (a, c) =>
                {
                    DateTime date = this.noteDate ?? DateTime.Now;

                    DatePickerFragment f = DatePickerFragment.NewInstance(delegate (DateTime time)
                    {
                        setDate(time);
                    }, date);

                    f.Show(SupportFragmentManager, "datedialog");
                };
            }

            // Shows the starting date: today for a new note, or the stored date when editing.
            setDate(this.noteDate.Value);
        }

        void setDate(DateTime date)
        {
            // Dots separate day, month and year here, e.g. the 5th of March starts "05.03.",
            // unlike the slashes used for birth dates.
            dateEditText.Text = date.ToString("dd.MM.yyyy");
            this.noteDate = date;
        }

        /// <summary>
        /// Copies the text and the current date into ClienteNote. The date changes only through the
        /// picker, so an edited note keeps its loaded date.
        /// </summary>
        void populateNote()
        {
            ViewModel.ClienteNote.Note = noteEditText.Text;
            ViewModel.ClienteNote.DateCreated = noteDate;
        }
    }
}
