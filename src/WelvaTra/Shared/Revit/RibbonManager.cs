using System;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using WelvaTra.Revit.FamilyManager;
using WelvaTra.Revit.FamilyManager.Properties;
using RibbonPanel = Autodesk.Revit.UI.RibbonPanel;

namespace WelvaTra.Shared.Revit;

/// <summary>
/// The add-in's ribbon panel, with a button for each of its commands.
/// </summary>
internal static class RibbonManager
{
    /// <summary>
    /// Revit's own tab: it always exists, and Revit's API adds panels to it without naming it.
    /// </summary>
    private const string AddInsTabId = "Add-Ins";

    /// <summary>
    /// Puts the panel on the tab in the settings, or on the add-in's own tab when none is set.
    /// </summary>
    internal static void CreateRibbonPanel(UIControlledApplication application)
    {
        string tabName = string.IsNullOrEmpty(Settings.Default.RibbonTab) ? Resources.Ribbon_TabName : Settings.Default.RibbonTab;

        RibbonPanel panel;
        if (tabName == AddInsTabId)
        {
            panel = application.CreateRibbonPanel(Resources.Ribbon_PanelName);
        }
        else
        {
            if (FindTab(tabName) == null)
                application.CreateRibbonTab(tabName);
            panel = application.CreateRibbonPanel(tabName, Resources.Ribbon_PanelName);
        }

        AddButton(panel, typeof(FamilyBrowserCommand), "Family\nBrowser");
        AddButton(panel, typeof(FamilyParametersCommand), "Family\nParameters");
        AddButton(panel, typeof(SettingsCommand), "Settings");
        AddButton(panel, typeof(AboutCommand), "About");
    }

    /// <summary>
    /// Moves the panel between tabs on the ribbon itself, as Revit's API cannot; the target tab is
    /// created when it is missing.
    /// </summary>
    internal static void MoveRibbonPanel(UIControlledApplication application, string fromTab, string toTab, string panelName)
    {
        var sourceTab = FindTab(fromTab);
        var panel = sourceTab?.Panels.FirstOrDefault(t => t.Source?.Title == panelName);
        if (panel == null) return;

        if (FindTab(toTab) == null)
            application.CreateRibbonTab(toTab);

        sourceTab.Panels.Remove(panel);
        FindTab(toTab).Panels.Add(panel);
    }

    private static RibbonTab FindTab(string tabId)
    {
        return ComponentManager.Ribbon.Tabs.FirstOrDefault(t => t.Id == tabId);
    }

    private static void AddButton(RibbonPanel panel, Type commandType, string text)
    {
        panel.AddItem(new PushButtonData(commandType.Name, text, commandType.Assembly.Location, commandType.FullName));
    }
}
