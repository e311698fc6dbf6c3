/*
 * Both service commands pass the bound service string to SelectPackage. SelectPackage sets IsBusy
 * around the server call, and IsBusy both disables the two commands through CanExecute and clears
 * CanFocusOnOthers, so only one package request runs at a time. The info command has no busy check
 * and simply opens an in-app browser at one of two configured addresses.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DALSATRA.Helpers;
using DALSATRA.Model;
using DALSATRA.Services;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Xamarin.Forms;

namespace DALSATRA.ViewModel
{
    /// <summary>
    /// Picks a service. The chosen service's package comes from the back end and is handed to the
    /// booking form through GoCleanPackage, then the page closes.
    /// </summary>
    public class ServiceTypeViewModel : INotifyPropertyChanged
    {
        readonly INavigation Navigation;

        public ServiceTypeViewModel(INavigation oNavigation)
        {
            Navigation = oNavigation;

            GoCleanServiceCommand = new Command<string>(async (service) => {
                await SelectPackage(service);
            }, (service) => {
                // Refuses the command while a package request is running; IsBusy's setter calls
                // ChangeCanExecute, so bound buttons disable and re-enable with it.
                return !IsBusy;
            });
            EnCleanServiceCommand = new Command<string>(async (service) => {
                await SelectPackage(service);
            }, (service) => {
                return !IsBusy;
            });
            // Any service string other than "enClean", null included, opens the GoClean address;
            // both browser bars get the same color.
            InfoCommand = new Command<string>(async (service) => await CrossShare.Current.OpenBrowser(
                service == "enClean" ? Configuration.EnCleanUrl : Configuration.GoCleanUrl,
                new BrowserOptions
                {
                    ChromeToolbarColor = new ShareColor { R = 11, G = 82, B = 181, A = 1 },
                    SafariBarTintColor = new ShareColor { R = 11, G = 82, B = 181, A = 1 }
                }));
        }

        public Command GoCleanServiceCommand { get; }
        public Command EnCleanServiceCommand { get; }
        public Command InfoCommand { get; }

        public string PlusIcon { get; set; } = "plusicon.png";
        public string InfoIcon { get; set; } = "infoicon.png";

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
                // Raising these changes is what enables the two service commands again once
                // SelectPackage clears IsBusy.
                CanFocusOnOthers = !_isBusy;
                OnPropertyChanged("IsBusy");
                GoCleanServiceCommand.ChangeCanExecute();
                EnCleanServiceCommand.ChangeCanExecute();
            }
        }

        GoCleanPackage _goCleanPackage;
        public GoCleanPackage GoCleanPackage
        {
            get { return _goCleanPackage; }
            set
            {
                _goCleanPackage = value;
                OnPropertyChanged("GoCleanPackage");
            }
        }

        async Task SelectPackage(string service)
        {
            // A second guard besides CanExecute: a call that arrives while a request runs returns
            // without asking the server.
            if (IsBusy)
                return;

            IsBusy = true;

            await Utilities.CallServer(async () =>
            {
                GoCleanPackage goCleanPackage = await BookingAPI.GetPackage(service);

                // A null package leaves this page open and GoCleanPackage unchanged, so the
                // customer can pick again.
                if (goCleanPackage != null)
                {
                    // Stored before PopAsync, so the value is already in place when the page
                    // closes.
                    GoCleanPackage = goCleanPackage;
                    await Navigation.PopAsync(true);
                }
            });

            // Runs only after CallServer and any pop have finished, so the commands stay disabled
            // through the navigation.
            IsBusy = false;
        }
    }
}
