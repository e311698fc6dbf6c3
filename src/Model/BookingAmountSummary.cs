/*
 * Carries the total amount computed for a booking.
 */
namespace DALSATRA.Model
{
    public class BookingAmountSummary
    {
        public decimal Total { get; set; }
    }
}
