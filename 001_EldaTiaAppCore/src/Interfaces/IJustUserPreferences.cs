/*
 * Stored user preferences: server addresses, sync timestamps, device and credential fields, the
 * user profile fields that IJustSyncProperties also declares, and password-reset state. It
 * combines the base credential preferences with the version and device settings.
 */
namespace EldaTia.App.Core.Interfaces
{
    public interface IJustUserPreferences : IUserPreferencesBase, ISyncSettingsJust
    {
        string PortalServer { get; set; }
        string ProxyServer { get; set; }
        string HTTPPath { get; set; }

        /// <summary>
        /// Sync times here are doubles, while ISyncProperties declares DateLastSync as a DateTime,
        /// so a value passed between the two needs converting.
        /// </summary>
        double DateLastSync { get; set; }
        double DateLastSyncTimer { get; set; }
        double DateLastSyncShowWarning { get; set; }
        double DateLastV2Sync { get; set; }
        double DateLastV2SyncTimer { get; set; }

        string DeviceTokenID { get; set; }
        string UserCredential { get; set; }
        string CreatedBy { get; set; }

        string UserPhotoImage { get; set; }
        string TokenType { get; set; }
        string AsClientId { get; set; }
        string Issued { get; set; }
        string Expires { get; set; }
        string Roles { get; set; }
        string Name { get; set; }
        string Livello { get; set; }
        string CodIncaricata { get; set; }
        string CodAzienda { get; set; }
        bool PasswordInScadenza { get; set; }

        string CodIncaricataResetoRegistazione { get; set; }
        string DataNascitaIncaricataReset { get; set; }
        bool ResetCodeActiveExist { get; set; }

        double PasswordExpiredMessageTimer { get; set; }

        float ConstantSizeText { get; set; }

        bool IsEventSyncedPostFirstMigration { get; set; }
    }
}
