/*
 * Survey data with a title, a from/to date window, lists of questions and linkers, a nullable
 * Deleted time and a destination count; both lists stay null unless assigned.
 */
using System;
using System.Collections.Generic;

namespace EldaTia.App.Core.Models
{
    public class Survey : BaseModel
    {        
        public string Title { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public List<SurveyAdminQuestion> Questions { get; set; }
        public List<SurveyLinker> Linkers { get; set; }
        public DateTime? Deleted { get; set; }

        public int NrDestinations { get; set; }
    }
}
