/*
 * Builds a content page whose view model gets this page's navigation and serves as its binding
 * context, and exposes the XAML menu list to other code.
 */
using DALSATRA.Helpers;
using DALSATRA.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSATRA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardMaster : ContentPage
    {
        public ListView ListView;
        public DashboardMasterViewModel DashboardMasterViewModel;

        public DashboardMaster()
        {
            InitializeComponent();

            BindingContext = DashboardMasterViewModel = new DashboardMasterViewModel(Navigation);
            // MenuItemsListView is only assigned by InitializeComponent, so this must run after
            // it.
            ListView = MenuItemsListView;
        }
    }
}
