/*
 * Builds family files for the tests. PartAtom makes Atom XML with a grouping category and one
 * A:part per type. Write stores that XML, and an optional PNG preview, as streams of a new
 * compound file through OpenMcdf.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using OpenMcdf;

namespace FamilyManager.Tests;

/// <summary>
/// Writes family files as Revit lays them out: an OLE compound file with a PartAtom stream and a
/// RevitPreview4.0 stream.
/// </summary>
internal static class FamilyFile
{
    internal static string PartAtom(string category, params string[] parts)
    {
        // The category and the parts are pasted in unescaped, so they must already be valid XML.
        return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>"
               + "<entry xmlns=\"http://www.w3.org/2005/Atom\" xmlns:A=\"urn:schemas-autodesk-com:partatom\">"
               + "<title>Family</title>"
               + "<category><term>Uniformat</term><scheme>std:oc1</scheme></category>"
               + "<category><term>" + category + "</term><scheme>adsk:revit:grouping</scheme></category>"
               + "<A:family type=\"user\">" + string.Concat(parts.Select(t => "<A:part type=\"user\">" + t + "</A:part>")) + "</A:family>"
               + "</entry>";
    }

    internal static void Write(string path, string partAtom, Bitmap preview = null)
    {
        using var root = RootStorage.Create(path);
        // A null partAtom leaves the stream out, which builds files that have no part information.
        if (partAtom != null) WriteStream(root, "PartAtom", Encoding.UTF8.GetBytes(partAtom));
        if (preview == null) return;

        using var png = new MemoryStream();
        preview.Save(png, ImageFormat.Png);
        // Seven bytes go ahead of the PNG data, so a reader has to skip them to find the image.
        WriteStream(root, "RevitPreview4.0", new byte[] { 1, 2, 3, 4, 5, 6, 7 }.Concat(png.ToArray()).ToArray());
    }

    private static void WriteStream(RootStorage root, string name, byte[] bytes)
    {
        using var stream = root.CreateStream(name);
        stream.Write(bytes, 0, bytes.Length);
    }
}
