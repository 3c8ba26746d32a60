/*
 * One survey question from the admin side, numbered by Prog, with optional deleted, start and end
 * times and an answer count.
 */
using System;

namespace EldaTia.App.Core.Models
{
    public class SurveyAdminQuestion
    {
        public int Prog { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public DateTime? Deleted { get; set; }
        public DateTime? DateStarted { get; set; }
        public DateTime? DateEnded { get; set; }
        public int NrAnswers { get; set; }
    }
}
