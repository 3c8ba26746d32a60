/*
 * Keeps the signed-in user's session data, such as the access token, HTTP credentials, level and
 * role string, and answers which app features that user may open. Reinitialize copies every field
 * from a user-preferences object, rebuilds the parsed roles and then raises OnPropertiesUpdated.
 * Plain property setters raise nothing, except UserPhotoImage, which raises
 * OnUserPhotoImageUpdated. Feature checks read UserRoles, a parsed form of Roles that is created
 * lazily and cached, while level checks parse the Livello string as a number. Callers that change
 * properties one by one can call InvokeUpdate to notify listeners afterwards.
 */
using System;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Utilities;

namespace EldaTia.App.Core.Sync
{
    public class SyncProperties : IJustSyncProperties, ISyncProperties
    {
        #region Events
        /// <summary>
        /// Raised with this instance by Reinitialize and InvokeUpdate; assigning a single property
        /// never raises it.
        /// </summary>
        public event Action<IJustSyncProperties> OnPropertiesUpdated;
        /// <summary>
        /// Raised on each assignment of UserPhotoImage, including the one made inside Reinitialize.
        /// </summary>
        public event Action OnUserPhotoImageUpdated;
        #endregion

        /// <summary>
        /// All fields start at their defaults until Reinitialize or the setters fill them.
        /// </summary>
        public SyncProperties()
        {
        }



        private string _accessToken;
        private string _createdBy;
        private DateTime _dateLastSync;
        private string _deviceIdServer;
        private string _httpPassword;
        private string _httpPath;
        private string _httpUser;
        private int _loginExpired;
        private string _userCredential;
        private string _userPhotoImage;
        private string _tokenType;
        private string _asClientId;
        private string _issued;
        private string _expires;
        private string _roles;
        private string _name;
        private string _livello;
        private Boolean _passwordInScadenza;
        private string _codIncaricata;
        private string _codAzienda;
        /// <summary>
        /// Cache behind UserRoles; it stays null until the first read or an explicit assignment.
        /// </summary>
        private EldaTiaRoles _userRoles;

        public string AccessToken { get => _accessToken; set => _accessToken = value; }
        public string CreatedBy { get => _createdBy; set => _createdBy = value; }
        public DateTime DateLastSync { get => _dateLastSync; set => _dateLastSync = value; }
        public string DeviceIDServer { get => _deviceIdServer; set => _deviceIdServer = value; }
        public string HTTPPassword { get => _httpPassword; set => _httpPassword = value; }
        public string HTTPPath { get => _httpPath; set => _httpPath = value; }
        public string HTTPUser { get => _httpUser; set => _httpUser = value; }
        public int LoginTimeExpiredInMilliseconds { get => _loginExpired; set => _loginExpired = value; }
        public string UserCredential { get => _userCredential; set => _userCredential = value; }

        public string UserPhotoImage
        {
            get { return _userPhotoImage; }
            set
            {
                _userPhotoImage = value;
                // Fires on every assignment without comparing against the old value, so setting
                // the same image again still notifies handlers.
                OnUserPhotoImageUpdated?.Invoke();
            }
        }
        public string TokenType { get => _tokenType; set => _tokenType = value; }
        public string AsClientId { get => _asClientId; set => _asClientId = value; }
        public string Issued { get => _issued; set => _issued = value; }
        public string Expires { get => _expires; set => _expires = value; }
        public string Roles { get => _roles; set => _roles = value; }
        public string Name { get => _name; set => _name = value; }
        public string Livello { get => _livello; set => _livello = value; }
        public string CodIncaricata { get => _codIncaricata; set => _codIncaricata = value; }
        public bool PasswordInScadenza { get => _passwordInScadenza; set => _passwordInScadenza = value; }
        public string CodAzienda { get => _codAzienda; set => _codAzienda = value; }
        public EldaTiaRoles UserRoles
        {
            get
            {
                // Built from Roles on first read and then kept, so changing Roles afterwards does
                // not change UserRoles until Reinitialize or the setter replaces it.
                if (_userRoles == null)
                {
                    _userRoles = new EldaTiaRoles(this.Roles);
                }
                return _userRoles;
            }
            set { _userRoles = value; }
        }

        #region Methods

