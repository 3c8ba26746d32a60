using System.Collections.Generic;
using System.Threading.Tasks;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Interfaces;

namespace EldaTia.App.Droid.Src.Service
{
    /// <summary>
    /// Server configurations read by key: "Home" is the server's GetHomeData. Loaded on the first
    /// read after a clear.
    /// </summary>
    public class WebApiConfigurations : IWebApiConfigurations
    {
        private readonly IWebApiHelper _webApiHelper;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public WebApiConfigurations(IWebApiHelper webApiHelper)
        {
            _webApiHelper = webApiHelper;
        }

        public async Task LoadConfigurations()
        {
            _webApiHelper.Init(StaticConf.SyncServiceNames.ServerAppAPI);
            var home = await _webApiHelper.GetHomeData().ConfigureAwait(false);
            lock (_values)
                _values["Home"] = home;
        }

        public T GetValue<T>(string key) where T : class => GetValue(key) as T;

        public object GetValue(string key)
        {
            lock (_values)
                if (_values.Count > 0)
                    return _values.TryGetValue(key, out var value) ? value : null;
            // Off the caller's thread, so a caller on the UI thread does not wait on itself.
            Task.Run(LoadConfigurations).GetAwaiter().GetResult();
            lock (_values)
                return _values.TryGetValue(key, out var value) ? value : null;
        }

        public void ClearConfigurations()
        {
            lock (_values)
                _values.Clear();
        }
    }
}
