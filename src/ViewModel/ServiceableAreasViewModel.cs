/*
 * The constructor starts loading the areas without awaiting them, so ListServiceableAreas begins
 * empty and is replaced when BookingAPI answers. Setting SelectedServiceableArea to a non-null
 * area starts SelectServiceableArea in the background, which either fills ListBuildings or
 * navigates away. The page then passes a tapped building to SelectBuilding. IsFromSignUp is fixed
 * at construction and chooses between the sign-up and property-page branches in both steps. IsBusy
 * is set during each server call and clears CanFocusOnOthers while it lasts.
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
    /// Lists the serviceable areas and an area's buildings. A building picked goes on to SignUp
    /// when signing up, else it is kept in SelectedBuilding for the property page and this page
    /// closes. The special area opens AreasFeedbackPage or ValidateSpecialPropertyPage.
    /// </summary>
    public class ServiceableAreasViewModel : INotifyPropertyChanged
    {
        readonly INavigation Navigation;
        readonly bool IsFromSignUp;

        public ServiceableAreasViewModel(INavigation oNavigation, bool isFromSignUp)
        {
            Navigation = oNavigation;
            IsFromSignUp = isFromSignUp;
            // Discarding the task lets the constructor return at once; the list binding updates
            // later when the property setter raises its change.
            _ = LoadServiceableAreas();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        bool _canFocusOnOthers = true;
        public bool CanFocusOnOthers
        {
            get { return _canFocusOnOthers; }
            set
            {
                _canFocusOnOthers = value;
                OnPropertyChanged("CanFocusOnOthers");
            }
        }

        bool _isBusy = false;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                CanFocusOnOthers = !_isBusy;
                OnPropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// Starts as an empty list rather than null, so bindings have something to show before the
        /// first load returns.
        /// </summary>
        List<ServiceableArea> _listServiceableAreas = new List<ServiceableArea>();
        public List<ServiceableArea> ListServiceableAreas
        {
            get { return _listServiceableAreas; }
            set
            {
                _listServiceableAreas = value;
                OnPropertyChanged("ListServiceableAreas");
            }
        }

        List<Building> _listBuildings = new List<Building>();
        public List<Building> ListBuildings
        {
            get { return _listBuildings; }
            set
            {
                _listBuildings = value;
                OnPropertyChanged("ListBuildings");
            }
        }

        ServiceableArea _selectedServiceableArea;
        public ServiceableArea SelectedServiceableArea
        {
            get { return _selectedServiceableArea; }
            set
            {
                _selectedServiceableArea = value;
                OnPropertyChanged("SelectedServiceableArea");
                // A null value, such as a cleared selection, only raises the change and loads
                // nothing.
                if (_selectedServiceableArea != null)
                {
                    // Not awaited: the setter returns before the buildings arrive or any
                    // navigation happens.
                    _ = SelectServiceableArea();
                }
            }
        }

        Building _selectedBuilding;
        public Building SelectedBuilding
        {
            get { return _selectedBuilding; }
            set
            {
                _selectedBuilding = value;
                OnPropertyChanged("SelectedBuilding");
            }
        }

        async Task LoadServiceableAreas()
        {
            IsBusy = true;
            await Utilities.CallServer(async () =>
            {
                ListServiceableAreas = await BookingAPI.GetServiceableAreas();
            });
            IsBusy = false;
        }

        /// <summary>
        /// The special area leaves this page for the feedback or validation page; any other area
        /// lists its buildings.
        /// </summary>
        async Task SelectServiceableArea()
        {
            // The flag is a string and only exactly "Y" counts; "y", null or any other value goes
            // on to load buildings.
            if (_selectedServiceableArea.IsSpecialAddress == "Y")
            {
                // Clears the buildings left over from an ordinary area picked earlier before
                // leaving the page.
                ListBuildings = new List<Building>();
                if (IsFromSignUp)
                    await Navigation.PushAsync(new AreasFeedbackPage(), true);
                else
                    await Navigation.PushAsync(new ValidateSpecialPropertyPage(_selectedServiceableArea), true);
                return;
            }

            IsBusy = true;
            await Utilities.CallServer(async () =>
            {
                // Replaces the whole list, so the previous area's buildings disappear once the
                // answer comes back.
                ListBuildings = await BookingAPI.GetServiceableAreasByAreaID(_selectedServiceableArea.AreaID);
            });
            IsBusy = false;
        }

        public async Task SelectBuilding(Building building)
        {
            // Sign-up builds a fresh Registrant from the chosen area and building with
            // IsSpecialAddress "N", and this page stays on the stack beneath SignUp.
            if (IsFromSignUp)
            {
                await Navigation.PushAsync(new SignUp(new Registrant
                {
                    AreaID = _selectedServiceableArea.AreaID,
                    BuildingID = building.BuildingID,
                    BuildingName = building.BuildingName,
                    IsSpecialAddress = "N"
                }), true);
                return;
            }

            // Stored before the pop, so it is in place when this page closes; the sign-up branch
            // above never sets SelectedBuilding.
            SelectedBuilding = building;
            await Navigation.PopAsync(true);
        }
    }
}
