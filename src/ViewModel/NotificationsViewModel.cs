using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DALSATRA.Helpers;
using DALSATRA.Model;

namespace DALSATRA.ViewModel
{
    /// <summary>
    /// Lists the notifications the menu loaded into Utilities.ListMobileNotificationLogs.
    /// </summary>
    public class NotificationsViewModel : INotifyPropertyChanged
    {
        public NotificationsViewModel()
        {
            RefreshNotifications();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        List<MobileNotificationLog> _mobileNotificationLogList;
        public List<MobileNotificationLog> MobileNotificationLogList
        {
            get { return _mobileNotificationLogList; }
            set { _mobileNotificationLogList = value; OnPropertyChanged("MobileNotificationLogList"); }
        }

        /// <summary>
        /// A new list each time, so the rows show logs read or deleted since.
        /// </summary>
        public void RefreshNotifications()
        {
            MobileNotificationLogList = new List<MobileNotificationLog>(Utilities.ListMobileNotificationLogs);
        }
    }
}
