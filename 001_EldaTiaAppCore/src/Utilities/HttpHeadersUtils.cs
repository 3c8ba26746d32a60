/*
 * Supplies HTTP header name constants and culture helpers. It reads one response header from a
 * WebClient and returns null when that read fails. It gives the current thread culture name,
 * falling back to "it-IT", and narrows that culture to one the localization service lists. It also
 * fills the server help page format string with the culture.
 */
#region Using Directives

using System;
using System.Net;
using System.Threading;
using System.Linq;
using EldaTia.App.Core.Localization;

#endregion

namespace EldaTia.App.Core.Utilities
{
	public class HttpHeadersUtils
	{

		public const string HEADER_DEVICE_ID = "aj-devid";
		public const string HEADER_APP_VERSION = "aj-appversion";
		public const string HEADER_DEVICE_IDIOM = "aj-devidiom";
		public const string HEADER_DEVICE_MANUF = "aj-devmanuf";
		public const string HEADER_DEVICE_MODEL = "aj-devmodel";
		public const string HEADER_DEVICE_VERSION = "aj-devversion";
		public const string HEADER_DEVICE_PLATFORM = "aj-devplatform";
		public const string HEADER_AUTHORIZATION = "Authorization";
		public const string HEADER_USERNAME = "aj-user";
		public const string HEADER_LANGUAGE = "Accept-Language";		
		private const string defaultCulture = "it-IT";

		public HttpHeadersUtils()
		{
		}
		
		public string GetResponseHeader(WebClient client, string key)
		{
			try
			{
				// The WebHeaderCollection indexer returns null for a header that is absent, so
				// ToString throws here and the empty catch below turns that case into null.
				return client.ResponseHeaders[key].ToString();
			}
			catch
			{
			}

			return null;
		}

		public string GetHelpPageUrl()
		{
			string cultura = GetLocalCulture();
			return string.Format(Config.StaticConf.SyncServiceNames.ServerHelpPage, cultura);
		}

		public string GetLocalCulture()
		{
			return Thread.CurrentThread.CurrentCulture?.Name ?? defaultCulture;
		}

		public string GetAvailableLocalCulture()
		{
			var cultureName = GetLocalCulture();

			// The comparison ignores case, so "IT-it" counts as "it-IT". A culture missing from
			// the list makes the method return "it-IT" instead.
			var isAvailable = LocalizationCultureService.LocalizationAvailables.GetAvailableLanguages().Any(x => x.CultureCode.Equals(cultureName, StringComparison.OrdinalIgnoreCase));
			if (!isAvailable)
			{
				return defaultCulture;
			}

			return cultureName;
		}
	}
}
