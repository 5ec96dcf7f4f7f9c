/*
 * Refreshes the hover information of a development fabric view on demand. The last mouse position
 * is turned into device pixels and the native view is asked which knitting element lies there. The
 * result is stored on the test view model, and then the mouse-over state, the stitch highlight and
 * the cursor are refreshed.
 */
using System.Windows;
using Phx.Components.UI.FabricView.ViewModels.Modules;

namespace Phx.Components.UI.FabricView.ViewModels.Modules
{
    public class DevelopmentMouseHandler : MouseHandler
    {
        public DevelopmentMouseHandler(TestFabricViewViewModel testFabricViewViewModel) : base(testFabricViewViewModel)
        {
            
        }

        public void InvalidToolTip()
        {
            if (this.FabricViewViewModel is TestFabricViewViewModel testFabricViewViewModel)
            {
                Point mousePosition = this.lastMousePosition;
                Point pixelPosition = this.FabricViewViewModel.DirectXWrapper.TransformDIUToPixels(mousePosition);
                // The int casts truncate toward zero, so a pixel position of 10.9 queries pixel
                // 10.
                testFabricViewViewModel.KnittingElementInfo =
                    this.FabricViewViewModel.FabricViewCpp.GetKeAtPixelPosition((int)pixelPosition.X, (int)pixelPosition.Y);
                testFabricViewViewModel.UpdateMouseOverState();
                testFabricViewViewModel.FabricViewCpp.ResetHighlightStitch();
                testFabricViewViewModel.DirectXWrapper.InvalidateCursor();
            }
        }
    }
}
