/*
 * A fetchable list of flat ClientItem rows that treats each party as one visible entry. The base
 * list gets a fetch size of 3, and the visible count and both views group items by party.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EldaTia.App.Core.Collections;


namespace EldaTia.App.Core.Models
{
    public class ClientiItemPartyFetchableList : FetchableDataStoreList<ClientItem>
    {
        public const int FETCH_ROW_NUMBER = 3;

        public ClientiItemPartyFetchableList() : base(FETCH_ROW_NUMBER)
        {
            
        }

        /// <summary>
        /// Counts distinct PartyID values, not rows; for example, five items across two parties
        /// give 2, and a null list gives 0.
        /// </summary>
        protected override int GetVisibleItemsCount()
        {
            var items = this.Items;
            if (items == null)
                return 0;
            var result = items
                .GroupBy(X => X.PartyID)
                .Count();
            return result;
        }

        public List<IGrouping<Guid, ClientItem>> GroupingListByParty
        {
            get { return this.Items.GroupBy(X => X.PartyID).ToList(); } 
        }

        public List<ClientItemParty> GroupingListItemParty
        {
            // The key is the id, PdcName and date together, so items of one party whose name or
            // date differ yield separate entries.
            get { return Items.GroupBy(x => (x.PartyID, x.PdcName, x.PartyDate))
                .Select(x => new ClientItemParty(x.Key.PartyID, x.Key.PdcName, x.Key.PartyDate)).ToList(); }
        }
    }
}
