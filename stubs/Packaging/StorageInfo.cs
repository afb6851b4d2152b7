// Replacement of WindowsBase's System.IO.Packaging StorageInfo, StreamInfo and its internal
// StorageRoot, whose compound-file code Mono leaves unimplemented. Only the members that Storage,
// StorageBase and ThumbnailImage call are here, and OpenMcdf does the reading. The add-in compiles
// this file only off Windows, where this type wins over WindowsBase's (warning CS0436).
using System.Linq;
using OpenMcdf;

namespace System.IO.Packaging
{
    public class StorageInfo
    {
        private readonly OpenMcdf.Storage _storage;

        internal StorageInfo(OpenMcdf.Storage storage)
        {
            _storage = storage;
        }

        public StreamInfo[] GetStreams()
        {
            return _storage.EnumerateEntries()
                .Where(t => t.Type == EntryType.Stream)
                .Select(t => new StreamInfo(_storage, t.Name))
                .ToArray();
        }
    }

    public class StreamInfo
    {
        private readonly OpenMcdf.Storage _storage;

        internal StreamInfo(OpenMcdf.Storage storage, string name)
        {
            _storage = storage;
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// Streams are only read here, so the mode and access asked for are not needed.
        /// </summary>
        public Stream GetStream(FileMode mode, FileAccess access)
        {
            return _storage.OpenStream(Name);
        }
    }

    /// <summary>
    /// The root of a compound file; Storage reaches these members by reflection, as WindowsBase's
    /// are internal.
    /// </summary>
    internal class StorageRoot : StorageInfo
    {
        private readonly RootStorage _root;

        private StorageRoot(RootStorage root) : base(root)
        {
            _root = root;
        }

        internal static StorageRoot Open(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return new StorageRoot(RootStorage.Open(path, mode, access));
        }

        /// <summary>
        /// The caller's stream stays open after Close.
        /// </summary>
        internal static StorageRoot CreateOnStream(Stream baseStream, FileMode mode)
        {
            return new StorageRoot(RootStorage.Open(baseStream, StorageModeFlags.LeaveOpen));
        }

        internal void Close()
        {
            _root.Dispose();
        }
    }
}
