/*
 * A view model for a browser of family files. LoadData scans the configured family folders on a
 * BackgroundWorker and builds linked category, subcategory, family and type items, then exposes
 * them through Nodes as either a category tree or a flat family list. The filter text and the
 * filter toggles recompute visibility on the category roots and in the favorites repository. The
 * selected node decides which context menu items show. SelectedTabIndex decides whether the tree
 * selection or the favorites selection fills the shared parameters view model. Most setting
 * setters write the new value to Settings.Default and save it at once.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using WelvaTra.Shared;
using WelvaTra.Shared.Revit;
using WelvaTra.Revit.FamilyManager.Properties;
using System;
using System.Collections.Generic;
using System.IO;

namespace WelvaTra.Revit.FamilyManager
{
   public class FamilyManagerBrowserViewModel : BindableBase
   {
      /// <summary>
      /// These filter toggles start from the saved settings, and their setters write each change
      /// back and save it immediately.
      /// </summary>
      private bool _filterSettingsShowCategories = Settings.Default.FilterSettingsShowCategories;
      private bool _filterSettingsShowTags       = Settings.Default.FilterSettingsShowTags;
      private bool _filterSettingsShowAllTypes   = Settings.Default.FilterSettingsShowAllTypes;

      public                FavoritesRepository               FavoritesRepository { get; } = new FavoritesRepository();
      /// <summary>
      /// Raised after the nodes have been refiltered for the new text, with that text as the
      /// argument.
      /// </summary>
      public                System.EventHandler<string>       FilterStringChanged;
      private               ObservableCollection<ItemBase>    _nodesByCategory;
      private               ObservableCollection<ItemBase>    _nodesByFamily;
      private               ItemBase                          _selectedNode;
      private               string                            _filterString;
      /// <summary>
      /// While this is true, FilterNodes returns at once; the load completion handler sets it to
      /// false before filtering the new nodes.
      /// </summary>
      private               bool                              _isFilteringSuspended;
      private               bool                              _isLoadingData;
      private               string                            _dataLoadMessage = "Loading...";
      private               double                            _dataLoadProgress;
      private               string                            _errorMessage;
      private               bool                              _isFilterOptionsVisible          = Settings.Default.IsFilterOptionsVisible;
      /// <summary>
      /// The palette counts as visible if either the saved setting or PaletteManager says so.
      /// </summary>
      private               bool                              _isParametersPaletteVisible      = Settings.Default.IsParametersPaletteVisible || PaletteManager.IsParametersPaletteVisible;
      private               bool                              _treeSettingsShowThumbnails      = Settings.Default.TreeSettingsShowThumbnails;
      private               uint                              _treeSettingsThumbnailInitialShowDelay = Settings.Default.TreeSettingsThumbnailInitialShowDelay;
      private               int                               _selectedTabIndex;
      public bool IsInitialized { get; private set; }

      /// <summary>
      /// Gives the category tree or the flat family list, chosen by the saved toggle. Both are null
      /// until a load completes, and after a load that finds no usable folder.
      /// </summary>
      public ObservableCollection<ItemBase> Nodes =>
         _filterSettingsShowCategories ? _nodesByCategory : _nodesByFamily;

      public ItemBase SelectedNode
      {
         get => _selectedNode;
         set
         {
            if (Equals( value, _selectedNode )) return;
            _selectedNode = value;
            OnPropertyChanged();

            // A family enables the show-in-explorer item, and a type enables create, add and
            // remove favorites. Any other node, including null, hides all four items.
            bool isFamilySelected = _selectedNode is FamilyItem;
            bool isTypeSelected = _selectedNode is TypeItem;

            ShowShowInExplorerContextMenuItem = isFamilySelected;
            ShowCreateInstanceContextMenuItem = isTypeSelected;
            ShowAddToFavoritesContextMenuItem = isTypeSelected;
            ShowRemoveFromFavoritesContextMenuItem = isTypeSelected;
         }
      }

      public bool FilterSettingsShowCategories
      {
         get => _filterSettingsShowCategories;
         set
         {
            if (value == _filterSettingsShowCategories) return;
            _filterSettingsShowCategories = value;
            OnPropertyChanged();
            // Nodes is derived from this flag, so bindings to it must also be told to refresh.
            OnPropertyChanged( "Nodes" );
            Settings.Default.FilterSettingsShowCategories = value;
            Settings.Default.Save();
         }
      }

      public bool FilterSettingsShowTags
      {
         get => _filterSettingsShowTags;
         set
         {
            if (value == _filterSettingsShowTags) return;
            _filterSettingsShowTags = value;
            OnPropertyChanged();
            // Visibility depends on this flag, so the tree is refiltered before the setting is
            // saved.
            FilterNodes();
            Settings.Default.FilterSettingsShowTags = value;
            Settings.Default.Save();
         }
      }

      public bool FilterSettingsShowAllTypes
      {
         get => _filterSettingsShowAllTypes;
         set
         {
            if (value == _filterSettingsShowAllTypes) return;
            _filterSettingsShowAllTypes = value;
            OnPropertyChanged();
            FilterNodes();
            Settings.Default.FilterSettingsShowAllTypes = value;
            Settings.Default.Save();
         }
      }

      public string FilterString
      {
         get => _filterString;
         set
         {
            // Ordinal comparison, in which two nulls count as equal, so clearing an already empty
            // filter does nothing.
            if (string.Equals( value, _filterString )) return;
            _filterString = value;
            OnPropertyChanged();
            FilterNodes();

            FilterStringChanged?.Invoke( this, value );
         }
      }

      /// <summary>
      /// Only the category roots are passed the text and both flags. Nodes change is then raised
      /// and the favorites repository filters itself. Both of these steps still run when no data is
      /// loaded.
      /// </summary>
      public void FilterNodes()
      {
         if (_isFilteringSuspended) return;

         if (_nodesByCategory != null)
         {
            foreach (var item in _nodesByCategory)
            {
               item.ComputeVisibility( _filterString, _filterSettingsShowTags, _filterSettingsShowAllTypes );
            }
         }
         
         OnPropertyChanged( "Nodes" );
         FavoritesRepository.FilterNodes();
      }

      public bool IsLoadingData
      {
         get => _isLoadingData;
         set
         {
            if (value == _isLoadingData) return;
            _isLoadingData = value;
            OnPropertyChanged();
         }
      }

      public string DataLoadMessage
      {
         get => _dataLoadMessage;
         set
         {
            if (string.Equals( value, _dataLoadMessage )) return;
            _dataLoadMessage = value;
            OnPropertyChanged();
         }
      }

      public double DataLoadProgress
      {
         get => _dataLoadProgress;
         set
         {
            if (value.Equals( _dataLoadProgress )) return;
            _dataLoadProgress = value;
            OnPropertyChanged();
         }
      }

      public string ErrorMessage
      {
         get => _errorMessage;
         set
         {
            if (string.Equals( value, _errorMessage )) return;
            _errorMessage = value;
            OnPropertyChanged();
         }
      }

      public int SelectedTabIndex
      {
         get => _selectedTabIndex;
         set
         {
            if (value == _selectedTabIndex) return;
            _selectedTabIndex = value;
            OnPropertyChanged();
            // Tab 0 shows the parameters of the tree selection and tab 1 those of the favorites
            // selection; other indices leave the parameters as they are.
            if (_selectedTabIndex == 0)
            {
               PopulateParametersViewModelParameters( SelectedNode as TypeItem );
            }
            else if (_selectedTabIndex == 1)
            {
               PopulateParametersViewModelParameters( FavoritesRepository.SelectedNode as FavoriteTypeItem );
            }
         }
      }

      public bool IsFilterOptionsVisible
      {
         get => _isFilterOptionsVisible;
         set
         {
            if (value == _isFilterOptionsVisible) return;
            _isFilterOptionsVisible = value;
            OnPropertyChanged();
            Settings.Default.IsFilterOptionsVisible = value;
            Settings.Default.Save();
         }
      }

      public bool IsParametersPaletteVisible
      {
         get => _isParametersPaletteVisible;
         set
         {
            if (value == _isParametersPaletteVisible) return;
            _isParametersPaletteVisible = value;
            OnPropertyChanged();
            Settings.Default.IsParametersPaletteVisible = value;
            Settings.Default.Save();
         }
      }

      public bool TreeSettingsShowThumbnails
      {
         get => _treeSettingsShowThumbnails;
         set
         {
            if (value == _treeSettingsShowThumbnails) return;
            _treeSettingsShowThumbnails = value;
            OnPropertyChanged();
            Settings.Default.TreeSettingsShowThumbnails = value;
            Settings.Default.Save();
         }
      }

      public uint TreeSettingsThumbnailInitialShowDelay
      {
         get => _treeSettingsThumbnailInitialShowDelay;
         set
         {
            if (value == _treeSettingsThumbnailInitialShowDelay) return;
            _treeSettingsThumbnailInitialShowDelay = value;
            OnPropertyChanged();
            Settings.Default.TreeSettingsThumbnailInitialShowDelay = value;
            Settings.Default.Save();
         }
      }

      /// <summary>
      /// Nothing is loaded here; the nodes stay null until LoadData completes.
      /// </summary>
      public FamilyManagerBrowserViewModel()
      {
      }

      #region FavoritesViewModel
      /// <summary>
      /// Lets other objects raise change notifications on this view model, since OnPropertyChanged
      /// is called through base here.
      /// </summary>
      public void RaiseOnPropertyChanged(string propertyName)
      {
         base.OnPropertyChanged( propertyName );
      }
      #endregion

      #region ViewModel
      /// <summary>
      /// Runs in three stages: it checks the folders on the calling thread, reads the files in
      /// DoWork, then swaps the node collections and restores favorites in RunWorkerCompleted.
      /// </summary>
      public void LoadData()
      {
         // A second call while a load is running is ignored.
         if (IsLoadingData) return;

         List<ItemBase      > visibleCategoryItems = new List<ItemBase      >();
         List<FamilyItem    > familyItems          = new List<FamilyItem    >();

         var familyFolders = Settings.Default.FamilyFolders;

         // If the folder list is null, or no folder is both checked and existing, both node sets
         // are cleared and filtered without starting a worker. For example, with one unchecked
         // folder and one checked folder whose directory is missing, the tree is emptied.
         if (familyFolders == null || familyFolders.All( t => !t.IsChecked || !Directory.Exists( t.FolderPath ) ))
         {
            _nodesByCategory = null;
            _nodesByFamily   = null;
            FilterNodes();
            IsLoadingData = false;
            return;
         }

         OnDataLoadProgressStarted();
         DataLoadMessage = "Loading...";
         IsLoadingData   = true;

         // DoWork runs on a thread-pool thread. Before RunWorkerCompleted, it fills only the two
         // local lists declared above.
         var bw = new System.ComponentModel.BackgroundWorker { WorkerReportsProgress = true };

         bw.DoWork += (sender, args) =>
         {
            try
            {
               // Generated ids start at 1,000,000,000 and grow by one for each family and each
               // type in load order. The unknown category takes -1,000,000,000.
               int startIdx = (int)Math.Pow( 10, 9 );

               var unknownCategoryItem = new CategoryItem
               {
                  Id          = -startIdx,
                  ParentId    = 0,
                  Name        = " Unknown Category"
               };
               var categoryItems = new List<ItemBase> { unknownCategoryItem };

               var categoriesById    = RevitCategories.CategoriesById;
               var subcategoriesById = RevitCategories.SubcategoriesById;

               // Categories and subcategories are each sorted by name before being linked.
               var allCategoryItems = categoriesById.Select( t => new CategoryItem
                  {
                     Id       = t.Key,
                     ParentId = 0,
                     Name     = t.Value
                  } )
                  .OrderBy( t => t.Name )
                  .ToList();

               var allSubcategoryItems = subcategoriesById.Select( t => new SubcategoryItem
                  {
                     Id       = t.Key,
                     ParentId = t.Value.Key,
                     Name     = t.Value.Value
                  } )
                  .OrderBy( t => t.Name )
                  .ToList();

               categoryItems.AddRange( allCategoryItems );
               categoryItems.AddRange( allSubcategoryItems );

               // Each subcategory is attached to the category whose Id equals its ParentId. One
               // with no match stays unattached but can still be found by name below.
               var categoryItemsById = allCategoryItems.ToDictionarySafe( t => t.Id, t => t );
               foreach (var subcategory in allSubcategoryItems)
               {
                  if (categoryItemsById.TryGetValue( subcategory.ParentId, out var categoryItem ) && categoryItem != null)
                  {
                     subcategory.Parent = categoryItem;
                     categoryItem.Subcategories.Add( subcategory );
                  }
               }
               // Name lookup ignores case and covers the unknown category, the categories and the
               // subcategories, so a family's category string can land on a subcategory.
               var categoryItemsByName = categoryItems.ToDictionarySafe( t => t.Name, t => t, StringComparer.OrdinalIgnoreCase );

               var allFamilyFilesPaths =  FamilyManagerPlugin.GetFamilyFilePaths();
               // Each full path is mapped to its file name without extension, and the files are
               // processed in order of that name. For example, a file named Door.rfa is handled as
               // "Door".
               var familyFilesPaths    =  allFamilyFilesPaths.ToDictionarySafe( t => t, Path.GetFileNameWithoutExtension)
                  .OrderBy( t => t.Value )
                  .ToList();

               int recordsCount = familyFilesPaths.Count;
               int i = 0;

               foreach (var familyFile in familyFilesPaths)
               {
                  // Progress is reported before each file, including skipped ones, so the last
                  // file reports 100 percent.
                  OnDataLoadProgressChanged( recordsCount, ++i );
                  var familyPath = familyFile.Key;
                  var familyName = familyFile.Value;

                  string ns = Util.GetFamilyCategoryOle( familyPath );
                  // A family whose category string is null or empty is left out of every list.
                  if (string.IsNullOrEmpty( ns )) continue;

                  if (!categoryItemsByName.TryGetValue( ns, out var parent))
                  {
                     parent = unknownCategoryItem;
                  }

                  // The type catalog is the same path with a .txt extension. It is kept only if
                  // that file exists; for example, Door.rfa pairs with Door.txt.
                  string typeCatalogPath = Path.ChangeExtension(familyPath, ".txt");

                  // The parent may be a category, a subcategory or the unknown item, and the
                  // family is added to that parent's Families through ICategoryItem.
                  var family = new FamilyItem
                  {
                     Id             = startIdx++,
                     ParentId       = parent.Id,
                     Name           = familyName,
                     FilePath       = familyPath,
                     Parent         = parent,
                     TypeCatalogPath = File.Exists(typeCatalogPath) ? typeCatalogPath : null
                  };
                  ((ICategoryItem)parent).Families.Add( family );
                  familyItems.Add( family );

                  // Type names come from the catalog when there is one, and otherwise from the
                  // family file itself.
                  HashSet<string> names = family.TypeCatalogPath != null
                     ? Util.GetTypesFromTypeCatalogFile( family.TypeCatalogPath )
                     : Util.GetTypesFromFamilyOle( familyPath );

                  var types = new List<TypeItem>();
                  foreach (var typeName in    names.OrderBy( t => t ) )
                  {
                     var type = new TypeItem
                     {
                        Id       = startIdx++,
                        ParentId = family.Id,
                        Name     = typeName,
                        Parent = family
                     };
                     types.Add( type );
                  }
                  family.Types.AddRange( types );
               }

               // The unknown category is listed first, and only when at least one family fell into
               // it.
               if (unknownCategoryItem.Families.Count != 0)
               {
                  visibleCategoryItems.Add( unknownCategoryItem );
               }
               // A category is kept if it holds families directly or through a subcategory.
               // Subcategories added here are later dropped by the CategoryItem filter in
               // completion, so they reach the tree only through their parents.
               visibleCategoryItems.AddRange(allCategoryItems.Where( t => t.Families.Count != 0 || t.Subcategories.Any(u => u.Families.Any() ) ));
               visibleCategoryItems.AddRange( allSubcategoryItems.Where( t => t.Families.Count != 0 ) );

               // Subcategories without families are removed from each category, so the tree shows
               // no empty branches.
               foreach (var categoryItem in allCategoryItems)
               {
                  var subcategoriesWithFamilies =  categoryItem.Subcategories.Where( t => t.Families.Count != 0 ).ToList();

                  categoryItem.Subcategories.Clear();
                  categoryItem.Subcategories.AddRange( subcategoriesWithFamilies);
               }
            }
            catch (Exception e)
            {
               // The scan stops here; completion shows what was read so far, with this message.
               args.Result = e.Message;
            }
         };

         // The collections are replaced in one step, so the view never shows a half-built tree;
         // the flat list holds every loaded family, sorted by name.
         bw.RunWorkerCompleted += (sender, args) =>
         {
            DataLoadMessage = "Processing...";
            _nodesByCategory = new ObservableCollection<ItemBase>( visibleCategoryItems.Where( t => t is CategoryItem ).ToList() );
            _nodesByFamily   = new ObservableCollection<ItemBase>( familyItems.OrderBy( t => t.Name ).Cast<ItemBase>().ToList() );
            // Filtering runs before favorites load, so the new nodes have their visibility set
            // when favorites are matched against them.
            _isFilteringSuspended = false;
            FilterNodes();
            // Favorites are restored against the freshly loaded family items.
            FavoritesRepository.LoadFromSettings(familyItems);
            OnDataLoadProgressCompleted();
            DataLoadMessage = null;
            // Result is null when no exception occurred, which clears any earlier error.
            ErrorMessage    = args.Result as string;
            IsLoadingData   = false;
            IsInitialized   = true;
            // Resynchronised with PaletteManager, since the saved value may disagree with the
            // actual palette state.
            IsParametersPaletteVisible = PaletteManager.IsParametersPaletteVisible;
         };

         bw.RunWorkerAsync();
      }

      /// <summary>
      /// Each parameter is passed through DeepCopy before being handed over. A type or favorite
      /// with null parameters gives an empty list, and so does any other object, including null.
      /// </summary>
      public void PopulateParametersViewModelParameters(object typeItemObject)
      {
         if (typeItemObject is TypeItem typeItem)
         {
            var parameters = typeItem?.Parameters?.Select( t => t.DeepCopy() ).ToList() ?? new List<Util.RevitOleParam>(0);
            FamilyManagerPlugin.ParametersViewModel.Parameters = parameters;
         }
         else if (typeItemObject is FavoriteTypeItem favoriteTypeItem)
         {
            var parameters = favoriteTypeItem.TypeItem?.Parameters?.Select(t => t.DeepCopy()).ToList() ?? new List<Util.RevitOleParam>(0);
            FamilyManagerPlugin.ParametersViewModel.Parameters = parameters;
         }
         else
         {
            FamilyManagerPlugin.ParametersViewModel.Parameters = new List<Util.RevitOleParam>();
         }
      }

      /// <summary>
      /// The last percent pushed. It means DataLoadProgress changes only when the whole-number
      /// percent changes; with 1000 files, calls 1 to 9 give 0 and are skipped, and call 10 gives
      /// 1.
      /// </summary>
      int _prevPercent = 0;
      private void OnDataLoadProgressChanged(int recordsCount, int idx)
      {
         // A count of zero or less is treated as one, to avoid dividing by zero.
         if (recordsCount <= 0) recordsCount = 1;
         int percent = (int)(((double)idx / recordsCount) * 100);

         if( _prevPercent == percent) return;
         // Values over 100 are dropped, so the bar never overshoots.
         if( 100 < percent) return;

         _prevPercent = percent;
         DataLoadProgress = percent;
      }
      private void OnDataLoadProgressStarted()
      {
         _prevPercent = 0;
         DataLoadProgress = 0;
      }

      private void OnDataLoadProgressCompleted()
      {
         _prevPercent     = 0;
         // Completion always shows 100 percent, even when no file was read.
         DataLoadProgress = 100;
      }


      /// <summary>
      /// All four menu items stay hidden until a node is selected.
      /// </summary>
      private bool _showShowInExplorerContextMenuItem = false;
      private bool _showCreateInstanceContextMenuItem = false;
      private bool _showAddToFavoritesContextMenuItem = false;
      private bool _showRemoveFromFavoritesContextMenuItem = false;
      public bool ShowShowInExplorerContextMenuItem
      {
         get => _showShowInExplorerContextMenuItem;
         set
         {
            if (value.Equals(_showShowInExplorerContextMenuItem)) return;
            _showShowInExplorerContextMenuItem = value;
            OnPropertyChanged();
         }
      }
      public bool ShowCreateInstanceContextMenuItem
      {
         get => _showCreateInstanceContextMenuItem;
         set
         {
            if (value.Equals(_showCreateInstanceContextMenuItem)) return;
            _showCreateInstanceContextMenuItem = value;
            OnPropertyChanged();
         }
      }
      public bool ShowAddToFavoritesContextMenuItem
      {
         get => _showAddToFavoritesContextMenuItem;
         set
         {
            if (value.Equals(_showAddToFavoritesContextMenuItem)) return;
            _showAddToFavoritesContextMenuItem = value;
            OnPropertyChanged();
         }
      }
      public bool ShowRemoveFromFavoritesContextMenuItem
      {
         get => _showRemoveFromFavoritesContextMenuItem;
         set
         {
            if (value.Equals(_showRemoveFromFavoritesContextMenuItem)) return;
            _showRemoveFromFavoritesContextMenuItem = value;
            OnPropertyChanged();
         }
      }
      private ICommand _showInExplorerCommand;
      public ICommand ShowInExplorerCommand
      {
         get
         {
            // Created on first access and reused after that. A parameter that is not a FamilyItem
            // becomes null through the as cast.
            return _showInExplorerCommand ?? (_showInExplorerCommand = new CCommand( t => OnShowInExplorer( t as FamilyItem ), true ));
         }
      }
      private void OnShowInExplorer(FamilyItem item)
      {
         FamilyManagerPlugin.ShowInExplorer(item);
      }
      private ICommand _createInstanceCommand;
      public ICommand CreateInstanceCommand
      {
         get
         {
            // Placement is handed to PlaceSymbolEventHandler with the chosen type.
            return _createInstanceCommand ?? (_createInstanceCommand = new CCommand( t => OnCreateInstance( t as TypeItem ), true ));
         }
      }
      private void OnCreateInstance(TypeItem item)
      {
         PlaceSymbolEventHandler.InvokeCommand(item);
      }
      private ICommand _addToFavoritesCommand;
      public ICommand AddToFavoritesCommand
      {
         get
         {
            // Both favorites commands pass the TypeItem, or null, to FamilyManagerPlugin.
            return _addToFavoritesCommand ?? (_addToFavoritesCommand = new CCommand( t => OnAddToFavorites( t as TypeItem ), true ));
         }
      }
      private void OnAddToFavorites(TypeItem item)
      {
         FamilyManagerPlugin.AddToFavorites(item);
      }
      private ICommand _removeFromFavoritesCommand;
      public ICommand RemoveFromFavoritesCommand
      {
         get
         {
            return _removeFromFavoritesCommand ?? (_removeFromFavoritesCommand = new CCommand( t => OnRemoveFromFavorites( t as TypeItem ), true ));
         }
      }
      private void OnRemoveFromFavorites(TypeItem item)
      {
         FamilyManagerPlugin.RemoveFromFavorites(item);
      }

      #endregion
   }
}
