using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WelvaTra.Revit.FamilyManager.Properties;
using WelvaTra.Shared.Revit;

namespace WelvaTra.Revit.FamilyManager;

/// <summary>
/// The favourites tab's entries. The settings keep each favourite as its family file and type name,
/// so it can be found again among the families of the next load. A saved favourite that the load
/// lacks stays saved, hidden, until a load has its family again.
/// </summary>
public class FavoritesRepository : BindableBase
{
    private FavoriteItemBase _selectedNode;
    private readonly List<string[]> _notLoaded = new List<string[]>();

    public ObservableCollection<FavoriteItemBase> Items { get; } = new ObservableCollection<FavoriteItemBase>();

    public FavoriteItemBase SelectedNode
    {
        get => _selectedNode;
        set
        {
            if (Equals(value, _selectedNode)) return;
            _selectedNode = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// A type whose family file and name are already a favourite is not added again.
    /// </summary>
    public void AddItem(TypeItem item)
    {
        if (item == null || FindItem(item.Parent?.FilePath, item.Name) != null) return;
        Items.Add(new FavoriteTypeItem(item));
    }

    public void RemoveItem(TypeItem item)
    {
        if (item == null) return;
        RemoveItem(FindItem(item.Parent?.FilePath, item.Name));
    }

    public void RemoveItem(FavoriteItemBase item)
    {
        if (item == null) return;
        Items.Remove(item);
    }

    public void SaveToSettings()
    {
        Settings.Default.Favorites = Util.Serialize(Items.OfType<FavoriteTypeItem>()
            .Select(t => new[] { t.TypeItem.Parent?.FilePath, t.TypeItem.Name })
            .Concat(_notLoaded)
            .ToList());
        Settings.Default.Save();
    }

    /// <summary>
    /// Rebuilds the favourites from the families just loaded; a saved favourite whose family file or
    /// type is not among them is not shown, and is kept as it was saved.
    /// </summary>
    public void LoadFromSettings(List<FamilyItem> families)
    {
        Items.Clear();
        _notLoaded.Clear();

        var saved = Util.Deserialize<List<string[]>>(Settings.Default.Favorites) ?? new List<string[]>();
        foreach (var entry in saved)
        {
            var typeItem = families
                .Where(t => t.FilePath.EqualsIgnoreCase(entry[0]))
                .SelectMany(t => t.Types)
                .FirstOrDefault(t => t.Name.EqualsIgnoreCase(entry[1]));
            if (typeItem != null) AddItem(typeItem);
            else _notLoaded.Add(entry);
        }

        FilterNodes();
    }

    /// <summary>
    /// A favourite is shown while its type is shown in the browser after the last filter.
    /// </summary>
    public void FilterNodes()
    {
        foreach (var item in Items.OfType<FavoriteTypeItem>())
            item.IsVisible = item.TypeItem.VisibleChildOrSelf;
    }

    private FavoriteTypeItem FindItem(string filePath, string typeName)
    {
        return Items.OfType<FavoriteTypeItem>().FirstOrDefault(t =>
            t.TypeItem.Parent?.FilePath.EqualsIgnoreCase(filePath) == true && t.TypeItem.Name.EqualsIgnoreCase(typeName));
    }
}
