/*
 * Lists buildings and passes a tapped building to ServiceableAreasViewModel.SelectBuilding. The
 * view model receives isFromSignUp as given.
 */
using DALSATRA.Model;
using DALSATRA.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSATRA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceableAreasPage : ContentPage
    {
        public ServiceableAreasViewModel ServiceableAreasViewModel;
        public ServiceableAreasPage(bool isFromSignUp = false)
        {
            InitializeComponent();
            BindingContext = ServiceableAreasViewModel = new ServiceableAreasViewModel(Navigation, isFromSignUp);
        }

        private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            ((ListView)sender).SelectedItem = null;
            // The cast yields null for an item that is not a Building, and that null is passed on
            // as it is.
            await ServiceableAreasViewModel.SelectBuilding(e.Item as Building);
        }
    }
}
