/*
 * Checks two helpers: one pulls the first integer out of text, and one tells whether a file is
 * held open elsewhere.
 */
using System;
using System.IO;
using WelvaTra.Revit.FamilyManager;
using Xunit;

namespace FamilyManager.Tests;

public class UtilTests
{
    [Fact]
    public void ExtractNumberFromStringTakesTheFirstRunOfDigits()
    {
        Assert.Equal(123, Util.ExtractNumberFromString("ab123cd45"));
        // Text with no digits gives int.MinValue as the not-found result.
        Assert.Equal(int.MinValue, Util.ExtractNumberFromString("no digits"));
        Assert.Equal(int.MinValue, Util.ExtractNumberFromString(" "));
        // A digit run too long for an int gives 0.
        Assert.Equal(0, Util.ExtractNumberFromString("x99999999999"));
    }

    [Fact]
    public void IsFileInUseWhileAnotherHandleHoldsTheFile()
    {
        var path = Path.GetTempFileName();
        try
        {
            Assert.False(Util.IsFileInUse(path, true));
            // FileShare.Read lets others read but not write, and the helper reports the file in
            // use while this handle is open.
            using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.True(Util.IsFileInUse(path, false));
            }
            Assert.False(Util.IsFileInUse(path, false));
            // A missing file is reported as not in use.
            Assert.False(Util.IsFileInUse(path + ".missing", true));
        }
        finally
        {
            File.Delete(path);
        }
    }
}
