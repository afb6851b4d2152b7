using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WelvaTra.Shared.Revit;

namespace WelvaTra.Revit.FamilyManager;

/// <summary>
/// Opens the settings; after OK the browser loads the families again.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class SettingsCommand : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        if (!FamilyManagerPlugin.GetIsAuthenticated(true))
            return Result.Cancelled;

        var form = new SettingsForm(WindowHandle.GetMainWindowHandle(commandData.Application));
        if (form.ShowDialog() != true)
            return Result.Cancelled;

        FamilyManagerPlugin.BrowserViewModel.LoadData();

        return Result.Succeeded;
    }
}
