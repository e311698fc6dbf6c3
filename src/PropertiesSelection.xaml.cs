/*
 * Page whose binding context is a view model built with the page's Navigation. A tapped property
 * becomes the view model's selection, and the view model is marked complete only when the
 * property's SqmSize is nonzero. Each appearance reruns the refresh command unless the view model
 * reports IsInitial.
 */
using DALSATRA.Model;
using DALSATRA.ViewModel;
using Xamarin.Forms;
namespace DALSATRA
{
    public partial class PropertiesSelection : ContentPage
    {
        public PropertiesSelectionViewModel PropertiesSelectionViewModel;
        public PropertiesSelection()
        {
            InitializeComponent();
            // Field and BindingContext hold one instance, so handler updates reach the bindings.
            BindingContext = PropertiesSelectionViewModel = new PropertiesSelectionViewModel(Navigation);

        }

        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            var item = e.Item as CustomerProperty;

            // For example, SqmSize 0 leaves IsComplete false, while 45 sets it true.
            if(item.SqmSize== 0)
            {
                PropertiesSelectionViewModel.IsComplete = false;
            }
            else
            {
                PropertiesSelectionViewModel.IsComplete = true;
            }


            PropertiesSelectionViewModel.SelectedCustomerProperty = item;
            ((ListView)sender).SelectedItem = null;
        }


        protected override void OnAppearing()
        {
            // Refresh is skipped while IsInitial is true.
            if (!PropertiesSelectionViewModel.IsInitial)
            {
                PropertiesSelectionViewModel.RefreshCustomerPropertiesCommand.Execute(null);
            }

            base.OnAppearing();
        }

    }
}
