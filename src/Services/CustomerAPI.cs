/*
 * Each public method builds one request for the signed-in customer and hands it to Send_Async.
 * Reads deserialize the returned body and fall back to null or an empty list. Writes report true
 * whenever a body came back. Every call opens and disposes its own HttpClient.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using DALSATRA.Helpers;
using DALSATRA.Model;
using Newtonsoft.Json;

namespace DALSATRA.Services
{
    /// <summary>
    /// Static wrappers for the signed-in customer's endpoints: profile, photo, notifications,
    /// activity logs and account cancellation. Every call sends "Bearer " plus Configuration.Bearer.
    /// </summary>
    public static class CustomerAPI
    {
        #region Methods
        public async static Task<Customer> GetCustomer_Async()
        {
            string jsonContent = await Send_Async(HttpMethod.Get, "api/customers").ConfigureAwait(false);
            // A failure status other than 401 and 400 gives a null Customer rather than an
            // exception.
            return jsonContent == null ? null : JsonConvert.DeserializeObject<Customer>(jsonContent);
        }

        public async static Task<bool> EditCustomer_Async(Customer oCustomer)
        {
            StringContent stringContent = new StringContent(JsonConvert.SerializeObject(oCustomer), Encoding.UTF8, "application/json");
            // Any success counts, even one with an empty body, because only null marks a failure.
            return await Send_Async(HttpMethod.Put, "api/customers", stringContent).ConfigureAwait(false) != null;
        }

        public async static Task<bool> UploadProfileImage_Async(Stream image, string filePath)
        {
            var content = new MultipartFormDataContent();
            // The stream goes out as the multipart part named "file". Only the file name from
            // filePath is used as the upload name, without its folders.
            content.Add(new StreamContent(image), "file", Path.GetFileName(filePath));
            return await Send_Async(HttpMethod.Post, "api/customers/image", content).ConfigureAwait(false) != null;
        }

        public async static Task<bool> CancelAccount_Async()
        {
            return await Send_Async(HttpMethod.Delete, "api/customers").ConfigureAwait(false) != null;
        }

        public async static Task<List<MobileNotificationLog>> GetMobileNotificationLogs_Async()
        {
            string jsonContent = await Send_Async(HttpMethod.Get, "api/customers/notifications").ConfigureAwait(false);
            // Callers get an empty list on failure, so they can bind the result without a null
            // check.
            return jsonContent == null ? new List<MobileNotificationLog>() : JsonConvert.DeserializeObject<List<MobileNotificationLog>>(jsonContent);
        }

        public async static Task<bool> ReadMobileNotificationLog_Async(int mobileNotificationLogID)
        {
            // The PUT carries an empty JSON body; the ID in the path picks the notification to
            // mark as read.
            StringContent stringContent = new StringContent("", Encoding.UTF8, "application/json");
            return await Send_Async(HttpMethod.Put, "api/customers/notifications/" + mobileNotificationLogID, stringContent).ConfigureAwait(false) != null;
        }

        public async static Task<bool> DeleteMobileNotificationLog_Async(int mobileNotificationLogID)
        {
            return await Send_Async(HttpMethod.Delete, "api/customers/notifications/" + mobileNotificationLogID).ConfigureAwait(false) != null;
        }

        public async static Task<List<ActivityLog>> GetActivityLogs_Async()
        {
            string jsonContent = await Send_Async(HttpMethod.Get, "api/customers/activitylogs").ConfigureAwait(false);
            // Uses the same empty-list fallback as the notifications read.
            return jsonContent == null ? new List<ActivityLog>() : JsonConvert.DeserializeObject<List<ActivityLog>>(jsonContent);
        }

        /// <summary>
        /// Returns the body of a success, or null for an error status other than 401 and 400. A 401
        /// raises UnauthorizedLoginException; a 400 raises the first ModelState message.
        /// </summary>
        private async static Task<string> Send_Async(HttpMethod method, string path, HttpContent content = null)
        {
            // The using declaration disposes the client when the method returns. BaseAddress lets
            // each relative path resolve against Configuration.APIBaseAddress.
            using var client = new HttpClient();
            client.BaseAddress = new Uri(Configuration.APIBaseAddress);
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Configuration.Bearer);

            //invoking API and wait to get the response
            System.Net.Http.HttpResponseMessage response = await client.SendAsync(new HttpRequestMessage(method, path) { Content = content }).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedLoginException();
            }
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                var apiModelState = JsonConvert.DeserializeObject<APIModelState>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                // Only the first message of the first ModelState entry is raised. A 400 whose
                // ModelState is empty falls through and returns null.
                foreach (var mod in apiModelState.ModelState)
                {
                    throw new PostActionBadRequestException(mod.Value[0]);
                }
            }
            return null;
        }
        #endregion
    }
}
