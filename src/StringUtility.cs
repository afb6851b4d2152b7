using System.IO.Packaging;
using System.Text;

// ReSharper disable once CheckNamespace
internal static class StringUtility
{
    /// <summary>
    ///     The stream's bytes decoded as UTF-8; UTF-16 text comes out with a control character after
    ///     each letter.
    /// </summary>
    internal static string ConvertStreamBytesToUtf8(StreamInfo streamInfo)
    {
        return Encoding.UTF8.GetString(StorageBase.ReadStreamBytes(streamInfo));
    }
}
