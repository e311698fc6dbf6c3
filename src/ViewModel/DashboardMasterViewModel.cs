/*
 * Backs the dashboard side menu: the menu entries, the user's name and picture, and commands for
 * logout, profile and two browser links. On construction, and whenever an "UpdateProfile" message
 * arrives, Initialize is queued on the main thread. It loads the customer and the notification
 * logs through CustomerAPI and then shows a toast with the unread count. ProfileTrigger and
 * NotificationsTrigger are flags the view can observe; this code only ever sets them to true.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Plugin.Share;
using Plugin.Share.Abstractions;

using DALSATRA.Model;
using DALSATRA.Views;
using DALSATRA.Services;
using DALSATRA.Helpers;

namespace DALSATRA.ViewModel
{
    public class DashboardMasterViewModel:INotifyPropertyChanged
    {
        public string HamburgerIcon { get; set; } = "hamburger.png";
        public string LogoutIcon { get; set; } = "logouticon.png";
        public string LogoutText { get; set; } = "Logout";

        public Command LogoutCommand { get; }
        public Command NavigateToProfileCommand { get; }
        public Command TappedLegalCommand { get; }
        public Command TappedFAQCommand { get; }

        private INavigation Navigation;
        private bool _profileTrigger;
        private bool _notificationsTrigger;
        private bool _isBusy;
        private ImageSource _profileImage = "defaultimage.jpg";
        private string _fullname = "-";

        public ObservableCollection<DashboardMenuItem> MenuItems { get; set; }

        public bool ProfileTrigger
        {
            get => _profileTrigger;
            set
            {
                _profileTrigger = value;
                OnPropertyChanged("ProfileTrigger");
            }
        }

        public bool NotificationsTrigger
        {
            get => _notificationsTrigger;
            set
            {
                _notificationsTrigger = value;
                OnPropertyChanged("NotificationsTrigger");
            }
        }

        /// <summary>
        /// Unlike the detail view model, this setter notifies only when the value actually changes.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if(_isBusy != value)
                {
                    _isBusy = value;
                    OnPropertyChanged("IsBusy");
                }
            }
        }

        public ImageSource ProfileImage
        {
            get => _profileImage;
            set
            {
                _profileImage = value;
                OnPropertyChanged("ProfileImage");
            }
        }

        public string Fullname
        {
            get => _fullname;
            set
            {
                _fullname = value;
                OnPropertyChanged("Fullname");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public DashboardMasterViewModel(INavigation oNavigation)
        {
            Navigation = oNavigation;
            LogoutCommand = new Command(Logout);
            // The command sets ProfileTrigger without ever resetting it. Its setter notifies even
            // when the value is already true, so repeated taps still raise the event.
            NavigateToProfileCommand = new Command(() => {
                if (IsBusy) { return; }

                IsBusy = true;
                ProfileTrigger = true;
                IsBusy = false;
            });

            // The same colour components are used for both browser links so their toolbars match.
            ShareColor shareColor = new ShareColor
            {
                R = 11,
                G = 82,
                B = 181,
                A = 1
            };

            TappedLegalCommand = new Command(async () => await CrossShare.Current.OpenBrowser(
                Configuration.DALSATRALegalUrl,
                new BrowserOptions
                {
                    ChromeToolbarColor = shareColor,
                    SafariBarTintColor = shareColor
                }));

            TappedFAQCommand = new Command(async () => await CrossShare.Current.OpenBrowser(
                Configuration.GESFAQUrl,
                new BrowserOptions
                {
                    ChromeToolbarColor = shareColor,
                    SafariBarTintColor = shareColor
                }));

            // Ids 0 to 2 pair each entry with the page type the view can create for it.
            MenuItems = new ObservableCollection<DashboardMenuItem>(new[]
            {
                    new DashboardMenuItem { Id = 0, MenuItemIcon = "bookingicon.png", MenuItemTitle = "My Bookings", TargetType = typeof(BookingLogsPage) },
                    new DashboardMenuItem { Id = 1, MenuItemIcon = "propertyicon.png", MenuItemTitle = "My Properties", TargetType = typeof(PropertiesSelection) },
                    new DashboardMenuItem { Id = 2, MenuItemIcon = "notifblack.png", MenuItemTitle = "My Notifications", TargetType = typeof(NotificationsPage) }
            });

            // Starts loading on the main thread without waiting, so the bound properties change
            // there.
            Device.BeginInvokeOnMainThread(() => _ = Initialize());

            // Registered with this instance as the subscriber. Any "UpdateProfile" message with a
            // string sender queues another reload of the name, picture and notifications.
            MessagingCenter.Subscribe<string>(this, "UpdateProfile", (sender) => {
                Device.BeginInvokeOnMainThread(() => _ = Initialize());
            });
        }

        private async Task Initialize()
        {
            // The guard makes an overlapping reload, such as an "UpdateProfile" message during the
            // first load, return at once.
            if (IsBusy) { return; }
            IsBusy = true;

            try
            {
                if (Utilities.IsConnected())
                {
                    Customer customer = await CustomerAPI.GetCustomer_Async();
                    if (customer != null)
                    {
                        Fullname = customer.Firstname + " " + customer.Lastname;
                        // The timestamp appended as "ran" makes the URI different on each reload,
                        // so the 30-day image cache does not serve an older picture.
                        ProfileImage = new UriImageSource
                        {
                            Uri = new Uri(customer.DisplayImage + "?ran=" + DateTime.Now.ToString("yyyyMMddhhmmss")),
                            CachingEnabled = true,
                            CacheValidity = new TimeSpan(30, 0, 0, 0)
                        };
                    }

                    // The logs are stored on Utilities so other code can read them, and the unread
                    // count below is taken from there.
                    Utilities.ListMobileNotificationLogs = await CustomerAPI.GetMobileNotificationLogs_Async();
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
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Info", ex.Message ?? "", "OK");
                });
            }

            // IsBusy is cleared before the toast is awaited, so another reload can start while the
            // toast is still showing.
            IsBusy = false;

            // Runs after every outcome of the try block, so it counts whatever list Utilities
            // currently holds.
            int unreadNotificationCount = Utilities.ListMobileNotificationLogs.Where(x => x.IsRead == false).Count();
            if(unreadNotificationCount > 0)
            {
                var notifyResult = await Utilities.Notify("Notification", string.Format("You have {0} unread notification/s.", unreadNotificationCount), true);
                // Only a click on the toast raises NotificationsTrigger; any other outcome leaves
                // it as it was.
                if (notifyResult.Action == Plugin.Toasts.NotificationAction.Clicked)
                    NotificationsTrigger = true;
            }
        }

        private void Logout()
        {
            Utilities.DisposeSession();
        }
    }
}
