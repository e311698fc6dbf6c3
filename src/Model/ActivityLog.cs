/*
 * One activity-log row read from api/customers/activitylogs, with the time it was updated.
 */
using System;

namespace DALSATRA.Model
{
    public class ActivityLog
    {
        public int ActivityLogID { get; set; }
        public string Description { get; set; }
        public DateTime DateUpdated { get; set; }
    }
}
