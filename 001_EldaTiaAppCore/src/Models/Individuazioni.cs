/*
 * Models a contact lead and its parts: personal and location data, notes, candidate assignees with
 * distances, and request options. State is never stored. It is derived on each read from the
 * one-character Esito code together with AssignedCodeAG, and SetEsito and SetAssignedAG are the
 * writers that change it. CreatedDateFormatted and AddressAndCountryFormatted build display
 * strings from these fields. The constructor creates the three child objects so that they start
 * non-null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Utilities;
using Newtonsoft.Json;
using SQLite;

namespace EldaTia.App.Core.Models
{
    /// <summary>
    /// Values are character codes: Esito stores one character whose code is one of these numbers,
    /// for example 65 is 'A' and 66 is 'B'. Superseded by IndividuazioniEsito in EIndividuazioni.cs,
    /// which the code uses; kept under this name.
    /// </summary>
    public enum IndividuazioniEsitoLegacy
    {
        Appuntamento = 65, // A
        Valida = 66, //B
        Scartata = 67,
        DaGestire = 68,
        InAttesa = 70,
        Varie = 81,
        DoppiaAssegnazione = 78,
    }
    /// <summary>
    /// Also character-coded, but State is always computed from Esito and never stored. Superseded
    /// by IndividuazioniStato in EIndividuazioni.cs, which the code uses; kept under this name.
    /// </summary>
    public enum IndividuazioniStatoLegacy
    {
        DaAssegnare = 65,
        DaContattare = 66,
        InAttesa = 67,
        Conclusa = 68,
    }


    public class Individuazioni : BaseModel
    {

        public string FirstName { get; set; }
        public string LastName { get; set; }

        /// <summary>
        /// Joins the two names with one space, so a missing LastName leaves a trailing space.
        /// JsonIgnore keeps it out of serialized output.
        /// </summary>
        [JsonIgnore]
        public string DisplayName
        {
            get
            {

                return $"{FirstName} {LastName}";
            }
        }
        public DateTime CreatedDate { get; set; }
        public string Address { get; set; }
        public string CAP { get; set; }
        public string Province { get; set; }
        public string Country { get; set; }
        public string Sex { get; set; }

        /// <summary>
        /// No Esito means DaAssegnare. Otherwise the first character of Esito is cast to
        /// IndividuazioniEsito. DaGestire becomes DaContattare once an AG code is assigned and
        /// DaAssegnare before that. InAttesa maps to InAttesa, and every other outcome counts as
        /// Conclusa.
        /// </summary>
        public IndividuazioniStato State
        {
            get
            {
                if (Esito == null)
                    return IndividuazioniStato.DaAssegnare;
                // Precondition: a non-null Esito must have at least one character, and only the
                // first character is read.
                IndividuazioniEsito esitoStato = (IndividuazioniEsito)Esito[0];
                switch (esitoStato)
                {
                    // The same outcome yields two states, so SetAssignedAG with a non-null code
                    // moves a DaGestire lead from DaAssegnare to DaContattare without touching
                    // Esito.
                    case IndividuazioniEsito.DaGestire:
                        if (AssignedCodeAG != null)
                            return IndividuazioniStato.DaContattare;
                        else
                            return IndividuazioniStato.DaAssegnare;
                    case IndividuazioniEsito.InAttesa:
                        return IndividuazioniStato.InAttesa;
                    default:
                        return IndividuazioniStato.Conclusa;
                }
            }
        }

        public string Cellular { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public float Latitude { get; set; }
        public float Longitude { get; set; }

        /// <summary>
        /// Recomputed on every read by StringHelper.GetInitials from the two name parts.
        /// </summary>
        public string Initials
        {
            get
            {
                return StringHelper.GetInitials(FirstName, LastName);
            }
        }
        public List<IndividuazioniNotes> Notes { get; set; }
        public List<IndividuazioniAssign> Distances { get; set; }
        public IndividuazioniRequestOptions Options { get; set; }
        public string InfoContact { get; set; }
        public string GlobalNote { get; set; }
        public DateTime? BirthDate { get; set; }
        /// <summary>
        /// Holds one character whose code is an IndividuazioniEsito value. Write it through
        /// SetEsito so that the format and EsitoCreatedDate stay in step.
        /// </summary>
        public string Esito { get; set; }
        public DateTime? EsitoCreatedDate { get; set; }
        public DateTime? ContactedDate { get; set; }
        public DateTime? RecontactDate { get; set; }
        public string AssignedCodeAG { get; set; }
        public string AssignedNameAG { get; set; }
        public string OriginDescription { get; set; }
        public DateTime? AssignedDateAG { get; set; }

        /// <summary>
        /// Sets the code and the date together. A non-null code is what lets State report
        /// DaContattare for a DaGestire lead.
        /// </summary>
        public void SetAssignedAG(string codeAG, DateTime dateAssigned)
        {
            AssignedCodeAG = codeAG;
            AssignedDateAG = dateAssigned;
        }

        /// <summary>
        /// A concluded lead shows its full creation time in dd/MM/yyyy HH:mm:ss form. Every other
        /// lead gets the text that IndividuazioniUtils.SetDaysRequest produces from CreatedDate.
        /// Because it reads State, the result changes when Esito or AssignedCodeAG change.
        /// </summary>
        public string CreatedDateFormatted
        {
            get
            {
                if (State == IndividuazioniStato.Conclusa)
                    return CreatedDate.ToString("dd/MM/yyyy HH:mm:ss");
                else
                    return new IndividuazioniUtils().SetDaysRequest(CreatedDate);

            }
        }

        /// <summary>
        /// The second line starts from CAP, or from Country alone when CAP is empty, and then
        /// appends the province in brackets. For example, CAP "12345", Country "Town" and Province
        /// "AB" give "12345 Town (AB)". An Address that is empty or shorter than four characters is
        /// dropped; otherwise it sits on its own line above.
        /// </summary>
        public string AddressAndCountryFormatted
        {
            get
            {

                string secondLine = CAP;
                if (string.IsNullOrEmpty(secondLine))
                    secondLine = Country;
                else
                    secondLine += " " + Country;
                if (!string.IsNullOrEmpty(Province))
                    secondLine += $" ({Province})";
                if (string.IsNullOrEmpty(Address) || Address.Length < 4)
                    return secondLine;
                return Address + Environment.NewLine + secondLine;
            }
        }
        /// <summary>
        /// Creates the child lists and options so callers can add to them without null checks.
        /// </summary>
        public Individuazioni()
        {
            Notes = new List<IndividuazioniNotes>();
            Distances = new List<IndividuazioniAssign>();
            Options = new IndividuazioniRequestOptions();
        }

        /// <summary>
        /// Stores the enum value as its character, the inverse of the cast in State, and stamps
        /// EsitoCreatedDate with the local time.
        /// </summary>
        public void SetEsito(IndividuazioniEsito esito)
        {
            Esito = ((char)esito).ToString();
            EsitoCreatedDate = DateTime.Now;
        }
        public void SetDataContatto(DateTime contactedDate)
        {
            ContactedDate = contactedDate;
        }
    }

    /// <summary>
    /// Flags and a name describing what a lead asked for. Every new Individuazioni starts with a
    /// default instance.
    /// </summary>
    public class IndividuazioniRequestOptions
    {
        public bool Party { get; set; }
        public bool Products { get; set; }
        public bool Consulente { get; set; }
        public bool ContactedBy { get; set; }
        public string ConsulenteName { get; set; }
        public bool Other { get; set; }
        public bool IsCustomer { get; set; }
    }

    /// <summary>
    /// A dated note with an optional reminder date and time, tied to a lead through the
    /// IndividuazioneID string.
    /// </summary>
    public class IndividuazioniNotes : BaseModel
    {
        public DateTime? CreatedDate { get; set; }
        public string Note { get; set; }
        public DateTime? DataRemember { get; set; }
        public TimeSpan? HoursRemember { get; set; }
        public string IndividuazioneID { get; set; }
        public string Type { get; set; }
    }
    /// <summary>
    /// One candidate assignee for a lead, with its position, a distance text, a count of recent
    /// assignments and selection flags.
    /// </summary>
    public class IndividuazioniAssign : BaseModel
    {
        public string CodeAG { get; set; }
        public string NameAG { get; set; }
        public float Latitude { get; set; }
        public float Longitude { get; set; }
        public string InfoDistance { get; set; }
        public string CountryAG { get; set; }

        /// <summary>
        /// Splits NameAG on a two-space separator and passes the first two pieces to
        /// StringHelper.GetInitials, so "AAA  BBB" gives "AAA" and "BBB". NameAG must be non-null
        /// and hold at least one double space, or split[1] is out of range.
        /// </summary>
        public string Initials
        {
            get
            {
                var split = NameAG.Split(new string[] { "  " },StringSplitOptions.None).ToList();
                return StringHelper.GetInitials(split[0], split[1]);
            }
        }
        public string IndividuazioneID { get; set; }
        public int AssignedInLast90Days { get; set; }
        public bool isFirst { get; set; }
        public bool isLast { get; set; }
        public string Cellular { get; set; }
        public string UrlPhoto { get; set; }
        public bool isSelected { get; set; }
    }

}
