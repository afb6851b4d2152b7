// ReSharper disable HeuristicUnreachableCode
#pragma warning disable 162

#region USING
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using WelvaTra.Revit.FamilyManager.Properties;
using WelvaTra.Shared.Revit;
#endregion USING

namespace WelvaTra.Revit.FamilyManager
{
  /// <summary>
  /// Revit add-in entry point. OnStartup registers the palettes, the ribbon panel, two event
  /// handlers and the application events, and OnShutdown removes every event subscription that
  /// OnStartup added, then saves settings. Static properties hold the current UI application, the
  /// documents and the shared view models, so that commands and palettes anywhere in the add-in can
  /// reach them.
  /// </summary>
  [Transaction(TransactionMode.Manual)]
  [Regeneration(RegenerationOption.Manual)]
  public class FamilyManagerPlugin : IExternalApplication
  { // class FamilyManagerPlugin
    #region StaticContent
    /// <summary>
    /// Holds the login id from the first view activation that yields a non-null one, and stays null
    /// until then.
    /// </summary>
    internal static String UserId { get; private set; }
    internal static UIControlledApplication UiControlledApp { get; private set; }
    /// <summary>
    /// UiApp, UiDoc and App are set only in OnViewActivated, so they stay null until the first view
    /// is activated. Doc is also overwritten by several document events below.
    /// </summary>
    internal static UIApplication UiApp { get; private set; }
    internal static UIDocument UiDoc { get; private set; }
    internal static Autodesk.Revit.ApplicationServices.Application App { get; private set; }
    internal static Document Doc { get; private set; }
    /// <summary>
    /// Both view models are created once, when the class initialises, and are shared for the whole
    /// session.
    /// </summary>
    internal static FamilyManagerParametersViewModel ParametersViewModel { get; } = new FamilyManagerParametersViewModel();
    internal static FamilyManagerBrowserViewModel BrowserViewModel { get; } = new FamilyManagerBrowserViewModel();
    #endregion StaticContent

    /// <summary>
    /// Caches a successful authentication check so that later calls skip the login and entitlement
    /// tests. The shown code never sets it back to false.
    /// </summary>
    private static Boolean _isAuthenticated;
    /// <summary>
    /// Palette visibility captured when a document closes. It is used to reopen the palettes when
    /// the next document is created or opened.
    /// </summary>
    private static Boolean _isBrowserVisible;
    private static Boolean _isParametersVisible;

    #region IExternalApplication Members
    // Both OnStartup and OnShutdown must be implemented as public method
    public FamilyManagerPlugin()
    { // ctor
    } // ctor

    public Result OnStartup(UIControlledApplication application)
    { // OnStartup
      // Kept so that the settings form can later move the ribbon panel between tabs.
      UiControlledApp = application;

      PaletteManager.RegisterPalettes(application);
      RibbonManager.CreateRibbonPanel(application);

      PlaceSymbolEventHandler.Create();
      ReplaceItemsEventHandler.Create();

      application.DockableFrameVisibilityChanged += OnDockableFrameVisibilityChanged;

      application.ControlledApplication.DocumentCreated += OnDocumentCreated;
      application.ControlledApplication.DocumentOpened += OnDocumentOpened;
      application.ControlledApplication.DocumentChanged += OnDocumentChanged;
      application.ControlledApplication.DocumentClosing += OnDocumentClosing;
      application.ControlledApplication.DocumentClosed += OnDocumentClosed;
      application.ControlledApplication.DocumentSaved += OnDocumentSaved;

      application.ControlledApplication.FamilyLoadedIntoDocument +=
        OnFamilyLoadedIntoDocument;

      application.ViewActivated += OnViewActivated;

      application.Idling += OnIdling; // Need to register these events

      return Result.Succeeded;
    } // OnStartup

    public Result OnShutdown(UIControlledApplication application)
    { // OnShutdown
      application.DockableFrameVisibilityChanged -=
        OnDockableFrameVisibilityChanged;

      application.ControlledApplication.DocumentCreated -= OnDocumentCreated;
      application.ControlledApplication.DocumentOpened -= OnDocumentOpened;
      application.ControlledApplication.DocumentChanged -= OnDocumentChanged;
      application.ControlledApplication.DocumentClosing -= OnDocumentClosing;
      application.ControlledApplication.DocumentClosed -= OnDocumentClosed;
      application.ControlledApplication.DocumentSaved -= OnDocumentSaved;

      application.ControlledApplication.FamilyLoadedIntoDocument -=
        OnFamilyLoadedIntoDocument;

      application.ViewActivated -= OnViewActivated;

      application.Idling -= OnIdling; // Remove these events

      // Persists the application settings when Revit shuts the add-in down.
      Settings.Default.Save();

      return Result.Succeeded;
    } // OnShutdown
    #endregion IExternalApplication Members

