/*
 * Shows a parent client's header, with an initials badge and full name, above a ViewPager of
 * relation pages built from AddRelationsViewModel. OnCreate fills the header from ClientePadreItem
 * and attaches an AddRelazioniPagerAdapter that shares the same view model. The view model's
 * OnUIUpdate event, and its OnSearchContactsEnded event while the activity is resumed, trigger
 * reloads of the adapter's contact and participant lists.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Core.View;
using AndroidX.ViewPager.Widget;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Adapter;
using EldaTia.App.Droid.Src.Utilities;
using EldaTia.App.Droid.Src.Views;
using Google.Android.Material.Tabs;
using Android.Content.PM;
using Android.Content.Res;
using Android.Content;

namespace EldaTia.App.Droid.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class AddRelationsActivity : BasePageActivity<AddRelationsViewModel>
    {
        private IconTextView clientePhoneIcon;
        private IconTextView clienteWhatsappIcon;
        TextView textInitialsTextView;
        TextView padreNameTextView;
        ViewPager viewPager;
        TabLayout tabLayout;
        AddRelazioniPagerAdapter relazioniPagerAdapter;

        protected override void OnCreate(Bundle? bundle)
        {
            base.OnCreate(bundle);

            activateUIEditMode();
            titleToolbar.Text = GetString(Resource.String.title_view_all_relations);

            // The header is inflated into the inherited frameLayout first, because the
            // FindViewById lookups below depend on its views.
            LayoutInflater.Inflate(Resource.Layout.edit_cliente_header_details, frameLayout);

            textInitialsTextView = FindViewById<TextView>(Resource.Id.textInitialsTextView);
            padreNameTextView = FindViewById<TextView>(Resource.Id.padreNameTextView);
            viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
            tabLayout = FindViewById<TabLayout>(Resource.Id.tablayout);

            clientePhoneIcon = FindViewById<IconTextView>(Resource.Id.cliente_phone_number);
            clienteWhatsappIcon = FindViewById<IconTextView>(Resource.Id.cliente_whatsapp_number);
            // The header layout has phone and WhatsApp icons, and this screen hides both.
            clientePhoneIcon.Visibility = Android.Views.ViewStates.Gone;
            clienteWhatsappIcon.Visibility = Android.Views.ViewStates.Gone;

            textInitialsTextView.Text = StringHelper.GetClienteInitials(ViewModel.ClientePadreItem.Nome, ViewModel.ClientePadreItem.Cognome);

            // The badge tint is computed from the initials text, so it must follow the assignment
            // above. Devices older than Lollipop keep the layout's own background.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                ViewCompat.SetBackgroundTintList(textInitialsTextView, ColorStateList.ValueOf(ColorHelper.GetColorForText(textInitialsTextView.Text)));
            }

            padreNameTextView.Text = $"{ViewModel.ClientePadreItem.Nome} {ViewModel.ClientePadreItem.Cognome}";

            relazioniPagerAdapter = new AddRelazioniPagerAdapter(this, ViewModel);

            viewPager.Adapter = relazioniPagerAdapter;

            // With no PartyItem the tab strip is hidden, but the pager still shows the adapter's
            // pages.
            if (ViewModel.Parameters.PartyItem != null)
            {
                tabLayout.SetupWithViewPager(viewPager);
            }
            else
            {
                tabLayout.Visibility = Android.Views.ViewStates.Gone;
            }
            // Subscribes first, then calls once so the lists are filled on creation.
            ViewModel.OnUIUpdate += RefreshUI;
            RefreshUI();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Added here and removed in OnPause, so search results reload the contacts list only
            // while the screen is resumed. Keeping the pair symmetric avoids attaching the handler
            // twice.
            this.ViewModel.OnSearchContactsEnded += relazioniPagerAdapter.reloadContactsAdapterList;

        }

        protected override void OnPause()
        {
            base.OnPause();
            this.ViewModel.OnSearchContactsEnded -= relazioniPagerAdapter.reloadContactsAdapterList;
        }

        private void RefreshUI()
        {
            // RunOnUiThread lets RefreshUI be raised through OnUIUpdate from a non-UI thread.
            RunOnUiThread(() =>
            {
                relazioniPagerAdapter.reloadContactsAdapterList();
                relazioniPagerAdapter.reloadPartecipantiAdapterList();
            });
        }
    }
}
