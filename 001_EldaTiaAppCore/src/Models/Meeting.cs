/*
 * Describes a scheduled meeting with its join and start URLs. Its Status text is read as a
 * one-character MeetingStatus code, and that code decides whether the meeting can be opened.
 */
using System;
using Newtonsoft.Json;

namespace EldaTia.App.Core.Models
{
    public class Meeting : BaseModel
    {
        public string Title { get; set; }
        public DateTime Date { get; set; }

        /// <summary>
        /// The 24-hour time of Date, for example 14:05. It is not serialized.
        /// </summary>
        [JsonIgnore]
        public string Hour
        {
            get
            {
                return Date.ToString("HH:mm");
            }
        }

        public string Type { get; set; }
        public string Status { get; set; }

        /// <summary>
        /// Casts the first character of Status to MeetingStatus. A null Status falls back to
        /// NonDisponibile.
        /// </summary>
        public MeetingStatus StatusCode
        {
            get
            {
                if (Status != null)
                    return (MeetingStatus)Status[0];
                return MeetingStatus.NonDisponibile;
            }
        }

        /// <summary>
        /// False for closed or unavailable meetings, including any meeting whose Status is null.
        /// </summary>
        public bool IsOpenableMeeting
        {
            get
            {
                return StatusCode != MeetingStatus.Chiuso && StatusCode != MeetingStatus.NonDisponibile;
            }
        }

        public string JoinURL { get; set; }
        public string StartURL { get; set; }
        public string Supervisor { get; set; }
        public DateTime? Deleted { get; set; }

    }

}
