#region USING
using System.Windows;
using System.Windows.Interop;
using WelvaTra.Shared.Revit;
#endregion USING

namespace WelvaTra.Revit.FamilyManager
{
  /// <summary>
  /// Interaction logic for AboutForm.xaml
  /// </summary>
  public partial class AboutForm
  { // class AboutForm
    /// <summary>
    /// Owner is set through the interop helper so the dialog stays tied to Revit's main window.
    /// </summary>
    public AboutForm(WindowHandle hWndRevit)
    { // ctor
      InitializeComponent();

      DataContext = new AboutFormViewModel();

      WindowInteropHelper wih = new WindowInteropHelper(this)
      {
        Owner = hWndRevit.Handle
      };
    } // ctor
  } // class AboutForm
} // namespace
