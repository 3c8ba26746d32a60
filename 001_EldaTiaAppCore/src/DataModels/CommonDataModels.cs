/*
 * Plain data shapes exchanged with the server and shown in pages. They cover weekly route
 * confirmation and copy, folders and files, recruit document states, events and nearby events,
 * home counters, authorised hotels, event invitations and iOS push payloads. Most classes only
 * carry properties, and their JSON keys are the property names unless a JsonProperty attribute
 * renames them. The logic sits in a few read-only properties: NameToShow collapses double spaces,
 * IsEnable filters by Status, EventItem looks up its type description through DBRepository, and
 * InvitiAdEventoModel derives its date text and colour from its own fields.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Repositories;


namespace EldaTia.App.Core.DataModels
{
    #region Week
    /// <summary>
    /// Week code plus whether that week is open. ConfermaTratteResponseModel carries one of these
    /// in its Week property.
    /// </summary>
    public class Week
    {
        public string Current { get; set; }
        public bool Opened { get; set; }
    }

    /// <summary>
    /// A route entry with code, description and type, listed in ConfermaTratteResponseModel.Tratte.
    /// </summary>
    public class Tratte
    {
        public string Code { get; set; }
        public string Desc { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// One assignee row in the route confirmation response, with route code, address data, the
    /// Recluta flag and a status string. TrattaIncaricata builds on it.
    /// </summary>
    public class IncaricateTratte
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string AddressCode { get; set; }
        public bool Recluta { get; set; }
        public string AddressNotes { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Replaces each pair of spaces with one, so "A  B" becomes "A B". Replace does not rescan
        /// its output, so "A   B" becomes "A  B". A null Name yields an empty string.
        /// </summary>
        public string NameToShow => Name?.Replace("  ", " ") ?? "";
        public bool IsRegularAddress { get; set; }

    }
    /// <summary>
    /// Adds display and editing state to IncaricateTratte: initials, an address description, a
    /// selection flag and a changed flag. It also derives IsEnable from the inherited Status.
    /// </summary>
    public class TrattaIncaricata : IncaricateTratte
    {
        public string Initials { get; set; }
        public string AddressDesc { get; set; }
        /// <summary>
        /// True for every Status except the exact strings "C" and "D". The string comparison is
        /// ordinal and case sensitive, so a null Status or a lowercase "c" still counts as enabled.
        /// </summary>
        public bool IsEnable => (Status != "C" && Status != "D");
        public bool Selected { get; set; }

        public bool Changed { get; set; }


    }

    /// <summary>
    /// Response for route confirmation: Week_Copy lists week codes, Week is the current week,
    /// Tratte the routes and Inc the assignees. With no JsonProperty attributes, the keys must
    /// match these names, which Newtonsoft compares case-insensitively when reading.
    /// </summary>
    public class ConfermaTratteResponseModel
    {
        public List<string> Week_Copy { get; set; }
        public Week Week { get; set; }
        public List<Tratte> Tratte { get; set; }
        public List<IncaricateTratte> Inc { get; set; }
    }
    /// <summary>
    /// One confirmed assignee sent to the server. The attributes give camelCase JSON keys, except
    /// IsRegularAddress, which keeps its PascalCase name.
    /// </summary>
    public class IncaricataConfermaTratta
    {
        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "addressCode")]
        public string AddressCode { get; set; }
        [JsonProperty(PropertyName = "addressNotes")]
        public string AddressNotes { get; set; }
        [JsonProperty(PropertyName = "addressType")]
        public string AddressType { get; set; }
        [JsonProperty(PropertyName = "IsRegularAddress")]
        public bool IsRegularAddress { get; set; }
    }

    /// <summary>
    /// Request body for confirming routes. It carries CodAzi, CodAg, the week and the confirmed
    /// assignee list, serialized under the lowercase keys named in the attributes, with the list
    /// under "inc".
    /// </summary>
    public class ConfirmTratteRequestModel
    {
        [JsonProperty(PropertyName = "codAzi")]
        public string CodAzi { get; set; }
        [JsonProperty(PropertyName = "codAg")]
        public string CodAg { get; set; }
        [JsonProperty(PropertyName = "week")]
        public string Week { get; set; }
        [JsonProperty(PropertyName = "inc")]
        public List<IncaricataConfermaTratta> IncTratteConfermate { get; set; }
    }

    /// <summary>
    /// Result of a confirmation call. Success and Message report the outcome, and BlockTratte is a
    /// separate flag returned alongside them.
    /// </summary>
    public class ConfirmTratteResponseModel
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public bool BlockTratte { get; set; }
    }
    #endregion
    #region CopyTratte
    /// <summary>
    /// Assignee row in the copy-routes response. It repeats the code, name, address and recruit
    /// fields of IncaricateTratte without Status or AddressNotes.
    /// </summary>
    public class TrattaCopiaIncaricata
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string AddressCode { get; set; }
        public bool Recluta { get; set; }

        /// <summary>
        /// Same double-space collapse as IncaricateTratte.NameToShow; a null Name gives an empty
        /// string.
        /// </summary>
        public string NameToShow => Name?.Replace("  ", " ") ?? "";
        public bool IsRegularAddress { get; set; }
    }
    /// <summary>
    /// Adds Initials and AddressDesc for display on top of the copied assignee fields.
    /// </summary>
    public class TrattaCopiaIncaricataCell : TrattaCopiaIncaricata
    {
        public string Initials { get; set; }
        public string AddressDesc { get; set; }
    }
    /// <summary>
    /// Week code plus the list of assignees offered for copying.
    /// </summary>
    public class CopyTratteResponseModel
    {
        public string Week { get; set; }
        public List<TrattaCopiaIncaricata> Inc { get; set; }
    }
    #endregion
    #region DirectoryFile
    /// <summary>
    /// Folder record. ID_PARENT_CARTELLA, LIVELLO_CARTELLA and VISIBILE are nullable, so a folder
    /// can arrive without a parent, level or visibility value.
    /// </summary>
    public class DirectoryFileResponseModel
    {
        public Guid ID_CARTELLA { get; set; }
        public string CATEGORIA { get; set; }
        public string PATH_CARTELLA { get; set; }
        public string TITOLO { get; set; }
        public string DESCRIZIONE { get; set; }
        public bool? VISIBILE { get; set; }
        public string AUDIT_CREATO_DA { get; set; }
        public DateTime? AUDIT_CREATO_IL { get; set; }
        public string AUDIT_MODIFICATO_DA { get; set; }
        public DateTime? AUDIT_MODIFICATO_IL { get; set; }
        public Guid? ID_PARENT_CARTELLA { get; set; }
        public int? LIVELLO_CARTELLA { get; set; }
    }

    /// <summary>
    /// File record. ID_CARTELLA is a nullable Guid of the same type as the folder model's
    /// ID_CARTELLA, and DIMENSIONE is a nullable double.
    /// </summary>
    public class FileResponseModel
    {
        public Guid ID_FILE { get; set; }
        public string PATH_FILE { get; set; }
        public Guid? ID_CARTELLA { get; set; }
        public string TITOLO { get; set; }
        public string DESCRIZIONE { get; set; }
        public bool? VISIBILE { get; set; }
        public string AUDIT_CREATO_DA { get; set; }
        public DateTime? AUDIT_CREATO_IL { get; set; }
        public string AUDIT_MODIFICATO_DA { get; set; }
        public DateTime? AUDIT_MODIFICATO_IL { get; set; }
        public double? DIMENSIONE { get; set; }
        public DateTime? ULTIMA_MODIFICA_FILE { get; set; }
    }
    #endregion
    /// <summary>
    /// Recruit document entry with an error message. DESCRIZIONE is a byte array here while
    /// DocumentoScartato uses a string, so the two shapes cannot be swapped.
    /// </summary>
    public class DocumentoReclutaNonValido
    {
        public DocumentoReclutaNonValido()
        {

        }

        public string COD_TIPO_DOC { get; set; }

        public byte[] DESCRIZIONE { get; set; }

        public string BUFFER { get; set; }

        public string ERROR_MSG { get; set; }
    }
    /// <summary>
    /// Discarded document, identified by COD_TIPO_DOC with a text description.
    /// </summary>
    public class DocumentoScartato
    {
        public DocumentoScartato()
        {

        }

        public string COD_TIPO_DOC { get; set; }

        public string DESCRIZIONE { get; set; }
    }

    /// <summary>
    /// State of one document type within one recruitment GUID. SCARTATO marks it as discarded, and
    /// MOTIVO_SCARTO holds the reason.
    /// </summary>
    public class DocumentoStato
    {
        public DocumentoStato()
        {

        }
        public Guid GUID_RECLUTAMENTO { get; set; }
        public string COD_TIPO_DOC { get; set; }
        public bool SCARTATO { get; set; }
        public string MOTIVO_SCARTO { get; set; }
    }

    #region Eventi
    /// <summary>
    /// Same fields as EventiModels plus the nullable ELIMINATO flag. Both nest their participants
    /// as a list of EventiPartecipantiModels.
    /// </summary>
    public class EventiEliminatoModels
    {
        public Nullable<bool> ELIMINATO { get; set; }
        public string COD_AZI { get; set; }
        public Nullable<Guid> COD_EVENTO_SERVER { get; set; }
        public Guid COD_EVENTO { get; set; }
        public Nullable<Guid> COD_TIPO { get; set; }
        public Nullable<DateTime> DATA { get; set; }
        public string COD_HOTEL { get; set; }
        public string COD_AZ { get; set; }
        public Nullable<DateTime> CREATO_IL { get; set; }
        public Nullable<DateTime> SINCRONIZZATO_IL { get; set; }
        public string TITOLO { get; set; }
        public string NOTE { get; set; }
        public byte[] AUTO_QRCODE { get; set; }
        public Nullable<decimal> ULTIMA_LATITUDINE { get; set; }
        public Nullable<decimal> ULTIMA_LONGITUDINE { get; set; }
        public List<EventiPartecipantiModels> Partecipanti { get; set; }
    }

    public class EventiModels
    {
        public string COD_AZI { get; set; }
        public Nullable<Guid> COD_EVENTO_SERVER { get; set; }
        public Guid COD_EVENTO { get; set; }
        public Nullable<Guid> COD_TIPO { get; set; }
        public Nullable<DateTime> DATA { get; set; }
        public string COD_HOTEL { get; set; }
        public string COD_AZ { get; set; }
        public Nullable<DateTime> CREATO_IL { get; set; }
        public Nullable<DateTime> SINCRONIZZATO_IL { get; set; }
        public string TITOLO { get; set; }
        public string NOTE { get; set; }
        public byte[] AUTO_QRCODE { get; set; }
        public Nullable<decimal> ULTIMA_LATITUDINE { get; set; }
        public Nullable<decimal> ULTIMA_LONGITUDINE { get; set; }
        public List<EventiPartecipantiModels> Partecipanti { get; set; }
    }

    /// <summary>
    /// One participant of an event, linked by COD_EVENTO, with the barcode read and the last
    /// coordinates as nullable decimals.
    /// </summary>
    public class EventiPartecipantiModels
    {
        public string COD_AZI { get; set; }
        public Guid COD_EVENTO { get; set; }
        public string COD_INC { get; set; }
        public Nullable<DateTime> CREATO_IL { get; set; }
        public Nullable<DateTime> SINCRONIZZATO_IL { get; set; }
        public string BARCODE_LETTO { get; set; }
        public Nullable<decimal> ULTIMA_LATITUDINE { get; set; }
        public Nullable<decimal> ULTIMA_LONGITUDINE { get; set; }
    }

    /// <summary>
    /// Models.Evento extended for display with a place text, a colour state and a type description
    /// fetched from the local repository.
    /// </summary>
    public class EventItem : Models.Evento
    {
        public EventItem()
        {

        }

        /// <summary>
        /// Copies eighteen fields from e onto ei, one assignment each, and reads nothing from this.
        /// LUOGO and COLOR_EVENT, declared on EventItem, are left as ei already had them.
        /// </summary>
        public void EventItemClone(ref EventItem ei, Models.Evento e)
        {
            ei.COD_AZI = e.COD_AZI;
            ei.COD_EVENTO = e.COD_EVENTO;
            ei.COD_EVENTO_SERVER = e.COD_EVENTO_SERVER;
            ei.COD_TIPO = e.COD_TIPO;
            ei.DATA = e.DATA;
            ei.COD_HOTEL = e.COD_HOTEL;
            ei.COD_AZ = e.COD_AZ;
            ei.CREATO_IL = e.CREATO_IL;
            ei.SINCRONIZZATO_IL = e.SINCRONIZZATO_IL;
            ei.TITOLO = e.TITOLO;
            ei.NOTE = e.NOTE;
            ei.AUTO_QRCODE = e.AUTO_QRCODE;
            ei.ULTIMA_LATITUDINE = e.ULTIMA_LATITUDINE;
            ei.ULTIMA_LONGITUDINE = e.ULTIMA_LONGITUDINE;
            ei.ELIMINATO = e.ELIMINATO;
            ei.M_NUMBER = e.M_NUMBER;
            ei.PARTECIPANTS_DATE_UPDATE = e.PARTECIPANTS_DATE_UPDATE;
            ei.IS_SYNCED = e.IS_SYNCED;

        }

        /// <summary>
        /// Normal and NotSynced are aliases that share the values of TRANSPARENT (0) and BLUE (1),
        /// so comparing against either name of a pair gives the same result.
        /// </summary>
        public enum ColorStates
        {
            TRANSPARENT = 0,
            BLUE = 1,
            Normal = TRANSPARENT,
            NotSynced = BLUE
        }

        /// <summary>
        /// Computed on every read. When COD_TIPO differs from Guid.Empty, the type is fetched from
        /// DBRepository.DBTipoEventoRepo and its DESCRIZIONE is returned; otherwise the result is
        /// empty. Each refresh of a binding therefore queries the repository again.
        /// </summary>
        public string DESCR_TIPO
        {
            get
            {
                var codTipo = this.COD_TIPO;

                if (codTipo != Guid.Empty)
                {
                    var tipo = DBRepository.DBTipoEventoRepo.GetItem(COD_TIPO);
                    return tipo.DESCRIZIONE;
                }

                return string.Empty;

            }
        }

        public string LUOGO { get; set; } 
        public ColorStates COLOR_EVENT { get; set; }
    }

    /// <summary>
    /// Nearby event as sent by the server. Short JSON keys such as "ind", "loc" and "long" map to
    /// readable names. Distanza, the coordinates and both dates are non-nullable, so a missing key
    /// leaves 0 or DateTime.MinValue.
    /// </summary>
    public class EventoVicinanzeModel
    {
        [JsonProperty(PropertyName = "distanza")]
        public float Distanza { get; set; }
        [JsonProperty(PropertyName = "cod_evento")]
        public Guid CodiceEvento { get; set; }
        [JsonProperty(PropertyName = "cod_hotel")]
        public string CodiceHotel { get; set; }
        [JsonProperty(PropertyName = "data_inizio")]
        public DateTime DataOraInizio { get; set; }
        [JsonProperty(PropertyName = "data_fine")]
        public DateTime DataOraFine { get; set; }
        [JsonProperty(PropertyName = "cod_az")]
        public string CodiceAZ { get; set; }
        [JsonProperty(PropertyName = "nome")]
        public string Nome { get; set; }
        [JsonProperty(PropertyName = "ind")]
        public string Indirizzo { get; set; }
        [JsonProperty(PropertyName = "loc")]
        public string Localita { get; set; }
        [JsonProperty(PropertyName = "cap")]
        public string CAP { get; set; }
        [JsonProperty(PropertyName = "prov")]
        public string Provincia { get; set; }
        [JsonProperty(PropertyName = "lat")]
        public float Latitudine { get; set; }
        [JsonProperty(PropertyName = "long")]
        public float Longitudine { get; set; }
        [JsonProperty(PropertyName = "nome_az")]
        public string NomeAZ { get; set; }
    }
    #endregion

    #region Home
    /// <summary>
    /// Home screen data: week state, four counter models and the default hotel. Each nested model
    /// starts as a new instance, so when the JSON omits one of them the property is still an empty
    /// object rather than null.
    /// </summary>
    public class HomeDataModel
    {
        public bool IsOpenedWeek { get; set; }
        public string CurrentWeek { get; set; }
        public NotificationCountModel Notifications { get; set; } = new NotificationCountModel();
        public TutorialCountModel Tutorial { get; set; } = new TutorialCountModel();
        public IndividuazioniCountModel Individuazioni { get; set; } = new IndividuazioniCountModel();
        public OrdersCountModel Orders { get; set; } = new OrdersCountModel();
        public DefaultHotelModel DefaultHotel { get; set; } = new DefaultHotelModel();
    }

    public class IndividuazioniCountModel : CounterModel { }
    public class TutorialCountModel : CounterModel { }
    public class NotificationCountModel : CounterModel { }
    public class DefaultHotelModel
    {
        public string CodHotel { get; set; }
    }

    /// <summary>
    /// Order counter with a nullable Sales total and two nullable display flags.
    /// </summary>
    public class OrdersCountModel : CounterModel
    {
        public decimal? Sales { get; set; }
        public bool? IsShowNewOrder { get; set; }
        public bool? IsShowOnlyProgram { get; set; }
    }

    /// <summary>
    /// Base for the home counters. Count is nullable, so an absent value stays distinct from zero.
    /// </summary>
    public class CounterModel
    {
        public int? Count { get; set; }
    }

    #endregion

    #region Hotel
    /// <summary>
    /// An authorised hotel. DATA_ATTIVAZIONE is non-nullable, while DATA_DISATTIVAZIONE can stay
    /// null. Latitude and longitude are nullable doubles.
    /// </summary>
    public class HotelsAutorizzatiModel
    {
        public DateTime DATA_ATTIVAZIONE { get; set; }
        public DateTime? DATA_DISATTIVAZIONE { get; set; }
        public string COD_AZI { get; set; }
        public string COD_HOTEL { get; set; }
        public string CATENA { get; set; }
        public string NOME { get; set; }
        public string INDIRIZZO { get; set; }
        public string CAP { get; set; }
        public string TELEFONO { get; set; }
        public string FAX { get; set; }
        public string LOCALITA { get; set; }
        public string EMAIL { get; set; }
        public string PROVINCIA { get; set; }
        public string CONTATTO_1 { get; set; }
        public string CONTATTO_2 { get; set; }
        public string CONTATTO_3 { get; set; }
        public string NOTE { get; set; }
        public double? LATITUDINE { get; set; }
        public double? LONGITUDINE { get; set; }
        public bool VISIBILE { get; set; }
    }

    #endregion

    #region Inviti 
    /// <summary>
    /// Invitation to an event. It exposes the same display names as EventItem, such as DESCR_TIPO
    /// and COLOR_EVENT, through read-only properties built on its own fields.
    /// </summary>
    public class InvitiAdEventoModel
    {
        public InvitiAdEventoModel()
        {

        }
        public Guid COD_EVENTO { get; set; }

        /// <summary>
        /// TITOLO, DATA, DESCR_TIPO and DESCR_HOTEL only return TITOLO_EVENTO, DATA_EVENTO,
        /// TIPO_EVENTO and HOTEL.
        /// </summary>
        public string TITOLO { get { return this.TITOLO_EVENTO; } }
        public int? STATO { get; set; }
        public string HOTEL { get; set; }
        public string INDIRIZZO { get; set; }
        public string CAP { get; set; }
        public string LOCALITA { get; set; }
        public string PROVINCIA { get; set; }
        public string TELEFONO { get; set; }
        public decimal? LATITUDINE { get; set; }
        public decimal? LONGITUDINE { get; set; }
        public string TIPO_EVENTO { get; set; }
        public string COD_HOTEL { get; set; }
        public string NOTE { get; set; }
        public DateTime DATA_EVENTO { get; set; }
        public string TITOLO_EVENTO { get; set; }
        public DateTime DATA { get { return this.DATA_EVENTO; } }
        /// <summary>
        /// Formats with the current culture: full weekday, two-digit day and full month name, then
        /// the word alle, then the unpadded hour and two-digit minutes. An event at 9:05 ends in
        /// "alle 9:05".
        /// </summary>
        public string DESCR_DATA { get { return this.DATA_EVENTO.ToString("dddd dd MMMM alle H:mm"); } }
        public string DESCR_TIPO { get { return this.TIPO_EVENTO; } }
        public string DESCR_HOTEL { get { return this.HOTEL; } }
        /// <summary>
        /// Derived from STATO: 0 gives BLACK, 1 gives GREEN and 2 gives BLUE. Null or any other
        /// value, such as 5, stays BLACK. The setter discards what is assigned, so the colour
        /// always follows STATO.
        /// </summary>
        public ColorStates COLOR_EVENT
        {
            get
            {
                ColorStates ret = ColorStates.BLACK;
                if (this.STATO != null)
                {
                    switch (this.STATO)
                    {
                        case 0:
                            ret = ColorStates.BLACK;
                            break;
                        case 1:
                            ret = ColorStates.GREEN;
                            break;
                        case 2:
                            ret = ColorStates.BLUE;
                            break;
                    }
                }

                return ret;
            }
            set { }
        }
        public enum ColorStates
        {
            BLACK = 0,
            GREEN = 1,
            BLUE = 2
        }
    }
    #endregion

    #region Notification
    /// <summary>
    /// iOS push payload. Keys follow the attribute names, and a null Alert, MutableContent or
    /// Category is left out of the JSON. Badge is an int and never null, so it is always written,
    /// as 0 when unset.
    /// </summary>
    public class IosNotificationPayload
    {
        [JsonProperty(PropertyName = "alert", NullValueHandling = NullValueHandling.Ignore)]
        public PayloadApsAlertModel Alert { get; set; }
        [JsonProperty(PropertyName = "badge", NullValueHandling = NullValueHandling.Ignore)]
        public int Badge { get; set; }
        [JsonProperty(PropertyName = "mutable-content", NullValueHandling = NullValueHandling.Ignore)]
        public string MutableContent { get; set; }
        [JsonProperty(PropertyName = "category", NullValueHandling = NullValueHandling.Ignore)]
        public string Category { get; set; }
    }

    /// <summary>
    /// Alert part of the payload. Required.Always makes Newtonsoft throw a
    /// JsonSerializationException when title or body is null on writing, or missing or null on
    /// reading. A null subtitle is dropped.
    /// </summary>
    public class PayloadApsAlertModel
    {
        [JsonProperty(PropertyName = "title", Required = Required.Always)]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "subtitle", NullValueHandling = NullValueHandling.Ignore)]
        public string SubTitle { get; set; }
        [JsonProperty(PropertyName = "body", Required = Required.Always)]
        public string Body { get; set; }
    }
    #endregion
}
