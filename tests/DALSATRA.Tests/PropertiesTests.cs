/*
 * Covers adding, validating, editing and deleting properties, all starting from a prefix that
 * signs in and opens the properties list from the menu. Then appends a test's own commands to that
 * prefix, so every Use call begins at the same list in a fresh app process. Properties saved in
 * one Use stay in the back end and show up in later Use calls of the same test.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace DALSATRA.Tests
{
    /// <summary>My properties.</summary>
    public class PropertiesTests
    {
        static readonly string[] MyProperties = { "1 maria", "2 Clean@123", "3", "menu", "2 1" };

        /// <summary>
        /// With no arguments this only opens the list, which is how the tests inspect it.
        /// </summary>
        static string[] Then(params string[] commands) => MyProperties.Concat(commands).ToArray();

        [Fact]
        public async Task AddPropertyInABuildingShowsInTheList()
        {
            await using var phone = await Phone.Start();

            // A complete form returns to PropertiesSelection, where the new 8A row shows size 60.
            var screen = phone.Use(Then("2", "2", "1 0", "2 1", "3 8A", "4 60", "6", "0", "7", "1"));
            Assert.Contains("== PropertiesSelection", Phone.Last(screen));
            Assert.Contains("8A | Property Size in Sqm | 60", Phone.Last(screen));
        }

        [Fact]
        public async Task AddPropertyAsksForSizeThenType()
        {
            await using var phone = await Phone.Start();
            // Common steps up to unit 8A; each run below submits with one field missing or
            // invalid.
            string[] building = { "2", "2", "1 0", "2 1", "3 8A" };

            Assert.Contains("Property Size Required", Phone.Last(phone.Use(Then(building.Append("7").ToArray()))));
            Assert.Contains("Property Type Required", Phone.Last(phone.Use(Then(building.Concat(new[] { "4 60", "7" }).ToArray()))));
            // With a type picked, a non-numeric size "abc" is reported as a missing size.
            Assert.Contains("Property Size Required", Phone.Last(phone.Use(Then(building.Concat(new[] { "4 abc", "6", "0", "7" }).ToArray()))));
        }

        [Fact]
        public async Task EditSizeAsBillingAddressThenDelete()
        {
            await using var phone = await Phone.Start();
            // This run only creates the 8A row that the edit and delete steps below work on.
            phone.Use(Then("2", "2", "1 0", "2 1", "3 8A", "4 60", "6", "0", "7", "1"));

            var screen = phone.Use(Then("1 1", "2", "4 75", "7", "8", "1", "back"));
            Assert.Contains("8A | Property Size in Sqm | 75", Phone.Last(screen));

            // Opening delete without confirming leaves a screen marked "**"; the next run confirms
            // with "1", after which the list has one row.
            screen = phone.Use(Then("1 1", "3"));
            Assert.Contains("**", Phone.Last(screen));
            phone.Use(Then("1 1", "3", "1"));
            Assert.Contains("list (1 rows)", Phone.Last(phone.Use(Then())));
        }

        [Fact]
        public async Task OtherAreaPropertyIsValidatedAddedAndListed()
        {
            await using var phone = await Phone.Start();

            var screen = phone.Use(Then("2", "2", "1 2", "1 Valle Verde", "2 maria@example.com", "3",
                "2 7", "3 Acacia St", "4 Santolan", "5 Pasig", "6 1600", "7 120", "9", "1", "10", "1"));
            Assert.Contains("== PropertiesSelection", Phone.Last(screen));
            Assert.Contains("Valle Verde", Phone.Last(screen));

            // Street is left out and size is "abc": the first submit shows "** Street Required" in
            // the transcript, and after the street is filled in the last screen still flags the
            // size.
            screen = phone.Use(Then("2", "2", "1 2", "1 Valle Verde", "2 maria@example.com", "3",
                "2 7", "4 Santolan", "5 Pasig", "6 1600", "7 abc", "9", "1", "10", "1", "3 Acacia St", "10"));
            Assert.Contains("** Street Required", screen);
            Assert.Contains("** Property Size Required", Phone.Last(screen));

            // An unknown village is refused right after the first step, before any address field
            // is asked.
            screen = phone.Use(Then("2", "2", "1 2", "1 Nowhere Village", "2 maria@example.com", "3"));
            Assert.Contains("we do not provide cleaning services in your area", screen);
        }
    }
}
