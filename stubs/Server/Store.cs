// Stand-in for the company backend: the in-memory store of the replacement server and its compact seed.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace EldaTia.Server;

/// <summary>An incaricata / agent of a company; Username and Password are set once she has an account.</summary>
public class Agent
{
    public string CodAzi, CodInc, Nome, Livello, CodAg, Username, Password, Cellulare, Localita, CloudUrl = "";
    public DateTime DataNascita;
    public bool PasswordExpired, PasswordInScadenza;
    public List<string> Ruoli = new();
    public double Lat, Lng;
    public bool Has(string role) => Ruoli.Contains(role);
}

public class Session
{
    public string Token;
    public Agent Agent;
    public DateTime Issued, Expires;
}

/// <summary>A one-time code sent by SMS (registration or password reset).</summary>
public class SmsCode
{
    public string Kind, Ticket, CodInc, Code, Phone;
    public DateTime Expires;
}

/// <summary>One row of a sync table: the JSON the devices send, plus the server change time.</summary>
public class SyncRow
{
    public JObject Data;
    public DateTime Changed;
    public string CodAzi => (string)Data["CodAzi"];
    public string CodInc => (string)Data["CodInc"];
}

public class Invito
{
    public Guid CodEvento;
    public string CodAg, CodInc;
    public int? Stato;
}

public class Tratta
{
    public string CodAzi, CodAg, Week, Code, Name, AddressCode, AddressNotes, AddressType, Status;
    public bool Recluta, IsRegularAddress;
}

public class Store
{
    public readonly object Gate = new();

    public const string Company = "JUST1";
    /// <summary>Oldest app version served: the environment variable ELDATIA_MIN_APP_VERSION, or 1.0.</summary>
    public string MinAppVersion = Environment.GetEnvironmentVariable("ELDATIA_MIN_APP_VERSION") is { Length: > 0 } v ? v : "1.0";
    /// <summary>Tokens issued before this moment are asked to refresh (GetVersioneAppSupportata Item4).</summary>
    public DateTime RefreshTokensIssuedBefore = DateTime.MinValue;
    public int TokenLifetimeSeconds = 86400;

    public static readonly string[] AllRoles =
    {
        "SEDE", "APP_RECLUTAMENTI", "APP_INDIVIDUAZIONI", "APP_ADMIN", "APP_VENDITESPECIALI", "APP_CRM", "APP_STATISTICHE",
        "APP_MIEI_DOCUMENTI", "APP_SURVEY", "SURVEY_ADMIN", "APP_EVENTI", "APP_MEETING", "APP_CONFERMAORD", "APP_DOC_NATURE",
        "APP_INFO_PRODOTTI", "APP_OLD_VS", "APP_ORDERS", "APP_TESSERINI"
    };

    /// <summary>Server keys of the sync tables; the last two are pull-only lookups.</summary>
    public static readonly string[] SyncKeys =
        { "APPUNTAMENTI", "CLIENTI", "CLIENTE_RELAZIONE", "CLIENTI_TAG", "CLIENTI_NOTE", "PARTY", "PARTY_PARTECIPANTI", "C_CLIENTE_RELAZIONE", "APP_TIPO" };
    public static readonly string[] PullOnlyKeys = { "C_CLIENTE_RELAZIONE", "APP_TIPO" };

    public List<Agent> Agents = new();
    public Dictionary<string, Session> Sessions = new();
    public List<SmsCode> Sms = new();
    public Dictionary<string, JObject> Devices = new();
    public Dictionary<string, Dictionary<Guid, SyncRow>> Sync = SyncKeys.ToDictionary(k => k, _ => new Dictionary<Guid, SyncRow>());

    // Events
    public List<JObject> TipiEvento = new();
    public List<JObject> Hotels = new();
    /// <summary>Code of the company's default hotel ("no hotel, place in the notes"), none of the real hotels.</summary>
    public string DefaultHotel = "ZZZZZ";
    public List<JObject> Eventi = new();          // Evento JSON + COD_EVENTO_SERVER, ELIMINATO (null while live)
    public List<JObject> Partecipanti = new();    // EventoPartecipanti JSON
    public List<Invito> Inviti = new();

    // Company weeks: code "yyyy-ww" -> opened
    public Dictionary<string, bool> Weeks = new();

    // Special sales
    public List<JObject> VenditeSpeciali = new();
    public Dictionary<(string codInc, string codVsp, string week), int> Prenotazioni = new();

    // Recruitment
    public List<JObject> TipiDocumento = new();
    public List<JObject> Reclutamenti = new();    // Reclutamento JSON + RECLUTAMENTO_STATO/DESCRIZIONE, COD_INC
    public List<JObject> DocumentiRecluta = new(); // GUID_RECLUTAMENTO, COD_TIPO_DOC, SCARTATO, MOTIVO_SCARTO, BUFFER(bytes), FILE_NAME

