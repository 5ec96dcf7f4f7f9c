/*
 * Adds only HorizontalStateOffset to IDrawing2, matching FillingSelection_HorizontalStateOffset;
 * the Guid fixes its COM identity.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Native.Drawing;

[Guid("C9A36609-2A71-452F-B3E5-509ABA2ECD77")]
public interface IDrawing2FillingSelection : IDrawing2
{
   int                                                       HorizontalStateOffset                                        { get; set; }
}
