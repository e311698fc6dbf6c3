/*
 * End-to-end checks of the account screens, each run on a fresh phone from Phone.Start that the
 * await using disposes when the test ends. A test feeds Use a list of command lines and asserts on
 * the screen text it returns, with Phone.Last picking out the latest screen where only the outcome
 * counts. The tests cover sign-in and sign-out, the forgot-password email check, sign-up with its
 * username and password rules, and the other-area feedback path. The sign-up test then signs in as
 * the new customer, which proves the account was kept.
 */
using System.Threading.Tasks;
using Xunit;

namespace DALSATRA.Tests
{
    /// <summary>Sign in and out, forgot password, sign up.</summary>
    public class AccountTests
    {
        /// <summary>
        /// The sign-in steps that the first test proves reach DashboardDetail; the other tests
        /// reuse them wherever they need to start signed in.
        /// </summary>
        static readonly string[] SignIn = { "1 maria", "2 Clean@123", "3" };

        [Fact]
        public async Task SignInOpensDashboardAndLogoutReturnsToLogin()
        {
            await using var phone = await Phone.Start();

            var screen = phone.Use(SignIn);
            Assert.Contains("== DashboardDetail", Phone.Last(screen));

            // With keepSession: true, a later Use with no commands must still show Login, so the
            // logout is what stays on screen rather than the dashboard.
            screen = phone.Use(keepSession: true, "menu", "3");
            Assert.Contains("== Login", Phone.Last(screen));
            Assert.Contains("== Login", phone.Use(keepSession: true));
        }

        [Fact]
        public async Task SignInRefusesEmptyFieldsAndWrongPassword()
        {
            await using var phone = await Phone.Start();

            Assert.Contains("Username Required", phone.Use("3"));
            Assert.Contains("Password Required", phone.Use("1 maria", "3"));
            var screen = phone.Use("1 maria", "2 wrong-password", "3");
            Assert.Contains("The user name or password is incorrect.", screen);
            Assert.DoesNotContain("== DashboardDetail", screen);
        }

        [Fact]
        public async Task ForgotPasswordSendsLinkOnlyForKnownEmail()
        {
            await using var phone = await Phone.Start();

            // An unknown address must be refused on the form itself, while a known one gets the
            // reset message and, after one more step, returns to Login.
            Assert.Contains("No account is registered with this email address.", phone.Use("5", "1 nobody@example.com", "2"));
            var screen = phone.Use("5", "1 maria@example.com", "2", "1");
            Assert.Contains("We sent a link to reset your password", screen);
            Assert.Contains("== Login", Phone.Last(screen));
        }

        [Fact]
        public async Task SignUpInABuildingThenSignInAsTheNewCustomer()
        {
            await using var phone = await Phone.Start();

            var screen = phone.Use("4", "1 1", "2 0", "3 Juan", "4 Cruz", "5 juancruz1", "6 juan@example.com",
                "9 9171234567", "12 Secret123", "13 Secret123", "14");
            Assert.Contains("== RegistrationSuccessPage", Phone.Last(screen));

            screen = phone.Use("1 juancruz1", "2 Secret123", "3");
            Assert.Contains("== DashboardDetail", Phone.Last(screen));
        }

        [Fact]
        public async Task SignUpChecksUsernameLengthAndPasswordMatch()
        {
            await using var phone = await Phone.Start();
            string[] form = { "4", "1 1", "2 0", "3 Juan", "4 Cruz", "6 juan@example.com", "9 9171234567" };

            // "juan" has 4 characters, below the 8 to 18 range the message names, while
            // "juancruz1" has 9; the second run differs only in the confirmation, Secret124
            // against Secret123, so no success page may appear.
            var screen = phone.Use(Concat(form, "5 juan", "12 Secret123", "13 Secret123", "14"));
            Assert.Contains("8 to 18", Phone.Last(screen));
            screen = phone.Use(Concat(form, "5 juancruz1", "12 Secret123", "13 Secret124", "14"));
            Assert.DoesNotContain("== RegistrationSuccessPage", screen);
            Assert.Contains("**", Phone.Last(screen));
        }

        [Fact]
        public async Task OtherAreaGoesOnToSignUpOnlyWhereServed()
        {
            await using var phone = await Phone.Start();
            string[] feedback = { "4", "1 2", "2 Ana", "3 Reyes", "4 ana@example.com" };

            // The same feedback form with two place names: Forbes Park must get the not-served
            // message, while Valle Verde must open SignUp with that name carried onto it.
            var screen = phone.Use(Concat(feedback, "1 Forbes Park", "5"));
            Assert.Contains("we do not provide cleaning services in your area", screen);

            screen = phone.Use(Concat(feedback, "1 Valle Verde", "5"));
            Assert.Contains("== SignUp", Phone.Last(screen));
            Assert.Contains("Valle Verde", Phone.Last(screen));
        }

        /// <summary>
        /// Joins a shared prefix and a test's own steps into one array; System.Linq is written out
        /// in full because the file imports only Tasks and Xunit.
        /// </summary>
        static string[] Concat(string[] first, params string[] rest) => System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(first, rest));
    }
}
