/*
 * Backs the settings window. Initialize loads deep copies of the stored family folders for editing
 * and builds the ribbon tab choices. The folder commands change only those copies. SaveSettings
 * writes the copies back and moves the ribbon panel if the chosen tab changed. Initialize must run
 * before SaveSettings, because it records the tab the panel is on at load time, which SaveSettings
 * compares against. Nothing reaches Settings before SaveSettings, so closing the window without
 * saving discards every folder edit.
 */
#region USING
using System;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Autodesk.Windows;
using WelvaTra.Revit.FamilyManager.Properties;
using WelvaTra.Shared.Revit;
using MessageBox = System.Windows.MessageBox;
#endregion USING

namespace WelvaTra.Revit.FamilyManager
{
  public class SettingsFormViewModel : BindableBase
  { // class SettingsFormViewModel
    private FamilyFolder _selectedFamilyFolder;

    private RibbonTabComboItem _selectedRibbonTabComboItem;
    /// <summary>
    /// The ribbon tab id at load time. SaveSettings moves the panel away from this tab when the new
    /// choice differs.
    /// </summary>
    private string _originalRibbonId;
    private Boolean _isInitialized;

    #region Propertes
    public Boolean IsInitialized
    { // IsInitialized property
      get => _isInitialized;
      set
      {
        if (value == _isInitialized) return;
        _isInitialized = value;
        OnPropertyChanged();
      }
    } // IsInitialized property

    public FamilyFolder SelectedFamilyFolder
    { // SelectedFamilyFolder property
      get => _selectedFamilyFolder;
      set
      { // set
        if (Equals(value, _selectedFamilyFolder)) return;
        _selectedFamilyFolder = value;
        OnPropertyChanged();
      } // set
    } // SelectedFamilyFolder property

    public RibbonTabComboItem SelectedRibbonTabComboItem
    { // SelectedRibbonTabComboItem property
      get => _selectedRibbonTabComboItem;
      set
      { // set
        if (Equals(value, _selectedRibbonTabComboItem)) return;
        _selectedRibbonTabComboItem = value;
        OnPropertyChanged();
      } // set
    } // SelectedRibbonTabComboItem property

    [JetBrains.Annotations.NotNull]
    public ObservableCollection<RibbonTabComboItem> RibbonTabComboItems { get; } =
      new ObservableCollection<RibbonTabComboItem>();

    [JetBrains.Annotations.NotNull]
    public ObservableCollection<FamilyFolder> FamilyFolders { get; } =
      new ObservableCollection<FamilyFolder>();
    #endregion Propertes

    #region Methods
    public SettingsFormViewModel()
    {
    }

    /// <summary>
    /// Deep copies let the user edit and remove folders without touching the stored list until
    /// SaveSettings runs.
    /// </summary>
    public void Initialize()
    { // initialize
      // Family Folders
      if (Settings.Default.FamilyFolders != null)
        FamilyFolders.AddRange(
          Settings.Default.FamilyFolders.Select(t => t.DeepCopy()));

      // Ribbon Tabs
      RibbonTab zxTab = ComponentManager.Ribbon.Tabs.FirstOrDefault(t => t.Id == "Add-Ins");

      // The tab choices are, in order: the add-in's own tab name from resources, a fixed WelvaTra
      // tab, and the built-in Add-Ins tab when the ribbon has one.
      RibbonTabComboItems.Add(new RibbonTabComboItem(Resources.Ribbon_TabName,
        Resources.Ribbon_TabName));

      RibbonTabComboItems.Add(new RibbonTabComboItem("WelvaTra", "WelvaTra"));

      if (zxTab != null)
        RibbonTabComboItems.Add(new RibbonTabComboItem(zxTab.Id, zxTab.Title));

      OnPropertyChanged(nameof(FamilyFolders));
      OnPropertyChanged(nameof(SelectedFamilyFolder));

      OnPropertyChanged(nameof(RibbonTabComboItems));

      // The stored tab id picks the selection, and an unknown id falls back to the first choice.
      // Example: if Add-Ins is stored but the ribbon has no Add-Ins tab, the resource-named tab is
      // selected.
      RibbonTabComboItem selectedItem = RibbonTabComboItems
        .FirstOrDefault(t => t.Id == Settings.Default.RibbonTab);

      SelectedRibbonTabComboItem = selectedItem ?? RibbonTabComboItems[0];

      _originalRibbonId = _selectedRibbonTabComboItem?.Id ?? Resources.Ribbon_TabName;

      IsInitialized = true;
    } // initialize

