/*
 * Web view model whose navigation parameter pairs a URL with the HTTP headers to send.
 */
using System.Collections.Generic;
using EldaTia.App.Core.ViewModels;
using MvvmCross.Commands;

namespace EldaTia.App.Core.ViewModels
{
    public class WebViewModel : JustViewModelBase<WebViewModel.Params>
    {
        
       
        public WebViewModel()
        {
        }


        public class Params : VQMvxParams
        {
            public Params(string url, Dictionary<string, string> headers)
            {
                Url = url;
                // The dictionary reference itself is stored, so later changes made by the caller
                // are visible here.
                Headers = headers;
            }

            public string Url { get; set; }
            public Dictionary<string, string> Headers { get; set; }
        }

    }
}
