/*
 * Scans a folder tree for .rfa files and splits them into current files and backups, where a
 * backup's name without extension ends in a dot and four digits, such as Wall.0012 beside Wall.
 * Every listing method returns an empty collection for a null, empty or missing folder and
 * compares names ignoring case. All of them use the private name helpers at the end to drop the
 * folder and the last extension. The two backup listers differ in what the base name must match:
 * any .rfa name in the tree, or a supplied set of current files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using JetBrains.Annotations;

internal class DataUtils
{
    /// <summary>
    /// Get list of family files (path), duplicate name deleted 
    /// </summary>
    /// <param name="folderPath"></param>
    /// <param name="searchOption"></param>
    /// <returns></returns>
    [NotNull]
    internal static Dictionary<string, string> GetFamilyFilesListDistinctName(string folderPath, SearchOption searchOption = SearchOption.AllDirectories)
    {
        // Keys compare ignoring case, so Wall.rfa and WALL.rfa in two subfolders share one key,
        // and AddSafe settles which path it holds.
        var retFamiliesDir = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
            return retFamiliesDir;

        foreach (var item in Directory.GetFiles(folderPath, "*.rfa", searchOption))
        {
            var filenameWithoutExt = GetFileNameWithoutExtension(item);
            // Exactly four digits after the last dot mark a backup: Wall.0012 matches and is
            // skipped, while Wall, Wall.12 and Wall.12345 do not match and are kept.
            var match = Regex.Match(filenameWithoutExt, @"\.\d{4}$");
            if (match.Success == false)
            {
                retFamiliesDir.AddSafe(filenameWithoutExt, item);
            }
        }

        return retFamiliesDir;
    }

    /// <summary>
    /// Get list of family files (paths)
    /// </summary>
    /// <param name="folderPath"></param>
    /// <param name="searchOption"></param>
    /// <returns></returns>
    [NotNull]
    internal static HashSet<string> GetFamilyFilesList(string folderPath, SearchOption searchOption = SearchOption.AllDirectories)
    {
        // Unlike the dictionary variant, every non-backup path is kept, so same-named files in
        // different subfolders all appear.
        var retFamilies = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
            return retFamilies;

        foreach (var item in Directory.GetFiles(folderPath, "*.rfa", searchOption))
        {
            var filenameWithoutExt = GetFileNameWithoutExtension(item);
            var match = Regex.Match(filenameWithoutExt, @"\.\d{4}$");
            if (match.Success == false)
            {
                retFamilies.Add(item);
            }
        }

        return retFamilies;
    }

    /// <summary>
    /// Get list of family Backup files (paths)
    /// </summary>
    /// <param name="folderPath"></param>
    /// <returns></returns>
    [NotNull]
    internal static HashSet<string> GetFamilyBackupFilesList(string folderPath)
    {
        var retFamilies = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
            return retFamilies;

        // 文件名，不带后缀
        var fileNames = Directory.GetFiles(folderPath, "*.rfa", SearchOption.AllDirectories);
        // Holds the bare names of every .rfa in the tree, backups included, with folders dropped,
        // so a base file in any subfolder lets a backup in another one through.
        var filenamesWithoutExt = ExtensionMethods.ToHashSet(fileNames.Select(t => GetFileNameWithoutExtension(t)), StringComparer.OrdinalIgnoreCase);
        foreach (var item in fileNames)
        {
            // 匹配形如： 某R2100剪力墙.0012.rfa
            var filenameWithoutExt = GetFileNameWithoutExtension(item);
            // The first group is greedy, so for A.0001.0002 it captures A.0001, which counts as a
            // base only if such a file exists.
            var match = Regex.Match(filenameWithoutExt, @"(.+)(\.)(\d{4}$)");
            if (match.Success && 1 < match.Groups.Count && filenamesWithoutExt.Contains(match.Groups[1].Value))
            {
                retFamilies.Add(item);
            }
        }

        return retFamilies;
    }

    /// <summary>
    /// Get list of family Backup files (paths)
    /// </summary>
    /// <param name="folderPath"></param>
    /// <param name="currentFilenames"></param>
    /// <returns></returns>
    internal static HashSet<string> GetFamilyBackupFilesList(string folderPath, HashSet<string> currentFilenames)
    {
        var retFamilies = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
            return retFamilies;

        // 文件名，不带后缀
        var fileNames = Directory.GetFiles(folderPath, "*.rfa", SearchOption.AllDirectories);
        var filenamesWithoutExt = ExtensionMethods.ToHashSet(fileNames.Select(t => GetFileNameWithoutExtension(t)), StringComparer.OrdinalIgnoreCase);
        // Paths in currentFilenames are reduced to bare names before matching, and repeated names
        // collapse ignoring case; the parameter must not be null.
        currentFilenames = ExtensionMethods.ToHashSet(currentFilenames.Select(t => GetFileNameWithoutExtension(t)), StringComparer.OrdinalIgnoreCase);
        foreach (var item in fileNames)
        {
            // 匹配形如： 某R2100剪力墙.0012.rfa
            var filenameWithoutExt = GetFileNameWithoutExtension(item);
            // Each file is tested against each current name, so the cost grows with both counts; a
            // file matched twice is still stored once by the set.
            foreach (var currentName in currentFilenames)
            {
                // 如果包含某R2100剪力墙
                if (filenameWithoutExt.StartsWithIgnoreCase(currentName))
                {
                    // 如果是形如： 某R2100剪力墙.0012
                    var match = Regex.Match(filenameWithoutExt, @"(.+)(\.)(\d{4}$)");
                    // The prefix test alone would admit "WallBig.0001" for "Wall"; this check also
                    // needs the name before the suffix to be the current name, and to exist.
                    if (match.Success && 1 < match.Groups.Count && match.Groups[1].Value.EqualsIgnoreCase(currentName) && filenamesWithoutExt.Contains(match.Groups[1].Value))
                    {
                        retFamilies.Add(item);
                    }
                }
            }
        }

        return retFamilies;
    }

    /// <summary>
    /// Drops the folder, then only the last extension: dir/Wall.0012.rfa gives Wall.0012, a name
    /// with no dot comes back whole, and .rfa gives an empty string. Null passes through as null.
    /// </summary>
    private static string GetFileNameWithoutExtension(string path)
    {
        path = GetFileName(path);
        if (path == null)
        {
            return null;
        }

        var length = path.LastIndexOf('.');
        return length != -1 ? path.Substring(0, length) : path;
    }

    /// <summary>
    /// Scans backward for the nearest directory, alternate directory or volume separator and
    /// returns what follows. So C:Wall.rfa gives Wall.rfa, a path with no separator comes back
    /// whole, and a trailing separator gives an empty string.
    /// </summary>
    private static string GetFileName(string path)
    {
        if (path == null)
        {
            return null;
        }
        
        var length = path.Length;
        var num = length;
        while (--num >= 0)
        {
            var ch = path[num];
            if (ch == Path.DirectorySeparatorChar
                || ch == Path.AltDirectorySeparatorChar
                || ch == Path.VolumeSeparatorChar)
            {
                return path.Substring(num + 1, length - num - 1);
            }
        }
        return path;
    }
}
