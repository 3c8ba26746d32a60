/*
 * Keeps the in-memory session object and the persisted user preferences in step across login,
 * logout and profile changes. SaveSyncProperties fills the session from the server's token
 * response, and SaveUserPrefs copies session fields into preferences. Each Clear method resets one
 * store only. Both stores are injected once and shared by every method, so callers choose the
 * order: the session must be filled before SaveUserPrefs copies it. Helpers also compare app
 * versions, compare refresh-token dates and read the stored profile image.
 */
using Microsoft.Maui.Devices.Sensors;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MvvmCross;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Interfaces;
using MvvmCross.ViewModels;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Repositories;
using Newtonsoft.Json.Linq;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.ViewModels;

namespace EldaTia.App.Core.Utilities
{
    public class AppUtilities : IAppUtilities
    {

        /// <summary>
        /// Session state written by the login, photo and clear methods and read by SaveUserPrefs;
        /// the private setter means only the constructor assigns it.
        /// </summary>
        private IJustSyncProperties _syncPropertiesJust;
        public IJustSyncProperties SyncPropertiesJust
        {
            get { return _syncPropertiesJust; }
            private set
            {
                _syncPropertiesJust = value;
            }
        }

        private IJustUserPreferences _userPrefsJust;
        /// <summary>
        /// Persisted preferences; unlike the session store its setter is public, so the instance
        /// can be swapped after construction.
        /// </summary>
        public IJustUserPreferences UserPrefsJust { get => _userPrefsJust; set => _userPrefsJust = value; }

     

        public AppUtilities(IJustSyncProperties iSyncPropertiesJust, IJustUserPreferences iUserPrefs)
        {
            SyncPropertiesJust = iSyncPropertiesJust;     
            UserPrefsJust = iUserPrefs;
        }