    #region EventHandlers
    private static void OnDockableFrameVisibilityChanged(object sender, DockableFrameVisibilityChangedEventArgs e)
    {
      // Only the parameters pane updates the stored flag, but the change notification is raised
      // for every pane, so bindings re-read the flag even when another pane was toggled.
      if (e.PaneId == PaletteManager.ParametersPalettePaneId)
        BrowserViewModel.IsParametersPaletteVisible = e.DockableFrameShown;

      BrowserViewModel.RaiseOnPropertyChanged("IsParametersPaletteVisible");
    }

    private void OnDocumentCreated(object sender, DocumentCreatedEventArgs e)
    {
      // Reopens a palette only if it was visible when the previous document closed and is hidden
      // now, which avoids showing it twice.
      if (_isParametersVisible && !PaletteManager.IsParametersPaletteVisible)
        PaletteManager.ShowParametersPalette(UiApp);

      if (_isBrowserVisible && !PaletteManager.IsBrowserPaletteVisible)
        PaletteManager.ShowBrowserPalette(UiApp);
    }

    private static void OnDocumentOpened(object sender, DocumentOpenedEventArgs e)
    {
      if (_isParametersVisible && !PaletteManager.IsParametersPaletteVisible)
        PaletteManager.ShowParametersPalette(UiApp);

      if (_isBrowserVisible && !PaletteManager.IsBrowserPaletteVisible)
        PaletteManager.ShowBrowserPalette(UiApp);
    }

    private static void OnDocumentChanged(object sender, DocumentChangedEventArgs e)
    {
      // Makes the document that reported the change the current one.
      Doc = e.GetDocument();
    }


    private void OnDocumentClosing(object sender, DocumentClosingEventArgs e)
    {
      // The snapshot is taken while closing, when the palettes still show the state the user
      // chose. OnDocumentCreated and OnDocumentOpened read it back.
      _isBrowserVisible = PaletteManager.IsBrowserPaletteVisible;
      _isParametersVisible = PaletteManager.IsParametersPaletteVisible;
    }

    private static void OnDocumentClosed(object sender, DocumentClosedEventArgs e)
    {
      // The closed document is gone, so the current document falls back to the one active in the
      // UI, or to null when none is active.
      Doc = UiApp?.ActiveUIDocument?.Document;
    }

    private static void OnDocumentSaved(object sender, DocumentSavedEventArgs e)
    {
      Doc = e.Document;
    }

    private static void OnFamilyLoadedIntoDocument(object sender, FamilyLoadedIntoDocumentEventArgs e)
    {
      // The active UI document becomes current, rather than the document the family was loaded
      // into.
      Doc = UiApp?.ActiveUIDocument?.Document;
    }

    private static void OnViewActivated(object sender, ViewActivatedEventArgs e)
    {
      // The sender is cast with as, so any sender other than a UIApplication leaves UiApp and
      // UiDoc null.
      UiApp = sender as UIApplication;
      UiDoc = UiApp?.ActiveUIDocument;
      App = e.Document?.Application;
      Doc = e.Document;

      // update user id

      if (UserId == null)
        UserId = App?.LoginUserId;
    }

    private static void OnIdling(object sender, IdlingEventArgs e)
    {
    }
  #endregion EventHandlers

    #region Public Methods
    /// <summary>
    /// Returns true at once after one successful check. Otherwise it tests, in order, that the user
    /// is logged in and that an entitlement exists for UserId. On either failure it optionally
    /// shows a warning dialog, refreshes the active view and returns false. Example: when the user
    /// is logged in and the entitlement is valid, the first call sets the cache, and every later
    /// call returns true without checking again.
    /// </summary>
    internal static Boolean GetIsAuthenticated(Boolean showError)
    { // ValidateAuthentication
      if (_isAuthenticated)
        return true;

      // IsLoggedIn is static on the Revit Application type, so it is checked without going through
      // a document.
      if (!Autodesk.Revit.ApplicationServices.Application.IsLoggedIn)
      { // not logged in
        if (showError)
        { // show warning
          TaskDialog dialog = new TaskDialog("Authentication Error")
          {
            TitleAutoPrefix = false,
            MainInstruction = "You are not logged in.",
            MainContent = "Please log in with your Autodesk account.",
            MainIcon = TaskDialogIcon.TaskDialogIconWarning
          };

          dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, "Maybe later");

          TaskDialogResult result = dialog.Show();

          if (result == TaskDialogResult.CommandLink1)
          {
            UiDoc.RefreshActiveView();
            return false;
          }

          if (result == TaskDialogResult.CommandLink2)
          {
            UiDoc.RefreshActiveView();
            return false;
          }
        }

        // Reached when no dialog is shown, or when the dialog closes without a command link being
        // chosen.
        UiDoc.RefreshActiveView();
        return false;
      } // not logged in

