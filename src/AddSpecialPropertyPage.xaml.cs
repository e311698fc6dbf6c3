/*
 * Binds the page to an AddSpecialPropertyViewModel built from the given CustomerProperty and keeps
 * that same instance in a public field. The entry handler rejects any '.' or '-' and caps input at
 * three characters. A grid tap moves focus to ddlPropertyType.
 */
using DALSATRA.Model;
using DALSATRA.ViewModel;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSATRA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddSpecialPropertyPage : ContentPage
    {
        public AddSpecialPropertyViewModel AddSpecialPropertyViewModel;

        public AddSpecialPropertyPage(CustomerProperty oCustomerProperty)
        {
            InitializeComponent();

            BindingContext = AddSpecialPropertyViewModel = new AddSpecialPropertyViewModel(Navigation, oCustomerProperty);
        }

        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;
            string text = entry.Text;

            if(e.NewTextValue.Count(c=>c== '.') > 0)
            {
                // Restoring the previous text drops the whole edit, so typing '.' after "12"
                // leaves "12".
                entry.Text = e.OldTextValue;
                return;
            }

            if(e.NewTextValue.Contains("-"))
            {
                entry.Text = e.OldTextValue;
                return;
            }

            if (text.Length > 3)
            {
                // For example, "1234" becomes "123". The assignment raises TextChanged again, and
                // that second pass changes nothing.
                entry.Text = e.NewTextValue.Substring(0, 3);
            }
        }

        private void GrdPropertyType_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ddlPropertyType.Focus();
            });
        }
    }
}
