/*
 * Represents a top-level category node in a family browser tree, holding subcategories and
 * families side by side. ComputeVisibility walks the tree top-down: each child computes its own
 * flags first, then its VisibleChildOrSelf is folded into this node's, so a category stays shown
 * when any descendant matches. DeepCopyCore clones the whole subtree and points each copied
 * child's Parent at the new copy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Data;
using WelvaTra.Shared.Revit;

namespace WelvaTra.Revit.FamilyManager;

public class CategoryItem : ItemBase, ICategoryItem
{
    private Bitmap _thumbnail;

    public override Bitmap Thumbnail => _thumbnail;

    public override ItemType ItemType { get; } = ItemType.Category;

    public ObservableCollection<SubcategoryItem> Subcategories { get; } = new ObservableCollection<SubcategoryItem>();

    public ObservableCollection<FamilyItem> Families { get; } = new ObservableCollection<FamilyItem>();

    /// <summary>
    /// Built fresh on each read, listing subcategories before direct families so a tree view sees
    /// both as one child list.
    /// </summary>
    public IList Children => new CompositeCollection
    {
        new CollectionContainer { Collection = Subcategories },
        new CollectionContainer { Collection = Families }
    };

    /// <summary>
    /// Counts families one level down through subcategories plus the direct families; e.g.
    /// subcategories holding 3 and 1 families and 2 direct families give 6.
    /// </summary>
    public int FamiliesCount => Subcategories.Sum(t => t.Families.Count) + Families.Count;

    public override void ComputeVisibility(string searchText, bool showTags, bool showAllTypes)
    {
        base.ComputeVisibility(searchText, showTags, showAllTypes);

        foreach (var subcategory in Subcategories)
        {
            subcategory.ComputeVisibility(searchText, showTags, showAllTypes);
            VisibleChildOrSelf |= subcategory.VisibleChildOrSelf;
        }
        foreach (var family in Families)
        {
            family.ComputeVisibility(searchText, showTags, showAllTypes);
            VisibleChildOrSelf |= family.VisibleChildOrSelf;
        }

        // Tag categories are hidden when tags are off even if the search matched, overriding the
        // flags the loops above set.
        if (!showTags && Name.EndsWithIgnoreCase("tags"))
        {
            VisibleSelf = false;
            VisibleChildOrSelf = false;
            foreach (var subcategory in Subcategories)
            {
                subcategory.VisibleSelf = false;
                subcategory.VisibleChildOrSelf = false;
            }
            foreach (var family in Families)
            {
                family.VisibleSelf = false;
                family.VisibleChildOrSelf = false;
                foreach (var typeItem in family.Types)
                {
                    typeItem.VisibleSelf = false;
                    typeItem.VisibleChildOrSelf = false;
                }
            }
        }
    }

    public override ItemBase DeepCopy()
    {
        return this.DeepCopyCore();
    }

    public CategoryItem DeepCopyCore()
    {
        var result = new CategoryItem()
        {
            Id = this.Id,
            ParentId = this.ParentId,
            Name = this.Name
        };

        result.Id = this.Id;
        result.ParentId = this.ParentId;
        result.Name = this.Name;
        // A new Bitmap gives the copy its own image rather than sharing this one.
        result._thumbnail = this._thumbnail != null ? new Bitmap(this.Thumbnail) : null;
        result.Subcategories.AddRange(this.Subcategories.Select(t => t.DeepCopyCore(result)));
        result.Families.AddRange(this.Families.Select(t => t.DeepCopyCore(result)));

        return result;
    }
}
