/*
 * A one-way binding converter that yields true when the bound value is a string with at least one
 * character that is not whitespace.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace JalteNia.Converters
{
    internal class StringNullOrEmptyBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values that are not strings give null through as and so false; "  " gives false and
            // "a" gives true.
            return !string.IsNullOrWhiteSpace(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; a TwoWay binding that writes back throws here.
            throw new NotImplementedException();
        }
    }
}
