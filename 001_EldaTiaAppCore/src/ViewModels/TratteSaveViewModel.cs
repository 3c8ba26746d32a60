/*
 * Runs the confirmation call for the tratte screens. ConfermaTratte asks the subclass for a
 * request through CreateConfirmModel, sends it to the server on a thread-pool task, and passes the
 * reply to ManageConfirmResult. Subclasses override these hooks and ActionCloseBlockTratte; the
 * base versions do nothing or return null.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Utilities;
using System;
using System.Threading.Tasks;

namespace EldaTia.App.Core.ViewModels
{
    public class TratteSaveViewModel : JustViewModelBase<TratteSaveViewModel.ParamSave>
    {
        public TratteSaveViewModel()
        {
        }

        public void ConfermaTratte()
        {
            Task.Run(async () =>
            {
                try
                {
                    OnLoadingStart();
                    // The request is built inside the try block, so a failure while building it is
                    // tracked and reported like a failed call.
                    var conferma = CreateConfirmModel();
                    AppManager.Instance.WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPI);
                    var res = await AppManager.Instance.WebApiHelper.ConfirmTratte(conferma);
                    ManageConfirmResult(res);
                }
                catch (Exception ex)
                {
                    Analytics.Track(ex.Message, ex.Source, ex.StackTrace);
                    OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Error, AppResources.TratteSaveViewModel_ErrorConfirmTratte, LanguageKeys.MessageType.Error, null, null, null);
                }
                finally
                {
                    OnLoadingEnd();
                }
            });
        }

        protected virtual ConfirmTratteRequestModel CreateConfirmModel()
        {
            return null;
        }

        protected virtual void ShowBlockMessage(string message)
        {
            // ActionCloseBlockTratte is passed as the dialog's action, so each subclass decides
            // what dismissing a block does.
            OnDefaultMessage?.Invoke(AppResources.TratteSaveViewModel_BlockTratteTitle, message, AppResources.TratteSaveViewModel_BlockTratteCloseButton, null, ActionCloseBlockTratte, null);
        }

        protected virtual void ActionCloseBlockTratte()
        {
        }

        protected virtual void ManageConfirmResult(ConfirmTratteResponseModel res)
        {
        }

        public class ParamSave : VQMvxParams
        {
            public ParamSave()
            {
            }
        }
    }
}
