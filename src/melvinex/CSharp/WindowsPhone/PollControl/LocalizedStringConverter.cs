/*
 * Turns a binding into a lookup of the control's string whose key is the converter parameter, and
 * works one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PollControl
{
    /// <summary>
    /// Gives the control's string whose key is the converter parameter.
    /// </summary>
    public class LocalizedStringConverter : IValueConverter
    {
        public static readonly LocalizedStringConverter Instance = new LocalizedStringConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value and culture play no part; a parameter that is not a string makes the
            // cast throw.
            return LocalizedStringProvider.GetString((string)parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
