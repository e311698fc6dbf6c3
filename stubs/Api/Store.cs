// Stands in for the app's back end (not available here): its state, in memory, seeded from seed.json.
using System.Globalization;
using System.Security.Cryptography;
using DALSATRA.Model;
using Newtonsoft.Json;

namespace DALSATRA.Stubs.Api;

public class Package : GoCleanPackage
{
    public string Service { get; set; }
    public decimal RatePerSqm { get; set; }
}

public class Promo
{
    public string Code { get; set; }
    public decimal Percent { get; set; }
}

public class Account
{
    public string Password { get; set; }
    public Customer Customer { get; set; }
    public List<CustomerProperty> Properties { get; set; } = new();
    public List<BookingLog> Bookings { get; set; } = new();
    public List<MobileNotificationLog> Notifications { get; set; } = new();
    public List<ActivityLog> ActivityLogs { get; set; } = new();
    [JsonIgnore] public byte[] Image;
    [JsonIgnore] public string ImageType;
}

public class Seed
{
    public string ApiToken { get; set; }
    public int DaysAhead { get; set; }
    public List<DayOfWeek> ClosedDays { get; set; }
    public List<BookingTimeslot> Timeslots { get; set; }
    public int TeamsPerTimeslot { get; set; }
    public string DefaultImage { get; set; }
    public List<ServiceableArea> Areas { get; set; }
    public List<Building> Buildings { get; set; }
    public List<Building> SpecialPlaces { get; set; }
    public List<Package> Packages { get; set; }
    public List<Promo> Promos { get; set; }
    public List<Account> Accounts { get; set; }
}

/// <summary>A number where the seed holds a date means that many days from today.</summary>
class RelativeDateConverter : JsonConverter
{
    public override bool CanConvert(Type t) => t == typeof(DateTime) || t == typeof(DateTime?);
    public override bool CanWrite => false;
    public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s) =>
        r.TokenType == JsonToken.Null ? null
        : r.TokenType == JsonToken.Integer || r.TokenType == JsonToken.Float ? DateTime.Now.AddDays(Convert.ToDouble(r.Value))
        : Convert.ToDateTime(r.Value, CultureInfo.InvariantCulture);
    public override void WriteJson(JsonWriter w, object v, JsonSerializer s) => throw new NotSupportedException();
}

public class BadRequest : Exception
{
    public string Key { get; }
    public BadRequest(string key, string message) : base(message) { Key = key; }
}

public class Store
{
    // A date's ID is 100 + its days from today; a timeslot's ID is its date's ID * 10 + its number.
    const int DayZero = 100;
    public readonly Seed Seed;
    public readonly Dictionary<string, Account> Bearers = new();
    public readonly List<AreasFeedback> Feedback = new();
    int _lastID;

    public Store(string seedJson)
    {
        Seed = JsonConvert.DeserializeObject<Seed>(seedJson, new RelativeDateConverter());
        foreach (var a in Seed.Accounts)
        {
            _lastID = new[] { _lastID, a.Customer.CustomerID }.Concat(a.Properties.Select(p => p.CustomerPropertyID))
                .Concat(a.Bookings.Select(b => b.BookingLogID)).Concat(a.Notifications.Select(n => n.MobileNotificationLogID))
                .Concat(a.ActivityLogs.Select(l => l.ActivityLogID)).Max();
            foreach (var s in a.Bookings.SelectMany(b => b.DateTimeslots))
                Fill(s, s.BookingTimeslotID);
        }
    }

    public int NextID() => ++_lastID;

