namespace Phx.Components.Native.Drawing;

/// <summary>
/// Needle bar area tool that marks its range by two clicks.
/// </summary>
public interface IDrawing2NdBarAreaClickClick : IDrawing2NdBarAreaBase
{
}
