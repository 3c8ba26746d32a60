/*
 * Lists recruitments, opens a recruitment's documents grid on tap, and shows a placeholder when
 * the list is empty. Two toolbar buttons either show an info dialog (index 0) or open the page for
 * entering a new recruitment (index 1). While the screen is resumed it listens to the view model's
 * OnAppNeedToSync event. When enabled, a sync menu item is shown that calls SyncPrevData; when
 * disabled, the item is hidden and, after the first resume, the recruitments are reloaded.
 * ReloadTable updates the placeholder and the adapter from the view model's list.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Views;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "Reclutamenti")]
    public class RecruitamentsActivity : BasePageActivity<RecruitmentsViewModel>
    {
        ListView listView;
        RecruitmentsAdapter adapterList;
        View contentNotFoundView;
        TextView titleNotFoundLabel;
        TextView textNotFoundLabel;

        /// <summary>
        /// Becomes true only after the first OnResume has run ReloadTable, so ShowSyncButton does
        /// not call LoadRecruitments before the list is first shown.
        /// </summary>
        bool _isInit;
        FloatingActionButton fabButtonSimple;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            LayoutInflater.Inflate(Resource.Layout.RecruitmentsLayout, frameLayout);
            _isInit = false;

            titleToolbar.Text = GetString(Resource.String.Recruitment_RecruitmentCRUDTitle);

            contentNotFoundView = FindViewById<RelativeLayout>(Resource.Id.contentNotFoundView);
            titleNotFoundLabel = FindViewById<TextView>(Resource.Id.labelEventiNonTrovati);
            textNotFoundLabel = FindViewById<TextView>(Resource.Id.labelTextEventiNonTrovati);
            fabButtonSimple = FindViewById<FloatingActionButton>(Resource.Id.fabButtonSimple);
            listView = FindViewById<ListView>(Resource.Id.ListViewEventi);
            adapterList = new RecruitmentsAdapter(this, ViewModel.RecruitmentItems);

            listView.Adapter = adapterList;
            listView.ItemClick += (sender, e) =>
            {
                HandleItemSelected(adapterList[e.Position]);
            };

            // The order of addActionButton calls sets the indexes 0 and 1 that SelectActionButton
            // handles.
            addActionButton(Resource.Drawable.i_cs_help_report_small, GetText(Resource.String.Recruitment_RecruitmentNotFoundRecruitmetDesc));
            addActionButton(Resource.Drawable.i_cs_add_square, GetText(Resource.String.Recruitment_RecruitmentNotFoundButtonDesc));

            initFab(bundle);

            // The simple floating button from the layout stays hidden on this screen.
            fabButtonSimple.Visibility = ViewStates.Gone;
        }

        protected override void OnResume()
        {
            // Subscribed before base.OnResume and removed in OnPause, so the handler is attached
            // only once per resume.
            ViewModel.OnAppNeedToSync += ShowSyncButton;
            base.OnResume();
            ReloadTable();
            _isInit = true;
        }

        protected override void OnPause()
        {
            base.OnPause();
            ViewModel.OnAppNeedToSync -= ShowSyncButton;
        }

        protected override void SelectActionButton(int position)
        {
            base.SelectActionButton(position);
            switch (position)
            {
                case 0:
                    {
                        AlertDialog.Builder alert = new AlertDialog.Builder(this, Resource.Style.Theme_DCDAppBarOverlay);
                        alert.SetTitle(GetString(Resource.String.Recruitment_RecruitmentInfoMessage));
                        // The dialog body is a separate info layout inflated with no parent, and
                        // its OK button only closes it.
                        alert.SetView(LayoutInflater.Inflate(Resource.Layout.RecruitmentInfoLayout, null));
                        alert.SetPositiveButton(GetString(Resource.String.Common_alertOk), (senderAlert, args) => { });
                        RunOnUiThread(() =>
                        {
                            alert.Show();
                        });
                        break;
                    }
                case 1:
                    {
                        ViewModel.GoToRecruitmenDataPage();
                        break;
                    }
            }
        }

        void ShowSyncButton(bool enabled)
        {
            if (enabled)
            {
                if (isExistItemMenu(Resource.Id.actionRecruiment))
                {
                    showItemMenu(Resource.Id.actionRecruiment);
                }
                else
                {
                    createMenu(Resource.Menu.RecruitmentSyncMenu);
                }
            }
            else
            {
                // When the sync need ends, the menu item is hidden and the list is reloaded, but
                // only after initialization.
                hideItemMenu(Resource.Id.actionRecruiment);

                if (_isInit)
                {
                    ViewModel.LoadRecruitments();
                }
            }
        }

        protected override void SelectItemMenu(AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {

            base.SelectItemMenu(e);
            var idItem = e.Item.ItemId;

            if (idItem == Resource.Id.actionRecruiment)
            {
                ViewModel.SyncPrevData(false);
            }

        }

        /// <summary>
        /// A count of zero fills the placeholder texts and shows it; any items hide it.
        /// </summary>
        void SetPageLayout()
        {
            if (ViewModel.RecruitmentItems.Count > 0)
            {
                contentNotFoundView.Visibility = ViewStates.Gone;
            }
            else
            {
                titleNotFoundLabel.Text = GetString(Resource.String.Recruitment_RecruitmentNotFoundTitle);
                textNotFoundLabel.Text = GetString(Resource.String.Recruitment_RecruitmentNotFoundText);

                contentNotFoundView.Visibility = ViewStates.Visible;
            }
        }

        void HandleItemSelected(Reclutamento item)
        {
            ViewModel.GoToRecruitmenDocumentsGridPage(item);
        }

        /// <summary>
        /// The placeholder is updated first, then the adapter is pointed at the current list and
        /// notified.
        /// </summary>
        protected override void ReloadTable()
        {
            SetPageLayout();
            adapterList.items = ViewModel.RecruitmentItems;
            adapterList.NotifyDataSetChanged();
        }

        /// <summary>
        /// After the base update, the view model is asked to Refresh.
        /// </summary>
        public override void UIUpdate()
        {
            base.UIUpdate();
            ViewModel.Refresh();
        }
    }
}
