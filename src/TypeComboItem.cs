/*
 * Bundles a file path, its name minus folder and extension, a type name and a list of
 * RevitOleParam values. All four are set once in the constructor. The list is stored as the
 * caller's own reference, so later changes to it show through.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using static WelvaTra.Revit.FamilyManager.Util;

/// <summary>
/// Obfuscation required
/// </summary>
[Obfuscation(Exclude = true, ApplyToMembers = false)]
internal class TypeComboItem
{
    [Obfuscation(Exclude = true)]
    public string FilePath { get; }

    [Obfuscation(Exclude = true)]
    public string FileName { get; }

    [Obfuscation(Exclude = true)]
    public string TypeName { get; }

    public List<RevitOleParam> RevitOleParams{ get; }

    public TypeComboItem(string filePath, string typeName, List<RevitOleParam> revitOleParams)
    {
        FilePath = filePath;
        FileName = Path.GetFileNameWithoutExtension(filePath);
        TypeName = typeName;
        RevitOleParams = revitOleParams;
    }
}
