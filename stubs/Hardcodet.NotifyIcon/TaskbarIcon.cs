// Stand-in for the tray icon control (TaskbarIcon) of the Hardcodet NotifyIcon library, which no
// registry here serves; its other pieces stand in 047_PhxComponents/src/Hardcodet, so the core
// builds this file with them.
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;

namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// Stands in for the tray icon control of the Hardcodet NotifyIcon library, whose other pieces
    /// stand in this folder: there is no tray to show an icon in here, so a balloon tip is written
    /// to the trace.
    /// </summary>
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        /// <summary>
        /// The icon shown in the tray.
        /// </summary>
        public ImageSource IconSource { get; set; }

        /// <summary>
        /// True while a balloon tip is shown.
        /// </summary>
        public bool IsBalloonShown { get; private set; }

        public bool IsDisposed { get; private set; }

        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(nameof(TaskbarIcon));
            }

            IsBalloonShown = true;
            Trace.TraceInformation("{0}: {1} {2}", symbol, title, message);
        }

        public void HideBalloonTip()
        {
            IsBalloonShown = false;
        }

        public void Dispose()
        {
            IsBalloonShown = false;
            IsDisposed = true;
        }
    }
}
