/*
 * One booking as the API returns it, with its schedules and the Capacity that
 * BookingDetailsViewModel reads to enable ADD.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DALSATRA.Model
{
    public class BookingLog
    {
        public int BookingLogID { get; set; }
        public int AreaID { get; set; }
        public string PackageCode { get; set; }
        public string BuildingName { get; set; }
        public string Unit { get; set; }
        public string ServiceType { get; set; }
        public decimal TotalAmount { get; set; }
        public string PaymentType { get; set; }
        public string Status { get; set; }
        public DateTime DateBooked { get; set; }
        public DateTime? PackageExpiryDate { get; set; }
        public int Capacity { get; set; }
        public List<BookingSchedule> DateTimeslots { get; set; }

        /// <summary>
        /// JsonIgnore keeps this display-only text out of the JSON. It joins the booking date with
        /// the full month name, the service type and the status, each separated by " | ".
        /// </summary>
        [JsonIgnore]
        public string LogDisplay => DateBooked.ToString("MMMM dd, yyyy") + " | " + ServiceType + " | " + Status;
    }
}
