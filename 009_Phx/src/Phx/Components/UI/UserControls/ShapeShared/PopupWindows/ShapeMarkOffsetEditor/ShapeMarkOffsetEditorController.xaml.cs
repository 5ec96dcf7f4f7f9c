/*
 * A static controller that keeps at most one shape mark offset editor open and places it next to
 * the mouse pointer. Show closes any previous editor and converts the pointer's screen position
 * from device pixels to device-independent units of the main window. It then creates the window
 * there, remembers the mark and sets up its view model. Close cleans up the view model, forgets
 * the mark and closes the window, and GetPopupContent returns the remembered mark.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Application = System.Windows.Application;

namespace Phx.Components.UI.UserControls.ShapeShared.PopupWindows.ShapeMarkOffsetEditor
{
    public static class ShapeMarkOffsetEditorController
    {
        //*****************************************************************************************

        #region Variables

        private static ShapeMarkOffsetEditorWindow ShapeMarkOffsetEditorWindow;
        private static ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark.ITableItemShapeMarkViewModel TableItemShapeMarkViewModel;

        #endregion Variables

        //*****************************************************************************************

        #region Methods

        public static void Close()
        {
            if (ShapeMarkOffsetEditorWindow == null)
            {
                return;
            }

            if (ShapeMarkOffsetEditorWindow.DataContext is ShapeMarkOffsetEditorViewModel viewModel)
            {
                viewModel.Cleanup();
            }

            TableItemShapeMarkViewModel = null;
            ShapeMarkOffsetEditorWindow.Close();
        }

        /// <summary>
        /// Control.MousePosition is in screen pixels, and the values are copied unscaled, so the
        /// caller converts them.
        /// </summary>
        public static Point GetMousePositionWindowsForms()
        {
            System.Drawing.Point point = System.Windows.Forms.Control.MousePosition;
            return new Point(point.X, point.Y);
        }

        public static void Show(ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark.ITableItemShapeMarkViewModel tableItemShapeMarkViewModel)
        {
            Close();

            // Without a main window there is nothing to own or position the editor, so Show stops
            // after closing any previous one.
            if (Application.Current.MainWindow == null)
            {
                return;
            }

            // EnsureHandle creates the main window's handle if needed, so FromHwnd can find its
            // source.
            HwndSource? mainWindowSource = HwndSource.FromHwnd(new WindowInteropHelper(Application.Current.MainWindow).EnsureHandle());
            if (mainWindowSource?.CompositionTarget != null)
            {
                // TransformFromDevice scales pixels down by the display scale. At 150 percent a
                // pointer at (300, 600) becomes (200, 400), and the window constructor then places
                // the window at Left 210, Top 320.
                ShapeMarkOffsetEditorWindow = new ShapeMarkOffsetEditorWindow(mainWindowSource.CompositionTarget.TransformFromDevice.Transform(GetMousePositionWindowsForms()))
                {
                    Owner = Application.Current.MainWindow
                };
            }

            TableItemShapeMarkViewModel = tableItemShapeMarkViewModel;
            var shapeMarkOffsetEditorViewModel = new ShapeMarkOffsetEditorViewModel(tableItemShapeMarkViewModel);
            ShapeMarkOffsetEditorWindow.DataContext = shapeMarkOffsetEditorViewModel;
            ShapeMarkOffsetEditorWindow.InitViewModel();
            ShapeMarkOffsetEditorWindow.Show();
        }

        #endregion Methods

        //*****************************************************************************************

        #region PopupControllerHelper

        public static ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark.ITableItemShapeMarkViewModel GetPopupContent()
        {
            return TableItemShapeMarkViewModel;
        }

        #endregion PopupControllerHelper
    }
}
