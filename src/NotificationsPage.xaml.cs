/*
 * Lists the customer's notifications through NotificationsViewModel. Tapping one opens
 * NotificationDetail, and the list is refreshed each time the page appears.
 */
using DALSATRA.Model;
using DALSATRA.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSATRA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsPage : ContentPage
    {
        public NotificationsViewModel NotificationsViewModel;

        public NotificationsPage()
        {
            InitializeComponent();
            BindingContext = NotificationsViewModel = new NotificationsViewModel();
        }

        private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
            // Clearing SelectedItem first lets the same row be tapped again. An item that is not a
            // MobileNotificationLog opens nothing.
            if (e.Item is MobileNotificationLog mobileNotificationLog)
                await Navigation.PushAsync(new NotificationDetail(mobileNotificationLog), true);
        }

        protected override void OnAppearing()
        {
            // Shows what a detail page read or deleted.
            NotificationsViewModel.RefreshNotifications();
            base.OnAppearing();
        }
    }
}
