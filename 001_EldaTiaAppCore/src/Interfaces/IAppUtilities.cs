/*
 * Declares app-level persistence and checks: saving and clearing sync properties from a JSON
 * response with credentials, saving the user photo, preferences and app settings, fetching the
 * profile image, and comparing app versions and refresh-token dates.
 */
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace EldaTia.App.Core.Interfaces
{
    public interface IAppUtilities
    {
        void SaveSyncProperties(JObject jsonResponse, string username, string password);
        void SaveUserPhoto(string fileName);
        void SaveUserPrefs();
        void SaveAppSettings(string appVersion, string platform, string platformVersion);

        Task<byte[]> GetImageProfile();

        bool CalculateIsAppSupported(string lastAppVersion, string currentAppVersion);

        bool CheckDateRefreshToken(string apiDtRefreshToken, string userDtRefreshToken);

        void ClearSyncPropertiesJust();

        void ClearUserPrefs();
    }
}
