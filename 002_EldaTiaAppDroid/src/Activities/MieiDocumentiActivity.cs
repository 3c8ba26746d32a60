/*
 * Shows the user's documents in a grid built on ViewModel.Documenti, filled by LoadDocumenti on a
 * background task. A tap on a document shows the loading indicator and passes it to
 * ViewModel.GoToFolder. The isLoading flag is shared between the load task and OnResume. It lets
 * OnResume decide whether the indicator it shows should stay up.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.ViewModels;
using System;
using System.Threading.Tasks;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = nameof(MieiDocumentiActivity), ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MieiDocumentiActivity : BasePageActivity<MieiDocumentiViewModel>
    {
        GridView grid;
        MieiDocumentiAdapter adapterList;
        /// <summary>
        /// Set in OnCreate before the load starts and cleared in the task's finally block; OnResume
        /// reads it to decide whether to keep the indicator.
        /// </summary>
        private bool isLoading = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            SetTheme(Resource.Style.AppThemeAdmin);
            base.OnCreate(savedInstanceState);
            LayoutInflater.Inflate(Resource.Layout.activity_miei_documenti, frameLayout);
            
            SetToolbar();
            grid = FindViewById<GridView>(Resource.Id.grid);
            adapterList = new MieiDocumentiAdapter(this, ViewModel.Documenti);
            grid.Adapter = adapterList;
            
            SetEvent();
            isLoading = true;
            // The loaded documents reach the grid through NotifyDataSetChanged on the UI thread.
            // The finally block clears the indicator and the flag even if loading throws.
            Task.Run(() =>
            {
                try
                {
                    ViewModel.LoadDocumenti.Execute();
                    RunOnUiThread(delegate
                    {
                        adapterList.NotifyDataSetChanged();
                    });
                }
                finally
                {
                    HideUILoadingIndicator();
                    isLoading = false;
                }
            });
        }

        private void SetEvent()
        {
            grid.ItemClick += OnGrid_ItemClick;
        }

        void OnGrid_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var index = e.Position;
            var adapter = grid.Adapter as MieiDocumentiAdapter;
            var documento = adapter[index];
            // The indicator is shown before navigating. If the activity later resumes after
            // loading has finished, OnResume hides it again.
            ShowUILoadingIndicator();
            ViewModel.GoToFolder(documento);
        }
                
        private void SetToolbar()
        {
            titleToolbar.Text = GetString(Resource.String.transp_title_docs);
            titleToolbar.TextSize = 18;
        }

        protected override void OnResume()
        {
            base.OnResume();

            // OnResume runs after OnCreate, so the indicator shown here stays up while the first
            // load is still running. The load task's finally block then hides it. When no load is
            // running, it is hidden again at once.
            RunOnUiThread(() =>
            {
                ViewModel.CheckConnectivity.Execute();
                ShowUILoadingIndicator();

                if (!isLoading)
                {
                    HideUILoadingIndicator();
                }
            });
        }
    }
}
