/*
 * Sign-up body that RegistrationAPI posts; MiscellaneousAPI.PostAreasFeedback also returns it with
 * IsSpecialAddress set. It carries the area and building, the name, the contact details, a
 * RegistrationReference and the Password.
 */
namespace DALSATRA.Model
{
    public class Registrant
    {
        public int AreaID { get; set; }
        public int BuildingID { get; set; }
        public string BuildingName { get; set; }
        public string IsSpecialAddress { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public string DialingCode { get; set; }
        public string ContactNumber { get; set; }
        public string RegistrationReference { get; set; }
        public string Password { get; set; }
    }
}
