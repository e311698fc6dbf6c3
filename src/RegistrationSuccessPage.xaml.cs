/*
 * Code-behind that builds the page from its compiled XAML and, when the click handler runs, pops
 * the top modal page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSATRA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationSuccessPage : ContentPage
    {
        public RegistrationSuccessPage()
        {
            InitializeComponent();
        }
        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Passing true animates the pop transition.
            await Navigation.PopModalAsync(true);
        }
    }
}
