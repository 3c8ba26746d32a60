/*
 * Holds the party fields shared by client items: party id, PdcName and date. The constructor sets
 * all three; the inherited ID stays unset.
 */
using System;

namespace EldaTia.App.Core.Models
{
    public class ClientItemParty :BaseModel
    {
        public Guid PartyID { get; set; }
        public string PdcName { get; set; }
        public DateTime PartyDate { get; set; }

        public ClientItemParty(Guid partyID, string pdc, DateTime partyDate)
        {
            PartyID = partyID;
            PdcName = pdc;
            PartyDate = partyDate;
        }
    }
}
