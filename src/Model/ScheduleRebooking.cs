/*
 * Moves a booking's schedule: the old date and timeslot IDs, then the new ones.
 */
namespace DALSATRA.Model
{
    public class ScheduleRebooking
    {
        public int BookingLogID { get; set; }
        public int OldBookingDateID { get; set; }
        public int OldBookingTimeslotID { get; set; }
        public int BookingDateID { get; set; }
        public int BookingTimeslotID { get; set; }
    }
}
