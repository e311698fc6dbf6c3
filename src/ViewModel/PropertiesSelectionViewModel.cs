/*
 * Loads the customer's properties into CustomerPropertyList and sends a tapped property either
 * back to the booking flow or to an edit page. The constructor runs the refresh command at once,
 * and IsInitial is cleared when that load ends. Assigning SelectedCustomerProperty starts
 * OpenCustomerProperty without awaiting it. That method reads IsFromBooking and IsComplete at the
 * moment of the tap, so both must already describe the tapped property. IsBusy disables both
 * commands while a load runs.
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
    /// <summary>
    /// Lists the customer's properties. Opened for booking, a complete property tapped is handed
    /// back through SelectedCustomerProperty and the page closes; otherwise the tap opens the
    /// property's edit page.
    /// </summary>
    public class PropertiesSelectionViewModel : INotifyPropertyChanged
    {
        readonly INavigation Navigation;

        public PropertiesSelectionViewModel(INavigation oNavigation)
        {
            Navigation = oNavigation;

            NavigateAddPropertyCommand = new Command(async () => {
                await Navigation.PushAsync(new AddProperty(), true);
            }, () => {
                return !IsBusy;
            });

            RefreshCustomerPropertiesCommand = new Command(async () => {
                await RefreshCustomerProperties();
            }, () => {
                return !IsBusy;
            });

            // Execute starts the async lambda without awaiting it, so the constructor returns
            // while the first load is still running.
            RefreshCustomerPropertiesCommand.Execute(null);
        }

        public Command NavigateAddPropertyCommand { get; }

        public Command RefreshCustomerPropertiesCommand { get; }

        public string PlusIcon { get; set; } = "ic_add_white_24dp.png";

        public event PropertyChangedEventHandler PropertyChanged;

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
                NavigateAddPropertyCommand.ChangeCanExecute();
                RefreshCustomerPropertiesCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// True until the first load ends, so the page's first OnAppearing does not load again.
        /// </summary>
        public bool IsInitial { get; set; } = true;

        /// <summary>
        /// Nothing here sets this value. OpenCustomerProperty reads it when a property is tapped,
        /// so it has to match that property by then.
        /// </summary>
        public bool IsComplete { get; set; }

        bool _isFromBooking;
        public bool IsFromBooking
        {
            get { return _isFromBooking; }
            set
            {
                _isFromBooking = value;
                // Changing the flag also sets the page title through HeaderTitle's setter; the
                // flag itself raises no change.
                HeaderTitle = _isFromBooking ? "Select Property" : "My Properties";
            }
        }

        string _headerTitle = "My Properties";
        public string HeaderTitle
        {
            get { return _headerTitle; }
            set { _headerTitle = value; OnPropertyChanged("HeaderTitle"); }
        }

        List<CustomerProperty> _customerPropertyList = new List<CustomerProperty>();
        public List<CustomerProperty> CustomerPropertyList
        {
            get { return _customerPropertyList; }
            // The list is replaced as a whole, so bindings refresh through this property-change
            // notification rather than through collection events.
            set { _customerPropertyList = value; OnPropertyChanged("CustomerPropertyList"); }
        }

        CustomerProperty _selectedCustomerProperty;
        public CustomerProperty SelectedCustomerProperty
        {
            get { return _selectedCustomerProperty; }
            set
            {
                _selectedCustomerProperty = value;
                OnPropertyChanged("SelectedCustomerProperty");
                // Every assignment starts navigation, even one that repeats the current property.
                // The discarded task lets the setter return before the navigation ends.
                _ = OpenCustomerProperty();
            }
        }

        /// <summary>
        /// A property without a size is opened for editing even when booking, as booking takes
        /// only a complete one.
        /// </summary>
        async Task OpenCustomerProperty()
        {
            // Booking with a complete property pops back and leaves the choice in
            // SelectedCustomerProperty. Otherwise IsSpecialAddress "Y" opens the special edit
            // page, and any other value, null included, opens the standard one.
            if (IsFromBooking && IsComplete)
                await Navigation.PopAsync(true);
            else if (_selectedCustomerProperty.IsSpecialAddress == "Y")
                await Navigation.PushAsync(new EditSpecialPropertyPage(_selectedCustomerProperty), true);
            else
                await Navigation.PushAsync(new EditProperty(_selectedCustomerProperty), true);
        }

        async Task RefreshCustomerProperties()
        {
            // Stops a second load while one is running, such as an OnAppearing refresh during the
            // constructor's load.
            if (IsBusy)
                return;

            IsBusy = true;

            await Utilities.CallServer(async () =>
            {
                // The list is replaced only inside this delegate; if no new list is assigned, the
                // previous contents stay.
                CustomerPropertyList = await PropertiesAPI.GetCustomerProperties();
            });

            // Cleared whether or not the load produced a list, so later appearances of the page
            // reload it.
            IsInitial = false;
            IsBusy = false;
        }
    }
}
