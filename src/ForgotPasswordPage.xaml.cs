/*
 * Builds a Xamarin.Forms page whose XAML binds to a ForgotPasswordViewModel, which is given the
 * page's Navigation.
 */
using DALSATRA.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSATRA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : ContentPage
    {
        public ForgotPasswordViewModel ForgotPasswordViewModel;
        public ForgotPasswordPage()
        {
            InitializeComponent();
            // The public field and BindingContext refer to the same view model instance.
            BindingContext = ForgotPasswordViewModel = new ForgotPasswordViewModel(Navigation);
        }
    }
}
