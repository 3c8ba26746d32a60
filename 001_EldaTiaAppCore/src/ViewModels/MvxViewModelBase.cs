/*
 * Two abstract bases for the view models. JustViewModelBase<TParam> adds typed navigation
 * parameters. Prepare sets them on normal navigation, and InitFromBundle restores them when the
 * view model is rebuilt, by deserializing the JSON stored under "parameter". Both paths end in
 * Init, which subclasses override. WebViewBaseViewModel declares what a web-view page must supply:
 * URL, app data, optional headers, and a check run before loading.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Config;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Exception = System.Exception;
using MvvmCross;
using MvvmCross.Base;

namespace EldaTia.App.Core.ViewModels
{
    public abstract class JustViewModelBase<TParam> : JustViewModelBase, IMvxViewModel<TParam>
        where TParam : VQMvxParams
    {
        public TParam Parameters;

        private const string parameterKey = "parameter";

        public JustViewModelBase() { }
        
        protected override void InitFromBundle(IMvxBundle parameters)
        {
            // Without the key, nothing runs, not even the base method, and Parameters stays unset.
            if(parameters.Data != null && parameters.Data.ContainsKey(parameterKey))
            {
                base.InitFromBundle(parameters);
                
                string serializedParameter = parameters.Data[parameterKey];
                // Uses the JSON converter registered with the MvvmCross IoC container.
                TParam parameter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>().DeserializeObject<TParam>(serializedParameter);
                Init(parameter);
            }
        }

        /// <summary>
        /// Default behavior only stores the parameter. Overrides that skip base rely on Prepare
        /// having set Parameters already.
        /// </summary>
        protected virtual void Init(TParam parameter)
        {
            Parameters = parameter;
        }

        public void Prepare(TParam parameter)
        {
            // Assigned before Init, so overrides can read Parameters.
            Parameters = parameter;
            Init(parameter);
        }

        public override Task Initialize()
        {
            // Returns an already completed task, so there is no asynchronous initialization.
            return Task.FromResult(0);
        }
    }

    public abstract class WebViewBaseViewModel : JustViewModelBase
    {
        public const string APP_BACK_STRING = "javascript:window.AppBack()";

        public bool OpenExternalLinkInWebView { get; set; } = false;

        public bool EnableLandscape { get; set; } = false;
        
        public bool StartLoading { get; set; } = true;

        public bool ShowToolbar { get; set; } = true;
        
        public bool ShowToolbarRightButton { get; set; } = false;
        
        public string RightButtonText { get; set; }
     
        public string ToolbarTitle { get; set; } = null;


        public WebViewBaseViewModel() {}

        /// <summary>
        /// The default null means no extra request headers.
        /// </summary>
        public virtual Dictionary<string, string> GetHeaders() => null;

        public abstract string GetAppDataString();

        /// <summary>
        /// Before loading, asks the web API whether the stored token is still valid and returns
        /// that result.
        /// </summary>
        public virtual async Task<bool> DoSomethingBeforeLoadUrl() => await AppManager.Instance.WebApiHelper.CheckTokenValidity();

        public abstract string GetWebViewUrl();
    }
}
