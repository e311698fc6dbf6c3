/*
 * Sends a password-reset request for the entered email through AuthorizationAPI. On success it
 * tells the user and pops back to the previous page, which can be Login or, through
 * NavigateToChangePasswordCommand, Profile. IsBusy drives both the command's CanExecute and
 * CanFocusOnOthers, so while the request runs the button is disabled and CanFocusOnOthers is
 * false.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DALSATRA.Helpers;
using DALSATRA.Services;
using Xamarin.Forms;

namespace DALSATRA.ViewModel
{
    /// <summary>
    /// Asks the back end to send a password reset to the email given, then returns to Login.
    /// </summary>
    public class ForgotPasswordViewModel : INotifyPropertyChanged
    {
        readonly INavigation Navigation;

        public ForgotPasswordViewModel(INavigation oNavigation)
        {
            Navigation = oNavigation;

            RequestForgotPasswordCommand = new Command(async () => {
                await RequestForgotPassword();
            }, () => {
                return !IsBusy;
            });
        }

        public Command RequestForgotPasswordCommand { get; }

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
                RequestForgotPasswordCommand.ChangeCanExecute();
            }
        }

        string _email = String.Empty;
        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                OnPropertyChanged("Email");
            }
        }

        async Task RequestForgotPassword()
        {
            // Checked before the busy test, so an empty or null email shows the alert without
            // touching IsBusy.
            if (String.IsNullOrEmpty(_email))
            {
                await Application.Current.MainPage.DisplayAlert("Email Required",
                    "Please enter your email address.",
                    "OK");
                return;
            }

            // Stops a second run that starts before the button has been disabled.
            if (IsBusy)
                return;

            IsBusy = true;

            await Utilities.CallServer(async () =>
            {
                if (await AuthorizationAPI.PostForgotPassword_Async(_email))
                {
                    await Application.Current.MainPage.DisplayAlert("Forgot Password",
                        "We sent a link to reset your password to your Email. Please check your inbox or spam folder.", "OK");
                    // The pop runs inside the server callback, so a failed request leaves the user
                    // on this page with the email kept.
                    await Navigation.PopAsync(true);
                }
            });

            // Cleared after CallServer returns, which re-enables the command for another try.
            IsBusy = false;
        }
    }
}
