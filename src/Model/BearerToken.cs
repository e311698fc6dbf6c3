/*
 * Holds the access token field read from a token response.
 */
namespace DALSATRA.Model
{
    public class BearerToken
    {
        public string Access_Token { get; set; }
    }
}
