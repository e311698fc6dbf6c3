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
    /// Collects a property in a served building, picked on the serviceable-areas page, and posts
    /// it. The edit view models build on it.
    /// </summary>
    public class AddPropertyViewModel : INotifyPropertyChanged
    {
        protected readonly INavigation Navigation;

        public static readonly List<String> PropertyTypes = new List<String> { "Condominium", "House", "Townhouse", "Office" };

        public AddPropertyViewModel(INavigation oNavigation)
        {
            Navigation = oNavigation;

            NavigateServiceableAreasCommand = BusyCommand(NavigateServiceableAreas);
            AddPropertyCommand = BusyCommand(AddCustomerProperty);
        }

        public Command NavigateServiceableAreasCommand { get; }

        public Command AddPropertyCommand { get; }

        public List<String> ListPropertyType => PropertyTypes;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        readonly List<Command> busyCommands = new List<Command>();

        /// <summary>
        /// Can-execute is !IsBusy, and the IsBusy setter refreshes every command made here.
        /// </summary>
        protected Command BusyCommand(Func<Task> execute)
        {
            var command = new Command(async () => {
                await execute();
            }, () => {
                return !IsBusy;
            });
            busyCommands.Add(command);
            return command;
        }

        bool _canFocusOnOthers = true;
        public bool CanFocusOnOthers
        {
            get { return _canFocusOnOthers; }
            set { _canFocusOnOthers = value; OnPropertyChanged("CanFocusOnOthers"); }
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
                busyCommands.ForEach(command => command.ChangeCanExecute());
            }
        }

        protected int _areaID;
        protected int _buildingID;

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

        string _sqmSize;
        public string SqmSize
        {
            get { return _sqmSize; }
            set { _sqmSize = value; OnPropertyChanged("SqmSize"); }
        }

        /// <summary>
        /// Starts at -1 (nothing picked), so picking the first type is a change too.
        /// </summary>
        int _propertyTypeIndex = -1;
        public int PropertyTypeIndex
        {
            get { return _propertyTypeIndex; }
            set
            {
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
        /// The page closes once a building is picked there; the building is taken from its view
        /// model's SelectedBuilding.
        /// </summary>
        async Task NavigateServiceableAreas()
        {
            var serviceableAreasPage = new ServiceableAreasPage();
            serviceableAreasPage.ServiceableAreasViewModel.PropertyChanged += (s, e) => {
                if (e.PropertyName == nameof(ServiceableAreasViewModel.SelectedBuilding))
                {
                    var building = ((ServiceableAreasViewModel)s).SelectedBuilding;
                    _areaID = building.AreaID;
                    _buildingID = building.BuildingID;
                    BuildingName = building.BuildingName;
                }
            };
            await Navigation.PushAsync(serviceableAreasPage, true);
        }

        /// <summary>
        /// The fields before the size in screen order: value, alert title, alert message.
        /// </summary>
        protected virtual string[][] RequiredFields => new[] {
            new[] { _buildingName, "Building Required", "Please select the building where your property is located." },
            new[] { _unit, "Unit Required", "Please enter the property unit number." }
        };

        /// <summary>
        /// The first empty field shows its alert and stops the send; a size of zero, or one that
        /// is not a number, counts as empty.
        /// </summary>
        protected async Task<bool> IsValid()
        {
            foreach (var field in RequiredFields)
            {
                if (String.IsNullOrEmpty(field[0]))
                {
                    await Application.Current.MainPage.DisplayAlert(field[1], field[2], "OK");
                    return false;
                }
            }
            if (String.IsNullOrEmpty(_sqmSize) || !Decimal.TryParse(_sqmSize, out decimal sqmSize) || sqmSize == 0)
            {
                await Application.Current.MainPage.DisplayAlert("Property Size Required",
                    "Please enter the actual/estimate size in sqm of your property.",
                    "OK");
                return false;
            }
            if (String.IsNullOrEmpty(_propertyType))
            {
                await Application.Current.MainPage.DisplayAlert("Property Type Required",
                    "Please indicate property type.",
                    "OK");
                return false;
            }
            return true;
        }

        protected virtual CustomerProperty NewCustomerProperty()
        {
            return new CustomerProperty
            {
                AreaID = _areaID,
                BuildingID = _buildingID,
                BuildingName = _buildingName,
                Unit = _unit,
                SqmSize = Convert.ToDecimal(_sqmSize),
                PropertyType = _propertyType,
                IsSpecialAddress = "N",
                IsPrimary = "N"
            };
        }

        async Task AddCustomerProperty()
        {
            if (!await IsValid())
                return;

            await Send(async () => {
                if (await PropertiesAPI.AddCustomerProperty(NewCustomerProperty()))
                {
                    await Application.Current.MainPage.DisplayAlert("Property", "You have successfully added your property.", "OK");
                    await Navigation.PopAsync(true);
                }
            });
        }

        /// <summary>
        /// Makes one call to the back end while busy, when connected, with the usual alerts for
        /// its failures.
        /// </summary>
        protected async Task Send(Func<Task> call)
        {
            // Guards against a second tap that starts before the can-execute state has refreshed.
            if (IsBusy)
                return;

            IsBusy = true;

            await Utilities.CallServer(call);

            IsBusy = false;
        }
    }
}
