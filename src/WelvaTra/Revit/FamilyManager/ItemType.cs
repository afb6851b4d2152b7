namespace WelvaTra.Revit.FamilyManager;

/// <summary>
/// The level of a node in the browser tree.
/// </summary>
public enum ItemType
{
    Category,
    Subcategory,
    Family,
    Type
}
