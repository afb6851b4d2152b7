/*
 * An immutable id and name pair used as a ribbon tab choice: the list displays the name and
 * settings store the id.
 */
#region USING
#endregion USING

namespace WelvaTra.Revit.FamilyManager
{
  public class RibbonTabComboItem
  {
    public string Id { get; }
    public string Name { get; }
    public RibbonTabComboItem(string id, string name)
    {
      this.Id = id; this.Name = name;
    }

    public override string ToString()
    {
      // For display in form control
      return this.Name;
    }
  }
}
