using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.Revit.UI;

namespace WelvaTra.Revit.FamilyManager;

/// <summary>
/// The family browser palette, bound to FamilyManagerPlugin.BrowserViewModel.
/// </summary>
public partial class FamilyBrowserPage : IDockablePaneProvider
{
    private readonly FamilyManagerBrowserViewModel _viewModel = FamilyManagerPlugin.BrowserViewModel;

    public FamilyBrowserPage()
    {
        InitializeComponent();

        DataContext = _viewModel;
    }

    public void SetupDockablePane(DockablePaneProviderData data)
    {
        data.FrameworkElement = this;
    }

    private void BrowserTree_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        _viewModel.SelectedNode = e.NewValue as ItemBase;
        _viewModel.PopulateParametersViewModelParameters(e.NewValue);
    }

    /// <summary>
    /// A right-click selects the item under the pointer, so the context menu acts on that item.
    /// </summary>
    private void BrowserTree_OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
        var source = e.OriginalSource as DependencyObject;
        while (source != null && source is not TreeViewItem)
            source = VisualTreeHelper.GetParent(source);
        if (source is TreeViewItem item) item.IsSelected = true;
    }

    private void FavoritesList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        _viewModel.PopulateParametersViewModelParameters(FavoritesList.SelectedItem);
    }

    private void RemoveFavorite_OnClick(object sender, RoutedEventArgs e)
    {
        FamilyManagerPlugin.RemoveFromFavorites(_viewModel.FavoritesRepository.SelectedNode);
    }
}
