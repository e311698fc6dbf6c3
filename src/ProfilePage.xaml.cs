/*
 * Code-behind for a profile page. It creates the view model with the page's navigation and uses it
 * as the binding context, caps the birth-date picker at the current time, and scrolls back to the
 * top each time the page appears. Taps on the gender, birth date, nationality and dialing-code
 * rows open the matching picker, gated by view-model flags.
 */
using DALSATRA.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSATRA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        /// <summary>
        /// Holds the same instance as BindingContext, so the tap handlers read the flags the
        /// bindings use.
        /// </summary>
        public ProfileViewModel ProfileViewModel;

        public ProfilePage()
        {
            InitializeComponent();
            BindingContext = ProfileViewModel = new ProfileViewModel(Navigation);
            // Read once at construction, so the limit is the moment the page was built.
            dtPicker.MaximumDate = DateTime.Now;
        }

        protected override async void OnAppearing()
        {
            // Jumps to the top without animation before the base appearing logic runs.
            await scroll.ScrollToAsync(0, 0, false);
            base.OnAppearing();
        }

        private void GrdGender_Tapped(object sender, EventArgs e)
        {
            if (ProfileViewModel.IsGenderEditMode && ProfileViewModel.CanFocusOnOthers)
            {
                // Queues the focus call on the main thread, so the picker opens after this tap
                // handler returns.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ddlPicker.Focus();
                });
            }

        }

        private void GrdBirthDate_Tapped(object sender, EventArgs e)
        {
            if (ProfileViewModel.IsBirthdateEditMode && ProfileViewModel.CanFocusOnOthers)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    dtPicker.Focus();
                });
            }
        }

        private void GrdNationality_Tapped(object sender, EventArgs e)
        {
            // Unlike gender and birth date, this row checks no edit-mode flag.
            if (ProfileViewModel.CanFocusOnOthers)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ddlNationality.Focus();
                });
            }
        }

        private void GrdDialingCode_Tapped(object sender, EventArgs e)
        {
            if (ProfileViewModel.CanFocusOnOthers)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ddlContactNumber.Focus();
                });
            }
        }
    }
}
