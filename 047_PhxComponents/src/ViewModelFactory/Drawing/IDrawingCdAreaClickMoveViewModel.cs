using Phx.Components.Native.Drawing;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// The contract of DrawingCdAreaClickMoveViewModel, as its callers use it.
/// </summary>
public interface IDrawingCdAreaClickMoveViewModel : IDrawingCdAreaBaseViewModel<IDrawing2CdAreaClickMove>
{
}
