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
    /// Loads the signed-in customer's activity logs once, when the page is made.
    /// </summary>
    public class ActivityLogsViewModel : INotifyPropertyChanged
    {
        public ActivityLogsViewModel()
        {
            // Not awaited: the page shows at once and the rows follow on the main thread.
            LoadActivityLogs();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        bool _isBusy = false;
        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; OnPropertyChanged("IsBusy"); }
        }

        List<ActivityLog> _activityLogList;
        public List<ActivityLog> ActivityLogList
        {
            get { return _activityLogList; }
            set { _activityLogList = value; OnPropertyChanged("ActivityLogList"); }
        }

        async Task LoadActivityLogs()
        {
            IsBusy = true;

            try
            {
                if (Utilities.IsConnected())
                    ActivityLogList = await CustomerAPI.GetActivityLogs_Async();
                else
                    await Utilities.Notify("Notice", "No Internet Connection!", false);
            }
            catch (TaskCanceledException)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert("Info", "Could not connect to DALSATRA server. Please try again later.", "OK");
                });
            }
            catch (UnauthorizedLoginException ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert("Info", ex.Message ?? "", "OK");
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
                    await Application.Current.MainPage.DisplayAlert("Info", ex.Message ?? "", "OK");
                });
            }

            IsBusy = false;
        }
    }
}
