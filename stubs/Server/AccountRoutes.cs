// Stand-in for the company backend: token, account, registration, password, device, version and home routes.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EldaTia.Server;

public static class AccountRoutes
{
    const string BadCredentials = "Password o nome utente errato.";

    static Agent ByCodeAndBirth(Call c, string codInc, DateTime? birth) =>
        c.S.Agents.FirstOrDefault(a => string.Equals(a.CodInc, codInc?.Trim(), StringComparison.OrdinalIgnoreCase) && birth.HasValue && a.DataNascita.Date == birth.Value.Date);

    public static JObject TokenJson(Session s)
    {
        var a = s.Agent;
        return new JObject
        {
            ["access_token"] = s.Token,
            ["token_type"] = "bearer",
            ["expires_in"] = (int)(s.Expires - s.Issued).TotalSeconds,
            ["userName"] = a.Username,
            ["as:client_id"] = "EldaTiaApp",
            [".issued"] = s.Issued.ToString("R"),
            [".expires"] = s.Expires.ToString("R"),
            ["EldaTia"] = new JObject
            {
                ["CodIncaricata"] = a.CodInc,
                ["Azienda"] = a.CodAzi,
                ["Nome"] = a.Nome,
                ["Livello"] = a.Livello,
                ["Ruoli"] = new JArray(a.Ruoli),
                ["PasswordInScadenza"] = a.PasswordInScadenza
            }
        };
    }