    // Customers, orders, routes
    public List<JObject> Prodotti = new();
    public List<JObject> Acquisti = new();        // purchased items per customer and party
    public List<JObject> Ordini = new();
    public List<JObject> TratteCodici = new();
    public List<Tratta> Tratte = new();

    // Notifications, leads, documents, surveys, meetings
    public List<JObject> Notifiche = new();       // UserNotificationModel JSON + COD_INC, DELETED
    public List<JObject> Individuazioni = new();  // Individuazioni JSON + COD_AZI
    public List<JObject> NoteIndividuazioni = new();
    public List<JObject> Documenti = new();       // ID, PARENT, Titolo, SottoTitolo, Directory, Bytes, ContentType, ...
    public List<JObject> LogDocumenti = new();
    public List<JObject> Surveys = new();         // Survey JSON + COD_AZI
    public List<JObject> Risposte = new();        // SurveyId, Prog, CodInc, Answer, Date
    public List<JObject> Meetings = new();        // Meeting JSON + COD_AZI
    public Dictionary<string, (Agent Agent, bool Participant)> SurveyConnections = new();

    public List<JObject> Analytics = new();
    public List<(string CodInc, string Path, byte[] Bytes)> DatabaseUploads = new();

    public Store() { Seed(); }

    // ---------- helpers ----------

    public static string WeekCode(DateTime d) => $"{ISOWeek.GetYear(d):0000}-{ISOWeek.GetWeekOfYear(d):00}";
    public static DateTime WeekMonday(DateTime d) => ISOWeek.ToDateTime(ISOWeek.GetYear(d), ISOWeek.GetWeekOfYear(d), DayOfWeek.Monday);
    public string CurrentWeek => WeekCode(DateTime.Today);
    public bool IsWeekOpen(string week) => Weeks.TryGetValue(week, out var open) ? open : week == CurrentWeek;

