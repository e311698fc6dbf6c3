using DALSATRA.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSATRA
{
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : global::Xamarin.Forms.ContentPage
    {
        public ForgotPasswordViewModel ForgotPasswordViewModel;
        public ForgotPasswordPage()
        {
            InitializeComponent();
            // The XAML binds Email, IsBusy and RequestForgotPasswordCommand to this view model,
            // which receives the page's Navigation.
            BindingContext = ForgotPasswordViewModel = new ForgotPasswordViewModel(Navigation);
        }
    }
}
