using System;
using System.Diagnostics;
using System.Windows.Forms;
using Autodesk.Revit.UI;

namespace WelvaTra.Shared.Revit;

public class WindowHandle : IWin32Window
{
    // This is needed to ensure that any forms or dialog windows created by this custom panel are
    // "owned" by the Revit application window. In the absence of this, the form/dialog would have
    // no parent and would always appear "behind" the Revit application
    public IntPtr Handle { get; }

    public WindowHandle(IntPtr handle)
    {
        Handle = handle;
    }

    /// <summary>
    /// Falls back to the current process window when no UIApplication is given, so dialogs still
    /// get an owner.
    /// </summary>
    internal static WindowHandle GetMainWindowHandle(UIApplication uiApp)
    {
        var handle = uiApp?.MainWindowHandle ?? Process.GetCurrentProcess().MainWindowHandle;
        return new WindowHandle(handle);
    }
}
