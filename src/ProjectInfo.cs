using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;

// ReSharper disable once CheckNamespace
internal class ProjectInfo : StorageBase
{
    #region Constructors

    /// <summary>
    ///     Creates a new instance of ProjectInfo from a given file.
    /// </summary>
    /// <param name="fileName">The file name.</param>
    /// <param name="storage"></param>
    internal ProjectInfo(string fileName, StorageInfo storage) : base(fileName)
    {
        FileName = fileName;
        _storage = storage;

        ReadStructuredStorageFile();
    }

    /// <summary>
    ///     Creates a new instance of ProjectInfo from a given stream.
    /// </summary>
    /// <param name="stream">The stream instance.</param>
    /// <param name="storage"></param>
    internal ProjectInfo(Stream stream, StorageInfo storage) : base(stream)
    {
        FileName = "dummy";
        _storage = storage;

        ReadStructuredStorageFile();
    }

    #endregion

    #region Private Functions

    /// <summary>
    ///     Read 'BasicFileInfo' Stream from RVT.
    /// </summary>
    internal void ReadStructuredStorageFile()
    {
        // IsInitialized is set true only after a read without error, so a failed read leaves it
        // false and a later call reads again.
        if (IsInitialized) return;

        try
        {
            // Only the first stream named BasicFileInfo, in any letter case, is read; if none
            // exists ProjectData stays null.
            foreach (var si in _storage.GetStreams())
                if (si.Name.EqualsIgnoreCase("BasicFileInfo"))
                {
                    var content = StringUtility.ConvertStreamBytesToUtf8(si);
                    // Control characters, including line breaks, tabs and NULs, are dropped, so
                    // the text comes back as one unbroken line.
                    ProjectData = new string(content.Where(t => !char.IsControl(t)).ToArray());
                    break;
                }

            IsInitialized = true;
        }
        catch (Exception)
        {
            IsInitialized = false;
        }
    }

    #endregion

    #region Internal Properties

    /// <summary>
    ///     Family Project Data (BasicFileInfo)
    /// </summary>
    internal string ProjectData { get; private set; }

    #endregion

    #region Private Members

    /// <summary>
    ///     Structured Storage of current file.
    /// </summary>
    private readonly StorageInfo _storage;

    #endregion
}
