using System;
using System.Runtime.InteropServices;

namespace Phx.Components.Infrastructure.Win32Helper
{
    /// <summary>
    /// Calls into user32.dll: cursor position, window styles and bringing a window to the front.
    /// </summary>
    public static class Win32User32
    {
        /// <summary>
        /// A point in screen pixels (POINT).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            /// <summary>The x-coordinate.</summary>
            public int X;

            /// <summary>The y-coordinate.</summary>
            public int Y;
        }

        /// <summary>
        /// The window values GetWindowLong and SetWindowLong read and write.
        /// </summary>
        public enum WindowLongStyle
        {
            /// <summary>The window styles.</summary>
            GWL_STYLE = -16,

            /// <summary>The extended window styles.</summary>
            GWL_EXSTYLE = -20
        }

        /// <summary>
        /// Extended window styles.
        /// </summary>
        [Flags]
        public enum ExtendedWindowStyles
        {
            /// <summary>Mouse hit tests pass through the window.</summary>
            WS_EX_TRANSPARENT = 0x00000020,

            /// <summary>A layered window.</summary>
            WS_EX_LAYERED = 0x00080000
        }

        /// <summary>Gets the cursor position in screen pixels.</summary>
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetCursorPos(out POINT lpPoint);

        /// <summary>Gets the handle of the desktop window.</summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        /// <summary>Sets the show state of a window without waiting for it.</summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ShowWindowAsync(HandleRef hWnd, int nCmdShow);

        /// <summary>Brings the thread of the window to the foreground and activates the window.</summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>Reads a window value.</summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLongW")]
        public static extern int GetWindowLong(IntPtr hWnd, WindowLongStyle nIndex);

        /// <summary>Writes a window value and returns the one before.</summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLongW")]
        public static extern int SetWindowLong(IntPtr hWnd, WindowLongStyle nIndex, int dwNewLong);
    }
}
