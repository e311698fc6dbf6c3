/*
 * The building or village name arrives prefilled from the caller, and the customer adds an email.
 * ValidateSpecialPropertyCommand runs ValidateSpecialProperty, which checks both fields, sends a
 * SpecialProperty for the area given at construction, and acts on the registrant that comes back.
 * IsBusy is set around that call and disables the command through CanExecute.
 */
using System;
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
    /// Checks a building or village outside the listed areas, then opens AddSpecialPropertyPage
    /// with what the check returns, or tells the customer the area is not served.
    /// </summary>
    public class ValidateSpecialPropertyViewModel : INotifyPropertyChanged
    {
        readonly INavigation Navigation;
        readonly ServiceableArea ServiceableArea;

        public ValidateSpecialPropertyViewModel(INavigation oNavigation, ServiceableArea serviceableArea, string propertyName)
        {
            Navigation = oNavigation;
            ServiceableArea = serviceableArea;
            // Goes through the property setter so the entry shows the name at once; the email
            // starts as null.
            BuildingVillage = propertyName;

            ValidateSpecialPropertyCommand = new Command(async () => {
                await ValidateSpecialProperty();
            }, () => {
                return !IsBusy;
            });
        }

        public Command ValidateSpecialPropertyCommand { get; }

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
                ValidateSpecialPropertyCommand.ChangeCanExecute();
            }
        }

        string _buildingVillage;
        public string BuildingVillage
        {
            get { return _buildingVillage; }
            set { _buildingVillage = value; OnPropertyChanged("BuildingVillage"); }
        }

        string _email;
        public string Email
        {
            get { return _email; }
            set { _email = value; OnPropertyChanged("Email"); }
        }

        async Task ValidateSpecialProperty()
        {
            if (String.IsNullOrEmpty(_buildingVillage))
            {
                await Application.Current.MainPage.DisplayAlert("Building/Village Required",
                    "Please enter the Building or Village name where your property is located.",
                    "OK");
                return;
            }

            // IsNullOrEmpty covers both the null start value and a cleared entry; the email format
            // is not checked.
            if (String.IsNullOrEmpty(_email))
            {
                await Application.Current.MainPage.DisplayAlert("Email Required",
                    "Please enter your email address.",
                    "OK");
                return;
            }

            // Reached only after both fields pass, so a second run during the request returns
            // without sending again.
            if (IsBusy)
                return;

            IsBusy = true;

            // The area ID comes from the area passed in, not from the text the customer entered.
            var oSpecialProperty = new SpecialProperty
            {
                AreaID = ServiceableArea.AreaID,
                BuildingVillage = _buildingVillage,
                Email = _email
            };

            await Utilities.CallServer(async () =>
            {
                var registrant = await PropertiesAPI.ValidateSpecialProperty(oSpecialProperty);

                // A null answer neither shows an alert nor navigates, so the form stays open for
                // another try.
                if (registrant != null)
                {
                    // "N" means no service: after the alert, this page is popped. Any other value
                    // opens AddSpecialPropertyPage.
                    if (registrant.IsSpecialAddress == "N")
                    {
                        await Application.Current.MainPage.DisplayAlert("Info",
                            "Unfortunately, as of now we do not provide cleaning services in your area. We’ll keep you updated if your area becomes available to us. Thank You.", "OK");
                        await Navigation.PopAsync(true);
                        return;
                    }
                    // The new page gets the area and building name from the server's answer rather
                    // than from the name the customer typed.
                    await Navigation.PushAsync(new AddSpecialPropertyPage(new CustomerProperty
                    {
                        AreaID = registrant.AreaID,
                        BuildingName = registrant.BuildingName
                    }), true);
                }
            });

            // Cleared only after any alert or navigation awaited above has finished.
            IsBusy = false;
        }
    }
}
