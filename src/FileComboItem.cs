/*
 * Pairs a file path with its name minus folder and extension; both are computed once in the
 * constructor and cannot change afterwards.
 */
using System.IO;
using System.Reflection;

/// <summary>
/// Obfuscation required
/// </summary>
[Obfuscation(Exclude = true, ApplyToMembers = false)]
internal class FileComboItem
{
    [Obfuscation(Exclude = true)]
    public string FilePath { get; }

    [Obfuscation(Exclude = true)]
    public string FileName { get; }

    public FileComboItem(string filePath)
    {
        FilePath = filePath;
        FileName = Path.GetFileNameWithoutExtension(filePath);
    }
}
