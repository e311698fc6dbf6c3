/*
 * Posts a new registrant to api/registration under the Token-scheme header, turning 401 and 400
 * replies into exceptions.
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
    public static class RegistrationAPI
    {
        /// <summary>
        /// Registers a new customer; true on a success status.
        /// </summary>
        public async static Task<bool> PostRegistration_Async(Registrant oRegistrant)
        {
            using var client = new HttpClient();
            client.BaseAddress = new Uri(Configuration.APIBaseAddress);
            client.DefaultRequestHeaders.Add("Authorization", "Token <API_TOKEN>");
            StringContent content = new StringContent(JsonConvert.SerializeObject(oRegistrant), Encoding.UTF8, "application/json");
            System.Net.Http.HttpResponseMessage response = await client.PostAsync("api/registration", content).ConfigureAwait(false);
            // Error statuses are checked before the success flag, so a 401 or 400 throws rather
            // than returning false.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAppException();
            }
            else if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                var apiModelState = JsonConvert.DeserializeObject<APIModelState>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                foreach (var mod in apiModelState.ModelState)
                {
                    throw new PostActionBadRequestException(mod.Value[0]);
                }
            }
            // Any other failure, and a 400 whose ModelState is empty, returns false; the body of a
            // success is never read.
            return response.IsSuccessStatusCode;
        }
    }
}
