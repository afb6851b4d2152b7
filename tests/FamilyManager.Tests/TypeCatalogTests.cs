/*
 * Checks the parsing of type catalog text files. The first line holds Name##TYPE##UNITS headers
 * after an empty first cell, and each later line holds a type name followed by values. Each test
 * writes its own uniquely named temp file, and Dispose deletes it, since xUnit builds a new class
 * instance per test.
 */
using System;
using System.IO;
using System.Linq;
using WelvaTra.Revit.FamilyManager;
using Xunit;

namespace FamilyManager.Tests;

public class TypeCatalogTests : IDisposable
{
    private readonly string _path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");

    public void Dispose() => File.Delete(_path);

    [Fact]
    public void TypeCatalogGivesTypesAndTheirValuesByHeader()
    {
        File.WriteAllLines(_path, new[]
        {
            ",Width##LENGTH##MILLIMETERS,Material##OTHER##,Note",
            "Small,600,Oak,plain",
            "Large,1200,Beech",
            "no comma here"
        });

        // The row without a comma isn't listed as a type here, and the order isn't checked.
        Assert.Equal(new[] { "Large", "Small" }, Util.GetTypesFromTypeCatalogFile(_path).OrderBy(t => t));

        var types = Util.GetParametersAndValuesFromTypeCatalogFile(_path, out var errors);
        Assert.Empty(errors);
        // Here the row without a comma does become a key, and the keys keep file order.
        Assert.Equal(new[] { "Small", "Large", "no comma here" }, types.Keys);
        var width = types["Small"][0];
        Assert.Equal(("Width", "600", "LENGTH", "MILLIMETERS", "type catalog"),
            (width.DisplayName, width.ParamValue, width.TypeOfParameter, width.Units, width.Type));
        // Nothing after the last ## gives null units.
        Assert.Equal(("Material", "Oak", "OTHER", null), (types["Small"][1].DisplayName, types["Small"][1].ParamValue, types["Small"][1].TypeOfParameter, types["Small"][1].Units));
        Assert.Equal(("Note", "plain", null), (types["Small"][2].DisplayName, types["Small"][2].ParamValue, types["Small"][2].TypeOfParameter));
        // A short row yields only as many parameters as it has values.
        Assert.Equal(new[] { "1200", "Beech" }, types["Large"].Select(t => t.ParamValue));
    }

    [Fact]
    public void EmptyCellKeepsLaterValuesUnderTheirParameters()
    {
        File.WriteAllLines(_path, new[] { ",Width##LENGTH##MILLIMETERS,Material##OTHER##,Note", "Small,,Oak,plain" });

        var types = Util.GetParametersAndValuesFromTypeCatalogFile(_path, out _);

        // An empty cell gives an empty value instead of being skipped, so Oak stays under
        // Material.
        Assert.Equal(new[] { ("Width", ""), ("Material", "Oak"), ("Note", "plain") }, types["Small"].Select(t => (t.DisplayName, t.ParamValue)));
    }

    [Fact]
    public void RepeatedTypeNameIsAnError()
    {
        File.WriteAllLines(_path, new[] { ",Width##LENGTH##MILLIMETERS", "Small,600", "SMALL,700", "Large,1200" });

        var types = Util.GetParametersAndValuesFromTypeCatalogFile(_path, out var errors);

        // SMALL repeats Small when case is ignored. The first row's value is kept, and the rows
        // from the repeat on are dropped.
        Assert.Equal("600", Assert.Single(types["Small"]).ParamValue);
        Assert.False(types.ContainsKey("Large"));
        Assert.Equal("Can't open family file: '" + _path + "'.", Assert.Single(errors));
    }
}
