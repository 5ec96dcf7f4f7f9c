/*
 * Drags a dimension line. Each delta changes the dimension's offset from its start point along a
 * single axis, and the dimension is rebuilt and redrawn immediately. On completion the final
 * offset is written to the dimension's view model.
 */
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Extensions;
using System.Windows;

namespace Phx.Components.UI.GksViews.Common.Actions
{
    internal class MoveDimensionAction : MoveDrawingVisualActionBase<DimensionBase>
    {
        public MoveDimensionAction(SingleShapeVisualHostBase singleShapeVisualHostBase, DimensionBase dimensionBase)
            : base(singleShapeVisualHostBase, dimensionBase)
        {
            DimensionBase = dimensionBase;
        }

        public DimensionBase DimensionBase { get; }

        public override void MoveDelta(Point delta)
        {
            // A horizontal dimension takes only the vertical part of the delta, and any other
            // takes only the horizontal part. For example, delta (5, 3) adds 3 when horizontal and
            // 5 otherwise.
            if(this.DimensionBase.IsHorizontal)
                this.DimensionBase.OffsetToStartPoint += delta.Y;
            else this.DimensionBase.OffsetToStartPoint += delta.X;
            // The geometry is rebuilt from the new offset before drawing, so the redraw shows the
            // moved line.
            this.DrawingVisual.CreateDimension();
            this.DrawingVisual.InitiateDrawing();
        }

        public override void MoveCompleted()
        {
            // For horizontal dimensions the offset is passed through Invert before it reaches the
            // view model. Other dimensions hand it over unchanged.
            var offset = this.DimensionBase.IsHorizontal ? this.DimensionBase.OffsetToStartPoint.Invert() : this.DimensionBase.OffsetToStartPoint;
            this.DimensionBase.DimensionViewModelBase.OffsetToStartPoint = offset;
        }
    }
}
