/*
 * Shows the current week's assignments, lets the user give selected entries a route, and sends the
 * changed entries for confirmation through the inherited ConfermaTratte flow. Data is fetched once
 * per instance, on first appearance; the week's open state then decides whether the list is built
 * or a closing alert is shown. Entries live in TratteIncaricata, which multiselect mode swaps for
 * the editable subset while TratteIncaricataBck keeps the full list. The copy screen opens through
 * GoToCopyTratte, and the rows it confirms come back through a messenger subscription that updates
 * matching entries by code.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Enums;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Utilities;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EldaTia.App.Core.ViewModels
{
    public class TratteListViewModel : TratteSaveViewModel
    {
        /// <summary>
        /// Set before the first download so that later appearances skip it; reset when the download
        /// throws, so the next appearance retries.
        /// </summary>
        private bool calltratteLoadedApi = false;

        //properties
        public Action<bool> OnShowHideConfirmTratteButton;
        public Action OnRefreshListTratte;
        public Action OnRaiseEventAfterChangeMode;
        public ConfermaTratteResponseModel ConfermaTratteResponse { get; set; }
        public Week CurrentWeek => ConfermaTratteResponse?.Week;
        /// <summary>
        /// Null when there is no response or no week; LoadTratteData treats that as neither open
        /// nor closed.
        /// </summary>
        public bool? IsWeekOpened => CurrentWeek?.Opened;
        public List<Tratte> Tratte => ConfermaTratteResponse?.Tratte;
        public List<IncaricateTratte> IncaricateTratte => ConfermaTratteResponse?.Inc;
        /// <summary>
        /// Entries with status C or D are excluded, so they are never offered for multiselect
        /// editing.
        /// </summary>
        public List<TrattaIncaricata> EditabledTratteIncaricate => TratteIncaricata?.Where(x => x.Status != OrderState.C.ToString() && x.Status != OrderState.D.ToString())?.ToList();
        public List<TrattaIncaricata> TratteIncaricata { get; set; }
        private List<TrattaIncaricata> TratteIncaricataBck { get; set; }
        /// <summary>
        /// False when the list is null; this value drives the visibility of the confirm button.
        /// </summary>
        public bool IsSomethingChanged => (TratteIncaricata?.Any(x => x.Changed)) ?? false;
        /// <summary>
        /// True only when every entry has an empty address code. An empty list also yields true,
        /// and a null list yields false.
        /// </summary>
        public bool CopyButtonEnabled => TratteIncaricata?.All(x => string.IsNullOrEmpty(x.AddressCode)) ?? false;

        private bool isOnSelectionOtherTratta;

        public bool MultiSelectMode { get; private set; }
        /// <summary>
        /// Entering the mode replaces TratteIncaricata with a new list of the editable entries;
        /// leaving it restores the full list saved by LoadTratteIncaricate. The change-mode event
        /// is optional, but the refresh always fires.
        /// </summary>
        public void SetMultiselectMode(bool multiselectMode, bool isRaiseChangeMode = true)
        {
            MultiSelectMode = multiselectMode;
            TratteIncaricata = multiselectMode ? EditabledTratteIncaricate : TratteIncaricataBck;
            if (isRaiseChangeMode)
                OnRaiseEventAfterChangeMode?.Invoke();
            OnRefreshListTratte?.Invoke();
        }

        //Subscribe
        public MvxSubscriptionToken CopyTratteMessageToken { get; private set; }

        /// <summary>
        /// Counts over the list currently shown, so in multiselect mode only editable entries are
        /// counted.
        /// </summary>
        public int SelectedIncNumber => TratteIncaricata.Count(x => x.Selected);

        //builder
        public TratteListViewModel()
        {
        }

        public override void Prepare()
        {
            base.Prepare();
        }

        public override void Activate()
        {
            base.Activate();
        }

        /// <summary>
        /// The loading indicator started here is ended either by the finally block in
        /// LoadTratteData or, when data was already fetched, in the else branch below.
        /// </summary>
        public override void ViewAppeared()
        {
            base.ViewAppeared();
            OnLoadingStart();
            CheckConnectivity.Execute();
            if (!calltratteLoadedApi)
            {
                calltratteLoadedApi = true;
                LoadTratteData();
            }
            else
            {
                OnLoadingEnd();
            }
        }

        public void LoadTratteData()
        {
            Task.Run(async () =>
            {
                try
                {
                    AppManager.Instance.WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPI);
                    ConfermaTratteResponse = await AppManager.Instance.WebApiHelper.GetTratte();

                    // A closed week shows an alert whose action leaves the screen, and an open
                    // week builds the list. A null state loads nothing and only ends the loading
                    // indicator.
                    if (IsWeekOpened == false)
                    {
                        OnDefaultMessage?.Invoke(string.Format(AppResources.TratteListViewModel_WeekCloseAlertTitle, CurrentWeek?.Current), AppResources.TratteListViewModel_WeekCloseAlertMessage, AppResources.TratteListViewModel_AlertCloseButton, null, () => { GoBack(); }, null);
                    }
                    else if (IsWeekOpened == true)
                    {
                        LoadTratteIncaricate();
                        OnRefreshListTratte?.Invoke();
                    }
                }
                catch (Exception ex)
                {
                    // Clearing the flag lets the next ViewAppeared attempt the download again.
                    calltratteLoadedApi = false;
                    OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Error, ex.Message, LanguageKeys.MessageType.Error, null, null, null);
                }
                finally
                {
                    OnLoadingEnd();
                }
            });
        }

        /// <summary>
        /// Rebuilds the list from the response and saves that same list instance as the full list,
        /// which is restored when multiselect mode ends.
        /// </summary>
        private void LoadTratteIncaricate()
        {
            TratteIncaricata = new List<TrattaIncaricata>();
            IncaricateTratte.ForEach(x => AddTrattaIncaricata(x.Code, x.Name, GetInitials(x.Name), x.Recluta, x.Status, x.AddressCode, GetTrattaAddress(x), x.AddressNotes, false, x.IsRegularAddress));

            TratteIncaricataBck = TratteIncaricata;
        }

        /// <summary>
        /// Resolves the shown address from the route with the entry's code; for ZZ/ALTRO the
        /// entry's free-text notes are used instead of the route description. SingleOrDefault gives
        /// null when no route matches and throws when several do.
        /// </summary>
        private string GetTrattaAddress(IncaricateTratte tratteInc)
        {
            return TratteUtils.GetAddressWithPrefix(
                Tratte.Where(x => x.Code == tratteInc.AddressCode)
                    .Select(x => x.Code == "ZZ/ALTRO" ? tratteInc.AddressNotes : x.Desc)
                    .SingleOrDefault()
                );
        }

        private void AddTrattaIncaricata(string code, string name, string initials, bool isRecluta, string status, string addressCode, string addressDesc, string addressNotes, bool isSelected, bool isAddressRegular)
        {
            TratteIncaricata.Add(new TrattaIncaricata
            {
                Code = code,
                Name = name,
                Initials = initials,
                Recluta = isRecluta,
                Status = status,
                AddressCode = addressCode,
                AddressDesc = addressDesc,
                AddressNotes = addressNotes,
                Selected = isSelected,
                IsRegularAddress = isAddressRegular
            });
        }

        /// <summary>
        /// Name must hold the surname and first name separated by two spaces: "ROSSI  MARIA" has
        /// the double space at index 5, which gives "ROSSI" and then, from index 7, "MARIA".
        /// </summary>
        private string GetInitials(string name)
        {
            var surname = name.Substring(0, name.IndexOf("  "));
            var firstname = name.Substring(name.IndexOf("  ") + 2);
            return StringHelper.GetClienteInitials(surname, firstname);
        }

        private void GoBack()
        {
            Close(this);
        }

        /// <summary>
        /// Subscribes before showing the copy screen so that its published result is received. The
        /// weeks are ordered by their string form, and the copy screen starts from the last one.
        /// The current week becomes the target week of the copy.
        /// </summary>
        public void GoToCopyTratte()
        {
            SubscribeCopyTratteResults();
            var weeksToCopy = ConfermaTratteResponse?.Week_Copy.OrderBy(x => x.ToString()).ToList();
            var param = new TratteCopyViewModel.Param(weeksToCopy, Tratte, CurrentWeek.Current);
            this.ShowViewModel<TratteCopyViewModel, TratteSaveViewModel.ParamSave>(param);
        }

        public void SubscribeCopyTratteResults()
        {
            // Copied rows overwrite the entries with the same code and get status A. They are left
            // unmarked as changed, because the copy screen has already confirmed them on the
            // server.
            CopyTratteMessageToken = MessengerInstance.Subscribe<TratteCopyMessage>((tratteCopied) =>
            {
                foreach (var item in tratteCopied.TratteCopy)
                {
                    UpdateTrattaIncaricata(item.Code, item.Name, item.Initials, item.Recluta, OrderState.A.ToString(), item.AddressCode, item.AddressDesc, false, item.IsRegularAddress);
                }
                OnRefreshListTratte?.Invoke();
                OnShowHideConfirmTratteButton?.Invoke(IsSomethingChanged);
            });
        }

        private void UpdateTrattaIncaricata(string code, string name, string initials, bool isRecluta, string status, string addressCode, string addressDesc, bool isSelected, bool isRegularAddress)
        {
            // Matches on Code within the list currently shown; a code that is not found is
            // skipped.
            var trattaInc = TratteIncaricata.FirstOrDefault(x => x.Code == code);
            if (trattaInc == null)
                return;
            trattaInc.Name = name;
            trattaInc.Initials = initials;
            trattaInc.Recluta = isRecluta;
            trattaInc.Status = status;
            trattaInc.AddressCode = addressCode;
            trattaInc.AddressDesc = addressDesc;
            trattaInc.Selected = isSelected;
            trattaInc.Changed = false;
            trattaInc.IsRegularAddress = isRegularAddress;
        }

        /// <summary>
        /// Both Refresh and Dispose drop the copy subscription, so no later copy message reaches
        /// this instance.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            UnsubscribeCopyTratte();
        }

        public override void Dispose()
        {
            base.Dispose();
            UnsubscribeCopyTratte();
        }

        private void UnsubscribeCopyTratte()
        {
            if (CopyTratteMessageToken != null)
            {
                MessengerInstance.Unsubscribe<TratteCopyMessage>(CopyTratteMessageToken);
            }
        }

        /// <summary>
        /// With unsaved changes, a confirmation dialog opens and receives CloseViewModel as its
        /// action; otherwise the screen closes at once.
        /// </summary>
        public void CloseTratte()
        {
            if (IsSomethingChanged)
            {
                OnDefaultMessage(AppResources.TratteListViewModel_AlertCloseTitle, AppResources.TratteListViewModel_AlertCloseText, AppResources.TratteListViewModel_AlertCloseRightButton, AppResources.TratteListViewModel_AlertCloseLeftButton, CloseViewModel, null);
            }
            else
            {
                CloseViewModel();
            }
        }

        /// <summary>
        /// Only selected entries whose route differs, or whose ZZ/ALTRO notes differ, are updated.
        /// For example, a selected entry on ZZ/ALTRO with notes "A" is updated when set to ZZ/ALTRO
        /// with notes "B", while one already on the same ordinary route is left as is and stays
        /// selected. Updated entries are marked changed and deselected.
        /// </summary>
        public void SetTratta(Tratte tratta, string trattaNotes = null)
        {
            TratteIncaricata.Where(x => x.Selected && (x.AddressCode != tratta.Code || (x.AddressCode == "ZZ/ALTRO" && x.AddressNotes != trattaNotes)))
                .ToList()
                .ForEach(x =>
                {
                    x.AddressCode = tratta.Code;
                    // Non-empty notes replace the route description in the shown address.
                    x.AddressDesc = TratteUtils.GetAddressWithPrefix(string.IsNullOrEmpty(trattaNotes) ? tratta.Desc : trattaNotes);
                    x.AddressNotes = trattaNotes;
                    x.Changed = true;
                    x.Selected = false;
                });
            // Leaves multiselect mode and raises the change-mode event only when the view was in
            // that mode.
            SetMultiselectMode(false, MultiSelectMode);
            OnShowHideConfirmTratteButton?.Invoke(IsSomethingChanged);
            OnRefreshListTratte?.Invoke();
        }

        /// <summary>
        /// When nothing is selected, or the list is null, this shows an info alert and returns
        /// false.
        /// </summary>
        public bool IsSomeIncaricateSelected()
        {
            if (TratteIncaricata?.Any(x => x.Selected) == true)
                return true;
            else
                OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, AppResources.TratteListViewModel_AlertNoSelection, LanguageKeys.MessageType.Info, null, null, null);
            return false;
        }

        public void DeselectSelectedIncaricate()
        {
            TratteIncaricata?.ForEach(x => x.Selected = false);
        }

        public string GetNameIncaricataSelected()
        {
            // Collapses the double space between surname and first name into one; returns an empty
            // string when nothing is selected.
            return (TratteIncaricata?.FirstOrDefault(x => x.Selected))?.Name.Replace("  ", " ") ?? "";
        }

        /// <summary>
        /// A null reply or one with Success false is a failure; BlockTratte true shows the blocking
        /// dialog, whose close action does nothing on this screen. On success the changed flags are
        /// cleared and the screen stays open.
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
                    OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Error, AppResources.TratteListViewModel_ErrorConfirmTratte, LanguageKeys.MessageType.Error, null, null, null);
                }
            }
            else
            {
                OnAlertMessage?.Invoke(AppResources.TratteListViewModel_Successo, AppResources.TratteListViewModel_SuccessConfirmTratte, LanguageKeys.MessageType.Success, null, null, null);
                SetIncChanged(false);
                OnRefreshListTratte?.Invoke();
            }
        }

        /// <summary>
        /// Applies to the list currently shown, then updates the confirm button from the new state.
        /// </summary>
        private void SetIncChanged(bool changed)
        {
            TratteIncaricata.ForEach(x => x.Changed = changed);
            OnShowHideConfirmTratteButton?.Invoke(IsSomethingChanged);
        }

        /// <summary>
        /// Only entries marked changed are sent, together with their notes, for the current week.
        /// </summary>
        protected override ConfirmTratteRequestModel CreateConfirmModel()
        {
            var IncTratteConfermate = new List<IncaricataConfermaTratta>();
            TratteIncaricata.Where(x => x.Changed).ToList()
                .ForEach(x =>
                {
                    IncTratteConfermate.Add(new IncaricataConfermaTratta
                    {
                        AddressCode = x.AddressCode,
                        Code = x.Code,
                        Name = x.Name,
                        AddressNotes = x.AddressNotes,
                        AddressType = GetTrattaType(x.AddressCode),
                        IsRegularAddress = x.IsRegularAddress
                    });
                });

            return new ConfirmTratteRequestModel
            {
                CodAzi = AppManager.Instance.SyncPropertiesJust.CodAzienda,
                CodAg = AppManager.Instance.SyncPropertiesJust.CodIncaricata,
                Week = CurrentWeek.Current,
                IncTratteConfermate = IncTratteConfermate
            };
        }

        /// <summary>
        /// Returns the type of the first route with this code; the code must be present in Tratte.
        /// </summary>
        private string GetTrattaType(string code)
        {
            return Tratte.FirstOrDefault(x => x.Code == code).Type;
        }

        public bool IsOnSelectionTratte { get; set; }

        /// <summary>
        /// The setter raises OnOtherTrattaSelected on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public bool IsOnSelectionOtherTratta
        {
            get
            {
                return isOnSelectionOtherTratta;
            }
            set
            {
                isOnSelectionOtherTratta = value;
                OnOtherTrattaSelected?.Invoke(value);
            }
        }

        public Action<bool> OnOtherTrattaSelected;

        public class Param : ParamSave
        {
            public Param()
            {
            }
        }
    }
}
