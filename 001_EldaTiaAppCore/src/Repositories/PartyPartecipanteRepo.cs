/*
 * Extends SyncRepo for PartyPartecipante: it loads one participant by primary key through Db.Get,
 * sets TotalOrder to 0, and saves the change through the inherited Update with false.
 */
using EldaTia.App.Core.Utilities;
using SQLite;
using System;
using EldaTia.App.Core.DataModels;

namespace EldaTia.App.Core.Repositories
{
    public class PartyPartecipanteRepo : SyncRepo<PartyPartecipante>
    {
        public int DeleteTotalOrder(Guid partyPartecipante)
        {
            var item = Db.Get<PartyPartecipante>(partyPartecipante);
            item.TotalOrder = 0;
            return Update(item, false);
        }
    }
}
