using System.Runtime.InteropServices;

namespace Phx.Components.Native.Drawing;

/// <summary>
/// Delete-rows tool: two graspers mark the first and last row to delete (the row twin of IDrawing2DeleteNeedles).
/// </summary>
[Guid("A6CD2842-0C7E-4F0F-8EA4-129ED7B309B6")]
public interface IDrawing2DeleteRows : IDrawing2
{
}
