/*
 * Models a response that carries a list of received scan events, each with the Incaricata code,
 * name, creation time and scanned barcode, and a separate count of those events held on the
 * server.
 */
using System;

namespace EldaTia.App.Core.DataModels
{
    public class BeepateRicevuteContatoriEventoModel
    {
        public BeepateRicevuteEventoModel[]? ListBeeppateEvento { get; set; }
        public int? NumBeeppateEventoServer { get; set; }
    }
    public class BeepateRicevuteEventoModel
    {
       
        public string? CodIncaricata { get; set; } = null;
        public string? Nome {  get; set; } = null;
        public DateTime? Creato_il {  get; set; } = null;
        public string? Barcode_letto {  get; set; } = null; 
    }
}
