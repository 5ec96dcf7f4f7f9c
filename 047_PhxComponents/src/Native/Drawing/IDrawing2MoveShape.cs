using System.Runtime.InteropServices;

namespace Phx.Components.Native.Drawing;

/// <summary>
/// Tool that moves a shape with its grasper.
/// </summary>
[Guid("EF88CDDD-3DBD-448E-9577-AD220C0906EB")]
public interface IDrawing2MoveShape : IDrawing2
{
}