        /// <summary>
        /// APP_ADMIN always passes; other users need the recruitment role and a level not above 60.
        /// For example, Livello "70" with only APP_RECLUTAMENTI gives false, while "60" with the
        /// same role gives true.
        /// </summary>
        public bool IsRecruitmentsAviable()
        {
            return (!IsIncaricata() && UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_RECLUTAMENTI)) || UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_ADMIN);
        }

        /// <summary>
        /// Same rule as the recruitment check but with APP_INDIVIDUAZIONI: for users without
        /// APP_ADMIN, a level above 60 blocks access.
        /// </summary>
        public bool IsIndividuazioniAvailable()
        {
            return (!IsIncaricata() && UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_INDIVIDUAZIONI)) || UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_ADMIN);
        }

        public bool IsMieiDocumentiAvailable()
        {
            // Unlike the two checks above, the level is ignored here; only this role or APP_ADMIN
            // matters.
            return (UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_MIEI_DOCUMENTI)) || UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_ADMIN);
        }

        public bool IsSurveyAvailable()
        {
            return false;
        }

        public bool IsSpecialSalesAvailable()
        {
            return (UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_VENDITESPECIALI)) || UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_ADMIN);
        }

        public bool IsPartyClientiAppuntamentiAvailable()
        {
            return (UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_CRM)) || UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_ADMIN);
        }

        public bool IsOrdersAvailable()
        {
            return (UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_ORDERS)) || UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_ADMIN);
        }

        public bool IsDigitalBadgeAvailable()
        {
            return (UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_TESSERINI)) || UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_ADMIN);
        }

        public bool IsEventsAvailable()
        {
            return (UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_EVENTI) || UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_ADMIN));
        }

        public bool IsMeetingAvailable()
        {
            return (UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_MEETING) || UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_ADMIN));
        }

        /// <summary>
        /// Unlike most checks here, APP_ADMIN does not grant this feature; only APP_CONFERMAORD
        /// does.
        /// </summary>
        public bool IsTratteAvailable()
        {
            return UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_CONFERMAORD);
        }

        public bool IsDocNatureAvailable()
        {
            return UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_DOC_NATURE) || UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_ADMIN);
        }

        public bool IsInfoProductsAvailable()
        {
            return (UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_INFO_PRODOTTI) || UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_ADMIN));
        }

        public bool IsStatisticheAvailable()
        {
            return (UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_STATISTICHE) || UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_ADMIN));
        }
        

        /// <summary>
        /// Also ignores APP_ADMIN; only APP_OLD_VS enables it.
        /// </summary>
        public bool IsUseOldSpecialSalesAvailable()
        {
            return (UserRoles.IsInRole(EldaTiaRoles.RoleKey.APP_OLD_VS));
        }

        /// <summary>
        /// True for levels above 50, such as "60" and "70"; "50" itself gives false.
        /// </summary>
        public bool IsIncaricataOCapogruppo()
        {
            return IsMoreThan(50);
        }

        /// <summary>
        /// True for levels above 60, so "70" and "80" count and "60" does not.
        /// </summary>
        public bool IsIncaricata()
        {
            return IsMoreThan(60);
        }

        private bool IsMoreThan(int limit)
        {
            int parsedValue = 0;
            // When parsing fails (null, empty or non-numeric Livello), TryParse leaves 0, so the
            // comparison is false for any non-negative limit.
            int.TryParse(Livello, out parsedValue);
            if (parsedValue > limit)
            {
                return true;
            }

            return false;
        }

        public string LivelloString()
        {
            var resultString = "";
            // Matches the exact string, so "070" or " 70" fall through to the default, and so does
            // a null Livello.
            switch (this.Livello)
            {
                case "10":
                    resultString = "Gruppo Aziende";
                    break;
                case "20":
                    resultString = "Azienda";
                    break;
                case "30":
                    resultString = "Super Capo";
                    break;
                case "40":
                    resultString = "Coordinatore";
                    break;
                case "50":
                    resultString = "Assistente di Zona";
                    break;
                case "60":
                    resultString = "Assistente di Gruppo";
                    break;
                case "70":
                    resultString = "Incaricata";
                    break;
                case "80":
                    resultString = "Cliente";
                    break;
                default:
                    resultString = "Non specificato";
                    break;
            }

            return resultString;
        }

        public string GruppoString()
        {
            var gruppo = "";
            switch (this.Livello)
            {
                // Levels 10, 20 and 30 all map to the same group code.
                case "10":
                    gruppo = "COD_SC";
                    break;
                case "20":
                    gruppo = "COD_SC";
                    break;
                case "30":
                    gruppo = "COD_SC";
                    break;
                case "40":
                    gruppo = "COD_SA";
                    break;
                case "50":
                    gruppo = "COD_AZ";
                    break;
                case "60":
                    gruppo = "COD_AG";
                    break;
                case "70":
                    gruppo = "COD_INC";
                    break;
                case "80":
                    gruppo = "Cliente";
                    break;
                // Any level outside 10–80, including null, gets the same text as the unspecified
                // level label.
                default:
                    gruppo = "Non specificato";
                    break;
            }

            return gruppo;
        }

        public void Reinitialize(IJustUserPreferences userPrefsJust)
        {
            this.AccessToken = userPrefsJust.AccessToken;
            this.HTTPUser = userPrefsJust.Username;
            this.HTTPPassword = userPrefsJust.Password;
            // ExpiresIn is cast to int before it is stored.
            this.LoginTimeExpiredInMilliseconds = (int)userPrefsJust.ExpiresIn;
            this.AsClientId = userPrefsJust.AsClientId;
            this.CodIncaricata = userPrefsJust.CodIncaricata;
            this.CodAzienda = userPrefsJust.CodAzienda;
            this.CreatedBy = userPrefsJust.CreatedBy;
            this.DeviceIDServer = userPrefsJust.DeviceTokenID;
            this.Expires = userPrefsJust.Expires;
            this.HTTPPath = userPrefsJust.HTTPPath;
            this.Issued = userPrefsJust.Issued;
            this.Livello = userPrefsJust.Livello;
            this.Name = userPrefsJust.Name;
            this.Roles = userPrefsJust.Roles;
            this.TokenType = userPrefsJust.TokenType;
            this.UserCredential = userPrefsJust.UserCredential;
            // This assignment raises OnUserPhotoImageUpdated while PasswordInScadenza and
            // UserRoles still hold their old values.
            this.UserPhotoImage = userPrefsJust.UserPhotoImage;
            this.PasswordInScadenza = userPrefsJust.PasswordInScadenza;

            // Rebuilt here because the getter's cache would otherwise keep the roles parsed from
            // the previous Roles; this must come after the Roles assignment above.
            this.UserRoles = new EldaTiaRoles(this.Roles);

            // Raised last, so listeners see every copied field and the new roles.
            OnPropertiesUpdated?.Invoke(this);
        }

       /// <summary>
       /// Lets callers that set properties directly notify OnPropertiesUpdated listeners, since
       /// those setters do not raise it themselves.
       /// </summary>
       public void InvokeUpdate()
        {
            OnPropertiesUpdated?.Invoke(this);
        }

        #endregion
    }//class
}//ns
