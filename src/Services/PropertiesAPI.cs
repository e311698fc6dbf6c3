/*
 * Wraps a remote properties web API: each of the five public methods creates its own HttpClient,
 * sets the base address and bearer token from Configuration at call time, sends one JSON request
 * and maps the reply. A success status yields the deserialized data or true. A 401 throws
 * UnauthorizedLoginException, and a 400 throws PostActionBadRequestException carrying one message
 * from the model-state dictionary in the response body. Any other failure status falls through to
 * the method's starting value (null, an empty list or false), so callers need to handle both the
 * exceptions and that quiet default.
 */
using DALSATRA.Helpers;
using DALSATRA.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace DALSATRA.Services
{
    public static class PropertiesAPI
    {
        /// <summary>
        /// Validates the special property and returns the customer associated with it
        /// </summary>
        /// <param name="oSpecialProperty">The special property which will be validated</param>
        /// <returns>The customer which owns the special property</returns>
        public static async Task<Registrant> ValidateSpecialProperty(SpecialProperty oSpecialProperty)
        {
            // Stays null when the reply is neither a success nor a 401 or 400 (for example 404 or
            // 500), and when a 400 carries an empty model state.
            Registrant oRegistrant = null;
            try
            {
                // A fresh client is built and disposed per call, so the Authorization header added
                // below is never added twice to the same instance.
                using (var httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(Configuration.APIBaseAddress);
                    // The token is read on every call, so a new value placed in
                    // Configuration.Bearer takes effect on the next request without other changes.
                    httpClient.DefaultRequestHeaders.Add("Authorization", $"Bearer {Configuration.Bearer}");
                    var method = new StringContent(JsonConvert.SerializeObject(oSpecialProperty), Encoding.UTF8, "application/json");
                    // ConfigureAwait(false) lets the remainder of this method run without the
                    // caller's synchronization context; the caller's own await still resumes as it
                    // normally would.
                    HttpResponseMessage response = await httpClient.PostAsync("api/properties/special", method).ConfigureAwait(continueOnCapturedContext: false);
                    if (response.IsSuccessStatusCode)
                    {
                        string r_res = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                        // The whole success body is parsed as a single Registrant owning the
                        // validated special property.
                        oRegistrant = (JsonConvert.DeserializeObject<Registrant>(r_res));
                    }
                    else
                    {
                        //ERROR, Lets find out what error it was
                        switch (response.StatusCode)
                        {
                            // Thrown inside the switch, so the surrounding catch rethrows it
                            // unchanged to the caller.
                            case System.Net.HttpStatusCode.Unauthorized:
                                //401, Time to re-login
                                throw new UnauthorizedLoginException();

                            case System.Net.HttpStatusCode.BadRequest:
                                //400, get what went wrong
                                var apiResponse = JsonConvert.DeserializeObject<APIModelState>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                                // An "error" key takes priority over field errors: with ModelState
                                // {"name":["Required"], "error":["Not found"]} the exception
                                // message is "Not found".
                                if (apiResponse.ModelState.ContainsKey("error"))
                                {
                                    throw new PostActionBadRequestException(apiResponse.ModelState["error"][0]);
                                }
                                // The first entry in enumeration order ends the method by throwing
                                // its first message, so only one message is ever reported; an
                                // empty ModelState skips the loop.
                                foreach (var di in apiResponse.ModelState)
                                {
                                    throw new PostActionBadRequestException(di.Value[0]);
                                }
                                // Only reached when ModelState has no entries, leaving the null
                                // result to be returned.
                                break;

                            // Every other failure status produces no exception here.
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace, so the catch adds nothing besides
                // passing the exception on.
                throw;
            }
            return oRegistrant;
        }

        /// <summary>
        /// Gets the list of customer properties
        /// </summary>
        /// <returns>The customer's property list</returns>
        public static async Task<List<CustomerProperty>> GetCustomerProperties()
        {
            // Starts as an empty list, so a failure status other than 401 or 400 returns an empty
            // list rather than null.
            List<CustomerProperty> lstCustomerProperties = new List<CustomerProperty>();
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(Configuration.APIBaseAddress);
                    httpClient.DefaultRequestHeaders.Add("Authorization", $"Bearer {Configuration.Bearer}");
                    // Reads the list from the v2 route, the same route that AddCustomerProperty
                    // posts to and EditCustomerProperty puts to.
                    HttpResponseMessage response = await httpClient.GetAsync("api/v2/properties").ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                    {
                        string r_res = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        // Parsing runs through Task.Run, which moves the work for a possibly long
                        // list onto the thread pool instead of the thread that called in.
                        lstCustomerProperties = (await Task.Run(() => JsonConvert.DeserializeObject<List<CustomerProperty>>(r_res)).ConfigureAwait(continueOnCapturedContext: false));
                    }
                    else
                    {
                        //ERROR, Lets find out what error it was
                        switch (response.StatusCode)
                        {
                            case System.Net.HttpStatusCode.Unauthorized:
                                //401, Time to re-login
                                throw new UnauthorizedLoginException();

                            case System.Net.HttpStatusCode.BadRequest:
                                //400, get what went wrong
                                var apiResponse = JsonConvert.DeserializeObject<APIModelState>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                                // Unlike ValidateSpecialProperty and AddCustomerProperty, no
                                // "error" key is looked for first; the first model-state entry's
                                // first message is used whatever its key.
                                foreach (var di in apiResponse.ModelState)
                                {
                                    throw new PostActionBadRequestException(di.Value[0]);
                                }
                                // Reached only with an empty ModelState, which leaves the empty
                                // list as the result.
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return lstCustomerProperties;
        }

        /// <summary>
        /// Adds a customer property
        /// </summary>
        /// <param name="oCustomerProperty">The customer property to be added</param>
        /// <returns>Returns true if the property was added successfully, false otherwise</returns>
        public static async Task<bool> AddCustomerProperty(CustomerProperty oCustomerProperty)
        {
            // Remains false for failure statuses other than 401 and 400, and for a 400 whose model
            // state has no entries.
            bool success = false;
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(Configuration.APIBaseAddress);
                    httpClient.DefaultRequestHeaders.Add("Authorization", $"Bearer {Configuration.Bearer}");
                    // The whole property object is serialized as the JSON request body.
                    var method = new StringContent(JsonConvert.SerializeObject(oCustomerProperty), Encoding.UTF8, "application/json");
                    // POST on the v2 route creates the property; any success status, not just 200
                    // or 201, counts as added.
                    var response = await httpClient.PostAsync("api/v2/properties", method).ConfigureAwait(continueOnCapturedContext: false);
                    if (response.IsSuccessStatusCode)
                    {
                        success = true;
                    }
                    else
                    {
                        //ERROR, Lets find out what error it was
                        switch (response.StatusCode)
                        {
                            case System.Net.HttpStatusCode.Unauthorized:
                                //401, Time to re-login
                                throw new UnauthorizedLoginException();

                            case System.Net.HttpStatusCode.BadRequest:
                                //400, get what went wrong
                                var apiResponse = JsonConvert.DeserializeObject<APIModelState>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                                // Same "error"-key priority as in ValidateSpecialProperty: that
                                // message wins over any per-field messages.
                                if (apiResponse.ModelState.ContainsKey("error"))
                                {
                                    throw new PostActionBadRequestException(apiResponse.ModelState["error"][0]);
                                }
                                foreach (var di in apiResponse.ModelState)
                                {
                                    throw new PostActionBadRequestException(di.Value[0]);
                                }
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return success;
        }

        /// <summary>
        /// Edits an existing customer property
        /// </summary>
        /// <param name="oCustomerProperty">The edited customer property data</param>
        /// <returns>Returns true if the property was edited successfully, false otherwise</returns>
        public static async Task<bool> EditCustomerProperty(CustomerProperty oCustomerProperty)
        {
            // Same false default as in AddCustomerProperty when no exception is thrown for a
            // failure status.
            bool success = false;
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(Configuration.APIBaseAddress);
                    httpClient.DefaultRequestHeaders.Add("Authorization", $"Bearer {Configuration.Bearer}");
                    var method = new StringContent(JsonConvert.SerializeObject(oCustomerProperty), Encoding.UTF8, "application/json");
                    // PUT on the same route as AddCustomerProperty, so which property is changed
                    // is decided by the data in the body, not by the URL.
                    var response = await httpClient.PutAsync("api/v2/properties", method).ConfigureAwait(continueOnCapturedContext: false);
                    if (response.IsSuccessStatusCode)
                    {
                        success = true;
                    }
                    else
                    {
                        //ERROR, Lets find out what error it was
                        switch (response.StatusCode)
                        {
                            case System.Net.HttpStatusCode.Unauthorized:
                                //401, Time to re-login
                                throw new UnauthorizedLoginException();

                            case System.Net.HttpStatusCode.BadRequest:
                                //400, get what went wrong
                                var apiResponse = JsonConvert.DeserializeObject<APIModelState>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                                // As in GetCustomerProperties, the first model-state entry is
                                // reported with no check for an "error" key.
                                foreach (var di in apiResponse.ModelState)
                                {
                                    throw new PostActionBadRequestException(di.Value[0]);
                                }
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return success;
        }

        /// <summary>
        /// Deletes the property whose numeric ID appears in the route; true means the server
        /// answered with a success status.
        /// </summary>
        public static async Task<bool> DeleteCustomerProperty(int customerPropertyID)
        {
            bool result = false;
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(Configuration.APIBaseAddress);
                    httpClient.DefaultRequestHeaders.Add("Authorization", $"Bearer {Configuration.Bearer}");
                    // This route has no v2 segment, unlike the other property routes, and this
                    // await keeps the captured context because ConfigureAwait is not called.
                    var response = await httpClient.DeleteAsync($"api/properties/{customerPropertyID}");
                    if (response.IsSuccessStatusCode)
                    {
                        // Any success status, including 204 with no body, counts as a completed
                        // delete; the body is never read.
                        result = true;
                    }
                    else
                    {
                        //ERROR, Lets find out what error it was
                        switch (response.StatusCode)
                        {
                            case System.Net.HttpStatusCode.Unauthorized:
                                //401, Time to re-login
                                throw new UnauthorizedLoginException();

                            case System.Net.HttpStatusCode.BadRequest:
                                //400, get what went wrong
                                var apiResponse = JsonConvert.DeserializeObject<APIModelState>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                                // A 400 reports only the first message of the first model-state
                                // entry.
                                foreach (var di in apiResponse.ModelState)
                                {
                                    throw new PostActionBadRequestException(di.Value[0]);
                                }
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Rethrows so both custom exceptions reach the caller unchanged.
                throw;
            }
            // False here means a failure status other than 401 or 400, or a 400 with no
            // model-state entries.
            return result;
        }
    }
}
