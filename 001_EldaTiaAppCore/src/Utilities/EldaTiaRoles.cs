/*
 * Turns the list of role names sent by the server into a lookup holding one true or false entry
 * for every RoleKey value. Each constructor reduces its input to a list of strings and hands it to
 * SetListRoles, which rebuilds the dictionary. Null or unconvertible input leaves every role
 * false.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EldaTia.App.Core.Utilities
{
    public class EldaTiaRoles
    {
        /// <summary>
        /// Filled by SetListRoles on construction, so every RoleKey has an entry unless outside
        /// code replaces the field.
        /// </summary>
        public  Dictionary<RoleKey, bool> listRoles;

        /// <summary>
        /// **DEPRECATO: string role is not specific
        /// Metodo di compatibilita', usare JToken
        /// Converte la stringa che arriva dall'autenticazione del server, per questo mettere il parametro come tipo string.
        /// </summary>
        /// <param name="rolesAJ">Roles aj.</param>
        public EldaTiaRoles(string rolesAJ)
        {
            List<string> rolesAJTmp = null;
            if (rolesAJ != null)
            {
                try
                {
                    // Parse accepts any JSON, but ToObject then needs an array of strings. A
                    // failure is tracked and leaves all roles false.
                    Newtonsoft.Json.Linq.JToken tmp = Newtonsoft.Json.Linq.JToken.Parse(rolesAJ);
                    rolesAJTmp = tmp.ToObject<List<string>>();
                }
                catch (Exception e)
                {
                    Analytics.Track("Conversione json to list stringhe" + e.Message, e.Source, e.StackTrace);
                }
            }
            SetListRoles(rolesAJTmp);
        }

        public EldaTiaRoles(Newtonsoft.Json.Linq.JToken rolesAJ)
        {
            List<string> rolesAJTmp = null;
            if (rolesAJ != null)
            {
                try
                {
                    rolesAJTmp = rolesAJ.ToObject<List<string>>();
                }
                catch (Exception e)
                {

                    Analytics.Track("EldaTiaRoles", "Conversione jtoken to list stringhe" + e.Message, e.StackTrace);
                }
            }
            SetListRoles(rolesAJTmp);
        }

        public EldaTiaRoles(List<string> rolesAJ = null)
        {
            SetListRoles(rolesAJ);
        }

        private void SetListRoles(List<string> rolesAJ = null)
        {
            listRoles = new Dictionary<RoleKey, bool>();
            foreach (var role in (RoleKey[])Enum.GetValues(typeof(RoleKey)))
            {
                // Matching uses the enum member name and is case-sensitive. From
                // ["APP_CRM","OTHER"], APP_CRM becomes true, every other key false, and OTHER is
                // ignored.
                SetRole(role, (rolesAJ != null) ? rolesAJ.Contains(role.ToString()) : false);
            }
        }
        /// <summary>
        /// Member names are compared with the server's role strings, so renaming a member stops
        /// that role from matching.
        /// </summary>
        public enum RoleKey
        {
            // Particolari
            SEDE,
            // App
            APP_RECLUTAMENTI,
            APP_INDIVIDUAZIONI,
            APP_ADMIN,
            APP_VENDITESPECIALI,
            APP_CRM,
            APP_STATISTICHE,
            APP_MIEI_DOCUMENTI,
            APP_SURVEY,
            SURVEY_ADMIN,
            APP_EVENTI,
            APP_MEETING,
            APP_CONFERMAORD,
            APP_DOC_NATURE,
            APP_INFO_PRODOTTI,
            APP_OLD_VS,
            APP_ORDERS,
            APP_TESSERINI
        }

        /// <summary>
        /// Adds or overwrites, so a role can be granted or revoked after construction.
        /// </summary>
        public void SetRole(RoleKey role, bool isAvailable)
        {
            if (!listRoles.ContainsKey(role))
                listRoles.Add(role, isAvailable);
            else
                listRoles[role] = isAvailable;
        }

        public bool IsInRole(RoleKey role)
        {
            return listRoles.ContainsKey(role) ? listRoles[role] : false;
        }
    }
}
