/*
 * Adds only HorizontalStateOffset to IDrawing2; the Guid attribute fixes its COM identity.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Native.Drawing;

[Guid("9A4A3C4A-C8FA-43B3-BC11-B00D14B1F080")]
public interface IDrawing2DeleteNeedles : IDrawing2
{
   int                                                       HorizontalStateOffset                                        { get; set; }
}
