/*
 * Gathers model helpers. The IsPossibleSave overloads decide, for each entity type, whether an
 * item may be saved, and the Check methods validate username, password, phone and name input. The
 * remaining methods return nullable event dates and build countdown text.
 */
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Models;

namespace EldaTia.App.Core.Interfaces
{
    public interface IModelsUtilities
    {
        bool IsPossibleSave(Evento item);
        bool IsPossibleSave(Cliente item);
        bool IsPossibleSave(Party item);
        bool IsPossibleSave(ClienteNote item);
        bool IsPossibleSave(Appuntamento item);
        bool IsPossibleSave(Meeting item);

        bool CheckUsername(string input);

        bool CheckPassword(string input);

        bool CheckPhoneNumber(string input);

        bool CheckNameSurname(string input);

        DateTime? GetEventTimer(string codAzi, Guid? cod_evento);

        /// <summary>
        /// The explicit public modifier is allowed on interface members from C# 8 and changes
        /// nothing here.
        /// </summary>
        public DateTime? GetEventTimer(List<EventoPartecipanti> partecipantsList);

        DateTime? GetEventDate(string codAzi, Guid? cod_evento);

        string UpdateTimerText(int durata, DateTime? timerModel, string lblCountDown, string lblTimeOut);
    }
}
