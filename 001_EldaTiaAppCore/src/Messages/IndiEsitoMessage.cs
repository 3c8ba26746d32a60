/*
 * MvvmCross messenger message bundling an Individuazioni record with its outcome, free-text notes
 * and an optional recontact date, all set through the constructor.
 */
using EldaTia.App.Core.Models;
using MvvmCross.Plugin.Messenger;
using System;

namespace EldaTia.App.Core.Messages
{
    public class IndiEsitoMessage : MvxMessage
    {
        public IndiEsitoMessage(object sender, Individuazioni individuazione, string notes, DateTime? recontactDate, IndividuazioniEsito indiEsito) : base(sender)
        {
            this.Individuazione = individuazione;
            this.Notes = notes;
            this.IndiEsito = indiEsito;
            this.RecontactDate = recontactDate;
        }
        public string Notes { get; set; }
        public IndividuazioniEsito IndiEsito { get; set; }
        /// <summary>
        /// Get-only, so the recontact date is fixed at construction while the other three
        /// properties can still be reassigned.
        /// </summary>
        public DateTime? RecontactDate { get; }
        public Individuazioni Individuazione { get; set; }
    }
}
