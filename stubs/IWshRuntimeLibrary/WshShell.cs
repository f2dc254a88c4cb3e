// Stand-in for the Windows Script Host COM interop types (IWshRuntimeLibrary, wshom.ocx): only the
// members the setup UI calls. The types bind to the real COM class and interfaces by their GUIDs and
// call them through IDispatch, so on Windows they reach WScript.Shell; elsewhere creating the COM
// object fails and the caller logs it.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// The WScript.Shell object, created with <c>new WshShell()</c>.
    /// </summary>
    [ComImport]
    [Guid("41904400-BE18-11D3-A28B-00104BD35090")]
    [CoClass(typeof(WshShellClass))]
    public interface WshShell : IWshShell3
    {
    }

    [ComImport]
    [Guid("41904400-BE18-11D3-A28B-00104BD35090")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWshShell3
    {
        /// <summary>
        /// Creates (or opens) the shortcut object for the .lnk path; it is written by Save.
        /// </summary>
        [DispId(1002)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateShortcut([In, MarshalAs(UnmanagedType.BStr)] string PathLink);
    }

    [ComImport]
    [Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")]
    [ClassInterface(ClassInterfaceType.None)]
    public class WshShellClass : WshShell
    {
        [DispId(1002)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object CreateShortcut([In, MarshalAs(UnmanagedType.BStr)] string PathLink);
    }
}
