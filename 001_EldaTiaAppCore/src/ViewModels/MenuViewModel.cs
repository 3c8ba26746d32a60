/*
 * Handles navigation from the app menu. Each GoTo method shows one view model, and
 * GoToSpecialSalesPage chooses between two special-sales screens using the sync properties
 * injected at construction.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.ViewModels;
using MvvmCross.Plugin.Location;

namespace EldaTia.App.Core.ViewModels
{
    public class MenuViewModel : JustViewModelBase
    {

        private IJustSyncProperties _syncPropertiesJust;
        public IJustSyncProperties SyncPropertiesJust
        {
            get
            {
                return _syncPropertiesJust;
            }

            private set
            {
                _syncPropertiesJust = value;
            }
        }

        /// <summary>
        /// Stored once here; GoToSpecialSalesPage reads it on every call.
        /// </summary>
        public MenuViewModel(IJustSyncProperties iSyncPropertiesJust)
        {
            SyncPropertiesJust = iSyncPropertiesJust;
        }

        public void GoToEventsPage()
        {
            this.ShowViewModel<EventsViewModel>();
        }
        public void GoToSpecialSalesPage()
        {
            // When the sync properties report the old special-sales view as available,
            // SpecialSalesViewModel is shown and the image-based screen is skipped.
            if (SyncPropertiesJust.IsUseOldSpecialSalesAvailable())
            {
                this.ShowViewModel<SpecialSalesViewModel>();
                return;
            }
            this.ShowViewModel<SpecialSalesImgViewModel>();

        }
        public void GoToSettingsPage()
        {
            this.ShowViewModel<SettingsViewModel>();
        }
        public void GoToRecruitmenPage()
        {
            this.ShowViewModel<RecruitmentsViewModel>();
        }
        public void GoToPartiesPage()
        {
            this.ShowViewModel<PartiesViewModel, PartiesViewModel.Param>(new PartiesViewModel.Param(false));
        }

    }
}
