namespace Phx.Components.Native.Drawing;

/// <summary>
/// Control data area tool that marks its range by click and drag.
/// </summary>
public interface IDrawing2CdAreaClickMove : IDrawing2CdAreaBase
{
}
