using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Application = System.Windows.Application;
using Point = System.Windows.Point;

namespace Phx.Components.UI.GksViews.Common.PopupWindows.DimensionEditor
{
    /// <summary>
    /// Keeps at most one dimension editor open (written from its callers, as its sibling
    /// BackgroundImageOffsetEditorController): the editor of a grading dimension opens at the
    /// pointer; closing cleans up its view model.
    /// </summary>
    public static class DimensionEditorController
    {
        private static DimensionEditorWindow dimensionEditorWindow;

        public static void Show(GradingDimensionViewModel gradingDimensionViewModel, Window owner = null)
        {
            Close();

            if (Application.Current.MainWindow == null)
            {
                return;
            }

            var mainWindow = HwndSource.FromHwnd(new WindowInteropHelper(Application.Current.MainWindow).EnsureHandle());
            if (mainWindow?.CompositionTarget == null)
            {
                return;
            }

            // The pointer is in device pixels of the screen; the window is placed in WPF units.
            var cursor = Control.MousePosition;
            dimensionEditorWindow = new DimensionEditorWindow(mainWindow.CompositionTarget.TransformFromDevice.Transform(new Point(cursor.X, cursor.Y)),
                                                              gradingDimensionViewModel.GksSingleShapeViewModel.GksViewViewModelBase.ShapeCollectionViewModel)
                                    { Owner = owner ?? Application.Current.MainWindow };

            dimensionEditorWindow.DataContext = new DimensionEditorViewModel(gradingDimensionViewModel);
            dimensionEditorWindow.Show();
        }

        public static void Close()
        {
            if (dimensionEditorWindow == null)
            {
                return;
            }

            (dimensionEditorWindow.DataContext as DimensionEditorViewModel)?.Cleanup();
            dimensionEditorWindow.Close();
            dimensionEditorWindow = null;
        }
    }
}
