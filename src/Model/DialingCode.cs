/*
 * A country and its dialing code, shown as "Country (Code)".
 */
namespace DALSATRA.Model
{
    public class DialingCode
    {
        public string Country { get; set; }
        public string Code { get; set; }

        public string FormatDisplay => Country + " (" + Code + ")";
    }
}
