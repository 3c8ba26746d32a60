/*
 * Starts or cancels a data update and reports progress through SyncEvent.
 */
using EldaTia.App.Core.Sync;

namespace EldaTia.App.Core.Interfaces
{
    public interface ISyncEnvironment
    {
        event SyncEventDelegate SyncEvent;

        void UpdateDataSync();
        void CancelUpdate();
    }
}
