/*
 * Checks how DataUtils lists family files in a folder made for each test under the temp path and
 * deleted by Dispose. Numbered copies such as Desk.0001.rfa count as backups. Parallel test runs
 * are switched off for the whole assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FamilyManager.Tests;

public class DataUtilsTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own folder, named by a new
    /// GUID.
    /// </summary>
    private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    private string Touch(string relativePath)
    {
        var path = Path.Combine(_folder, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, "");
        return path;
    }

    [Fact]
    public void FamilyFilesListLeavesOutBackupsAndSearchesSubfoldersOnlyWhenAsked()
    {
        var desk = Touch("Desk.rfa");
        Touch("Desk.0001.rfa");
        Touch("Desk.txt");
        var chair = Touch(Path.Combine("Seating", "Chair.rfa"));
        Touch(Path.Combine("Seating", "Chair.0012.rfa"));

        var all = DataUtils.GetFamilyFilesList(_folder, SearchOption.AllDirectories);
        var top = DataUtils.GetFamilyFilesList(_folder, SearchOption.TopDirectoryOnly);

        Assert.Equal(new[] { chair, desk }.OrderBy(t => t), all.OrderBy(t => t));
        Assert.Equal(new[] { desk }, top);
        // A folder that does not exist gives an empty list, not an exception.
        Assert.Empty(DataUtils.GetFamilyFilesList(Path.Combine(_folder, "missing")));
    }

    [Fact]
    public void BackupsOfCurrentNamesLeaveOutThoseOfLongerNames()
    {
        Touch("Wall.rfa");
        var wallBackup = Touch("Wall.0001.rfa");
        Touch("WallBig.rfa");
        Touch("WallBig.0001.rfa");

        // WallBig.0001.rfa begins with Wall too, but it must not count as a backup of Wall.
        Assert.Equal(new[] { wallBackup }, DataUtils.GetFamilyBackupFilesList(_folder, new HashSet<string> { "Wall" }));
    }
}
