/*
 * Message types for the MvvmCross messenger. Each carries its sender plus an optional payload, and
 * subscribers receive messages by matching their type. In these files, CalendarViewModel
 * subscribes to RefreshCalendar and ChooseClienteMessage. DestructionResult is a plain generic
 * holder and is not a message.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.Interfaces;
using MvvmCross.Plugin.Messenger;

namespace EldaTia.App.Core.ViewModels
{
    /// <summary>
    /// Carries no payload; the message type alone is the signal.
    /// </summary>
    public class CloseActivity : MvxMessage
    {
        public CloseActivity(object sender) : base(sender)
        {
        }
    }

    public class CloseAllActivities : MvxMessage
    {
        public CloseAllActivities(object sender) : base(sender)
        {
        }
    }

    public class RefreshCalendar : MvxMessage
    {
        public RefreshCalendar(object sender) : base(sender)
        {
        }
    }

    public class MultipleScanTimeout : MvxMessage
    {
        public MultipleScanTimeout(object sender) : base(sender)
        {
        }
    }

    /// <summary>
    /// Carries an azienda code and an optional event code.
    /// </summary>
    public class ReopenEventPage : MvxMessage
    {
        public ReopenEventPage(object sender, string CosAzi, Guid? CodEvento) : base(sender)
        {
            this.CosAzi    = CosAzi;
            this.CodEvento = CodEvento;
        }

        public string CosAzi    { get; set; }
        public Guid?  CodEvento { get; set; }
    }

    /// <summary>
    /// Carries an event key together with the title, text and type of an alert to show.
    /// </summary>
    public class SingleScanTimeout : MvxMessage
    {
        public string CodAzi    { get; set; }
        public Guid?  CodEvento { get; set; }
        public string Title     { get; set; }
        public string Message   { get; set; }

        public LanguageKeys.MessageType MessageType { get; set; }


        public SingleScanTimeout(object sender,
            string codAzi, Guid? codEvento,
            string title, string message,
            LanguageKeys.MessageType messageType)
            : base(sender)
        {
            CodAzi      = codAzi;
            CodEvento   = codEvento;
            Title       = title;
            Message     = message;
            MessageType = messageType;
        }
    }


    /// <summary>
    /// Cliente may be null. CalendarViewModel handles that with a null-conditional id.
    /// </summary>
    public class ChooseClienteMessage : MvxMessage
    {
        public Cliente Cliente { get; set; }

        public ChooseClienteMessage(object sender, Cliente cliente) : base(sender)
        {
            Cliente = cliente;
        }
    }

    /// <summary>
    /// Carries the filtered clients together with the search configuration that produced them.
    /// </summary>
    public class ClientiFiltersAppliedMessage : MvxMessage
    {
        public List<AdvancedSearchClienteModel>  ClientiList { get; set; }
        public AdvancedSearchViewModel.AdvancedSearchConfiguration configuration;

        public ClientiFiltersAppliedMessage(object sender, List<AdvancedSearchClienteModel> clientiList, AdvancedSearchViewModel.AdvancedSearchConfiguration config)
            : base(sender)
        {
            ClientiList = clientiList;
            configuration = config;
        }
    }

    /// <summary>
    /// Questa classe contiene l'entita eliminata e un bool
    /// </summary>
    public class DestructionResult<TEntity>
    {
        public TEntity Entity    { get; set; }
        public bool    Destroyed { get; set; }
    }

    /// <summary>
    /// Carries a list of TrattaCopiaIncaricataCell items.
    /// </summary>
    public class TratteCopyMessage : MvxMessage
    {
        public List<TrattaCopiaIncaricataCell> TratteCopy { get; set; }

        public TratteCopyMessage(object sender, List<TrattaCopiaIncaricataCell> tratteCopy) : base(sender)
        {
            TratteCopy = tratteCopy;
        }
    }
}
