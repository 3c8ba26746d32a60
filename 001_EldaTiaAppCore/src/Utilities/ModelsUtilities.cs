/*
 * Implements IModelsUtilities. It checks whether several models have enough data to be saved and
 * validates user input strings with regular expressions. It also looks up an event's date or the
 * earliest participant creation time, and builds a countdown text. The string checks log any
 * exception through Analytics and return false instead of throwing. Configuration is resolved from
 * the MvvmCross IoC container on each access, and each UpdateTimerText call overwrites the
 * countdown text it stores.
 */
#region "Using Directives"
using System;
using System.Linq;
using System.Text.RegularExpressions;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Repositories;
using AnalyticsTrack.SDK;
using static EldaTia.App.Core.Repositories.DBRepository;
using AnalyticsTrack.SDK.Enums;

#endregion

namespace EldaTia.App.Core.Utilities
{
    public class ModelsUtilities : IModelsUtilities
    {

        /// <summary>
        /// Holds the last text built by UpdateTimerText; after construction only that method writes
        /// it.
        /// </summary>
        string _timerCountDownString;
        /// <summary>
        /// Evaluated again on every access, and null when the "Home" configuration or its
        /// DefaultHotel is missing.
        /// </summary>
        DefaultHotelModel EventiDefaultHotel => WebApiConfigurations.GetValue<HomeDataModel>("Home")?.DefaultHotel;
        protected IWebApiConfigurations WebApiConfigurations => MvvmCross.Mvx.IoCProvider.Resolve<IWebApiConfigurations>();

        public ModelsUtilities()
        {
            this._timerCountDownString = string.Empty;
        }

        public bool IsPossibleSave(Evento item)
        {
            // An event can be saved when it has a date, a type, a hotel code and a title of at
            // least three characters. If the hotel is the default hotel, notes are also required.
            // With no default hotel configured the code compares against "ZZZZZ", so a normal
            // hotel code needs no notes.
            if (item.DATA != default(DateTime) &&
                   item.COD_TIPO != Guid.Empty &&
                   item.COD_TIPO != default &&
                   string.IsNullOrEmpty(item.COD_HOTEL) == false &&
                   string.IsNullOrEmpty(item.TITOLO) == false &&
                   item.TITOLO.Length > 2 &&
                   (item.COD_HOTEL != (EventiDefaultHotel?.CodHotel ?? "ZZZZZ") || string.IsNullOrEmpty(item.NOTE) == false))
            {
                return true;
            }
            return false;
        }

        public bool IsPossibleSave(Cliente item)
        {
            // A client needs a name, sex and client type, plus a presumed birth year.
            if (string.IsNullOrEmpty(item.Nome) == false &&
                string.IsNullOrEmpty(item.Sesso) == false &&
                string.IsNullOrEmpty(item.TipoCliente) == false &&
                item.AnnoNascitaPresunto.HasValue)
            {
                return true;
            }
            return false;
        }

        public bool IsPossibleSave(Party item)
        {
            if (item.DataOraInizio.HasValue)
                return true;
            return false;
        }

        public bool IsPossibleSave(ClienteNote item)
        {
            if (string.IsNullOrEmpty(item.Note) == false)
                return true;
            return false;
        }

        public bool IsPossibleSave(Appuntamento item)
        {
            if (string.IsNullOrEmpty(item.Titolo) == false &&
                item.DataOraInizio.HasValue &&
                item.DataOraFine.HasValue)
                return true;
            return false;
        }

        public bool IsPossibleSave(Meeting item)
        {
            if (string.IsNullOrEmpty(item.Title) == false &&
                    DateTime.Compare(item.Date, DateTime.MinValue) > 0 &&
                    string.IsNullOrEmpty(item.Type) == false)
                return true;
            return false;
        }


        public bool CheckUsername(string input)
        {
            var ret = false;
            try
            {
                // Accepts one or more letters of either case, digits, dots, backslashes or
                // underscores. A null input makes Match throw, so the call is logged and returns
                // false.
                Regex rx = new Regex(@"^[a-z0-9\.\\_]+$", RegexOptions.IgnoreCase);
                ret = rx.Match(input).Success;
            }
            catch (Exception ex)
            {
                Analytics.Track(ex.Message, this.GetType().Name +" Funzione CheckUsername", ex.StackTrace, AnalyticsLevels.Critical);
            }
            return ret;
        }

