/*
 * Binding converter that yields null for every input and refuses two-way binding by throwing
 * NotSupportedException from ConvertBack.
 */
using System;
using System.Globalization;

namespace RawBaker
{
    internal class ApplicationPageValueConverter : BaseValueConverter<ApplicationPageValueConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
