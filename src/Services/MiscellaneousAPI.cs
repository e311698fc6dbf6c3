/*
 * Posts areas feedback under a Token-scheme header instead of Configuration.Bearer and maps the
 * reply to a Registrant.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using DALSATRA.Helpers;
using DALSATRA.Model;
using Newtonsoft.Json;

namespace DALSATRA.Services
{
    public static class MiscellaneousAPI
    {
        /// <summary>
        /// Posts feedback from someone outside the listed areas; the registrant returned says with
        /// IsSpecialAddress whether the place is served ("Y") or not ("N").
        /// </summary>
        public async static Task<Registrant> PostAreasFeedback(AreasFeedback oAreasFeedback)
        {
            // Stays null for any status other than success, 401 and 400, and for a 400 whose
            // ModelState is empty.
            Registrant oRegistrant = null;
            using var client = new HttpClient();
            client.BaseAddress = new Uri(Configuration.APIBaseAddress);
            client.DefaultRequestHeaders.Add("Authorization", "Token <API_TOKEN>");
            StringContent content = new StringContent(JsonConvert.SerializeObject(oAreasFeedback), Encoding.UTF8, "application/json");
            System.Net.Http.HttpResponseMessage response = await client.PostAsync("api/areasfeedback", content).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                oRegistrant = JsonConvert.DeserializeObject<Registrant>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // A 401 here raises UnauthorizedAppException rather than the
                // UnauthorizedLoginException that CustomerAPI raises for the bearer header.
                throw new UnauthorizedAppException();
            }
            else if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                var apiModelState = JsonConvert.DeserializeObject<APIModelState>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                foreach (var mod in apiModelState.ModelState)
                {
                    // Only the first message of the first ModelState entry is raised.
                    throw new PostActionBadRequestException(mod.Value[0]);
                }
            }
            return oRegistrant;
        }
    }
}
