/*
 * Wraps one registration reference string for JSON.
 */
namespace DALSATRA.Model
{
    public class RegistrationReference
    {
        public string Reference { get; set; }
    }
}
