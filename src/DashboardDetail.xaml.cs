/*
 * Code-behind for a Xamarin.Forms page: it builds the compiled XAML UI, then binds it to a view
 * model that is given this page's navigation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALSATRA.ViewModel;
namespace DALSATRA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardDetail : ContentPage
    {
        DashboardDetailViewModel _dashboardViewModel;
        public DashboardDetail()
        {
            InitializeComponent();
            // The view model is both the binding source and kept in the field, and it receives
            // this page's Navigation object.
            BindingContext = _dashboardViewModel = new DashboardDetailViewModel(Navigation);
        }
    }
}
