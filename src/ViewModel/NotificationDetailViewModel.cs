/*
 * Backs the detail page for one MobileNotificationLog. Opening the page marks an unread log as
 * read on the server. DeleteNotificationsCommand deletes the log on the server, removes it from
 * Utilities.ListMobileNotificationLogs and pops the page. Both calls go through the local
 * CallServer wrapper, which sets IsBusy, so a delete made while the read call is still running is
 * dropped.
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
    /// Shows one notification, marks it read when it opens, and deletes it on request.
    /// </summary>
    public class NotificationDetailViewModel : INotifyPropertyChanged
    {
        readonly INavigation Navigation;

        public NotificationDetailViewModel(INavigation oNavigation, MobileNotificationLog oMobileNotificationLog)
        {
            Navigation = oNavigation;
            MobileNotificationLog = oMobileNotificationLog;

            DeleteNotificationsCommand = new Command(async () => {
                await CallServer(async () => {
                    if (await CustomerAPI.DeleteMobileNotificationLog_Async(MobileNotificationLog.MobileNotificationLogID))
                    {
                        // Removing the log from the shared list keeps
                        // NotificationsViewModel.RefreshNotifications from listing it again.
                        Utilities.ListMobileNotificationLogs.Remove(MobileNotificationLog);
                        await Navigation.PopAsync(true);
                    }
                });
            }, () => {
                return !IsBusy;
            });

            // The log is the one in Utilities.ListMobileNotificationLogs, so the list shows it read.
            if (!oMobileNotificationLog.IsRead)
                CallServer(async () => {
                    // The flag is set locally only after the server accepts the read. If the call
                    // fails, the log stays unread and the read is tried again the next time this
                    // log's page opens.
                    if (await CustomerAPI.ReadMobileNotificationLog_Async(MobileNotificationLog.MobileNotificationLogID))
                        MobileNotificationLog.IsRead = true;
                });
        }

        public Command DeleteNotificationsCommand { get; }

        public MobileNotificationLog MobileNotificationLog { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        bool _isBusy = false;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
                DeleteNotificationsCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Runs one server call while busy, with the connection check and the usual alerts.
        /// </summary>
        async Task CallServer(Func<Task> call)
        {
            // A call made while another one runs is dropped, not queued.
            if (IsBusy)
                return;

            IsBusy = true;

            await Utilities.CallServer(call);

            // Resetting IsBusy re-enables the delete command through its setter.
            IsBusy = false;
        }
    }
}
