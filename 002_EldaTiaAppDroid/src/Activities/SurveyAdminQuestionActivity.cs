/*
 * Runs a live survey question screen: a WebView shows the current question's page, buttons start,
 * stop and move between questions, and a label counts the answers received. OnCreate subscribes to
 * the view model's question-change and state-change events before it executes NextQuestion, and
 * attaches the SurveyClient handlers afterwards. OnResume checks connectivity and connects the
 * client when it is not connected, and Finish disconnects it. Client events are posted to the UI
 * thread. An incoming response counts toward the current question only when both its survey id and
 * its progressive number match.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using EldaTia.App.Core.ViewModels;
using MvvmCross.Commands;
using System;
using System.Threading.Tasks;
using EldaTia.App.Droid.Src.Utilities;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "SurveyAdminQuestionActivity")]
    public class SurveyAdminQuestionActivity : BasePageActivity<SurveyAdminDetailViewModel>
    {
        private WebView webview;
        private Button btnAvvio;
        private Button btnFine;
        private Button btnPrec;
        private Button btnSucc;
        private TextView lblRisposte;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            SetTheme(Resource.Style.AppThemeBlueSpinner);
            base.OnCreate(savedInstanceState);
            LayoutInflater.Inflate(Resource.Layout.surveyadmin_quest_activity, frameLayout);

            InitializeUI();
            InizializeWebView();

            SetHandler();

            // These are subscribed before NextQuestion.Execute, so whatever that first call raises
            // updates the toolbar, the WebView and the buttons.
            ViewModel.OnChangedQuestion += DoChangeQuestion;
            ViewModel.OnStateChangedQuestion += DoChangeStatusQuestion;

            ViewModel.NextQuestion.Execute();

            // Handlers are attached here, and the connection itself starts in OnResume, which
            // Android runs after OnCreate.
            SetClientHandler();
        }

        private void SetClientHandler()
        {
            // Connecting starts the loading indicator; OnConnected, OnError and OnDisconnected
            // each end it.
            ViewModel.SurveyClient.OnConnecting += () => {
                RunOnUiThread(() => {
                    textProgressView.Text = "Connessione in corso...";
                    ViewModel.OnLoadingStart?.Invoke();
                });
            };

            ViewModel.SurveyClient.OnConnected += () => {
                RunOnUiThread(() => {
                    ViewModel.OnLoadingEnd?.Invoke();
                });
            };

            // An error ends loading and shows err.Message in the default dialog, with null for
            // both action callbacks.
            ViewModel.SurveyClient.OnError += (Exception err) => {
                RunOnUiThread(() => {
                    ViewModel.OnLoadingEnd?.Invoke();
                    ViewModel.OnDefaultMessage?.Invoke("Errore", err.Message, "OK", "Annulla", null, null);
                });
            };

            ViewModel.SurveyClient.OnReconnected += () => {
                RunOnUiThread(() => {
                });
            };

            ViewModel.SurveyClient.OnDisconnected += () => {
                RunOnUiThread(() => {
                    ViewModel.OnLoadingEnd?.Invoke();
                });
            };

            // A response for question 3 that arrives while question 4 is shown is ignored. Each
            // matching response overwrites NrDestinations with num_dest and adds exactly one to
            // NrAnswers.
            ViewModel.SurveyClient.OnReceiveResponse += (survey_id, progressivo, cod_azi, cod_inc, num_dest) =>
            {
                RunOnUiThread(() =>
                {
                    // The id comparison is done on strings, so survey_id is converted with
                    // ToString before it is matched against SurveyItem.ID.
                    if (survey_id.ToString() == ViewModel.Parameters.SurveyItem.ID
                        && progressivo == ViewModel.CurrentQuestion.Prog)
                    {
                        ViewModel.Parameters.SurveyItem.NrDestinations = num_dest;
                        ViewModel.CurrentQuestion.NrAnswers++;
                        UpdateRisposte();
                    }
                });
            };
        }

        private void UpdateRisposte()
        {
            // With 3 answers and 10 destinations, the label is formatted from
            // "SurveyRisposteMessage" using 3 and 10.
            var maxDest = ViewModel.Parameters.SurveyItem.NrDestinations;
            var response = ViewModel.CurrentQuestion.NrAnswers;
            lblRisposte.Text = ViewModel.TextSource.GetText("SurveyRisposteMessage", response, maxDest);
        }

        private void SetHandler()
        {
            btnAvvio.Click += BtnAvvio_Click;
            btnFine.Click += BtnFine_Click;
            btnSucc.Click += BtnSucc_Click;
            btnPrec.Click += BtnPrec_Click;
        }

        private void BtnPrec_Click(object sender, EventArgs e)
        {
            ViewModel.PreviousQuestion.Execute();
        }

        private void BtnSucc_Click(object sender, EventArgs e)
        {
            ViewModel.NextQuestion.Execute();
        }

        private void BtnFine_Click(object sender, EventArgs e)
        {
            ViewModel.OnLoadingStart?.Invoke();
            // StopQuestion runs inside an action posted back to the UI thread from a task, and
            // OnLoadingEnd follows it in that same action.
            Task.Run(() => {
                RunOnUiThread(() => {
               
                    ViewModel.StopQuestion.Execute();

                ViewModel.OnLoadingEnd?.Invoke();
                });
            });
        }

        private void BtnAvvio_Click(object sender, EventArgs e)
        {
            ViewModel.OnLoadingStart?.Invoke();
            // This uses the same pattern as BtnFine_Click: StartQuestion and then OnLoadingEnd run
            // together on the UI thread.
            Task.Run(() => {
                RunOnUiThread(() => {
                    ViewModel.StartQuestion.Execute();
                    ViewModel.OnLoadingEnd?.Invoke();
                });
            });
        }

        private void InitializeUI()
        {
            btnAvvio = FindViewById<Button>(Resource.Id.btnAvvio);
            btnFine = FindViewById<Button>(Resource.Id.btnFine);
            btnSucc = FindViewById<Button>(Resource.Id.btnSucc);
            btnPrec = FindViewById<Button>(Resource.Id.btnPrec);
            lblRisposte = FindViewById<TextView>(Resource.Id.lblRisposte);

            SetLanguageText();
        }

        private void SetLanguageText()
        {
            btnAvvio.Text = ViewModel.TextSource.GetText("SurveyBtnStart");
            btnFine.Text = ViewModel.TextSource.GetText("SurveyBtnEnd");
            btnPrec.Text = "<";
            btnSucc.Text = ">";
        }

        /// <summary>
        /// SetButtonVisibility hides a view when its flag is true. For example, with state Created
        /// and no question started, Start stays visible while End and the answers label are hidden.
        /// Prev is hidden on the first question and Next on the last.
        /// </summary>
        private void DoChangeStatusQuestion(SurveyAdminDetailViewModel.StateQuestion state)
        {
            SetButtonVisibility(btnAvvio, ViewModel.ExistQuestionStarted || state == SurveyAdminDetailViewModel.StateQuestion.Ended
                || state == SurveyAdminDetailViewModel.StateQuestion.Selected);
            SetButtonVisibility(btnFine, ViewModel.ExistQuestionStarted || state == SurveyAdminDetailViewModel.StateQuestion.Created
                || state == SurveyAdminDetailViewModel.StateQuestion.Selected);
            SetButtonVisibility(lblRisposte, state == SurveyAdminDetailViewModel.StateQuestion.Created);

            SetButtonVisibility(btnPrec, ViewModel.isFirstQuestion);
            SetButtonVisibility(btnSucc, ViewModel.isLastQuestion);
        }

        /// <summary>
        /// True hides the view and false shows it, which is the reverse of a typical "visible"
        /// flag.
        /// </summary>
        private void SetButtonVisibility(View view, bool logical_hide)
        {
            if (logical_hide) {
                hideView(view);
            } else {
                showView(view);
            }
        }

        private void DoChangeQuestion()
        {
            // The question's Prog is appended to the localized title, so Prog 2 ends the title
            // with "2".
            titleToolbar.Text = ViewModel.TextSource.GetText("SurveyDetailTitle") + ViewModel.CurrentQuestion.Prog.ToString();
            titleToolbar.TextSize = 16;
            // The webview must already exist; OnCreate calls InizializeWebView before anything can
            // raise this event.
            webview.LoadUrl(ViewModel.CurrentQuestion.Url);
            UpdateRisposte();
        }

        private void InizializeWebView()
        {
            // The null guard makes the setup run at most once for each activity instance.
            if (webview == null)
            {
                webview = FindViewById<WebView>(Resource.Id.webViewSurvery);
                var javascriptInterface = new JavaScriptInterface(this, webview);

                // JavaScript is enabled for the page and the bridge, while file-URL access is
                // turned off for it.
                webview.Settings.JavaScriptEnabled = true;
                webview.Settings.SetAppCacheEnabled(false);

                webview.Settings.AllowFileAccessFromFileURLs = false;
                webview.Settings.AllowUniversalAccessFromFileURLs = false;

                webview.SetWebChromeClient(new WebChromeClient());

                webview.Settings.CacheMode = CacheModes.NoCache;
                // Page scripts reach the JavaScriptInterface through the name "AppHandler".
                webview.AddJavascriptInterface(javascriptInterface, "AppHandler");
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            RunOnUiThread(() => {
                ViewModel.CheckConnectivity.Execute();
                // Connect is called only when the client is not connected, so resuming an already
                // connected screen keeps its existing connection.
                if (!ViewModel.SurveyClient.isConnected)
                {
                    ViewModel.Connect();
                }
            });
        }

        public override void Finish()
        {
            base.Finish();
            // Disconnect runs after base.Finish, each time the activity finishes.
            ViewModel.Disconnect();
        }
    }
}
