using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using System.Buffers;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Media;

namespace Phx.Components.Data.Vectors
{
    internal partial class KnitVectorCache2 : IKnitVectorCache2
    {

        #region Private static methods

        /// <summary>
        /// Builds a tiled brush for one symbol cell: a transparent background plus at most one
        /// front mark and one rear mark. Modification kinds other than NotSunken and MotivThread add no
        /// mark. The type parameter is not read here.
        /// </summary>
        private static Brush CreateSymbolBrush(SystemModificationKind systemModificationFront, SystemModificationKind systemModificationRear, VectorVariants type, System.Windows.Media.Color symbolColor)
        {
            // The transparent fill keeps the drawing's bounds equal to the background area, so the
            // tile size stays the same whichever marks are present.
            var bgAreaDrawing = new GeometryDrawing(Brushes.Transparent, null, bgAreaGeometry);
            bgAreaDrawing.Freeze();

            var drawingGroup = new DrawingGroup();
            drawingGroup.Children.Add(bgAreaDrawing);

            // Create a solid color brush for the drawings
            var symbolBrush = new System.Windows.Media.SolidColorBrush(symbolColor);

            // Add front modification geometry if applicable
            switch (systemModificationFront)
            {
                // Front marks are added before rear marks, so where the two overlap the rear mark
                // is drawn on top.
                case SystemModificationKind.NotSunken:
                    var frontNotSunkenGeometryLocal = frontNotSunkenGeometry;
                    // Freezing modifies the shared static geometry itself, not a copy. A frozen
                    // Freezable cannot be changed afterwards, and freezing again is a no-op.
                    frontNotSunkenGeometryLocal.Freeze();
                    var FrontNotSunkenDrawing = new GeometryDrawing(symbolBrush, null, frontNotSunkenGeometryLocal);
                    FrontNotSunkenDrawing.Freeze();
                    drawingGroup.Children.Add(FrontNotSunkenDrawing);
                    break;
                case SystemModificationKind.MotivThread:
                    var frontDevoreGeometryLocal = frontDevoreGeometry;
                    frontDevoreGeometryLocal.Freeze();
                    var FrontDevoreDrawing = new GeometryDrawing(symbolBrush, null, frontDevoreGeometryLocal);
                    FrontDevoreDrawing.Freeze();
                    drawingGroup.Children.Add(FrontDevoreDrawing);
                    break;
            }

            // Add rear modification geometry if applicable
            switch (systemModificationRear)
            {
                case SystemModificationKind.NotSunken:
                    var rearNotSunkenGeometryLocal = rearNotSunkenGeometry;
                    rearNotSunkenGeometryLocal.Freeze();
                    var rearNotSunkenDrawing = new GeometryDrawing(symbolBrush, null, rearNotSunkenGeometryLocal);
                    rearNotSunkenDrawing.Freeze();
                    drawingGroup.Children.Add(rearNotSunkenDrawing);
                    break;
                case SystemModificationKind.MotivThread:
                    var rearDevoreGeometryLocal = rearDevoreGeometry;
                    rearDevoreGeometryLocal.Freeze();
                    var rearDevoreDrawing = new GeometryDrawing(symbolBrush, null, rearDevoreGeometryLocal);
                    rearDevoreDrawing.Freeze();
                    drawingGroup.Children.Add(rearDevoreDrawing);
                    break;
            }

            // Finalize the combined drawing group and return it as a brush
            drawingGroup.Freeze();

            // Freezing the whole tree makes the brush immutable and usable from threads other than
            // the one that created it.
            var drawingBrush = new DrawingBrush(drawingGroup);
            // Tile repeats the drawing to fill whatever area the brush paints.
            drawingBrush.TileMode = TileMode.Tile;
            drawingBrush.Freeze();
            return drawingBrush;
        }
        #endregion
    }
}
