/*
 * Shows one client's details: a header with initials and full name, a tabbed pager, four contact
 * icons, a toolbar edit item and four action buttons. OnCreate wires the views, the pager adapter,
 * the menu and the buttons, but the client data itself is only drawn when the view model raises
 * OnUIUpdate. UpdateUI then refreshes the header, tells the adapter to reload, and calls setIcons
 * to enable or grey out each contact icon. Each enabled icon starts an external action through
 * Utilities and then records a matching note with ViewModel.AddNote.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.View;
using AndroidX.ViewPager.Widget;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Droid.Adapter;
using EldaTia.App.Droid.Src.Utilities;
using EldaTia.App.Droid.Src.Views;
using EldaTia.App.Core.ViewModels;
using Google.Android.Material.Tabs;
using System;

namespace EldaTia.App.Droid.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class ClienteDetailActivity : BasePageActivity<ClienteDetailViewModel>
    {
        /// <summary>
        /// View references are looked up once in OnCreate and reused by UpdateUI and setIcons on
        /// every refresh.
        /// </summary>
        TextView clienteTextInitials;
        TextView clienteNameTextView;
        TabLayout clienteTabLayout;
        ViewPager clienteViewPager;
        IconTextView smsIcon;
        IconTextView phoneIcon;
        IconTextView whatsappIcon;
        IconTextView emailIcon;

        /// <summary>
        /// Built over the same view model as the activity, so NotifyDataSetChanged in UpdateUI is
        /// enough to make the tabs re-read client data.
        /// </summary>
        ClienteDetailPagerAdapter viewPagerAdapter;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The page layout must be inflated into the base frame before the FindViewById calls
            // below, or they would find no views and return null.
            LayoutInflater.Inflate(Resource.Layout.cliente_detail_page, frameLayout);

            clienteTextInitials = FindViewById<TextView>(Resource.Id.clienteInitialsTextView);
            clienteNameTextView = FindViewById<TextView>(Resource.Id.clienteNameTextView);
            clienteTabLayout = FindViewById<TabLayout>(Resource.Id.clienteTabLayout);
            clienteViewPager = FindViewById<ViewPager>(Resource.Id.clienteViewPager);
            smsIcon = FindViewById<IconTextView>(Resource.Id.smsIcon);
            phoneIcon = FindViewById<IconTextView>(Resource.Id.phoneIcon);
            whatsappIcon = FindViewById<IconTextView>(Resource.Id.whatsappIcon);
            emailIcon = FindViewById<IconTextView>(Resource.Id.emailIcon);

            viewPagerAdapter = new ClienteDetailPagerAdapter(this, ViewModel);
            clienteViewPager.Adapter = viewPagerAdapter;
            // Called after the adapter is assigned so the tabs are created from the adapter's
            // pages.
            clienteTabLayout.SetupWithViewPager(clienteViewPager);


            toolbar.InflateMenu(Resource.Menu.clienti_page_menu);
            // Only the edit item is handled; taps on any other menu item are ignored.
            toolbar.MenuItemClick += (sender, e) =>
            {
                var itemId = e.Item.ItemId;
                if (itemId == Resource.Id.clienti_menu_modifica)
                    ViewModel.goToClienteEditPage();
            };


            // Header, pager contents and icon states are filled only in UpdateUI, so nothing
            // client-specific is shown until the view model raises this event.
            ViewModel.OnUIUpdate += UpdateUI;

            // The order of these four calls must match the cases in SelectActionButton (0
            // relation, 1 remove, 2 appointment, 3 note).
            addActionButton(Resource.Drawable.ic_person_add_black_24dp, GetString(Resource.String.action_add_relazioneparentela));
            addActionButton(Resource.Drawable.ic_delete_black_24dp, GetString(Resource.String.action_remove_cliente));
            addActionButton(Resource.Drawable.ic_date_range_black_24dp, GetString(Resource.String.action_add_appuntamento));
            addActionButton(Resource.Drawable.ic_note_add_black_24dp, GetString(Resource.String.action_add_nota));


            initFab(bundle);
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        void UpdateUI()
        {
            // The work is posted to the UI thread so that OnUIUpdate can be raised from any thread
            // without touching views off it.
            RunOnUiThread(() =>
            {
                clienteTextInitials.Text = StringHelper.GetClienteInitials(ViewModel.ClienteItem.Nome, ViewModel.ClienteItem.Cognome);
                // The tint is computed from the initials text set on the previous line, so these
                // two statements must stay in this order.
                ViewCompat.SetBackgroundTintList(clienteTextInitials, ColorStateList.ValueOf(ColorHelper.GetColorForText(clienteTextInitials.Text)));
                clienteNameTextView.Text = ViewModel.ClienteItem.Nome + " " + ViewModel.ClienteItem.Cognome;
                viewPagerAdapter.NotifyDataSetChanged();
                setIcons();
            });
        }

        /// <summary>
        /// Enabled icons get their click handler; disabled ones are greyed and get no handler from
        /// this method. Removing before adding keeps exactly one subscription even though UpdateUI
        /// may run many times.
        /// </summary>
        void setIcons()
        {
            // Phone and WhatsApp need either number, SMS needs the mobile, email needs an address.
            // For example, with only Telefono set, phone and WhatsApp are active while SMS is
            // greyed.
            if (!String.IsNullOrEmpty(ViewModel.ClienteItem.Cellulare) || !String.IsNullOrEmpty(ViewModel.ClienteItem.Telefono))
            {
                phoneIcon.Click -= phoneClick;
                phoneIcon.Click += phoneClick;
                whatsappIcon.Click -= whatsappClick;
                whatsappIcon.Click += whatsappClick;
            }
            else
            {
                phoneIcon.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.gray_dark)));
                whatsappIcon.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.gray_dark)));
            }

            if (!String.IsNullOrEmpty(ViewModel.ClienteItem.Email))
            {
                emailIcon.Click -= emailClick;
                emailIcon.Click += emailClick;
            }
            else emailIcon.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.gray_dark)));

            if (!String.IsNullOrEmpty(ViewModel.ClienteItem.Cellulare))
            {
                smsIcon.Click -= smsClick;
                smsIcon.Click += smsClick;
            }
            else smsIcon.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.gray_dark)));
        }

        void whatsappClick(object sender, EventArgs e)
        {
            // The mobile number is used first and the landline only when the mobile is null or empty.
            Utilities.tryStartWhatsAppChat(this, Utilities.preferredNumber(ViewModel.ClienteItem.Cellulare, ViewModel.ClienteItem.Telefono));
            // The note is recorded right after the chat is started, using the WhatsApp-specific
            // text.
            ViewModel.AddNote(GetString(Resource.String.action_finish_whatsapp), false);
        }

        void phoneClick(object sender, EventArgs e)
        {
            // Uses the same mobile-first choice of number as whatsappClick.
            Utilities.startPhoneCall(this, Utilities.preferredNumber(ViewModel.ClienteItem.Cellulare, ViewModel.ClienteItem.Telefono));
            ViewModel.AddNote(GetString(Resource.String.action_finish_telefonata), false);
        }

        void smsClick(object sender, EventArgs e)
        {
            // Only the mobile number is used, matching the SMS check in setIcons.
            Utilities.sendSMS(this, ViewModel.ClienteItem.Cellulare);
            ViewModel.AddNote(GetString(Resource.String.action_finish_sms), false);
        }

        void emailClick(object sender, EventArgs e)
        {
            Utilities.sendEmail(this, ViewModel.ClienteItem.Email);
            ViewModel.AddNote(GetString(Resource.String.action_finish_email), false);
        }

        /// <summary>
        /// Positions follow the order in which OnCreate adds the buttons; any other position does
        /// nothing.
        /// </summary>
        protected override void SelectActionButton(int position)
        {
            switch (position)
            {
                case 0:
                    ViewModel.HandleAddRelation();
                    break;
                case 1:
                    ViewModel.CheckCanDelete();
                    break;
                case 2:
                    ViewModel.GoToCreateNewAppointmentPage();
                    break;
                case 3:
                    ViewModel.GoToCreateNewNotePage();
                    break;
            }
        }
    }
}
