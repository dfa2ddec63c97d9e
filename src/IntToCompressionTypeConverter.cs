/*
 * Converts between CompressionType and an integer index for two-way binding: 0 Default, 1 Lossless
 * and 2 Uncompressed, the same pairs in both directions.
 */
using System;
using System.Globalization;

namespace RawBaker
{
    public class IntToCompressionTypeConverter : BaseValueConverter<IntToCompressionTypeConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value throws on the unboxing cast, while enum values that are not listed fall
            // through to 0.
            switch ((CompressionType)value)
            {
                case CompressionType.Lossless:
                    return 1;
                case CompressionType.Uncompressed:
                    return 2;
                default:
                case CompressionType.Default:
                    return 0;
            }
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Ints other than 1 and 2, for example 5, come back as Default.
            switch ((int)value)
            {
                case 1:
                    return CompressionType.Lossless;
                case 2:
                    return CompressionType.Uncompressed;
                case 0:
                default:
                    return CompressionType.Default;
            }
        }
    }
}
