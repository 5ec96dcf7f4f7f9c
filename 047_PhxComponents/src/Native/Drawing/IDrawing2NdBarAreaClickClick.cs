using System.Runtime.InteropServices;

namespace Phx.Components.Native.Drawing;

/// <summary>
/// Needle bar area tool that marks its range by two clicks.
/// </summary>
[Guid("D3ACA93C-32D4-45C3-95E0-C60D386096EE")]
public interface IDrawing2NdBarAreaClickClick : IDrawing2NdBarAreaBase
{
}
