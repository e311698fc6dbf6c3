using DALSATRA.Model;
using Xamarin.Forms;

namespace DALSATRA.ViewModel
{
    /// <summary>
    /// Edits a special-address property: the building or village is typed, and the street,
    /// barangay, city and zip code are required too.
    /// </summary>
    public class EditSpecialPropertyViewModel : EditPropertyViewModel
    {
        public EditSpecialPropertyViewModel(CustomerProperty oCustomerProperty, INavigation oNavigation) : base(oCustomerProperty, oNavigation)
        {
        }

        protected override string[][] RequiredFields => new[] {
            new[] { BuildingName, "Building Address Required", "Please enter the building or village where your property is located." },
            new[] { Unit, "Unit / House Number Required", "Please enter the property unit number." },
            new[] { StreetAddress, "Street Required", "Please enter the street address." },
            new[] { Barangay, "Barangay Required", "Please enter the barangay where your property is located." },
            new[] { City, "City Required", "Please enter the city where your property is located." },
            new[] { ZipCode, "Zip Code Required", "Please enter the zip code of where your property is located." }
        };
    }
}
