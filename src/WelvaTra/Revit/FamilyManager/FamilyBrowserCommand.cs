using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WelvaTra.Revit.FamilyManager;

/// <summary>
/// Shows the family browser palette; the first time, it loads the families of the folders in the
/// settings.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class FamilyBrowserCommand : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        if (!FamilyManagerPlugin.GetIsAuthenticated(true))
            return Result.Cancelled;

        PaletteManager.ShowBrowserPalette(commandData.Application);

        if (!FamilyManagerPlugin.BrowserViewModel.IsInitialized)
            FamilyManagerPlugin.BrowserViewModel.LoadData();

        return Result.Succeeded;
    }
}
