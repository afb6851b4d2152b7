/*
 * Hosts a Windows Forms control in WPF and handles keyboard accelerators itself, returning true
 * only when the base host's TranslateAcceleratorCore consumes the key, which stops WPF from
 * routing it further.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Interop;

namespace WelvaTra.Shared.Revit;

public class WindowsFormsHostEx : WindowsFormsHost, IKeyboardInputSink
{
    [DllImport("user32.dll", SetLastError = false)]
    private static extern bool IsDialogMessage(IntPtr hDlg, [In] ref Message lpMsg);

    bool IKeyboardInputSink.TranslateAccelerator(ref MSG msg, ModifierKeys modifiers)
    {
        if (base.TranslateAcceleratorCore(ref msg, modifiers))
        {
            return true;
        }

        return false;
    }
}
