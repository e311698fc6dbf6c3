/*
 * Backs a page whose view model, built from a customer property and this page's Navigation, is its
 * binding context; limits an entry to three characters without dots or minus signs, and opens the
 * property type picker on tap only in edit mode.
 */
using DALSATRA.ViewModel;
using System;
using System.Linq;
using Xamarin.Forms;

namespace DALSATRA
{
    public partial class EditProperty : ContentPage
    {
        public EditPropertyViewModel EditPropertyViewModel;

		public EditProperty(Model.CustomerProperty oCustomerProperty)
        {
			try
			{
				InitializeComponent();
				BindingContext = EditPropertyViewModel = new EditPropertyViewModel(oCustomerProperty, Navigation);
			}
			catch (Exception)
			{
				throw;
			}
		}

		void Entry_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Rejected input restores the previous text instead of stripping characters.
			if (((Entry)sender).Text.Count(x => x == '.') > 0)
			{
				((Entry)sender).Text = e.OldTextValue;
				return;
			}
			if (e.NewTextValue.Contains("-"))
			{
				((Entry)sender).Text = e.OldTextValue;
				return;
			}
			Entry oEntry = sender as Entry;
			var text = oEntry.Text;
			// Typing "1234" leaves "123".
			if (text.Length > 3)
			{
				oEntry.Text = e.NewTextValue.Substring(0, 3);
			}
		}

		void GrdPropertyType_Tapped(object sender, EventArgs e)
		{
			if (EditPropertyViewModel.IsEditMode)
			{
				// Focus is queued onto the main thread.
				Device.BeginInvokeOnMainThread(() => ddlPropertyType.Focus());
			}
		}
	}
}
