using System;
using System.Runtime.InteropServices;

namespace Phx.Components.Infrastructure
{
    /// <summary>
    /// The resolution of the screen, for bitmaps that are rendered at the screen's own dots per inch
    /// (RenderTargetBitmap, WriteableBitmap).
    /// </summary>
    public static class ScreenInformation
    {
        private const int LOGPIXELSX = 88;
        private const int LOGPIXELSY = 90;

        /// <summary>
        /// The dots per inch of the screen device (96 at 100 % scaling), read once from the screen's
        /// device context.
        /// </summary>
        public static double RawDpiX { get; } = ReadDpi(LOGPIXELSX);

        /// <summary>
        /// The dots per inch of the screen device in height (96 at 100 % scaling).
        /// </summary>
        public static double RawDpiY { get; } = ReadDpi(LOGPIXELSY);

        private static double ReadDpi(int index)
        {
            // Where the screen cannot be asked (no desktop), the WPF default of 96 is used.
            try
            {
                IntPtr dc = GetDC(IntPtr.Zero);
                if (dc == IntPtr.Zero)
                {
                    return 96d;
                }

                try
                {
                    int dpi = GetDeviceCaps(dc, index);
                    return dpi > 0 ? dpi : 96d;
                }
                finally
                {
                    _ = ReleaseDC(IntPtr.Zero, dc);
                }
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                return 96d;
            }
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
    }
}
