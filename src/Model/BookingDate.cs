/*
 * One bookable date, by ID, with the timeslots it offers.
 */
using System;
using System.Collections.Generic;

namespace DALSATRA.Model
{
    public class BookingDate
    {
        public int BookingDateID { get; set; }
        public DateTime Date { get; set; }
        public List<BookingTimeslot> Timeslots { get; set; }
    }
}
