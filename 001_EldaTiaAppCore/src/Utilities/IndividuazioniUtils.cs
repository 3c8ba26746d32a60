/*
 * Turns individuazioni data into Italian display text. The state and outcome enums become labels,
 * and the contact option flags become a list of phrases. Two helpers describe how many days ago a
 * date lies. The methods keep no state and can be called in any order.
 */
using EldaTia.App.Core.Models;
using System;
using System.Collections.Generic;



namespace EldaTia.App.Core.Utilities
{
    public class IndividuazioniUtils
    {
        public string DecodeStato(IndividuazioniStato tipo)
        {
            switch (tipo)
            {
                case IndividuazioniStato.Conclusa:
                    return "Conclusa";
                case IndividuazioniStato.DaAssegnare:
                    return "Da assegnare";
                case IndividuazioniStato.DaContattare:
                    return "Da contattare";
                case IndividuazioniStato.InAttesa:
                    return "In attesa";
            }
            // Any state value the switch does not list falls through to this placeholder text.
            return "<non codificato";
        }


        public List<string> DecodeContactOptions(Individuazioni item)
        {
            // Each flag that is set adds one phrase, always in this fixed order, so no flags gives
            // an empty list. Both item and item.Options must be non-null or the first check
            // throws.
            List<string> tipi = new List<string>();
            if (item.Options.Party) tipi.Add("Come acquistare");
            if (item.Options.Products) tipi.Add("Informazioni sui prodotti");
            if (item.Options.Consulente) tipi.Add("Diventare consulente");
            // The consultant name is concatenated as is, and a null name adds nothing between the
            // two spaces.
            if (item.Options.ContactedBy) tipi.Add("Essere contattato da  " + item.Options.ConsulenteName + " ");
            if (item.Options.Other) tipi.Add("Essere contattato");
            if (item.Options.IsCustomer) tipi.Add("Cliente Just");

            return tipi;

        }

        public string DecodeEsito(IndividuazioniEsito esito)
        {
            switch (esito)
            {
                case IndividuazioniEsito.DaGestire:
                    return "Da gestire";
                case IndividuazioniEsito.AcquistatoProdotti:
                    return "Il cliente ha acquistato un prodotto";
                case IndividuazioniEsito.FissatoAppuntamento:
                    return "Il cliente ha fissato un app.to";
                case IndividuazioniEsito.FissatoParty:
                    return "Il cliente ha fissato un party";
                case IndividuazioniEsito.Reclutata:
                    return "Reclutata";
                case IndividuazioniEsito.TroppoLontana:
                    return "Non gestibile, troppo lontata";
                case IndividuazioniEsito.NullaDiFatto:
                    return "Nulla di fatto";
                case IndividuazioniEsito.InAttesa:
                    return "In attesa";
                default:
                    return "<non codificato>";
            }
        }


        public string SetDaysRequest(DateTime date_request)
        {
            string value;
            DateTime now = DateTime.Now;
            // TimeSpan.Days counts whole days and truncates, so a request made 23 hours ago gives
            // 0. A date in the future gives a negative number, which goes to the default branch.
            int days = now.Subtract(date_request).Days;
            switch (days)
            {
                case 0:
                    // Day 0 can still cross midnight. A request at 23:00 yesterday, seen at 08:00
                    // today, is 9 hours old, which gives 0 days. The day of the month differs, so
                    // it reads as one day ago.
                    if (now.Day == date_request.Day)
                        value = "Richesta di oggi";
                    else
                        value = "Richiesta di un giorno fa";
                    break;
                case 1:
                    value = "Richiesta di un giorno fa";
                    break;
                default:
                    value = String.Format("Richiesta di {0} giorni fa", days);
                    break;
            }
            return value;
        }

        public string SetDaysAssigned(DateTime date_request)
        {
            string str;
            DateTime now = DateTime.Now;
            // Unlike SetDaysRequest, there is no calendar-day check here, so a date from late
            // yesterday still reads "oggi" this morning.
            switch (now.Subtract(date_request).Days)
            {
                case 0:
                    str = "oggi";
                    break;
                case 1:
                    str = "un giorno fa";
                    break;
                default:
                    str = String.Format("{0} giorni fa", now.Subtract(date_request).Days);
                    break;
            }
            return str;
        }
    }
}
