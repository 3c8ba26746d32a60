/*
 * Lets the user pick one of the weeks offered for copying and downloads that week's assignments
 * from the server. It turns them into display rows and sends them as confirmations for the current
 * week through the inherited ConfermaTratte flow. Rows built for a week are cached in
 * TratteCopiaSettimane, so returning to a week reuses them without a new request. Params must be
 * set before ViewAppeared, which selects the last week in WeekCopy and so starts the first load.
 * After a successful confirmation the rows are published as a TratteCopyMessage for the list
 * screen, and this screen closes.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EldaTia.App.Core.ViewModels
{
    public class TratteCopyViewModel : TratteSaveViewModel
    {
        //params
        public Param Params => (Param)Parameters;

        //properties
        public Action OnRefreshListTratteCopia;
        /// <summary>
        /// Raised by SetWeekSelected right after loading is started; when the week is not cached,
        /// the rows are still being downloaded at that moment.
        /// </summary>
        public Action OnWeekSelected;
        public CopyTratteResponseModel CopyTratteResponse { get; set; }
        /// <summary>
        /// Reads the latest server response, so it reflects the week most recently downloaded,
        /// which is not necessarily WeekSelected.
        /// </summary>
        public List<TrattaCopiaIncaricata> TratteCopiaIncaricata => CopyTratteResponse?.Inc;
        public List<TrattaCopiaIncaricataCell> TratteCopiaRows { get; private set; }
        public string WeekSelected { get; private set; }
        public void SetWeekSelected(string codWeek)
        {
            WeekSelected = codWeek;
            LoadTratteCopia();
            OnWeekSelected?.Invoke();
        }
        public Dictionary<string, List<TrattaCopiaIncaricataCell>> TratteCopiaSettimane { get; private set; } = new Dictionary<string, List<TrattaCopiaIncaricataCell>>();

        public TratteCopyViewModel() { }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // Starts from the last entry of WeekCopy; the list screen passes the weeks sorted by
            // their string form, so this is the last one in that order.
            SetWeekSelected(Params.WeekCopy[Params.WeekCopy.Count - 1]);
        }

        /// <summary>
        /// Builds one cell per assignment in the latest response and caches the list under
        /// weekToCopy. Each Name must hold the surname and first name separated by two spaces: for
        /// "ROSSI  MARIA" the double space is at index 5, so the surname is "ROSSI" and the first
        /// name, taken from index 7, is "MARIA".
        /// </summary>
        private void LoadTratteCopiaRows(string weekToCopy)
        {
            TratteCopiaRows = new List<TrattaCopiaIncaricataCell>();
            foreach (var trattaCopia in TratteCopiaIncaricata)
            {
                TratteCopiaRows.Add(new TrattaCopiaIncaricataCell()
                {
                    AddressCode = trattaCopia.AddressCode,
                    Code = trattaCopia.Code,
                    Name = trattaCopia.Name,
                    Initials = StringHelper.GetClienteInitials(trattaCopia.Name.Substring(0, trattaCopia.Name.IndexOf("  ")), trattaCopia.Name.Substring(trattaCopia.Name.IndexOf("  ") + 2)),
                    AddressDesc = TratteUtils.GetAddressWithPrefix(
                        Params.TratteCapogruppo.Where(x => x.Code == trattaCopia.AddressCode)
                            .Select(x => x.Code == "ZZ/ALTRO" ? x.Code : x.Desc)
                            .SingleOrDefault()
                        ),
                    Recluta = trattaCopia.Recluta,
                    IsRegularAddress = trattaCopia.IsRegularAddress
                });
            }
            // Dictionary.Add throws if the key already exists; LoadTratteCopia only reaches this
            // point after finding the week absent from the cache.
            TratteCopiaSettimane.Add(weekToCopy, TratteCopiaRows);
        }

        public void LoadTratteCopia()
        {
            var weekToCopy = WeekSelected;
            // A cached week is served synchronously, with no request.
            if (TratteCopiaSettimane.ContainsKey(weekToCopy))
            {
                TratteCopiaRows = TratteCopiaSettimane[weekToCopy];
                OnRefreshListTratteCopia?.Invoke();
                return;
            }
            // The download runs on a thread-pool thread, so the refresh, alert and loading
            // callbacks are invoked from that thread. weekToCopy is captured, so a later change of
            // WeekSelected does not alter which week gets cached.
            Task.Run(async () =>
            {
                OnLoadingStart();
                try
                {
                    AppManager.Instance.WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPI);
                    CopyTratteResponse = await AppManager.Instance.WebApiHelper.CopiaTratte(weekToCopy);

                    // A failed request leaves the week uncached, so selecting it again retries the
                    // download; meanwhile the list is emptied and the error shown.
                    if (TratteCopiaIncaricata == null)
                    {
                        TratteCopiaRows = new List<TrattaCopiaIncaricataCell>();
                        OnRefreshListTratteCopia?.Invoke();
                        OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Error, AppResources.GenericMultiFile_Error, LanguageKeys.MessageType.Error, null, null, null);
                        return;
                    }
                    LoadTratteCopiaRows(weekToCopy);
                    OnRefreshListTratteCopia?.Invoke();
                }
                finally
                {
                    // The finally block ends the loading indicator started above on every path,
                    // including the early return for a failed request.
                    OnLoadingEnd();
                }
            });
        }

        /// <summary>
        /// When a blocking reply's dialog is dismissed, this copy screen closes.
        /// </summary>
        protected override void ActionCloseBlockTratte()
        {
            CloseViewModel();
        }

        /// <summary>
        /// A null reply or one with Success false counts as a failure; BlockTratte true shows the
        /// blocking dialog instead of the generic error.
        /// </summary>
        protected override void ManageConfirmResult(ConfirmTratteResponseModel res)
        {
            if (res == null || !res.Success)
            {
                if (res?.BlockTratte == true)
                {
                    ShowBlockMessage(res.Message);
                }
                else
                {
                    OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Error, AppResources.TratteCopyViewModel_ErrorConfirmTratte, LanguageKeys.MessageType.Error, null, null, null);
                }
            }
            else
            {
                OnAlertMessage?.Invoke(AppResources.TratteCopyViewModel_Successo, AppResources.TratteCopyViewModel_SuccessConfirmTratte, LanguageKeys.MessageType.Success, null, null, null);
                // Sends the confirmed rows to the subscriber that
                // TratteListViewModel.GoToCopyTratte registers, which applies them to its own
                // list.
                MessengerInstance.Publish(new TratteCopyMessage(this, TratteCopiaRows));
                CloseViewModel();
            }
        }

        /// <summary>
        /// Every row currently shown is sent, with empty notes, for Params.CurrentWeek. That is the
        /// week being filled, not the week copied from.
        /// </summary>
        protected override ConfirmTratteRequestModel CreateConfirmModel()
        {
            var IncTratteConfermate = new List<IncaricataConfermaTratta>();
            TratteCopiaRows.ForEach(x =>
            {
                IncTratteConfermate.Add(new IncaricataConfermaTratta
                {
                    AddressCode = x.AddressCode,
                    Code = x.Code,
                    Name = x.Name,
                    AddressNotes = "",
                    AddressType = GetTrattaType(x.AddressCode),
                    IsRegularAddress = x.IsRegularAddress
                });
            });

            return new ConfirmTratteRequestModel
            {
                CodAzi = AppManager.Instance.SyncPropertiesJust.CodAzienda,
                CodAg = AppManager.Instance.SyncPropertiesJust.CodIncaricata,
                Week = Params.CurrentWeek,
                IncTratteConfermate = IncTratteConfermate
            };
        }

        /// <summary>
        /// Returns the type of the first group route with this code; the code must be present in
        /// Params.TratteCapogruppo.
        /// </summary>
        private string GetTrattaType(string code)
        {
            return Params.TratteCapogruppo.FirstOrDefault(x => x.Code == code).Type;
        }

        /// <summary>
        /// Carries the weeks that can be copied, the group routes used to resolve address
        /// descriptions and types, and the target week.
        /// </summary>
        public class Param : ParamSave
        {
            public List<string> WeekCopy;
            public List<Tratte> TratteCapogruppo;
            public string CurrentWeek;
            public Param(List<string> weeksToCopy, List<Tratte> tratteCapogruppo, string currentWeek)
            {
                WeekCopy = weeksToCopy;
                TratteCapogruppo = tratteCapogruppo;
                CurrentWeek = currentWeek;
            }
        }
    }
}
