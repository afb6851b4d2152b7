using System;
using System.Runtime.InteropServices;

// ReSharper disable once CheckNamespace
/// <summary>
///     The Windows shell calls that open Explorer with files selected.
/// </summary>
internal static class NativeMethods
{
    [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
    internal static extern IntPtr ILCreateFromPathW(string pszPath);

    [DllImport("shell32.dll", CharSet = CharSet.Auto)]
    internal static extern IntPtr ILCreateFromPath(string pszPath);

    [DllImport("shell32.dll")]
    internal static extern void ILFree(IntPtr pidl);

    [DllImport("shell32.dll")]
    internal static extern int SHOpenFolderAndSelectItems(IntPtr pidlFolder, uint cidl, IntPtr apidl, uint dwFlags);

    [DllImport("shell32.dll")]
    internal static extern int SHOpenFolderAndSelectItems(IntPtr pidlFolder, uint cidl,
        [MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl, uint dwFlags);
}
