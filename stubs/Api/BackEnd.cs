// Stands in for the app's REST back end (not available here): ASP.NET Core on Kestrel, loopback only,
// serving every route the app's Services/ classes call.
using System.Globalization;
using System.Net;
using DALSATRA.Model;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace DALSATRA.Stubs.Api;

public static class BackEnd
{
    public static void Main(string[] args) => Build(args).Run();

    /// <summary>The back end, not yet started: pass "--urls http://127.0.0.1:0" for a free port (read app.Urls once started).</summary>
    public static WebApplication Build(string[] args, string seedPath = null)
    {
        var builder = WebApplication.CreateBuilder(args);
        var app = builder.Build();
        string urls = app.Configuration["urls"];
        if (urls == null)
            app.Urls.Add(urls = "http://127.0.0.1:5080");
        if (urls.Split(';').Any(u => new Uri(u).Host != "localhost" && !(IPAddress.TryParse(new Uri(u).Host, out var ip) && IPAddress.IsLoopback(ip))))
            throw new ArgumentException("The back end listens on loopback addresses only, e.g. --urls http://127.0.0.1:5080");
        Map(app, new Store(File.ReadAllText(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"))));
        return app;
    }

    enum Auth { None, Token, Bearer }

    static T Body<T>(string body) where T : class =>
        JsonConvert.DeserializeObject<T>(body) ?? throw new BadRequest("error", "The request has no content.");

    static void Require(string value, string key, string message)
    {
        if (string.IsNullOrWhiteSpace(value))
            throw new BadRequest(key, message);
    }

    static DateTime Day(HttpContext c, string key) =>
        DateTime.TryParseExact(c.Request.Query[key], "M/d/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
            ? d : throw new BadRequest(key, "The " + key + " is not a date (M/d/yyyy).");

    static void Map(WebApplication app, Store store)
    {
        var seed = store.Seed;

        // Each call is checked for the header its client sends, then handled under one lock.
        void On(string verb, string pattern, Auth auth, Func<HttpContext, Account, string, object> handle) =>
            app.MapMethods(pattern, new[] { verb }, async (HttpContext c) =>
            {
                if (c.Request.HasFormContentType)
                    await c.Request.ReadFormAsync();
                string body = await new StreamReader(c.Request.Body).ReadToEndAsync();
                string header = c.Request.Headers.Authorization.ToString();
                lock (store)
                {
                    Account account = null;
                    if (auth == Auth.Token && header != "Token " + seed.ApiToken
                        || auth == Auth.Bearer && !(header.StartsWith("Bearer ") && store.Bearers.TryGetValue(header.Substring(7), out account)
                            && seed.Accounts.Contains(account)))
                        return Results.StatusCode(401);
                    try
                    {
                        object result = handle(c, account, body);
                        return result as IResult ?? Results.Content(result == null ? "" : JsonConvert.SerializeObject(result), "application/json");
                    }
                    catch (Exception e) when (e is BadRequest || e is JsonException)
                    {
                        var state = new APIModelState { ModelState = new() { [(e as BadRequest)?.Key ?? "error"] = new() { e.Message } } };
                        return Results.Content(JsonConvert.SerializeObject(state), "application/json", null, 400);
                    }
                }
            });

        // Sign-in, password reset, registration
        On("POST", "api/authorization", Auth.Token, (c, _, body) =>
        {
            var credentials = Body<Credentials>(body);
            var account = store.FindAccount(credentials.Username);
            if (account == null || account.Password != credentials.Password)
                throw new BadRequest("error", "The user name or password is incorrect.");
            string bearer = Store.NewBearer();
            store.Bearers[bearer] = account;
            store.Log(account, "Signed in");
            return new BearerToken { Access_Token = bearer };
        });
        On("POST", "api/authorization/forgot", Auth.Token, (c, _, body) =>
        {
            string email = c.Request.Query["email"];
            Require(email, "email", "Please enter your email address.");
            var account = seed.Accounts.Find(a => string.Equals(a.Customer.Email, email, StringComparison.OrdinalIgnoreCase))
                ?? throw new BadRequest("email", "No account is registered with this email address.");
            store.Log(account, "Password reset requested");
            return null;
        });
        On("POST", "api/registration", Auth.Token, (c, _, body) =>
        {
            var r = Body<Registrant>(body);
            Require(r.Firstname, "Firstname", "Please enter your first name.");
            Require(r.Lastname, "Lastname", "Please enter your last name.");
            Require(r.Username, "Username", "Please enter a username.");
            Require(r.Email, "Email", "Please enter your email address.");
            Require(r.ContactNumber, "ContactNumber", "Please enter your contact number.");
            Require(r.Password, "Password", "Please enter a password.");
            if (!r.Email.Contains('@'))
                throw new BadRequest("Email", "The email address is not valid.");
            if (store.FindAccount(r.Username) != null || store.FindAccount(r.Email) != null)
                throw new BadRequest("Username", "The username or email address is already registered.");
            store.Area(r.AreaID);
            if (r.IsSpecialAddress != "Y" && !seed.Buildings.Any(b => b.BuildingID == r.BuildingID && b.AreaID == r.AreaID))
                throw new BadRequest("BuildingID", "The building is not serviceable.");
            var account = new Account
            {
                Password = r.Password,
                Customer = new Customer
                {
                    CustomerID = store.NextID(), Firstname = r.Firstname, Lastname = r.Lastname, Username = r.Username,
                    Email = r.Email, DialingCode = r.DialingCode, ContactNumber = r.ContactNumber
                }
            };
            seed.Accounts.Add(account);
            store.Log(account, "Registered (" + r.BuildingName + ", heard through " + r.RegistrationReference + ")");
            store.Notify(account, "Welcome", "Welcome, " + r.Firstname + "! Add your property to book your first cleaning.");
            return null;
        });

        // Areas, buildings, packages, amounts and dates
        On("GET", "api/v2/bookings/serviceable", Auth.Token, (c, _, body) => seed.Areas.OrderBy(a => a.IsSpecialAddress == "Y"));
        On("GET", "api/v2/bookings/serviceable/{areaID:int}", Auth.Token, (c, _, body) =>
        {
            int areaID = store.Area(int.Parse((string)c.Request.RouteValues["areaID"])).AreaID;
            return seed.Buildings.Where(b => b.AreaID == areaID).OrderBy(b => b.BuildingName);
        });
        Registrant Served(string place, string email, Customer customer)
        {
            Require(place, "BuildingVillage", "Please enter the Building or Village name where your property is located.");
            Require(email, "Email", "Please enter your email address.");
            var served = store.ServedPlace(place);
            return new Registrant
            {
                AreaID = served?.AreaID ?? 0, BuildingID = served?.BuildingID ?? 0, BuildingName = served?.BuildingName ?? place.Trim(),
                IsSpecialAddress = served == null ? "N" : "Y", Email = email, Firstname = customer?.Firstname, Lastname = customer?.Lastname
            };
        }
        On("POST", "api/areasfeedback", Auth.Token, (c, _, body) =>
        {
            var f = Body<AreasFeedback>(body);
            var r = Served(f.BuildingVillage, f.Email, new Customer { Firstname = f.Firstname, Lastname = f.Lastname });
            store.Feedback.Add(f);
            return r;
        });
        On("GET", "api/v2/packages/{service}", Auth.Token, (c, _, body) =>
        {
            var p = seed.Packages.Find(x => string.Equals(x.Service, (string)c.Request.RouteValues["service"], StringComparison.OrdinalIgnoreCase));
            return p == null ? Results.NotFound() : new GoCleanPackage { PackageCode = p.PackageCode, PackageName = p.PackageName, Capacity = p.Capacity };
        });
        On("POST", "api/bookings/summary", Auth.Token, (c, _, body) =>
        {
            var a = Body<BookingAmount>(body);
            var package = store.Package(a.PackageCode);
            if (a.Size <= 0)
                throw new BadRequest("error", "The property's size is needed for the amount.");
            decimal percent = 0;
            if (!string.IsNullOrWhiteSpace(a.PromoCode))
                percent = (seed.Promos.Find(p => string.Equals(p.Code, a.PromoCode.Trim(), StringComparison.OrdinalIgnoreCase))
                    ?? throw new BadRequest("error", "The promo code is not valid.")).Percent;
            return new BookingAmountSummary { Total = Math.Round(a.Size * package.RatePerSqm * (100 - percent) / 100, 2) };
        });
        On("GET", "api/v2/bookings/bookable", Auth.Token, (c, _, body) =>
        {
            int.TryParse(c.Request.Query["areaID"], out int areaID);
            store.Area(areaID);
            var from = Day(c, "startDate");
            if (c.Request.Query["showAll"] == "True")
            {
                store.Package(c.Request.Query["packageCode"]);
                return store.BookableDates(areaID, from, DateTime.MaxValue.Date);
            }
            return store.BookableDates(areaID, from, Day(c, "endDate"));
        });

        // The customer's bookings
        BookingLog Booking(Account a, int id) =>
            a.Bookings.Find(b => b.BookingLogID == id) ?? throw new BadRequest("error", "The booking was not found.");
        BookingSchedule Scheduled(BookingLog b, int dateID, int timeslotID) =>
            b.DateTimeslots.Find(s => s.BookingDateID == dateID && s.BookingTimeslotID == timeslotID && s.Status == "Scheduled")
            ?? throw new BadRequest("error", "The schedule was not found or can no longer be changed.");
        static string When(BookingSchedule s) => s.BookingDate.ToString("MMMM d, yyyy") + " at " + DateTime.Today.Add(s.TimeFrom).ToString("h:mm tt", CultureInfo.InvariantCulture);
        void BeforeTheDay(BookingSchedule s)
        {
            if (s.BookingDate.Date <= DateTime.Today)
                throw new BadRequest("error", "A schedule can only be changed before the day of the cleaning.");
        }
        On("GET", "api/v2/bookings", Auth.Bearer, (c, a, body) => a.Bookings.OrderByDescending(b => b.DateBooked)
            .Select(b => { b.DateTimeslots = b.DateTimeslots.OrderBy(s => s.BookingDate).ThenBy(s => s.TimeFrom).ToList(); return b; }));
        On("POST", "api/bookings/date/{dateID:int}/timeslot/{timeslotID:int}", Auth.Bearer, (c, a, body) =>
        {
            int dateID = int.Parse((string)c.Request.RouteValues["dateID"]), timeslotID = int.Parse((string)c.Request.RouteValues["timeslotID"]);
            var property = a.Properties.Find(p => store.IsFree(p.AreaID, timeslotID)) ?? a.Properties.FirstOrDefault()
                ?? throw new BadRequest("error", "Please add a property first.");
            store.Slot(property.AreaID, dateID, timeslotID);
            return null;
        });
        On("DELETE", "api/v2/bookings/{id:int}/{dateID:int}/{timeslotID:int}", Auth.Bearer, (c, a, body) =>
        {
            var v = c.Request.RouteValues;
            var b = Booking(a, int.Parse((string)v["id"]));
            var s = Scheduled(b, int.Parse((string)v["dateID"]), int.Parse((string)v["timeslotID"]));
            BeforeTheDay(s);
            s.Status = "Cancelled";
            b.Capacity++;
            store.Log(a, "Cancelled the " + b.ServiceType + " schedule of " + When(s));
            store.Notify(a, "Schedule Cancelled", "Your " + b.ServiceType + " schedule on " + When(s) + " was cancelled; its credit is back in your package.");
            return null;
        });
        On("PUT", "api/v2/bookings", Auth.Bearer, (c, a, body) =>
        {
            var r = Body<ScheduleRebooking>(body);
            var b = Booking(a, r.BookingLogID);
            var s = Scheduled(b, r.OldBookingDateID, r.OldBookingTimeslotID);
            BeforeTheDay(s);
            var moved = store.Slot(b.AreaID, r.BookingDateID, r.BookingTimeslotID, b.PackageExpiryDate);
            string old = When(s);
            store.Fill(s, moved.BookingTimeslotID);
            store.Log(a, "Rescheduled " + b.ServiceType + " from " + old + " to " + When(s));
            store.Notify(a, "Schedule Changed", "Your " + b.ServiceType + " cleaning moved from " + old + " to " + When(s) + ".");
            return null;
        });
        On("POST", "api/v2/package/schedule", Auth.Bearer, (c, a, body) =>
        {
            var r = Body<AddBookingSchedule>(body);
            var b = Booking(a, r.BookingLogID);
            if (b.Status == "Cancelled" || b.Capacity <= 0)
                throw new BadRequest("error", "No session credits remain in this booking.");
            var s = store.Slot(b.AreaID, r.BookingDateID, r.BookingTimeslotID, b.PackageExpiryDate);
            b.DateTimeslots.Add(s);
            b.Capacity--;
            store.Log(a, "Added a " + b.ServiceType + " schedule on " + When(s));
            return null;
        });

        // The customer's properties
        CustomerProperty Checked(CustomerProperty p)
        {
            store.Area(p.AreaID);
            if (p.IsSpecialAddress == "Y")
                Require(p.BuildingName, "BuildingName", "Please enter the building or village where your property is located.");
            else
                p.BuildingName = (seed.Buildings.Find(x => x.BuildingID == p.BuildingID && x.AreaID == p.AreaID)
                    ?? throw new BadRequest("BuildingID", "Please choose a serviceable building.")).BuildingName;
            Require(p.Unit, "Unit", "Please enter the property unit number.");
            if (p.SqmSize <= 0)
                throw new BadRequest("SqmSize", "Please enter the actual/estimate size in sqm of your property.");
            Require(p.PropertyType, "PropertyType", "Please indicate property type.");
            return p;
        }
        CustomerProperty Own(Account a, int id) =>
            a.Properties.Find(x => x.CustomerPropertyID == id) ?? throw new BadRequest("error", "The property was not found.");
        void Primary(Account a, CustomerProperty p)
        {
            if (a.Properties.Count == 1 || p.IsPrimary == "Y")
                a.Properties.ForEach(x => x.IsPrimary = x == p ? "Y" : "N");
        }
        On("GET", "api/v2/properties", Auth.Bearer, (c, a, body) => a.Properties);
        On("POST", "api/v2/properties", Auth.Bearer, (c, a, body) =>
        {
            var p = Checked(Body<CustomerProperty>(body));
            p.CustomerPropertyID = store.NextID();
            p.IsPrimary ??= "N";
            a.Properties.Add(p);
            Primary(a, p);
            store.Log(a, "Added the property Unit " + p.Unit + ", " + p.BuildingName);
            return null;
        });
        On("PUT", "api/v2/properties", Auth.Bearer, (c, a, body) =>
        {
            var p = Checked(Body<CustomerProperty>(body));
            var old = Own(a, p.CustomerPropertyID);
            if (old.IsPrimary == "Y")
                p.IsPrimary = "Y";
            a.Properties[a.Properties.IndexOf(old)] = p;
            Primary(a, p);
            store.Log(a, "Edited the property Unit " + p.Unit + ", " + p.BuildingName);
            return null;
        });
        On("DELETE", "api/properties/{id:int}", Auth.Bearer, (c, a, body) =>
        {
            var p = Own(a, int.Parse((string)c.Request.RouteValues["id"]));
            a.Properties.Remove(p);
            if (p.IsPrimary == "Y" && a.Properties.Count > 0)
                Primary(a, a.Properties[0]);
            store.Log(a, "Deleted the property Unit " + p.Unit + ", " + p.BuildingName);
            return null;
        });
        On("POST", "api/properties/special", Auth.Bearer, (c, a, body) =>
        {
            var p = Body<SpecialProperty>(body);
            var r = Served(p.BuildingVillage, p.Email, a.Customer);
            if (r.IsSpecialAddress == "N")
                store.Feedback.Add(new AreasFeedback { BuildingVillage = p.BuildingVillage, Email = p.Email, Firstname = a.Customer.Firstname, Lastname = a.Customer.Lastname });
            return r;
        });

        // The customer's profile, notifications and activity logs
        On("GET", "api/customers", Auth.Bearer, (c, a, body) =>
        {
            a.Customer.DisplayImage = $"{c.Request.Scheme}://{c.Request.Host}/api/customers/{a.Customer.CustomerID}/image";
            return a.Customer;
        });
        On("PUT", "api/customers", Auth.Bearer, (c, a, body) =>
        {
            var n = Body<Customer>(body);
            Require(n.Firstname, "Firstname", "Please enter your first name.");
            Require(n.Lastname, "Lastname", "Please enter your last name.");
            Require(n.Username, "Username", "Please enter a username.");
            Require(n.ContactNumber, "ContactNumber", "Please enter your contact number.");
            var other = store.FindAccount(n.Username);
            if (other != null && other != a)
                throw new BadRequest("Username", "The username is already taken.");
            var m = a.Customer;
            (m.Firstname, m.Lastname, m.Username, m.Gender, m.Birthdate, m.Nationality, m.DialingCode, m.ContactNumber) =
                (n.Firstname, n.Lastname, n.Username, n.Gender, n.Birthdate, n.Nationality, n.DialingCode, n.ContactNumber);
            store.Log(a, "Profile updated");
            return null;
        });
        On("POST", "api/customers/image", Auth.Bearer, (c, a, body) =>
        {
            var file = (c.Request.HasFormContentType ? c.Request.Form.Files["file"] : null) ?? throw new BadRequest("file", "Please choose a photo.");
            using var bytes = new MemoryStream();
            file.CopyTo(bytes);
            if (bytes.Length == 0)
                throw new BadRequest("file", "The photo is empty.");
            a.Image = bytes.ToArray();
            a.ImageType = string.IsNullOrEmpty(file.ContentType) || file.ContentType == "application/octet-stream" ? "image/jpeg" : file.ContentType;
            store.Log(a, "Profile photo changed");
            return null;
        });
        On("GET", "api/customers/{id:int}/image", Auth.None, (c, _, body) =>
        {
            var a = seed.Accounts.Find(x => x.Customer.CustomerID == int.Parse((string)c.Request.RouteValues["id"]));
            return a == null ? Results.NotFound()
                : a.Image != null ? Results.Bytes(a.Image, a.ImageType) : Results.Bytes(Convert.FromBase64String(seed.DefaultImage), "image/png");
        });
        On("DELETE", "api/customers", Auth.Bearer, (c, a, body) =>
        {
            seed.Accounts.Remove(a);
            foreach (var key in store.Bearers.Where(x => x.Value == a).Select(x => x.Key).ToList())
                store.Bearers.Remove(key);
            return null;
        });
        On("GET", "api/customers/notifications", Auth.Bearer, (c, a, body) => a.Notifications.OrderByDescending(n => n.DateReceived));
        MobileNotificationLog Notification(HttpContext c, Account a) =>
            a.Notifications.Find(n => n.MobileNotificationLogID == int.Parse((string)c.Request.RouteValues["id"]))
            ?? throw new BadRequest("error", "The notification was not found.");
        On("PUT", "api/customers/notifications/{id:int}", Auth.Bearer, (c, a, body) => { Notification(c, a).IsRead = true; return null; });
        On("DELETE", "api/customers/notifications/{id:int}", Auth.Bearer, (c, a, body) => { a.Notifications.Remove(Notification(c, a)); return null; });
        On("GET", "api/customers/activitylogs", Auth.Bearer, (c, a, body) => a.ActivityLogs.OrderByDescending(l => l.DateUpdated).ThenByDescending(l => l.ActivityLogID));
    }
}
