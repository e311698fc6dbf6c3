/*
 * A customer's property with its address, size and type. IsSpecialAddress and IsPrimary are
 * "Y"/"N" strings, and each drives one of the display-only properties.
 */
using Newtonsoft.Json;

namespace DALSATRA.Model
{
    public class CustomerProperty
    {
        public int CustomerPropertyID { get; set; }
        public int AreaID { get; set; }
        public int BuildingID { get; set; }
        public string BuildingName { get; set; }
        public string Unit { get; set; }
        public string StreetAddress { get; set; }
        public string Barangay { get; set; }
        public string City { get; set; }
        public string ZipCode { get; set; }
        public decimal SqmSize { get; set; }
        public string PropertyType { get; set; }
        public string IsSpecialAddress { get; set; }
        public string IsPrimary { get; set; }

        /// <summary>
        /// JsonIgnore keeps both display helpers out of the JSON sent to the API. Only the exact
        /// string "Y" counts as yes.
        /// </summary>
        [JsonIgnore]
        public string FormatDisplayUnit => IsSpecialAddress == "Y" ? "Unit / House Number" : "Unit";
        [JsonIgnore]
        public string PropertyIcon => IsPrimary == "Y" ? "propertyiconblue.png" : "propertyicon.png";
    }
}
