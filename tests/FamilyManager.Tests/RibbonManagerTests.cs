/*
 * Checks that ribbon setup puts one panel with the four command buttons on the tab named in the
 * settings, and that the panel can be moved to another tab. Both tests go through the shared
 * Settings.Default and ComponentManager.Ribbon. RibbonTab is set just before each
 * CreateRibbonPanel call that reads it.
 */
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using WelvaTra.Revit.FamilyManager;
using WelvaTra.Revit.FamilyManager.Properties;
using WelvaTra.Shared.Revit;
using Xunit;

namespace FamilyManager.Tests;

public class RibbonManagerTests
{
    /// <summary>
    /// Picks tabs by Id from the shared ribbon. Callers apply Single or Empty to the result, so a
    /// duplicated tab fails the test.
    /// </summary>
    private static RibbonTab[] Tabs(string id) => ComponentManager.Ribbon.Tabs.Where(t => t.Id == id).ToArray();

    /// <summary>
    /// Reads back the class name of each button in the panel named by the resources, in panel
    /// order.
    /// </summary>
    private static string[] ButtonClasses(UIControlledApplication application, string tab) =>
        application.GetRibbonPanels(tab).Single(t => t.Name == Resources.Ribbon_PanelName)
            .GetItems().Cast<PushButton>().Select(t => t.ClassName).ToArray();

    [Fact]
    public void PanelWithItsFourCommandsGoesOnTheTabInTheSettings()
    {
        var ownTab = new UIControlledApplication();
        // An empty tab setting makes the panel go on the add-in's own tab from the resources.
        Settings.Default.RibbonTab = "";
        RibbonManager.CreateRibbonPanel(ownTab);

        Assert.Single(Tabs(Resources.Ribbon_TabName));
        Assert.Equal(new[] { typeof(FamilyBrowserCommand), typeof(FamilyParametersCommand), typeof(SettingsCommand), typeof(AboutCommand) }
            .Select(t => t.FullName), ButtonClasses(ownTab, Resources.Ribbon_TabName));

        var addIns = new UIControlledApplication();
        Settings.Default.RibbonTab = "Add-Ins";
        RibbonManager.CreateRibbonPanel(addIns);

        Assert.Single(Tabs("Add-Ins"));
        Assert.Equal(4, ButtonClasses(addIns, "Add-Ins").Length);
    }

    [Fact]
    public void MoveRibbonPanelMovesThePanelAndCreatesAMissingTab()
    {
        var application = new UIControlledApplication();
        Settings.Default.RibbonTab = "Tools";
        RibbonManager.CreateRibbonPanel(application);

        RibbonManager.MoveRibbonPanel(application, "Tools", "More Tools", Resources.Ribbon_PanelName);

        // The old tab stays on the ribbon with no panels left in it.
        Assert.Empty(Tabs("Tools").Single().Panels);
        Assert.Single(Tabs("More Tools"));
        Assert.Equal(4, ButtonClasses(application, "More Tools").Length);
    }
}
