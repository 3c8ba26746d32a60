namespace EldaTia.App.Core.Models
{
	/// <summary>
	/// Lower values are higher levels: DIR is 10, INC is 70.
	/// </summary>
	public enum IncaricateLevel
    {
		INC = 70, //incaricata
		AG = 60,  //agente in gestione //Agenti non autorizzati
        AZ = 50,  //agente autorizzato
		SA = 40,  //responsabile di sales area
		SC = 30,  //Capogruppo (SC: C di Capogruppo -- non Capo di Supercapogruppo)
		AZI = 20, //amministratore di azienda
		DIR = 10  //direttore
    }
}
