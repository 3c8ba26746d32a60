/*
 * Per-table sync calls. PullSync fetches a table's data, optionally only since a given time, and
 * PushSync sends a push request.
 */
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Models;

namespace EldaTia.App.Core.Interfaces
{
    public interface ISyncApi
    {
        PullResponseModel PullSync(IBaseSyncEntity table, string tableName, string serverTableName, DateTime? since = null);
        PushResponseModel PushSync(PushRequestModel syncModel);
    }
}
