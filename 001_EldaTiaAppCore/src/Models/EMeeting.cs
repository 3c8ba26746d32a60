/*
 * Meeting status and type enums. Their values are character codes, and each coded member has a
 * display Description attribute.
 */
using System.ComponentModel;

namespace EldaTia.App.Core.Models
{
    public enum MeetingStatus
    {
        [Description("Non Iniziato")]
        NonIniziato = 'N',
        [Description("In Corso")]
        InCorso = 'I',
        [Description("Chiuso")]
        Chiuso = 'C',
        [Description("Non disponibile")]
        NonDisponibile = 'X'
    }

    public enum MeetingType
    {
        [Description("Libero")]
        Libero = 'L',        //Libero
        [Description("Assemblea")]
        Assemblea = 'A',     //Assemblea
        /// <summary>
        /// Without explicit values, these continue after Assemblea: ASS is 66 and LIB is 67, the
        /// codes of 'B' and 'C'. Neither has a Description.
        /// </summary>
        ASS, LIB             // the names the meeting screen stores in Meeting.Type
    }
}
