using System;
using System.IO;
using System.IO.Packaging;

// ReSharper disable once CheckNamespace
internal class FamilyTypeInfo : StorageBase
{
    #region Constructors

    /// <summary>
    ///     Creates a new instance from a given path.
    /// </summary>
    /// <param name="fileName">The path to the file.</param>
    /// <param name="storage"></param>
    internal FamilyTypeInfo(string fileName, StorageInfo storage) : base(fileName)
    {
        FileName = fileName;
        _storage = storage;

        ReadStructuredStorageFile();
    }

    /// <summary>
    ///     Creates a new instance from a given stream.
    /// </summary>
    /// <param name="stream">The stream instance.</param>
    /// <param name="storage"></param>
    internal FamilyTypeInfo(Stream stream, StorageInfo storage) : base(stream)
    {
        FileName = "dummy";
        _storage = storage;

        ReadStructuredStorageFile();
    }

    #endregion

    #region Private Members

    /// <summary>
    ///     Structured Storage of current file.
    /// </summary>
    private readonly StorageInfo _storage;

    #endregion

    #region Private Functions

    /// <summary>
    ///     Information from "PartAtom" Stream in an RFA file.
    /// </summary>
    internal void ReadStructuredStorageFile()
    {
        // IsInitialized is set true only after a read without error, so a failed read leaves it
        // false and a later call reads again.
        if (IsInitialized) return;

        try
        {
            // Stops at the first stream named PartAtom, in any letter case; with none,
            // TypesXmlData stays null.
            foreach (var si in _storage.GetStreams())
                if (si.Name.EqualsIgnoreCase("PartAtom"))
                {
                    // Unlike BasicFileInfo, control characters are kept here, so the XML keeps its
                    // line breaks and layout.
                    TypesXmlData = StringUtility.ConvertStreamBytesToUtf8(si);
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
    ///     Family Types Data (PartAtom)
    /// </summary>
    internal string TypesXmlData { get; private set; }

    #endregion
}
