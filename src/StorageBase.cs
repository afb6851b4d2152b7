using System.IO;
using System.IO.Packaging;

// ReSharper disable once CheckNamespace
/// <summary>
///     A part read from a structured storage (OLE compound) file.
/// </summary>
internal abstract class StorageBase
{
    #region Constructors

    protected StorageBase(string fileName)
    {
        FileName = fileName;
    }

    protected StorageBase(Stream stream)
    {
    }

    #endregion

    #region Internal Properties

    internal string FileName { get; set; }

    internal bool IsInitialized { get; set; }

    #endregion

    #region Internal Functions

    /// <summary>
    ///     All the bytes of a stream in the storage.
    /// </summary>
    internal static byte[] ReadStreamBytes(StreamInfo streamInfo)
    {
        using var stream = streamInfo.GetStream(FileMode.Open, FileAccess.Read);
        using var memoryStream = new MemoryStream();
        stream.CopyTo(memoryStream);
        return memoryStream.ToArray();
    }

    #endregion
}
