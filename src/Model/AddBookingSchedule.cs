/*
 * Names a booking together with the date and timeslot to add to it.
 */
namespace DALSATRA.Model
{
    public class AddBookingSchedule
    {
        public int BookingLogID { get; set; }
        public int BookingDateID { get; set; }
        public int BookingTimeslotID { get; set; }
    }
}
