#region USING
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using WelvaTra.Shared.Revit;
#endregion USING

namespace WelvaTra.Revit.FamilyManager
{
  /// <summary>
  /// Interaction logic for SettingsForm.xaml
  /// </summary>
  public partial class SettingsForm
  { // class SettingsForm
    private readonly SettingsFormViewModel _viewModel = new SettingsFormViewModel();

    

    /// <summary>
    /// Parents the WPF window to Revit's main window, so it stays on top of Revit and centres on
    /// it.
    /// </summary>
    public SettingsForm(WindowHandle hWndRevit)
    { // ctor
      InitializeComponent();

      DataContext = _viewModel;

      WindowInteropHelper wih = new WindowInteropHelper(this)
      {
        Owner = hWndRevit.Handle
      };
    } // ctor

    #region Event Handlers
    private void SettingsForm_OnLoaded(object sender, RoutedEventArgs e)
    { // on window loaded
      // Settings load only after the window has loaded. Until then IsInitialized is false and the
      // bound grid stays disabled.
      _viewModel.Initialize();
    } // on window loaded
    #endregion Event Handlers

    private void OkButton_Click(object sender, RoutedEventArgs e)
    { // OkButtonClick
      // Settings are saved only on OK. Cancel closes without saving, and edits are lost because
      // they were made on copies.
      _viewModel.SaveSettings();

      DialogResult = true;

      Close();
    } // OkButtonClick
  } // class SettingsForm
} // namespace
