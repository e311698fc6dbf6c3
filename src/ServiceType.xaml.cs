/*
 * Loads this page's XAML and binds it to a new ServiceTypeViewModel, which receives the page's
 * navigation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Settings;
using Xamarin.Forms.Internals;
using DALSATRA.ViewModel;

namespace DALSATRA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceType : ContentPage
    {
        public ServiceTypeViewModel ServiceTypeViewModel;
        public ServiceType()
        {
            
            InitializeComponent();
            // The view model is stored in the public field and also set as the binding context.
            BindingContext = ServiceTypeViewModel = new ServiceTypeViewModel(Navigation);
        }
    }
}
