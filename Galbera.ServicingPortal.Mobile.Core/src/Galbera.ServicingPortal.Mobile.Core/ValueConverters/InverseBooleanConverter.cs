/*
 * Negates a bool for bindings, in both directions.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.ValueConverters
{
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a true bool, including null or a non-bool value, converts to
            // true; only true gives false.
            return !(value is bool boolValue && boolValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool boolValue && boolValue);
        }
    }
}
