using Autodesk.Revit.UI;

namespace WelvaTra.Revit.FamilyManager;

/// <summary>
/// The parameters palette: the chosen type's parameters, bound to FamilyManagerPlugin.ParametersViewModel.
/// </summary>
public partial class FamilyParametersPage : IDockablePaneProvider
{
    public FamilyParametersPage()
    {
        InitializeComponent();

        DataContext = FamilyManagerPlugin.ParametersViewModel;
    }

    public void SetupDockablePane(DockablePaneProviderData data)
    {
        data.FrameworkElement = this;
    }
}
