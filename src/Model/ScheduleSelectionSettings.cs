using System;

namespace DALSATRA.Model
{
    /// <summary>
    /// What the schedule selection page's ADD does: Action null picks a slot for a new booking,
    /// "Add" adds one to BookingLogID's booking, "Reschedule" moves its BookingSchedule. With an
    /// EndDate the bookable dates end there.
    /// </summary>
    public class ScheduleSelectionSettings
    {
        public string Action { get; set; }
        public int BookingLogID { get; set; }
        public BookingSchedule BookingSchedule { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
