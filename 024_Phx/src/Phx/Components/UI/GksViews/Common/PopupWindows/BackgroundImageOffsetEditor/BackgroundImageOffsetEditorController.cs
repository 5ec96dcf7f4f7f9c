/*
 * Opens one non-modal editor window for a background image's offset next to the mouse pointer, and
 * closes it again. Show first closes any editor that is already open. It then converts the
 * screen-pixel mouse position into device-independent units through the main window's composition
 * target, so the window lands by the pointer under display scaling. The static field holds the
 * current window. Close runs the view model's Cleanup before closing it, so the view model's event
 * subscription is removed. Show opens nothing when there is no main window, HwndSource or
 * composition target.
 */
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;

using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

using Application = System.Windows.Application;
using Point = System.Windows.Point;

namespace Phx.Components.UI.GksViews.Common.PopupWindows.BackgroundImageOffsetEditor
{
    public static class BackgroundImageOffsetEditorController
    {
        private static BackgroundImageOffsetEditorWindow backgroundImageEditorWindow;

        /// <summary>
        /// Control.MousePosition is in physical screen pixels and is returned unscaled, so callers
        /// must convert it before using it as a WPF position.
        /// </summary>
        public static Point GetMousePositionWindowsForms()
        {
            var point = Control.MousePosition;

            return new Point(point.X, point.Y);
        }

        public static void Show(BackgroundImageViewModel backgroundImageViewModel, Window owner = null)
        {
            Close();

            if (Application.Current.MainWindow == null)
            {
                return;
            }

            // EnsureHandle creates the main window's handle if it does not exist yet, so FromHwnd
            // has a handle to look up.
            var mainWindow = HwndSource.FromHwnd(new WindowInteropHelper(Application.Current.MainWindow).EnsureHandle());

            if (mainWindow == null)
            {
                return;
            }

            if (mainWindow.CompositionTarget == null)
            {
                return;
            }

            // TransformFromDevice turns device pixels into device-independent units. At 150%
            // scaling, pointer pixel (300, 600) becomes (200, 400).
            backgroundImageEditorWindow = new BackgroundImageOffsetEditorWindow(mainWindow.CompositionTarget.TransformFromDevice.Transform(GetMousePositionWindowsForms()))
                                              { Owner = owner ?? Application.Current.MainWindow };

            var dataContext = new BackgroundImageOffsetEditorViewModel(backgroundImageViewModel);

            backgroundImageEditorWindow.DataContext = dataContext;

            backgroundImageEditorWindow.Show();
        }

        public static void Close()
        {
            if (backgroundImageEditorWindow == null)
            {
                return;
            }

            (backgroundImageEditorWindow.DataContext as BackgroundImageOffsetEditorViewModel)?.Cleanup();
            backgroundImageEditorWindow.Close();
        }
           
    } 
}
