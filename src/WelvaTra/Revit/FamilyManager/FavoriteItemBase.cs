using WelvaTra.Shared.Revit;

namespace WelvaTra.Revit.FamilyManager;

/// <summary>
/// An entry of the favourites tab; hidden while the browser's filter hides what it stands for.
/// </summary>
public abstract class FavoriteItemBase : BindableBase
{
    private bool _isVisible = true;

    public abstract string Name { get; }

    public bool IsVisible
    {
        get => _isVisible;
        set
        {
            if (value == _isVisible) return;
            _isVisible = value;
            OnPropertyChanged();
        }
    }
}
