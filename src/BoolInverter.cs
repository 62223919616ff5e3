/*
 * Value converter that negates a boolean in both directions; a null or non-bool value throws on
 * the cast instead of converting.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace VKApp
{
    public class BoolInverter : IValueConverter
    {
        #region IValueConverter implementation
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool) value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool) value;
        }
        #endregion
    }
}
