/*
 * Reads metadata from family files, type catalogs, project files and drawing previews, and adds
 * XML serialization, shell file selection and small string helpers. Most family readers open the
 * file through Storage, take its type XML and query it with XPath, some under the partatom
 * namespace. They catch their own failures and return an empty set, an empty list or null instead
 * of throwing. The parameter readers turn the attributed child elements of each part element into
 * RevitOleParam records keyed by type name. The type catalog reader builds the same dictionary
 * shape from a comma-separated header and rows, so callers can handle both alike.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using JetBrains.Annotations;

namespace WelvaTra.Revit.FamilyManager {

    public static class Util {

        /// <summary>
        /// Custom date format string: a four-digit year, then a two-digit month and a two-digit
        /// day, separated by hyphens.
        /// </summary>
        internal const string ItemDateFormat = "yyyy-MM-dd";


        #region Properties

        /// <summary>
        /// Characters the platform rejects in paths, fetched once when the class is first used.
        /// </summary>
        internal static char[] InvalidPathChars { get; } = Path.GetInvalidPathChars();
        /// <summary>
        /// Path-invalid characters plus both directory separators, so a value checked against this
        /// array must be a single name with no folder part; Union also drops any duplicates.
        /// </summary>
        internal static char[] InvalidFilenameChars { get; } = Path.GetInvalidPathChars().Union(new char[] { '\\', '/' }).ToArray();

        #endregion


        #region Constructor

        static Util() {
        }

        #endregion


        #region Methods

        /// <summary>
        /// Serialize object to XML string
        /// </summary>
        internal static string Serialize<T>(T obj) where T : class {
            // A null object yields null rather than an empty document. The serializer is built for
            // the declared T, not the runtime type. The text carries an XML declaration naming
            // UTF-16, because that is the encoding StringWriter reports. Serializer failures
            // propagate to the caller.
            if (obj == null) return null;
            try {
                using var writer = new StringWriter();
                var xmlSerializer = new XmlSerializer(typeof(T));
                xmlSerializer.Serialize(writer, obj);
                return writer.ToString();
            } catch (Exception e) {
                throw;
            }
        }

        /// <summary>
        /// Serialize object to file
        /// </summary>
        internal static void SerializeToFile<T>(T obj, string filePath) where T : class {
            // Both arguments are checked before anything is created. StreamWriter creates the file
            // or overwrites an existing one and writes UTF-8. The using declaration flushes and
            // closes it when the method ends, and I/O or serializer failures propagate.
            if (obj == null) throw new ArgumentNullException(nameof(obj));
            if (filePath == null) throw new ArgumentNullException(nameof(filePath));
            try {
                using var writer = new StreamWriter(filePath);
                var xmlSerializer = new XmlSerializer(typeof(T));
                xmlSerializer.Serialize(writer, obj);
            } catch (Exception e) {
                throw;
            }
        }

        /// <summary>
        /// Deserialize object from XML string
        /// </summary>
        internal static T Deserialize<T>(string value) where T : class {
            // Null or empty input and any failure give null, including malformed XML or a root
            // element that does not fit T. Callers therefore cannot tell a bad document from no
            // document, and the as cast turns an object of another type into null too.
            if (string.IsNullOrEmpty(value)) return null;
            try {
                using var reader = new StringReader(value);
                var xmlSerializer = new XmlSerializer(typeof(T));
                return xmlSerializer.Deserialize(reader) as T;
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Deserialize object from file
        /// </summary>
        internal static T DeserializeFromFile<T>(string filePath) where T : class {
            // Unlike the string overload, a null path and a missing file throw, because both
            // checks sit outside the try; only read or parse failures after the file opens come
            // back as null.
            if (filePath == null) throw new ArgumentNullException(nameof(filePath));
            if (!File.Exists(filePath)) throw new FileNotFoundException("File not found.", filePath);
            try {
                using var reader = new StreamReader(filePath);
                var xmlSerializer = new XmlSerializer(typeof(T));
                return (T)xmlSerializer.Deserialize(reader);
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Opens a shell window on the folder of the given file with that file selected.
        /// </summary>
        internal static void SelectFileInWindowsExplorer(string filePath) {
            if (string.IsNullOrEmpty(filePath)) throw new ArgumentNullException(nameof(filePath));
            // A relative path is resolved against the current directory first, so the item ID list
            // is built from a full path.
            filePath = Path.GetFullPath(filePath);
            var dir = NativeMethods.ILCreateFromPathW(filePath);
            // If the shell cannot build an item ID list, the method returns without opening
            // anything or reporting it.
            if (dir == IntPtr.Zero) return;
            try {
                // A zero item count with a null array makes the shell treat the list itself as the
                // single item to select. A failing HRESULT becomes an exception, and the finally
                // block still frees the list.
                Marshal.ThrowExceptionForHR(NativeMethods.SHOpenFolderAndSelectItems(dir, 0, IntPtr.Zero, 0));
            } finally {
                NativeMethods.ILFree(dir);
            }
        }

        internal static void SelectFilesInWindowsExplorer(string folder, List<string> filesToSelect) {
            // Builds one item ID list for the folder and one for each file, then passes the file
            // lists as the items to select within that folder.
            var dir = NativeMethods.ILCreateFromPath(folder);
            var files = new IntPtr[filesToSelect.Count];
            for (var i = 0; i < filesToSelect.Count; i++) {
                files[i] = NativeMethods.ILCreateFromPath(filesToSelect[i]);
            }
            NativeMethods.SHOpenFolderAndSelectItems(dir, (uint)filesToSelect.Count, files, 0);
            // The item ID lists are shell memory, not COM objects, so each is freed with ILFree.
            NativeMethods.ILFree(dir);
            foreach (var file in files) NativeMethods.ILFree(file);
        }

        /// <summary>
        /// Tries to open the file with FileShare.None, which fails if any other handle is open on
        /// it. Any exception while opening counts as in use. A read-only file checked with forWrite
        /// true, or a file the process has no rights to, also returns true. An empty path or a
        /// missing file returns false.
        /// </summary>
        public static bool IsFileInUse(string filePath, bool forWrite) {
            try {
                if (string.IsNullOrEmpty(filePath)) return false;
                if (!File.Exists(filePath)) return false;
                if (forWrite) {
                    using var stream = File.Open(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                    stream.Close();
                } else {
                    using var stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.None);
                    stream.Close();
                }
                return false;
            } catch (Exception) {
                return true;
            }
        }

        /// <summary>
        /// Returns the first run of consecutive digits as an integer. Example: 'Door 12b34'
        /// collects '1' and '2', stops at 'b' and returns 12. Signs are ignored, so '-5' gives 5.
        /// Blank input or text without digits returns int.MinValue. A run too long for int, such as
        /// '99999999999', makes TryParse write 0, so 0 is returned.
        /// </summary>
        public static int ExtractNumberFromString(string value) {
            if (string.IsNullOrWhiteSpace(value)) return int.MinValue;
            var ret = int.MinValue;
            var digit = new List<char>();
            var started = false;
            foreach (var c in value) {
                if (char.IsDigit(c)) {
                    started = true;
                    digit.Add(c);
                }
                // The break fires only once a digit has been seen, so leading non-digits are
                // skipped and the first non-digit after the run ends the scan.
                if (started && !char.IsDigit(c)) break;
            }
            if (digit.Count > 0) {
                int.TryParse(string.Join("", digit), out ret);
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// Collects the type names of a family file from the title of each part element in its type
        /// XML. The set ignores case, so names differing only in case count once. Empty path,
        /// missing file, unreadable storage or missing type info give an empty set, and an
        /// exception part way through returns the names gathered so far.
        /// </summary>
        [NotNull]
        internal static HashSet<string> GetTypesFromFamilyOle(string filePath) {
            var familyTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(filePath)) return familyTypes;
            if (!File.Exists(filePath)) return familyTypes;
            try {
                using var storage = new Storage(filePath);
                if (!storage.IsInitialized) return familyTypes;
                if (storage.FamilyTypeInfo == null) return familyTypes;
                var xmlValue = storage.FamilyTypeInfo.TypesXmlData;
                var doc = new XmlDocument();
                doc.LoadXml(xmlValue);
                var nsmgr = new XmlNamespaceManager(doc.NameTable);
                nsmgr.AddNamespace("A", "urn:schemas-autodesk-com:partatom");
                // Family and part must be in the partatom namespace, but title is matched by local
                // name, so any prefix on the title element is accepted.
                var nodes = doc.SelectNodes("//A:family/A:part/*[local-name()='title']", nsmgr);
                foreach (XmlNode node in nodes) {
                    if (node is null) continue;
                    if (string.IsNullOrEmpty(node.InnerText)) continue;
                    familyTypes.Add(node.InnerText);
                }
                // If only one typename in family file and it is auto-generated, no need to display it
                if (familyTypes.Count == 1 && IsTypeNameAutoGenerated(familyTypes.First())) {
                    familyTypes.Clear();
                    familyTypes.Add(Path.GetFileNameWithoutExtension(filePath));
                }
            } catch (Exception) {
            }
            return familyTypes;
        }

        /// <summary>
        /// Reads type names from a type catalog. The first line is the header and is skipped, and
        /// each later line adds the text before its first comma. Example: 'Type A,600' adds 'Type
        /// A'. Lines with no comma are ignored, names collapse regardless of case, and a file of
        /// fewer than two lines or a read error gives an empty set.
        /// </summary>
        [NotNull]
        internal static HashSet<string> GetTypesFromTypeCatalogFile(string filePath) {
            var familyTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(filePath)) return familyTypes;
            if (!File.Exists(filePath)) return familyTypes;
            try {
                var lines = File.ReadAllLines(filePath);
                if (lines.Length < 2) return familyTypes;
                for (var i = 1; i < lines.Length; i++) {
                    var idx = lines[i].IndexOf(',');
                    if (idx != -1) {
                        familyTypes.Add(lines[i].Substring(0, idx));
                    }
                }
            } catch (Exception) {
            }
            return familyTypes;
        }

        /// <summary>
        /// Returns the thumbnail stored in a family file, or null when the path is empty, the file
        /// is missing, storage cannot be read or has no thumbnail, or decoding or the cast to
        /// Bitmap throws. The caller owns the returned bitmap and disposes it.
        /// </summary>
        [CanBeNull]
        internal static Bitmap GetPreviewImageFromFamilyOle(string filePath) {
            if (string.IsNullOrEmpty(filePath)) return null;
            if (!File.Exists(filePath)) return null;
            Bitmap image = null;
            try {
                using var storage = new Storage(filePath);
                if (!storage.IsInitialized) return null;
                if (storage.ThumbnailImage == null) return null;
                image = (Bitmap)storage.ThumbnailImage.GetPreviewAsImage();
            } catch (Exception) {
            }
            return image;
        }

        /// <summary>
        /// Same as the path overload but reads storage from an open stream; a stream that cannot be
        /// read or has zero length returns null before any parsing.
        /// </summary>
        [CanBeNull]
        internal static Bitmap GetPreviewImageFromFamilyOle(Stream stream) {
            if (stream == null) return null;
            if (!stream.CanRead) return null;
            if (stream.Length == 0) return null;
            Bitmap image = null;
            try {
                using var storage = new Storage(stream);
                if (!storage.IsInitialized) return null;
                if (storage.ThumbnailImage == null) return null;
                image = (Bitmap)storage.ThumbnailImage.GetPreviewAsImage();
            } catch (Exception) {
            }
            return image;
        }

        /// <summary>
        /// Pulls a preview bitmap out of a drawing file stream. The first four bytes are read as
        /// the offset of the image section, and a 16-byte marker there must match the fixed
        /// sequence. Any mismatch, a missing bitmap record, or a read or decode exception returns
        /// null.
        /// </summary>
        [CanBeNull]
        internal static Bitmap GetPreviewImageFromDwgOle(Stream stream) {
            if (stream == null) return null;
            if (!stream.CanRead) return null;
            if (stream.Length == 0) return null;
            Bitmap image = null;
            try {
                // The BinaryReader is left undisposed, since disposing it would also close the
                // caller's stream.
                var reader = new BinaryReader(stream);
                // Seeking to zero makes the result independent of the stream's current position.
                reader.BaseStream.Seek(0, SeekOrigin.Begin);
                var imageSeeker = reader.ReadInt32();
                reader.BaseStream.Seek(imageSeeker, SeekOrigin.Begin);
                var checker = new Byte[] { 0x1F, 0x25, 0x6D, 0x07, 0xD4, 0x36, 0x28, 0x28, 0x9D, 0x57, 0xCA, 0x3F, 0x9D, 0x44, 0x10, 0x2B };
                var iReadEasily = new Byte[16];
                iReadEasily = reader.ReadBytes(16); // BMP Sentinal
                if (checker.SequenceEqual(iReadEasily)) {
                    var endOfBMP = reader.ReadUInt32(); // should be the just under the origional file size, offer no help
                    var numberOfSectors = reader.ReadByte(); // 0,1,2
                    var bmpDatastart = 0;
                    var bmpDataLength = 0;
                    var foundsector = false;
                    // The loop runs count plus one times, so the code treats the count byte as one
                    // less than the number of records. Selectors 1 to 3 are each followed by two
                    // 32-bit integers, and a selector outside that range consumes no further
                    // bytes. Only selector 2 is kept, as the start offset and byte length of the
                    // bitmap data.
                    for (var i = 0; i <= numberOfSectors; i++) {
                        var selector = reader.ReadByte(); // 1,2,3
                        switch (selector) {
                            case 1:
                                reader.ReadInt32();
                                reader.ReadInt32();
                                break;
                            case 2:
                                bmpDatastart = reader.ReadInt32(); // set 1080
                                bmpDataLength = reader.ReadInt32(); // 6324766 (Length of data)
                                foundsector = true;
                                break;
                            case 3:
                                reader.ReadInt32();
                                reader.ReadInt32();
                                break;
                        }
                    }
                    if (foundsector) {
                        reader.BaseStream.Seek(bmpDatastart, SeekOrigin.Begin);
                        // The stored data has no file header, so 14 bytes are reserved in front of
                        // it for the standard BMP file header. Only its signature and pixel-data
                        // offset fields are filled; the other header bytes stay zero.
                        var bmpbytes = new byte[bmpDataLength + 14];
                        bmpbytes[0] = 0x42; // B
                        bmpbytes[1] = 0x4D; // M
                        bmpbytes[10] = 0x36; // 6
                        bmpbytes[11] = 0x04; // 1024 header
                        var tmpbytes = new byte[bmpDataLength];
                        reader.ReadBytes(bmpDataLength).CopyTo(bmpbytes, 14);
                        // GDI+ needs the source stream to stay open for the bitmap's lifetime, so
                        // this MemoryStream is not disposed here.
                        image = new Bitmap(new MemoryStream(bmpbytes));
                    }
                }
            } catch (Exception) {
            }
            return image;
        }

        /// <summary>
        /// Parse OLE to get a category
        /// </summary>
        [CanBeNull]
        internal static string GetFamilyCategoryOle(string filePath) {
            // Returns the term of the first category element whose scheme child passes the
            // EqualsIgnoreCase check against the grouping scheme. Category is matched by local
            // name, while scheme and term are matched by exact Name, prefix included. Categories
            // with another scheme or an empty term are passed over, and a failure or no match
            // returns null.
            if (string.IsNullOrEmpty(filePath)) return null;
            if (!File.Exists(filePath)) return null;
            try {
                using var storage = new Storage(filePath);
                if (!storage.IsInitialized) return null;
                if (storage.FamilyTypeInfo == null) return null;
                var xmlValue = storage.FamilyTypeInfo.TypesXmlData;
                var doc = new XmlDocument();
                doc.LoadXml(xmlValue);
                var categoryStartNodes = doc.SelectNodes("//*[local-name()='category']")?.Cast<XmlNode>();
                if (categoryStartNodes == null) return null;
                foreach (var categoryStartNode in categoryStartNodes) {
                    var scheme = categoryStartNode.ChildNodes.Cast<XmlNode>().FirstOrDefault(t => t.Name == "scheme")?.InnerText;
                    if (string.IsNullOrEmpty(scheme)) continue;
                    if (!scheme.EqualsIgnoreCase("adsk:revit:grouping")) continue;
                    var term = categoryStartNode.ChildNodes.Cast<XmlNode>().FirstOrDefault(t => t.Name == "term")?.InnerText;
                    if (string.IsNullOrEmpty(term)) continue;
                    return term;
                }
            } catch (Exception) {
            }
            return null;
        }

        /// <summary>
        /// Holds the summary fields read from a family's type XML; Updated is null when the file
        /// has no parsable date.
        /// </summary>
        [Serializable]
        public class FamilyOleProperties {
            public string Title { get; set; }
            public string Id { get; set; }
            public DateTime? Updated { get; set; }
            public string Product { get; set; }
            public string ProductVersion { get; set; }
            public string Category { get; set; }

            /// <summary>
            /// A null source gives an empty instance rather than null. Every member is a string or
            /// a nullable DateTime, so copying the values yields an independent copy.
            /// </summary>
            public static FamilyOleProperties DeepCopy(FamilyOleProperties source) {
                if (source == null) return new FamilyOleProperties();
                return new FamilyOleProperties {
                    Title = source.Title,
                    Id = source.Id,
                    Updated = source.Updated,
                    Product = source.Product,
                    ProductVersion = source.ProductVersion,
                    Category = source.Category
                };
            }
        }

        /// <summary>
        /// Fills a FamilyOleProperties from the family's type XML. Title, Id and Updated come from
        /// the first element with that local name anywhere in the document, in document order, so a
        /// title ahead of the part titles wins. Returns null, not a partly filled object, for an
        /// empty path, missing file, unreadable storage, missing type info or any exception.
        /// </summary>
        [CanBeNull]
        internal static FamilyOleProperties GetFamilyPropertiesOle(string filePath) {
            if (string.IsNullOrEmpty(filePath)) return null;
            if (!File.Exists(filePath)) return null;
            try {
                using var storage = new Storage(filePath);
                if (!storage.IsInitialized) return null;
                if (storage.FamilyTypeInfo == null) return null;
                var ret = new FamilyOleProperties();
                var xmlValue = storage.FamilyTypeInfo.TypesXmlData;
                var doc = new XmlDocument();
                doc.LoadXml(xmlValue);
                var nsmgr = new XmlNamespaceManager(doc.NameTable);
                nsmgr.AddNamespace("A", "urn:schemas-autodesk-com:partatom");
                ret.Title = doc.SelectSingleNode("//*[local-name()='title']")?.InnerText;
                ret.Id = doc.SelectSingleNode("//*[local-name()='id']")?.InnerText;
                // DateTime.TryParse uses the current culture; a missing node or unparsable text
                // leaves Updated null instead of failing the whole read.
                ret.Updated = DateTime.TryParse(doc.SelectSingleNode("//*[local-name()='updated']")?.InnerText ?? "", out var dateTime)
                    ? dateTime
                    : null;
                // Product and its version are looked up under a design-file element in the
                // partatom namespace, below any element named link.
                ret.Product = doc.SelectSingleNode("//*[local-name()='link']/A:design-file/A:product", nsmgr)?.InnerText;
                ret.ProductVersion = doc.SelectSingleNode("//*[local-name()='link']/A:design-file/A:product-version", nsmgr)?.InnerText;
                // Uses the same scheme-and-term search as GetFamilyCategoryOle, but a miss only
                // leaves Category null while the other fields are still returned.
                var categoryStartNodes = doc.SelectNodes("//*[local-name()='category']")?.Cast<XmlNode>();
                if (categoryStartNodes != null) {
                    foreach (var categoryStartNode in categoryStartNodes) {
                        var scheme = categoryStartNode.ChildNodes.Cast<XmlNode>().FirstOrDefault(t => t.Name == "scheme")?.InnerText;
                        if (string.IsNullOrEmpty(scheme)) continue;
                        if (!scheme.EqualsIgnoreCase("adsk:revit:grouping")) continue;
                        var term = categoryStartNode.ChildNodes.Cast<XmlNode>().FirstOrDefault(t => t.Name == "term")?.InnerText;
                        if (string.IsNullOrEmpty(term)) continue;
                        ret.Category = term;
                        break;
                    }
                }
                return ret;
            } catch (Exception) {
            }
            return null;
        }

        /// <summary>
        /// Lists the parameters of one family type. Parts are visited in order, and the loop stops
        /// after the first part that yields at least one parameter, so the values belong to that
        /// type only. Empty path, missing file, unreadable storage or missing type info give an
        /// empty list, and a failure part way returns what was collected.
        /// </summary>
        [NotNull]
        internal static List<RevitOleParam> GetParametersFromFamilyOle(string filePath) {
            var revitOleParams = new List<RevitOleParam>();
            if (string.IsNullOrEmpty(filePath)) return revitOleParams;
            if (!File.Exists(filePath)) return revitOleParams;
            try {
                using var storage = new Storage(filePath);
                if (!storage.IsInitialized) return revitOleParams;
                if (storage.FamilyTypeInfo == null) return revitOleParams;
                var xmlValue = storage.FamilyTypeInfo.TypesXmlData;
                var doc = new XmlDocument();
                doc.LoadXml(xmlValue);
                var nsmgr = new XmlNamespaceManager(doc.NameTable);
                nsmgr.AddNamespace("A", "urn:schemas-autodesk-com:partatom");
                var nodes = doc.SelectNodes("//A:family/A:part", nsmgr)?.Cast<XmlNode>().ToList();
                if (nodes == null) return revitOleParams;
                foreach (var node in nodes) {
                    if (node is null) continue;
                    var typeName = node.ChildNodes.Cast<XmlNode>().FirstOrDefault(t => t.Name == "title")?.InnerText;
                    if (string.IsNullOrEmpty(typeName)) continue;
                    // Only element children have a non-null Attributes collection, so text and
                    // comment nodes drop out here. Elements with no attributes still pass, then
                    // fail the type checks below.
                    var paramNodes = node.ChildNodes.Cast<XmlNode>().Where(t => t.Attributes != null);
                    foreach (var paramNode in paramNodes) {
                        try {
                            if (paramNode.Name == "title") continue;
                            // The element name becomes ParamName and its full inner text the
                            // value. Attribute names are compared case-sensitively, and attributes
                            // other than the five below are ignored.
                            var revitOleParam = new RevitOleParam { ParamName = paramNode.Name, ParamValue = paramNode.InnerText };
                            var attrNodes = paramNode.Attributes.Cast<XmlAttribute>().Where(t => !string.IsNullOrEmpty(t.Name));
                            foreach (var attrNode in attrNodes) {
                                if (attrNode.Name == "displayName") {
                                    revitOleParam.DisplayName = attrNode.Value;
                                } else if (attrNode.Name == "type") {
                                    revitOleParam.Type = attrNode.Value;
                                } else if (attrNode.Name == "id") {
                                    revitOleParam.Id = attrNode.Value;
                                } else if (attrNode.Name == "typeOfParameter") {
                                    revitOleParam.TypeOfParameter = attrNode.Value;
                                } else if (attrNode.Name == "units") {
                                    revitOleParam.Units = attrNode.Value;
                                }
                            }
                            // A missing display name falls back to the element name. A parameter
                            // without the type or the typeOfParameter attribute is not kept, and a
                            // failure on one element drops only that element.
                            if (string.IsNullOrEmpty(revitOleParam.DisplayName)) revitOleParam.DisplayName = revitOleParam.ParamName;
                            if (string.IsNullOrEmpty(revitOleParam.Type)) continue;
                            if (string.IsNullOrEmpty(revitOleParam.TypeOfParameter)) continue;
                            revitOleParams.Add(revitOleParam);
                        } catch (Exception) {
                        }
                    }
                    if (revitOleParams.Count != 0) break;
                }
            } catch (Exception) {
            }
            return revitOleParams;
        }

        [NotNull]
        internal static Dictionary<string, List<RevitOleParam>> GetParametersAndValuesFromFamilyOle(string filePath,
            out string revitVersion, out List<string> errors) {
            // Both out values are set before any check, so every return path leaves an empty or
            // filled version and a non-null error list. Example: product 'X' and product-version
            // '2021' give 'X 2021'; a version without a product gives ' 2021' with a leading
            // space.
            revitVersion = string.Empty;
            errors = new List<string>();
            var revitOleParams = new Dictionary<string, List<RevitOleParam>>(StringComparer.OrdinalIgnoreCase);
            // Input problems are reported as messages in errors and answered with an empty
            // dictionary rather than an exception; keys ignore case.
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) {
                errors.Add("Invalid file path: '" + filePath + "'.");
                return revitOleParams;
            }
            try {
                using var storage = new Storage(filePath);
                if (!storage.IsInitialized) {
                    errors.Add("Can't open file: '" + filePath + "'.");
                    return revitOleParams;
                }
                if (storage.FamilyTypeInfo == null) {
                    errors.Add("Family file doesn't contain part information: '" + filePath + "'.");
                    return revitOleParams;
                }
                var xmlValue = storage.FamilyTypeInfo.TypesXmlData;
                var doc = new XmlDocument();
                doc.LoadXml(xmlValue);
                var nsmgr = new XmlNamespaceManager(doc.NameTable);
                nsmgr.AddNamespace("A", "urn:schemas-autodesk-com:partatom");
                var nodeRevitProduct = doc.SelectSingleNode("//A:product", nsmgr);
                var nodeRevitProductVersion = doc.SelectSingleNode("//A:product-version", nsmgr);
                var nodeUpdated = doc.SelectSingleNode("//A:updated", nsmgr);
                if (nodeRevitProduct != null) revitVersion += nodeRevitProduct.InnerText;
                if (nodeRevitProductVersion != null) revitVersion += " " + nodeRevitProductVersion.InnerText;
                var nodes = doc.SelectNodes("//A:family/A:part", nsmgr)?.Cast<XmlNode>().ToList();
                if (nodes == null) return revitOleParams;
                foreach (var node in nodes) {
                    if (node is null) continue;
                    var typeName = node.ChildNodes.Cast<XmlNode>().FirstOrDefault(t => t.Name == "title")?.InnerText;
                    if (string.IsNullOrEmpty(typeName)) continue;
                    if (nodes.Count == 1 && IsTypeNameAutoGenerated(typeName)) {
                        typeName = Path.GetFileNameWithoutExtension(filePath);
                    }
                    var revitOleParamValue = new List<RevitOleParam>();
                    // Dictionary.Add throws on a later part whose title matches an earlier one,
                    // ignoring case. The outer catch then records a generic open error, and the
                    // dictionary keeps the types added before it.
                    revitOleParams.Add(typeName, revitOleParamValue);
                    // Filtering and attribute mapping follow GetParametersFromFamilyOle, but every
                    // part is read rather than only the first one that yields parameters.
                    var propNodes = node.ChildNodes.Cast<XmlNode>().Where(t => t.Attributes != null);
                    foreach (var propNode in propNodes) {
                        try {
                            if (propNode.Name == "title") continue;
                            var revitOleParam = new RevitOleParam { ParamName = propNode.Name, ParamValue = propNode.InnerText };
                            var attrNodes = propNode.Attributes.Cast<XmlAttribute>().Where(t => !string.IsNullOrEmpty(t.Name));
                            foreach (var attrNode in attrNodes) {
                                if (attrNode.Name == "displayName") {
                                    revitOleParam.DisplayName = attrNode.Value;
                                } else if (attrNode.Name == "type") {
                                    revitOleParam.Type = attrNode.Value;
                                } else if (attrNode.Name == "id") {
                                    revitOleParam.Id = attrNode.Value;
                                } else if (attrNode.Name == "typeOfParameter") {
                                    revitOleParam.TypeOfParameter = attrNode.Value;
                                } else if (attrNode.Name == "units") {
                                    revitOleParam.Units = attrNode.Value;
                                }
                            }
                            if (string.IsNullOrEmpty(revitOleParam.DisplayName)) revitOleParam.DisplayName = revitOleParam.ParamName;
                            if (string.IsNullOrEmpty(revitOleParam.Type)) continue;
                            if (string.IsNullOrEmpty(revitOleParam.TypeOfParameter)) continue;
                            revitOleParamValue.Add(revitOleParam);
                        } catch (Exception) {
                        }
                    }
                }
            } catch (Exception) {
                // Storage failures, XML load failures and duplicate type names all end here, so
                // this one message does not tell them apart.
                errors.Add("Can't open family file: '" + filePath + "'.");
            }
            return revitOleParams;
        }

        /// <summary>
        /// Builds the same type-to-parameters dictionary from a type catalog. The first line is the
        /// header: each comma-separated entry splits on '#' into name, parameter type and units,
        /// and each entry gets Type 'type catalog'. Example: 'Width##length##millimeters' gives
        /// name Width, type length and units millimeters, because the empty pieces between the hash
        /// marks are dropped.
        /// </summary>
        [NotNull]
        internal static Dictionary<string, List<RevitOleParam>> GetParametersAndValuesFromTypeCatalogFile(string filePath, out List<string> errors) {
            errors = new List<string>();
            var revitOleParams = new Dictionary<string, List<RevitOleParam>>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) {
                errors.Add("Invalid file path: '" + filePath + "'.");
                return revitOleParams;
            }
            try {
                var lines = File.ReadAllLines(filePath);
                if (lines.Length == 0) return revitOleParams;
                var paramNames = new List<RevitOleParam>();
                // Empty header cells are removed. A header starting with an empty cell, as in
                // ',Width##length##millimeters', therefore pairs its first named entry with row
                // column 1; a non-empty first header cell would pair with column 1 itself.
                foreach (var i in lines[0].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) {
                    var paramSplit = i.Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
                    if (paramSplit.Length == 0) continue;
                    var revitOleParam = new RevitOleParam {
                        ParamName = paramSplit[0],
                        DisplayName = paramSplit[0],
                        Type = "type catalog"
                    };
                    if (paramSplit.Length > 1) revitOleParam.TypeOfParameter = paramSplit[1];
                    if (paramSplit.Length > 2) revitOleParam.Units = paramSplit[2];
                    paramNames.Add(revitOleParam);
                }
                for (var i = 1; i < lines.Length; i++) {
                    // Cell 0 is the type name. A row "Type A,600" with the header above gives key
                    // "Type A" and Width = 600. Empty cells are kept, so each value stays under its
                    // own header entry; a row of only empty cells is skipped.
                    var splitLines = lines[i].Split(new[] { ',' }, StringSplitOptions.None);
                    if (splitLines.All(string.IsNullOrEmpty)) continue;
                    var revitOleParamValue = new List<RevitOleParam>();
                    for (var j = 1; j < splitLines.Length; j++) {
                        // Cells beyond the number of header entries have no entry to copy and are
                        // skipped, and each kept cell gets its own copy, so rows never share
                        // records.
                        if (paramNames.Count < j) continue;
                        var revitOleParam = paramNames[j - 1].DeepCopy();
                        revitOleParam.ParamValue = splitLines[j];
                        revitOleParamValue.Add(revitOleParam);
                    }
                    // A repeated type name in column 0 makes Add throw. The catch then logs an
                    // open error, and the dictionary keeps the rows read before it.
                    revitOleParams.Add(splitLines[0], revitOleParamValue);
                }
            } catch (Exception) {
                errors.Add("Can't open family file: '" + filePath + "'.");
            }
            return revitOleParams;
        }

        /// <summary>
        /// One parameter record, shared by the family and type catalog readers. The Display
        /// attributes set column titles and order for generated views (Name, Value, Parameter Type,
        /// Unit, Type) and hide ParamName and Id. The XmlAttribute names set how XmlSerializer
        /// writes the properties, and ParamName and ParamValue stay child elements.
        /// </summary>
        [Serializable]
        public class RevitOleParam {
            [Display(AutoGenerateField = false, Description = "This column isn't created")]
            public string ParamName { get; set; }
            [Display(Name = "Value", Order = 1)]
            public string ParamValue { get; set; }

            [XmlAttribute("displayName")]
            [Display(Name = "Name", Order = 0)]
            public string DisplayName { get; set; }
            [XmlAttribute("type")]
            [Display(Name = "Type", Order = 4)]
            public string Type { get; set; }
            [XmlAttribute("Id")]
            [Display(AutoGenerateField = false, Description = "This column isn't created")]
            public string Id { get; set; }
            [XmlAttribute("typeOfParameter")]
            [Display(Name = "Parameter Type", Order = 2)]
            public string TypeOfParameter { get; set; }
            [XmlAttribute("units")]
            [Display(Name = "Unit", Order = 3)]
            public string Units { get; set; }

            /// <summary>
            /// Instance shortcut for the static copy; the type catalog reader uses it to give each
            /// cell its own record.
            /// </summary>
            public RevitOleParam DeepCopy() {
                return DeepCopy(this);
            }

            /// <summary>
            /// A null source yields a blank record rather than null. Every property is a string, so
            /// copying them gives a fully independent record.
            /// </summary>
            public static RevitOleParam DeepCopy(RevitOleParam source) {
                if (source == null) return new RevitOleParam();
                return new RevitOleParam {
                    ParamName = source.ParamName,
                    ParamValue = source.ParamValue,
                    DisplayName = source.DisplayName,
                    Type = source.Type,
                    Id = source.Id,
                    TypeOfParameter = source.TypeOfParameter,
                    Units = source.Units
                };
            }
        }

        // Everything here https://knowledge.autodesk.com/support/revit/learn-explore/caas/simplecontent/content/installdata-class-method-example.html
        // Read project data https://forums.cadforum.cz/index.php?topic=12417.0

        [NotNull]
        internal static Dictionary<string, List<RevitOleParam>> GetParametersAndValuesFromProjectOle(string filePath, out string revitVersion, out List<string> errors) {
            // Both out values are set first, so every return path leaves an empty or derived
            // version and a non-null error list.
            revitVersion = string.Empty;
            errors = new List<string>();
            var revitOleParams = new Dictionary<string, List<RevitOleParam>>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) {
                errors.Add("Invalid file path: '" + filePath + "'.");
                return revitOleParams;
            }
            try {
                using var storage = new Storage(filePath);
                if (!storage.IsInitialized) {
                    errors.Add("Can't open file: '" + filePath + "'.");
                    return revitOleParams;
                }
                if (storage.ProjectInfo != null) {
                    // Format:20.0ld:Architectural:Autodesk Revit Architecture 2021<36c32c4a-c174-4b84-89cb-56b27e02b846>:<Revit_2021_Project.xml-14b7a785-be72-4a48-8a99-f6ceb65300bd>
                    var projectData = storage.ProjectInfo.ProjectData.Replace(" ", "");
                    // Each try returns the four characters that follow its marker. The markers run
                    // from most to least specific, and the bare 'RevitBuild:' comes last so a
                    // longer marker takes precedence whenever it is present.
                    revitVersion = GetRevitVersionFromString(projectData, "Format:");
                    if (string.IsNullOrEmpty(revitVersion)) revitVersion = GetRevitVersionFromString(projectData, "RevitBuild:AutodeskRevitArchitecture");
                    if (string.IsNullOrEmpty(revitVersion)) revitVersion = GetRevitVersionFromString(projectData, "RevitBuild:AutodeskRevitMEP");
                    if (string.IsNullOrEmpty(revitVersion)) revitVersion = GetRevitVersionFromString(projectData, "RevitBuild:AutodeskRevit");
                    if (string.IsNullOrEmpty(revitVersion)) revitVersion = GetRevitVersionFromString(projectData, "RevitBuild:RevitMEP");
                    if (string.IsNullOrEmpty(revitVersion)) revitVersion = GetRevitVersionFromString(projectData, "RevitBuild:RevitARCH");
                    if (string.IsNullOrEmpty(revitVersion)) revitVersion = GetRevitVersionFromString(projectData, "RevitBuild:");
                    // No match gives 'n/a'. A result that parses as an integer, such as '2021',
                    // becomes 'Revit 2021'; anything else, such as '20.0', is kept as it stands.
                    if (string.IsNullOrEmpty(revitVersion)) {
                        revitVersion = "n/a";
                    } else {
                        if (int.TryParse(revitVersion, out var revitYear)) {
                            revitVersion = "Revit " + revitVersion;
                        }
                    }
                } else {
                    // A file without project information adds an error but returns normally, with
                    // the version left empty.
                    errors.Add("Project file doesn't contain part information: '" + filePath + "'.");
                }
            } catch (Exception) {
                errors.Add("Can't open project file: '" + filePath + "'.");
            }
            return revitOleParams;
        }

        /// <summary>
        /// Returns the four characters right after the first occurrence of elementStart. It returns
        /// an empty string when the value is empty, the marker is missing or starts past index
        /// 1000, or fewer than four characters follow it. Example: 'Format:2021x' with marker
        /// 'Format:' gives index 0, and 0 + 7 + 4 = 11 fits in length 12, so the result is '2021'.
        /// </summary>
        private static string GetRevitVersionFromString(string value, string elementStart) {
            if (string.IsNullOrEmpty(value)) return "";
            var findIndex = value.IndexOf(elementStart);
            if (findIndex == -1) return "";
            if (findIndex > 1000) return "";
            if (findIndex + elementStart.Length + 4 > value.Length) return "";
            return value.Substring(findIndex + elementStart.Length, 4); // 2021
        }

        private static bool IsTypeNameAutoGenerated(string typeName) {
            if (string.IsNullOrEmpty(typeName)) return false;
            if (typeName.Length != 32) return false;
            return Guid.TryParseExact(typeName, "N", out _);
        }

        #endregion
    }
}
