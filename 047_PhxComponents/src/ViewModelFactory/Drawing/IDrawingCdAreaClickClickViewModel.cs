using Phx.Components.Native.Drawing;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// The contract of DrawingCdAreaClickClickViewModel, as its callers use it.
/// </summary>
public interface IDrawingCdAreaClickClickViewModel : IDrawingCdAreaBaseViewModel<IDrawing2CdAreaClickClick>
{
}
