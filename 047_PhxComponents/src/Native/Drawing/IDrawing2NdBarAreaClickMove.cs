namespace Phx.Components.Native.Drawing;

/// <summary>
/// Needle bar area tool that marks its range by click and drag.
/// </summary>
public interface IDrawing2NdBarAreaClickMove : IDrawing2NdBarAreaBase
{
}
