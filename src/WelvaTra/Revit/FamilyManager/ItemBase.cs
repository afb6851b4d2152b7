/*
 * Base node for the family browser tree, holding identity, name and two change-notifying
 * visibility flags. VisibleSelf means this item matches the search, and VisibleChildOrSelf means
 * it or a descendant does, so ancestors of a match can stay shown.
 */
using System.Drawing;
using WelvaTra.Shared.Revit;

namespace WelvaTra.Revit.FamilyManager;

public abstract class ItemBase : BindableBase, IDeepCopy<ItemBase>
{
    public int Id { get; set; }
    public int ParentId { get; set; }
    public string Name { get; set; }

    private bool _visibleSelf;
    public bool VisibleSelf
    {
        get => _visibleSelf;
        set
        {
            // Skips notification when the value is unchanged, so recomputing visibility only
            // raises events for items whose state flips.
            if (value == _visibleSelf)
            {
                return;
            }
            _visibleSelf = value;
            OnPropertyChanged(nameof(VisibleSelf));
        }
    }

    private bool _visibleChildOrSelf;
    public bool VisibleChildOrSelf
    {
        get => _visibleChildOrSelf;
        set
        {
            if (value == _visibleChildOrSelf)
            {
                return;
            }
            _visibleChildOrSelf = value;
            OnPropertyChanged(nameof(VisibleChildOrSelf));
        }
    }

    public abstract Bitmap Thumbnail { get; }
    public abstract ItemType ItemType { get; }


    public virtual void ComputeVisibility(string searchText, bool showTags, bool showAllTypes)
    {
        if (string.IsNullOrEmpty(searchText))
        {
            VisibleSelf = true;
            VisibleChildOrSelf = true;
            return;
        }

        // VisibleChildOrSelf starts equal to the item's own match; subclasses OR in their
        // children's results afterwards.
        VisibleSelf = Name.ContainsIgnoreCase(searchText);
        VisibleChildOrSelf = VisibleSelf;
    }

    public abstract ItemBase DeepCopy();
}
