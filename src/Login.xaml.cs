/*
 * Sets up the login page by binding a new LoginViewModel, hiding the navigation bar, and moving
 * focus to the password box when username entry completes.
 */
using DALSATRA.ViewModel;
using DALSATRA.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSATRA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        private LoginViewModel _loginViewModel;
        public Login()
        {
            InitializeComponent();
            // The field and the page's bindings share one view model instance.
            BindingContext = _loginViewModel = new LoginViewModel();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void TxtUsername_Completed(object sender, System.EventArgs e)
        {
            txtPassword.Focus();
        }
    }
}
