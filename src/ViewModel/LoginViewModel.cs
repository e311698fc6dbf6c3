/*
 * Signs the user in. Login checks that both fields are filled, asks AuthorizationAPI for a bearer
 * from the credentials, stores it in Configuration.Bearer and hands control to
 * Utilities.DeterminePresentSession on the main thread. The sign-up and forgot-password commands
 * push their pages onto the current main page's navigation stack. One IsBusy flag blocks all three
 * commands and clears CanFocusOnOthers while the login call runs.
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
    /// Signs in with username or email and password, keeps the bearer and opens the Dashboard.
    /// </summary>
    public class LoginViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Read from Application.Current.MainPage on each use rather than captured, so it follows
        /// whichever page is the main page at that moment.
        /// </summary>
        INavigation Navigation => Application.Current.MainPage.Navigation;

        public LoginViewModel()
        {
            LoginCommand = new Command(async () => {
                await Login();
            }, () => {
                return !IsBusy;
            });
            SignUpCommand = new Command(async () => {
                await Navigation.PushAsync(new ServiceableAreasPage(true), true);
            }, () => {
                return !IsBusy;
            });
            ForgotPasswordCommand = new Command(async () => {
                await Navigation.PushAsync(new ForgotPasswordPage(), true);
            }, () => {
                return !IsBusy;
            });
        }

        public Command LoginCommand { get; }
        public Command SignUpCommand { get; }
        public Command ForgotPasswordCommand { get; }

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
                // All three commands are refreshed, so none can start while a login is in flight.
                LoginCommand.ChangeCanExecute();
                SignUpCommand.ChangeCanExecute();
                ForgotPasswordCommand.ChangeCanExecute();
            }
        }

        string _username = String.Empty;
        public string Username
        {
            get { return _username; }
            set
            {
                _username = value;
                OnPropertyChanged("Username");
            }
        }

        string _password = String.Empty;
        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        async Task Login()
        {
            // Username and password are checked in that order, before the busy test. The first
            // empty one shows its alert and Login returns.
            if (String.IsNullOrEmpty(_username))
            {
                await Application.Current.MainPage.DisplayAlert("Username Required",
                    "Please enter your username or email.",
                    "OK");
                return;
            }

            if (String.IsNullOrEmpty(_password))
            {
                await Application.Current.MainPage.DisplayAlert("Password Required",
                    "Please enter your password.",
                    "OK");
                return;
            }

            if (IsBusy)
                return;

            IsBusy = true;

            // The credentials are sent exactly as typed, with no trimming.
            await Utilities.CallServer(async () =>
            {
                var bearer = await AuthorizationAPI.PostBearerByLogin_Async(new Credentials
                {
                    Username = _username,
                    Password = _password
                });

                // The bearer is stored and the session step runs only when the API returns
                // something other than an empty string.
                if (bearer != string.Empty)
                {
                    Configuration.Bearer = bearer;
                    // Queued on the main thread and not awaited, so IsBusy is cleared as soon as
                    // CallServer returns.
                    Device.BeginInvokeOnMainThread(() => Utilities.DeterminePresentSession());
                }
            });

            IsBusy = false;
        }
    }
}
