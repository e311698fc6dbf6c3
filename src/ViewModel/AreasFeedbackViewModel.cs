/*
 * Collects a building or village name, a first and last name and an email, checks them in that
 * order, and posts them through MiscellaneousAPI.PostAreasFeedback. SendFeedbackCommand runs
 * SendFeedback and is disabled while IsBusy is true; the IsBusy setter also sets CanFocusOnOthers
 * to the opposite value. The returned registrant decides the next screen. An IsSpecialAddress of
 * "N" shows a notice and returns to the root page, and any other value opens SignUp with that
 * registrant.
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
    public class AreasFeedbackViewModel : INotifyPropertyChanged
    {
        readonly INavigation Navigation;

        public AreasFeedbackViewModel(INavigation oNavigation)
        {
            Navigation = oNavigation;

            SendFeedbackCommand = new Command(async () => {
                await SendFeedback();
            }, () => {
                return !IsBusy;
            });
        }

        public Command SendFeedbackCommand { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// After IsBusy is first set, this always holds the opposite of IsBusy, so bindings can
        /// block other input while a send runs.
        /// </summary>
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

                // This is set before the IsBusy notification, so handlers reacting to IsBusy
                // already see the new focus state.
                if (_isBusy)
                {
                    CanFocusOnOthers = false;
                }
                else
                {
                    CanFocusOnOthers = true;
                }

                OnPropertyChanged("IsBusy");
                SendFeedbackCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Starts as String.Empty rather than null, so the equality test in SendFeedback catches a
        /// field that was never typed in.
        /// </summary>
        string _buildingVillage = String.Empty;
        public string BuildingVillage
        {
            get { return _buildingVillage; }
            set
            {
                _buildingVillage = value;
                OnPropertyChanged("BuildingVillage");
            }
        }

        string _firstName;
        public string Firstname
        {
            get { return _firstName; }
            set
            {
                _firstName = value;
                OnPropertyChanged("Firstname");
            }
        }

        string _lastName;
        public string Lastname
        {
            get { return _lastName; }
            set
            {
                _lastName = value;
                OnPropertyChanged("Lastname");
            }
        }

        /// <summary>
        /// Starts as String.Empty for the same reason as _buildingVillage: the check in
        /// SendFeedback compares against String.Empty.
        /// </summary>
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

        async Task SendFeedback()
        {
            if (_buildingVillage == String.Empty)
            {
                await Application.Current.MainPage.DisplayAlert("Building/Village Required",
                    "Please enter the Building or Village name where your property is located.",
                    "OK");
                return;
            }

            // The name fields start as null, so these checks use IsNullOrEmpty instead of
            // comparing with String.Empty.
            if (String.IsNullOrEmpty(_firstName))
            {
                await Application.Current.MainPage.DisplayAlert("Firstname Required",
                    "Please enter your first name.",
                    "OK");
                return;
            }

            if (String.IsNullOrEmpty(_lastName))
            {
                await Application.Current.MainPage.DisplayAlert("Lastname Required",
                    "Please enter your last name.",
                    "OK");
                return;
            }

            if (_email == String.Empty)
            {
                await Application.Current.MainPage.DisplayAlert("Email Required",
                    "Please enter your email address.",
                    "OK");
                return;
            }

            // This guard runs after validation, so a repeated tap still sees the alerts but
            // returns here before a second post.
            if (IsBusy)
                return;

            IsBusy = true;

            var feedback = new AreasFeedback
            {
                BuildingVillage = _buildingVillage,
                Firstname = _firstName,
                Lastname = _lastName,
                Email = _email
            };

            try
            {
                if (Utilities.IsConnected())
                {
                    var registrant = await MiscellaneousAPI.PostAreasFeedback(feedback);

                    // A null registrant leaves the try with nothing shown, and IsBusy is reset at
                    // the end.
                    if (registrant != null)
                    {
                        if (registrant.IsSpecialAddress == "N")
                        {
                            await Application.Current.MainPage.DisplayAlert("Info", 
                                "Unfortunately, as of now we do not provide cleaning services in your area. We’ll keep you updated if your area becomes available to us. Thank You.", "OK");
                            await Navigation.PopToRootAsync(true);
                            // This branch returns early and skips the last line, so IsBusy is
                            // reset here.
                            IsBusy = false;
                            return;
                        }
                        // Any IsSpecialAddress other than "N", null included, leads here.
                        await Navigation.PushAsync(new SignUp(registrant), true);
                    }
                }
                else
                {
                    await Utilities.Notify("Notice", "No Internet Connection!", false);
                }
            }
            catch (TaskCanceledException)
            {
                // The alert is queued on the main thread, not awaited, so IsBusy is reset before
                // it closes.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert("Info", "Could not connect to DALSATRA server. Please try again later.", "OK");
                });
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert("Info", ex.Message ?? "", "OK");
                });
            }

            // Re-enables the command after the sign-up push, offline notice, null result or a
            // caught exception.
            IsBusy = false;
        }
    }
}
