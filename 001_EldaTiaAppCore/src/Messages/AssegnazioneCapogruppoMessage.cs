/*
 * MvvmCross messenger message that hands one Individuazioni record from a sender to subscribers;
 * the record stays settable after construction.
 */
using EldaTia.App.Core.Models;
using MvvmCross.Plugin.Messenger;

namespace EldaTia.App.Core.Messages
{
    public class AssegnazioneCapogruppoMessage : MvxMessage
    {
        public AssegnazioneCapogruppoMessage(object sender, Individuazioni individuazione) : base(sender)
        {
            this.Individuazione = individuazione;
        }
        public Individuazioni Individuazione { get; set; }
    }
}
