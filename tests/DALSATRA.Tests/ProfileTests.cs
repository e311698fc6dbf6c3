/*
 * Drives the signed-in app through notifications, profile editing, account cancellation, menu
 * links, photo upload and activity logs, each test on its own back end from Phone.Start. Every
 * scenario is a command list passed to Phone.Use, which runs the app once, appends quit and
 * returns the whole printed transcript. Assertions check either that transcript or, through
 * Phone.Last, only the final screen. When a test calls Use twice, the second run is a new app
 * process against the same back end, so only what the back end stored carries over, and the saved
 * session is cleared unless keepSession is passed.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using DALSATRA.Helpers;
using Xunit;

namespace DALSATRA.Tests
{
    /// <summary>Notifications, profile, menu links.</summary>
    public class ProfileTests
    {
        /// <summary>
        /// Signs in as maria; each test starts from these three commands.
        /// </summary>
        static readonly string[] SignIn = { "1 maria", "2 Clean@123", "3" };
        /// <summary>
        /// Continues from sign-in into the menu's first entry, the profile screen the editing tests
        /// work on.
        /// </summary>
        static readonly string[] Profile = SignIn.Concat(new[] { "menu", "1" }).ToArray();

        // The toast counts the unread, a read one loses its mark, a deleted one leaves the list.
        [Fact]
        public async Task NotificationsOpenMarkReadAndDelete()
        {
            await using var phone = await Phone.Start();

            // The transcript keeps every screen printed, so the notification text checks below
            // still pass after later commands change the list.
            var screen = phone.Use(SignIn.Concat(new[] { "toast", "1 1", "back", "1 0", "1" }).ToArray());
            Assert.Contains("You have 2 unread notification/s.", screen);
            Assert.Contains("1.1 Unread | Upcoming Cleaning", screen);
            Assert.Contains("Your next cleaning at Salcedo Residences is in 3 days.", screen);
            Assert.Contains("1.1 Upcoming Cleaning |", screen);
            // Last keeps only the text from the final "== " header on, so Promo and Unread, which
            // appeared on earlier screens, must be gone from the list as it ends.
            var last = Phone.Last(screen);
            Assert.Contains("list (2 rows)", last);
            Assert.DoesNotContain("Promo", last);
            Assert.DoesNotContain("Unread", last);
        }

        // A saved first name shows in the menu.
        [Fact]
        public async Task SavedFirstNameShowsInMenu()
        {
            await using var phone = await Phone.Start();

            // After saving, the menu is reopened so its final screen shows the new first name next
            // to the surname Santos.
            var screen = phone.Use(Profile.Concat(new[] { "2 Mariel", "16", "1", "menu" }).ToArray());
            Assert.Contains("You have successfully updated your profile.", screen);
            Assert.Contains("Mariel Santos", Phone.Last(screen));
        }

        // A cancelled account ends on Login and cannot sign in again.
        [Fact]
        public async Task CancelledAccountCannotSignIn()
        {
            await using var phone = await Phone.Start();

            // Cancelling and returning to Login both happen within this one run.
            var screen = phone.Use(Profile.Concat(new[] { "15", "2", "15", "1", "1" }).ToArray());
            Assert.Contains("Your account has been cancelled.", screen);
            Assert.Contains("== Login", Phone.Last(screen));
            // A new run with the session cleared, so the back end itself must reject the cancelled
            // account's credentials.
            screen = phone.Use(SignIn);
            Assert.Contains("The user name or password is incorrect.", screen);
            Assert.DoesNotContain("== DashboardDetail", screen);
        }

        // Terms and FAQ open the browser at Configuration's addresses.
        [Fact]
        public async Task MenuLinksOpenConfiguredAddresses()
        {
            await using var phone = await Phone.Start();

            var screen = phone.Use(SignIn.Concat(new[] { "menu", "4", "5" }).ToArray());
            // The app prints "browser opens" plus the address, so the expected text uses the same
            // Configuration constants the app reads.
            Assert.Contains("browser opens " + Configuration.DALSATRALegalUrl, screen);
            Assert.Contains("browser opens " + Configuration.GESFAQUrl, screen);
        }

        // An empty first name is refused and the stored name stays.
        [Fact]
        public async Task EmptyFirstNameIsRefusedAndNothingSaved()
        {
            await using var phone = await Phone.Start();

            // "2 " gives the first name a blank value; after the refusal the profile is reopened
            // to show the back end still holds Maria.
            var screen = phone.Use(Profile.Concat(new[] { "2 ", "16", "1", "back", "menu", "1" }).ToArray());
            Assert.Contains("Firstname Required", screen);
            Assert.DoesNotContain("successfully updated", screen);
            Assert.Contains("Firstname * = Maria", Phone.Last(screen));
        }

        // A picked photo is uploaded and becomes the profile image.
        [Fact]
        public async Task UploadedPhotoBecomesProfileImage()
        {
            await using var phone = await Phone.Start();
            var dir = Directory.CreateTempSubdirectory().FullName;
            var path = Path.Combine(dir, "me.png");
            // Arbitrary content; the exact bytes are compared after the upload, so any change to
            // the file on the way shows up.
            byte[] bytes = { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
            File.WriteAllBytes(path, bytes);

            // The file path is typed as a command right after the photo option.
            var screen = phone.Use(Profile.Concat(new[] { "1", path }).ToArray());
            Assert.Contains("image " + path, Phone.Last(screen));
            using var http = new HttpClient();
            // Reads the image straight from the back end with a separate client, proving the
            // upload reached it and not just the app's screen.
            Assert.Equal(bytes, await http.GetByteArrayAsync(phone.ApiUrl + "api/customers/1/image"));
            Directory.Delete(dir, true);
        }

        // The activity logs list the sign-in first.
        [Fact]
        public async Task ActivityLogsShowSignIn()
        {
            await using var phone = await Phone.Start();

            var screen = phone.Use(Profile.Concat(new[] { "14" }).ToArray());
            Assert.Contains("== ActivityLogsPage", Phone.Last(screen));
            // [^\n]* keeps the match on one row, so whatever columns sit between the row number
            // 1.0 and "Signed in" do not matter.
            Assert.Matches(@"1\.0 [^\n]*\| Signed in", Phone.Last(screen));
        }
    }
}
