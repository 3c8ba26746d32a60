/*
 * Builds the pins for a client map. Refresh turns each stored client that is not marked deleted
 * and has both latitude and longitude into a ClienteMapModel. CreateMapAsync asks for the device
 * location, and the success callback stores it as the user's own point. Clients without
 * coordinates are left off the map and produce one alert after the view has been updated.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EldaTia.App.Core.ViewModels
{
    public class ClientiMapViewModel : JustLocationViewModelBase
    {
        #region Properties & Fields
        private IDB db;

        public List<ClienteMapModel> ClientiList { get; private set; } = new List<ClienteMapModel>();

        public double? MyLatitude { get; private set; }

        public double? MyLongitude { get; private set; }

        public string MyDisplayName { get; private set; }
        #endregion

        #region Lifecycle
        public override void Activate()
        {
            base.Activate();
            db = ApplicationDataContext.CtxV2Extender;
        }

        public override void Refresh()
        {
            base.Refresh();

            var clientiData = db.ClienteRepo.GetItems();
            ClientiList.Clear();

            var clientiSenzaGPS = false;

            var patryList = db.PartyRepo.GetItems();

            foreach (var item in clientiData)
            {
                // A client counts as deleted whenever Deleted has any value, so only rows with a
                // null Deleted are considered.
                if (!item.Deleted.HasValue)
                {
                    if (item.Lat.HasValue && item.Lng.HasValue)
                    {
                        bool IsPDC = false;

                        // IsPDC is true when at least one party has this client as its ClienteId;
                        // parties with an empty ClienteId never match.
                        IsPDC = patryList.Any(x => (x.ClienteId != Guid.Empty && x.ClienteId == item.Id));

                        ClientiList.Add(new ClienteMapModel { DisplayName = item.Nome + " " + item.Cognome, Latitude = item.Lat.Value, Longitude = item.Lng.Value, IsPDC = IsPDC });
                    }
                    else
                    {
                        clientiSenzaGPS = true;
                    }
                }
            }

            OnUIUpdate?.Invoke();

            if (clientiSenzaGPS)
            {
                // Raised after OnUIUpdate so the map is drawn first, and at most once per Refresh
                // however many clients lack GPS.
                OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, AppResources.ClientiMapViewModel_ConsulentiSenzaInformazioniGPS, LanguageKeys.MessageType.Error);
            }
        }

        public async Task CreateMapAsync()
        {
            await GetCurrentLocationWithCheckGpsAsync();
        }
        #endregion

        #region Callbacks
        protected override void DoLocationSuccess(object sender, Microsoft.Maui.Devices.Sensors.Location e)
        {
            MyLatitude = e.Latitude;
            MyLongitude = e.Longitude;
            // The position is stored before the base handler runs.
            MyDisplayName = "IO";
            base.DoLocationSuccess(sender, e);
        }
        #endregion
    }
}
