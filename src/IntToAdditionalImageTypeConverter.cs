/*
 * Converts between AdditionalImageType and an integer index for two-way binding: 0 Default, 1
 * TIFF, 2 JPEG and 3 PNG, the same pairs in both directions.
 */
using System;
using System.Globalization;

namespace RawBaker
{
    public class IntToAdditionalImageTypeConverter : BaseValueConverter<IntToAdditionalImageTypeConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is an unboxing cast, so a null value or a boxed value of another type throws
            // instead of reaching the default branch; only unlisted enum values fall through to 0.
            switch ((AdditionalImageType)value)
            {
                case AdditionalImageType.TIFF:
                    return 1;
                case AdditionalImageType.JPEG:
                    return 2;
                case AdditionalImageType.PNG:
                    return 3;
                default:
                case AdditionalImageType.Default:
                    return 0;
            }
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any int outside 1 to 3, for example 7 or -1, comes back as Default, so only the four
            // listed indexes survive a round trip unchanged.
            switch ((int)value)
            {
                case 1:
                    return AdditionalImageType.TIFF;
                case 2:
                    return AdditionalImageType.JPEG;
                case 3:
                    return AdditionalImageType.PNG;
                case 0:
                default:
                    return AdditionalImageType.Default;
            }
        }
    }
}