    public static string NewBearer() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24));

    public void Log(Account a, string description) =>
        a.ActivityLogs.Add(new ActivityLog { ActivityLogID = NextID(), Description = description, DateUpdated = DateTime.Now });

    public void Notify(Account a, string header, string message) =>
        a.Notifications.Add(new MobileNotificationLog { MobileNotificationLogID = NextID(), Header = header, Message = message, DateReceived = DateTime.Now });

    public ServiceableArea Area(int areaID) =>
        Seed.Areas.Find(x => x.AreaID == areaID) ?? throw new BadRequest("AreaID", "The area is not serviceable.");

    public Package Package(string code) =>
        Seed.Packages.Find(p => string.Equals(p.PackageCode, code, StringComparison.OrdinalIgnoreCase))
        ?? throw new BadRequest("error", "The package is not available.");

    /// <summary>The place a "Building / Village" names among the buildings and special places served.</summary>
    public Building ServedPlace(string name) =>
        Seed.Buildings.Concat(Seed.SpecialPlaces).FirstOrDefault(b => string.Equals(b.BuildingName.Trim(), name?.Trim(), StringComparison.OrdinalIgnoreCase));

    public static DateTime DateOf(int bookingDateID) => DateTime.Today.AddDays(bookingDateID - DayZero);

    /// <summary>The timeslots of a date that is bookable (from tomorrow, open, within the coming weeks).</summary>
    public List<BookingTimeslot> TimeslotsOf(DateTime date)
    {
        int days = (date.Date - DateTime.Today).Days;
        if (days < 1 || days > Seed.DaysAhead || Seed.ClosedDays.Contains(date.DayOfWeek))
            return new List<BookingTimeslot>();
        int dateID = DayZero + days;
        return Seed.Timeslots.Select((t, i) => new BookingTimeslot { BookingTimeslotID = dateID * 10 + i + 1, TimeFrom = t.TimeFrom, TimeTo = t.TimeTo }).ToList();
    }

    /// <summary>Sets a schedule's date and times from its timeslot ID; the template holds them for any day.</summary>
    public void Fill(BookingSchedule s, int timeslotID)
    {
        int i = timeslotID % 10 - 1;
        if (i < 0 || i >= Seed.Timeslots.Count)
            throw new BadRequest("BookingTimeslotID", "The timeslot does not exist.");
        s.BookingDateID = timeslotID / 10;
        s.BookingTimeslotID = timeslotID;
        s.BookingDate = DateOf(s.BookingDateID);
        s.TimeFrom = Seed.Timeslots[i].TimeFrom;
        s.TimeTo = Seed.Timeslots[i].TimeTo;
    }

    public bool IsFree(int areaID, int timeslotID) =>
        Seed.Accounts.SelectMany(a => a.Bookings).Where(b => b.AreaID == areaID)
            .SelectMany(b => b.DateTimeslots).Count(s => s.BookingTimeslotID == timeslotID && s.Status == "Scheduled") < Seed.TeamsPerTimeslot;

    /// <summary>The bookable dates between two days with the timeslots still free in the area.</summary>
    public List<BookingDate> BookableDates(int areaID, DateTime from, DateTime to)
    {
        var dates = new List<BookingDate>();
        for (var d = from.Date; d <= to.Date && d <= DateTime.Today.AddDays(Seed.DaysAhead); d = d.AddDays(1))
        {
            var slots = TimeslotsOf(d).Where(t => IsFree(areaID, t.BookingTimeslotID)).ToList();
            if (slots.Count > 0)
                dates.Add(new BookingDate { BookingDateID = DayZero + (d - DateTime.Today).Days, Date = d, Timeslots = slots });
        }
        return dates;
    }

    /// <summary>Checks that the date and timeslot are offered and free in the area, and not after the package's expiry.</summary>
    public BookingSchedule Slot(int areaID, int dateID, int timeslotID, DateTime? expiry = null)
    {
        if (timeslotID / 10 != dateID || !TimeslotsOf(DateOf(dateID)).Any(t => t.BookingTimeslotID == timeslotID))
            throw new BadRequest("error", "The chosen date and time cannot be booked.");
        if (expiry != null && DateOf(dateID) > expiry.Value.Date)
            throw new BadRequest("error", "The chosen date is after the package's credits expire.");
        if (!IsFree(areaID, timeslotID))
            throw new BadRequest("error", "The chosen time is already fully booked. Please choose another.");
        var s = new BookingSchedule { Status = "Scheduled" };
        Fill(s, timeslotID);
        return s;
    }

    public Account FindAccount(string login) =>
        Seed.Accounts.Find(a => string.Equals(a.Customer.Username, login, StringComparison.OrdinalIgnoreCase)
            || string.Equals(a.Customer.Email, login, StringComparison.OrdinalIgnoreCase));
}
