/*
 * Client for the back end's booking endpoints. It covers serviceable areas and buildings, bookable
 * dates, price summaries and packages, plus validating, adding, rescheduling, cancelling and
 * listing a user's bookings. Every method opens its own HttpClient on Configuration.APIBaseAddress
 * and sends one request. Catalogue calls authenticate with the fixed app Token header and turn 401
 * into UnauthorizedAppException. User calls send "Bearer " plus Configuration.Bearer and turn 401
 * into UnauthorizedLoginException. A 400 mostly becomes PostActionBadRequestException with the
 * first model-state message, and other failures return a per-method default: an empty list, null
 * or false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using DALSATRA.Helpers;
using DALSATRA.Model;
using Newtonsoft.Json;

namespace DALSATRA.Services
{
    public static class BookingAPI
    {
        #region Methods
        /// <summary>
        /// Fetches the buildings of one area, for example areaID 7 requests
        /// api/v2/bookings/serviceable/7. The list starts empty, so a failure that is neither 401
        /// nor 400 returns an empty list rather than null.
        /// </summary>
        public async static Task<List<Building>> GetServiceableAreasByAreaID(int areaID)
        {
            List<Building> lstBuildings = new List<Building>();
            try
            {
                // Disposed when the method returns; each call builds a new client, so no headers
                // or base address carry over between calls.
                using var client = new HttpClient();
                {
                    client.BaseAddress = new Uri(Configuration.APIBaseAddress);
                    client.DefaultRequestHeaders.Add("Authorization", "Token <API_TOKEN>");

                    #region GET: Serviceable Areas
                    //invoking API and wait to get the response
                    System.Net.Http.HttpResponseMessage response = await client.GetAsync(
                        String.Format("api/v2/bookings/serviceable/{0}", areaID)).ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                    {
                        var jsonContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        lstBuildings = JsonConvert.DeserializeObject<List<Building>>(jsonContent);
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
                            // Only the first key's first message is thrown because the loop exits
                            // by throwing; a 400 with no entries returns the empty list.
                            foreach (var mod in apiModelState.ModelState)
                            {
                                throw new PostActionBadRequestException(mod.Value[0]);
                            }
                        }
                    }
                    #endregion GET: Serviceable Areas
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, so every exception, including those raised above, reaches
                // the caller with its original stack trace.
                throw;
            }
            return lstBuildings;
        }
        /// <summary>
        /// Lists every serviceable area. Unlike its neighbours it has no try block and no 400
        /// branch. Only 401 throws, while a 400 or any other failure returns the empty list.
        /// </summary>
        public async static Task<List<ServiceableArea>> GetServiceableAreas()
        {
            List<ServiceableArea> lstAreas = new List<ServiceableArea>();
            using var client = new HttpClient();
            client.BaseAddress = new Uri(Configuration.APIBaseAddress);
            client.DefaultRequestHeaders.Add("Authorization", "Token <API_TOKEN>");
            System.Net.Http.HttpResponseMessage response = await client.GetAsync("api/v2/bookings/serviceable").ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                lstAreas = JsonConvert.DeserializeObject<List<ServiceableArea>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAppException();
            }
            return lstAreas;
        }
        /// <summary>
        /// Posts the serialized BookingAmount to api/bookings/summary and returns the back end's
        /// price summary. It returns null when a failure does not throw.
        /// </summary>
        public async static Task<BookingAmountSummary> GetBookingAmount(BookingAmount bookingAmount)
        {
            BookingAmountSummary oBookingAmountSummary = null;
            try
            {
                using var client = new HttpClient();
                {
                    client.BaseAddress = new Uri(Configuration.APIBaseAddress);
                    client.DefaultRequestHeaders.Add("Authorization", "Token <API_TOKEN>");

                    #region POST: Get Booking Amount
                    StringContent stringContentPostToken = new StringContent(JsonConvert.SerializeObject(bookingAmount), Encoding.UTF8, "application/json");
                    //invoking API and wait to get the response
                    System.Net.Http.HttpResponseMessage response = await client.PostAsync("api/bookings/summary", stringContentPostToken).ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                    {
                        var jsonContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        oBookingAmountSummary = JsonConvert.DeserializeObject<BookingAmountSummary>(jsonContent);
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
                            // Here a 400 throws only when the model state has an "error" key,
                            // using that key's first message; a 400 without it returns null
                            // instead of throwing.
                            if (apiModelState.ModelState.ContainsKey("error"))
                            {
                                throw new PostActionBadRequestException(apiModelState.ModelState["error"][0]);
                            }
                        }
                    }
                    #endregion POST: Get Booking Amount
                }
            }
            catch (Exception)
            {
                throw;
            }
            return oBookingAmountSummary;
        }
        /// <summary>
        /// Asks for the bookable dates of an area between two dates. The result starts as null, so
        /// callers must handle null as well as an empty list when a failure does not throw.
        /// </summary>
        public async static Task<List<BookingDate>> GetBookableDates_Async(DateTime startDate, DateTime endDate, int areaID)
        {
            List<BookingDate> lstBookingDate = null;
            try
            {
                using var client = new HttpClient();
                {
                    client.BaseAddress = new Uri(Configuration.APIBaseAddress);
                    // Both dates are formatted "M/d/yyyy" with the invariant culture, so the month
                    // comes first, month and day have no leading zeros, and the separator stays
                    // '/' whatever the device culture.
                    client.DefaultRequestHeaders.Add("Authorization", "Token <API_TOKEN>");

                    #region GET: Bookable Dates
                    //invoking API and wait to get the response
                    System.Net.Http.HttpResponseMessage response = await client.GetAsync(
                        String.Format("api/v2/bookings/bookable?areaID={0}&startDate={1}&endDate={2}", areaID, startDate.ToString("M/d/yyyy", CultureInfo.InvariantCulture), endDate.ToString("M/d/yyyy", CultureInfo.InvariantCulture))).ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                    {
                        var jsonContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        lstBookingDate = JsonConvert.DeserializeObject<List<BookingDate>>(jsonContent);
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
                            // A 400 reports the first message of its first model-state key; with
                            // no entries the method returns null.
                            foreach (var mod in apiModelState.ModelState)
                            {
                                throw new PostActionBadRequestException(mod.Value[0]);
                            }
                        }
                    }
                    #endregion GET: Bookable Dates
                }
            }
            catch (Exception)
            {
                throw;
            }
            return lstBookingDate;
        }
        /// <summary>
        /// Overload without an end date. It filters by packageCode and always adds showAll=True to
        /// the query. The start date uses the same invariant "M/d/yyyy" format, and packageCode is
        /// placed into the URL as given. It returns null when a failure does not throw.
        /// </summary>
        public async static Task<List<BookingDate>> GetBookableDates_Async(DateTime startDate, int areaID, string packageCode)
        {
            List<BookingDate> lstBookingDate = null;
            try
            {
                using var client = new HttpClient();
                {
                    client.BaseAddress = new Uri(Configuration.APIBaseAddress);
                    client.DefaultRequestHeaders.Add("Authorization", "Token <API_TOKEN>");

                    #region GET: Bookable Dates
                    //invoking API and wait to get the response
                    System.Net.Http.HttpResponseMessage response = await client.GetAsync(
                        String.Format("api/v2/bookings/bookable?areaID={0}&startDate={1}&packageCode={2}&showAll=True", areaID, startDate.ToString("M/d/yyyy", CultureInfo.InvariantCulture), packageCode)).ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                    {
                        var jsonContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        lstBookingDate = JsonConvert.DeserializeObject<List<BookingDate>>(jsonContent);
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
                            foreach (var mod in apiModelState.ModelState)
                            {
                                throw new PostActionBadRequestException(mod.Value[0]);
                            }
                        }
                    }
                    #endregion GET: Bookable Dates
                }
            }
            catch (Exception)
            {
                throw;
            }
            return lstBookingDate;
        }
        /// <summary>
        /// Lists the signed-in user's booking logs from api/v2/bookings. It authenticates with the
        /// user's bearer rather than the app token, and returns an empty list when a failure does
        /// not throw.
        /// </summary>
        public async static Task<List<BookingLog>> GetBookingLogs()
        {
            List<BookingLog> lstBookingLogs = new List<BookingLog>();
            try
            {
                using var client = new HttpClient();
                {
                    client.BaseAddress = new Uri(Configuration.APIBaseAddress);
                    // Configuration.Bearer is read and concatenated here, so it must already hold
                    // the user's token before the call; a null value sends just "Bearer ".
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Configuration.Bearer);

                    #region GET: Booking Logs
                    //invoking API and wait to get the response
                    System.Net.Http.HttpResponseMessage response = await client.GetAsync("api/v2/bookings").ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                    {
                        var jsonContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        lstBookingLogs = JsonConvert.DeserializeObject<List<BookingLog>>(jsonContent);
                    }
                    else
                    {
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            // A rejected bearer is reported as UnauthorizedLoginException,
                            // distinct from the app-token failures, so callers can tell a
                            // user-level rejection apart.
                            throw new UnauthorizedLoginException();
                        }
                        else if (response.StatusCode == HttpStatusCode.BadRequest)
                        {
                            var apiModelState = JsonConvert.DeserializeObject<APIModelState>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                            foreach (var mod in apiModelState.ModelState)
                            {
                                throw new PostActionBadRequestException(mod.Value[0]);
                            }
                        }
                    }
                    #endregion GET: Booking Logs
                }
            }
            catch (Exception)
            {
                throw;
            }
            return lstBookingLogs;
        }
        /// <summary>
        /// Checks one date and timeslot pair by posting to a URL built from both IDs, for example
        /// 12 and 3 give api/bookings/date/12/timeslot/3. It returns true on success, and false
        /// when a failure does not throw.
        /// </summary>
        public async static Task<bool> ValidateBooking_Async(int bookingDateID, int bookingTimeslotID)
        {
            bool result = false;
            try
            {
                using var client = new HttpClient();
                {
                    client.BaseAddress = new Uri(Configuration.APIBaseAddress);
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Configuration.Bearer);

                    #region POST: Quote
                    // The request body carries no data; the URL alone identifies the slot being
                    // checked.
                    StringContent stringContentPostToken = new StringContent("", Encoding.UTF8, "application/json");
                    //invoking API and wait to get the response
                    System.Net.Http.HttpResponseMessage response = await client.PostAsync(
                        string.Format("api/bookings/date/{0}/timeslot/{1}", bookingDateID, bookingTimeslotID),
                        stringContentPostToken).ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                    {
                        result = true;
                    }
                    else
                    {
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            throw new UnauthorizedLoginException();
                        }
                        else if (response.StatusCode == HttpStatusCode.BadRequest)
                        {
                            var jsonContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            var apiModelState = JsonConvert.DeserializeObject<APIModelState>(jsonContent);
                            foreach (var mod in apiModelState.ModelState)
                            {
                                // Only the first message of the first model-state key is raised;
                                // an empty model state leaves result false.
                                throw new PostActionBadRequestException(mod.Value[0]);
                            }
                        }
                    }
                    #endregion POST: Quote
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }        
        /// <summary>
        /// Cancels one scheduled slot of a booking with DELETE
        /// api/v2/bookings/{bookinglogid}/{BookingDateID}/{BookingTimeslotID}. oBookingSchedule
        /// must be non-null, because both IDs are read from it while the path is built.
        /// </summary>
        public async static Task<bool> CancelBooking(int bookinglogid, BookingSchedule oBookingSchedule)
        {
            bool result = false;
            try
            {
                using var client = new HttpClient();
                {
                    client.BaseAddress = new Uri(Configuration.APIBaseAddress);
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Configuration.Bearer);

                    #region DELETE: Cancel
                    //invoking API and wait to get the response
                    System.Net.Http.HttpResponseMessage response = await client.DeleteAsync(
                        string.Format("api/v2/bookings/{0}/{1}/{2}", bookinglogid, oBookingSchedule.BookingDateID, oBookingSchedule.BookingTimeslotID)).ConfigureAwait(false);
                    // Returns true on any success status; a failure that is neither 401 nor 400
                    // leaves it false without throwing.
                    if (response.IsSuccessStatusCode)
                    {
                        result = true;
                    }
                    else
                    {
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            throw new UnauthorizedLoginException();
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
                    #endregion DELETE: Cancel
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }
        /// <summary>
        /// Moves a booking by PUTting the serialized ScheduleRebooking to api/v2/bookings. Which
        /// booking changes is decided only by the body's contents, since the path has no IDs. It
        /// returns true on success.
        /// </summary>
        public async static Task<bool> RescheduleBooking(ScheduleRebooking oRebooking)
        {
            bool result = false;
            try
            {
                using var client = new HttpClient();
                {
                    client.BaseAddress = new Uri(Configuration.APIBaseAddress);
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Configuration.Bearer);

                    #region PUT: Re-schedule
                    StringContent stringContentPostToken = new StringContent(JsonConvert.SerializeObject(oRebooking), Encoding.UTF8, "application/json");
                    //invoking API and wait to get the response
                    System.Net.Http.HttpResponseMessage response = await client.PutAsync("api/v2/bookings", stringContentPostToken).ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                    {
                        result = true;
                    }
                    else
                    {
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            throw new UnauthorizedLoginException();
                        }
                        else if (response.StatusCode == HttpStatusCode.BadRequest)
                        {
                            var jsonContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            var apiModelState = JsonConvert.DeserializeObject<APIModelState>(jsonContent);
                            foreach (var mod in apiModelState.ModelState)
                            {
                                // As in the other bearer calls, the first model-state message is
                                // thrown; an empty model state returns false.
                                throw new PostActionBadRequestException(mod.Value[0]);
                            }
                        }
                    }
                    #endregion PUT: Re-schedule
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }
        /// <summary>
        /// Adds a schedule by posting the serialized AddBookingSchedule to api/v2/package/schedule,
        /// which lives under the package route rather than the bookings route. It authenticates
        /// with the user's bearer and returns true on success.
        /// </summary>
        public async static Task<bool> AddBookingSchedule_Async(AddBookingSchedule addBookingSchedule)
        {
            bool result = false;
            try
            {
                using var client = new HttpClient();
                {
                    client.BaseAddress = new Uri(Configuration.APIBaseAddress);
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Configuration.Bearer);

                    #region Add Booking Schedule
                    StringContent stringContent = new StringContent(JsonConvert.SerializeObject(addBookingSchedule), Encoding.UTF8, "application/json");
                    //invoking API and wait to get the response
                    System.Net.Http.HttpResponseMessage response = await client.PostAsync("api/v2/package/schedule", stringContent).ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                    {
                        result = true;
                    }
                    else
                    {
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            // A rejected bearer throws UnauthorizedLoginException, matching the
                            // other user-level calls in this class.
                            throw new UnauthorizedLoginException();
                        }
                        else if (response.StatusCode == HttpStatusCode.BadRequest)
                        {
                            var jsonContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            var apiModelState = JsonConvert.DeserializeObject<APIModelState>(jsonContent);
                            foreach (var mod in apiModelState.ModelState)
                            {
                                // A 400 surfaces its first model-state message; with no entries
                                // the method returns false.
                                throw new PostActionBadRequestException(mod.Value[0]);
                            }
                        }
                    }
                    #endregion Add Booking Schedule
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }
        /// <summary>
        /// Returns the back end's package for a service ("goClean" or "enClean"), or null when
        /// the status is neither success, 401 nor 400.
        /// </summary>
        public async static Task<GoCleanPackage> GetPackage(string service)
        {
            GoCleanPackage oGoCleanPackage = null;
            try
            {
                using var client = new HttpClient();
                {
                    client.BaseAddress = new Uri(Configuration.APIBaseAddress);
                    // The package lookup needs no signed-in user, so it uses the app Token header
                    // and maps 401 to UnauthorizedAppException.
                    client.DefaultRequestHeaders.Add("Authorization", "Token <API_TOKEN>");

                    #region GET: Package
                    //invoking API and wait to get the response
                    System.Net.Http.HttpResponseMessage response = await client.GetAsync(
                        String.Format("api/v2/packages/{0}", service)).ConfigureAwait(false);
                    // The service name goes straight into the path, so "goClean" requests
                    // api/v2/packages/goClean.
                    if (response.IsSuccessStatusCode)
                    {
                        var jsonContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        oGoCleanPackage = JsonConvert.DeserializeObject<GoCleanPackage>(jsonContent);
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
                            foreach (var mod in apiModelState.ModelState)
                            {
                                // A 400 throws its first model-state message; a 400 with an empty
                                // model state falls through and returns null, like the unhandled
                                // statuses.
                                throw new PostActionBadRequestException(mod.Value[0]);
                            }
                        }
                    }
                    #endregion GET: Package
                }
            }
            catch (Exception)
            {
                throw;
            }
            return oGoCleanPackage;
        }
        #endregion
    }
}
