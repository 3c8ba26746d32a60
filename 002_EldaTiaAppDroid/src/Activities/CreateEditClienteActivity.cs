/*
 * Lets the user create or edit a customer record held in the view model's ClienteItem, with tags
 * shown as removable chips. OnCreate binds the views and wires the date pickers, the save menu
 * item, tag entry and a button that fills the address from the current position. It then fills the
 * form from ClienteItem when editing or when a customer was passed in. Data moves both ways:
 * populateFields copies ClienteItem into the widgets, and populateCliente copies the widgets back.
 * populateCliente runs before saving, before a position lookup and before closing, so the view
 * model always judges the current input. Leaving the screen compares the view model's stored hash
 * and tag count with fresh values to decide whether to ask before discarding changes.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Fragments;
using EldaTia.App.Droid.Src.Utilities;
using EldaTia.App.Droid.Src.Views;
using static EldaTia.App.Core.Config.LanguageKeys;
using static EldaTia.App.Core.Config.StaticConf;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.Chip;
using Google.Android.Material.TextField;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Portrait-only screen. The activity is also the close-icon listener of each tag chip it
    /// builds; see OnClick.
    /// </summary>
    [Activity(Label = "CreateEditClienteActivity",ScreenOrientation = ScreenOrientation.Portrait)]
    public class CreateEditClienteActivity : BasePageActivity<CreateEditClienteViewModel>, View.IOnClickListener
    {

        RadioGroup clienteTypeRadioGroup;
        RadioButton manRadioButton;
        RadioButton womanRadioButton;
        RadioButton privateRadioButton;
        RadioButton companyRadioButton;
        EditText clienteNameEditText;
        EditText clienteSurnameEditText;
        EditText clientePhoneEditText;
        EditText clienteMobileEditText;
        EditText clienteEmailEditText;
        EditText clienteDateBirthEditText;
        EditText clienteAddressEditText;
        EditText clienteZipEditText;
        EditText clienteCityEditText;
        EditText clienteProvinceEditText;
        EditText insertTagEditText;
        EditText clienteEtaPresunta;

        TextInputLayout nameTextLayout;
        TextInputLayout etaPresuntaTextLayout;
        Button usePositionButton;
        ImageView addTagButton;
        ImageView calendarImageView;
        LinearLayout tagContainer;
        Switch addToContactsSwitch;

        /// <summary>
        /// Birth date chosen in the picker or loaded when editing. Null means none, and the picker
        /// then opens 30 years before today.
        /// </summary>
        DateTime? DateBirth;


        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Detaches the handler that OnCreate appends, so the view model's delegate no longer
            // points at this finished activity.
            ViewModel.OnGpsServiceDisabled -= DoGpsServiceDisabled;
        }

        protected override void OnCreate(Bundle bundle)
        {
            SetTheme(Resource.Style.AppThemeWithNoBar);
            base.OnCreate(bundle);
            
            activateUIEditMode();

            // The form is inflated into the base page's frameLayout, so the FindViewById calls
            // below find views only after this line.
            LayoutInflater.Inflate(Resource.Layout.create_edit_cliente, frameLayout);

            clienteTypeRadioGroup = FindViewById<RadioGroup>(Resource.Id.addressTypeRadioGroup);
            manRadioButton = FindViewById<RadioButton>(Resource.Id.manRadioButton);
            womanRadioButton = FindViewById<RadioButton>(Resource.Id.womanRadioButton);
            privateRadioButton = FindViewById<RadioButton>(Resource.Id.privateRadioButton);
            companyRadioButton = FindViewById<RadioButton>(Resource.Id.companyRadioButton);
            clienteNameEditText = FindViewById<EditText>(Resource.Id.addressNameEditText);
            clienteSurnameEditText = FindViewById<EditText>(Resource.Id.addressSurnameEditText);
            clientePhoneEditText = FindViewById<EditText>(Resource.Id.addressPhoneEditText);
            clienteMobileEditText = FindViewById<EditText>(Resource.Id.addressMobileEditText);
            clienteEmailEditText = FindViewById<EditText>(Resource.Id.addressEmailEditText);
            clienteDateBirthEditText = FindViewById<EditText>(Resource.Id.addressDateBirthEditText);
            clienteAddressEditText = FindViewById<EditText>(Resource.Id.addressAddressEditText);
            clienteZipEditText = FindViewById<EditText>(Resource.Id.addressZipEditText);
            clienteCityEditText = FindViewById<EditText>(Resource.Id.addressCityEditText);
            clienteProvinceEditText = FindViewById<EditText>(Resource.Id.addressProvinceEditText);
            insertTagEditText = FindViewById<EditText>(Resource.Id.insertTagEditText);
            usePositionButton = FindViewById<Button>(Resource.Id.usePositionButton);
            addToContactsSwitch = FindViewById<Switch>(Resource.Id.addToContacts);
            addTagButton = FindViewById<ImageView>(Resource.Id.addTagButton);
            tagContainer = FindViewById<LinearLayout>(Resource.Id.tagContainer);
            calendarImageView = FindViewById<ImageView>(Resource.Id.calendarImageView);
            clienteEtaPresunta = FindViewById<EditText>(Resource.Id.addressEtaPresunta);
            nameTextLayout = FindViewById<TextInputLayout>(Resource.Id.nameTextLayout);
            etaPresuntaTextLayout = FindViewById<TextInputLayout>(Resource.Id.etaPresuntaTextLayout);

            // Delegate.Combine appends this handler to any already attached, the same effect as
            // +=. OnDestroy removes it again.
            ViewModel.OnGpsServiceDisabled = (Action<IGpsServiceChecker>)Delegate.Combine(ViewModel.OnGpsServiceDisabled, DoGpsServiceDisabled);

            // In EDIT mode the stored birth date seeds DateBirth. The picker then opens on it, and
            // populateCliente writes it back unchanged if it is not picked again.
            if (ViewModel.Parameters.EditMode == EntityEditPageMode.EDIT)
            {
                DateBirth = ViewModel.ClienteItem.DataNascita;
            }

            // Not focusable, so a tap raises the Click handler below instead of the keyboard. The
            // date is set only through the picker.
            clienteDateBirthEditText.Focusable = false;
            clienteDateBirthEditText.Click += (a, c) =>
            {
                // With no birth date yet, the picker starts on today's day and month, 30 years
                // earlier.
                DateTime date = this.DateBirth ?? DateTime.Now.AddYears(-30);

                DatePickerFragment f = DatePickerFragment.NewInstance(delegate (DateTime time)
                {
                    // setDateBirthFromPick also recomputes the age field, unlike setDateBirth,
                    // which is used when loading.
                    setDateBirthFromPick(time);
                }, date);

                f.Show(SupportFragmentManager, "datedialog");
            };

            // The calendar icon opens the same picker as tapping the field.
            calendarImageView.Click += (sender, e) =>
            {
                DateTime date = this.DateBirth ?? DateTime.Now.AddYears(-30);

                DatePickerFragment f = DatePickerFragment.NewInstance(delegate (DateTime time)
                {
                    setDateBirthFromPick(time);
                }, date);

                f.Show(SupportFragmentManager, "datedialog");
            };

            toolbar.InflateMenu(Resource.Menu.eldatia_toolbarmenu);
            toolbar.MenuItemClick += (sender, e) =>
            {
                switch (e.Item.ItemId)
                {
                    case Resource.Id.action_save:
                        // The widgets are copied into ClienteItem before SaveChanges checks and
                        // stores it.
                        populateCliente();
                        // A false result shows the same required-field message under both the name
                        // and the presumed-age fields.
                        if (!ViewModel.SaveChanges())
                        {
                            nameTextLayout.Error = GetString(Resource.String.Settings_ClienteNameRequired_Error);
                            etaPresuntaTextLayout.Error = GetString(Resource.String.Settings_ClienteNameRequired_Error);
                        }
                        break;
                }
            };

            ViewModel.OnSaveClienteSuccess += () =>
            {

                // After a successful save, the contacts insert screen opens prefilled.
                // Concatenation turns a null part into an empty string, so Nome "Anna" with a null
                // Cognome sends "Anna ".
                Android.Content.Intent intent = new Android.Content.Intent(Intent.ActionInsert, Android.Provider.ContactsContract.Contacts.ContentUri);
                intent.PutExtra("name", this.ViewModel.ClienteItem.Nome + " " + this.ViewModel.ClienteItem.Cognome);
                intent.PutExtra("email", ViewModel.ClienteItem.Email);
                intent.PutExtra("phone", ViewModel.ClienteItem.Cellulare);

                this.StartActivityForResult(intent, 1);
            };
            

            addTagButton.Click += (sender, e) =>
            {
                // Empty input is ignored. More than 20 characters shows a five-second warning and
                // keeps the text in the field so it can be shortened.
                if (insertTagEditText.Text.Length > 0)
                {
                    if (insertTagEditText.Text.Length > 20)
                    {
                        ViewModel.OnAlertMessage?.Invoke(GetString(Resource.String.Settings_Tag_Title), GetString(Resource.String.Settings_Tag_TooLongTag), MessageType.warning, TimeSpan.FromSeconds(5), null, null);
                        return;
                    }

                    // The tag is added to the view model and given a chip together, so the two
                    // lists stay in step; OnClick removes it from both.
                    ViewModel.AddTag(insertTagEditText.Text);
                    tagContainer.AddView(addChip(insertTagEditText.Text));
                    hideSoftKeyboard();
                    insertTagEditText.Text = "";
                }
            };

            usePositionButton.Click += (sender, e) =>
            {
                clienteAddressEditText.RequestFocus();
                // Current input is stored in ClienteItem first. A successful reverse geocode calls
                // populateFields, which rewrites every field from ClienteItem and would otherwise
                // drop unsaved typing.
                populateCliente();
                Task.Run(() =>
                {
                    // RunOnUiThread takes an Action, so the async lambda runs fire-and-forget on
                    // the UI thread. The result arrives through OnReverseGeocodeSuccess.
                    RunOnUiThread(async () => { await ViewModel.GetCurrentPositionAndStartReverseGeocode(); });
                });
            };

            // Tags already in the view model, such as those of an edited customer, get chips
            // before any user input.
            foreach (ClienteTag tag in ViewModel.TagsList)
            {
                tagContainer.AddView(addChip(tag.Tag));
            }


            // Fields are prefilled when editing or when a customer was passed in. Otherwise the
            // widgets keep their layout defaults.
            if (ViewModel.Parameters.EditMode == EntityEditPageMode.EDIT || ViewModel.Parameters.Cliente != null)
            {
                populateFields();
            }

            titleToolbar.Text = ViewModel.Parameters.EditMode == EntityEditPageMode.EDIT ? GetString(Resource.String.Settings_ClienteEditTitle) : GetString(Resource.String.Settings_ClienteCreateNew);

            ViewModel.OnReverseGeocodeSuccess += () =>
            {
                // The refresh is posted to the UI thread because widgets may only be changed
                // there. It rewrites all fields, not only the address.
                RunOnUiThread(() => { populateFields(); });
            };

            JustScreen screenUtility = new JustScreen(this);
            screenUtility.SetIconColor(FindViewById<ImageView>(Resource.Id.addressLocationImageView), Resource.Color.VividBlue);
            screenUtility.SetIconColor(calendarImageView, Resource.Color.VividBlue);
            screenUtility.SetIconColor(addTagButton, Resource.Color.VividBlue);
        }

        /// <summary>
        /// Sets both gender buttons explicitly, so one call checks one button and clears the other.
        /// </summary>
        void SetGenreRadioButtons(bool isMale, bool isFemale)
        {
            manRadioButton.Checked = isMale;
            womanRadioButton.Checked = isFemale;
        }



        /// <summary>
        /// Copies ClienteItem into the widgets at load time and after each reverse geocode. Gender
        /// shows as woman unless Sesso equals the localized male string that populateCliente
        /// writes.
        /// </summary>
        void populateFields()
        {
            // prepopulate fields
            if (string.IsNullOrWhiteSpace(ViewModel.ClienteItem.Sesso))
            {
                SetGenreRadioButtons(false, true);
            }
            else
            {
                if (ViewModel.ClienteItem.Sesso.Equals(GetString(Resource.String.Settings_ClienteMale)))
                {
                    SetGenreRadioButtons(true, false);
                }
                else
                {
                    SetGenreRadioButtons(false, true);
                }
            }

            clienteNameEditText.Text = ViewModel.ClienteItem.Nome;
            clienteSurnameEditText.Text = ViewModel.ClienteItem.Cognome;
            clientePhoneEditText.Text = ViewModel.ClienteItem.Telefono;
            clienteMobileEditText.Text = ViewModel.ClienteItem.Cellulare;
            clienteEmailEditText.Text = ViewModel.ClienteItem.Email;
            // The stored presumed birth year is shown as an age: a year 40 below the current one
            // shows 40. A missing year or 0 leaves the field as it is.
            if (ViewModel.ClienteItem.AnnoNascitaPresunto > 0)
            {
                clienteEtaPresunta.Text = (DateTime.Now.Year - ViewModel.ClienteItem.AnnoNascitaPresunto)?.ToString();
            }

            if (ViewModel.ClienteItem.DataNascita != null)
            {
                // Uses setDateBirth rather than setDateBirthFromPick, so loading leaves the age
                // field as derived above.
                setDateBirth(ViewModel.ClienteItem.DataNascita.Value);
            }

            // With no stored type, neither type button is changed.
            if (ViewModel.ClienteItem.TipoCliente != null)
            {
                if (ViewModel.ClienteItem.TipoCliente.Equals(GetString(Resource.String.Settings_ClienteTypeBusiness)))
                {
                    companyRadioButton.Checked = true;
                }
                else
                {
                    privateRadioButton.Checked = true;
                }
            }

            clienteAddressEditText.Text = ViewModel.ClienteItem.Indirizzo;
            clienteZipEditText.Text = ViewModel.ClienteItem.Cap;
            clienteCityEditText.Text = ViewModel.ClienteItem.Citta;
            clienteProvinceEditText.Text = ViewModel.ClienteItem.Provincia;
        }

        /// <summary>
        /// Handles the close icon of tag chips, the only views given this listener here. The chip
        /// leaves the layout, and its text is removed from the view model's tags.
        /// </summary>
        public void OnClick(View sender)
        {
            Google.Android.Material.Chip.Chip chip = (Google.Android.Material.Chip.Chip)sender;
            tagContainer.RemoveView(chip);
            ViewModel.RemoveTag(chip.ChipText);
        }

        Google.Android.Material.Chip.Chip addChip(string text)
        {
            // A themed context gives the chip the Material choice-chip style without an XML
            // layout.
            ContextThemeWrapper w = new ContextThemeWrapper(this, Resource.Style.Widget_MaterialComponents_Chip_Choice);
            Google.Android.Material.Chip.Chip chip = new Google.Android.Material.Chip.Chip(w);
            chip.ChipText = text;
            chip.ChipBackgroundColor = ColorStateList.ValueOf(Color.LightGray);
            chip.SetTextColor(Color.DarkGray);
            chip.CloseIconVisible = true;
            chip.CloseIconTint = ColorStateList.ValueOf(Color.DarkGray);
            chip.SetOnCloseIconClickListener(this);
            LinearLayout.LayoutParams lp = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,ViewGroup.LayoutParams.WrapContent);
            // A 20-pixel right margin separates neighbouring chips.
            lp.SetMargins(0, 0, 20, 0);
            chip.LayoutParameters = lp;

            return chip;
        }


        void setDateBirth(DateTime date)
        {
            // Day, month and four-digit year with slashes, e.g. the 5th of March starts "05/03/".
            clienteDateBirthEditText.Text = date.ToString("dd/MM/yyyy");
            this.DateBirth = date;
        }


        void setDateBirthFromPick(DateTime date)
        {
            setDateBirth(date);
            SetEtaFromBirthDate();
        }


        /// <summary>
        /// The toolbar back arrow and the system back key run the same unsaved-changes check.
        /// </summary>
        protected override void ToolbarNavClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            populateCliente();

            // clienteHash and tagsCount hold values the view model recorded earlier. Comparing
            // them with fresh values after populateCliente detects changes to fields or tags. A
            // difference asks first, and only the confirming action closes.
            if (ViewModel.clienteHash != ViewModel.getClienteHash() || ViewModel.tagsCount != ViewModel.getTagsCount())
            {
                ViewModel.OnDefaultMessage.Invoke(GetString(Resource.String.Settings_Tag_Title), GetString(Resource.String.Settings_ClienteClosingNotSavedChanges), GetString(Resource.String.Settings_CancelChangesQuestion), GetText(Resource.String.close), () =>
                {
                    ViewModel.CloseViewModel();
                }, null);
                return;
            }

            ViewModel.CloseViewModel();
        }

        /// <summary>
        /// base is not called, so the activity closes only through CloseViewModel.
        /// </summary>
        public override void OnBackPressed()
        {
            populateCliente();

            if (ViewModel.clienteHash != ViewModel.getClienteHash() || ViewModel.tagsCount != ViewModel.getTagsCount())
            {
                ViewModel.OnDefaultMessage.Invoke(GetString(Resource.String.Settings_Tag_Title), GetString(Resource.String.Settings_ClienteClosingNotSavedChanges), GetString(Resource.String.Settings_CancelChangesQuestion), GetText(Resource.String.close), () =>
                {
                    ViewModel.CloseViewModel();
                }, null);
                return;
            }

            ViewModel.CloseViewModel();
        }

        /// <summary>
        /// Copies the widgets into ClienteItem. Empty text becomes null, so a cleared field erases
        /// the stored value.
        /// </summary>
        void populateCliente()
        {
            // Gender is always written: an unchecked man button counts as woman.
            ViewModel.ClienteItem.Sesso = manRadioButton.Checked ? GetString(Resource.String.Settings_ClienteMale) : GetString(Resource.String.Settings_ClienteFemale);
            ViewModel.ClienteItem.Nome = clienteNameEditText.Text.Length > 0 ? clienteNameEditText.Text : null;
            ViewModel.ClienteItem.Cognome = clienteSurnameEditText.Text.Length > 0 ? clienteSurnameEditText.Text : null;
            ViewModel.ClienteItem.Telefono = clientePhoneEditText.Text.Length > 0 ? clientePhoneEditText.Text : null;
            ViewModel.ClienteItem.Cellulare = clienteMobileEditText.Text.Length > 0 ? clienteMobileEditText.Text : null;
            ViewModel.ClienteItem.Email = clienteEmailEditText.Text.Length > 0 ? clienteEmailEditText.Text : null;
            ViewModel.ClienteItem.DataNascita = this.DateBirth;

            // Runs before the age is read. When the view model derives an age from the birth date,
            // it overwrites the typed age, so the stored presumed year follows the birth date.
            SetEtaFromBirthDate();
            int presumedAge = 0;
            // The typed age gives the presumed birth year. For example, age 45 in 2025 stores
            // 1980. An empty or non-numeric value or 0 keeps the previous year.
            int.TryParse(clienteEtaPresunta.Text, out presumedAge);
            if(presumedAge != 0)
            {
                ViewModel.ClienteItem.AnnoNascitaPresunto = DateTime.Now.Year - presumedAge;
            }

            // -1 means no button in the group is checked, and TipoCliente then keeps its previous
            // value.
            if (clienteTypeRadioGroup.CheckedRadioButtonId != -1)
            {
                ViewModel.ClienteItem.TipoCliente = privateRadioButton.Checked ? GetString(Resource.String.Settings_ClienteTypePrivate) : GetString(Resource.String.Settings_ClienteTypeBusiness);
            }

            ViewModel.ClienteItem.Indirizzo = clienteAddressEditText.Text.Length > 0 ? clienteAddressEditText.Text : null;
            ViewModel.ClienteItem.Cap = clienteZipEditText.Text.Length > 0 ? clienteZipEditText.Text : null;
            ViewModel.ClienteItem.Citta = clienteCityEditText.Text.Length > 0 ? clienteCityEditText.Text : null;
            ViewModel.ClienteItem.Provincia = clienteProvinceEditText.Text.Length > 0 ? clienteProvinceEditText.Text : null;
            // The switch is copied on every call, but populateFields never sets it, so it starts
            // at its layout default.
            ViewModel.saveToAddressBook = addToContactsSwitch.Checked;
        }

        private void SetEtaFromBirthDate()
        {
            // The view model turns the birth date into an age. A null result leaves the age field
            // untouched.
            int? eta = ViewModel.SetEtaFromBirthDate(this.DateBirth);
            if (eta != null)
            {
                clienteEtaPresunta.Text = eta.ToString();
            }
        }
    }
}
