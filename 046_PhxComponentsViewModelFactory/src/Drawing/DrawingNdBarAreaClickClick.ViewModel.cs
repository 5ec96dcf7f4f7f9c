/*
 * Wraps an IDrawing2NdBarAreaClickClick drawing in the generic DrawingNdBarAreaBaseViewModel and
 * adds no members of its own; the constructor passes the drawing straight to the base.
 */
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.Drawing
{
    /// <summary>
    ///     ClickClick drawing area view model.
    /// </summary>
    public class DrawingNdBarAreaClickClickViewModel : DrawingNdBarAreaBaseViewModel<IDrawing2NdBarAreaClickClick>, IDrawingNdBarAreaClickClickViewModel
    {
        public DrawingNdBarAreaClickClickViewModel(IDrawing2NdBarAreaClickClick drawing) : base(drawing)
        {
        }
    }
}
