/*
 * Delegate type of ISyncEnvironment.SyncEvent, which receives a SyncStates value.
 */
namespace EldaTia.App.Core.Sync
{
    public delegate void SyncEventDelegate(SyncStates state);
}
