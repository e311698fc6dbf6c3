/*
 * A timeslot's ID and its start and end times of day.
 */
using System;

namespace DALSATRA.Model
{
    public class BookingTimeslot
    {
        public int BookingTimeslotID { get; set; }
        public TimeSpan TimeFrom { get; set; }
        public TimeSpan TimeTo { get; set; }
    }
}
