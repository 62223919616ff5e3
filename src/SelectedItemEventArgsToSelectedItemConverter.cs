/*
 * One-way converter that turns an ItemTappedEventArgs into its tapped item, so a bound command
 * gets the item itself.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace VKApp
{
    public class SelectedItemEventArgsToSelectedItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var realArgs = value as ItemTappedEventArgs;
            return realArgs.Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is unsupported, so two-way bindings through this converter fail.
            throw new System.NotImplementedException();
        }
    }
}
