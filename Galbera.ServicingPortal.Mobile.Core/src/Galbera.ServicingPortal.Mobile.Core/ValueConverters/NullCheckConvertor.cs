/*
 * Turns a bound value into display text, showing a dash when there is nothing to show.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.ValueConverters
{
    public class NullCheckConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, "" and "  " all become "-". A value of 0 becomes "0" because only its text is
            // checked.
            return string.IsNullOrWhiteSpace(value?.ToString()) ? "-" : value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
