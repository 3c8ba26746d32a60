/*
 * Extends the base sync properties with token details, user identity and role fields, and one
 * availability check per app feature. Roles appears twice, as an EldaTiaRoles value and as a
 * string. Reinitialize takes an IJustUserPreferences, whose interface declares the same user
 * fields, and OnPropertiesUpdated hands its listeners the instance.
 */
using EldaTia.App.Core.Utilities;

namespace EldaTia.App.Core.Interfaces
{
    public interface IJustSyncProperties : ISyncProperties
    {
        event Action<IJustSyncProperties> OnPropertiesUpdated;
        /// <summary>
        /// This event carries no arguments, so handlers read the new image through UserPhotoImage.
        /// </summary>
        event Action OnUserPhotoImageUpdated;

        string UserPhotoImage { get; set; }
        string TokenType { get; set; }
        string AsClientId { get; set; }
        string Issued { get; set; }
        string Expires { get; set; }
        EldaTiaRoles UserRoles { get; set; }
        string Roles { get; set; }
        string Name { get; set; }
        string Livello { get; set; }
        string CodIncaricata { get; set; }
        string CodAzienda { get; set; }
        bool PasswordInScadenza { get; set; }

        bool IsSpecialSalesAvailable();
        bool IsRecruitmentsAviable();
        bool IsIndividuazioniAvailable();
        bool IsMieiDocumentiAvailable();
        bool IsSurveyAvailable();
        bool IsEventsAvailable();
        bool IsPartyClientiAppuntamentiAvailable();
        bool IsMeetingAvailable();
        bool IsStatisticheAvailable();
        bool IsTratteAvailable();
        bool IsDocNatureAvailable();
        bool IsInfoProductsAvailable();
        bool IsUseOldSpecialSalesAvailable();
        bool IsIncaricataOCapogruppo();
        bool IsIncaricata();
        string LivelloString();
        bool IsOrdersAvailable();
        bool IsDigitalBadgeAvailable();

        void InvokeUpdate();
        void Reinitialize(IJustUserPreferences userPrefsJust);
    }
}
