/*
 * Code-behind for a page that builds an AddPropertyViewModel with the page's Navigation and binds
 * it as the page's context. It also limits an entry to at most three characters with no '.' or
 * '-', and moves focus to ddlPropertyType on tap when the view model allows it.
 */
using DALSATRA.ViewModel;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSATRA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddProperty : ContentPage
    {
        public AddPropertyViewModel AddPropertyViewModel;
        public AddProperty()
        {
            InitializeComponent();
            BindingContext = AddPropertyViewModel = new AddPropertyViewModel(Navigation);
        }

        void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
             Entry entry = sender as Entry;

            string text = entry.Text;

            // Any dot reverts the entry to its previous text, so typing "12." restores "12".
            if (e.NewTextValue.Count(x => x == '.') > 0)
            {
                entry.Text = e.OldTextValue;
                return;
            }

            if (e.NewTextValue.Contains("-"))
            {
                entry.Text = e.OldTextValue;
                return;
            }

            // Longer input keeps only its first three characters, so "1234" becomes "123".
            if (text.Length > 3)
            {
                entry.Text =  e.NewTextValue.Substring(0, 3);
            }
        }

        void GrdPropertyType_Tapped(object sender, EventArgs e)
        {
            if (AddPropertyViewModel.CanFocusOnOthers)
            {
                // The focus call is queued on the main thread instead of running inside the tap
                // handler.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ddlPropertyType.Focus();
                });
            }
        }
    }
}
