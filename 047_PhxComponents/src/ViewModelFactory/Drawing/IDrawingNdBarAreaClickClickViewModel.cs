using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// The contract of DrawingNdBarAreaClickClickViewModel, as its callers use it.
/// </summary>
public interface IDrawingNdBarAreaClickClickViewModel : IDrawingNdBarAreaBaseViewModel<IDrawing2NdBarAreaClickClick>
{
}
