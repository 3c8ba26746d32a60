namespace EldaTia.App.Core.Models
{
    /// <summary>
    /// Stored as the character code of each letter, for example DaGestire is 'A', value 65.
    /// </summary>
    public enum IndividuazioniEsito
    {
        DaGestire = 'A',
        InAttesa = 'S',
        AcquistatoProdotti = 'B',
        FissatoParty = 'C',
        FissatoAppuntamento = 'F',
        Reclutata = 'D',
        TroppoLontana = 'E',
        NullaDiFatto = 'N'
    }

    /// <summary>
    /// Stored as numbers; DaAssegnare is not shown in the app.
    /// </summary>
    public enum IndividuazioniStato
    {
        DaAssegnare = 0, // in realtà non lo tiriamo fuori nell'app, è gestito direttamente dal CRM
        DaContattare = 1,
        Conclusa = 2,
        InAttesa = 3,
        Rifiutata = 4
    }
}
