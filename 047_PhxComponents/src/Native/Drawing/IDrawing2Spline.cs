using System.Runtime.InteropServices;

namespace Phx.Components.Native.Drawing;

/// <summary>
/// Spline tool: a curve through its graspers, open or closed, filled or drawn with a dash pattern
/// (Dots, Spaces) and a thickness.
/// </summary>
[Guid("B32021B6-AAAD-4AA4-AC54-9D0EF05C9A65")]
public interface IDrawing2Spline : IDrawing2
{
   bool                                                      IsFilled                                                     { get; set; }

   bool                                                      IsClosed                                                     { get; set; }

   int                                                       Dots                                                         { get; set; }

   int                                                       Spaces                                                       { get; set; }

   Adjustment                                                ThicknessAdjustment                                          { get; set; }

   int                                                       Thickness                                                    { get; set; }
}
