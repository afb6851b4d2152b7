using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WelvaTra.Revit.FamilyManager;

/// <summary>
/// Shows the parameters palette.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class FamilyParametersCommand : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        if (!FamilyManagerPlugin.GetIsAuthenticated(true))
            return Result.Cancelled;

        PaletteManager.ShowParametersPalette(commandData.Application);

        return Result.Succeeded;
    }
}
