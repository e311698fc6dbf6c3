/*
 * One booked date and timeslot, together with its status.
 */
using System;
using Newtonsoft.Json;

namespace DALSATRA.Model
{
    public class BookingSchedule
    {
        public int BookingDateID { get; set; }
        public int BookingTimeslotID { get; set; }
        public DateTime BookingDate { get; set; }
        public TimeSpan TimeFrom { get; set; }
        public TimeSpan TimeTo { get; set; }
        public string Status { get; set; }

        /// <summary>
        /// A whole hour drops the minutes, so 9:00 shows as "9 AM" and 9:30 as "9:30 AM" under an
        /// English culture. An empty Status adds no parentheses.
        /// </summary>
        [JsonIgnore]
        public string BookingScheduleFormat =>
            BookingDate.ToString("MMMM dd, yyyy") + " at " + new DateTime().Add(TimeFrom).ToString(TimeFrom.Minutes == 0 ? "h tt" : "h:mm tt")
            + (string.IsNullOrEmpty(Status) ? "" : " (" + Status + ")");
    }
}
