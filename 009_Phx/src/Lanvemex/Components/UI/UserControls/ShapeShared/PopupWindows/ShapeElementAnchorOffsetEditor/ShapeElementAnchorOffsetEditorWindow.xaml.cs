/*
 * Code-behind for the anchor offset editor popup. On its first activation it moves to the point
 * that WindowPositionHelper.FitWindowIntoScreen returns for the cursor position and the window's
 * rendered size. Before that call, the cursor position is converted from device pixels to
 * device-independent units with the main window's composition target. Escape and Enter both close
 * the popup through ShapeElementAnchorOffsetEditorController.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.UserControls.ShapeShared.PopupWindows.ShapeElementAnchorOffsetEditor
{
    public partial class ShapeElementAnchorOffsetEditorWindow : PopupBase
    {
        public ShapeElementAnchorOffsetEditorWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Control.MousePosition gives screen coordinates in physical pixels, which is why the
        /// caller converts them before setting Top and Left.
        /// </summary>
        public static Point GetMousePositionWindowsForms()
        {
            System.Drawing.Point point = System.Windows.Forms.Control.MousePosition;
            return new Point(point.X, point.Y);
        }

        private bool FitWindowToScreenRespectMousePositionInitialize { get; set; }

        protected override void OnActivated(System.EventArgs e)
        {
            /* The window is resized after Parent.Loaded based on its RenderSize.
             * So we have to manually set the window position after Activated/RenderSize based.
             * We should see no flickering/relocating as we should be already within the visible range. */

            if (FitWindowToScreenRespectMousePositionInitialize)
                return;
            // The flag is set before positioning, so later activations, such as the window
            // regaining focus, leave its current position alone.
            FitWindowToScreenRespectMousePositionInitialize = true;

            if (Application.Current.MainWindow != null)
            {
                HwndSource presentationSource =
                    HwndSource.FromHwnd(new WindowInteropHelper(Application.Current.MainWindow).EnsureHandle());

                if (presentationSource?.CompositionTarget != null)
                {
                    // TransformFromDevice maps device pixels to the device-independent units that
                    // Top and Left use.
                    System.Windows.Media.Matrix transformToDevice =
                        presentationSource.CompositionTarget.TransformFromDevice;

                    Point positionFitWindowIntoScreen = WindowPositionHelper.FitWindowIntoScreen(transformToDevice.Transform(GetMousePositionWindowsForms()),
                        RenderSize);

                    Top = positionFitWindowIntoScreen.Y;
                    Left = positionFitWindowIntoScreen.X;
                }
            }

            base.OnActivated(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            switch (e.Key)
            {
                case Key.Escape:
                    ShapeElementAnchorOffsetEditorController.Close();
                    break;

                // Enter and Escape both close the editor the same way; neither key is treated as a
                // separate confirm or cancel.
                case Key.Enter:
                    ShapeElementAnchorOffsetEditorController.Close();
                    break;
            }
        }
    }
}
