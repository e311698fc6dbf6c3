/*
 * Code-behind for a sign-up page that binds to a SignUpViewModel built from the page's navigation
 * and the given registrant, resets scrolling on each appearance, and lets taps on two grid areas
 * open their pickers only while the view model's CanFocusOnOthers is true.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALSATRA.ViewModel;
using DALSATRA.Model;
using DALSATRA.Services;

namespace DALSATRA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUp : ContentPage
    {
        #region Fields

        private SignUpViewModel SignUpViewModel;
        #endregion

        #region Controls

        #endregion

        public SignUp(Registrant oRegistrant)
        {
            // Must run first, since it creates the named controls (scroll, ddlReference,
            // ddlContactNumber) that the handlers below use.
            InitializeComponent();
            // The same instance is also kept in the field so the tap handlers can check
            // CanFocusOnOthers.
            this.BindingContext = SignUpViewModel = new SignUpViewModel(this.Navigation, oRegistrant);
            
        }

        protected override async void OnAppearing()
        {
            // Jumps to the top without animation before base.OnAppearing runs.
            await scroll.ScrollToAsync(0, 0, false);
            base.OnAppearing();

        }
        #region Events

        private void GrdReference_Tapped(object sender, EventArgs e)
        {
            if (SignUpViewModel.CanFocusOnOthers)
            {
                // Focus is posted to the main thread, where UI controls must be changed.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ddlReference.Focus();
                });
            }
        }

        private void GrdDialingCode_Tapped(object sender, EventArgs e)
        {
            if (SignUpViewModel.CanFocusOnOthers)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ddlContactNumber.Focus();
                });
            }
        }
        #endregion
    }
}
