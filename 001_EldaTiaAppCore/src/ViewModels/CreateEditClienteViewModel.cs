/*
 * Drives the screen that creates or edits a customer (Cliente) and its tags, writing both through
 * the repositories of the shared data context. Init either loads the passed customer and its tags
 * and records a load-time baseline (tag snapshot, tag count, customer hash, address hash), or
 * prepares a new or prefilled customer with a fresh Id. SaveChanges validates the customer, then
 * updates it or inserts it and reconciles the tags. On success it hands over to SaveSuccess, which
 * may geocode the address, syncs to the backend, closes the screen and publishes the chosen
 * customer. When opened from a speed party, Activate can fetch the device position and
 * reverse-geocode it into the customer's address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Messages;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.Utilities;

namespace EldaTia.App.Core.ViewModels
{
    public class CreateEditClienteViewModel : JustLocationViewModelBase<CreateEditClienteViewModel.Params>
    {
        private IModelsUtilities ModelsUtilities { get; set; }
        public Cliente ClienteItem { get; set; }

        /// <summary>
        /// The tag count taken at load time, so swapping one tag for another leaves it unchanged.
        /// </summary>
        public int tagsCount = 0;
        /// <summary>
        /// Hash of the customer taken at load time in EDIT mode, through getClienteHash.
        /// </summary>
        public int clienteHash = 0;
        /// <summary>
        /// Hash of the four address fields taken at load time in EDIT mode; SaveSuccess compares it
        /// with a fresh getAddressHash to tell whether the address changed and needs geocoding.
        /// </summary>
        private int addressHash = 0;

        /// <summary>
        /// Working tag list changed by AddTag and RemoveTag. On insert every entry is saved; on
        /// update it is diffed against StartTagsListEdit.
        /// </summary>
        public List<ClienteTag> TagsList { get; set; }
        /// <summary>
        /// Snapshot of the tags as loaded in EDIT mode. saveEditTags removes matched entries from
        /// it, so each save changes its contents.
        /// </summary>
        public List<ClienteTag> StartTagsListEdit { get; set; }

        /// <summary>
        /// Called by SaveSuccess, without a null check, only when saveToAddressBook is true, and in
        /// place of opening the detail page; it must be set in that case.
        /// </summary>
        public Action OnSaveClienteSuccess = null;
        /// <summary>
        /// Raised after reverse geocoding has replaced ClienteItem, so the view can react to the
        /// new address values.
        /// </summary>
        public Action OnReverseGeocodeSuccess = null;

        public bool saveToAddressBook = false;
        /// <summary>
        /// When non-empty, Refresh shows it together with _errorMessage in a dialog whose confirm
        /// action closes the screen.
        /// </summary>
        string _errorTitle;
        string _errorMessage;
        private IDB db;

        /// <summary>
        /// Navigation parameters: the customer to edit or prefill, the edit mode, whether to open
        /// the detail page after saving, and whether the screen was opened from a speed party.
        /// </summary>
        public class Params : VQMvxParams
        {
            public Cliente Cliente;
            public StaticConf.EntityEditPageMode EditMode { get; set; }

            public bool IsFromSpeedParty { get; set; }
            /// <summary>
            /// SaveSuccess checks this after both inserts and updates, unless saveToAddressBook has
            /// already ended the flow.
            /// </summary>
            public bool ShowDetailAfterCreation = true;

            public Params(Cliente cliente, StaticConf.EntityEditPageMode editMode, bool showDetail = true, bool isFromSpeedParty = false)
            {
                Cliente = cliente;
                EditMode = editMode;
                ShowDetailAfterCreation = showDetail;
                IsFromSpeedParty = isFromSpeedParty;
            }
        }

        public CreateEditClienteViewModel(IModelsUtilities iModelsUtilities)
        {
            ModelsUtilities = iModelsUtilities;
        }

        /// <summary>
        /// Works from the base class's Parameters, not the argument. In EDIT the passed customer
        /// object itself is edited in place. Otherwise the passed customer, or a new one, gets the
        /// current company code, an empty Sesso and a new Id, so any Id it carried is replaced.
        /// </summary>
        protected override void Init(CreateEditClienteViewModel.Params parameter)
        {
            db = DBEngine.ApplicationDataContext.CtxV2Extender;
            TagsList = new List<ClienteTag>();
            if (Parameters.EditMode == StaticConf.EntityEditPageMode.EDIT)
            {
                ClienteItem = this.Parameters.Cliente;
                TagsList = db.ClienteTagRepo.GetClienteTags(ClienteItem);
                // A new list holding the same ClienteTag objects, so adds and removes on TagsList
                // leave the snapshot intact.
                StartTagsListEdit = new List<ClienteTag>(TagsList);

                tagsCount = getTagsCount();
                clienteHash = getClienteHash();
                addressHash = getAddressHash();
            }
            else
            {
                if (Parameters.Cliente == null)
                {
                    ClienteItem = new Cliente();
                }
                else
                {
                    ClienteItem = Parameters.Cliente;
                }

                ClienteItem.CodAzi = AppManager.Instance.SyncPropertiesJust.CodAzienda;
                ClienteItem.Sesso = "";
                // The Id is set before any tag can be added, because AddTag stamps each ClienteTag
                // with ClienteItem.Id.
                ClienteItem.Id = Guid.NewGuid();
            }
        }

        public override void Activate()
        {
            base.Activate();
            // Paired with the unsubscribe in Dispose.
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage += HandleTokenValidityMessage;
            // The position request is queued on a pool thread and then marshalled back to the main
            // thread, so Activate returns without waiting for the location.
            if (ShouldGetCurrentPositionSpeedParty())
            {
                Task.Run(() =>
                {
                    this.InvokeOnMainThread(async () => await GetCurrentPositionAndStartReverseGeocode());
                });
            }
        }

        /// <summary>
        /// True for a new speed-party customer, or for an edited speed-party customer whose
        /// Indirizzo, Cap, Citta and Provincia are all null, empty or whitespace. For example, an
        /// edited customer with only Citta filled returns false, so reverse geocoding never
        /// replaces an address that is partly entered.
        /// </summary>
        private bool ShouldGetCurrentPositionSpeedParty()
        {
            if (Parameters.IsFromSpeedParty)
            {
                if (Parameters.EditMode == StaticConf.EntityEditPageMode.NEW)
                {
                    return true;
                }
                else if (Parameters.EditMode == StaticConf.EntityEditPageMode.EDIT)
                {
                    return string.IsNullOrWhiteSpace(ClienteItem.Indirizzo) &&
                        string.IsNullOrWhiteSpace(ClienteItem.Cap) &&
                        string.IsNullOrWhiteSpace(ClienteItem.Citta) &&
                        string.IsNullOrWhiteSpace(ClienteItem.Provincia);
                }
            }
            return false;
        }

        public override void Dispose()
        {
            base.Dispose();
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage -= HandleTokenValidityMessage;
        }

        public override void Refresh()
        {
            base.Refresh();

            if (!string.IsNullOrEmpty(_errorTitle))
            {
                OnDefaultMessage?.Invoke(_errorTitle, _errorMessage, AppResources.GenericMultiFile_Ok, null, () => GoBack(), null);
            }
        }

        public int getClienteHash()
        {
            return ClienteItem.GetHashCode();
        }

        public int getTagsCount()
        {
            return TagsList.Count();
        }

        #region Public Methods

        public void retreiveCurrentAddress()
        {
        }

        /// <summary>
        /// Checks run in this order: general validity, phone, mobile, presumed birth year, then the
        /// write; each failure shows an alert and returns false. Returns true only when the record
        /// and tags were written during this call. The duplicate path returns false even if the
        /// user later confirms and the insert succeeds inside the dialog callback.
        /// </summary>
        public bool SaveChanges()
        {
            if (ModelsUtilities.IsPossibleSave(ClienteItem))
            {
                if (!string.IsNullOrEmpty(ClienteItem.Telefono))
                {
                    if (!ModelsUtilities.CheckPhoneNumber(ClienteItem.Telefono))
                    {
                        this.OnAlertMessage?.Invoke(AppResources.JustViewModelBase_Attenzione, AppResources.CreateEditClienteViewModel_NotValidTelephone, LanguageKeys.MessageType.Error, new TimeSpan(0, 0, 5), null, null);
                        return false;
                    }
                }

                if (!string.IsNullOrEmpty(ClienteItem.Cellulare))
                {
                    if (!ModelsUtilities.CheckPhoneNumber(ClienteItem.Cellulare))
                    {
                        this.OnAlertMessage?.Invoke(AppResources.JustViewModelBase_Attenzione, AppResources.CreateEditClienteViewModel_NotValidTelephone, LanguageKeys.MessageType.Error, new TimeSpan(0, 0, 5), null, null);
                        return false;
                    }
                }

                // With current year Y, any presumed birth year above Y − 15 is refused. Y − 15
                // itself passes, which is an age of exactly 15.
                if (ClienteItem.AnnoNascitaPresunto.Value > (DateTime.Now.Year - 15))
                {
                    this.OnAlertMessage?.Invoke(AppResources.JustViewModelBase_Attenzione, AppResources.CreateEditClienteViewModel_NotValidEtaPresunta, LanguageKeys.MessageType.Error, new TimeSpan(0, 0, 5), null, null);
                    return false;
                }

                if (Parameters.EditMode == StaticConf.EntityEditPageMode.NEW)
                {
                    // The owner codes are stamped again at save time for new customers, and CodInc
                    // is set here, which Init does not do.
                    ClienteItem.CodAzi = AppManager.Instance.SyncPropertiesJust.CodAzienda;
                    ClienteItem.CodInc = AppManager.Instance.SyncPropertiesJust.CodIncaricata;
                }

                if (Parameters.EditMode == StaticConf.EntityEditPageMode.EDIT)
                {
                    // Update must report exactly one affected row. The tags are reconciled even
                    // when the update fails, and both results must succeed.
                    var result = db.ClienteRepo.Update(ClienteItem);
                    var tagsResult = saveEditTags();

                    if ((result == 1) && tagsResult)
                    {
                        this.OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, AppResources.CreateEditClienteViewModel_DatiAggiornati, LanguageKeys.MessageType.Success);
                        // Salva la posizione geografica se l'indirizzo del cliente e' cambiato
                        SaveSuccess();
                        return true;
                    }
                    else
                    {
                        this.OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, AppResources.CreateEditClienteViewModel_ProblemWithStoring, LanguageKeys.MessageType.Error);
                        return false;
                    }
                }
                else //NEW
                {
                    // ClienteAlreadyExists returns a match or null. On a match, a confirm dialog
                    // appears, and insertCliente runs only if the user picks save.
                    var check = this.db.ClienteRepo.ClienteAlreadyExists(ClienteItem);
                    if (check != null)
                    {
                        // Cliente gia' inserito
                        OnDefaultMessage.Invoke(AppResources.JustViewModelBase_Attenzione, AppResources.CreateEditClienteViewModel_ClienteGiaInserito, AppResources.CreateEditClienteViewModel_Salva, TextSource.GetText("Annulla"), () =>
                        {
                            insertCliente();
                        }, null);
                        return false;
                    }
                    else
                    {
                        return insertCliente();
                    }
                }
            }
            else
            {
                this.OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, AppResources.CreateEditClienteViewModel_CheckFieldsBeforeSave, LanguageKeys.MessageType.Error);
                return false;
            }
        }

        /// <summary>
        /// Age as a plain difference of years, ignoring month and day: with current year Y, a birth
        /// date in December of Y − 1 gives 1 even in January. A null input gives null.
        /// </summary>
        public int? SetEtaFromBirthDate(DateTime? dateBirth)
        {
            return dateBirth.HasValue ? DateTime.Now.Year - dateBirth.Value.Year : null; ;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Inserts the customer first, then every tag; the tags are inserted even if the customer
        /// insert fails. The success message and SaveSuccess follow only when the insert reported
        /// one row and all tag inserts succeeded.
        /// </summary>
        private bool insertCliente()
        {
            var result = this.db.ClienteRepo.Insert(ClienteItem);
            var tagsResult = saveAllTags();
            if ((result == 1) && tagsResult)
            {
                this.OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, AppResources.CreateEditClienteViewModel_NuovoClienteCreato, LanguageKeys.MessageType.Success);
                //save geoposition
                SaveSuccess();
                return true;
            }
            else
            {
                this.OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, AppResources.CreateEditClienteViewModel_ProblemWithStoring, LanguageKeys.MessageType.Error);
                return false;
            }
        }

        /// <summary>
        /// Stops at the first tag whose insert reports zero rows or throws. An exception is tracked
        /// to analytics with the tag Id and stack trace and is not rethrown. Tags inserted before
        /// the failure stay stored, and an empty list returns true.
        /// </summary>
        private bool saveAllTags()
        {
            foreach (var tag in TagsList)
            {
                try
                {
                    if (db.ClienteTagRepo.Insert(tag) == 0)
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    EldaTia.App.Core.Utilities.Analytics.Track("Tag item: " + tag.Id.ToString() + "\n e.Message: " + ex.Message, this.GetType().Name + " Funzione SaveAllTags", ex.StackTrace);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Diffs by case-insensitive tag text. A current tag with no match in the snapshot is
        /// inserted, and a matched snapshot entry is removed, so the entries left in
        /// StartTagsListEdit are the dropped tags, and these are deleted. Example: loaded {A, b},
        /// now {B, C}: B matches b and is left alone, C is inserted, A is deleted.
        /// </summary>
        private bool saveEditTags()
        {
            //inserisco i nuovi e li rimuovo dall'elenco dei vecchi
            foreach (var tag in TagsList)
            {
                var match = StartTagsListEdit.Find(t => t.Tag.ToLower() == tag.Tag.ToLower());
                if (match == null)
                {
                    // inserisco
                    if (db.ClienteTagRepo.Insert(tag) == 0)
                    {
                        return false;
                    }
                }
                else
                {
                    StartTagsListEdit.Remove(match);
                }
            }

            //cancello tutti i vecchi rimasti
            foreach (var tag in StartTagsListEdit)
            {
                try
                {
                    if (db.ClienteTagRepo.Delete(tag) == 0)
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    EldaTia.App.Core.Utilities.Analytics.Track("Tag item: " + tag.Id.ToString() + "\n e.Message: " + ex.Message, this.GetType().Name + " Funzione " + nameof(saveEditTags), ex.StackTrace);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// No duplicate check: adding the same text twice creates two entries, and both would be
        /// inserted on save.
        /// </summary>
        public void AddTag(string tag)
        {
            ClienteTag clienteTag = new ClienteTag
            {
                ClienteId = ClienteItem.Id,
                Tag = tag
            };
            TagsList.Add(clienteTag);
        }

        public void RemoveTag(string tag)
        {
            // Removes every entry whose text matches case-insensitively, including duplicates.
            TagsList.RemoveAll(t => t.Tag.ToLower() == tag.ToLower());
        }

        /// <summary>
        /// Geocodes the address when the customer is new, or, on edit, when Lat or Lng is null or
        /// the address hash differs from the load-time value. In that case the backend sync waits
        /// for GeocodingFinished, so it carries the new coordinates; otherwise the sync runs at
        /// once. The screen then closes and ChooseClienteMessage is published. After that, either
        /// OnSaveClienteSuccess runs and the method ends, or the detail page opens if requested.
        /// </summary>
        private void SaveSuccess()
        {
            bool shouldSyncAfterGeocoding = false;

            //Update position if cliente is new or position is null or address of client is different
            if ((Parameters.EditMode == StaticConf.EntityEditPageMode.NEW) ||
               (Parameters.EditMode == StaticConf.EntityEditPageMode.EDIT && ClienteItem.Lat == null) ||
               (Parameters.EditMode == StaticConf.EntityEditPageMode.EDIT && ClienteItem.Lng == null) ||
               (Parameters.EditMode == StaticConf.EntityEditPageMode.EDIT && this.addressHash != getAddressHash()))
            {
                shouldSyncAfterGeocoding = true;
                var geolocate = new Geolocate(ClienteItem);
                geolocate.OnGeocodingFinished += GeocodingFinished;
                Task.Run(async () => await geolocate.startGeocoding());
            }

            if (!shouldSyncAfterGeocoding)
            {
                //manda dati al backend
                SyncData(true, false, false, true, true);
            }

            GoBack();
            this.MessengerInstance.Publish(new ChooseClienteMessage(this, ClienteItem));
            if (saveToAddressBook == true)
            {
                OnSaveClienteSuccess();
                return;
            }

            if (Parameters.ShowDetailAfterCreation)
            {
                GoToClienteDetailPage(ClienteItem.Id);
            }
        }

        /// <summary>
        /// Syncs with the same flags as the immediate path, whatever the geocoding outcome.
        /// </summary>
        private void GeocodingFinished(bool obj)
        {
            SyncData(true, false, false, true, true);
        }

        private void GoBack()
        {
            this.Close(this);
        }

        /// <summary>
        /// Joins the fields with no separator, and null fields join as empty strings, so a null
        /// field and an empty one give the same hash.
        /// </summary>
        private int getAddressHash()
        {
            return (ClienteItem.Indirizzo + ClienteItem.Cap + ClienteItem.Citta + ClienteItem.Provincia).GetHashCode();
        }

        #endregion
        #region Methods in Touch

        /// <summary>
        /// Shows the loading indicator and asks for the location with a GPS check on the main
        /// thread. DoLocationSuccess continues once a position arrives, and OnLoadingEnd is raised
        /// in ReverseGeocodingFinished.
        /// </summary>
        public async Task GetCurrentPositionAndStartReverseGeocode()
        {
            OnLoadingStart?.Invoke();
            await InvokeOnMainThreadAsync(async () =>
            {
                await GetCurrentLocationWithCheckGpsAsync();
            });
        }

        /// <summary>
        /// Geolocate reverse-geocodes the position for this customer on a background task and
        /// reports through ReverseGeocodingFinished.
        /// </summary>
        protected override void DoLocationSuccess(object sender, Microsoft.Maui.Devices.Sensors.Location e)
        {
            base.DoLocationSuccess(sender, e);

            var geolocate = new Geolocate(ClienteItem);
            geolocate.OnReverseGeocodingClienteFinished += ReverseGeocodingFinished;
            Task.Run(async () => await geolocate.startReverseGeocoding(e));
        }

        /// <summary>
        /// Ends loading in both outcomes. On success, ClienteItem is replaced by the customer
        /// object that Geolocate returns.
        /// </summary>
        private void ReverseGeocodingFinished(bool success, Cliente cliente)
        {
            OnLoadingEnd?.Invoke();
            if (success)
            {
                ClienteItem = cliente;
                OnReverseGeocodeSuccess?.Invoke();
            }
            else
            {
                this.OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Error, AppResources.CreateEditClienteViewModel_ProblemWithLocation, LanguageKeys.MessageType.Error);
            }
        }

        #endregion
    }
}
