/*
 * Managed layout of the Win32 WNDCLASS structure; marshalling follows field order, so the fields
 * must stay in this sequence.
 */
using System;
using System.Runtime.InteropServices;

namespace Hardcodet.Wpf.TaskbarNotification.Interop
{
    /// <summary>
    /// Signature of a Win32 window procedure; the delegate must stay referenced for as long as
    /// native code may call it.
    /// </summary>
    public delegate IntPtr WindowProcedureHandler(IntPtr hwnd, uint uMsg, IntPtr wparam, IntPtr lparam);

    public struct WindowClass
    {
        public uint style;
        public WindowProcedureHandler lpfnWndProc;
        public int cbClsExtra;
        public int cbWndExtra;
        public IntPtr hInstance;
        public IntPtr hIcon;
        public IntPtr hCursor;
        public IntPtr hbrBackground;

        /// <summary>
        /// Both strings are marshalled as pointers to wide (UTF-16) strings.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string lpszMenuName;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string lpszClassName;
    }
}
