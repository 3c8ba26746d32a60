/*
 * Collects a free-text note for an outcome and, when the outcome is InAttesa, a date, then saves
 * them through the view model. OnCreate applies the theme before the base call, switches the page
 * to edit mode, adds the save menu and inflates the form into the shared frame. SetBinding links
 * the note field to Notes and routes the save item to Salva with the current record.
 * DefineDateAttesa decides whether the date field is shown. Back and toolbar navigation both go
 * through Esci, and every resume checks connectivity again.
 */
using _Microsoft.Android.Resource.Designer;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Fragments;
using Android.App;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.TextField;
using MvvmCross.Binding.BindingContext;
using System;

namespace EldaTia.App.Droid.Activities
{

    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)] // Lock in portrait mode
    public class IndiEsitoNoteActivity : BasePageActivity<IndiEsitoNoteViewModel>
    {
        TextView txt_esito_label;
        EditText editText_esito_nota;
 
        EditText edit_text_date_attesa;
        TextInputLayout indiTxtInDateLay;

        protected override void OnCreate(Bundle bundle)
        {

            // The theme has to be set before base.OnCreate so the views inflated afterwards pick
            // it up.
            this.SetTheme(Resource.Style.VociQuestionnaire_Theme);
            base.OnCreate(bundle);

            activateUIEditMode();
            toolbar.InflateMenu(Resource.Menu.save_menu);
            LayoutInflater.Inflate(Resource.Layout.indi_esito_note_screen, frameLayout);

        
            SetBinding();
            DefineDateAttesa();
           
        }
        private void SetBinding()
        {
            txt_esito_label = FindViewById<TextView>(Resource.Id.indiEsitoLabel);
            editText_esito_nota = FindViewById<EditText>(Resource.Id.indiTxtInNota);

            edit_text_date_attesa = FindViewById<EditText>(Resource.Id.indiTxtDateAttesa);
            indiTxtInDateLay = FindViewById<TextInputLayout>(Resource.Id.indiTxtInDateLay);


            var set = this.CreateBindingSet<IndiEsitoNoteActivity, IndiEsitoNoteViewModel>();
            // The EditText is bound without naming a property, so its default Text binding is used
            // and typing updates Notes.
            set.Bind(editText_esito_nota).To(vm => vm.Notes);
            set.Apply();

            // The label is copied once from the parameters rather than bound, so later changes to
            // LabelInfo do not show.
            txt_esito_label.Text = ViewModel.Parameters.LabelInfo;

            toolbar.MenuItemClick += (object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e) =>
            {
                var id = e.Item.ItemId;
                // Only the action_save item reacts; any other menu id does nothing.
                if (id == Resource.Id.action_save)
                {

                    ViewModel.Salva.Execute(ViewModel.Parameters.Individuazione);
                }

            };
        }

        private void DefineDateAttesa()
        {
            // Only the InAttesa outcome needs a date. For every other outcome the date layout is
            // hidden and focus moves to the note.
            if(ViewModel.Parameters.IndiEsito == IndividuazioniEsito.InAttesa)
            {
                showView(indiTxtInDateLay);
                edit_text_date_attesa.Click += (object a, EventArgs c) =>
                {
                    // The picker opens on tomorrow and passes the chosen day to setStartDate.
                    var frag = DatePickerFragment.NewInstance(setStartDate, DateTime.Now.AddDays(1));

                    frag.Show(SupportFragmentManager, "datedialog");
                };

            }
            else
            {
                hideView(indiTxtInDateLay);
                editText_esito_nota.RequestFocus();
            }
        }

        void setStartDate(DateTime date)
        {
            // The field shows the day as dd/MM/yyyy text, while PausedDate keeps the full
            // DateTime.
            edit_text_date_attesa.Text = date.ToString("dd/MM/yyyy");
            ViewModel.PausedDate = date;
        }

        protected override void ToolbarNavClick(object sender, global::AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            ViewModel.Esci.Execute();
        }

        public override void OnBackPressed()
        {
            ViewModel.Esci.Execute();

        }

        protected override void OnResume()
        {
            base.OnResume();
            // Runs on every resume, not only the first, so connectivity is checked again whenever
            // the user comes back to the page.
            RunOnUiThread(() => ViewModel.CheckConnectivity.Execute());
        }
    }
}
