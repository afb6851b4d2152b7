namespace WelvaTra.Revit.FamilyManager;

/// <summary>
/// A favourite family type, shown as "Family : Type".
/// </summary>
public class FavoriteTypeItem : FavoriteItemBase
{
    public FavoriteTypeItem(TypeItem typeItem)
    {
        TypeItem = typeItem;
    }

    public TypeItem TypeItem { get; }

    public override string Name => TypeItem.Parent?.Name + " : " + TypeItem.Name;
}
