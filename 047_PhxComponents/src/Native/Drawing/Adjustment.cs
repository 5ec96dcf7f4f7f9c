/*
 * Where a line's thickness sits for IDrawing2Line.ThicknessAdjustment. CenteredOutward has the
 * same value as Centered (0), so the two compare equal.
 */
namespace Phx.Components.Native.Drawing;

public enum Adjustment
{
   Centered = 0,
   Inward = 1,
   Outward = 2,
   CenteredInward = 3,
   CenteredOutward = Centered
}
