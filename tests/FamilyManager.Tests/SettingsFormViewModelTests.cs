/*
 * Checks how the settings view model loads folders and ribbon-tab choices from Settings.Default
 * and writes them back. Initialize copies the saved folders and builds the combo items.
 * SaveSettings merges duplicate folders before saving. Each test resets the shared settings first,
 * because the static instance carries values from one test to the next.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Windows;
using WelvaTra.Revit.FamilyManager;
using WelvaTra.Revit.FamilyManager.Properties;
using Xunit;

namespace FamilyManager.Tests;

public class SettingsFormViewModelTests
{
    private static FamilyFolder Folder(string path, bool isChecked, bool includeSubfolders) =>
        new FamilyFolder(path) { IsChecked = isChecked, IncludeSubfolders = includeSubfolders };

    [Fact]
    public void InitializeListsCopiesOfTheFoldersAndTheTabChoices()
    {
        var saved = Folder("/families", true, false);
        Settings.Default.FamilyFolders = new List<FamilyFolder> { saved };
        Settings.Default.RibbonTab = "WelvaTra";

        var viewModel = new SettingsFormViewModel();
        viewModel.Initialize();

        var folder = Assert.Single(viewModel.FamilyFolders);
        // A separate but equal instance, so edits made in the form don't touch the saved list
        // until SaveSettings.
        Assert.NotSame(saved, folder);
        Assert.Equal(saved, folder);
        // The own tab comes first, then the fixed tab id, then Add-Ins.
        Assert.Equal(new[] { Resources.Ribbon_TabName, "WelvaTra", "Add-Ins" }, viewModel.RibbonTabComboItems.Select(t => t.Id));
        Assert.Equal("WelvaTra", viewModel.SelectedRibbonTabComboItem.Id);
        Assert.True(viewModel.IsInitialized);
    }

    [Fact]
    public void InitializeFallsBackToTheOwnTabAndOffersAddInsOnlyWhenTheRibbonHasIt()
    {
        Settings.Default.FamilyFolders = null;
        Settings.Default.RibbonTab = "Unknown";
        var addIns = ComponentManager.Ribbon.Tabs.Single(t => t.Id == "Add-Ins");
        // Takes the Add-Ins tab off the shared ribbon. The finally block puts it back even if
        // Initialize throws, so later tests still find it.
        ComponentManager.Ribbon.Tabs.Remove(addIns);
        var viewModel = new SettingsFormViewModel();
        try
        {
            viewModel.Initialize();
        }
        finally
        {
            ComponentManager.Ribbon.Tabs.Insert(0, addIns);
        }

        // A null folder list loads as an empty collection, and an unknown tab falls back to the
        // own tab.
        Assert.Empty(viewModel.FamilyFolders);
        Assert.Equal(new[] { Resources.Ribbon_TabName, "WelvaTra" }, viewModel.RibbonTabComboItems.Select(t => t.Id));
        Assert.Equal(Resources.Ribbon_TabName, viewModel.SelectedRibbonTabComboItem.Id);
    }

    [Fact]
    public void SaveSettingsKeepsOneFolderPerPathPreferringSubfoldersSortedByPath()
    {
        Settings.Default.FamilyFolders = null;
        Settings.Default.RibbonTab = "";
        var viewModel = new SettingsFormViewModel();
        viewModel.Initialize();
        viewModel.FamilyFolders.Add(Folder("/lib/doors", true, false));
        // This is the same path as the first folder when case is ignored. It should win because it
        // includes subfolders.
        viewModel.FamilyFolders.Add(Folder("/LIB/Doors", false, true));
        viewModel.FamilyFolders.Add(Folder("/lib/chairs", true, false));

        viewModel.SaveSettings();

        // Reload reads the stored values back, so the asserts check what was saved.
        Settings.Default.Reload();
        // '/lib/chairs' comes before '/LIB/Doors', an order that an ordinal comparison (upper case
        // first) would not give.
        Assert.Equal(new[] { Folder("/lib/chairs", true, false), Folder("/LIB/Doors", false, true) }, Settings.Default.FamilyFolders);
        Assert.Equal(Resources.Ribbon_TabName, Settings.Default.RibbonTab);
    }
}
