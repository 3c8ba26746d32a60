/*
 * Request naming a survey and question number to start, paired with a response giving that
 * question's start and end times or an error message.
 */
using System;

namespace EldaTia.App.Core.Models
{
    public class SurveyStartRequestModel
    {
        public Guid SurveyId { get; set; }
        public int Prog { get; set; }
    }

    public class SurveyQuestionStateResponseModel
    {
        public DateTime? DateStarted { get; set; }
        public DateTime? DateEnded { get; set; }
        public string ErrorMessage { get; set; }
    }
}
