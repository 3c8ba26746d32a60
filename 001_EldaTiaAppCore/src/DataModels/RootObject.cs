/*
 * Reply shape carrying a success flag, an error message and a list of similar events.
 */
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Models;
using System.Collections.Generic;

namespace EldaTia.App.Core.DataModels
{
    public class RootObject
    {
        public bool Success { get; set; }

        public string ErrorMessage { get; set; }

        public List<Evento> EventiSimili { get; set; }
    }
}
