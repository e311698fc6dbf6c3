/*
 * Backs the booking details page by wrapping one BookingLog, exposing its fields for binding and
 * sending schedule changes to ScheduleSelectionPage or BookingAPI. IsBusy serialises these flows:
 * NavigateToScheduleSelection, CancelSchedule and RefreshBookingLog each return at once while it
 * is set. Its setter also re-evaluates the ADD command. A refresh fetches every booking log and
 * swaps in the one with the same BookingLogID.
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
    /// Shows one booking and its schedules. A tapped schedule can be cancelled or rescheduled,
    /// and ADD books another while credits remain. After each change the booking is read again
    /// from the back end.
    /// </summary>
    public class BookingDetailsViewModel : INotifyPropertyChanged
    {
        readonly INavigation Navigation;

        public BookingDetailsViewModel(BookingLog oBookingLog, INavigation oNavigation)
        {
            Navigation = oNavigation;
            _bookingLog = oBookingLog;

            // The command parameter becomes the Action in the selection settings, with no existing
            // schedule, so ADD books a new slot. The command is enabled only when the view model
            // is idle and Capacity is above zero.
            NavigateToScheduleSelectionCommand = new Command<string>(async (action) => {
                await NavigateToScheduleSelection(action, null);
            }, (action) => {
                return !IsBusy && CanAddSchedule;
            });
        }

        public Command NavigateToScheduleSelectionCommand { get; }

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
                // This is the only place the command is re-evaluated, so a new Capacity from a
                // refresh takes effect when RefreshBookingLog clears IsBusy.
                NavigateToScheduleSelectionCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Every shown field reads the booking, so a new booking raises a change for all of them.
        /// </summary>
        BookingLog _bookingLog;
        public BookingLog BookingLog
        {
            get { return _bookingLog; }
            set
            {
                _bookingLog = value;
                OnPropertyChanged(string.Empty);
            }
        }

        public string BuildingName => _bookingLog.BuildingName;
        public string Unit => _bookingLog.Unit;
        public string ServiceType => _bookingLog.ServiceType;
        public decimal TotalAmount => _bookingLog.TotalAmount;
        public string PaymentType => _bookingLog.PaymentType;
        public string Status => _bookingLog.Status;
        public DateTime DateBooked => _bookingLog.DateBooked;
        public DateTime? PackageExpiryDate => _bookingLog.PackageExpiryDate;
        public bool ShowCreditExpiry => _bookingLog.PackageExpiryDate != null;
        public int RemainingCapacity => _bookingLog.Capacity;
        /// <summary>
        /// With Capacity 0 the ADD command is disabled. Reschedule from the action sheet calls
        /// NavigateToScheduleSelection directly and skips this check.
        /// </summary>
        public bool CanAddSchedule => _bookingLog.Capacity > 0;
        public List<BookingSchedule> DateTimeslots => _bookingLog.DateTimeslots;

        /// <summary>
        /// A tapped schedule offers to be rescheduled or cancelled.
        /// </summary>
        BookingSchedule _bookingSchedule;
        public BookingSchedule BookingSchedule
        {
            get { return _bookingSchedule; }
            set
            {
                _bookingSchedule = value;
                OnPropertyChanged("BookingSchedule");

                // Setting the schedule to null shows nothing. The sheet is queued on the main
                // thread, so the setter returns before the sheet appears.
                if (_bookingSchedule != null)
                    Device.BeginInvokeOnMainThread(async () => await ChooseScheduleAction(_bookingSchedule));
            }
        }

        async Task ChooseScheduleAction(BookingSchedule bookingSchedule)
        {
            // Any result other than the two action titles, such as Close, leaves everything as it
            // is.
            string action = await Application.Current.MainPage.DisplayActionSheet(bookingSchedule.BookingScheduleFormat, "Close", null, "Reschedule", "Cancel Schedule");

            if (action == "Reschedule")
            {
                await NavigateToScheduleSelection(action, bookingSchedule);
            }
            else if (action == "Cancel Schedule")
            {
                if (await Application.Current.MainPage.DisplayAlert("Cancel Schedule",
                    "Are you sure you want to cancel " + bookingSchedule.BookingScheduleFormat + "?", "YES", "NO"))
                {
                    // Cancelling needs YES first; NO leaves the schedule untouched.
                    await CancelSchedule(bookingSchedule);
                }
            }
        }

        async Task NavigateToScheduleSelection(string action, BookingSchedule bookingSchedule)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            // The area and package code go to the page's constructor. The settings carry the
            // booking ID, the schedule being moved (null for ADD) and the package expiry as
            // EndDate.
            ScheduleSelectionPage scheduleSelectionPage = new ScheduleSelectionPage(_bookingLog.AreaID, new ScheduleSelectionSettings
            {
                Action = action,
                BookingLogID = _bookingLog.BookingLogID,
                BookingSchedule = bookingSchedule,
                EndDate = _bookingLog.PackageExpiryDate
            }, _bookingLog.PackageCode);
            // The selection page books the schedule itself; this page then reads the booking again.
            scheduleSelectionPage.ScheduleSelectionViewModel.PropertyChanged += (s, e) => {
                switch (e.PropertyName)
                {
                    case nameof(ScheduleSelectionViewModel.BookingSchedule):
                        Device.BeginInvokeOnMainThread(async () => await RefreshBookingLog());
                        break;
                }
            };

            // PushAsync completes once the page is shown, not when it closes, so IsBusy clears
            // while the selection page is still open.
            await Navigation.PushAsync(scheduleSelectionPage, true);
            IsBusy = false;
        }

        async Task CancelSchedule(BookingSchedule bookingSchedule)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            bool result = false;

            await Utilities.CallServer(async () =>
            {
                result = await BookingAPI.CancelBooking(_bookingLog.BookingLogID, bookingSchedule);
                // A failed cancel shows BookingErrorPage modally, and result stays false, so no
                // refresh follows.
                if (!result)
                    await Navigation.PushModalAsync(new BookingErrorPage(), true);
            });

            // IsBusy must be cleared before the refresh, because RefreshBookingLog returns at once
            // while busy.
            IsBusy = false;

            if (result)
                await RefreshBookingLog();
        }

        async Task RefreshBookingLog()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            await Utilities.CallServer(async () =>
            {
                List<BookingLog> listBookingLogs = await BookingAPI.GetBookingLogs();
                // A null list, or a list without this booking, leaves the shown booking unchanged.
                BookingLog bookingLog = listBookingLogs?.Find(x => x.BookingLogID == _bookingLog.BookingLogID);

                if (bookingLog != null)
                    BookingLog = bookingLog;
            });

            IsBusy = false;
        }
    }
}
