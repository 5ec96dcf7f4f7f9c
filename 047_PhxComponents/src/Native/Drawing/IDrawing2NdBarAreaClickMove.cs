using System.Runtime.InteropServices;

namespace Phx.Components.Native.Drawing;

/// <summary>
/// Needle bar area tool that marks its range by click and drag.
/// </summary>
[Guid("F44C0BE1-4426-4453-BABC-C2296A6B625B")]
public interface IDrawing2NdBarAreaClickMove : IDrawing2NdBarAreaBase
{
}
