using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Media.Imaging;
using WelvaTra.Shared.Revit;

namespace WelvaTra.Revit.FamilyManager;

public class FamilyItem : ItemBase
{
    private Bitmap _thumbnail;
    private BitmapSource _toolTipImage;
    private Dictionary<string, List<Util.RevitOleParam>> _parametersByType;

    /// <summary>
    /// Preview is read lazily from the family file on first access and then cached.
    /// </summary>
    public override Bitmap Thumbnail => _thumbnail ?? (_thumbnail = Util.GetPreviewImageFromFamilyOle(FilePath));

    /// <summary>
    /// Cached on first use; depends on Thumbnail, which can trigger a file read.
    /// </summary>
    public BitmapSource ToolTipImage => _toolTipImage ?? (_toolTipImage = this.Thumbnail.ToBitmapSource());

    public override ItemType ItemType { get; } = ItemType.Family;

    public ObservableCollection<TypeItem> Types { get; } = new ObservableCollection<TypeItem>();

    public ItemBase Parent { get; set; }

    public string FilePath { get; set; }

    public string TypeCatalogPath { get; set; }

    /// <summary>
    /// Lazily loaded and cached. Keys are type names, read from the family file and replaced by the
    /// type catalog when a catalog path is set, the family has types and the catalog gives some.
    /// </summary>
    public Dictionary<string, List<Util.RevitOleParam>> ParametersByType
    {
        get
        {
            if (_parametersByType != null)
            {
                return _parametersByType;
            }

            _parametersByType = Util.GetParametersAndValuesFromFamilyOle(FilePath, out _, out var errors);
            if (_parametersByType.Count > 0 && this.TypeCatalogPath != null)
            {
                // The first type's parameters serve as the template for values missing from the
                // catalog.
                var parameters = _parametersByType.Values.First().ToList();

                // Build a dictionary with all the parameter names from the type catalog file
                var typeCatalogTypeSettings = Util.GetParametersAndValuesFromTypeCatalogFile(this.TypeCatalogPath, out errors);
                if (typeCatalogTypeSettings.Any())
                {
                    // HOW TO HANDLE MISSING PARAMETERS IN THE CATALOG FILE:
                    // Append the missing parameter values to the parameter definitions from the type catalog file.
                    _parametersByType.Clear();
                    var typeCatalogParamNames = typeCatalogTypeSettings.Values.First().Select(t => t.DisplayName).ToHashSet();
                    parameters = parameters.Where(t => !typeCatalogParamNames.Contains(t.DisplayName)).ToList();
                }

                // If the catalog is empty or unreadable, nothing is appended and the family's own
                // parameters stay.
                foreach (var typeSettings in typeCatalogTypeSettings)
                {
                    // The same parameter objects are shared by every catalog type, not copied.
                    typeSettings.Value.AddRange(parameters);
                }

                if (typeCatalogTypeSettings.Any()) _parametersByType = typeCatalogTypeSettings;
            }

            return _parametersByType;
        }
    }

    public override void ComputeVisibility(string searchText, bool showTags, bool showAllTypes)
    {
        base.ComputeVisibility(searchText, showTags, showAllTypes);

        foreach (var type in Types)
        {
            type.ComputeVisibility(searchText, showTags, showAllTypes);
        }

        // With showAllTypes, one matching type reveals every sibling type of the family.
        if (showAllTypes)
        {
            if (Types.Any(t => t.VisibleSelf))
            {
                VisibleChildOrSelf = true;
                foreach (var type in Types)
                {
                    type.VisibleChildOrSelf = true;
                }
            }
        }
        else
        {
            // Otherwise only matching types keep the family visible.
            VisibleChildOrSelf |= Types.Any(t => t.VisibleSelf);
        }
    }

    public override ItemBase DeepCopy()
    {
        return this.DeepCopyCore(null);
    }

    public FamilyItem DeepCopyCore(ItemBase parent)
    {
        var result = new FamilyItem
        {
            Id = this.Id,
            ParentId = this.ParentId,
            Name = this.Name
        };
        result._thumbnail = this._thumbnail != null ? new Bitmap(this.Thumbnail) : null;
        result.Parent = parent;
        result.FilePath = this.FilePath;
        result.TypeCatalogPath = this.TypeCatalogPath;
        result.Types.AddRange(this.Types.Select(t => t.DeepCopyCore(result)));

        // Parameters are copied only if already loaded, so copying never triggers file reads.
        if (this._parametersByType != null)
        {
            result._parametersByType ??= new Dictionary<string, List<Util.RevitOleParam>>();
            foreach (var keyValuePair in this._parametersByType)
            {
                // A null parameter list stays null in the copy.
                result._parametersByType.Add(keyValuePair.Key, keyValuePair.Value?.Select(t => t.DeepCopy()).ToList());
            }
        }

        return result;
    }
}
