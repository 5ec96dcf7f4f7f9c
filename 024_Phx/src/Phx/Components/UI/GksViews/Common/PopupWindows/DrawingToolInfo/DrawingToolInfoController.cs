using System.Windows;
using System.Windows.Interop;
using Phx.Components.UI.RasterViews.Common.Resources.PopupWindows.DrawingToolInfo;
using Forms = System.Windows.Forms;
using Point = System.Windows.Point;

namespace Phx.Components.UI.GksViews.Common.PopupWindows.DrawingToolInfo;

/// <summary>
/// The drawing tool info popup of the GKS views (written from its callers, as the raster views'
/// DrawingToolInfoPopupController): one popup at a time, shown beside the pointer while an item
/// is moved or rotated, bound to the GKS view (moved shape parts) or to the rotated item, which
/// the GKS DrawingToolInfoTemplateSelector tells apart.
/// </summary>
public static class DrawingToolInfoController
{
    private static DrawingToolInfoPopup drawingToolInfoPopup;

    /// <summary>Closes a previous popup and shows a new one bound to the given view model.</summary>
    public static void Show(object viewModel)
    {
        Close();

        if (Application.Current.MainWindow == null)
        {
            return;
        }

        var source = HwndSource.FromHwnd(new WindowInteropHelper(Application.Current.MainWindow).EnsureHandle());
        drawingToolInfoPopup = new DrawingToolInfoPopup
        {
            Owner = Application.Current.MainWindow,
            DataContext = viewModel,
        };

        if (source?.CompositionTarget != null)
        {
            // The pointer is in device pixels; the popup is placed in device independent units.
            var cursor = Forms.Control.MousePosition;
            SetWindowPosition(source.CompositionTarget.TransformFromDevice.Transform(new Point(cursor.X, cursor.Y)));
        }

        drawingToolInfoPopup.Show();
    }

    /// <summary>Puts the popup 30 units right of and above the given pointer position.</summary>
    public static void SetWindowPosition(Point mousePosition)
    {
        if (drawingToolInfoPopup == null)
        {
            return;
        }

        drawingToolInfoPopup.Top = mousePosition.Y - 30;
        drawingToolInfoPopup.Left = mousePosition.X + 30;
    }

    public static void Close()
    {
        if (drawingToolInfoPopup == null)
        {
            return;
        }

        drawingToolInfoPopup.Close();
        drawingToolInfoPopup = null;
    }
}
