/*
 * Maps a bool onto one of three values of type T, and maps those values back to a nullable bool.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TALVEVO.TourManagerV3.Converter
{
    /// <summary>
    /// Converts a bool to TrueValue or FalseValue, and null to NullValue; back again the same way.
    /// </summary>
    public class BoolConverter<T> : IValueConverter
    {
        public T TrueValue { get; set; }

        public T FalseValue { get; set; }

        public T NullValue { get; set; }

        /// <summary>
        /// Any value that is not a bool, not only null, yields NullValue.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool b)
            {
                return b ? TrueValue : FalseValue;
            }
            return NullValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // TrueValue is tested first, so when it equals FalseValue the result is true; a value
            // matching neither gives null.
            if (Equals(value, TrueValue))
            {
                return true;
            }
            if (Equals(value, FalseValue))
            {
                return false;
            }
            return null;
        }
    }
}
