using Phx.Components.Native.Drawing;
using Phx.Components.Native.Terminology;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Drawing.Helper;
using Phx.Components.ViewModelFactory.StaticRepositories.DrawingClickMismatch;
using Phx.Components.ViewModelFactory.StaticRepositories.DrawingNdBarArea;
using Phx.Extensions;
using Phx.Components.ViewModelFactory.StaticRepositories.DrawingNdBarArea;

namespace Phx.Components.ViewModelFactory.Drawing
{
    /// <summary>
    ///     ClickClick drawing area view model.
    /// </summary>
    public class DrawingNdBarAreaClickClickViewModel : DrawingNdBarAreaBaseViewModel<IDrawing2NdBarAreaClickClick>, IDrawingNdBarAreaClickClickViewModel
    {
        /// <summary>
        /// Adds nothing beyond the base view model; every property and behaviour comes from
        /// DrawingNdBarAreaBaseViewModel closed over the click-click drawing interface.
        /// </summary>
        public DrawingNdBarAreaClickClickViewModel(IDrawing2NdBarAreaClickClick drawing) : base(drawing)
        {
        }
    }
}