      // The entitlement is checked against UserId. Any error text is put into the dialog's
      // expanded area.
      if (!Shared.Entitlement.IsEntitlementValid("APP_STORE_APP_ID", UserId, out string errorMessage, 15000))
      { // no entitlement
        if (showError)
        { // show warning
          TaskDialog dialog = new TaskDialog("Authentication Error")
          {
            TitleAutoPrefix = false,
            MainInstruction = "Family Manager is not registered.",
            MainContent = "Please visit the App Store page and register it.",
            MainIcon = TaskDialogIcon.TaskDialogIconWarning
          };

          if (errorMessage != null)
            dialog.ExpandedContent = errorMessage;

          dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "Open App Store page...");
          dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, "Maybe later");

          TaskDialogResult result = dialog.Show();

          if (result == TaskDialogResult.CommandLink1)
          {
            // Opens the app's store page before returning false, so the user can register there.
            System.Diagnostics.Process.Start("https://apps.autodesk.com/RVT/en/Detail/Index?id=APP_STORE_APP_ID");
            UiDoc.RefreshActiveView();
            return false;
          }

          if (result == TaskDialogResult.CommandLink2)
          {
            UiDoc.RefreshActiveView();
            return false;
          }
        }

        UiDoc.RefreshActiveView();
        return false; // family manager is not registered
      } // no entitlement

      // The cache is set only after both checks pass.
      _isAuthenticated = true;

      return _isAuthenticated;
    } // ValidateAuthentication

    /// <summary>
    /// Collects family file paths from every checked folder in settings, and searches subfolders
    /// only when that folder asks for it. The set ignores case, so a file reached through two
    /// overlapping folders, or spelled in different case, appears once. A missing folder list
    /// yields an empty set.
    /// </summary>
    internal static HashSet<String> GetFamilyFilePaths()
    { // GetFamily
      HashSet<String> families = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

      List<FamilyFolder> familyFolders = Settings.Default.FamilyFolders;

      if (familyFolders == null)
        return families;

      foreach (FamilyFolder family in familyFolders)
      { // add family folder
        if (!family.IsChecked)
          continue;

        HashSet<String> folderFamilies = DataUtils.GetFamilyFilesList(family.FolderPath,
          family.IncludeSubfolders
            ? SearchOption.AllDirectories
            : SearchOption.TopDirectoryOnly);

        families.AddRange(folderFamilies);
      }

      return families;
    } // GetFamily

    /// <summary>
    /// Each change to the favourites is saved to settings at once rather than waiting for
    /// OnShutdown.
    /// </summary>
    internal static void AddToFavorites(TypeItem item)
    { // AddToFavorites
      BrowserViewModel.FavoritesRepository.AddItem(item);

      BrowserViewModel.FavoritesRepository.SaveToSettings();
    } // AddToFavorites

    internal static void RemoveFromFavorites(TypeItem item)
    { // RemoveFromFavorites
      BrowserViewModel.FavoritesRepository.RemoveItem(item);

      BrowserViewModel.FavoritesRepository.SaveToSettings();
    } // RemoveFromFavorites

    internal static void RemoveFromFavorites(FavoriteItemBase item)
    { // RemoveFromFavorites
      BrowserViewModel.FavoritesRepository.RemoveItem(item);

      BrowserViewModel.FavoritesRepository.SaveToSettings();
    } // RemoveFromFavorites

    internal static void ShowInExplorer(FamilyItem item)
    { // ShowInExplorer
      // Any exception raised while selecting the file in Explorer is swallowed, so this call never
      // throws to its caller.
      try
      { // try to show family in explorer
        Util.SelectFileInWindowsExplorer(item?.FilePath);
      }
      catch (Exception)
      { // error
      }
    } // ShowInExplorer
    #endregion Public Methods
  } // class FamilyManagerPlugin
} // namespace
