/*
 * Builds a Xamarin.Forms page whose bindings resolve against a view model made from the page's
 * navigation, a serviceable area and an optional property name.
 */
using DALSATRA.Model;
using DALSATRA.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSATRA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ValidateSpecialPropertyPage : ContentPage
    {
        public ValidateSpecialPropertyViewModel ValidateSpecialPropertyViewModel;
        public ValidateSpecialPropertyPage(ServiceableArea serviceableArea,string propertyName = "")
        {
            InitializeComponent();

            // One instance serves as both binding source and public field, so outside code reaches
            // the view model the bindings use.
            BindingContext = ValidateSpecialPropertyViewModel = new ValidateSpecialPropertyViewModel(Navigation, serviceableArea,propertyName);
        }


    }
}
