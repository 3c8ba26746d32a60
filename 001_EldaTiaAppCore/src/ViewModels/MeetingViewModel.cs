/*
 * Lists meetings and opens a detail screen to create or edit one, then merges the result back into
 * the list when that screen closes. LoadMeetings fills Meetings from the data store.
 * NewMeetingDetail and EditMeetingDetail both attach OnCloseDetail to the navigation service's
 * DidClose event before showing MeetingDetailViewModel, so the handler is in place before the
 * detail can close. OpenMeeting passes the meeting's join URL to NotificationUtils and forwards
 * its two callbacks to the message and web-view events.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Utilities;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EldaTia.App.Core.ViewModels
{
    public class MeetingViewModel : JustViewModelBase
    {
        public MvxCommand LoadMeetings;
        public List<Meeting> Meetings { get; set; }

        /// <summary>
        /// Resolved from the IoC container on every read rather than stored, so each use asks the
        /// container again.
        /// </summary>
        public IDataStore<Meeting> DataStore => MvvmCross.Mvx.IoCProvider.Resolve<IDataStore<Meeting>>();
        public IMvxNavigationService NavigationService { get; }

        MvxAsyncCommand<Meeting> _newMeetingDetail;
        public MvxAsyncCommand<Meeting> NewMeetingDetail
        {
            get
            {
                return _newMeetingDetail ?? (_newMeetingDetail =
                  new MvxAsyncCommand<Meeting>(ExecuteNewMeetingDetail));
            }
        }

        MvxAsyncCommand<Meeting> _editMeetingDetail;
        public MvxAsyncCommand<Meeting> EditMeetingDetail
        {
            get
            {
                return _editMeetingDetail ?? (_editMeetingDetail =
                  new MvxAsyncCommand<Meeting>(ExecuteEditMeetingDetail));
            }
        }

        MvxAsyncCommand<Meeting> _openMeeting;
        public MvxAsyncCommand<Meeting> OpenMeeting
        {
            get
            {
                return _openMeeting ?? (_openMeeting =
                  new MvxAsyncCommand<Meeting>(ExecuteOpenMeeting));
            }
        }

        public MeetingViewModel(IMvxNavigationService navigationService)
        {
            NavigationService = navigationService;
            
            Meetings = new List<Meeting>();
            // The async work is wrapped in a synchronous MvxCommand, so Execute returns before the
            // store has answered and Meetings fills later.
            LoadMeetings = new MvxCommand(async () => await ExecuteLoadMeetings());
        }

        async Task ExecuteLoadMeetings()
        {
            // Appends to the existing list; items already present are kept.
            Meetings.AddRange(await DataStore.GetItemsAsync());
        }

        async Task ExecuteEditMeetingDetail(Meeting obj)
        {
            NavigationService.DidClose += OnCloseDetail;
            await this.ShowViewModelAsync<MeetingDetailViewModel, MeetingDetailViewModel.Params>
            (new MeetingDetailViewModel.Params(obj, StaticConf.EntityEditPageMode.EDIT));
        }
        
        async Task ExecuteOpenMeeting(Meeting obj)
        {
            NotificationUtils notificationUtils = new NotificationUtils();

            notificationUtils.HandleNotificationAction("1",obj.JoinURL,
            (arg1, arg2, arg3) =>
            {
                OnDefaultMessage?.Invoke(arg1, arg2, arg3, null, null, null);
            },
            (url) =>
            {
                OpenWebView?.Invoke(url);   
            });
   
            // Returns an already completed task so the method keeps its async signature; nothing
            // above is awaited.
            await Task.FromResult<int>(0);
        }


        
        /// <summary>
        /// Runs for every DidClose raised by the navigation service. Only a close that is not
        /// cancelled and comes from a MeetingDetailViewModel changes the list: savedMeeting is
        /// appended and updatedMeeting replaces its match. The handler detaches itself after the
        /// first event it receives, whichever view model closed.
        /// </summary>
        void OnCloseDetail(object sender, IMvxNavigateEventArgs e)
        {
            if (e.Mode == NavigationMode.Close && !e.Cancel)
            {
                if (e.ViewModel is MeetingDetailViewModel detailViewModel)
                {
                    if (detailViewModel.savedMeeting != null)
                    {
                        Meetings.Add(detailViewModel.savedMeeting);
                    }

                    if (detailViewModel.updatedMeeting != null)
                    {
                        UpdateMeeting(detailViewModel.updatedMeeting);
                    }
                }
                OnUIUpdate?.Invoke();
            }
            NavigationService.DidClose -= OnCloseDetail;
        }

        /// <summary>
        /// Replaces by ID. With Meetings holding IDs 1, 2, 3 and an update for 2, the list ends as
        /// 1, 3, 2 because the old entry is removed and the new one appended. An ID that is not in
        /// the list is simply added.
        /// </summary>
        private void UpdateMeeting(Meeting updatedMeeting)
        {
            var meeting = Meetings.FirstOrDefault(x => x.ID == updatedMeeting.ID);
            if (meeting != null)
            {
                Meetings.Remove(meeting);
            }
            Meetings.Add(updatedMeeting);   
        }

        async Task ExecuteNewMeetingDetail(Meeting obj)
        {
            NavigationService.DidClose += OnCloseDetail;
            await this.ShowViewModelAsync<MeetingDetailViewModel, MeetingDetailViewModel.Params>
            (new MeetingDetailViewModel.Params(obj, StaticConf.EntityEditPageMode.NEW));
        }
        public void GoBack()
        {
            CloseCommand.Execute(this);
        }
    }
}
