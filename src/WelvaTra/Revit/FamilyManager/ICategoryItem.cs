using System.Collections.ObjectModel;

namespace WelvaTra.Revit.FamilyManager;

/// <summary>
/// A tree node that files families: a category or a subcategory.
/// </summary>
public interface ICategoryItem
{
    ObservableCollection<FamilyItem> Families { get; }
}
