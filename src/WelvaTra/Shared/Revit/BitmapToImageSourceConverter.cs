/*
 * Converts a System.Drawing image to a WPF BitmapImage for binding; any other value, including
 * null, yields null, and ConvertBack always returns null, so the binding works one way only.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace WelvaTra.Shared.Revit;

public class BitmapToImageSourceConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        BitmapImage bitmapImage = null;
        if (value is Image image)
        {
            bitmapImage = image.ToBitmapImage();
        }

        return bitmapImage;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }
}
