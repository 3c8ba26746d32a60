/*
 * Backs the settings screen. It builds a fixed list of setting entries and routes a tapped entry
 * to sync, password change, database upload, doc-nature view or account deletion. It also exposes
 * the user's display name and initials and a profile image taken from the file store. While
 * active, it keeps a single subscription to the token-validity message.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Enums;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Repositories;
using MvvmCross;
using static EldaTia.App.Core.Config.LanguageKeys;

namespace EldaTia.App.Core.ViewModels
{
    public class SettingsViewModel : JustViewModelBase
    {
        /// <summary>
        /// Each read builds a new list filtered on IsVisible. The setter ignores its value, so
        /// visibility can only change through allSettings.
        /// </summary>
        public List<Settings> Settings
        {
            get { return allSettings.Where(x => x.IsVisible).ToList(); }
            private set { }
        }

        /// <summary>
        /// Filled once in the constructor, so visibility conditions are evaluated only at
        /// construction.
        /// </summary>
        List<Settings> allSettings;

        public IFileApiStoreService FileStore => Mvx.IoCProvider.Resolve<IFileApiStoreService>();

        public SettingsViewModel()
        {
            LoadSettings();
        }

        void LoadSettings()
        {
            allSettings = new List<Settings>();
            allSettings.Add(new Settings("sync", "SyncDataTitle", "SyncDataDescription", SettingsAction.Sync, true));

            allSettings.Add(new Settings("lock_alt", "ChangePswTitle", "ChangePswDescription", SettingsAction.ChangePsw, true));

            // Shown only when IsDocNatureAvailable returns true. A null AppManager instance or
            // null sync properties hide the entry.
            allSettings.Add(new Settings("file_check", "CureNatureTitle", "CureNatureDescription", SettingsAction.DocNatureWebView, AppManager.Instance?.SyncPropertiesJust?.IsDocNatureAvailable() ?? false));

            allSettings.Add(new Settings("wrench", "HelpTitle", "HelpDescription", SettingsAction.Help, true));

            allSettings.Add(new Settings("user_delete", "DeleteAccountTitle", "DeleteAccountDescription", SettingsAction.DeleteAccount, true, Color.DarkRed));
        }

        public override void Activate()
        {
            base.Activate();
            // Subscribed on every Activate and removed in Dispose; detaching first keeps a single
            // subscription across repeated activation.
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage -= HandleTokenValidityMessage;
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage += HandleTokenValidityMessage;
        }

        public override void Dispose()
        {
            base.Dispose();
            // Unsubscribing after base.Dispose stops the WebApiHelper from calling back into a
            // disposed view model.
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage -= HandleTokenValidityMessage;
        }

        public void HandleChangePasswordButtonPressed()
        {
            var user = AppManager.Instance.SyncPropertiesJust.HTTPUser;
            var psw = AppManager.Instance.SyncPropertiesJust.HTTPPassword;

            var param = new ChangePasswordViewModel.Param(user, psw, true);
            ShowViewModel<ChangePasswordViewModel, ChangePasswordViewModel.Param>(param);
        }

        public void SendDBToServer()
        {
            // The upload runs only in the confirm callback. The cancel action is null, so
            // dismissing the dialog does nothing.
            OnDefaultMessage?.Invoke(
                TextSource.GetText("Msg_Title_Attention"),
                TextSource.GetText("Msg_AssistenzaAlert"),
                TextSource.GetText("Msg_YesButton"),
                TextSource.GetText("Msg_AnnullaButton"),
                async () =>
                {
                    // Item1 is the success flag; Item2 is the message shown in both cases, only
                    // the title and type change.
                    var uploadRes = await AttachLoading(() => AppManager.Instance.SyncAllData.UploadDB());

                    if (uploadRes.Item1)
                    {
                        OnAlertMessage?.Invoke(TextSource.GetText("Msg_Title_Info"), uploadRes.Item2, MessageType.Success);
                    }
                    else
                    {
                        OnAlertMessage?.Invoke(TextSource.GetText("Msg_Title_Error"), uploadRes.Item2, MessageType.Error);
                    }
                },
                null);
        }

        public void ForceMigration()
        {
            // Not awaited, so ForceMigration returns before any event is rewritten, and an
            // exception inside the task is not seen by the caller.
            Task.Run(async () =>
            {
                await CheckEvents();
            });
        }
        public string GetNameInc()
        {
            // Lower-casing first is needed because ToTitleCase leaves all-uppercase words
            // unchanged. Example: "MARIO ROSSI" becomes "Mario Rossi".
            return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(AppManager.Instance?.SyncPropertiesJust?.Name?.ToLower() ?? "n.d.");
        }

        public string GetInitialsInc()
        {
            var nameSurname = AppManager.Instance?.SyncPropertiesJust?.Name;

            if (!string.IsNullOrEmpty(nameSurname))
            {
                // Splits only on two consecutive spaces. Example: "ROSSI  MARIO" gives two parts.
                // "ROSSI MARIO" stays one part and is passed whole, with an empty second argument.
                var nameSurnameArray = nameSurname.Split(new string[] { "  " }, StringSplitOptions.None).ToList();
                return StringHelper.GetClienteInitials(nameSurnameArray[0], nameSurnameArray.Count > 1 ? nameSurnameArray[1] : string.Empty);
            }
            else
            {
                return "";
            }
        }

        async Task CheckEvents()
        {
            // OnLoadingEnd is raised inside the background task after the last save. If a save
            // throws, it is not raised.
            OnLoadingStart?.Invoke();
            await Task.Run(() =>
            {
                List<Evento> events = DBRepository.DBEventoRepo.GetItems().ToList();
                foreach (var item in events)
                {
                    // Stores the negation of CheckItemNotSynced as the sync flag for every event.
                    item.IS_SYNCED = !item.CheckItemNotSynced();
                    // One save per event, so the cost grows with the number of stored events.
                    DBRepository.DBEventoRepo.SaveItem(item);
                }
                OnLoadingEnd?.Invoke();
            });
        }

        public void GoToActionSettings(Settings settingItem)
        {
            switch (settingItem.Action)
            {
                case SettingsAction.Sync:
                    SyncData(false, true, true, true, true);
                    break;
                case SettingsAction.ChangePsw:
                    HandleChangePasswordButtonPressed();
                    break;
                // The Help entry starts the database upload flow, confirmation dialog included.
                case SettingsAction.Help:
                    SendDBToServer();
                    break;
                case SettingsAction.DocNatureWebView:
                    GoToCareNature();
                    break;
                case SettingsAction.DeleteAccount:
                    GoToDeleteAccount();
                    break;
                default:
                    break;
            }
        }

        public async Task<byte[]> LoadImageProfile()
        {
            // Both arguments are passed as null.
            return await FileStore.GetImageProfile(null, null);
        }
    }
}
