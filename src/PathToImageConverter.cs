using RawBaker.Properties;
using System;
using System.Globalization;
using System.Net.Cache;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace RawBaker
{
    public class PathToImageConverter : BaseValueConverter<PathToImageConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Decoding runs on a pool thread, but .Result blocks the calling thread until it
            // finishes, so the binding still waits.
            return Task.Run(() =>
            {
                try
                {
                    // A null or relative path makes the Uri constructor throw, and the catch
                    // returns null so the binding shows no image.
                    string path = value as string;
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.UriSource = new Uri(path);
                    // Important for performance and also to avoid OutOfMemoryException being thrown when using image web URLs in a WPF grid
                    image.DecodePixelWidth = 90;
                    image.DecodePixelHeight = 70;
                    // To save significant application memory, set the DecodePixelWidth or  
                    // DecodePixelHeight of the BitmapImage value of the image source to the desired 
                    // height or width of the rendered image. If you don't do this, the application will 
                    // cache a far bigger backing image than the rendered image, since the image is 
                    // cached at it's original backing size.
                    image.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                    // OnLoad reads the file fully during EndInit, so it is not kept locked, and
                    // Freeze lets the UI thread use the image.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.UriCachePolicy = new RequestCachePolicy(RequestCacheLevel.Default);
                    image.EndInit();
                    image.Freeze();
                    return image;
                }
                catch
                {
                    return null;
                }
            }).Result;
        }
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
