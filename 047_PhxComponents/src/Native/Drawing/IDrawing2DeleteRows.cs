namespace Phx.Components.Native.Drawing;

/// <summary>
/// Delete-rows tool: two graspers mark the first and last row to delete (the row twin of IDrawing2DeleteNeedles).
/// </summary>
public interface IDrawing2DeleteRows : IDrawing2
{
}
