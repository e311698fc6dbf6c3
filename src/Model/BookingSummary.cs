/*
 * Gathers a booking's package and promo codes, its chosen timeslots and its property, plus
 * Property, Schedule and Service text fields and a Bearer string.
 */
using System.Collections.Generic;

namespace DALSATRA.Model
{
    public class BookingSummary
    {
        public string PackageCode { get; set; }
        public string PromoCode { get; set; }
        public string Bearer { get; set; }
        public List<BookingSchedule> BookingDateTimeslot { get; set; }
        public int CustomerPropertyID { get; set; }
        public string Property { get; set; }
        public string Schedule { get; set; }
        public string Service { get; set; }
    }
}
