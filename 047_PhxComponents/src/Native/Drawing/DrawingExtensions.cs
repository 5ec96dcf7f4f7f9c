/*
 * Classifies a drawing as secondary by testing it against a fixed set of drawing interfaces, as an
 * extension on IDrawing2.
 */
using Phx.Components.Native.Types;

namespace Phx.Components.Native.Drawing
{
    public static class DrawingExtensions
    {
        /// <summary>
        /// Returns true if the instance implements any one of the twelve listed interfaces; an
        /// instance implementing none of them, or null, yields false.
        /// </summary>
        public static bool IsSecondary(this IDrawing2 drawing) =>
            drawing is IDrawing2DeleteNeedles ||
            drawing is IDrawing2DeleteRows ||
            drawing is IDrawing2InsertNeedles ||
            drawing is IDrawing2InsertRows ||
            drawing is IDrawing2Rotate ||
            drawing is IDrawing2RotateSelection ||
            drawing is IDrawing2Scale ||
            drawing is IDrawing2ScaleSelection ||
            drawing is IDrawing2Move ||
            drawing is IDrawing2FillingManual ||
            drawing is IDrawing2MultiCopy ||
            drawing is IDrawing2SuspendInsert;
    }
}
