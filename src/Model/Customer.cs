/*
 * The customer profile that CustomerAPI reads from and puts to api/customers. Birthdate is
 * nullable, and DisplayImage and the contact fields are plain strings.
 */
using System;

namespace DALSATRA.Model
{
    public class Customer
    {
        public int CustomerID { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public string Gender { get; set; }
        public DateTime? Birthdate { get; set; }
        public string Nationality { get; set; }
        public string DialingCode { get; set; }
        public string ContactNumber { get; set; }
        public string DisplayImage { get; set; }
    }
}
