/*
 * Middle tree node between a category and its families. Visibility is computed for the node
 * itself, then for each family, whose VisibleChildOrSelf is ORed in, so a subcategory with any
 * matching family stays shown. Copying clones the families and points their Parent at the new
 * subcategory.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Data;
using WelvaTra.Shared.Revit;

namespace WelvaTra.Revit.FamilyManager;

public class SubcategoryItem : ItemBase, ICategoryItem
{
    private Bitmap _thumbnail;

    public override Bitmap Thumbnail => _thumbnail;

    public override ItemType ItemType { get; } = ItemType.Subcategory;

    public CategoryItem Parent { get; set; }

    public ObservableCollection<FamilyItem> Families { get; } = new ObservableCollection<FamilyItem>();

    public IList Children => new CompositeCollection
    {
        new CollectionContainer { Collection = Families }
    };

    public int FamiliesCount => Families.Count;

    public override void ComputeVisibility(string searchText, bool showTags, bool showAllTypes)
    {
        base.ComputeVisibility(searchText, showTags, showAllTypes);

        foreach (var family in Families)
        {
            family.ComputeVisibility(searchText, showTags, showAllTypes);
            VisibleChildOrSelf |= family.VisibleChildOrSelf;
        }
    }

    public override ItemBase DeepCopy()
    {
        // Copied alone, the result has no Parent; CategoryItem.DeepCopyCore passes itself instead.
        return this.DeepCopyCore(null);
    }

    public SubcategoryItem DeepCopyCore(CategoryItem parent)
    {
        var result = new SubcategoryItem()
        {
            Id = this.Id,
            ParentId = this.ParentId,
            Name = this.Name
        };
        // Creates a separate Bitmap so disposing one copy's thumbnail leaves the other intact.
        result._thumbnail = this._thumbnail != null ? new Bitmap(this.Thumbnail) : null;
        result.Parent = parent;
        result.Families.AddRange(this.Families.Select(t => t.DeepCopyCore(result)));

        return result;
    }
}
