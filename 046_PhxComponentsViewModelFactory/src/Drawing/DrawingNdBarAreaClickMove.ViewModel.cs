/*
 * Wraps an IDrawing2NdBarAreaClickMove drawing in the generic DrawingNdBarAreaBaseViewModel and
 * adds no members of its own; the constructor passes the drawing straight to the base.
 */
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.Drawing
{
    /// <summary>
    ///     ClickMove drawing area view model.
    /// </summary>
    public class DrawingNdBarAreaClickMoveViewModel : DrawingNdBarAreaBaseViewModel<IDrawing2NdBarAreaClickMove>, IDrawingNdBarAreaClickMoveViewModel
    {
        public DrawingNdBarAreaClickMoveViewModel(IDrawing2NdBarAreaClickMove drawing) : base(drawing)
        {
        }
    }
}
