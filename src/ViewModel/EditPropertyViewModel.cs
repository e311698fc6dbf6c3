/*
 * Edits one saved customer property on top of the add-property form. The constructor copies the
 * property's values into the form fields, and the view stays read-only until EditModeCommand sets
 * IsEditMode. Saving validates through the inherited IsValid, builds a CustomerProperty by
 * extending the base NewCustomerProperty, and sends it through PropertiesAPI. Deleting asks the
 * user to confirm and then pops the page. All three commands come from the inherited BusyCommand,
 * and the network calls go through the inherited Send.
 */
using System;
using System.Threading.Tasks;
using DALSATRA.Model;
using DALSATRA.Services;
using Xamarin.Forms;

namespace DALSATRA.ViewModel
{
    /// <summary>
    /// Shows a property, and in edit mode saves its changes, the billing address switch included;
    /// DELETE asks first.
    /// </summary>
    public class EditPropertyViewModel : AddPropertyViewModel
    {
        /// <summary>
        /// The property as passed in. Its ID and IsSpecialAddress are read again on each save,
        /// while the editable values live in the form fields.
        /// </summary>
        readonly CustomerProperty CustomerProperty;

        public EditPropertyViewModel(CustomerProperty oCustomerProperty, INavigation oNavigation) : base(oNavigation)
        {
            CustomerProperty = oCustomerProperty;

            EditModeCommand = BusyCommand(() => {
                IsEditMode = true;
                return Task.CompletedTask;
            });
            SavePropertyCommand = BusyCommand(SaveCustomerProperty);
            DeletePropertyCommand = BusyCommand(DeleteCustomerProperty);

            _areaID = oCustomerProperty.AreaID;
            _buildingID = oCustomerProperty.BuildingID;
            BuildingName = oCustomerProperty.BuildingName;
            Unit = oCustomerProperty.Unit;
            StreetAddress = oCustomerProperty.StreetAddress;
            Barangay = oCustomerProperty.Barangay;
            City = oCustomerProperty.City;
            ZipCode = oCustomerProperty.ZipCode;
            // Formatted with no decimals for the text field, so a stored 45.6 shows as 46.
            SqmSize = oCustomerProperty.SqmSize.ToString("0");
            PropertyType = oCustomerProperty.PropertyType;
            // List.IndexOf gives -1 when the stored type is not in ListPropertyType.
            PropertyTypeIndex = ListPropertyType.IndexOf(oCustomerProperty.PropertyType);
            // Only "Y" reads as the billing address; any other value, null included, reads as off.
            // NewCustomerProperty writes the switch back as "Y" or "N".
            IsPrimaryToggle = oCustomerProperty.IsPrimary == "Y";
            ShowPrimaryToggleInEdit = !IsPrimaryToggle;
        }

        public Command EditModeCommand { get; }

        public Command SavePropertyCommand { get; }

        public Command DeletePropertyCommand { get; }

        bool _isEditMode = false;
        public bool IsEditMode
        {
            get { return _isEditMode; }
            set
            {
                _isEditMode = value;
                OnPropertyChanged("IsEditMode");
                OnPropertyChanged("IsViewMode");
            }
        }

        public bool IsViewMode => !_isEditMode;

        bool _isPrimaryToggle;
        public bool IsPrimaryToggle
        {
            get { return _isPrimaryToggle; }
            set { _isPrimaryToggle = value; OnPropertyChanged("IsPrimaryToggle"); }
        }

        /// <summary>
        /// The billing address can be moved to another property, not switched off, so the switch
        /// shows only on a property that is not the billing address.
        /// </summary>
        bool _showPrimaryToggleInEdit;
        public bool ShowPrimaryToggleInEdit
        {
            get { return _showPrimaryToggleInEdit; }
            set { _showPrimaryToggleInEdit = value; OnPropertyChanged("ShowPrimaryToggleInEdit"); }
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

        protected override CustomerProperty NewCustomerProperty()
        {
            var oCustomerProperty = base.NewCustomerProperty();
            // The base builds the shared fields, and this keeps the existing ID so
            // EditCustomerProperty targets this property.
            oCustomerProperty.CustomerPropertyID = CustomerProperty.CustomerPropertyID;
            oCustomerProperty.StreetAddress = _streetAddress;
            oCustomerProperty.Barangay = _barangay;
            oCustomerProperty.City = _city;
            oCustomerProperty.ZipCode = _zipCode;
            // The special-address flag is not editable here, so the original value is sent back
            // unchanged.
            oCustomerProperty.IsSpecialAddress = CustomerProperty.IsSpecialAddress;
            oCustomerProperty.IsPrimary = _isPrimaryToggle ? "Y" : "N";
            return oCustomerProperty;
        }

        async Task SaveCustomerProperty()
        {
            if (!await IsValid())
                return;

            await Send(async () => {
                if (await PropertiesAPI.EditCustomerProperty(NewCustomerProperty()))
                {
                    await Application.Current.MainPage.DisplayAlert("Property", "You have successfully updated your property.", "OK");
                    // A property just made the billing address hides its switch after a successful
                    // save. If the API returns false, the page stays in edit mode with the typed
                    // values kept.
                    ShowPrimaryToggleInEdit = !_isPrimaryToggle;
                    IsEditMode = false;
                }
            });
        }

        async Task DeleteCustomerProperty()
        {
            // The confirmation comes before Send, so declining makes no server call.
            if (!await Application.Current.MainPage.DisplayAlert("Delete Property", "Are you sure you want to delete this property?", "YES", "NO"))
                return;

            await Send(async () => {
                if (await PropertiesAPI.DeleteCustomerProperty(CustomerProperty.CustomerPropertyID))
                {
                    await Application.Current.MainPage.DisplayAlert("Property", "You have successfully deleted your property.", "OK");
                    // The page pops only after the server confirms the delete, which returns the
                    // user to the previous page.
                    await Navigation.PopAsync(true);
                }
            });
        }
    }
}
