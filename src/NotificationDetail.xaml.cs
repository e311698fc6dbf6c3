/*
 * Displays one notification log entry on a XAML page, passing the entry and the page's navigation
 * to a view model that becomes its binding source.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DALSATRA.ViewModel;
using DALSATRA.Model;

namespace DALSATRA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationDetail : ContentPage
    {
        public NotificationDetailViewModel NotificationDetailViewModel;

        public NotificationDetail(MobileNotificationLog oMobileNotificationLog)
        {
            InitializeComponent();

            // One instance serves as both binding source and public field, so callers reach what
            // the XAML binds to.
            BindingContext = NotificationDetailViewModel = new NotificationDetailViewModel(Navigation, oMobileNotificationLog);
        }
    }
}
