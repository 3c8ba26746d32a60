/*
 * Coordinates data sync with the server. It checks for pending changes, pushes and pulls groups of
 * tables, uploads the database, and wraps server actions for events, invitations, special sales
 * and recruitment documents. Most of these actions return a tuple that pairs the result with a
 * string. The events report the end of each phase, user messages and upload progress.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Models;

namespace EldaTia.App.Core.Interfaces
{
    public interface ISyncAllData
    {
        event Action OnSyncContextTablesEnd;
        event Action OnSyncOtherTablesEnd;
        /// <summary>
        /// Handlers receive two strings, a message type and a TimeSpan.
        /// </summary>
        event Action<string, string, LanguageKeys.MessageType, TimeSpan> OnSyncMessage;

        /// <summary>
        /// The three upload progress events have the same signatures as those on IWebApiHelper.
        /// </summary>
        event Action<string, int?> OnUploadProgressStart;
        event Action<string, int?> OnUploadProgressUpdate;
        event Action OnUploadProgressEnd;

        /// <summary>
        /// Both flags default to true, so a call without arguments also checks the other tables and
        /// the V2 tables.
        /// </summary>
        Task<int> IsThereSomeToSync(bool checkOtherTables = true, bool checkV2Tables = true);
        Task<int> IsThereSomeToSyncForFastPush();
        /// <summary>
        /// This method is synchronous, while the check it stops is asynchronous.
        /// </summary>
        void StopCheckIsThereSomeToSync();
        Task<bool> PushV2Tables();

        Task<bool> FastPushForWebview();

        Task<bool> FastPullOnlyClientsAndParties();

        /// <summary>
        /// The three table flags select the context, other and V2 groups. The first two groups have
        /// their own end events above.
        /// </summary>
        Task<bool> SyncAll(bool progressBarEnabled, bool _syncContextTables, bool _syncOtherTables, bool _syncV2Tables);

        Task<Tuple<bool, string>> UploadDB();

        Task<string> UpdatePartecipants(string codAzi, Guid? codEvento, Guid? codEventoServer);

		Task<string> UplaodEvent(Evento ev);

        Task<Tuple<List<InvitiAdEventoModel>, string>> GetInvitiAdEvento();
        
        Task<Tuple<string, InvitiAdEventoModel.ColorStates>> SendInvitationResponse(Guid? codEvento, int stato);

        Task<Tuple<List<VenditeSpecialiAttiveTotali>, string>> GetSpecialSales(bool loadClosedVS);
        Task<string> GetConferma(VenditeSpecialiAttiveTotali venditaSpeciale, int value, bool control, string SETTIMANA);
        Task<Tuple<bool, int, string>> GetAmount(VenditeSpecialiAttiveTotali venditaSpeciale, string SETTIMANA);
        Task<string> BtnAnnulla_Clicked(VenditeSpecialiAttiveTotali venditaSpeciale, string SETTIMANA);

        Task<Tuple<List<RecoverAgenteModel>, List<RecoverAgenteModel>, string>> LoadListAnsweredAgent(Guid codEvento);

        Task<Tuple<List<RecoverAgenteModel>, string>> LoadListAnsweredAgentDetail(Guid codEvento, string codAg);
        
        Task<Tuple<bool?, string>> BtnInviaPartecipazioni_Clicked(List<string> invitationList, List<RecoverAgenteModel> listInvitedAgent, Guid codEvento);
        
        Task<Tuple<List<ReclutamentoStato>, string>> RecuperaListStatoReclutamento(ReclutamentiStatiSync listaReclutamenti);
        Task<Tuple<List<ReclutamentoDocumentoConStatoReclutamentoModel>, string>> RecuperaDocumentiReclutamento(Guid guidReclutamento);
        Task<Tuple<bool, string>> UploadSingoloDocumentoGenerico(string json, byte[] buffer, string checksum, string fileName);
        void SetNotificationReminder(string codice);
        Task RemoveNotification(string functionName);
    }
}
