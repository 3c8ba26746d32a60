/*
 * Implements ILocalizableMessage with a GetString that returns an empty string for every key.
 */
using EldaTia.App.Core.Interfaces;
using static EldaTia.App.Core.Localization.LocalizationCultureService;

namespace EldaTia.App.Core.Localization
{
    public class LocalizableMessage : ILocalizableMessage
    {
        public string GetString(string key)
        {
           return string.Empty;
        }
    }

}
