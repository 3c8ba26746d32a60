/*
 * Generic activity base bound to a view model. It supplies localization, the dialogs and snackbars
 * the view models show, a loading overlay and an upload progress bar, animated show and hide of
 * views, and runtime permission requests. The localization service is resolved lazily from the
 * MvvmCross container, first in AttachBaseContext and then again in OnCreate, and backs GetString
 * and the month labels. OnCreate subscribes to the view model's UI-update and cloud-check events,
 * and OnDestroy unsubscribes the UI update. Most UI work is sent through RunOnUiThread, so view
 * models may call these methods from any thread. Subclasses must assign the progress views and
 * coordinateLayout before the methods that use them are called.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Activities;
using EldaTia.App.Droid.Src.Service;
using Android.Animation;
using Android.App;

using AndroidX.CoordinatorLayout.Widget;

using Android.Content;
using Android.OS;
using Android.Runtime;

using Android.Views;
using Android.Widget;

using AndroidX.Core.App;
using AndroidX.Core.Content;
using Google.Android.Material.Snackbar;
using MvvmCross;

using System;
using Permission = Android.Content.PM.Permission;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Derived activities override UIUpdate or subscribe their own handlers to OnUIUpdate.
    /// </summary>
    public class BaseActivity<T> : VQActivityBase<T> where T : JustViewModelBase
    {
        /// <summary>
        /// Left null here; ShowUILoadingIndicator, HideUILoadingIndicator and the progress handlers
        /// depend on a subclass assigning them.
        /// </summary>
        protected ProgressBar progressBarHorizontal = null;
        protected View progressContentView = null;
        protected TextView textProgressView = null;
        protected CoordinatorLayout coordinateLayout;
        protected ILocalizationService localizationService;
        /// <summary>
        /// Receives (granted, permission, requestCode) when permission is already held and after
        /// the system answers a request.
        /// </summary>
        protected Action<bool, string, int> OnRequestPermissionResult;

        /// <summary>
        /// Twelve localized month names, where index 0 is January. They are built in OnCreate, so
        /// the property is null before that.
        /// </summary>
        public string[] MonthLabels { get; private set; }

        private ILocalizationService GetLocalizationService()
        {
            // Cached after the first successful resolve. If the container is not yet available,
            // the field stays null and the next call tries again.
            if (localizationService == null)
            {
                var ioc = Mvx.IoCProvider;
                localizationService = ioc?.Resolve<ILocalizationService>();
            }
            return localizationService;
        }
        protected override void AttachBaseContext(Context @base)
        {
            // AttachBaseContext runs before OnCreate, so the service is resolved here. If it or
            // its localized context is unavailable, the activity keeps the system context.
            var localizedContext = GetLocalizationService()?.GetLocalizedContext() ?? @base;
            base.AttachBaseContext(localizedContext);
        }

        protected string GetString(int resId)
        {
            // This hides the Android GetString for callers typed as this class. Strings come from
            // the localization service, and an empty string is returned when the service is
            // missing.
            return localizationService?.GetString(resId) ?? string.Empty;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Resolved again, because AttachBaseContext may have run before the container could
            // supply the service.
            localizationService = GetLocalizationService();

            base.OnCreate(savedInstanceState);

            // Initializes MAUI Essentials for this activity, which the Browser calls and the
            // permission forwarding below depend on.
            Microsoft.Maui.ApplicationModel.Platform.Init(this, savedInstanceState);

            // Cloud API Token check
            ViewModel.OnCloudApiChecked += (string url) =>
            {
                // The external browser is opened from the UI thread because the view model may
                // raise this event from a background thread.
                RunOnUiThread(() => Microsoft.Maui.ApplicationModel.Browser.OpenAsync(url, Microsoft.Maui.ApplicationModel.BrowserLaunchMode.External));
            };

            ViewModel.OnUIUpdate += UIUpdate;

            MonthLabels = [GetString(Resource.String.general_gennaio),
                           GetString(Resource.String.general_febbraio),
                           GetString(Resource.String.general_marzo),
                           GetString(Resource.String.general_apr),
                           GetString(Resource.String.general_maggio),
                           GetString(Resource.String.general_giugno),
                           GetString(Resource.String.general_luglio),
                           GetString(Resource.String.general_agosto),
                           GetString(Resource.String.general_settembre),
                           GetString(Resource.String.general_ottobre),
                           GetString(Resource.String.general_novembre),
                           GetString(Resource.String.general_dicembre)];
        }

        protected override void OnDestroy()
        {
            // Only UIUpdate is removed here. The cloud-check lambda cannot be unsubscribed because
            // no reference to it is kept.
            base.OnDestroy();

            ViewModel.OnUIUpdate -= UIUpdate;
        }

        public virtual void UIUpdate()
        {

        }

        protected void showView(View view)
        {
            // Views that are already visible are left alone, so calling this again does not
            // restart the fade-in.
            if (view.Visibility != ViewStates.Visible)
            {
                view.Alpha = 0;
                view.Visibility = ViewStates.Visible;
                // The listener is cleared because a view's animator keeps its last listener.
                // Without this, a pending hide listener would set the view to Gone at the end of
                // the fade-in.
                view.Animate().Alpha(1).SetListener(null);
            }
        }
        protected void hideView(View view)
        {
            // Only visible views fade out. At the end of the animation the listener sets Gone,
            // which also frees the view's layout space.
            if (view.Visibility == ViewStates.Visible)
            {
                view.Animate().Alpha(0).SetListener(new HideAnimationListener(view));
            }
        }

        protected void TryOpenWebView(string url)
        {
            var intent = new Intent(Intent.ActionView);
            intent.SetData(Android.Net.Uri.Parse(url));
            try
            {
                // If no activity can handle the intent, the exception is tracked as critical and
                // nothing is shown to the user.
                StartActivity(intent);
            }
            catch (Exception ex)
            {
                Core.Utilities.Analytics.Track(ex.Message, ex.Source, ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.Critical);
            }
        }

        public virtual void ShowUILoadingIndicator()
        {
            RunOnUiThread(() =>
            {
                // Bringing the overlay to the front and requesting layout puts it above any
                // sibling views added after it.
                progressContentView.Parent.BringChildToFront(progressContentView);
                progressContentView.Parent.RequestLayout();
                progressContentView.Visibility = ViewStates.Visible;
            });
        }

        public virtual void HideUILoadingIndicator()
        {
            RunOnUiThread(() =>
            {
                // Gone removes the overlay from layout instead of only hiding it.
                progressContentView.Visibility = ViewStates.Gone;
            });
        }

        public virtual void ShowDroidDefaultNotification(string title, string message, string confirmLabel, string cancelLabel = null, Action confirmCallback = null, Action cancelCallback = null)
        {
            // Captures the callbacks for the button lambdas. A null callback makes its button only
            // dismiss the dialog.
            Action ConfirmCallback = confirmCallback;
            Action CancelCallback = cancelCallback;
            AlertDialog.Builder alert = new AlertDialog.Builder(this, Resource.Style.PopupAlertTheme);
            alert.SetTitle(title);
            alert.SetMessage(message);
            // The dialog cannot be cancelled, so Back or a tap outside cannot close it; the user
            // must press a button.
            alert.SetCancelable(false);
            alert.SetPositiveButton(confirmLabel, (senderAlert, args) =>
            {
                ConfirmCallback?.Invoke();
            });
            alert.SetNegativeButton(cancelLabel, (senderAlert, args) =>
            {
                CancelCallback?.Invoke();
            });

            // The builder is configured on the calling thread, and only Show runs on the UI
            // thread.
            RunOnUiThread(() =>
            {
                alert.Show();
            });
        }

        public virtual void ShowDroidDefaultNotificationThreeAction(string title, string message, string firstLabel, string secondLabel = null, string thirdLabel = null, Action firstCallback = null, Action secondCallback = null, Action thirdCallback = null)
        {
            Action FirstCallback = firstCallback;
            Action SecondCallback = secondCallback;
            Action ThirdCallback = thirdCallback;
            AlertDialog.Builder alert = new AlertDialog.Builder(this, Resource.Style.PopupAlertTheme);
            alert.SetTitle(title);
            alert.SetMessage(message);
            alert.SetCancelable(false);
            alert.SetPositiveButton(firstLabel, (senderAlert, args) =>
            {
                FirstCallback?.Invoke();
            });
            alert.SetNegativeButton(secondLabel, (senderAlert, args) =>
            {
                SecondCallback?.Invoke();
            });
            // The neutral button is the third choice. Its label and callback are matched by
            // position, like the first two.
            alert.SetNeutralButton(thirdLabel, (sender, e) =>
            {
                ThirdCallback?.Invoke();
            });

            RunOnUiThread(() =>
            {
                alert.Show();
            });
        }

        public virtual void ShowAlertMessageNotification(string title, string message, object messageType, TimeSpan? duration = null, Action onTapped = null, Action onDismiss = null)
        {
            // Make snackbar
            Snackbar snackbar = Snackbar.Make(coordinateLayout, message, Snackbar.LengthLong);
            // Style Snackbar
            View view = snackbar.View;

            LanguageKeys.MessageType type;
            try
            {
                // The parameter is an object, so an unboxing failure from any other type falls
                // back to the Success style. An enum value not listed below keeps the default
                // snackbar background.
                type = (LanguageKeys.MessageType)messageType;
            } catch (System.Exception)
            {
                type = LanguageKeys.MessageType.Success;
            }

            switch (type)
            {
                case LanguageKeys.MessageType.Success:
                    view.SetBackgroundResource(Resource.Drawable.bg_success_message);
                    break;
                case LanguageKeys.MessageType.Info:
                    view.SetBackgroundResource(Resource.Drawable.bg_info_message);
                    break;
                case LanguageKeys.MessageType.Error:
                    view.SetBackgroundResource(Resource.Drawable.bg_error_message);
                    break;
            }
            TextView snackbarTextView = (TextView)view.FindViewById(Resource.Id.snackbar_text);
            // Up to five lines are allowed so longer messages are not cut to the snackbar's
            // default line count.
            snackbarTextView.SetMaxLines(5);
            snackbarTextView.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.pure_white)));
            if (duration != null)
            {
                // Durations are passed to the snackbar in milliseconds. With no duration, three
                // seconds are used instead of the LengthLong given to Make.
                snackbar.SetDuration(((TimeSpan)duration).Seconds * 1000);
            }
            else
            {
                snackbar.SetDuration(3000);
            }

            RunOnUiThread(() =>
            {
                snackbar.View.BringToFront();
                snackbar.Show();
            });
        }

        protected virtual void HandleProgressBarStart(string message, int? numberFileToUpload)
        {
            RunOnUiThread(() =>
            {
                textProgressView.Text = !string.IsNullOrEmpty(message) ? message : string.Empty;

                if (numberFileToUpload.HasValue)
                {
                    // The file count becomes the bar's maximum and progress starts at 1, so four
                    // files show 1 of 4 right away.
                    progressBarHorizontal.Max = (int)numberFileToUpload;
                    progressBarHorizontal.Progress = 1;
                    progressBarHorizontal.Visibility = ViewStates.Visible;
                } else
                {
                    // Invisible hides the bar but keeps its space, so the message text does not
                    // shift.
                    progressBarHorizontal.Visibility = ViewStates.Invisible;
                }
            });
        }

        protected virtual void HandleProgressBarUpdate(string message, int? numberFileToUpload)
        {
            RunOnUiThread(() =>
            {
                textProgressView.Text = !string.IsNullOrEmpty(message) ? message : string.Empty;

                if (numberFileToUpload.HasValue)
                {
                    // The value passed is the absolute progress, not an increment.
                    progressBarHorizontal.Progress = (int)numberFileToUpload;
                }
            });
        }

        protected virtual void HandleProgressBarEnd()
        {
            RunOnUiThread(() =>
            {
                // Ends with the bar hidden and the localized completion text in place of the last
                // message.
                progressBarHorizontal.Visibility = ViewStates.Invisible;
                textProgressView.Text = GetString(Resource.String.general_invio_complete);
            });
        }

        protected void RequestRuntimePermission(string permission, string permissionRationaleString, int requestCode)
        {
            // If permission is already held, the system is not asked and the callback fires at
            // once with true.
            if (ContextCompat.CheckSelfPermission(this, permission) != Permission.Granted)
            {
                if (ActivityCompat.ShouldShowRequestPermissionRationale(this, permission))
                {
                    // When a rationale is due, the request is made only after the user confirms
                    // the explanation dialog. The dialog has no cancel action.
                    ShowDroidDefaultNotification(string.Empty, permissionRationaleString, GetString(Resource.String.general_confirm_button_label),
                        null, () => ActivityCompat.RequestPermissions(this, [permission], requestCode));
                } else
                {
                    ActivityCompat.RequestPermissions(this, [permission], requestCode);
                }
            } else
            {
                OnRequestPermissionResult?.Invoke(true, permission, requestCode);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Forwarded to MAUI first so permission requests started through Essentials also
            // complete.
            Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Only the first permission and the first result are reported. An empty result array
            // reports not granted with a null permission.
            OnRequestPermissionResult?.Invoke(grantResults.Length > 0 && grantResults[0] == Permission.Granted, permissions.Length > 0 ? permissions[0] : null, requestCode);
        }

        /// <summary>
        /// Holds the view so it can be set to Gone once the fade-out ends. Cancel, repeat and start
        /// events are ignored.
        /// </summary>
        class HideAnimationListener : Java.Lang.Object, Animator.IAnimatorListener
        {
            View view;

            public HideAnimationListener(View view)
            {
                this.view = view;
            }

            public void OnAnimationCancel(Animator animation) { }

            public void OnAnimationEnd(Animator animation)
            {
                view.Visibility = ViewStates.Gone;
            }

            public void OnAnimationRepeat(Animator animation) { }

            public void OnAnimationStart(Animator animation) { }

        }

        protected virtual void DoGpsServiceDisabled(IGpsServiceChecker obj)
        {
            RunOnUiThread(() =>
            {
                // The dialog is both built and shown on the UI thread. The settings button hands
                // control to the checker, and cancel only closes the dialog.
                var alert = new AlertDialog.Builder(this, Resource.Style.PopupAlertTheme);
                alert.SetMessage(Resource.String.gps_service_disabled_message)
                     .SetCancelable(false)
                     .SetPositiveButton(Resource.String.gps_service_settings_label, (senderAlert, args) =>
                     {
                         obj.ShowGpsServiceSettings();
                     })
                     .SetNegativeButton(GetText(Resource.String.general_cancel_button_label), (senderAlert, args) =>
                     {
                         return;
                     });
                AlertDialog dialog = alert.Create();
                dialog.Show();
            });
        }

        private void OpenUrlInBrowser(string url)
        {
            // Same external-browser opening as the cloud-check handler, sent to the UI thread.
            RunOnUiThread(() => Microsoft.Maui.ApplicationModel.Browser.OpenAsync(url, Microsoft.Maui.ApplicationModel.BrowserLaunchMode.External));
        }
    }
}