        public void SaveSyncProperties(Newtonsoft.Json.Linq.JObject jsonResponse, string username, string password)
        {
            // Any failing step lands in the empty catch and stops the copy there. Fields already
            // assigned keep their new values, and InvokeUpdate is skipped.
            try
            {
                // salvo i dati di sincronizzazione
                SyncPropertiesJust.AccessToken = jsonResponse.GetValue("access_token").ToString();
                SyncPropertiesJust.TokenType = jsonResponse.GetValue("token_type").ToString();
                // expires_in arrives in seconds and is stored in milliseconds, e.g. 3600 becomes
                // 3600000.
                SyncPropertiesJust.LoginTimeExpiredInMilliseconds = (int)jsonResponse.GetValue("expires_in") * 1000;
                SyncPropertiesJust.AsClientId = jsonResponse.GetValue("as:client_id").ToString();
                SyncPropertiesJust.Issued = jsonResponse.GetValue(".issued").ToString();
                SyncPropertiesJust.Expires = jsonResponse.GetValue(".expires").ToString();


                // Il piano di sviluppo prevedeva che tutti i dati defunti tipo username, password, azienda debbano passare nell'AJObject del token di autenticazione
                // quindi le rimozioni delle proprietà Username e passord possono essere fatte una volta verificato lo stato consistente del dominio
                // così come la possibilità di cifrare e decifrare le informazioni sensibili nonchè la gestione del ciclo di vita delle informazioni sensibili ram<->disco
                Newtonsoft.Json.Linq.JObject AJObject = Newtonsoft.Json.Linq.JObject.Parse(jsonResponse.GetValue("EldaTia").ToString());
                // The EldaTia value is turned into text and parsed again, which accepts either a
                // nested object or a JSON-encoded string. Its Ruoli token feeds both the role map
                // and the raw Roles string.
                Newtonsoft.Json.Linq.JToken TokenRoles = AJObject.GetValue("Ruoli");
                SyncPropertiesJust.UserRoles = new EldaTiaRoles(TokenRoles);
                SyncPropertiesJust.HTTPUser = username;
                SyncPropertiesJust.HTTPPassword = password;
                SyncPropertiesJust.Roles = TokenRoles.ToString();
                SyncPropertiesJust.Name = AJObject.GetValue("Nome").ToString();
                SyncPropertiesJust.Livello = AJObject.GetValue("Livello").ToString();
                SyncPropertiesJust.CodIncaricata = AJObject.GetValue("CodIncaricata").ToString();
                SyncPropertiesJust.CodAzienda = AJObject.GetValue("Azienda").ToString();
                // The explicit bool cast throws on a missing key, which ends the copy in the
                // catch.
                SyncPropertiesJust.PasswordInScadenza = (bool)AJObject.GetValue("PasswordInScadenza");
                // Taken from the stored preferences, not from the response, so it holds whatever
                // DeviceTokenID the preferences have at this moment.
                SyncPropertiesJust.DeviceIDServer = UserPrefsJust.DeviceTokenID;

                // Reached only when every step above succeeded; it notifies listeners of the new
                // session.
                SyncPropertiesJust.InvokeUpdate();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Static, so the lock is shared by every AppUtilities instance rather than held per
        /// object.
        /// </summary>
        private static object locker = new object();
        /// <summary>
        /// Metodo di appoggio per salvare l'immagine del profilo dell'utente tramite il path temporaneo ricevuto, all'interno del SyncPropertyJust
        /// </summary>
        /// <param name="fileName">Nome complessivo del file es: 000326_profile.png</param>
        public void SaveUserPhoto(string fileName)
        {
            // A null or empty name clears the photo in both stores instead of being ignored.
            // Either way InvokeUpdate runs at the end, even after a tracked failure.
            if (!string.IsNullOrEmpty(fileName))
            {
                try
                {
                    lock (locker)
                    {                  
                        // The session is written first and the preference is copied from it, so
                        // both hold the same value.
                        SyncPropertiesJust.UserPhotoImage = fileName;
                        UserPrefsJust.UserPhotoImage = SyncPropertiesJust.UserPhotoImage;
                    }
                }
                catch (Exception e)
                {
                    Analytics.Track("username: " + SyncPropertiesJust.HTTPUser + " | COD_INC: " + SyncPropertiesJust.CodIncaricata + "\n e.Message: " + e.Message, GetType().Name + " Funzione SaveUserPhoto", e.StackTrace);
                }
            }
            else
            {
                fileName = string.Empty;
                SyncPropertiesJust.UserPhotoImage = fileName;
                UserPrefsJust.UserPhotoImage = SyncPropertiesJust.UserPhotoImage;
            }
            SyncPropertiesJust.InvokeUpdate();
        }

        /// <summary>
        /// Resets the session to logged-out values but does not call InvokeUpdate, so listeners are
        /// not notified; UserPhotoImage is left as it is.
        /// </summary>
        public void ClearSyncPropertiesJust()
        {
            SyncPropertiesJust.AccessToken = null;
            SyncPropertiesJust.TokenType = null;
            // -1 is the same reset value that ClearUserPrefs uses for ExpiresIn.
            SyncPropertiesJust.LoginTimeExpiredInMilliseconds = -1;
            SyncPropertiesJust.AsClientId = null;
            SyncPropertiesJust.Issued = null;
            SyncPropertiesJust.Expires = null;
            SyncPropertiesJust.UserRoles = null;
            SyncPropertiesJust.HTTPUser = null;
            SyncPropertiesJust.HTTPPassword = null;
            SyncPropertiesJust.Roles = null;
            SyncPropertiesJust.Name = null;
            SyncPropertiesJust.Livello = null;
            SyncPropertiesJust.CodIncaricata = null;
            SyncPropertiesJust.CodAzienda = null;
            SyncPropertiesJust.PasswordInScadenza = false;
            SyncPropertiesJust.DeviceIDServer = null;
            SyncPropertiesJust.DateLastSync = DateTime.MinValue;
        }

        /// <summary>
        /// Wipes the persisted preferences, including stored credentials, device token and photo.
        /// The first-installation and post-migration flags are set back to false.
        /// </summary>
        public void ClearUserPrefs()
        {
            UserPrefsJust.AccessToken = String.Empty; 
            UserPrefsJust.Username = String.Empty;
            UserPrefsJust.Password = String.Empty;      
            UserPrefsJust.ExpiresIn = -1; 
            // DateTime.MinValue.Millisecond is 0, so this and AppGoInBackgroundTime are reset to
            // zero.
            UserPrefsJust.LastLoginTime = DateTime.MinValue.Millisecond;
            UserPrefsJust.AsClientId = String.Empty;
            UserPrefsJust.CodAzienda = String.Empty;
            UserPrefsJust.CodIncaricata = String.Empty; 
            UserPrefsJust.PasswordInScadenza = false; 
            UserPrefsJust.CreatedBy = String.Empty;
            UserPrefsJust.Expires = String.Empty;
            UserPrefsJust.HTTPPath = String.Empty;
            UserPrefsJust.Issued = String.Empty;
            UserPrefsJust.Livello = String.Empty; 
            UserPrefsJust.Name = String.Empty; 
            UserPrefsJust.Roles = String.Empty; 
            UserPrefsJust.TokenType = String.Empty; 
            UserPrefsJust.UserCredential = String.Empty;
            UserPrefsJust.AppGoInBackgroundTime = DateTime.MinValue.Millisecond;     
            UserPrefsJust.CodIncaricataResetoRegistazione = String.Empty  ;       
            UserPrefsJust.DataNascitaIncaricataReset = String.Empty  ;      
            UserPrefsJust.DateLastSync = 99999 ;     
            UserPrefsJust.DateLastSyncShowWarning = 99999;      
            UserPrefsJust.DateLastSyncTimer = 99999;     
            UserPrefsJust.DateRefreshToken = String.Empty;
            UserPrefsJust.DeviceTokenID = String.Empty  ;      
            UserPrefsJust.UserPhotoImage = String.Empty  ;      
            UserPrefsJust.IsNotFirstInstallation = false  ;     
            UserPrefsJust.IsEventSyncedPostFirstMigration = false   ;
        }

        /// <summary>
        /// Copies the session into preferences, so call it after SaveSyncProperties. Device token,
        /// photo and sync dates are not touched here.
        /// </summary>
        public void SaveUserPrefs()
        {
            UserPrefsJust.AccessToken = SyncPropertiesJust.AccessToken;
            UserPrefsJust.Username = SyncPropertiesJust.HTTPUser;
            UserPrefsJust.Password = SyncPropertiesJust.HTTPPassword;
            UserPrefsJust.ExpiresIn = SyncPropertiesJust.LoginTimeExpiredInMilliseconds;
            // Login time is stored as milliseconds elapsed since DateTime.MinValue in local time,
            // backdated by 300000 ms, which is five minutes.
            UserPrefsJust.LastLoginTime = (DateTime.Now - DateTime.MinValue).TotalMilliseconds - 300000;  
            UserPrefsJust.AsClientId = SyncPropertiesJust.AsClientId;
            UserPrefsJust.CodAzienda = SyncPropertiesJust.CodAzienda;
            UserPrefsJust.CodIncaricata = SyncPropertiesJust.CodIncaricata;
            UserPrefsJust.PasswordInScadenza = SyncPropertiesJust.PasswordInScadenza;        
            UserPrefsJust.CreatedBy = SyncPropertiesJust.CreatedBy;
            UserPrefsJust.Expires = SyncPropertiesJust.Expires;
            UserPrefsJust.HTTPPath = SyncPropertiesJust.HTTPPath;
            UserPrefsJust.Issued = SyncPropertiesJust.Issued;
            UserPrefsJust.Livello = SyncPropertiesJust.Livello;
            UserPrefsJust.Name = SyncPropertiesJust.Name;
            UserPrefsJust.Roles = SyncPropertiesJust.Roles;
            UserPrefsJust.TokenType = SyncPropertiesJust.TokenType;
            UserPrefsJust.UserCredential = SyncPropertiesJust.UserCredential;
        }

        public void SaveAppSettings(string appVersion, string platform, string platformVersion)
        {
            UserPrefsJust.CurrentAppVersion = appVersion;
            UserPrefsJust.Platform = platform;
            UserPrefsJust.PlatformVersion = platformVersion;
        }

        /// <summary>
        /// Deserializes the stored photo as a JSON byte array on a pool thread. If that throws, the
        /// result is an empty array rather than null, and the error is tracked.
        /// </summary>
        public async Task<byte[]> GetImageProfile()
        {
            byte[] imgByteTmp = null;
            await Task.Run(() =>
            {
                try
                {
                    imgByteTmp = JsonConvert.DeserializeObject<byte[]>(SyncPropertiesJust.UserPhotoImage);
                }
                catch (Exception e)
                {
                    imgByteTmp = new byte[0];
                    Analytics.Track(e.Message, GetType().Name + " Funzione GetImageProfile", e.StackTrace);
                }
            });

            return imgByteTmp;
        }

        /// <summary>
        /// Compare la versione locale con quella rilasciata sull'ultima versione sull'appStore (parametri di appUpdate installata su questo dispositivo) per verificare se posso fornire o meno le funzionalità dell'app
        /// </summary>
        /// <returns>true or false</returns>
        /// <param name="lastAppVersion">Last app version.</param>
        /// <param name="currentAppVersion">Current app version.</param>
        public bool CalculateIsAppSupported(string lastAppVersion, string currentAppVersion)
        {
            var isSupported = false;
            Version LastAppVersion, CurrentAppVersion;

            try
            {
                // TryParse leaves the variable null on failure, null input included.
                Version.TryParse(lastAppVersion, out LastAppVersion);
                Version.TryParse(currentAppVersion, out CurrentAppVersion);

                // Unparsable versions count as supported; otherwise the current version must be at
                // least the last one. Example: last 2.3.0 with current 2.2.9 gives false. Current
                // 2.3 against last 2.3.0 also gives false, because a missing build part ranks
                // below 0.
                isSupported = (LastAppVersion != null && CurrentAppVersion != null) ? (CurrentAppVersion.CompareTo(LastAppVersion) >= 0) : true;
            }
            catch (Exception e)
            {
                Analytics.Track(e.Message, GetType().Name + " Funzione CalculateIsAppSupported", e.StackTrace);
            }
            return isSupported;
        }

        /// <summary>
        /// True only when the API date is strictly later. Both strings are parsed with the current
        /// culture, and a null string becomes DateTime.MinValue. Unparsable text throws to the
        /// caller, since nothing here catches it.
        /// </summary>
        public bool CheckDateRefreshToken(string apiDtRefreshToken, string userDtRefreshToken)
        {
            DateTime apiDt = Convert.ToDateTime(apiDtRefreshToken);
            DateTime userDt = Convert.ToDateTime(userDtRefreshToken);
            return DateTime.Compare(apiDt, userDt) > 0;
        }

    }
}
