/*
 * Leaf node for one family type. It matches the search by name and can be forced visible when its
 * family matches and all types are shown. Parameters are looked up by type name in the parent
 * family's ParametersByType and cached on the first hit.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using WelvaTra.Shared.Revit;

namespace WelvaTra.Revit.FamilyManager;

public class TypeItem : ItemBase
{
    private Bitmap _thumbnail;
    private List<Util.RevitOleParam> _parameters;

    public override Bitmap Thumbnail => _thumbnail;

    public override ItemType ItemType { get; } = ItemType.Type;

    public FamilyItem Parent { get; set; }

    public List<Util.RevitOleParam> Parameters
    {
        get
        {
            if (_parameters != null)
            {
                return _parameters;
            }

            if (string.IsNullOrEmpty(Name))
            {
                return null;
            }

            // TryGetValue fills the cache field with the parent's own list, not a copy; on a miss
            // it leaves null, so the lookup runs again on the next read.
            return Parent?.ParametersByType?.TryGetValue(Name, out _parameters) == true
                ? _parameters
                : null;

        }
    }

    public override void ComputeVisibility(string searchText, bool showTags, bool showAllTypes)
    {
        base.ComputeVisibility(searchText, showTags, showAllTypes);
        // FamilyItem runs its base check before its types, so Parent.VisibleSelf is already
        // current here.
        if (showAllTypes && Parent.VisibleSelf)
        {
            VisibleSelf = true;
            VisibleChildOrSelf = true;
        }
    }

    public override ItemBase DeepCopy()
    {
        return this.DeepCopyCore(null);
    }

    public TypeItem DeepCopyCore(FamilyItem parent)
    {
        var result = new TypeItem
        {
            Id = this.Id,
            ParentId = this.ParentId,
            Name = this.Name
        };
        result._thumbnail = this._thumbnail != null ? new Bitmap(this.Thumbnail) : null;
        result.Parent = parent;

        if (this._parameters != null)
        {
            result._parameters ??= new List<Util.RevitOleParam>();
            result._parameters.AddRange(this._parameters.Select(t => t.DeepCopy()));
        }

        return result;
    }
}
