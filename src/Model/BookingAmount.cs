/*
 * Request fields for pricing a booking: the size, two codes and the property.
 */
namespace DALSATRA.Model
{
    public class BookingAmount
    {
        public int Size { get; set; }
        public string PromoCode { get; set; }
        public string PackageCode { get; set; }
        public int CustomerPropertyID { get; set; }
    }
}
