/*
 * Holds base credential, token and login timing preferences. The nullable bools allow a third,
 * unset state besides true and false.
 */
namespace EldaTia.App.Core.Interfaces
{
    public interface IUserPreferencesBase
    {
        string Username { get; set; }
        string Password { get; set; }
        string AccessToken { get; set; }

        double ExpiresIn { get; set; }
        double LastLoginTime { get; set; }
        double AppGoInBackgroundTime { get; set; }

        bool? IsNotFirstInstallation { get; set; }
        bool? DbMigrationOk { get; set; }
    }
}
