using System.Runtime.InteropServices;

namespace Phx.Components.Native.Drawing;

/// <summary>
/// Tool that inserts a module into a module arrangement at its grasper.
/// </summary>
[Guid("E976CDE9-278B-41A7-9E3C-D8993BB0B463")]
public interface IDrawing2InsertModuleInMa : IDrawing2
{
}
