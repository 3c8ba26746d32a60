/*
 * Optional event-type and event IDs attached to a survey, plus an optional deletion time.
 */
using System;

namespace EldaTia.App.Core.Models
{
    public class SurveyLinker
    {
        public Guid? EventTypeID { get; set; }
        public Guid? EventID { get; set; }
        public DateTime? Deleted { get; set; }
    }
}
