/*
 * MvvmCross messenger message carrying one Individuazioni record; as its own type, subscribers
 * receive it apart from other messages with the same payload.
 */
using EldaTia.App.Core.Models;
using MvvmCross.Plugin.Messenger;

namespace EldaTia.App.Core.Messages
{
    public class RefreshIndividuazioneMessage : MvxMessage
    {
        public RefreshIndividuazioneMessage(object sender, Individuazioni individuazione) : base(sender)
        {
            this.Individuazione = individuazione;
        }
        public Individuazioni Individuazione { get; set; }
    }
}
