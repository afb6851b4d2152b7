using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WelvaTra.Shared.Revit;

namespace WelvaTra.Revit.FamilyManager;

/// <summary>
/// Changes the elements selected in the active document to the type selected in the browser,
/// loading that type first when the document lacks it.
/// </summary>
internal class ReplaceItemsEventHandler : IExternalEventHandler
{
    private static ExternalEvent _externalEvent;

    /// <summary>
    /// Called at start-up, where Revit allows external events to be created.
    /// </summary>
    internal static void Create()
    {
        _externalEvent = ExternalEvent.Create(new ReplaceItemsEventHandler());
    }

    public void Execute(UIApplication app)
    {
        var uiDoc = app.ActiveUIDocument;
        if (uiDoc == null)
        {
            TaskDialogEx.ShowError("Family Manager", "There is no active document.", "Open a project to replace its elements in.");
            return;
        }

        var typeItem = FamilyManagerPlugin.BrowserViewModel.SelectedNode as TypeItem;
        var symbol = PlaceSymbolEventHandler.GetFamilySymbol(uiDoc.Document, typeItem);
        if (symbol == null)
        {
            TaskDialogEx.ShowError("Family Manager", "The family type could not be loaded.", typeItem?.Parent?.FilePath);
            return;
        }

        using var transaction = new Transaction(uiDoc.Document, "Replace with " + symbol.FamilyName + " : " + symbol.Name);
        transaction.Start();
        Element.ChangeTypeId(uiDoc.Document, uiDoc.Selection.GetElementIds(), symbol.Id);
        transaction.Commit();
    }

    public string GetName()
    {
        return nameof(ReplaceItemsEventHandler);
    }
}
