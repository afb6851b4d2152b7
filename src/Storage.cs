using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;

// ReSharper disable once CheckNamespace
/// <summary>
///     A Revit family (.rfa) or project (.rvt) file, which is an OLE compound file. Each part is null
///     when the file has no stream for it; nothing is set when the input is no compound file.
/// </summary>
internal class Storage : IDisposable
{
    #region Constructors

    internal Storage(string fileName)
    {
        _storage = OpenStorageRoot("Open", new[] { typeof(string), typeof(FileMode), typeof(FileAccess), typeof(FileShare) },
            new object[] { fileName, FileMode.Open, FileAccess.Read, FileShare.Read });
        if (!IsInitialized) return;

        if (HasStream("PartAtom")) FamilyTypeInfo = new FamilyTypeInfo(fileName, _storage);
        if (HasStream("BasicFileInfo")) ProjectInfo = new ProjectInfo(fileName, _storage);
        if (HasStream(ThumbnailImage.StreamName)) ThumbnailImage = new ThumbnailImage(fileName, _storage);
    }

    internal Storage(Stream stream)
    {
        _storage = OpenStorageRoot("CreateOnStream", new[] { typeof(Stream), typeof(FileMode) },
            new object[] { stream, FileMode.Open });
        if (!IsInitialized) return;

        if (HasStream("PartAtom")) FamilyTypeInfo = new FamilyTypeInfo(stream, _storage);
        if (HasStream("BasicFileInfo")) ProjectInfo = new ProjectInfo(stream, _storage);
        if (HasStream(ThumbnailImage.StreamName)) ThumbnailImage = new ThumbnailImage(stream, _storage);
    }

    #endregion

    #region Private Members

    /// <summary>
    ///     The root storage, a System.IO.Packaging.StorageRoot; null when the input did not open.
    /// </summary>
    private readonly StorageInfo _storage;

    #endregion

    #region Internal Properties

    internal bool IsInitialized => _storage != null;

    internal FamilyTypeInfo FamilyTypeInfo { get; }

    internal ProjectInfo ProjectInfo { get; }

    internal ThumbnailImage ThumbnailImage { get; }

    #endregion

    #region Private Functions

    /// <summary>
    ///     StorageRoot is internal to the assembly that holds StorageInfo, so its static factory
    ///     methods are called by reflection. Any failure, such as a file that is no compound file,
    ///     gives null.
    /// </summary>
    private static StorageInfo OpenStorageRoot(string methodName, Type[] parameterTypes, object[] arguments)
    {
        try
        {
            var method = StorageRootType.GetMethod(methodName, BindingFlags.Static | BindingFlags.NonPublic, null, parameterTypes, null);
            return (StorageInfo)method.Invoke(null, arguments);
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static Type StorageRootType => typeof(StorageInfo).Assembly.GetType("System.IO.Packaging.StorageRoot", true);

    private bool HasStream(string name)
    {
        return _storage.GetStreams().Any(t => t.Name.EqualsIgnoreCase(name));
    }

    #endregion

    #region IDisposable

    public void Dispose()
    {
        if (_storage == null) return;
        StorageRootType.GetMethod("Close", BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
            .Invoke(_storage, null);
    }

    #endregion
}
