/*
 * Writes small family files with FamilyFile into a temporary folder made for each test and checks
 * what Util reads back: the category, type names, parameters per type and the preview image. Other
 * tests cover a lone type titled with a generated GUID, files that lack the PartAtom or preview
 * stream, and a file that is no compound file at all. In those cases the reads give null or empty
 * results, and the parameter read reports exactly one error.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using WelvaTra.Revit.FamilyManager;
using Xunit;

namespace FamilyManager.Tests;

public class FamilyFileTests : IDisposable
{
    private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    [Fact]
    public void FamilyFileGivesCategoryTypesParametersAndPreview()
    {
        var path = Path.Combine(_folder, "Desk.rfa");
        using var preview = new Bitmap(3, 2);
        preview.SetPixel(2, 1, Color.Red);
        // Of the first type's three parameters only Width must come back: Mark has no
        // typeOfParameter and Cost has no type attribute, so the reader drops both.
        FamilyFile.Write(path, FamilyFile.PartAtom("Furniture",
            "<title>1200 x 600</title>"
            + "<Width displayName=\"Width\" type=\"type\" typeOfParameter=\"Length\" units=\"millimeters\">1200</Width>"
            + "<Mark displayName=\"Mark\" type=\"instance\">dropped: no typeOfParameter</Mark>"
            + "<Cost typeOfParameter=\"Currency\">dropped: no type</Cost>",
            "<title>1600 x 800</title>"
            + "<Width displayName=\"Width\" type=\"type\" typeOfParameter=\"Length\" units=\"millimeters\">1600</Width>"), preview);

        Assert.Equal("Furniture", Util.GetFamilyCategoryOle(path));
        // The type names are sorted before comparing, so the reader's order is not checked.
        Assert.Equal(new[] { "1200 x 600", "1600 x 800" }, Util.GetTypesFromFamilyOle(path).OrderBy(t => t));

        var parameters = Util.GetParametersAndValuesFromFamilyOle(path, out _, out var errors);
        Assert.Empty(errors);
        var width = Assert.Single(parameters["1600 x 800"]);
        Assert.Equal(("Width", "Width", "1600", "type", "Length", "millimeters"),
            (width.ParamName, width.DisplayName, width.ParamValue, width.Type, width.TypeOfParameter, width.Units));
        Assert.Equal("1200", Assert.Single(parameters["1200 x 600"]).ParamValue);

        // The 3 by 2 bitmap with a red pixel at (2, 1) must come back intact from behind the seven
        // leading bytes of the preview stream.
        using var image = Util.GetPreviewImageFromFamilyOle(path);
        Assert.Equal(new Size(3, 2), image.Size);
        Assert.Equal(Color.Red.ToArgb(), image.GetPixel(2, 1).ToArgb());
    }

    [Fact]
    public void LoneGeneratedTypeNameBecomesFileName()
    {
        var path = Path.Combine(_folder, "Lamp.rfa");
        // The only type has a 32-digit GUID as its title, and the reader then names it after the
        // file: Lamp from Lamp.rfa, both in the type list and as the key of the parameter
        // dictionary.
        FamilyFile.Write(path, FamilyFile.PartAtom("Lighting Fixtures",
            "<title>" + Guid.NewGuid().ToString("N") + "</title><Height displayName=\"Height\" type=\"type\" typeOfParameter=\"Length\">300</Height>"));

        Assert.Equal(new[] { "Lamp" }, Util.GetTypesFromFamilyOle(path));
        Assert.Equal(new[] { "Lamp" }, Util.GetParametersAndValuesFromFamilyOle(path, out _, out _).Keys);
    }

    [Fact]
    public void MissingPartsOfACompoundFileGiveNothingOfThem()
    {
        var withoutPreview = Path.Combine(_folder, "Plain.rfa");
        FamilyFile.Write(withoutPreview, FamilyFile.PartAtom("Furniture", "<title>A</title>"));
        var withoutPartAtom = Path.Combine(_folder, "Bare.rfa");
        FamilyFile.Write(withoutPartAtom, null, new Bitmap(1, 1));

        Assert.Null(Util.GetPreviewImageFromFamilyOle(withoutPreview));
        Assert.Equal(new[] { "A" }, Util.GetTypesFromFamilyOle(withoutPreview));
        Assert.NotNull(Util.GetPreviewImageFromFamilyOle(withoutPartAtom));
        Assert.Null(Util.GetFamilyCategoryOle(withoutPartAtom));
        // Without PartAtom the parameters come back empty with one error naming the file, while
        // the preview of the same file still reads.
        Assert.Empty(Util.GetParametersAndValuesFromFamilyOle(withoutPartAtom, out _, out var errors));
        Assert.Equal("Family file doesn't contain part information: '" + withoutPartAtom + "'.", Assert.Single(errors));
    }

    [Fact]
    public void FileThatIsNoCompoundFileGivesNothingAndAnError()
    {
        var path = Path.Combine(_folder, "Broken.rfa");
        // Plain text is no compound file, so every read fails: null or empty results, and the
        // single error Can't open file with the path.
        File.WriteAllText(path, "not a compound file");

        Assert.Null(Util.GetFamilyCategoryOle(path));
        Assert.Empty(Util.GetTypesFromFamilyOle(path));
        Assert.Null(Util.GetPreviewImageFromFamilyOle(path));
        Assert.Empty(Util.GetParametersAndValuesFromFamilyOle(path, out _, out var errors));
        Assert.Equal("Can't open file: '" + path + "'.", Assert.Single(errors));
    }
}
