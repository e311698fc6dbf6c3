/*
 * Collects the address, size and type of a property in an area, checks each field, and sends them
 * as a new customer property. The constructor takes the area ID and building name from the passed
 * CustomerProperty and the type list from AddPropertyViewModel.PropertyTypes; the other fields
 * come from bindings, and each setter raises PropertyChanged. ValidateSpecialCodeCommand runs
 * ValidateSpecialCode, which stops at the first missing or invalid field. It then sets IsBusy
 * while PropertiesAPI.AddCustomerProperty runs. IsBusy both blocks a second send and disables the
 * command through ChangeCanExecute, and a successful save trims the navigation stack and pops
 * back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DALSATRA.Helpers;
using DALSATRA.Model;
using DALSATRA.Services;
using Xamarin.Forms;

namespace DALSATRA.ViewModel
{
    public class AddSpecialPropertyViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Used only after a successful save, to remove pages from the stack and pop back.
        /// </summary>
        readonly INavigation Navigation;

        public AddSpecialPropertyViewModel(INavigation oNavigation, CustomerProperty oCustomerProperty)
        {
            Navigation = oNavigation;
            // Assigns the list reference held by AddPropertyViewModel.PropertyTypes, so
            // PropertyTypeIndex positions refer to that same list.
            ListPropertyType = AddPropertyViewModel.PropertyTypes;
            AreaID = oCustomerProperty.AreaID;
            BuildingName = oCustomerProperty.BuildingName;
            // The can-execute predicate reads IsBusy, but the command re-checks it only when
            // ChangeCanExecute is called, as the IsBusy setter does.
            ValidateSpecialCodeCommand = new Command(async () => {
                await ValidateSpecialCode();
            }, () => {
                return !IsBusy;
            });
        }

        public Command ValidateSpecialCodeCommand { get; }

        public List<String> ListPropertyType { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters pass their names as literals, so each literal must match its property name
        /// or bound views will not refresh.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        bool _isBusy = false;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
                // Without this call a bound button would keep its old enabled state, because the
                // command does not re-check its predicate by itself.
                ValidateSpecialCodeCommand.ChangeCanExecute();
            }
        }        

        int _areaID;
        public int AreaID
        {
            get { return _areaID; }
            set { _areaID = value; OnPropertyChanged("AreaID"); }
        }

        string _buildingName;
        public string BuildingName
        {
            get { return _buildingName; }
            set { _buildingName = value; OnPropertyChanged("BuildingName"); }
        }

        string _unit;
        public string Unit
        {
            get { return _unit; }
            set { _unit = value; OnPropertyChanged("Unit"); }
        }

        string _streetAddress;
        public string StreetAddress
        {
            get { return _streetAddress; }
            set { _streetAddress = value; OnPropertyChanged("StreetAddress"); }
        }

        string _barangay;
        public string Barangay
        {
            get { return _barangay; }
            set { _barangay = value; OnPropertyChanged("Barangay"); }
        }

        string _city;
        public string City
        {
            get { return _city; }
            set { _city = value; OnPropertyChanged("City"); }
        }

        string _zipCode;
        public string ZipCode
        {
            get { return _zipCode; }
            set { _zipCode = value; OnPropertyChanged("ZipCode"); }
        }

        /// <summary>
        /// The size is kept as text so the entry can hold anything; it is parsed only in
        /// ValidateSpecialCode.
        /// </summary>
        string _sqmSize;
        public string SqmSize
        {
            get { return _sqmSize; }
            set
            {
                _sqmSize = value;
                OnPropertyChanged("SqmSize");
            }
        }

        /// <summary>
        /// The field starts at -1 (nothing picked), so picking the first type is a change too.
        /// </summary>
        int _propertyTypeIndex = -1;
        public int PropertyTypeIndex
        {
            get { return _propertyTypeIndex; }
            set
            {
                // The equality check stops a repeated set to the same index from raising events
                // again. The value must be a valid index into ListPropertyType or the lookup
                // throws; for example, index 2 sets PropertyType to the third entry.
                if (_propertyTypeIndex != value)
                {
                    _propertyTypeIndex = value;
                    OnPropertyChanged("PropertyTypeIndex");
                    PropertyType = ListPropertyType[_propertyTypeIndex];
                }
            }
        }

        string _propertyType;
        public string PropertyType
        {
            get { return _propertyType; }
            set { _propertyType = value; OnPropertyChanged("PropertyType"); }
        }

        /// <summary>
        /// Each field is checked in screen order, and the first empty one (never typed in, or
        /// cleared) shows its alert and stops the send.
        /// </summary>
        async Task ValidateSpecialCode()
        {
            // Checks read the backing fields; each alert is awaited, so the method returns only
            // after the user dismisses it.
            if (String.IsNullOrEmpty(_buildingName))
            {
                await Application.Current.MainPage.DisplayAlert("Building Address Required",
                    "Please enter the building or village where your property is located.",
                    "OK");
                return;
            }
            if (String.IsNullOrEmpty(_unit))
            {
                await Application.Current.MainPage.DisplayAlert("Unit / House Number Required",
                    "Please enter the property unit number.",
                    "OK");
                return;
            }
            if (String.IsNullOrEmpty(_streetAddress))
            {
                await Application.Current.MainPage.DisplayAlert("Street Required",
                    "Please enter the street address.",
                    "OK");
                return;
            }
            if (String.IsNullOrEmpty(_barangay))
            {
                await Application.Current.MainPage.DisplayAlert("Barangay Required",
                    "Please enter the barangay where your property is located.",
                    "OK");
                return;
            }
            if (String.IsNullOrEmpty(_city))
            {
                await Application.Current.MainPage.DisplayAlert("City Required",
                    "Please enter the city where your property is located.",
                    "OK");
                return;
            }
            if (String.IsNullOrEmpty(_zipCode))
            {
                await Application.Current.MainPage.DisplayAlert("Zip Code Required",
                    "Please enter the zip code of where your property is located.",
                    "OK");
                return;
            }
            if (String.IsNullOrEmpty(_sqmSize))
            {
                await Application.Current.MainPage.DisplayAlert("Property Size Required",
                    "Please enter the actual/estimate size in sqm of your property.",
                    "OK");
                return;
            }
            // A size that is not a number, or a numeric zero such as "0" or "0.00", gets the same
            // alert as an empty size.
            if (!Decimal.TryParse(_sqmSize, out decimal sqmSize) || sqmSize == 0)
            {
                await Application.Current.MainPage.DisplayAlert("Property Size Required",
                    "Please enter the actual/estimate size in sqm of your property.",
                    "OK");
                return;
            }
            if (String.IsNullOrEmpty(_propertyType))
            {
                await Application.Current.MainPage.DisplayAlert("Property Type Required",
                    "Please indicate property type.",
                    "OK");
                return;
            }
            // This guard runs after validation, so a second tap during a send still goes through
            // the checks but returns here before building a second request.
            if (IsBusy)
                return;

            IsBusy = true;

            // Convert.ToDecimal parses the same text that TryParse accepted above, with the same
            // current culture, so "45.5" becomes 45.5m. Every property added here has
            // IsSpecialAddress "Y" and IsPrimary "N".
            var aCustomerProperty = new CustomerProperty
            {
                AreaID = _areaID,
                BuildingName = _buildingName,
                Unit = _unit,
                StreetAddress = _streetAddress,
                Barangay = _barangay,
                City = _city,
                ZipCode = _zipCode, 
                SqmSize = Convert.ToDecimal(_sqmSize),
                PropertyType = _propertyType,
                IsSpecialAddress = "Y",
                IsPrimary = "N"
            };

            try
            {
                // When offline, no request is made and only a notice is shown; IsBusy is still
                // reset at the end.
                if (Utilities.IsConnected())
                {
                    // A false result shows nothing and leaves the page open for another try.
                    if (await PropertiesAPI.AddCustomerProperty(aCustomerProperty))
                    {
                        await Application.Current.MainPage.DisplayAlert("Property", "You have successfully added your property.", "OK");

                        // Each call removes whatever page sits at index 2 at that moment, so the
                        // three calls drop what were the third, fourth and fifth pages. PopAsync
                        // then removes the current page. With six pages, for example, pages 2–4 go
                        // and the pop leaves pages 0 and 1.
                        Navigation.RemovePage(Navigation.NavigationStack[2]);
                        Navigation.RemovePage(Navigation.NavigationStack[2]);
                        Navigation.RemovePage(Navigation.NavigationStack[2]);

                        await Navigation.PopAsync(true);
                    }
                }
                else
                {
                    await Utilities.Notify("Notice", "No Internet Connection!", false);
                }
            }
            catch (TaskCanceledException)
            {
                // The catch blocks queue their alerts on the main thread without awaiting them, so
                // IsBusy is reset below before the user closes the alert.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert("Info", "Could not connect to DALSATRA server. Please try again later.", "OK");
                });
            }
            catch (UnauthorizedLoginException ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert("Info", ex.Message ?? "", "OK");
                    // The session is cleared only when the exception sets IsUnauthorized;
                    // otherwise only its message is shown.
                    if (ex.IsUnauthorized)
                    {
                        Utilities.DisposeSession();
                    }
                });
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert("Info", ex.Message ?? "", "OK");
                });
            }

            // Reached after success, a false result, offline, and every caught exception, so the
            // command is always enabled again.
            IsBusy = false;
        }
    }
}
