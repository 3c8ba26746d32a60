/*
 * Shows one appointment read-only: its title, date, start time, place, notes, type and reminder
 * label, plus a strip with the client's initials and name when the appointment has a client.
 * OnCreate inflates the layout into the base page's frame, looks up the views and subscribes
 * UpdateUI to the view model's OnUIUpdate, so the fields are filled whenever the view model
 * signals new data, not at creation. Toolbar and button handlers pass edit and delete requests to
 * the view model. The phone and WhatsApp icons start a call or chat with the client's preferred
 * number.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content.PM;
using Android.Content.Res;
using AndroidX.Core.View;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Config;
using EldaTia.App.Droid.Src.Views;
using EldaTia.App.Droid.Src.Utilities;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "AppuntamentoDetailActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AppuntamentoDetailActivity : BasePageActivity<AppuntamentoDetailViewModel>
    {
        /// <summary>
        /// View references filled once in OnCreate after the layout is inflated; every other method
        /// assumes OnCreate has already run.
        /// </summary>
        IconTextView clientePhoneIcon;
        IconTextView clienteWhatsappIcon;
        TextView clienteInitialsTextView;
        TextView clienteNameTextView;
        RelativeLayout clienteView;
        TextView appuntamentoTitleTextView;
        EditText dateAppuntamentoEditText;
        EditText hourStartEditText;
        EditText appuntamentoPlaceEditText;
        EditText appuntamentoNoteEditText;
        EditText appuntamentoTypeEditText;
        EditText notificaAppuntamentoEditText;
        Button deleteAppuntamentoButton;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The theme must be set before base.OnCreate so the base page's views are created with
            // it.
            SetTheme(Resource.Style.CreateEditViewTheme);
            base.OnCreate(savedInstanceState);

            titleToolbar.Text = GetString(Resource.String.event_detail_page_title);
            // Inflates into frameLayout, which the base page sets up, so the FindViewById lookups
            // below only succeed after this call.
            LayoutInflater.Inflate(Resource.Layout.activity_appuntamento_detail, frameLayout);

            clienteInitialsTextView = FindViewById<TextView>(Resource.Id.clientInitial);
            clienteNameTextView = FindViewById<TextView>(Resource.Id.clientName);
            appuntamentoTitleTextView = FindViewById<TextView>(Resource.Id.appuntamento_title_editext);
            dateAppuntamentoEditText = FindViewById<EditText>(Resource.Id.dateAppuntamentoEditText);
            hourStartEditText = FindViewById<EditText>(Resource.Id.hourStartAppuntamentoEditText);
            appuntamentoPlaceEditText = FindViewById<EditText>(Resource.Id.placeAppuntamentoEditText);
            appuntamentoNoteEditText = FindViewById<EditText>(Resource.Id.noteAppuntamentoEditText);
            appuntamentoTypeEditText = FindViewById<EditText>(Resource.Id.typeAppuntamentoEditText);
            notificaAppuntamentoEditText = FindViewById<EditText>(Resource.Id.notificaAppuntamentoEditText);
            deleteAppuntamentoButton = FindViewById<Button>(Resource.Id.deleteAppuntamentoButton);

            clientePhoneIcon = FindViewById<IconTextView>(Resource.Id.client_phone_icon);
            clienteWhatsappIcon = FindViewById<IconTextView>(Resource.Id.client_wa_icon);
            clienteView = FindViewById<RelativeLayout>(Resource.Id.clientContainerView);

            SetEditableView();
            ViewModel.OnUIUpdate += UpdateUI;
        }

        private void UpdateUI()
        {
            // Runs on each OnUIUpdate and overwrites every field from the view model's current
            // state, so repeated calls are harmless.
            appuntamentoTitleTextView.Text = this.ViewModel.AppuntamentoItem.Titolo;

            // Cliente info
            if (ViewModel.AppuntamentoItem.ClienteAppuntamento == null)
            {
                // With no client the strip is faded out and its text views keep whatever they held
                // before.
                hideView(clienteView);
            }
            else
            {
                showView(clienteView);
                clienteInitialsTextView.Text = StringHelper.GetClienteInitials(ViewModel.AppuntamentoItem.ClienteAppuntamento.Nome, ViewModel.AppuntamentoItem.ClienteAppuntamento.Cognome);
                clienteNameTextView.Text = $"{ViewModel.AppuntamentoItem.ClienteAppuntamento.Nome} {ViewModel.AppuntamentoItem.ClienteAppuntamento.Cognome}";
                // Tap handlers are wired only when a client exists, since both of them read the
                // client's numbers.
                SetClientGesture();
            }

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                // The tint is derived from the initials text, so a given set of initials always
                // gets the same color. On the no-client path this uses the old text.
                ViewCompat.SetBackgroundTintList(clienteInitialsTextView, ColorStateList.ValueOf(ColorHelper.GetColorForText(clienteInitialsTextView.Text)));
            }
            // Info
            dateAppuntamentoEditText.Text = this.ViewModel.AppuntamentoItem.DataOraInizio.HasValue ? this.ViewModel.AppuntamentoItem.DataOraInizio.Value.ToString("d/MM/yyyy") : null;
            // Both date and time come from the same DataOraInizio. The "/" in the date format is
            // the culture's date separator, and a missing start leaves both fields empty.
            hourStartEditText.Text = this.ViewModel.AppuntamentoItem.DataOraInizio.HasValue ? this.ViewModel.AppuntamentoItem.DataOraInizio.Value.ToString("HH:mm") : null;
            appuntamentoPlaceEditText.Text = this.ViewModel.AppuntamentoItem.Luogo;
            appuntamentoNoteEditText.Text = this.ViewModel.AppuntamentoItem.Note;
            // A null description becomes an empty string, so an earlier value is cleared.
            appuntamentoTypeEditText.Text = ViewModel.TipologiaAppuntamento.Descrizione ?? String.Empty;
            // Notification Reminder
            if (ViewModel.ReminderNotifica.HasValue)
            {
                // Reminder values and their labels are parallel lists matched by position. A value
                // that is not in the list leaves the field text unchanged.
                var indexOfReminderNotification = CreateEditAppuntamentoViewModel.NotificationReminderValues.IndexOf(ViewModel.ReminderNotifica.Value);
                if (indexOfReminderNotification != -1)
                {
                    notificaAppuntamentoEditText.Text = LanguageKeys.AppointmentReminderValuesList[indexOfReminderNotification];
                }
            }


        }

        private void SetClientGesture()
        {
            // Runs when either number is present. The handlers later pass both numbers to
            // preferredNumber, which chooses between them.
            if (ViewModel.AppuntamentoItem.ClienteAppuntamento?.Cellulare != null || ViewModel.AppuntamentoItem.ClienteAppuntamento?.Telefono != null)
            {
                // UpdateUI may run many times, so each handler is removed before it is added
                // again. This keeps one tap from starting several calls or chats.
                clientePhoneIcon.Click -= ClientePhoneIcon_Click;
                clientePhoneIcon.Click += ClientePhoneIcon_Click;

                clienteWhatsappIcon.Click -= ClienteWhatsappIcon_Click;
                clienteWhatsappIcon.Click += ClienteWhatsappIcon_Click;
            }
        }

        private void ClienteWhatsappIcon_Click(object sender, EventArgs e)
        {
            Src.Utilities.Utilities.tryStartWhatsAppChat(this, Src.Utilities.Utilities.preferredNumber(ViewModel.AppuntamentoItem.ClienteAppuntamento?.Cellulare, ViewModel.AppuntamentoItem.ClienteAppuntamento?.Telefono));
        }

        private void ClientePhoneIcon_Click(object sender, EventArgs e)
        {
            Src.Utilities.Utilities.startPhoneCall(this, Src.Utilities.Utilities.preferredNumber(ViewModel.AppuntamentoItem.ClienteAppuntamento?.Cellulare, ViewModel.AppuntamentoItem.ClienteAppuntamento?.Telefono));
        }

        private void SetEditableView()
        {
            // Wired once from OnCreate. Only the toolbar's edit item is handled; other menu ids
            // fall through the switch with no effect.
            deleteAppuntamentoButton.Click += DeleteAppuntamentoButton_Click;

            toolbar.InflateMenu(Resource.Menu.DetailAppuntamento);
            toolbar.MenuItemClick += Toolbar_MenuItemClick;
        }

        private void Toolbar_MenuItemClick(object sender, Toolbar.MenuItemClickEventArgs e)
        {
            switch (e.Item.ItemId)
            {
                case Resource.Id.action_edit_app:
                    ViewModel.GoToAppuntamentoEditPage();
                    break;

            }
        }

        private void DeleteAppuntamentoButton_Click(object sender, EventArgs e)
        {
            // Opens a confirmation dialog through the view model. HandleRemoveAppuntamento is the
            // confirm action, and no cancel action is given.
            ViewModel.OnDefaultMessage(
                GetString(Resource.String.delete_app_title_confirm),
                GetString(Resource.String.delete_app_message_confirm),
                GetString(Resource.String.general_confirm_button_label),
                GetText(Resource.String.general_cancel_button_label),
                ViewModel.HandleRemoveAppuntamento
            );
        }
    }
}
