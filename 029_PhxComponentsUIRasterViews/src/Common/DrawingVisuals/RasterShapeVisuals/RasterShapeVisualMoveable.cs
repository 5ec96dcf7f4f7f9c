/*
 * Base for raster shape visuals that can be dragged. It holds optional contrast-background and
 * crosshair geometries that Draw paints beneath the shape, and a translate transform for
 * subclasses. Subclasses supply the moving-direction setting through the abstract property and
 * decide how a move is applied. Both move methods here end by requesting a redraw, and the
 * absolute move also rebuilds the geometry first.
 */
using System.Windows;
using System.Windows.Media;
using Phx.Components.Business;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models.RasterShapeModels;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.RasterShapeVisuals
{
    public abstract class RasterShapeVisualMoveable
        : RasterShapeVisualBase, IMoveableItem
    {
        internal RasterShapeVisualMoveable(RasterShapeVisualHost visualHostBase,
                                           double zoomValue,
                                           RasterShapePartModel rasterShapePartModel)
            : base(visualHostBase, zoomValue, rasterShapePartModel)
        {
            TranslateTransform = new TranslateTransform(0, 0);
            ContrastBackgroundBrush = Brushes.Red;
        }

        /// <summary>
        /// The contrast geometry and crosshair geometry stay null unless a subclass sets them. Draw
        /// skips each one while it is null.
        /// </summary>
        protected SolidColorBrush ContrastBackgroundBrush { get; set; }
        protected Geometry? ContrastBackgroundGeometry { get; set; }
        protected Geometry? CrossHairDragGeometry { get; set; }
        internal TranslateTransform TranslateTransform { get; set; }

        /// <summary>
        /// Only Both (fixed in both directions) counts as fixed. A fixed single direction still allows moving.
        /// </summary>
        public bool IsMovingFixed => MovingFixedDirectionType == FixedDirectionType.Both;
        public abstract FixedDirectionType MovingFixedDirectionType { get; set; }

        /// <summary>
        /// The newPosition argument isn't used here. The geometry is rebuilt from whatever the
        /// subclass's CreateGeometry reads, then redrawn.
        /// </summary>
        public virtual void MoveAbsoluteTo(Point newPosition)
        {
            CreateGeometry();
            InitiateDrawing();
        }

        /// <summary>
        /// The contrast background goes first, the crosshair next, and the shape last, so the shape
        /// is drawn on top.
        /// </summary>
        public override void Draw(DrawingContext drawingContext, Brush? fillBrush, Pen? pen)
        {
            if (ContrastBackgroundGeometry is not null)
            {
                drawingContext.DrawGeometry(
                    ContrastBackgroundBrush,
                    null,
                    ContrastBackgroundGeometry);
            }

            if (CrossHairDragGeometry is not null)
            {
                drawingContext.DrawGeometry(
                    null,
                    pen,
                    CrossHairDragGeometry);
            }

            base.Draw(drawingContext, fillBrush, pen);
        }

        /// <summary>
        /// Only a redraw happens here. A subclass that needs to shift its content must apply the
        /// offset before calling this, as the contour visual does with its transform.
        /// </summary>
        public virtual void MoveDeltaTo(Point offset)
        {
            InitiateDrawing();
        }
    }
}
