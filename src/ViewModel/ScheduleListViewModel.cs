/*
 * Keeps the slots picked for a new booking, with Capacity counting how many more can be added.
 * Adding pushes a ScheduleSelectionPage and listens to its view model. Each BookingSchedule it
 * publishes is appended to a copy of ListSchedules, and Capacity drops by one. Removal asks for
 * confirmation, drops the slot from a copy and raises Capacity by one. GoCleanPackage must be set
 * before adding, because its PackageCode goes to the selection page. CanAddSchedule and
 * CanConfirmSchedule follow from these two values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DALSATRA.Model;
using Xamarin.Forms;

namespace DALSATRA.ViewModel
{
    /// <summary>
    /// Holds the slots chosen for a new booking. Each slot added uses one of the package's
    /// Capacity and each slot removed gives it back. CONFIRM hands the list to the booking form
    /// through HasConfirmedSchedules.
    /// </summary>
    public class ScheduleListViewModel : INotifyPropertyChanged
    {
        readonly INavigation Navigation;
        /// <summary>
        /// Passed to each selection page so that it loads this area's bookable dates.
        /// </summary>
        readonly int AreaID;

        public ScheduleListViewModel(INavigation oNavigation, int areaID)
        {
            Navigation = oNavigation;
            AreaID = areaID;

            NavigateToScheduleSelectionCommand = new Command(async () => {
                await NavigateToScheduleSelection();
            }, () => {
                return !IsBusy;
            });
            ConfirmSchedulesCommand = new Command(async () => {
                await ConfirmSchedules();
            }, () => {
                return !IsBusy;
            });
        }

        public Command NavigateToScheduleSelectionCommand { get; }
        public Command ConfirmSchedulesCommand { get; }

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
                NavigateToScheduleSelectionCommand.ChangeCanExecute();
                ConfirmSchedulesCommand.ChangeCanExecute();
            }
        }

        public GoCleanPackage GoCleanPackage { get; set; }

        int _capacity;
        public int Capacity
        {
            get { return _capacity; }
            set
            {
                _capacity = value;
                OnPropertyChanged("Capacity");
                // CanAddSchedule is computed from Capacity, so its change is raised here too. For
                // example, Capacity going from 1 to 0 after an add disables adding.
                OnPropertyChanged("CanAddSchedule");
            }
        }

        List<BookingSchedule> _listSchedules = new List<BookingSchedule>();
        public List<BookingSchedule> ListSchedules
        {
            get { return _listSchedules; }
            set
            {
                _listSchedules = value;
                OnPropertyChanged("ListSchedules");
                // CanConfirmSchedule is refreshed only through this setter, which is why every
                // change replaces the list instead of editing it in place.
                OnPropertyChanged("CanConfirmSchedule");
            }
        }

        /// <summary>
        /// Zero or negative blocks adding. With Capacity 2, two adds bring it to 0 and give false;
        /// one removal brings it back to 1 and gives true.
        /// </summary>
        public bool CanAddSchedule => _capacity > 0;

        public bool CanConfirmSchedule => _listSchedules.Count > 0;

        bool _hasConfirmedSchedules;
        public bool HasConfirmedSchedules
        {
            get { return _hasConfirmedSchedules; }
            set
            {
                _hasConfirmedSchedules = value;
                OnPropertyChanged("HasConfirmedSchedules");
            }
        }

        /// <summary>
        /// A tapped slot is offered for removal. A removed slot gives its credit back.
        /// </summary>
        BookingSchedule _selectedBookingSchedule;
        public BookingSchedule SelectedBookingSchedule
        {
            get { return _selectedBookingSchedule; }
            set
            {
                _selectedBookingSchedule = value;
                OnPropertyChanged("SelectedBookingSchedule");

                // Null is skipped, so clearing the selection does not prompt.
                // BeginInvokeOnMainThread shows the prompt after the setter has returned.
                if (_selectedBookingSchedule != null)
                    Device.BeginInvokeOnMainThread(async () => await RemoveSchedule(_selectedBookingSchedule));
            }
        }

        async Task RemoveSchedule(BookingSchedule bookingSchedule)
        {
            if (await Application.Current.MainPage.DisplayAlert("Remove Schedule",
                "Remove " + bookingSchedule.BookingScheduleFormat + "?", "YES", "NO"))
            {
                // Works on a copy so the setter receives a new list. Remove drops the first item
                // equal to the tapped slot.
                List<BookingSchedule> listSchedules = new List<BookingSchedule>(_listSchedules);
                listSchedules.Remove(bookingSchedule);
                ListSchedules = listSchedules;
                // Credit comes back only when the user answers YES; NO leaves the list and
                // Capacity as they were.
                Capacity++;
            }
        }

        async Task NavigateToScheduleSelection()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            ScheduleSelectionPage scheduleSelectionPage = new ScheduleSelectionPage(AreaID, new ScheduleSelectionSettings(), GoCleanPackage.PackageCode);
            // The slot is taken once the selection page has accepted it.
            scheduleSelectionPage.ScheduleSelectionViewModel.PropertyChanged += (s, e) => {
                // Each BookingSchedule notification from that view model appends one slot and uses
                // one unit of Capacity. Other property changes are ignored.
                switch (e.PropertyName)
                {
                    case nameof(ScheduleSelectionViewModel.BookingSchedule):
                        ScheduleSelectionViewModel scheduleSelectionViewModel = (ScheduleSelectionViewModel)s;
                        // Copies the current list and adds the new slot at the end through the
                        // collection initializer.
                        ListSchedules = new List<BookingSchedule>(_listSchedules) { scheduleSelectionViewModel.BookingSchedule };
                        Capacity--;
                        break;
                }
            };

            await Navigation.PushAsync(scheduleSelectionPage, true);
            // Cleared once the page is pushed, not when the user leaves it; the handler above runs
            // later, while the selection page is open.
            IsBusy = false;
        }

        async Task ConfirmSchedules()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            // Set before the pop, so a listener on HasConfirmedSchedules is told while this page
            // is still on the stack.
            HasConfirmedSchedules = true;
            await Navigation.PopAsync(true);
            IsBusy = false;
        }
    }
}
