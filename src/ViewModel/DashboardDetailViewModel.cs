/*
 * Runs a booking form in which the user picks a property, then a service package, then one or more
 * schedules, optionally a promo code, and finally books. Each pick opens a child page and
 * subscribes to its view model's PropertyChanged so the chosen value is copied back, after which
 * the price is fetched again through BookingAPI. Each text field (Service, Property, Schedule,
 * Promo) flips a Selected/Placeholder pair so the view can swap a hint for the value. Most
 * commands share IsBusy as a re-entry guard. Booking serializes the choices, passes them through
 * Utilities.Encrypt into a browser URL, clears the form and moves to the booking log page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Xamarin.Forms;

using DALSATRA.Model;
using DALSATRA.Views;
using DALSATRA.Services;
using DALSATRA.Helpers;
using Plugin.Share.Abstractions;
using Plugin.Share;

namespace DALSATRA.ViewModel
{
    public class DashboardDetailViewModel:INotifyPropertyChanged
    {
        public Command ClearFieldsCommand { get; }
        public Command BookNowCommand { get; }
        public Command SelectServiceCommand { get; }
        public Command SelectPropertyCommand { get; }
        public Command SelectScheduleCommand { get; }
        public Command SelectPromoCommand { get; }
        public Command CalculateAmountCommand { get; }

        private INavigation Navigation;

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private CustomerProperty _customerProperty;
        private GoCleanPackage _goCleanPackage;
        /// <summary>
        /// Setting a non-null property copies its building name into Property and builds the
        /// display text, so Unit "12B" in building "North" gives "Unit 12B, North". Setting null
        /// stores the null but raises no notification and leaves Property as it was, so ClearFields
        /// clears the text fields itself.
        /// </summary>
        public CustomerProperty CustomerProperty
        {
            get => _customerProperty;
            set
            {
                _customerProperty = value;
                if(_customerProperty != null)
                {
                    Property = _customerProperty.BuildingName;
                    PropertyDisplayName = "Unit " + _customerProperty.Unit + ", " + _customerProperty.BuildingName;

                    // The price can only be worked out once a package is known, so the amount is
                    // recalculated only when a service has already been chosen.
                    if ((Service != string.Empty))
                    {
                        CalculateAmountCommand.Execute(null);
                    }
                    OnPropertyChanged("CustomerProperty");
                }
            }
        }

        private List<BookingSchedule> _listBookingSchedules = new List<BookingSchedule>();
        /// <summary>
        /// The setter also derives the Schedule text. One entry gives its date and start time, and
        /// more than one gives a fixed label. An empty list leaves Schedule unchanged, which is why
        /// callers that reset the list also set Schedule to empty.
        /// </summary>
        public List<BookingSchedule> ListBookingSchedules
        {
            get => _listBookingSchedules;
            set
            {
                _listBookingSchedules = value;

                OnPropertyChanged("ListBookingSchedules");

                if (_listBookingSchedules.Count == 1)
                {
                    BookingSchedule bookingSchedule = ListBookingSchedules[0];

                    string bookingTimeFrom = string.Empty;

                    // TimeFrom is added to a default DateTime only so it can be formatted as a
                    // clock time. A start on the hour drops the minutes, so 9:00 shows as "9 AM"
                    // and 9:30 as "9:30 AM".
                    if (new DateTime().Add(bookingSchedule.TimeFrom).Minute == 0)
                        bookingTimeFrom = new DateTime().Add(bookingSchedule.TimeFrom).ToString("h tt");
                    else
                        bookingTimeFrom = new DateTime().Add(bookingSchedule.TimeFrom).ToString("h:mm tt");

                    // Gives the full month name, a two-digit day and a four-digit year, followed
                    // by " at " and the time text built above.
                    Schedule = bookingSchedule.BookingDate.ToString("MMMM dd, yyyy") + " at " + bookingTimeFrom;
                }
                else if (_listBookingSchedules.Count > 1)
                {
                    Schedule = "Multiple Schedules Selected";
                }
            }
        }

        public GoCleanPackage GoCleanPackage
        {
            get => _goCleanPackage;
            set
            {
                _goCleanPackage = value;
                OnPropertyChanged("GoCleanPackage");
            }
        }

        /// <summary>
        /// Each command starts its async method without awaiting it. A second tap can therefore
        /// arrive while the first call is still running, and the IsBusy checks inside the methods
        /// are what reject it.
        /// </summary>
        public DashboardDetailViewModel(INavigation oNavigation)
        {
            Navigation = oNavigation;
            ClearFieldsCommand = new Command(() => ClearFields());
            SelectPropertyCommand = new Command(async () => await SelectProperties());
            SelectServiceCommand = new Command(async () => await SelectService());
            SelectScheduleCommand = new Command(async () => await SelectSchedule());
            SelectPromoCommand = new Command(async () => await SelectPromo());
            BookNowCommand = new Command(async () => await BookNow());
            CalculateAmountCommand = new Command(async () => await CalculateAmount());
        }

        private bool _isBusy;
        /// <summary>
        /// Raises a notification on every set, even when the value is unchanged.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set { _isBusy = value; OnPropertyChanged("IsBusy"); }
        }

        private bool _servicePlaceHolder = true;
        public bool ServicePlaceholder
        {
            get => _servicePlaceHolder;
            set { _servicePlaceHolder = value; OnPropertyChanged("ServicePlaceholder"); }
        }

        private bool _serviceSelected;
        public bool ServiceSelected
        {
            get => _serviceSelected;
            set { _serviceSelected = value; OnPropertyChanged("ServiceSelected"); }
        }

        private string _service = string.Empty;
        /// <summary>
        /// An empty string means no package is chosen. SelectSchedule, SelectPromo, BookNow and the
        /// CustomerProperty setter all test for it.
        /// </summary>
        public string Service
        {
            get => _service;
            set
            {
                _service = value;
                if (_service != string.Empty)
                {
                    ServiceSelected = true;
                    ServicePlaceholder = false;
                }
                else
                {
                    ServiceSelected = false;
                    ServicePlaceholder = true;
                }

                OnPropertyChanged("Service");
            }
        }

        private bool _propertyPlaceHolder = true;
        public bool PropertyPlaceholder
        {
            get => _propertyPlaceHolder;
            set { _propertyPlaceHolder = value; OnPropertyChanged("PropertyPlaceholder"); }
        }

        private bool _propertySelected;
        public bool PropertySelected
        {
            get => _propertySelected;
            set { _propertySelected = value; OnPropertyChanged("PropertySelected"); }
        }

        private string _property = string.Empty;
        /// <summary>
        /// Clearing the property also blanks PropertyDisplayName. Setting a non-empty value does
        /// not fill the display name; the CustomerProperty setter sets it right after.
        /// </summary>
        public string Property
        {
            get => _property;
            set
            {
                _property = value;
                if (_property != string.Empty)
                {
                    PropertySelected = true;
                    PropertyPlaceholder = false;
                }
                else
                {
                    PropertySelected = false;
                    PropertyPlaceholder = true;
                    PropertyDisplayName = string.Empty;
                }

                OnPropertyChanged("Property");
            }
        }

        private string _propertyDisplayName = string.Empty;
        public string PropertyDisplayName
        {
            get => _propertyDisplayName;
            set
            {
                _propertyDisplayName = value;
                OnPropertyChanged("PropertyDisplayName");
            }
        }

        private bool _schedulePlaceholder = true;
        public bool SchedulePlaceholder
        {
            get => _schedulePlaceholder;
            set { _schedulePlaceholder = value; OnPropertyChanged("SchedulePlaceholder"); }
        }

        private bool _scheduleSelected;
        public bool ScheduleSelected
        {
            get => _scheduleSelected;
            set { _scheduleSelected = value; OnPropertyChanged("ScheduleSelected"); }
        }

        private string _schedule = string.Empty;
        public string Schedule
        {
            get => _schedule;
            set
            {
                _schedule = value;
                if (_schedule != string.Empty)
                {
                    ScheduleSelected = true;
                    SchedulePlaceholder = false;
                }
                else
                {
                    ScheduleSelected = false;
                    SchedulePlaceholder = true;
                }

                OnPropertyChanged("Schedule");
            }
        }

        private bool _promoPlaceHolder = true;
        public bool PromoPlaceholder
        {
            get => _promoPlaceHolder;
            set { _promoPlaceHolder = value; OnPropertyChanged("PromoPlaceholder"); }
        }

        private bool _promoSelected;
        public bool PromoSelected
        {
            get => _promoSelected;
            set { _promoSelected = value; OnPropertyChanged("PromoSelected"); }
        }

        private string _promo = string.Empty;
        public string Promo
        {
            get => _promo;
            set
            {
                _promo = value;
                if (_promo != string.Empty)
                {
                    PromoSelected = true;
                    PromoPlaceholder = false;
                }
                else
                {
                    PromoSelected = false;
                    PromoPlaceholder = true;
                }

                OnPropertyChanged("Promo");
            }
        }

        /// <summary>
        /// The package code is what identifies the chosen service to the price request and to the
        /// booking summary.
        /// </summary>
        private string _packageCode = string.Empty;
        public string PackageCode
        {
            get => _packageCode;
            set
            {
                _packageCode = value;
                OnPropertyChanged("PackageCode");
            }
        }

        private int _capacity;
        /// <summary>
        /// Starts from the chosen package and can be replaced by the value the schedule page
        /// returns on confirmation.
        /// </summary>
        public int Capacity
        {
            get => _capacity;
            set
            {
                _capacity = value;
                OnPropertyChanged("Capacity");
            }
        }

        private decimal _amount;
        public decimal Amount
        {
            get => _amount;
            set
            {
                _amount = value;
                OnPropertyChanged("Amount");
            }
        }

        /// <summary>
        /// Validation runs in a fixed order (property, service, schedule) and comes before the busy
        /// check, so the alerts can appear even while another command is running. A promo code is
        /// optional.
        /// </summary>
        private async Task BookNow()
        {
            // properly field validation
            if (_property == string.Empty)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Info", "Please select a Property.", "OK");
                return;
            }
            if (_service == string.Empty)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Info", "Please select a Booking Service.", "OK");
                return;
            }
            if (_schedule == string.Empty)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Info", "Please select a Booking Schedule.", "OK");
                return;
            }

            if (IsBusy) { return; }
            IsBusy = true;

            // The summary carries the display texts as well as the identifiers, together with the
            // bearer token from Configuration.
            BookingSummary bookingSummary = new BookingSummary()
            {
                PackageCode = _packageCode,
                PromoCode = _promo,
                Bearer = Configuration.Bearer,
                BookingDateTimeslot = ListBookingSchedules,
                CustomerPropertyID = _customerProperty.CustomerPropertyID,
                Property = _propertyDisplayName,
                Schedule = _schedule,
                Service = _service
            };

            try
            {
                if (Utilities.IsConnected())
                {
                    // The JSON is passed through Utilities.Encrypt and sent as the guid query
                    // parameter, so the page receives all booking details in one value.
                    string jsonizeBookingSummary = Newtonsoft.Json.JsonConvert.SerializeObject(bookingSummary);

                    // These colour components are the same ones DashboardMasterViewModel uses for
                    // its browser toolbars.
                    ShareColor shareColor = new ShareColor
                    {
                        R = 11,
                        G = 82,
                        B = 181,
                        A = 1
                    };

                    await CrossShare.Current.OpenBrowser("https://api.booking-portal.example/Booking/Summary.cshtml?guid=" + Utilities.Encrypt(jsonizeBookingSummary),
                        new BrowserOptions
                        {
                            ChromeToolbarColor = shareColor,
                            SafariBarTintColor = shareColor
                        });

                    // The form is cleared once the browser call returns. There is then a 2000 ms
                    // pause before the booking log page is pushed.
                    ClearFields();
                    await Task.Delay(2000);
                    await Navigation.PushAsync(new BookingLogsPage(), true);
                }
                else
                    await Utilities.Notify("Notice", "No Internet Connection!");
            }
            catch (TaskCanceledException ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Info", "Could not connect to DALSATRA server. Please try again later.", "OK");
                });
            }
            catch (UnauthorizedLoginException ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Info", ex.Message ?? "", "OK");

                    // The session is disposed only when the exception marks the login as
                    // unauthorized; otherwise the message is just shown.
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
                    // This catch also clears IsBusy inside the UI callback, but the line after the
                    // try block clears it on every path anyway.
                    if (IsBusy) { IsBusy = false; }
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Info", ex.Message ?? "", "OK");
                });
            }

            IsBusy = false;
        }

        /// <summary>
        /// Fetches the total for the current property, package and promo. A request made while
        /// IsBusy is set is dropped, not queued, so a recalculation triggered during another
        /// command does not happen.
        /// </summary>
        private async Task CalculateAmount()
        {
            if (IsBusy) { return; }
            IsBusy = true;

            // The property's SqmSize is converted to an int for the size field. The method reads
            // _customerProperty directly, so a property must already be chosen.
            BookingAmount bookingAmount = new BookingAmount()
            {
                Size = Convert.ToInt32(_customerProperty.SqmSize),
                PromoCode = _promo,
                PackageCode = _packageCode,
                CustomerPropertyID = _customerProperty.CustomerPropertyID,
            };

            try
            {
                if (Utilities.IsConnected())
                {
                    BookingAmountSummary bookingAmountSummary = await BookingAPI.GetBookingAmount(bookingAmount);

                    // A null summary leaves the previous Amount in place.
                    if (bookingAmountSummary != null)
                    {
                        Amount = bookingAmountSummary.Total;
                    }
                }
                else
                {
                    // When offline, only the Property text (and with it the display name) is
                    // cleared; CustomerProperty itself stays set.
                    Property = string.Empty;
                    await Utilities.Notify("Notice", "No Internet Connection!");
                }
            }
            catch (TaskCanceledException ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Info", "Could not connect to DALSATRA server. Please try again later.", "OK");
                });
            }
            catch (UnauthorizedLoginException ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Info", ex.Message ?? "", "OK");

                    if (ex.IsUnauthorized)
                    {
                        Utilities.DisposeSession();
                    }
                });
            }
            catch (Exception ex)
            {
                // Any other failure clears property, service and amount so the user has to choose
                // them again. Schedule and promo are left as they are.
                Property = string.Empty;
                Service = string.Empty;
                Amount = 0;

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Info", ex.Message ?? "", "OK");
                });
            }

            IsBusy = false;
        }

        /// <summary>
        /// Needs a property first. Capacity, schedules, schedule text and promo are reset because
        /// they all depend on the package about to be chosen. Schedule is cleared explicitly
        /// because an empty list does not change it.
        /// </summary>
        private async Task SelectService()
        {
            if (IsBusy) { return; }

            if(CustomerProperty == null)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Info", "Please select a Property first.", "OK");
                return;
            }

            Capacity = 0;
            ListBookingSchedules = new List<BookingSchedule>();
            Schedule = string.Empty;
            Promo = string.Empty;

            IsBusy = true;

            ServiceType serviceType = new ServiceType();
            // When the child view model reports a new package, its name, code and capacity are
            // copied here and the price is recalculated. The handler is never removed, so it runs
            // every time the child raises that change.
            serviceType.ServiceTypeViewModel.PropertyChanged += (s, e) => {
                switch (e.PropertyName)
                {
                    case nameof(ServiceTypeViewModel.GoCleanPackage):
                        ServiceTypeViewModel serviceTypeViewModel = (ServiceTypeViewModel)s;
                        this.GoCleanPackage = serviceTypeViewModel.GoCleanPackage;
                        this.Service = serviceTypeViewModel.GoCleanPackage.PackageName;
                        this.PackageCode = serviceTypeViewModel.GoCleanPackage.PackageCode;
                        this.Capacity = serviceTypeViewModel.GoCleanPackage.Capacity;

                        CalculateAmountCommand.Execute(null);
                        break;
                }
            };

            // IsBusy is cleared as soon as the push finishes, not when the user comes back from
            // the child page.
            await Navigation.PushAsync(serviceType, true);
            IsBusy = false;
        }

        /// <summary>
        /// Everything downstream depends on the property, so the whole form is cleared before a new
        /// one is picked. IsFromBooking is set on the child, and the handler copies the property
        /// only when the child reports both IsComplete and IsFromBooking.
        /// </summary>
        private async Task SelectProperties()
        {
            if (IsBusy) { return; }
            ClearFields();
            IsBusy = true;

            PropertiesSelection propertiesPage = new PropertiesSelection();
            propertiesPage.PropertiesSelectionViewModel.IsFromBooking = true;
            propertiesPage.PropertiesSelectionViewModel.PropertyChanged += (s, e) => {
                switch (e.PropertyName)
                {
                    case nameof(PropertiesSelectionViewModel.SelectedCustomerProperty):
                        PropertiesSelectionViewModel propertiesSelectionViewModel = (PropertiesSelectionViewModel)s;
                        if (propertiesSelectionViewModel.IsComplete)
                        {
                            if (propertiesSelectionViewModel.IsFromBooking)
                            {
                                CustomerProperty = propertiesSelectionViewModel.SelectedCustomerProperty;
                            }
                        }
                        break;
                }
            };

            await Navigation.PushAsync(propertiesPage, true);
            IsBusy = false;
        }

        private async Task SelectSchedule()
        {
            if (IsBusy) { return; }

            if (CustomerProperty == null)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Info", "Please select a Property first.", "OK");
                return;
            }

            if(Service == string.Empty)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Info", "Please select a Service first.", "OK");
                return;
            }

            IsBusy = true;

            // The schedule page is built for the property's AreaID. It gets the package, the
            // capacity and a copy of the current schedules, so changes made there do not touch
            // this list until they are confirmed.
            ScheduleListPage scheduleListPage = new ScheduleListPage(CustomerProperty.AreaID);
            scheduleListPage.ScheduleListViewModel.GoCleanPackage = GoCleanPackage;
            scheduleListPage.ScheduleListViewModel.Capacity = Capacity;
            scheduleListPage.ScheduleListViewModel.ListSchedules = new List<BookingSchedule>(ListBookingSchedules);
            scheduleListPage.ScheduleListViewModel.PropertyChanged += (s, e) => {
                switch (e.PropertyName)
                {
                    case nameof(ScheduleListViewModel.HasConfirmedSchedules):
                        ScheduleListViewModel scheduleListViewModel = (ScheduleListViewModel)s;
                        if(scheduleListViewModel.HasConfirmedSchedules)
                        {
                            // On confirmation a fresh copy of the child's list is taken. Through
                            // the setter this also rewrites the Schedule text, and the child's
                            // capacity replaces the current one.
                            this.ListBookingSchedules = new List<BookingSchedule>(scheduleListViewModel.ListSchedules);
                            this.Capacity = scheduleListViewModel.Capacity;
                        }

                        break;
                }
            };

            await Navigation.PushAsync(scheduleListPage, true);
            IsBusy = false;
        }

        /// <summary>
        /// Unlike the other selectors, this one does not check IsBusy. It requires property,
        /// service and schedule in that order.
        /// </summary>
        private async Task SelectPromo()
        {
            if (CustomerProperty == null)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Info", "Please select a Property first.", "OK");
                return;
            }

            if (Service == string.Empty)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Info", "Please select a Service first.", "OK");
                return;
            }

            if (Schedule == string.Empty)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Info", "Please select a Schedule first.", "OK");
                return;
            }

            // Built the same way as in CalculateAmount, including the current promo, so the promo
            // page can price the booking itself.
            BookingAmount bookingAmount = new BookingAmount()
            {
                Size = Convert.ToInt32(_customerProperty.SqmSize),
                PromoCode = _promo,
                PackageCode = _packageCode,
                CustomerPropertyID = _customerProperty.CustomerPropertyID
            };

            PromoCodePage promoCodePage = new PromoCodePage(bookingAmount);
            promoCodePage.PromoCodeViewModel.PropertyChanged += (s, e) => {
                switch (e.PropertyName)
                {
                    case nameof(PromoCodeViewModel.HasAddedPromo):
                        PromoCodeViewModel promoCodeViewModel = (PromoCodeViewModel)s;
                        if(promoCodeViewModel.HasAddedPromo)
                        {
                            // The amount comes from the promo page's own summary rather than from
                            // a new CalculateAmount call.
                            this.Promo = promoCodeViewModel.ValidatedPromoCode;
                            this.Amount = promoCodeViewModel.BookingAmountSummary.Total;
                        }

                        break;
                }
            };

            await Navigation.PushAsync(promoCodePage, true);
        }

        /// <summary>
        /// Resets the form. Clearing Property also blanks the display name. Setting
        /// CustomerProperty to null stores null without a notification, and the empty schedule list
        /// leaves the already cleared Schedule unchanged.
        /// </summary>
        private void ClearFields()
        {
            Amount = 0;
            Capacity = 0;
            PackageCode = string.Empty;
            Service = string.Empty;
            Property = string.Empty;
            Schedule = string.Empty;
            Promo = string.Empty;
            CustomerProperty = null;
            ListBookingSchedules = new List<BookingSchedule>();
        }
    }
}
