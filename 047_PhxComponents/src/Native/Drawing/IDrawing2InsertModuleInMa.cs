namespace Phx.Components.Native.Drawing;

/// <summary>
/// Tool that inserts a module into a module arrangement at its grasper.
/// </summary>
public interface IDrawing2InsertModuleInMa : IDrawing2
{
}
