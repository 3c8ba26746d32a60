/*
 * Shows a searchable list of surveys backed by the view model's Survey collection, and opens a
 * survey's detail when a row is tapped. OnCreate inflates the layout, shows a loading indicator,
 * wires views and handlers, then loads the surveys on a background task. From that task it toggles
 * the empty-list panel and refreshes the adapter through RunOnUiThread. Search text is lowercased
 * and handed to the adapter, and clearing the text also hides the delete icon and asks the adapter
 * to rebuild its list.
 */
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Text;
using Android.App;
using System.Threading.Tasks;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Config;
using MvvmCross.Commands;
using Android.Webkit;
using EldaTia.App.Droid.Src.Utilities;

namespace EldaTia.App.Droid.Activities
{
	[Activity(Label = "SurveyAdminActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class SurveyAdminActivity : BasePageActivity<SurveyAdminViewModel>
	{
		private ListView listSurvey;
        private EditText inputSearch;
        private ImageView imageViewDelete;
		private RelativeLayout layListaVuota;
		private TextView txtListaVuota;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			SetTheme(Resource.Style.AppThemeBlueSpinner);
			base.OnCreate(savedInstanceState);

			LayoutInflater.Inflate(Resource.Layout.surveyadmin_activity, frameLayout);
            ShowUILoadingIndicator();

            InitializeUI();
			SetHandlers();

			// Loading runs off the UI thread so the indicator can appear, and every view change
			// made from inside it is posted back with RunOnUiThread.
			Task.Run(() => {
				try {
					ViewModel.LoadSurvey.Execute();
					SetVisibility();
					ViewModel_OnUIUpdate();
				} finally {
					// The finally block hides the indicator even when LoadSurvey throws.
					HideUILoadingIndicator();
                }
			});
		}

		private void SetVisibility()
		{
			RunOnUiThread(() => {
                // The empty panel is shown only when Survey holds zero items after the initial
                // load.
                if (ViewModel.Survey.Count == 0) {
                    showView(layListaVuota);
                } else {
                    hideView(layListaVuota);
                }
            });
		}

		private void InitializeUI()
		{
			titleToolbar.Text = ViewModel.TextSource.GetText("Title");
			titleToolbar.TextSize = 18;
			listSurvey = FindViewById<ListView>(Resource.Id.SurveyAdminList);
			// The adapter wraps ViewModel.Survey, and every handler below casts Adapter back to
			// SurveyAdminAdapter, so a different adapter type would make those casts yield null.
			listSurvey.Adapter = new SurveyAdminAdapter(this, ViewModel.Survey);
			inputSearch = FindViewById<EditText>(Resource.Id.inputSearch);
            imageViewDelete = FindViewById<ImageView>(Resource.Id.deleteSearch);

			layListaVuota = FindViewById<RelativeLayout>(Resource.Id.layEmptyDestinatariAssociatiModal);
			txtListaVuota = FindViewById<TextView>(Resource.Id.lblEmptyDestinatariAssociati);
			txtListaVuota.Text = ViewModel.TextSource.GetText("EmptyList");
		}

		private void SetHandlers()
		{
            inputSearch.TextChanged += InputSearch_TextChanged;
            imageViewDelete.Click += DeleteSearch_Click;

			// Removing before adding keeps exactly one subscription if SetHandlers runs more than
			// once.
			listSurvey.ItemClick -= OnListItemClick;
			listSurvey.ItemClick += OnListItemClick;

            (listSurvey.Adapter as SurveyAdminAdapter).OnRefreshList += RefreshList;

			ViewModel.OnUIUpdate += ViewModel_OnUIUpdate;
		}

		private void ViewModel_OnUIUpdate()
		{
			RunOnUiThread(() => {
				(listSurvey.Adapter as SurveyAdminAdapter).NotifyDataSetChanged();
            });
		}

		/// <summary>
		/// Raised by the adapter's OnRefreshList, this calls NotifyDataSetChanged directly, without
		/// the RunOnUiThread wrapper used in ViewModel_OnUIUpdate.
		/// </summary>
		private void RefreshList()
		{
			(listSurvey.Adapter as SurveyAdminAdapter).NotifyDataSetChanged();
        }

		private void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			var position = e.Position;
            var adapter = listSurvey.Adapter as SurveyAdminAdapter;
            // The tapped item is read from the adapter by position rather than from
            // ViewModel.Survey.
            var item = adapter[position];

			ViewModel.ShowDettaglioSurvey.Execute(item);
		}

        private void DeleteSearch_Click(object sender, System.EventArgs e)
        {
			// Clearing the text raises TextChanged with an empty value, which hides this icon and
			// refreshes the list through InputSearch_TextChanged.
			inputSearch.Text = "";
			hideSoftKeyboard();
        }

        private void InputSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            var adapter = listSurvey.Adapter as SurveyAdminAdapter;
			// The text is null when e.Text is null, and it is passed to Search unchanged in that
			// case.
			string text = e.Text?.ToString().ToLower();
			adapter.Search(text);

			if (!string.IsNullOrEmpty(text)) {
                showView(imageViewDelete);
            } else {
                hideView(imageViewDelete);
				// On an empty query, Search runs first and RefreshList runs after it.
				adapter.RefreshList();
            }
        }

		protected override void OnResume()
		{
			base.OnResume();
			RunOnUiThread(() => {
				ViewModel.CheckConnectivity.Execute();
			});
		}
	}
}
