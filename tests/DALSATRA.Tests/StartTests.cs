/*
 * Checks where the app opens: Login with no session, DashboardDetail when a session saved by an
 * earlier run is kept, Login with "session expired" when the saved session is refused.
 */
using System.Threading.Tasks;
using Xunit;

namespace DALSATRA.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task StartShowsLoginWithoutSessionAndDashboardWithOne()
        {
            await using var phone = await Phone.Start();

            var first = phone.Use();
            Assert.Contains("== Login", first);

            phone.Use("1 maria", "2 Clean@123", "3");
            // keepSession skips bearer_token=, keeping the session the previous run's sign-in
            // saved.
            var second = phone.Use(keepSession: true);
            Assert.Contains("== DashboardDetail", Phone.Last(second));
        }

        [Fact]
        public async Task SavedBearerTheBackEndRefusesEndsTheSession()
        {
            await using var phone = await Phone.Start();

            // Nobody signed in on this back end, so the session kept from earlier is one it
            // refuses.
            var screen = phone.Use(true, "1");
            Assert.Contains("Your session has expired.", screen);
            Assert.Contains("== Login", Phone.Last(screen));
        }
    }
}
