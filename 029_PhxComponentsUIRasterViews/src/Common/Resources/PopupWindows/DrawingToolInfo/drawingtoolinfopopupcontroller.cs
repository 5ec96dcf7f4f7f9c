/*
 * Shows one floating info window beside the mouse pointer while a drawing tool works on a shape or
 * area, and closes it again. Every Show overload shares the two static fields: it calls Close
 * first, builds a new DrawingToolInfoPopup owned by the main window with the caller's view model
 * as DataContext, and places it through SetWindowPosition. Cursor positions start in device pixels
 * and are turned into device-independent units through the main window's composition target before
 * Top and Left are set.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Phx.Components.UI.RasterViews.ViewModels.RasterShape;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.Drawing;
using Forms = System.Windows.Forms;
using Point = System.Windows.Point;

namespace Phx.Components.UI.RasterViews.Common.Resources.PopupWindows.DrawingToolInfo;

public static class DrawingToolInfoPopupController
{
    #region Static Fields

    /// <summary>
    /// Popup instance shared by all Show overloads. Close hides and closes it but keeps the
    /// reference, so IsOpen checks Visibility rather than testing for null.
    /// </summary>
    private static DrawingToolInfoPopup? drawingToolInfoPopup;
    /// <summary>
    /// A new one is created on each Show and held so Close can call its Cleanup. The popup's
    /// DataContext is the caller's view model, not this one.
    /// </summary>
    private static DrawingToolInfoViewModel? drawingToolInfoViewModel;

    #endregion

    #region Static Properties

    /// <summary>
    /// Windows Forms reports the cursor in physical screen pixels. The values are copied into a WPF
    /// Point so they can be transformed to device-independent units.
    /// </summary>
    public static Point GetMousePositionWindowsForms()
    {
        var point = Forms.Control.MousePosition;
        return new Point(point.X, point.Y);
    }

    #endregion

    #region Static Methods

    public static void Show(IDrawingNdAreaBaseViewModel viewModelBase)
    {
        Close();

        if (Application.Current.MainWindow != null)
        {
            // EnsureHandle creates the main window's Win32 handle if it does not exist yet, so
            // HwndSource.FromHwnd can find the source that carries the DPI transform.
            var mainHwnd = new WindowInteropHelper(Application.Current.MainWindow).EnsureHandle();
            var source = HwndSource.FromHwnd(mainHwnd);

            if (source?.CompositionTarget != null)
            {
                // TransformFromDevice divides by the display scale. At 150 percent, a cursor at
                // (600, 450) pixels becomes (400, 300) units.
                var mousePosition = source.CompositionTarget.TransformFromDevice.Transform(
                    GetMousePositionWindowsForms());

                drawingToolInfoViewModel = new DrawingToolInfoViewModel();

                drawingToolInfoPopup = new DrawingToolInfoPopup
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = viewModelBase,
                };

                SetWindowPosition(mousePosition);
            }

            drawingToolInfoPopup?.Show();
        }
    }

    public static void Show(SingleShapeViewModel viewModelBase)
    {
        Close();

        if (Application.Current.MainWindow != null)
        {
            var mainHwnd = new WindowInteropHelper(Application.Current.MainWindow).EnsureHandle();
            var source = HwndSource.FromHwnd(mainHwnd);

            if (source?.CompositionTarget != null)
            {
                var mousePosition = source.CompositionTarget.TransformFromDevice.Transform(
                    GetMousePositionWindowsForms());

                drawingToolInfoViewModel = new DrawingToolInfoViewModel();

                drawingToolInfoPopup = new DrawingToolInfoPopup
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = viewModelBase,
                };

                SetWindowPosition(mousePosition);
            }

            drawingToolInfoPopup?.Show();
        }
    }

    public static void Show(RasterShapeViewModel viewModelBase)
    {
        Close();

        if (Application.Current.MainWindow != null)
        {
            // Unlike the other overloads, the window is shown first. SetWindowToMousePosition then
            // reads the cursor again and positions it.
            drawingToolInfoViewModel = new DrawingToolInfoViewModel();

            drawingToolInfoPopup = new DrawingToolInfoPopup
            {
                Owner = Application.Current.MainWindow,
                DataContext = viewModelBase,
            };

            drawingToolInfoPopup?.Show();

            SetWindowToMousePosition();
        }
    }

    /// <summary>
    /// Moves an existing popup next to the current cursor. It does nothing when there is no main
    /// window, no composition target or no popup.
    /// </summary>
    public static void SetWindowToMousePosition()
    {
        if (Application.Current.MainWindow != null)
        {
            var mainHwnd = new WindowInteropHelper(Application.Current.MainWindow).EnsureHandle();
            var source = HwndSource.FromHwnd(mainHwnd);

            if (source?.CompositionTarget is null)
            {
                return;
            }

            var mousePosition = source.CompositionTarget.TransformFromDevice.Transform(
                GetMousePositionWindowsForms());

            SetWindowPosition(mousePosition);
        }
    }

    /// <summary>
    /// Binds to the element's DataContext. PointToScreen returns device pixels, and these are
    /// converted through TransformFromDevice when a composition target exists.
    /// </summary>
    public static void Show(FrameworkElement frameworkElement)
    {
        Close();

        if (Application.Current.MainWindow != null)
        {
            var mousePosition = Application.Current.MainWindow
                .PointToScreen(Mouse.GetPosition(Application.Current.MainWindow));
            var target = PresentationSource.FromVisual(Application.Current.MainWindow)?.CompositionTarget;
            if (target != null)
            {
                mousePosition = target.TransformFromDevice.Transform(mousePosition);
            }

            drawingToolInfoViewModel = new DrawingToolInfoViewModel();

            drawingToolInfoPopup = new DrawingToolInfoPopup
            {
                Owner = Application.Current.MainWindow,
                DataContext = frameworkElement.DataContext,
            };

            SetWindowPosition(mousePosition);
        }

        drawingToolInfoPopup?.Show();
    }

    /// <summary>
    /// False before any popup was created and after Close, because Close sets Visibility to Hidden
    /// before closing the window.
    /// </summary>
    public static bool IsOpen => drawingToolInfoPopup != null
                                 && drawingToolInfoPopup.Visibility == Visibility.Visible;

    public static void Close()
    {
        if (drawingToolInfoPopup == null)
        {
            return;
        }

        drawingToolInfoPopup.Visibility = Visibility.Hidden;
        drawingToolInfoViewModel?.Cleanup();
        drawingToolInfoPopup.Close();
    }

    public static void SetWindowPosition(Point mousePosition)
    {
        if (drawingToolInfoPopup == null)
        {
            return;
        }

        // Places the popup up and to the right of the cursor. A cursor at (400, 300) puts the
        // top-left corner at Left 430 and Top 270.
        drawingToolInfoPopup.Top = mousePosition.Y - 30;
        drawingToolInfoPopup.Left = mousePosition.X + 30;
    }

    #endregion
}
