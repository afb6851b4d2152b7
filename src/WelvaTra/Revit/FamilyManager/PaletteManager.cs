using System;
using Autodesk.Revit.UI;

namespace WelvaTra.Revit.FamilyManager;

/// <summary>
/// The family browser and parameters palettes, Revit dockable panes registered at start-up.
/// </summary>
internal static class PaletteManager
{
    internal static DockablePaneId BrowserPalettePaneId { get; } = new DockablePaneId(new Guid("6A1D3C52-0F8E-4B27-9C64-2E5B8D71A3F0"));

    internal static DockablePaneId ParametersPalettePaneId { get; } = new DockablePaneId(new Guid("C3E84A19-7B2D-4F56-A0D1-95F6B2C47E83"));

    /// <summary>
    /// False while Revit has not handed the add-in a UIApplication yet.
    /// </summary>
    internal static bool IsBrowserPaletteVisible => IsPaletteVisible(BrowserPalettePaneId);

    internal static bool IsParametersPaletteVisible => IsPaletteVisible(ParametersPalettePaneId);

    internal static void RegisterPalettes(UIControlledApplication application)
    {
        application.RegisterDockablePane(BrowserPalettePaneId, "Family Browser", new FamilyBrowserPage());
        application.RegisterDockablePane(ParametersPalettePaneId, "Family Parameters", new FamilyParametersPage());
    }

    internal static void ShowBrowserPalette(UIApplication uiApp)
    {
        uiApp.GetDockablePane(BrowserPalettePaneId).Show();
    }

    internal static void ShowParametersPalette(UIApplication uiApp)
    {
        uiApp.GetDockablePane(ParametersPalettePaneId).Show();
    }

    private static bool IsPaletteVisible(DockablePaneId paneId)
    {
        return FamilyManagerPlugin.UiApp?.GetDockablePane(paneId).IsShown() == true;
    }
}
