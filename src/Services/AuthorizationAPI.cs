/*
 * Wraps the two authorization calls that run before a user has a bearer: exchanging credentials
 * for a bearer token, and asking the back end to start a password reset. Each method creates its
 * own HttpClient on Configuration.APIBaseAddress with the app-level Token header and sends one
 * POST. Both map the response the same way. A success status yields the result, 401 becomes
 * UnauthorizedAppException, and 400 becomes PostActionBadRequestException carrying the first
 * model-state message. Any other status returns the method's default value.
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
    public static class AuthorizationAPI
    {
        #region Methods
        /// <summary>
        /// Sends the credentials serialized as the JSON body. On success it returns the
        /// Access_Token of the BearerToken reply. It returns string.Empty when the status is
        /// neither 401 nor 400, or when a 400 body has no model-state entries.
        /// </summary>
        public async static Task<string> PostBearerByLogin_Async(Credentials oCredentials)
        {
            string bearer = string.Empty;
            try
            {
                // The using declaration keeps the client alive until the method returns; the
                // braces below only open a scope and do not dispose it earlier.
                using var client = new HttpClient();
                { 
                    client.BaseAddress = new Uri(Configuration.APIBaseAddress);
                    client.DefaultRequestHeaders.Add("Authorization", "Token <API_TOKEN>");

                    #region POST: Tokenize
                    // Every await uses ConfigureAwait(false), so the rest of the method may resume
                    // on a pool thread; callers that touch UI after awaiting must return to the UI
                    // thread themselves.
                    StringContent stringContentPostToken = new StringContent(JsonConvert.SerializeObject(oCredentials), Encoding.UTF8, "application/json");
                    //invoking API and wait to get the response
                    System.Net.Http.HttpResponseMessage response = await client.PostAsync("api/authorization", stringContentPostToken).ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                    {
                        var jsonContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        bearer = JsonConvert.DeserializeObject<BearerToken>(jsonContent).Access_Token;
                    }
                    else
                    {
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            throw new UnauthorizedAppException();
                        }
                        else if (response.StatusCode == HttpStatusCode.BadRequest)
                        {
                            var apiModelState = JsonConvert.DeserializeObject<APIModelState>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                            // The loop throws on its first pass, so only the first message of the
                            // first key reaches the caller; an empty ModelState skips the loop and
                            // falls through to return the empty bearer.
                            foreach (var mod in apiModelState.ModelState)
                            {
                                throw new PostActionBadRequestException(mod.Value[0]);
                            }
                        }
                    }
                    #endregion POST: Tokenize
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, so the caller receives the original exception with its stack
                // trace.
                throw;
            }
            return bearer;
        }        
        /// <summary>
        /// Returns true on any success status. A 401 or 400 throws exactly as in the login call,
        /// and every other status returns false.
        /// </summary>
        public async static Task<bool> PostForgotPassword_Async(string email)
        {
            bool result = false;
            try
            {
                using var client = new HttpClient();
                {
                    client.BaseAddress = new Uri(Configuration.APIBaseAddress);
                    client.DefaultRequestHeaders.Add("Authorization", "Token <API_TOKEN>");

                    #region POST: Forgot Password
                    // The body carries no data; the address travels in the query string instead,
                    // escaped with Uri.EscapeDataString so characters such as '+' and '@' survive,
                    // and a null email is sent as an empty parameter.
                    StringContent stringContentPostToken = new StringContent("", Encoding.UTF8, "application/json");
                    //invoking API and wait to get the response
                    System.Net.Http.HttpResponseMessage response = await client.PostAsync("api/authorization/forgot?email=" + Uri.EscapeDataString(email ?? string.Empty), stringContentPostToken).ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                    {
                        result = true;
                    }
                    else
                    {
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            throw new UnauthorizedAppException();
                        }
                        else if (response.StatusCode == HttpStatusCode.BadRequest)
                        {
                            var jsonContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            var apiModelState = JsonConvert.DeserializeObject<APIModelState>(jsonContent);
                            foreach (var mod in apiModelState.ModelState)
                            {
                                throw new PostActionBadRequestException(mod.Value[0]);
                            }
                        }
                    }
                    #endregion POST: Forgot Password
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }
        #endregion
    }
}