    /// <summary>
    /// Folders are first ordered so that those with IncludeSubfolders come first. They are then
    /// keyed by path, ignoring case, so entries such as C:\F and c:\f collapse to one. The result
    /// is sorted by path for storage.
    /// </summary>
    public void SaveSettings()
    { // save settings
      // remove duplicates, order folders in descending order
      // by IncludeSubfolders = true to have higher priority

      System.Collections.Generic.List<FamilyFolder> saveItems = FamilyFolders
        .OrderByDescending(t => t.IncludeSubfolders)
        .ToDictionarySafe(t => t.FolderPath, t => t, StringComparer.OrdinalIgnoreCase)
        .Values.OrderBy(t => t.FolderPath).ToList();

      Settings.Default.FamilyFolders = saveItems.ToList();

      // Falls back to the resource tab name when nothing is selected.
      Settings.Default.RibbonTab =
        _selectedRibbonTabComboItem?.Id ?? Resources.Ribbon_TabName;

      Settings.Default.Save();

      // relocate ribbon panel

      if (!Settings.Default.RibbonTab.EqualsIgnoreCase(_originalRibbonId))
        WelvaTra.Shared.Revit.RibbonManager.MoveRibbonPanel(FamilyManagerPlugin.UiControlledApp,
          _originalRibbonId, Settings.Default.RibbonTab, Resources.Ribbon_PanelName);
    } // save setting
    #endregion Methods

    #region Commands
    private ICommand _addFolderCommand;
    private ICommand _removeFolderCommand;
    private ICommand _editFolderCommand;

    /// <summary>
    /// Created on first read and cached, like the remove and edit commands.
    /// </summary>
    public ICommand AddFolderCommand =>
      _addFolderCommand ?? (_addFolderCommand = new CCommand(t => OnAddFolder(), true));

    private void OnAddFolder()
    { // AddFolder 
      System.Windows.Forms.FolderBrowserDialog folderDialog
        = new System.Windows.Forms.FolderBrowserDialog();

      // The dialog starts at the selected folder only when that folder still exists on disk.
      if ((_selectedFamilyFolder?.FolderPath != null) &&
          Directory.Exists(_selectedFamilyFolder.FolderPath))
        folderDialog.SelectedPath = _selectedFamilyFolder.FolderPath;

      if (folderDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
        return;

      String path = folderDialog.SelectedPath;

      // Choosing a folder already in the list, compared ignoring case, only selects it, so no
      // duplicate is added.
      FamilyFolder existing = FamilyFolders.FirstOrDefault(t =>
        t.FolderPath.EqualsIgnoreCase(path));

      if (existing == null)
      { // new item to add
        existing = new FamilyFolder(folderDialog.SelectedPath);

        FamilyFolders.Add(existing);
      }

      SelectedFamilyFolder = existing;
    } // AddFolder 

    public ICommand RemoveFolderCommand =>
      _removeFolderCommand ?? (_removeFolderCommand = new CCommand(t => OnRemoveFolder(), true));

    /// <summary>
    /// Removes the selected copy. SelectedFamilyFolder itself is not cleared here.
    /// </summary>
    private void OnRemoveFolder()
    { // RemoveFolder
      if (_selectedFamilyFolder != null)
        FamilyFolders.Remove(_selectedFamilyFolder);
    } // RemoveFolder

    public ICommand EditFolderCommand =>
      _editFolderCommand ?? (_editFolderCommand = new CCommand(t => OnEditFolder(), true));

    private void OnEditFolder()
    { // EditFolder
      if (_selectedFamilyFolder == null)
        return;

      System.Windows.Forms.FolderBrowserDialog folderDialog
        = new System.Windows.Forms.FolderBrowserDialog();

      if ((_selectedFamilyFolder?.FolderPath != null) &&
          Directory.Exists(_selectedFamilyFolder.FolderPath))
        folderDialog.SelectedPath = _selectedFamilyFolder.FolderPath;

      if (folderDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
        return;

      // Edits the copy in place. A path already in the list can be chosen here, and SaveSettings
      // later collapses such duplicates.
      _selectedFamilyFolder.FolderPath = folderDialog.SelectedPath;

      // The object reference is unchanged, so the setter would not notify; this explicit
      // notification lets bound views refresh.
      OnPropertyChanged(nameof(SelectedFamilyFolder));
    } // EditFolder
    #endregion Commands
  } // class SettingsFormViewModel
} // namespace