    public static void Register()
    {
        // OAuth2 password grant (form-urlencoded)
        Api.Add("token", c =>
        {
            if (c.Str("grant_type") != "password")
                return Api.Json(new { error = "unsupported_grant_type", error_description = "grant_type non supportato" }, 400);
            var a = c.S.AgentByUser(c.Str("username"));
            if (a == null || a.Password != c.Str("password"))
                return Api.Json(new { error = "invalid_grant", error_description = BadCredentials }, 400);
            if (a.PasswordExpired)
                return Api.Json(new { error = "password_expired", error_description = "La password è scaduta, è necessario cambiarla." }, 400);
            return TokenJson(c.S.NewSession(a));
        }, anonymous: true);

        Api.Add("PreLoginAccess", c =>
        {
            var a = c.S.AgentByUser(c.Str("username"));
            if (a == null)
                return Api.Json(new { error = "invalid_grant", error_description = "Utente non trovato", Message = "Utente non trovato" }, 400);
            return new { PROXY = c.BaseUrl, PORTAL = c.BaseUrl };
        }, anonymous: true);

        Api.Add("CheckNomeUtente", c =>
        {
            var login = c.Str("LoginUtente");
            if (string.IsNullOrWhiteSpace(login) || login.Contains(' '))
                return "Nome utente non valido";
            return c.S.AgentByUser(login) != null ? "Nome utente già in uso, sceglierne un altro" : "";
        }, anonymous: true);

        Api.Add("RegistrationFunction", c =>
        {
            var a = ByCodeAndBirth(c, c.Str("incaricata"), c.Date("birthDate"));
            if (a == null)
                return Tuple.Create("Incaricata non trovata o data di nascita errata", "");
            if (a.Username != null)
                return Tuple.Create("Incaricata già registrata", "");
            var code = c.S.NewCode(8);
            var sms = c.S.SendSms("REG", a, code, "Codice di registrazione EldaTia: " + code);
            return Tuple.Create("", sms.Ticket);
        }, anonymous: true);

        Api.Add("RegistrationWithCodeFunction", c =>
        {
            var sms = c.S.Sms.FirstOrDefault(x => x.Kind == "REG" && x.Ticket == c.Str("eldaTiaCode"));
            if (sms == null)
                return "Richiesta di registrazione non trovata";
            if (sms.Expires < DateTime.UtcNow)
                return "Codice di registrazione scaduto";
            if (sms.Code != c.Str("codRegistrazione")?.Trim())
                return "Codice di registrazione non valido";
            if (string.IsNullOrEmpty(c.Str("password")) || c.Str("password") != c.Str("confirm"))
                return "Le password non coincidono";
            var username = c.Str("username")?.Trim();
            if (string.IsNullOrEmpty(username) || c.S.AgentByUser(username) != null)
                return "Nome utente già in uso, sceglierne un altro";
            var a = c.S.Agents.First(x => x.CodInc == sms.CodInc);
            a.Username = username;
            a.Password = c.Str("password");
            c.S.Sms.Remove(sms);
            return "";
        }, anonymous: true);

        // Anonymous as well: after password_expired the app has no token, the old password is the credential.
        Api.Add("ChangePassword", c =>
        {
            var a = c.S.AgentByUser(c.Str("username"));
            string oldPwd = c.Str("oldPassword"), newPwd = c.Str("newPassword");
            if (a == null || a.Password != oldPwd)
                return "La vecchia password non è corretta";
            if (string.IsNullOrEmpty(newPwd) || newPwd != c.Str("confirmPassword"))
                return "Le password non coincidono";
            if (newPwd == oldPwd)
                return "La nuova password deve essere diversa dalla precedente";
            a.Password = newPwd;
            a.PasswordExpired = a.PasswordInScadenza = false;
            return "";
        }, anonymous: true);

        Api.Add("ResetPasswordUsername", c =>
        {
            var a = ByCodeAndBirth(c, c.Str("codInc"), c.Date("dataNascita"));
            if (a == null)
                return "Incaricata non trovata o data di nascita errata";
            if (a.Username == null)
                return "Utente non registrato";
            var code = c.S.NewCode(6);
            c.S.SendSms("RESET", a, code, "Codice di reset password EldaTia: " + code);
            return "";
        }, anonymous: true);

        Api.Add("ResetPasswordCodReset", c =>
        {
            var a = ByCodeAndBirth(c, c.Str("codInc"), c.Date("dataNascita"));
            var sms = a == null ? null : c.S.Sms.FirstOrDefault(x => x.Kind == "RESET" && x.CodInc == a.CodInc);
            if (sms == null || sms.Code != c.Str("resetCode")?.Trim())
                return Tuple.Create(false, "Codice di reset non trovato");
            if (sms.Expires < DateTime.UtcNow)
                return Tuple.Create(false, "Codice di reset scaduto");
            string pwd = c.Str("newPassword");
            if (string.IsNullOrEmpty(pwd) || pwd != c.Str("confirmPassword"))
                return Tuple.Create(false, "Le password non coincidono");
            a.Password = pwd;
            a.PasswordExpired = a.PasswordInScadenza = false;
            c.S.Sms.Remove(sms);
            return Tuple.Create(true, a.Username);
        }, anonymous: true);

        Api.Add("RegisterDevice", c =>
        {
            var device = new JObject { ["CodAzi"] = c.Me.CodAzi, ["CodInc"] = c.Me.CodInc, ["Registered"] = DateTime.UtcNow };
            foreach (var h in c.Http.Request.Headers.Where(h => h.Key.StartsWith("X-AppLanterex", StringComparison.OrdinalIgnoreCase)))
                device[h.Key] = h.Value.ToString();
            c.S.Devices[c.Me.CodInc + "|" + c.Http.Request.Headers["X-AppLanterexDeviceid"]] = device;
            return Results.Ok();
        });

        Api.Add("DeleteAccount", c =>
        {
            var a = c.Me;
            foreach (var t in c.S.Sessions.Where(s => s.Value.Agent == a).Select(s => s.Key).ToList())
                c.S.Sessions.Remove(t);
            a.Username = a.Password = null;
            return Tuple.Create(true, "Account eliminato");
        });

        // The app keeps the photo as the JSON of a byte[] (a quoted base64 string).
        Api.Add("GetUserPhotoImage", c => JsonConvert.SerializeObject(Store.Png));

        Api.Add("GetVersioneAppSupportata", c =>
        {
            var session = c.S.FindSession(Api.Bearer(c.Http));
            Version.TryParse(c.Http.Request.Headers["X-AppLanterexInfo"].ToString(), out var app);
            Version.TryParse(c.S.MinAppVersion, out var min);
            bool supported = app == null || min == null || app.CompareTo(min) >= 0;
            bool refresh = session != null && session.Issued < c.S.RefreshTokensIssuedBefore;
            return Tuple.Create("", supported, !supported, refresh);
        }, anonymous: true);

        Api.Add("CheckTokenValidity", c => c.Session.Expires > DateTime.UtcNow);

        Api.Add("RefreshToken", c =>
        {
            c.Session.Issued = DateTime.UtcNow;
            c.Session.Expires = c.Session.Issued.AddSeconds(c.S.TokenLifetimeSeconds);
            return true;
        });

        Api.Add("CloudApiUrl", c => c.S.AgentByCode(c.Str("codAzi") ?? c.Me.CodAzi, c.Str("codInc") ?? c.Me.CodInc)?.CloudUrl ?? "");

        Api.Add("UploadDatabase", c =>
        {
            if (c.File == null || c.File.Length == 0)
                return Tuple.Create(false, "Nessun file ricevuto");
            c.S.DatabaseUploads.Add((c.Me.CodInc, c.Str("dbPath"), c.File));
            return Tuple.Create(true, $"Database ricevuto ({c.File.Length} byte)");
        });

        Api.Add("GetHomeData", c =>
        {
            var me = c.Me;
            var week = c.S.CurrentWeek;
            var notifications = c.S.Notifiche.Where(n => (string)n["COD_INC"] == me.CodInc && !(bool)n["DELETED"] && !(bool)n["already_read"]).ToList();
            var orders = c.S.Ordini.Where(o => (string)o["CodAzi"] == me.CodAzi && (string)o["CodInc"] == me.CodInc).ToList();
            var current = orders.FirstOrDefault(o => (string)o["CodWeek"] == week);
            bool open = c.S.IsWeekOpen(week);
            return new
            {
                IsOpenedWeek = open,
                CurrentWeek = week,
                Notifications = new { Count = (int?)notifications.Count(n => (string)n["notification_group"] != "TUTORIAL") },
                Tutorial = new { Count = (int?)notifications.Count(n => (string)n["notification_group"] == "TUTORIAL") },
                Individuazioni = new { Count = (int?)CrmRoutes.ToManage(c).Count() },
                Orders = new
                {
                    Count = (int?)orders.Count,
                    Sales = (decimal?)current?["Sales"],
                    IsShowNewOrder = (bool?)(open && (current == null || (string)current["OrderState"] == "A")),
                    IsShowOnlyProgram = (bool?)!me.Has("APP_ORDERS")
                },
                DefaultHotel = new { CodHotel = c.S.DefaultHotel }
            };
        });
    }
}
