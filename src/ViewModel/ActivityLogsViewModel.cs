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

            await Utilities.CallServer(async () =>
            {
                ActivityLogList = await CustomerAPI.GetActivityLogs_Async();
            });

            IsBusy = false;
        }
    }
}
