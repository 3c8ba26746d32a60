/*
 * Exposes the injected sync properties to the profile page and turns the user's Livello code into
 * a localized label.
 */
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.Utilities;

namespace EldaTia.App.Core.ViewModels
{
    public class ProfileViewModel : JustViewModelBase
    {
        private IJustSyncProperties _syncPropertiesJust;
        public IJustSyncProperties SyncPropertiesJust
        {
            get
            {
                return _syncPropertiesJust;
            }
            private set
            {
                _syncPropertiesJust = value;
            }
        }

        /// <summary>
        /// Put your construtor logic here
        /// </summary>
        /// <param name="iSyncPropertiesJust">Instance of IJustSyncProperties interface.</param>
        public ProfileViewModel(IJustSyncProperties iSyncPropertiesJust)
        {
            // The instance is injected, so the label reflects whatever Livello it holds when
            // LivelloString is called.
            SyncPropertiesJust = iSyncPropertiesJust;
        }

        public string LivelloString()
        {
            string ret = "";

            // Livello is matched as a string, so only the exact texts "10" to "80" in steps of ten
            // map to a label. For example, "30" gives the SuperCapo text, while "3" or a padded
            // value falls to default.
            switch (SyncPropertiesJust.Livello)
            {
                case "10":
                    ret = TextSource.GetText("GruppoAziende");
                    break;

                case "20":
                    ret = TextSource.GetText("Azienda");
                    break;

                case "30":
                    ret = TextSource.GetText("SuperCapo");
                    break;

                case "40":
                    ret = TextSource.GetText("Coordinatore");
                    break;

                case "50":
                    ret = TextSource.GetText("AssistenteZona");
                    break;

                case "60":
                    ret = TextSource.GetText("AssistenteGruppo");
                    break;

                case "70":
                    ret = TextSource.GetText("Incaricata");
                    break;

                case "80":
                    ret = TextSource.GetText("Cliente");
                    break;

                // Any other value, null included (a C# string switch sends null to default),
                // yields the NonSpecificato text.
                default:
                    ret = TextSource.GetText("NonSpecificato");
                    break;
            }

            return ret;
        }
    }
}
