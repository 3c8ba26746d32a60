/*
 * View model that only exposes the sync properties object handed to its constructor, which cannot
 * be replaced from outside the class after construction.
 */
using EldaTia.App.Core.Interfaces;

namespace EldaTia.App.Core.ViewModels
{
    public class GenericViewModel : JustViewModelBase
    {
        #region Public Properties & Variables
        private IJustSyncProperties _syncPropertiesJust;
        public IJustSyncProperties SyncPropertiesJust
        {
            get { return _syncPropertiesJust; }
            private set { _syncPropertiesJust = value; }
        }

        #endregion

        #region Constructor

        public GenericViewModel(IJustSyncProperties updatedSyncProperties)
        {
            this.SyncPropertiesJust = updatedSyncProperties;
        }

        #endregion
    }
}
