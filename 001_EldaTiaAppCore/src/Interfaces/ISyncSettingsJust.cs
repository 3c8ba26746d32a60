/*
 * Holds app version, device and platform settings, plus Get and Set methods keyed by type
 * parameter. Reinitialize takes a user preferences instance. IsAppSupported is nullable, which
 * allows an unknown state.
 */
using EldaTia.App.Core.Config;

namespace EldaTia.App.Core.Interfaces
{
    public interface ISyncSettingsJust
    {
        bool? IsAppSupported { get; set; }
        string DateRefreshToken { get; set; }

        T Get<T>();
        void Set<T>(T parameter);

        string CurrentAppVersion { get; set; }
        string DeviceUniversalIdentifier { get; set; }
        string Platform { get; set; }
        string PlatformVersion { get; set; }
        string UserRole { get; set; }
        int Version { get; set; }

        void Reinitialize(IJustUserPreferences userPrefsJust);
    }
}
