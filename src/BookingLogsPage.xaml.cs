/*
 * Code-behind for the booking logs page: it creates the view model used as binding context, passes
 * a tapped row's item to it and clears the selection, and refreshes the logs on each appearance
 * unless the view model reports IsInitial.
 */
using DALSATRA.Model;
using DALSATRA.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSATRA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingLogsPage : ContentPage
    {
        public BookingLogsViewModel BookingLogsViewModel;

        public BookingLogsPage()
        {
            InitializeComponent();

            // The same instance is kept in the field so the handlers below reach it.
            BindingContext = BookingLogsViewModel = new BookingLogsViewModel(Navigation);
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // don't do anything if we just de-selected the row
            if (e.Item == null)
            {
                return;
            }

            // The as cast gives null for items that are not a BookingLog.
            BookingLogsViewModel.BookingLog = e.Item as BookingLog;
            ((ListView)sender).SelectedItem = null; //de-select the row
        }

        protected override void OnAppearing()
        {
            if(!BookingLogsViewModel.IsInitial)
                BookingLogsViewModel.RefreshBookingLogCommand.Execute(null);

            base.OnAppearing();
        }
    }
}
