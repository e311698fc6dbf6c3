using System;
using System.Globalization;
using Xamarin.Forms;

namespace DALSATRA.Helpers
{
    /// <summary>IsPrimary "Y" (the billing address) to blue, else the usual text colour.</summary>
    public class BillingAddressConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as string) == "Y" ? Color.FromHex("#0B52B5") : Color.FromHex("#29303B");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
