/*
 * Shows a booking log through a view model that also gets the page's navigation, and hands each
 * tapped list row to it unless the view model is busy.
 */
using Xamarin.Forms;
using DALSATRA.Model;
using DALSATRA.ViewModel;
using Xamarin.Forms.Xaml;

namespace DALSATRA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingDetailsPage : ContentPage
    {
        public BookingDetailsViewModel BookingDetailsViewModel;

        public BookingDetailsPage(BookingLog oBookingLog)
        {
            InitializeComponent();
            BindingContext = BookingDetailsViewModel = new BookingDetailsViewModel(oBookingLog, Navigation);
        }

        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
			if (e.Item == null)
            {
				return;
            }	
			
			if (BookingDetailsViewModel.IsBusy)
			{
				return;
			}	

			// A row that is not a BookingSchedule is stored as null; the selection is then cleared
			// so the row does not stay highlighted.
			BookingDetailsViewModel.BookingSchedule = e.Item as BookingSchedule;
			
			((ListView)sender).SelectedItem = null;
        }
    }
}
