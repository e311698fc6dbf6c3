/*
 * Displays a booking error screen whose button dismisses it by removing the topmost modal page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSATRA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingErrorPage : ContentPage
    {
        public BookingErrorPage()
        {
            InitializeComponent();
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // This removes the topmost modal page, so the page should have been opened with
            // PushModalAsync.
            await Navigation.PopModalAsync();
        }
    }
}
