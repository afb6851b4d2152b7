using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace WelvaTra.Shared.Revit;

/// <summary>
/// System.Drawing images turned into WPF image sources; a null image gives null. Kept apart from
/// ExtensionMethods, as these need WPF.
/// </summary>
public static class ImageExtensions
{
    public static BitmapSource ToBitmapSource(this Bitmap bitmap)
    {
        return bitmap.ToBitmapImage();
    }

    public static BitmapImage ToBitmapImage(this Image image)
    {
        if (image == null) return null;

        using var stream = new MemoryStream();
        image.Save(stream, ImageFormat.Png);
        stream.Position = 0;

        // OnLoad reads the whole stream now, so it can be disposed; frozen, so any thread may use it.
        var bitmapImage = new BitmapImage();
        bitmapImage.BeginInit();
        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
        bitmapImage.StreamSource = stream;
        bitmapImage.EndInit();
        bitmapImage.Freeze();
        return bitmapImage;
    }
}
