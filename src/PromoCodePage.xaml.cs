/*
 * Builds a Xamarin.Forms page whose XAML bindings resolve against a PromoCodeViewModel made from
 * the page's Navigation and the booking amount passed in.
 */
using DALSATRA.Model;
using DALSATRA.ViewModel;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSATRA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PromoCodePage : ContentPage
    {
        public PromoCodeViewModel PromoCodeViewModel;
        public PromoCodePage(BookingAmount bookingAmount)
        {
            InitializeComponent();
            // The public field and the binding context refer to the same view model instance.
            BindingContext = PromoCodeViewModel = new PromoCodeViewModel(Navigation, bookingAmount);
        }
    }
}
