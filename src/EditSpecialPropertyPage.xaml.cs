/*
 * Edits a customer property through a view model used as binding context; handlers keep an entry
 * short and free of signs, and open the property-type picker on tap.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Linq;
using DALSATRA.Model;
using DALSATRA.ViewModel;

namespace DALSATRA
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EditSpecialPropertyPage : ContentPage
	{
		public EditSpecialPropertyViewModel EditSpecialPropertyViewModel;

		public EditSpecialPropertyPage(CustomerProperty oCustomerProperty)
		{
			InitializeComponent();
			// The field keeps the view model so the tap handler can read IsEditMode.
			BindingContext = EditSpecialPropertyViewModel = new EditSpecialPropertyViewModel(oCustomerProperty, Navigation);
		}

		void Entry_TextChanged(object sender, TextChangedEventArgs e)
		{
			var entry = sender as Entry;
			var text = entry.Text;

			// Any decimal point reverts the entry to its previous text, keeping the size a whole
			// number.
			if (e.NewTextValue.Count(x => x == '.') > 0)
			{
				entry.Text = e.OldTextValue;
				return;
			}
			// A minus sign is rejected the same way, so negative values can't be typed.
			if (e.NewTextValue.Contains("-"))
			{
				entry.Text = e.OldTextValue;
				return;
			}
			// Longer text is cut to three characters, e.g. "1234" becomes "123".
			if (text.Length > 3)
			{
				entry.Text = e.NewTextValue.Substring(0, 3);
			}
		}

		void GrdPropertyType_Tapped(object sender, EventArgs e)
		{
			// Taps outside edit mode are ignored, so the picker stays closed.
			if (EditSpecialPropertyViewModel.IsEditMode)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					ddlPropertyType.Focus();

				});
			}
		}
	}
}