    public Agent AgentByCode(string codAzi, string codInc) =>
        Agents.FirstOrDefault(a => a.CodAzi == codAzi && string.Equals(a.CodInc, codInc, StringComparison.OrdinalIgnoreCase));
    public Agent AgentByUser(string username) =>
        Agents.FirstOrDefault(a => a.Username != null && string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase));

    public Session NewSession(Agent a)
    {
        var s = new Session { Token = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N"), Agent = a, Issued = DateTime.UtcNow };
        s.Expires = s.Issued.AddSeconds(TokenLifetimeSeconds);
        Sessions[s.Token] = s;
        return s;
    }

    public Session FindSession(string token) =>
        token != null && Sessions.TryGetValue(token, out var s) && s.Expires > DateTime.UtcNow && s.Agent.Username != null ? s : null;

    public string NewCode(int digits) => Random.Shared.Next((int)Math.Pow(10, digits - 1), (int)Math.Pow(10, digits)).ToString();

    /// <summary>Keeps the SMS that the real backend would send; printed so a person running the server can read it.</summary>
    public SmsCode SendSms(string kind, Agent a, string code, string text)
    {
        Sms.RemoveAll(x => x.Kind == kind && x.CodInc == a.CodInc);
        var sms = new SmsCode { Kind = kind, Ticket = Guid.NewGuid().ToString("N"), CodInc = a.CodInc, Code = code, Phone = a.Cellulare, Expires = DateTime.UtcNow.AddMinutes(30) };
        Sms.Add(sms);
        Console.WriteLine($"[SMS to {a.Cellulare} / {a.CodInc}] {text}");
        return sms;
    }

    public void PutSyncRow(string key, JObject row)
    {
        row["ServerDateUpdated"] = DateTime.UtcNow;
        Sync[key][(Guid)row["Id"]] = new SyncRow { Data = row, Changed = DateTime.UtcNow };
    }

    public static double Km(double lat1, double lng1, double lat2, double lng2)
    {
        double r = Math.PI / 180, dLat = (lat2 - lat1) * r, dLng = (lng2 - lng1) * r;
        double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
        return 6371 * 2 * Math.Atan2(Math.Sqrt(h), Math.Sqrt(1 - h));
    }

    static JObject J(object o) => JObject.FromObject(o);

    JObject SyncSeed(string codInc, Guid id, object fields)
    {
        var now = DateTime.UtcNow.AddDays(-1);
        var row = J(new { Id = id, CreatedBy = codInc ?? "SEDE", CreatedByDeviceId = "server", Deleted = (DateTime?)null, DateCreated = now, DateUpdated = now, UpdateBy = codInc ?? "SEDE", UpdatedByDeviceId = "server", CodInc = codInc, CodAzi = Company });
        row.Merge(J(fields));
        return row;
    }

    // ---------- seed ----------

    public static readonly Guid TipoAppuntamento = Guid.Parse("07be4a47-9c30-4883-8dbd-d133e0df354d");
    public static readonly Guid TipoParty = Guid.Parse("2e67cda9-3e84-433e-9324-d6a2f9d763c7");
    public static readonly Guid ClienteGiulia = Guid.Parse("c1000000-0000-0000-0000-000000000001");
    public static readonly Guid ClienteElena = Guid.Parse("c1000000-0000-0000-0000-000000000002");
    public static readonly Guid ClienteFranca = Guid.Parse("c1000000-0000-0000-0000-000000000003");
    public static readonly Guid PartyGiulia = Guid.Parse("a1000000-0000-0000-0000-000000000001");
    public static readonly Guid EventoOggi = Guid.Parse("e1000000-0000-0000-0000-000000000001");
    public static readonly Guid EventoFuturo = Guid.Parse("e1000000-0000-0000-0000-000000000002");
    public static readonly Guid Recluta = Guid.Parse("b1000000-0000-0000-0000-000000000001");
    public static readonly Guid SurveyId = Guid.Parse("5a000000-0000-0000-0000-000000000001");

    void Seed()
    {
        var today = DateTime.Today;
        var week = WeekCode(today);
        var lastWeek = WeekCode(today.AddDays(-7));
        Weeks[week] = true;
        Weeks[lastWeek] = false;

        // People: an organiser with every role, an associate, a group leader whose password expired, two without account,
        // an associate whose password is about to expire.
        Agents.Add(new Agent { CodAzi = Company, CodInc = "00100", Nome = "ROSSI  MARIA", Livello = "40", Username = "maria", Password = "maria1", Cellulare = "3331000100", Localita = "Milano", DataNascita = new DateTime(1975, 3, 12), Ruoli = AllRoles.ToList(), Lat = 45.4642, Lng = 9.1900 });
        Agents.Add(new Agent { CodAzi = Company, CodInc = "00200", Nome = "VERDI  LUCIA", Livello = "70", CodAg = "00100", Username = "lucia", Password = "lucia1", Cellulare = "3331000200", Localita = "Monza", DataNascita = new DateTime(1988, 7, 4), Ruoli = new() { "APP_EVENTI", "APP_CRM", "APP_VENDITESPECIALI", "APP_MIEI_DOCUMENTI", "APP_SURVEY", "APP_ORDERS", "APP_STATISTICHE", "APP_MEETING" }, Lat = 45.5845, Lng = 9.2744 });
        Agents.Add(new Agent { CodAzi = Company, CodInc = "00150", Nome = "BIANCHI  ANNA", Livello = "60", Username = "anna", Password = "anna1", PasswordExpired = true, Cellulare = "3331000150", Localita = "Como", DataNascita = new DateTime(1980, 1, 20), Ruoli = new() { "APP_EVENTI", "APP_CRM" }, Lat = 45.8081, Lng = 9.0852 });
        Agents.Add(new Agent { CodAzi = Company, CodInc = "00300", Nome = "NERI  PAOLA", Livello = "70", CodAg = "00100", Cellulare = "3331000300", Localita = "Sesto San Giovanni", DataNascita = new DateTime(1992, 5, 10), Ruoli = new() { "APP_EVENTI", "APP_CRM", "APP_MIEI_DOCUMENTI" }, Lat = 45.5333, Lng = 9.2333 });
        Agents.Add(new Agent { CodAzi = Company, CodInc = "00400", Nome = "MARINI  CARLA", Livello = "70", Username = "carla", Password = "carla1", PasswordInScadenza = true, Cellulare = "3331000400", Localita = "Bergamo", DataNascita = new DateTime(1985, 9, 23), Ruoli = new() { "APP_EVENTI", "APP_CRM" }, Lat = 45.6953, Lng = 9.6701 });
        Agents.Add(new Agent { CodAzi = Company, CodInc = "00250", Nome = "GIALLI  SARA", Livello = "70", CodAg = "00150", Cellulare = "3331000250", Localita = "Lecco", DataNascita = new DateTime(1990, 11, 2), Ruoli = new() { "APP_EVENTI", "APP_CRM" }, Lat = 45.8566, Lng = 9.3977 });

        // Sync lookups
        foreach (var (id, descr) in new[] { (TipoAppuntamento, "Appuntamento"), (TipoParty, "Party"), (Guid.Parse("07be4a47-0000-0000-0000-000000000003"), "Consegna") })
            PutSyncRow("APP_TIPO", SyncSeed(null, id, new { Azienda = Company, Descrizione = descr, Lingua = "it-IT" }));
        foreach (var (id, rel) in new[] { ("d1000000-0000-0000-0000-000000000001", "Figlia"), ("d1000000-0000-0000-0000-000000000002", "Amica"), ("d1000000-0000-0000-0000-000000000003", "Collega") })
            PutSyncRow("C_CLIENTE_RELAZIONE", SyncSeed(null, Guid.Parse(id), new { RELAZIONE = rel }));

        // Sync data: customers, a party, an appointment, a note, a tag, a relation
        PutSyncRow("CLIENTI", SyncSeed("00200", ClienteGiulia, new { DATA_NASCITA = new DateTime(1970, 2, 14), AnnoNascitaPresunto = (int?)null, Lat = 45.4781, Lng = 9.2270, SportPraticati = "Nuoto", Giudizio = 4, COD_PDC_SAP = "PDC0001", PersoneFamiglia = 3, IsNearlest = false, IsFarthest = false, Sesso = "F", Nome = "Giulia", Cognome = "Conti", Telefono = "0255501234", Cellulare = "3475550001", Email = "giulia.conti@example.com", TipoCliente = "P", Indirizzo = "Via Padova 21", Cap = "20127", Localita = "Milano", Provincia = "MI", Privacy = "S" }));
        PutSyncRow("CLIENTI", SyncSeed("00200", ClienteElena, new { DATA_NASCITA = (DateTime?)null, AnnoNascitaPresunto = 1985, Lat = 45.5845, Lng = 9.2744, SportPraticati = "", Giudizio = 3, COD_PDC_SAP = "", PersoneFamiglia = 2, IsNearlest = false, IsFarthest = false, Sesso = "F", Nome = "Elena", Cognome = "Ferri", Telefono = "", Cellulare = "3475550002", Email = "elena.ferri@example.com", TipoCliente = "S", Indirizzo = "Via Italia 5", Cap = "20900", Localita = "Monza", Provincia = "MB", Privacy = "S" }));
        PutSyncRow("CLIENTI", SyncSeed("00100", ClienteFranca, new { DATA_NASCITA = new DateTime(1965, 9, 1), AnnoNascitaPresunto = (int?)null, Lat = 45.4642, Lng = 9.1900, SportPraticati = "", Giudizio = 5, COD_PDC_SAP = "PDC0002", PersoneFamiglia = 4, IsNearlest = false, IsFarthest = false, Sesso = "F", Nome = "Franca", Cognome = "Galli", Telefono = "0255509876", Cellulare = "3475550003", Email = "franca.galli@example.com", TipoCliente = "P", Indirizzo = "Corso Buenos Aires 3", Cap = "20124", Localita = "Milano", Provincia = "MI", Privacy = "S" }));
        PutSyncRow("PARTY", SyncSeed("00200", PartyGiulia, new { ClientiId = ClienteGiulia, Settimana = lastWeek, DataOraInizio = today.AddDays(-5).AddHours(15), DataOraFine = today.AddDays(-5).AddHours(18), Luogo = "Milano", Lat = 45.4781, Lng = 9.2270, Presenze = 6, Note = "Party di primavera" }));
        PutSyncRow("PARTY_PARTECIPANTI", SyncSeed("00200", Guid.Parse("a2000000-0000-0000-0000-000000000001"), new { PartyId = PartyGiulia, ClienteId = ClienteGiulia, TotalOrder = 85.5f }));
        PutSyncRow("PARTY_PARTECIPANTI", SyncSeed("00200", Guid.Parse("a2000000-0000-0000-0000-000000000002"), new { PartyId = PartyGiulia, ClienteId = ClienteElena, TotalOrder = 42.0f }));
        PutSyncRow("APPUNTAMENTI", SyncSeed("00200", Guid.Parse("a3000000-0000-0000-0000-000000000001"), new { ClientiId = ClienteElena, PartyId = (Guid?)null, Titolo = "Consegna prodotti", Luogo = "Monza", Note = "Portare il catalogo", DataOraInizio = today.AddDays(2).AddHours(10), DataOraFine = today.AddDays(2).AddHours(11), Tipologia = TipoAppuntamento, DataReminder = today.AddDays(2).AddHours(9) }));
        PutSyncRow("CLIENTI_NOTE", SyncSeed("00200", Guid.Parse("a4000000-0000-0000-0000-000000000001"), new { ClienteId = ClienteGiulia, Note = "Preferisce essere contattata la sera" }));
        PutSyncRow("CLIENTI_TAG", SyncSeed("00200", Guid.Parse("a5000000-0000-0000-0000-000000000001"), new { ClienteId = ClienteGiulia, Tag = "VIP" }));
        PutSyncRow("CLIENTE_RELAZIONE", SyncSeed("00200", Guid.Parse("a6000000-0000-0000-0000-000000000001"), new { ClienteId = ClienteElena, ClientePadreId = ClienteGiulia, TipoRelazioneId = Guid.Parse("d1000000-0000-0000-0000-000000000002") }));

        // Events: types (DURATA_TIMER in hours: the event detail turns it into minutes), hotels, today's event with a
        // participant, one upcoming event with invitations
        var tipoRiunione = Guid.Parse("f1000000-0000-0000-0000-000000000001");
        TipiEvento.Add(J(new { ID = tipoRiunione, DESCRIZIONE = "Riunione di gruppo", DURATA_TIMER = 2, TIPOLOGIA = "R", VISIBILE = true, ATTIVO = "S", COD_AZI = Company }));
        TipiEvento.Add(J(new { ID = Guid.Parse("f1000000-0000-0000-0000-000000000002"), DESCRIZIONE = "Formazione", DURATA_TIMER = 4, TIPOLOGIA = "F", VISIBILE = true, ATTIVO = "S", COD_AZI = Company }));
        Hotels.Add(J(new { DATA_ATTIVAZIONE = new DateTime(2020, 1, 1), DATA_DISATTIVAZIONE = (DateTime?)null, COD_AZI = Company, COD_HOTEL = "HTL01", CATENA = "", NOME = "Hotel Centrale", INDIRIZZO = "Piazza Duca d'Aosta 1", CAP = "20124", TELEFONO = "02555000", FAX = "", LOCALITA = "Milano", EMAIL = "info@hotelcentrale.example", PROVINCIA = "MI", CONTATTO_1 = "Reception", CONTATTO_2 = "", CONTATTO_3 = "", NOTE = "Sala riunioni al primo piano", LATITUDINE = 45.4855, LONGITUDINE = 9.2040, VISIBILE = true }));
        Hotels.Add(J(new { DATA_ATTIVAZIONE = new DateTime(2021, 6, 1), DATA_DISATTIVAZIONE = (DateTime?)null, COD_AZI = Company, COD_HOTEL = "HTL02", CATENA = "", NOME = "Hotel Lago", INDIRIZZO = "Lungolario Trento 10", CAP = "22100", TELEFONO = "031555000", FAX = "", LOCALITA = "Como", EMAIL = "info@hotellago.example", PROVINCIA = "CO", CONTATTO_1 = "Sig. Bassi", CONTATTO_2 = "", CONTATTO_3 = "", NOTE = "", LATITUDINE = 45.8150, LONGITUDINE = 9.0790, VISIBILE = true }));
        Eventi.Add(J(new { COD_AZI = Company, COD_EVENTO = EventoOggi, COD_EVENTO_SERVER = Guid.Parse("e2000000-0000-0000-0000-000000000001"), COD_TIPO = tipoRiunione, DATA = today.AddHours(9), COD_HOTEL = "HTL01", COD_AZ = "00100", CREATO_IL = today.AddDays(-10), SINCRONIZZATO_IL = today.AddDays(-10), TITOLO = "Riunione di oggi", NOTE = "Presentazione nuovi prodotti", AUTO_QRCODE = (byte[])null, ULTIMA_LATITUDINE = 45.4855m, ULTIMA_LONGITUDINE = 9.2040m, ELIMINATO = (bool?)null }));
        Eventi.Add(J(new { COD_AZI = Company, COD_EVENTO = EventoFuturo, COD_EVENTO_SERVER = Guid.Parse("e2000000-0000-0000-0000-000000000002"), COD_TIPO = tipoRiunione, DATA = today.AddDays(7).AddHours(10), COD_HOTEL = "HTL01", COD_AZ = "00100", CREATO_IL = today.AddDays(-1), SINCRONIZZATO_IL = today.AddDays(-1), TITOLO = "Riunione del mese", NOTE = "", AUTO_QRCODE = (byte[])null, ULTIMA_LATITUDINE = 45.4855m, ULTIMA_LONGITUDINE = 9.2040m, ELIMINATO = (bool?)null }));
        Partecipanti.Add(J(new { COD_AZI = Company, COD_EVENTO = EventoOggi, COD_INC = "00200", CREATO_IL = today.AddHours(9), SINCRONIZZATO_IL = today.AddHours(9).AddMinutes(5), BARCODE_LETTO = "00200 VERDI LUCIA", ULTIMA_LATITUDINE = 45.4855, ULTIMA_LONGITUDINE = 9.2040, REGISTRATION_TYPE = "QRE" }));
        Inviti.Add(new Invito { CodEvento = EventoFuturo, CodAg = "00100", CodInc = "00200" });
        Inviti.Add(new Invito { CodEvento = EventoFuturo, CodAg = "00100", CodInc = "00300", Stato = 1 });

        // Special sales (weeks in LISTA_SETTIMANE are Monday dates dd/MM/yyyy separated by ';')
        string w0 = WeekMonday(today).ToString("dd/MM/yyyy"), w1 = WeekMonday(today.AddDays(7)).ToString("dd/MM/yyyy");
        VenditeSpeciali.Add(J(new { COD_AZI = Company, SIGLA = "VS01", COD_VSP = "VSP01", DES_ART = "Crema mani alla calendula", DESCR_VSP = "Promozione di stagione: crema mani", OPEN_VSP = true, LISTA_SETTIMANE = w0 + ";" + w1, DISPONIBILITA = 100, IMAGE = "VS01" }));
        VenditeSpeciali.Add(J(new { COD_AZI = Company, SIGLA = "VS02", COD_VSP = "VSP02", DES_ART = "Set viaggio", DESCR_VSP = "Set viaggio edizione limitata (chiusa)", OPEN_VSP = false, LISTA_SETTIMANE = w0, DISPONIBILITA = 0, IMAGE = "VS02" }));
        Prenotazioni[("00200", "VSP01", w0)] = 2;

        // Recruitment: document types, one recruit with a rejected document
        TipiDocumento.Add(J(new { COD_AZI = Company, COD_DOCUMENTO = "CI", DESCRIZIONE_DOCUMENTO = "Carta d'identità", TIPO_USO = "RECLUTAMENTI", ORDINAMENTO = 1, OPZIONALE = false, DISPONIBILE_APP = true, WIDTH_DOC = 856, HEIGHT_DOC = 540, LIST_DIME_DOC = new[] { new { ID_DIMA = 1, NOME = "Fronte", BUFFER = Png, ORDINE_DIMA = 1 }, new { ID_DIMA = 2, NOME = "Retro", BUFFER = Png, ORDINE_DIMA = 2 } } }));
        TipiDocumento.Add(J(new { COD_AZI = Company, COD_DOCUMENTO = "CF", DESCRIZIONE_DOCUMENTO = "Codice fiscale", TIPO_USO = "RECLUTAMENTI", ORDINAMENTO = 2, OPZIONALE = false, DISPONIBILE_APP = true, WIDTH_DOC = 856, HEIGHT_DOC = 540, LIST_DIME_DOC = new object[0] }));
        TipiDocumento.Add(J(new { COD_AZI = Company, COD_DOCUMENTO = "IBAN", DESCRIZIONE_DOCUMENTO = "Coordinate bancarie", TIPO_USO = "RECLUTAMENTI", ORDINAMENTO = 3, OPZIONALE = true, DISPONIBILE_APP = true, WIDTH_DOC = (int?)null, HEIGHT_DOC = (int?)null, LIST_DIME_DOC = new object[0] }));
        Reclutamenti.Add(J(new { COD_AZI = Company, GUID_RECLUTAMENTO = Recluta, COD_INC_RECL = "", COD_AG_LANCIO = "00100", NOME = "Marta", COGNOME = "Longo", NAZIONE_NASCITA = "Italia", LUOGO_NASCITA = "Bergamo", PROV_NASCITA = "BG", DATA_NASCITA = new DateTime(1995, 4, 3), INDIRIZZO = "Via Roma", NUMERO = "8", LOCALITA = "Bergamo", PROVINCIA = "BG", CAP = "24121", CF = "LNGMRT95D43A794X", SESSO = "F", TELEFONO = "", EMAIL = "marta.longo@example.com", FAX = "", CELLULARE = "3405550100", STATO = "", COD_CAT = "", CREATO_IL = today.AddDays(-6), RECLUTAMENTO_STATO = "R", RECLUTAMENTO_DESCRIZIONE = "Documenti da ricaricare", COD_INC = "00100" }));
        DocumentiRecluta.Add(J(new { GUID_RECLUTAMENTO = Recluta, COD_TIPO_DOC = "CI", SCARTATO = true, MOTIVO_SCARTO = "Documento illeggibile", FILE_NAME = "ci.jpg", BUFFER = Png }));
        DocumentiRecluta.Add(J(new { GUID_RECLUTAMENTO = Recluta, COD_TIPO_DOC = "CF", SCARTATO = false, MOTIVO_SCARTO = "", FILE_NAME = "cf.jpg", BUFFER = Png }));

        // Products, purchases, orders, route codes and last week's routes
        Prodotti.Add(J(new { CodArt = "CR100", DescArt = "Crema viso idratante", CodFamiglia = "VISO", DescrFamiglia = "Cura del viso" }));
        Prodotti.Add(J(new { CodArt = "CR200", DescArt = "Crema mani alla calendula", CodFamiglia = "CORPO", DescrFamiglia = "Cura del corpo" }));
        Prodotti.Add(J(new { CodArt = "SH300", DescArt = "Shampoo delicato", CodFamiglia = "CORPO", DescrFamiglia = "Cura del corpo" }));
        Acquisti.Add(J(new { ClienteId = ClienteGiulia, CodInc = "00200", PartyID = PartyGiulia, PdcName = "Giulia Conti", PartyDate = today.AddDays(-5), ItemCode = "CR100", ItemName = "Crema viso idratante", Qty = 2, PriceList = "A1" }));
        Acquisti.Add(J(new { ClienteId = ClienteGiulia, CodInc = "00200", PartyID = PartyGiulia, PdcName = "Giulia Conti", PartyDate = today.AddDays(-5), ItemCode = "SH300", ItemName = "Shampoo delicato", Qty = 1, PriceList = "B1" }));
        Acquisti.Add(J(new { ClienteId = ClienteElena, CodInc = "00200", PartyID = PartyGiulia, PdcName = "Giulia Conti", PartyDate = today.AddDays(-5), ItemCode = "CR200", ItemName = "Crema mani alla calendula", Qty = 3, PriceList = "A1" }));
        Ordini.Add(J(new { ID = "o-00200-" + lastWeek, CodAzi = Company, CodInc = "00200", CodWeek = lastWeek, OrderState = "C", NumParty = 1, NumPartyWeek1 = 1, NumPartyWeek2 = 0, NumAppointments = 2, NumPresence = 6, Sales = 127.5m, Motivation = "", IsStateVisible = true, IsLoadingRow = false }));
        Ordini.Add(J(new { ID = "o-00200-" + week, CodAzi = Company, CodInc = "00200", CodWeek = week, OrderState = "A", NumParty = 0, NumPartyWeek1 = 0, NumPartyWeek2 = 0, NumAppointments = 1, NumPresence = 0, Sales = 0m, Motivation = "", IsStateVisible = true, IsLoadingRow = false }));
        TratteCodici.Add(J(new { Code = "MI01", Desc = "Milano centro", Type = "R" }));
        TratteCodici.Add(J(new { Code = "MB01", Desc = "Monza e Brianza", Type = "R" }));
        TratteCodici.Add(J(new { Code = "ZZ/ALTRO", Desc = "ALTRO", Type = "L" }));
        Tratte.Add(new Tratta { CodAzi = Company, CodAg = "00100", Week = lastWeek, Code = "00200", Name = "VERDI  LUCIA", AddressCode = "MB01", AddressNotes = "", AddressType = "R", Status = "C", IsRegularAddress = true });
        Tratte.Add(new Tratta { CodAzi = Company, CodAg = "00100", Week = lastWeek, Code = "00300", Name = "NERI  PAOLA", AddressCode = "ZZ/ALTRO", AddressNotes = "Fiera di Rho", AddressType = "L", Status = "C", IsRegularAddress = false });

        // Notifications
        Notifiche.Add(J(new { notification_id = Guid.Parse("0a000000-0000-0000-0000-000000000001"), notification_icon = "info", notification_date = today.AddDays(-1).AddHours(9), notification_group = "GENERALE", notification_priority = "N", already_read = false, title = "Nuovo catalogo", short_text = "È disponibile il nuovo catalogo", body = "Il catalogo di stagione è disponibile nei Miei documenti.", notification_image_preview = "", notification_image = "", notification_type = "INFO", actions = new[] { new { action_id = Guid.Parse("0b000000-0000-0000-0000-000000000001"), main_action = true, action = "x/eventi", action_name = "Apri", action_type = "2" } }, COD_INC = "00200", DELETED = false }));
        Notifiche.Add(J(new { notification_id = Guid.Parse("0a000000-0000-0000-0000-000000000002"), notification_icon = "event", notification_date = today.AddHours(8), notification_group = "EVENTI", notification_priority = "H", already_read = false, title = "Invito a evento", short_text = "Sei invitata alla riunione del mese", body = "Rispondi all'invito dalla sezione Eventi.", notification_image_preview = "", notification_image = "", notification_type = "EVENT", actions = new object[0], COD_INC = "00200", DELETED = false }));
        Notifiche.Add(J(new { notification_id = Guid.Parse("0a000000-0000-0000-0000-000000000003"), notification_icon = "info", notification_date = today.AddHours(8), notification_group = "GENERALE", notification_priority = "N", already_read = true, title = "Benvenuta", short_text = "Benvenuta in EldaTia", body = "Buon lavoro!", notification_image_preview = "", notification_image = "", notification_type = "INFO", actions = new object[0], COD_INC = "00100", DELETED = false }));

        // Leads (individuazioni) with a note
        Individuazioni.Add(J(new { ID = "1d000000-0000-0000-0000-000000000001", COD_AZI = Company, FirstName = "Carla", LastName = "Moretti", CreatedDate = today.AddDays(-2), Address = "Via Manzoni 4", CAP = "20900", Province = "MB", Country = "Monza", Sex = "F", Cellular = "3495550001", Phone = "", Email = "carla.moretti@example.com", Latitude = 45.5800f, Longitude = 9.2700f, Options = new { Party = true, Products = true, Consulente = false, ContactedBy = false, ConsulenteName = "", Other = false, IsCustomer = false }, InfoContact = "Sera dopo le 18", GlobalNote = "Interessata ai prodotti viso", BirthDate = (DateTime?)null, Esito = "A", EsitoCreatedDate = today.AddDays(-2), ContactedDate = (DateTime?)null, RecontactDate = (DateTime?)null, AssignedCodeAG = "00100", AssignedNameAG = "ROSSI  MARIA", OriginDescription = "Sito web", AssignedDateAG = today.AddDays(-2) }));
        Individuazioni.Add(J(new { ID = "1d000000-0000-0000-0000-000000000002", COD_AZI = Company, FirstName = "Silvia", LastName = "Riva", CreatedDate = today.AddDays(-1), Address = "Via Dante 12", CAP = "20121", Province = "MI", Country = "Milano", Sex = "F", Cellular = "3495550002", Phone = "", Email = "", Latitude = 45.4668f, Longitude = 9.1870f, Options = new { Party = false, Products = true, Consulente = false, ContactedBy = false, ConsulenteName = "", Other = false, IsCustomer = true }, InfoContact = "", GlobalNote = "", BirthDate = (DateTime?)null, Esito = (string)null, EsitoCreatedDate = (DateTime?)null, ContactedDate = (DateTime?)null, RecontactDate = (DateTime?)null, AssignedCodeAG = (string)null, AssignedNameAG = (string)null, OriginDescription = "Evento", AssignedDateAG = (DateTime?)null }));
        NoteIndividuazioni.Add(J(new { ID = "1e000000-0000-0000-0000-000000000001", CreatedDate = today.AddDays(-2).AddHours(11), Note = "Richiamare giovedì", DataRemember = today.AddDays(1), HoursRemember = "18:30:00", IndividuazioneID = "1d000000-0000-0000-0000-000000000001", Type = (string)null }));

        // My documents: the root holds folders only (the app opens each root item as a folder), each with one file
        var folder = "d0c00000-0000-0000-0000-000000000001";
        var guide = "d0c00000-0000-0000-0000-000000000004";
        Documenti.Add(J(new { ID = folder, PARENT = (string)null, Titolo = "Listini", SottoTitolo = "Listini prezzi in vigore", Path = "/Listini", Directory = true, DataCreazione = today.AddDays(-30), UltimaModifica = today.AddDays(-3), ContentType = "", Bytes = (byte[])null }));
        Documenti.Add(J(new { ID = "d0c00000-0000-0000-0000-000000000002", PARENT = folder, Titolo = "Listino 2025.txt", SottoTitolo = "Listino generale", Path = "/Listini/Listino 2025.txt", Directory = false, DataCreazione = today.AddDays(-3), UltimaModifica = today.AddDays(-3), ContentType = "text/plain", Bytes = System.Text.Encoding.UTF8.GetBytes("CR100 Crema viso idratante 24,90\nCR200 Crema mani alla calendula 12,50\nSH300 Shampoo delicato 9,90\n") }));
        Documenti.Add(J(new { ID = guide, PARENT = (string)null, Titolo = "Guide", SottoTitolo = "Guide all'uso dell'app", Path = "/Guide", Directory = true, DataCreazione = today.AddDays(-60), UltimaModifica = today.AddDays(-60), ContentType = "", Bytes = (byte[])null }));
        Documenti.Add(J(new { ID = "d0c00000-0000-0000-0000-000000000003", PARENT = guide, Titolo = "Benvenuta.txt", SottoTitolo = "Guida rapida", Path = "/Guide/Benvenuta.txt", Directory = false, DataCreazione = today.AddDays(-60), UltimaModifica = today.AddDays(-60), ContentType = "text/plain", Bytes = System.Text.Encoding.UTF8.GetBytes("Benvenuta in EldaTia.\n") }));

        // Survey and meeting
        Surveys.Add(J(new { ID = SurveyId.ToString(), COD_AZI = Company, Title = "Gradimento riunione", FromDate = today.AddDays(-7), ToDate = today.AddDays(30), Questions = new[] { new { Prog = 1, Title = "Ti è piaciuta la presentazione?", Url = "", Deleted = (DateTime?)null, DateStarted = (DateTime?)null, DateEnded = (DateTime?)null, NrAnswers = 0 }, new { Prog = 2, Title = "Quale prodotto proveresti?", Url = "", Deleted = (DateTime?)null, DateStarted = (DateTime?)null, DateEnded = (DateTime?)null, NrAnswers = 0 } }, Linkers = new[] { new { EventTypeID = (Guid?)tipoRiunione, EventID = (Guid?)null, Deleted = (DateTime?)null } }, Deleted = (DateTime?)null, NrDestinations = 0 }));
        Meetings.Add(J(new { ID = "3e000000-0000-0000-0000-000000000001", COD_AZI = Company, Title = "Assemblea di zona", Date = today.AddDays(1).AddHours(18), Type = "ASS", Status = "N", JoinURL = "https://meet.invalid/j/assemblea", StartURL = "https://meet.invalid/s/assemblea", Supervisor = "ROSSI  MARIA", Deleted = (DateTime?)null }));
    }

    /// <summary>A 1x1 PNG, used for document templates, profile pictures and product images.</summary>
    public static readonly byte[] Png = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
}
