/*
 * Loads the area's bookable dates from BookingAPI and builds three things from them: calendar
 * events, a per-day timeslot dictionary and the blackout days between Today and the last date. The
 * page sets BookingTimeslot from the user's pick. ConfirmSchedule then finds the date that holds
 * that timeslot in _listBookingDates and builds a BookingSchedule. By Settings.Action it
 * reschedules, adds, or only validates. On success it publishes BookingSchedule, which
 * ScheduleListViewModel listens for, and pops; otherwise it shows the error page modally. The
 * constructor starts the first load, and IsBusy keeps loading and confirming from overlapping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DALSATRA.Helpers;
using DALSATRA.Model;
using DALSATRA.Services;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;

namespace DALSATRA.ViewModel
{
    /// <summary>
    /// Shows the area's bookable dates on the calendar, one event per timeslot, with the days
    /// between that have none blacked out. ADD takes the chosen timeslot as the settings say
    /// (a new booking's slot, an added schedule or a reschedule) and hands it back through
    /// BookingSchedule.
    /// </summary>
    public class ScheduleSelectionViewModel : INotifyPropertyChanged
    {
        readonly INavigation Navigation;
        readonly ScheduleSelectionSettings Settings;
        readonly int AreaID;
        readonly string PackageCode;
        /// <summary>
        /// Dates from the last load that returned a list. ConfirmSchedule searches it, so it must
        /// be the list BookingTimeslot came from.
        /// </summary>
        List<BookingDate> _listBookingDates = new List<BookingDate>();

        public ScheduleSelectionViewModel(INavigation oNavigation, ScheduleSelectionSettings oSettings, int areaID, string packageCode)
        {
            Navigation = oNavigation;
            Settings = oSettings;
            AreaID = areaID;
            PackageCode = packageCode;

            ConfirmScheduleCommand = new Command(async () => {
                await ConfirmSchedule();
            }, () => {
                return !IsBusy;
            });
            RefreshCalendarPropertyCommand = new Command(async () => {
                await RefreshCalendar();
            }, () => {
                return !IsBusy;
            });

            // Starts the first load without awaiting it; the constructor returns while it runs.
            RefreshCalendarPropertyCommand.Execute(null);
        }

        public Command ConfirmScheduleCommand { get; }
        public Command RefreshCalendarPropertyCommand { get; }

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
                ConfirmScheduleCommand.ChangeCanExecute();
                RefreshCalendarPropertyCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// False while a load runs. It becomes true afterwards even if no dates came back.
        /// </summary>
        bool _isReady;
        public bool IsReady
        {
            get { return _isReady; }
            set { _isReady = value; OnPropertyChanged("IsReady"); }
        }

        CalendarEventCollection _calendarEventCollection = new CalendarEventCollection();
        public CalendarEventCollection CalendarEventCollection
        {
            get { return _calendarEventCollection; }
            set { _calendarEventCollection = value; OnPropertyChanged("CalendarEventCollection"); }
        }

        List<DateTime> _listBlackoutDates = new List<DateTime>();
        public List<DateTime> ListBlackoutDates
        {
            get { return _listBlackoutDates; }
            set { _listBlackoutDates = value; OnPropertyChanged("ListBlackoutDates"); }
        }

        DateTime _calendarMinDate = DateTime.Today;
        public DateTime CalendarMinDate
        {
            get { return _calendarMinDate; }
            set { _calendarMinDate = value; OnPropertyChanged("CalendarMinDate"); }
        }

        /// <summary>
        /// Both bounds are Today until a load finishes. Then the max becomes the latest returned
        /// date, or stays Today if none is later.
        /// </summary>
        DateTime _calendarMaxDate = DateTime.Today;
        public DateTime CalendarMaxDate
        {
            get { return _calendarMaxDate; }
            set { _calendarMaxDate = value; OnPropertyChanged("CalendarMaxDate"); }
        }

        /// <summary>
        /// Each day's timeslots, in the order of that day's calendar events, so the page can take
        /// the picker's index into the day's list.
        /// </summary>
        public Dictionary<DateTime, List<BookingTimeslot>> DictionaryTimeslots { get; set; } = new Dictionary<DateTime, List<BookingTimeslot>>();

        List<string> _timeslots = new List<string>();
        public List<string> Timeslots
        {
            get { return _timeslots; }
            set { _timeslots = value; OnPropertyChanged("Timeslots"); }
        }

        /// <summary>
        /// Set by the page, and cleared on each successful load so that a slot from an older list
        /// is not confirmed.
        /// </summary>
        public BookingTimeslot BookingTimeslot { get; set; }

        BookingSchedule _bookingSchedule;
        public BookingSchedule BookingSchedule
        {
            get { return _bookingSchedule; }
            // Raising this notification is what makes ScheduleListViewModel append the slot and
            // use one unit of Capacity.
            set { _bookingSchedule = value; OnPropertyChanged("BookingSchedule"); }
        }

        async Task RefreshCalendar()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            IsReady = false;

            await Utilities.CallServer(async () =>
            {
                // Without EndDate the query runs from today by package code. With EndDate it asks
                // for the range from today to that date, and the package code is not sent.
                List<BookingDate> listBookingDates = Settings.EndDate == null
                    ? await BookingAPI.GetBookableDates_Async(DateTime.Today, AreaID, PackageCode)
                    : await BookingAPI.GetBookableDates_Async(DateTime.Today, Settings.EndDate.Value, AreaID);

                if (listBookingDates != null)
                {
                    CalendarEventCollection calendarEventCollection = new CalendarEventCollection();
                    Dictionary<DateTime, List<BookingTimeslot>> dictionaryTimeslots = new Dictionary<DateTime, List<BookingTimeslot>>();
                    // Starts at today, so the calendar range never ends before today.
                    DateTime maxDate = DateTime.Today;

                    foreach (BookingDate bookingDate in listBookingDates)
                    {
                        // Keyed by the date at midnight so day lookups match whatever time part
                        // the server sent. A later entry for the same day replaces the earlier
                        // one's list.
                        dictionaryTimeslots[bookingDate.Date.Date] = bookingDate.Timeslots;
                        foreach (BookingTimeslot bookingTimeslot in bookingDate.Timeslots)
                        {
                            // One event per timeslot. For example, a date of the 10th with
                            // TimeFrom 9:00 and TimeTo 11:00 gives an event from 09:00 to 11:00 on
                            // the 10th.
                            calendarEventCollection.Add(new CalendarInlineEvent
                            {
                                StartTime = bookingDate.Date.Date.Add(bookingTimeslot.TimeFrom),
                                EndTime = bookingDate.Date.Date.Add(bookingTimeslot.TimeTo),
                                Subject = "Available"
                            });
                        }
                        if (bookingDate.Date.Date > maxDate)
                            maxDate = bookingDate.Date.Date;
                    }

                    // Every day in range without a timeslot is blacked out.
                    List<DateTime> listBlackoutDates = new List<DateTime>();
                    // Example: today is the 1st, maxDate is the 4th and only the 1st and 4th have
                    // timeslots, so the 2nd and 3rd are blacked out. A day whose list is empty is
                    // blacked out as well.
                    for (DateTime date = DateTime.Today; date <= maxDate; date = date.AddDays(1))
                    {
                        if (!dictionaryTimeslots.ContainsKey(date) || dictionaryTimeslots[date].Count == 0)
                            listBlackoutDates.Add(date);
                    }

                    // The state is replaced only when a list came back; on null, the previous
                    // calendar and selection stay.
                    _listBookingDates = listBookingDates;
                    DictionaryTimeslots = dictionaryTimeslots;
                    // Clears the chosen slot and the shown times, because the new list may no
                    // longer hold them.
                    BookingTimeslot = null;
                    Timeslots = new List<string>();
                    CalendarMinDate = DateTime.Today;
                    CalendarMaxDate = maxDate;
                    ListBlackoutDates = listBlackoutDates;
                    CalendarEventCollection = calendarEventCollection;
                }
            });

            // Set after CallServer returns, whatever the result, so the calendar is shown again.
            IsReady = true;
            IsBusy = false;
        }

        /// <summary>
        /// A new booking's slot is checked with the back end; an added schedule or a reschedule is
        /// booked at once. A refused booking shows BookingErrorPage.
        /// </summary>
        async Task ConfirmSchedule()
        {
            // This check comes before the busy check, so the alert is shown even while a request
            // runs.
            if (BookingTimeslot == null)
            {
                await Application.Current.MainPage.DisplayAlert("Schedule Required",
                    "Please choose a date and time.",
                    "OK");
                return;
            }

            if (IsBusy)
                return;

            IsBusy = true;

            // Takes the first date whose Timeslots list holds the chosen timeslot, compared by the
            // list's equality.
            BookingDate bookingDate = _listBookingDates.Find(x => x.Timeslots.Contains(BookingTimeslot));
            // The date is cut to midnight, and the times are copied from the chosen timeslot.
            BookingSchedule bookingSchedule = new BookingSchedule
            {
                BookingDateID = bookingDate.BookingDateID,
                BookingTimeslotID = BookingTimeslot.BookingTimeslotID,
                BookingDate = bookingDate.Date.Date,
                TimeFrom = BookingTimeslot.TimeFrom,
                TimeTo = BookingTimeslot.TimeTo
            };

            await Utilities.CallServer(async () =>
            {
                bool result;
                switch (Settings.Action)
                {
                    // A reschedule sends the old IDs from Settings.BookingSchedule along with the
                    // new ones, so that schedule must be set for this action.
                    case "Reschedule":
                        result = await BookingAPI.RescheduleBooking(new ScheduleRebooking
                        {
                            BookingLogID = Settings.BookingLogID,
                            OldBookingDateID = Settings.BookingSchedule.BookingDateID,
                            OldBookingTimeslotID = Settings.BookingSchedule.BookingTimeslotID,
                            BookingDateID = bookingSchedule.BookingDateID,
                            BookingTimeslotID = bookingSchedule.BookingTimeslotID
                        });
                        break;
                    case "Add":
                        result = await BookingAPI.AddBookingSchedule_Async(new AddBookingSchedule
                        {
                            BookingLogID = Settings.BookingLogID,
                            BookingDateID = bookingSchedule.BookingDateID,
                            BookingTimeslotID = bookingSchedule.BookingTimeslotID
                        });
                        break;
                    // Any other Action, null included, only asks the back end to validate the date
                    // and timeslot IDs.
                    default:
                        result = await BookingAPI.ValidateBooking_Async(bookingSchedule.BookingDateID, bookingSchedule.BookingTimeslotID);
                        break;
                }

                // On success BookingSchedule is published before the pop. On false the page stays
                // open under the modal error page, and BookingSchedule keeps its old value.
                if (result)
                {
                    BookingSchedule = bookingSchedule;
                    await Navigation.PopAsync(true);
                }
                else
                {
                    await Navigation.PushModalAsync(new BookingErrorPage(), true);
                }
            });

            // Cleared after CallServer returns, whether it succeeded, failed or the page was
            // popped.
            IsBusy = false;
        }
    }
}
