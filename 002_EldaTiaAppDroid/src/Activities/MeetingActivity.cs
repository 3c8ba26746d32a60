/*
 * Shows the list of meetings with a text search, an empty-list panel and one floating button for a
 * new meeting. OnCreate puts the layout in the base frame and finds the views. It sets a
 * MeetingAdapter over ViewModel.Meetings and wires the handlers. Then it runs LoadMeetings on a
 * background task and updates the empty panel and the list on the UI thread. Tapping an openable
 * meeting opens it, a long tap edits it, and the button starts a new one. View model events and
 * the adapter's OnRefreshList both come back through RefreshList, which redraws the adapter on the
 * UI thread.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using EldaTia.App.Core.ViewModels;
using System;
using System.Threading.Tasks;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = nameof(MeetingActivity), ScreenOrientation = ScreenOrientation.Portrait)]
    public class MeetingActivity : BasePageActivity<MeetingViewModel>
    {
        private ListView listMeetings;
        private EditText txtSearch;
        private ImageView imgDelSearch;
        private RelativeLayout layListEmpty;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            SetTheme(Resource.Style.AppThemeAdmin);
            base.OnCreate(savedInstanceState);
            LayoutInflater.Inflate(Resource.Layout.activity_meetings, frameLayout);
            ShowUILoadingIndicator();
            InitializeUI(savedInstanceState);
            SetHandlers();

            // Runs off the UI thread, so SetVisibility and RefreshList post their view work
            // through RunOnUiThread. The finally block hides the loading indicator even if
            // LoadMeetings throws.
            Task.Run(() =>
            {
                try
                {
                    ViewModel.LoadMeetings.Execute();
                    SetVisibility();
                    RefreshList();
                }
                finally
                {
                    HideUILoadingIndicator();
                }
            });
        }
        
        /// <summary>
        /// Builds the new-meeting action button; InitializeUI calls it.
        /// </summary>
        private void AddFabButton(Bundle bundle)
        {
            addActionButton(Resource.Drawable.plus, GetString(Resource.String.mtg_fab_nuovo_meeting));
            initFab(bundle);
        }

        private void RefreshList()
        {
            RunOnUiThread(() =>
            {
                ((listMeetings.Adapter as MeetingAdapter)).NotifyDataSetChanged();
            });
        }

        private void SetVisibility()
        {
            RunOnUiThread(() =>
            {
                // With zero meetings the empty-list panel is shown in place of the list; any other
                // count hides it.
                if (ViewModel.Meetings.Count == 0)
                {
                    showView(layListEmpty);
                    return;
                }

                hideView(layListEmpty);
            });
        }

        /// <summary>
        /// Needs InitializeUI to have run first, because every handler here uses the fields and the
        /// adapter set up there.
        /// </summary>
        private void SetHandlers()
        {
            txtSearch.TextChanged += InputSearch_TextChanged;
            imgDelSearch.Click += DeleteSearch_Click;
            // Removing the handler before adding it means the same handler is never attached twice
            // to ItemClick.
            listMeetings.ItemClick -= OnListItemClick;
            listMeetings.ItemClick += OnListItemClick;
            listMeetings.ItemLongClick += (sender, e) => ViewModel.EditMeetingDetail.Execute((listMeetings.Adapter as MeetingAdapter)[e.Position]);

            (listMeetings.Adapter as MeetingAdapter).OnRefreshList += RefreshList;
            ViewModel.OnUIUpdate += ViewModel_OnUIUpdate;
            ViewModel.OpenWebView += TryOpenWebView;
        }
        
        private void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var index = e.Position;
            var adapter = listMeetings.Adapter as MeetingAdapter;
            var item = adapter[index];
            // Items that are not openable ignore the tap, though a long tap can still edit them.
            if (item.IsOpenableMeeting)
            {
                ViewModel.OpenMeeting.Execute(item);
            }
        }

        private void ViewModel_OnUIUpdate()
        {
            RefreshList();
        }

        private void DeleteSearch_Click(object sender, EventArgs e)
        {
            // Setting an empty text fires InputSearch_TextChanged, which hides this icon and
            // refreshes the adapter.
            txtSearch.Text = "";
            hideSoftKeyboard();
        }
        
        /// <summary>
        /// The lowercased query goes to the adapter's Search on every change. For example, typing
        /// "Abc" passes "abc" and shows the clear icon. An empty or null text still reaches Search,
        /// then hides the icon and calls the adapter's RefreshList.
        /// </summary>
        private void InputSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            var adapter = listMeetings.Adapter as MeetingAdapter;
            var text = e.Text?.ToString().ToLower();
            adapter.Search(text);

            if (!String.IsNullOrEmpty(text))
            {
                showView(imgDelSearch);
                return;
            }

            hideView(imgDelSearch);
            adapter.RefreshList();
        }

        private void InitializeUI(Bundle bundle)
        {
            titleToolbar.Text = GetString(Resource.String.view_title_meeting);
            titleToolbar.TextSize = 18;    
            listMeetings = FindViewById<ListView>(Resource.Id.list_mtg);
            // The adapter gets ViewModel.Meetings itself, so the loads and updates that
            // RefreshList redraws come from that collection.
            listMeetings.Adapter = new MeetingAdapter(this, ViewModel.Meetings);
            txtSearch = FindViewById<EditText>(Resource.Id.txt_Search);
            imgDelSearch = FindViewById<ImageView>(Resource.Id.img_del_search);
            layListEmpty = FindViewById<RelativeLayout>(Resource.Id.lay_list_empty);
            AddFabButton(bundle);
        }

        /// <summary>
        /// Position 0 is the single button that AddFabButton adds.
        /// </summary>
        protected override void SelectActionButton(int position)
        {
            switch (position)
            {
                case 0:
                    ViewModel.NewMeetingDetail.Execute();
                    break;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Checks connectivity on each resume, not just when the activity is first created.
            RunOnUiThread(() =>
            {
                ViewModel.CheckConnectivity.Execute();
            });
        }
    }
}
