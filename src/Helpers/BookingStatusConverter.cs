/*
 * Maps a booking's Status string to the colour of its bar for one-way bindings; ConvertBack
 * throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DALSATRA.Helpers
{
    /// <summary>A booking's Status to its colour bar.</summary>
    public class BookingStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value as string)
            {
                case "Cancelled": return Color.FromHex("#D0021B");
                case "Completed": return Color.FromHex("#8A93A1");
                case "Pending": return Color.FromHex("#F5A623");
                // Any other status falls to blue, including null and a value that is not a string;
                // "Pending" is the one status this converter adds over the schedule converter.
                default: return Color.FromHex("#0B52B5");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
