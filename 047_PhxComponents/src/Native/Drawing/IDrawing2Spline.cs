namespace Phx.Components.Native.Drawing;

/// <summary>
/// Spline tool: a curve through its graspers, open or closed, filled or drawn with a dash pattern
/// (Dots, Spaces) and a thickness.
/// </summary>
public interface IDrawing2Spline : IDrawing2
{
   bool                                                      IsFilled                                                     { get; set; }

   bool                                                      IsClosed                                                     { get; set; }

   int                                                       Dots                                                         { get; set; }

   int                                                       Spaces                                                       { get; set; }

   Adjustment                                                ThicknessAdjustment                                          { get; set; }

   int                                                       Thickness                                                    { get; set; }
}
