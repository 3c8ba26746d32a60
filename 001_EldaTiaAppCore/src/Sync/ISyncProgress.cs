/*
 * Delegate type for handlers that receive a SyncProgress value.
 */
namespace EldaTia.App.Core.Sync
{
    public delegate void SyncProgressDelegate(SyncProgress syncProgress);
}
