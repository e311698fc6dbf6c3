/*
 * Loads the customer's booking history from BookingAPI into BookingLogList for binding, and opens
 * a booking's details page when one is selected. The constructor starts the first load at once by
 * executing RefreshBookingLogCommand, and later refreshes go through the same command. IsBusy
 * gates that command: its setter calls ChangeCanExecute so the bound control disables while a load
 * runs, and RefreshBookingLog also returns early if a load is already under way.
 */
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
    /// Lists the customer's bookings. The first load runs from the constructor while IsInitial is
    /// set; the page refreshes on every later appearing.
    /// </summary>
    public class BookingLogsViewModel : INotifyPropertyChanged
    {
        readonly INavigation Navigation;

        public BookingLogsViewModel(INavigation oNavigation)
        {
            Navigation = oNavigation;

            RefreshBookingLogCommand = new Command(async () => {
                await RefreshBookingLog();
            }, () => {
                return !IsBusy;
            });

            // Runs without being awaited, so the constructor returns before the server answers and
            // the page first binds to the empty initial list.
            RefreshBookingLogCommand.Execute(null);
        }

        public Command RefreshBookingLogCommand { get; }

        public string RefreshIcon { get; set; } = "refresh.png";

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
                RefreshBookingLogCommand.ChangeCanExecute();
            }
        }

        public bool IsInitial { get; set; } = true;

        List<BookingLog> _bookingLogList = new List<BookingLog>();
        public List<BookingLog> BookingLogList
        {
            get { return _bookingLogList; }
            set
            {
                _bookingLogList = value;
                OnPropertyChanged("BookingLogList");
            }
        }

        /// <summary>
        /// A tapped booking opens its details.
        /// </summary>
        BookingLog _bookingLog;
        public BookingLog BookingLog
        {
            get { return _bookingLog; }
            set
            {
                _bookingLog = value;
                OnPropertyChanged("BookingLog");

                // A null selection is skipped, so clearing the selection does not navigate; the
                // push is queued on the main thread and not awaited, so the setter returns at
                // once.
                if (_bookingLog != null)
                    Device.BeginInvokeOnMainThread(async () => await Navigation.PushAsync(new BookingDetailsPage(_bookingLog), true));
            }
        }

        async Task RefreshBookingLog()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            await Utilities.CallServer(async () =>
            {
                BookingLogList = await BookingAPI.GetBookingLogs();
            });

            // IsInitial turns false once the first load has returned, whether or not the call
            // succeeded.
            IsInitial = false;
            IsBusy = false;
        }
    }
}
