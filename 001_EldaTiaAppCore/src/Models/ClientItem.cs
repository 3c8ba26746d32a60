/*
 * Represents one item a client has at a party. The party's id, PdcName and date come from
 * ClientItemParty, and this type adds the item code, name, quantity and price list. The product
 * image address is derived from the code.
 */
using System;
using EldaTia.App.Core.Enums;

namespace EldaTia.App.Core.Models
{
    public class ClientItem:ClientItemParty
    {
        public string ItemCode { get; set; }

        /// <summary>
        /// The address is rebuilt on each read by appending ItemCode and ".png" to a fixed base
        /// address.
        /// </summary>
        public string ImageProductUrl => "https://www.products.example/images/" + ItemCode + ".png";

        public string ItemName { get; set; }
        public int Qty { get; set; }
        public string PriceList { get; set; }
        /// <summary>
        /// String equality is ordinal and case-sensitive, so only the exact name of PriceList.B1
        /// gives true.
        /// </summary>
        public bool IsTopStar => PriceList == EldaTia.App.Core.Enums.PriceList.B1.ToString();

        public ClientItem(Guid partyID, string pdc, DateTime partyDate, string codItem, string descrItem, int qtyItem, string priceList):base(partyID,pdc,partyDate)
        {
            ItemCode = codItem;
            ItemName = descrItem;
            Qty = qtyItem;
            PriceList = priceList;
        }
    }
}
