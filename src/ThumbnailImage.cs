using System.Drawing;
using System.IO;
using System.IO.Packaging;
using System.Linq;

// ReSharper disable once CheckNamespace
internal class ThumbnailImage : StorageBase
{
    /// <summary>
    ///     Revit keeps the family's preview here: a header of its own, then a PNG image.
    /// </summary>
    internal const string StreamName = "RevitPreview4.0";

    private static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

    private readonly StorageInfo _storage;

    internal ThumbnailImage(string fileName, StorageInfo storage) : base(fileName)
    {
        _storage = storage;
    }

    internal ThumbnailImage(Stream stream, StorageInfo storage) : base(stream)
    {
        _storage = storage;
    }

    /// <summary>
    ///     The PNG from its signature on; null when the stream holds none.
    /// </summary>
    internal Image GetPreviewAsImage()
    {
        var bytes = ReadStreamBytes(_storage.GetStreams().First(t => t.Name.EqualsIgnoreCase(StreamName)));
        for (var i = 0; i + PngSignature.Length <= bytes.Length; i++)
        {
            if (!bytes.Skip(i).Take(PngSignature.Length).SequenceEqual(PngSignature)) continue;
            // The image reads from this stream for as long as it lives, so it is not disposed.
            return Image.FromStream(new MemoryStream(bytes, i, bytes.Length - i));
        }
        return null;
    }
}
