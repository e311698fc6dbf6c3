/*
 * One notification from api/customers/notifications: its header, message, time received and IsRead
 * flag.
 */
using System;

namespace DALSATRA.Model
{
    public class MobileNotificationLog
    {
        public int MobileNotificationLogID { get; set; }
        public string Header { get; set; }
        public string Message { get; set; }
        public DateTime DateReceived { get; set; }
        public bool IsRead { get; set; }
    }
}
