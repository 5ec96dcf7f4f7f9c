namespace Phx.Components.Native.Drawing;

/// <summary>
/// Tool that moves a shape with its grasper.
/// </summary>
public interface IDrawing2MoveShape : IDrawing2
{
}