        public bool CheckPassword(string input)
        {
            var ret = false;
            try
            {
                // Requires at least 8 characters, with a lowercase letter, a digit and a symbol
                // from the listed set; uppercase is not required. "abcdefg1!" passes, while
                // "abcdefgh" fails because it has no digit and no symbol.
                ret = Regex.IsMatch(input, @"(?=^.{8,}$)(?=.*[a-z])(?=.*[0-9])(?=.*[\!\@\#\$\%\^\&\*\-\.\\_\?\;]).*$");
            }
            catch (Exception ex)
            {
                Analytics.Track(ex.Message, this.GetType().Name +" Funzione CheckPassword", ex.StackTrace, AnalyticsLevels.Critical);
            }
            return ret;
        }

        public bool CheckPhoneNumber(string input)
        {
            var ret = false;
            try
            {
                // An optional two-digit prefix, with an optional "+" and parentheses, comes first.
                // Then at least nine characters must follow, each a digit, hyphen, space,
                // parenthesis or slash. For example, "+39 0212345678" matches.
                ret = Regex.IsMatch(input, @"^(\(?\+?[0-9]{2}\)?)?([0-9\- \(\)\/]{9,})$");
            }
            catch (Exception ex)
            {
                Analytics.Track(ex.Message, this.GetType().Name +"Funzione CheckPhoneNumber", ex.StackTrace, AnalyticsLevels.Critical);

            }
            return ret;
        }

        public bool CheckNameSurname(string input)
        {
            var ret = false;
            try
            {
                // Only ASCII letters, whitespace and apostrophes are accepted, so "D'Angelo"
                // passes and "Anna2" fails.
                Regex rx = new Regex(@"^[a-z\s']+$", RegexOptions.IgnoreCase);
                ret = rx.Match(input).Success;
            }
            catch (Exception ex)
            {
                Analytics.Track(ex.Message, this.GetType().Name +" Funzione CheckNameSurname", ex.StackTrace, AnalyticsLevels.Critical);
            }
            return ret;
        }

        public DateTime? GetEventTimer(string codAzi, Guid? cod_evento)
        {
            DateTime? data = null;
            // A null cod_evento throws InvalidOperationException at .Value. Distinct drops
            // duplicates by the element type's own equality.
            var Partecipants = DBEventoPartecipantiRepo.GetItems(codAzi, cod_evento.Value).Distinct().ToList();


            if (Partecipants != null && Partecipants.Count > 0)
            {
                //ordinamento
                Partecipants.Sort((a, b) => a.CREATO_IL.Value.CompareTo(b.CREATO_IL.Value));
                data = Partecipants[0].CREATO_IL.Value;
            }
            return data;
        }

        public DateTime? GetEventTimer(System.Collections.Generic.List<EventoPartecipanti> partecipantsList)
        {
            DateTime? data = null;
            if (partecipantsList != null && partecipantsList.Count > 0)
            {
                //ordinamento
                partecipantsList.Sort((a, b) => a.CREATO_IL.Value.CompareTo(b.CREATO_IL.Value));
                data = partecipantsList[0].CREATO_IL.Value;
            }
            return data;
        }

        public DateTime? GetEventDate(string codAzi, Guid? cod_evento)
        {
            DateTime? data = null;
            // If no event is found, the method returns null.
            Evento evento = DBEventoRepo.GetItem(codAzi, cod_evento.Value);
            if (evento != null)
            {
                data = evento.DATA;
            }
            return data;
        }

        public string UpdateTimerText(int durata, DateTime? timerModel, string lblCountDown, string lblTimeOut)
        {
            {
                if (timerModel.HasValue)
                {
                    var now = DateTime.Now;

                    // With a start of 10:00 and durata 90, end is 11:30, and at 11:00 the text is
                    // lblCountDown + " 00:30:00". The hh format shows only the hours part, so a
                    // day or more is not shown.
                    var end = timerModel.Value.AddMinutes((double)durata);
                    var dif = end.Subtract(now);
                    if (dif.TotalSeconds > 0)
                    {
                        this._timerCountDownString = lblCountDown + " " + dif.ToString(@"hh\:mm\:ss");
                    }
                    else
                    {
                        // At or after the end time, the timeout label replaces the countdown.
                        this._timerCountDownString = lblTimeOut;

                    }
                }
                else
                {
                    this._timerCountDownString = string.Empty;
                }

                return this._timerCountDownString;
            }
        }
    }
}
