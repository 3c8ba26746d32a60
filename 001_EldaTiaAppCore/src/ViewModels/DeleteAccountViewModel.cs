/*
 * Deletes the user's account and clears local state. DeleteAccount runs on a background task.
 * Users in the APP_ADMIN role skip the server call, and the deletion counts as successful. Other
 * users wait for the web API result, which is a success flag and a message. On success the local
 * database file is set aside, user prefs and sync properties are cleared, the login flags are
 * reset and OnRestartApp fires. On failure an alert shows the server message.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Repositories;
using global::System;
using global::System.IO;
using global::System.Threading.Tasks;

namespace EldaTia.App.Core.ViewModels
{
    public class DeleteAccountViewModel : JustViewModelBase
    {
        
        public Action OnRestartApp;
        private IDB db;

        public DeleteAccountViewModel() : base() { }

        public void DeleteAccount()
        {
            Task.Run(async () =>
            {
                Tuple<bool, string> res;
                if (AppManager.Instance.SyncPropertiesJust.UserRoles.IsInRole(Utilities.EldaTiaRoles.RoleKey.APP_ADMIN))
                {
                    res = new Tuple<bool, string>(true, null);
                }  else
                {
                    res = await AppManager.Instance.WebApiHelper.DeleteAccount();
                }   

                // The database and settings are cleared before OnRestartApp, so the restarted app
                // sees no logged-in user.
                if (res.Item1)
                {  
                    DeleteDatabase();
                    ResetLocalSettings();
                    OnRestartApp?.Invoke();
                }
                else
                {
                    string errorMessage = TextSource.GetText("ErrorDeleteAccount") + Environment.NewLine + res.Item2;
                    OnAlertMessage?.Invoke(Localization.AppResources.GenericMultiFile_Error, errorMessage, LanguageKeys.MessageType.Error);
                }
            });
        }

        private void ResetLocalSettings()
        {
            AppManager.Instance.AppUtilities.ClearUserPrefs();
            AppManager.Instance.AppUtilities.ClearSyncPropertiesJust();
            StaticConf.isLogged = false;
            StaticConf.isLoginSkipped = false;
        }

        /// <summary>
        /// The database file is renamed with a ".delete" suffix rather than deleted. Any older file
        /// with that name is removed first, because File.Move throws when the destination already
        /// exists.
        /// </summary>
        private void DeleteDatabase()
        { 
            var fileName = AppManager.Instance.FileHelper.GetFileDBPath();
            var newFileName = fileName + ".delete";
            if (File.Exists(newFileName))
            {
                File.Delete(newFileName);
            }
            File.Move(fileName, newFileName);     
        }
    }
}
