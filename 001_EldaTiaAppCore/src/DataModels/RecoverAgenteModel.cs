/*
 * Holds one agent's name, codes, numeric answer state and invitation flags, and turns the state
 * into a localized label for display.
 */
using EldaTia.App.Core.Localization;
using System;

namespace EldaTia.App.Core.DataModels
{
    public class RecoverAgenteModel
    {
        private bool _isChecked;
        public string NOME { get; set; }
        public string COD_INC { get; set; }
        public int? STATO { get; set; }
        public string COD_AG { get; set; }
        public string yesResponse { get; set; }
        public string noResponse { get; set; }
        public string maybeResponse { get; set; }
        public string pendingResponse { get; set; }
        public bool isChecked { get { return _isChecked; } set { _isChecked = value; } }
        public bool INVITATA { get; set; }
        public bool NOT_INVITATA { get; set; }

        public string STATO_STR
        {
            get
            {
                // Starts from the no-answer text, formatted with the platform newline as its only
                // argument, and keeps it when STATO is null or any value other than 0, 1 or 2.
                string vStato = string.Format(AppResources.SyncAllData_NessunaRisposta, Environment.NewLine);
                // 1 maps to yes, 2 to maybe and 0 to no; for example, STATO = 2 returns
                // AppResources.SyncAllData_Maybe as it is, with no formatting.
                switch (STATO)
                {
                    case 1:
                        {
                            vStato = AppResources.SyncAllData_Yes;
                            break;
                        }
                    case 2:
                        {
                            vStato = AppResources.SyncAllData_Maybe;
                            break;
                        }
                    case 0:
                        {
                            vStato = AppResources.SyncAllData_No;
                            break;
                        }
                }
                return vStato;
            }
        }
    }
}
