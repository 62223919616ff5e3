/*
 * Formats an int millisecond count as minutes and seconds, e.g. 185000 gives 03:05. Only the
 * minutes component is shown, so 3725000 ms (1 h 2 min 5 s) gives 02:05; ConvertBack returns null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace VKApp
{
    public class IntMSToTimeString : IValueConverter
    {
        #region IValueConverter implementation

        public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
            var timeSpan = TimeSpan.FromMilliseconds ((int)value);
            return timeSpan.ToString (@"mm\:ss");
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
