/*
 * End-to-end checks of booking a cleaning, run like the account tests: a fresh phone per test,
 * command lines fed through Use, and assertions on the screen text it returns. Small helpers build
 * the commands: Cmds flattens the shared step arrays and single steps into one list, Slot picks a
 * day in the schedule form, and Days lists candidate dates so that no test depends on a Sunday.
 * The checks cover the price with and without a promo, the booking summary handed to the browser,
 * a phone set to German, changes to the seeded booking, and the Add button once the credits run
 * out.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DALSATRA.Helpers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DALSATRA.Tests
{
    /// <summary>Book a cleaning from the Dashboard form, my bookings.</summary>
    public class BookingTests
    {
        static readonly string[] SignIn = { "1 maria", "2 Clean@123", "3" };
        /// <summary>
        /// Tomorrow through twenty days ahead with Sundays dropped, so the indexes shift: if today
        /// is Saturday, Days[0] is Monday and Days[4] is Friday.
        /// </summary>
        static readonly DateTime[] Days = Enumerable.Range(1, 20).Select(n => DateTime.Today.AddDays(n)).Where(d => d.DayOfWeek != DayOfWeek.Sunday).ToArray();
        static readonly string[] PropertyAndGoClean = { "1", "1 0", "2", "1" };
        static readonly string[] SeededBooking = { "menu", "2 0", "1 0" };

        static string[] Slot(DateTime day) => new[] { "1 " + day.ToString("yyyy-MM-dd"), "3", "0", "4" };

        /// <summary>
        /// Each part must be a string or a string array; any other type fails the (string) cast
        /// with an InvalidCastException.
        /// </summary>
        static string[] Cmds(params object[] parts) => parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray();

        /// <summary>
        /// Formats with the invariant culture, so the month names match the English screen text
        /// even when the phone's language is changed.
        /// </summary>
        static string Shown(DateTime day) => day.ToString("MMMM dd, yyyy", CultureInfo.InvariantCulture);

        [Fact]
        public async Task BookNowWithTwoSchedulesAndPromoOpensTheSummaryThenMyBookings()
        {
            await using var phone = await Phone.Start();

            var screen = phone.Use(Cmds(SignIn, PropertyAndGoClean, "3", "2", Slot(Days[1]), "2", Slot(Days[2]), "3", "4", "1 CLEAN10", "2", "5"));
            Assert.Contains("PHP 1,215.00", screen); // 45 sqm x 30 less CLEAN10's 10%, the back end's figure
            Assert.Contains("== BookingLogsPage", Phone.Last(screen));
            // The summary travels as the URL-escaped guid parameter of the address the browser
            // opens; unescaping it and passing it through Utilities.Decrypt gives back JSON
            // holding the package, the promo and both schedules.
            var summary = JObject.Parse(Utilities.Decrypt(Uri.UnescapeDataString(Regex.Match(screen, @"browser opens \S+\?guid=(\S+)").Groups[1].Value)));
            Assert.Equal("GC4", (string)summary["PackageCode"]);
            Assert.Equal("CLEAN10", (string)summary["PromoCode"]);
            Assert.Equal(2, summary["BookingDateTimeslot"].Count());
            // Encrypt must reject null with ArgumentNullException rather than encrypt an empty
            // value.
            Assert.Throws<ArgumentNullException>(() => Utilities.Encrypt(null));
        }

        [Fact]
        public async Task BookableDatesLoadOnAPhoneInAnotherLanguage()
        {
            await using var phone = await Phone.Start();
            // Only the phone's locale changes; both the new-booking form and the seeded booking's
            // schedule must still list Days[1] as yyyy-MM-dd.
            phone.Language = "de_DE.UTF-8";

            var day = Days[1].ToString("yyyy-MM-dd");
            Assert.Contains(day, Phone.Last(phone.Use(Cmds(SignIn, PropertyAndGoClean, "3", "2"))));
            Assert.Contains(day, Phone.Last(phone.Use(Cmds(SignIn, SeededBooking, "2"))));
        }

        [Fact]
        public async Task SeededBookingCancelRescheduleAndAddShowAfterRefresh()
        {
            await using var phone = await Phone.Start();

            var screen = Phone.Last(phone.Use(Cmds(SignIn, SeededBooking, "1 1", "2", "1", "1 2", "1", Slot(Days[0]), "2", Slot(Days[4]))));
            // The seeded schedule three days ahead at 8 AM must now read Cancelled, the one ten
            // days ahead must be gone, and the two days picked must each show as Scheduled.
            Assert.Contains(Shown(DateTime.Today.AddDays(3)) + " at 8 AM (Cancelled)", screen);
            Assert.DoesNotContain(Shown(DateTime.Today.AddDays(10)), screen);
            Assert.Matches(Shown(Days[0]) + @" at \d+ [AP]M \(Scheduled\)", screen);
            Assert.Matches(Shown(Days[4]) + @" at \d+ [AP]M \(Scheduled\)", screen);
        }

        [Fact]
        public async Task BookNowWithoutScheduleAndAnUnknownPromoAreRefused()
        {
            await using var phone = await Phone.Start();

            Assert.Contains("Please select a Booking Schedule.", Phone.Last(phone.Use(Cmds(SignIn, PropertyAndGoClean, "5"))));
            var screen = phone.Use(Cmds(SignIn, PropertyAndGoClean, "3", "2", Slot(Days[1]), "3", "4", "1 NOPE10", "2", "1", "back"));
            Assert.Contains("** Info: The promo code is not valid.", screen);
            screen = Phone.Last(screen);
            Assert.Contains("Redeem Promo", screen);
            // With the promo refused, the price stays at 45 x 30 = 1,350, against 1,215 when
            // CLEAN10 takes its 10% off.
            Assert.Contains("PHP 1,350.00", screen);
        }

        [Fact]
        public async Task AddingTheLastCreditTurnsAddOff()
        {
            await using var phone = await Phone.Start();

            var screen = Phone.Last(phone.Use(Cmds(SignIn, SeededBooking, "2", Slot(Days[4]))));
            // After one more slot is added to the seeded booking, the details must show 0 and the
            // ADD toggle must read off.
            Assert.Contains("Booking Details\n  0\n", screen);
            Assert.Contains("(ADD)   (off)", screen);
        }
    }
}
