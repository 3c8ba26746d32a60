/*
 * Prefixes an address with localized text and a space, substituting a localized placeholder for a
 * null or empty address.
 */
using EldaTia.App.Core.Localization;

namespace EldaTia.App.Core.Utilities
{
    public static class TratteUtils
    {
        public static string GetAddressWithPrefix(string address)
        {
            return AppResources.TratteUtils_AddressDescPrefix+ " " + (string.IsNullOrEmpty(address) ? AppResources.TratteUtils_AddressDescNoTratta: address);
        }
    }
}
