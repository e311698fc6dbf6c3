/*
 * Xamarin.Forms page whose compiled XAML binds to a view model that receives the page's
 * Navigation.
 */
using DALSATRA.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSATRA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AreasFeedbackPage : ContentPage
    {
        public AreasFeedbackViewModel AreasFeedbackViewModel;
        public AreasFeedbackPage()
        {
            InitializeComponent();
            // One instance is both the binding context and the public field, so outside code
            // reaches the object the XAML binds to.
            BindingContext = AreasFeedbackViewModel = new AreasFeedbackViewModel(Navigation);
        }        

        
    }
}
