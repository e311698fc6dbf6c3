/*
 * Shows booking schedules for one area by binding the page to a view model built from its
 * Navigation and area ID; tapping a row hands that item to the view model's
 * SelectedBookingSchedule.
 */
using DALSATRA.ViewModel;
using DALSATRA.Model;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSATRA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleListPage
    {
		public ScheduleListViewModel ScheduleListViewModel;
        public ScheduleListPage(int areaID)
        {
            InitializeComponent();

            // The same instance is kept in the field so the tap handler can reach it without
            // casting BindingContext.
            BindingContext = ScheduleListViewModel = new ScheduleListViewModel(Navigation, areaID);
		}
        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null) return;
            // An item that is not a BookingSchedule is passed on as null.
            ScheduleListViewModel.SelectedBookingSchedule = e.Item as BookingSchedule;

            //deselect row
            ((ListView)sender).SelectedItem = null;
        }
    
    }
}
