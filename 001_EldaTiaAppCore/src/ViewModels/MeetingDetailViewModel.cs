/*
 * Creates or edits a single meeting. Init picks the meeting to work on from the navigation
 * parameters. The Salva command validates it, adds or updates it in the meeting data store
 * resolved from the IoC container, and closes the page, leaving the result in savedMeeting or
 * updatedMeeting. A separate command refills the Incaricate list from GetIncaricateAsync.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Navigation;
using EldaTia.App.Core.Models;
using MvvmCross.Commands;
using System.Threading.Tasks;
using EldaTia.App.Core.DataModels;
using MvvmCross;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Utilities;
using MvvmCross.Plugin.Messenger;
using static EldaTia.App.Core.ViewModels.CreateEditAppuntamentoViewModel;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Localization;

namespace EldaTia.App.Core.ViewModels
{
    public class MeetingDetailViewModel : JustViewModelBase<MeetingDetailViewModel.Params>
    {

        public Meeting MeetingItem => meeting;
        public IMvxNavigationService NavigationService { get; }
        /// <summary>
        /// Resolved from the IoC container on every access.
        /// </summary>
        public IDataStore<Meeting> DataStore => Mvx.IoCProvider.Resolve<IDataStore<Meeting>>();
        public IJustSyncProperties SyncPropertiesJust { get; private set; }

        public DateTime? DataInizio;
        public TimeSpan? OraInizio;
        private MvxAsyncCommand<Meeting> _commandSalva;
        private MvxAsyncCommand _commandAddPartecipant;

        IModelsUtilities ModelsUtilities;
        Meeting meeting;
        /// <summary>
        /// Only one of these is set per successful save: updatedMeeting for any mode other than
        /// NEW, savedMeeting for NEW.
        /// </summary>
        public Meeting updatedMeeting;
        public Meeting savedMeeting;
        public MvxCommand LoadIncaricate;
        /// <summary>
        /// Created once in the constructor and refilled in place by ExecuteLoadIncaricate, so
        /// anyone holding this reference sees the new contents.
        /// </summary>
        public List<Incaricate> Incaricate;

        public class Params : VQMvxParams
        {
            public Meeting MeetingItem { get; set; }
            public StaticConf.EntityEditPageMode EditMode { get; set; }

            public Params(Meeting _meeting, StaticConf.EntityEditPageMode _editMode)
            {
                this.MeetingItem = _meeting;
                this.EditMode = _editMode;
            }
        }

        public MeetingDetailViewModel(IMvxNavigationService navigationService, IModelsUtilities iModelsUtilities, IJustSyncProperties iSyncPropertiesJust)
        {
            NavigationService = navigationService;
            ModelsUtilities = iModelsUtilities;
            LoadIncaricate = new MvxCommand(async () => await ExecuteLoadIncaricate());
            SyncPropertiesJust = iSyncPropertiesJust;
            Incaricate = new List<Incaricate>();
        }

        private async Task ExecuteLoadIncaricate()
        {
            // The list is cleared before the await, so it stays empty until GetIncaricateAsync
            // returns.
            Incaricate.Clear();
            Incaricate.AddRange(await GetIncaricateAsync());
        }


        /// <summary>
        /// Builds 100 entries whose names and codes carry the index 0 to 99. Level cycles 10, 20,
        /// 30, 40, 0: for i = 3 it is 10 * (4 % 5) = 40, and for i = 4 it is 10 * (5 % 5) = 0.
        /// </summary>
        public async Task<List<Incaricate>> GetIncaricateAsync(int? take = null, int? skip = null, bool forceRefresh = false)
        {
            List<Incaricate> incaricate = new List<Incaricate>();

            for (int i = 0; i < 100; i++)
            {
                incaricate.Add(new Models.Incaricate()
                {
                    CodAzi = "JUST1",
                    Name = "nome" + i,
                    CodInc = "codInc" + i,
                    CodAg = "CodAg" + i,
                    CodAz = "CodAz" + i,
                    CodSa = "CodSa" + i,
                    CodSc = "CodSc" + i,
                    Level = 10 * ((i + 1) % 5)
                });
            }

            return await System.Threading.Tasks.Task.FromResult(incaricate);
        }


        #region Inherited functions


        /// <summary>
        /// The mode is read from Parameters, the meeting from parameter. EDIT takes the passed
        /// meeting as it is. Any other mode reuses the passed meeting, or creates a new one with a
        /// fresh Guid string as ID when none was passed. The meeting is chosen before base.Init
        /// runs.
        /// </summary>
        protected override void Init(Params parameter)
        {
            if (Parameters.EditMode == StaticConf.EntityEditPageMode.EDIT)
            {
                meeting = parameter.MeetingItem;
            }
            else
            {
                if (parameter.MeetingItem == null)
                {
                    meeting = new Meeting();
                    meeting.ID = Guid.NewGuid().ToString();
                }
                else
                {
                    meeting = parameter.MeetingItem;
                }
            }

            base.Init(parameter);
        }

        public override void Activate()
        {
            base.Activate();
        }

        #endregion



        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public MvxAsyncCommand<Meeting> Salva => _commandSalva ?? (_commandSalva = new MvxAsyncCommand<Meeting>(ExecuteSave));
        private async Task ExecuteSave(Meeting obj)
        {
            // Validation checks MeetingItem, the meeting chosen in Init, while storing uses obj,
            // the command argument. NEW adds the item; every other mode updates it.
            if (ModelsUtilities.IsPossibleSave(this.MeetingItem))
            {
                bool isStored = true;

                if (Parameters.EditMode == StaticConf.EntityEditPageMode.NEW)
                    isStored = await DataStore.AddItemAsync(obj);
                else
                    isStored = await DataStore.UpdateItemAsync(obj);

                if (isStored)
                {
                    if (Parameters.EditMode == StaticConf.EntityEditPageMode.NEW)
                        savedMeeting = obj;
                    else
                        updatedMeeting = obj;
                    // The page closes only after a successful store. A failed store leaves it open
                    // and shows an error alert.
                    CloseViewModel();
                }
                else
                {
                    OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, AppResources.MeetingDetailViewModel_ProblemWithStoring, LanguageKeys.MessageType.Error, null, null, null);
                }
            }
            else
            {
                OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, AppResources.MeetingDetailViewModel_CheckFieldsBeforeSave, LanguageKeys.MessageType.Error, null, null, null);
            }
        }

        public MvxAsyncCommand AddPartecipant => _commandAddPartecipant ?? (_commandAddPartecipant = new MvxAsyncCommand(ExecuteAddPartecipant));
        private async Task ExecuteAddPartecipant()
        {
            await Task.FromResult(0);
        }
    }
}
