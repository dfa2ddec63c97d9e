/*
 * Base for binding converters that can be used directly as XAML markup extensions; subclasses
 * supply Convert and ConvertBack.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace RawBaker
{
    public abstract class BaseValueConverter<T> : MarkupExtension, IValueConverter where T : class, new()
    {
        private static T Converter;
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The field is static in a generic class, so each concrete T keeps its own instance,
            // created on the first call and handed out again on every later call.
            return Converter ?? (Converter = new T());
        }
    }
}
