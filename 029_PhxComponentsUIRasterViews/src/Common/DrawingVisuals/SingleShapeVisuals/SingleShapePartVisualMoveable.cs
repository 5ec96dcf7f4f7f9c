/*
 * Adds movement support to shape-part visuals. It provides an optional background geometry that is
 * painted before the shape in a contrast brush (red by default), an optional crosshair outline, a
 * translate transform, and a fixed-direction rule that subclasses supply. MoveAbsoluteTo rebuilds
 * the geometry and redraws it, while MoveDeltaTo only redraws. The stacking order is read from the
 * part model.
 */
using Phx.Components.Business;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape;
using Phx.Extensions.UI;

using System.Windows;
using System.Windows.Media;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals
{
    public abstract class SingleShapePartVisualMoveable : SingleShapePartVisualBase, IMoveableItem, IZIndexed
    {
        /// <summary>
        /// Subclasses decide where this value comes from. IsMovingFixed treats only Both as fully
        /// fixed.
        /// </summary>
        public abstract FixedDirectionType MovingFixedDirectionType { get; set; }

        internal SingleShapePartVisualMoveable(SingleShapeVisualHost singleShapeVisualHost, double zoomValue,
            SingleShapePartModel singleShapePartModel)
            : base(singleShapeVisualHost, zoomValue, singleShapePartModel)
        {
            TranslateTransform = new TranslateTransform(0, 0);
            ContrastBackgroundBrush = Brushes.Red;
        }

        protected SolidColorBrush ContrastBackgroundBrush
        {
            get;
            set;
        }

        protected Geometry ContrastBackgroundGeometry
        {
            get;
            set;
        }

        protected Geometry CrossHairDragGeometry
        {
            get;
            set;
        }

        internal TranslateTransform TranslateTransform
        {
            get;
            set;
        }

        public bool IsMovingFixed
        {
            get { return MovingFixedDirectionType == FixedDirectionType.Both; }
        }

        public virtual void MoveAbsoluteTo(System.Windows.Point newPosition)
        {
            // The geometry is rebuilt before drawing, so any position that a subclass stores
            // before calling this method is picked up.
            CreateGeometry();
            InitiateDrawing();
        }

        /// <summary>
        /// Drawing order sets the layering: the background goes first, then the crosshair as an
        /// unfilled outline in the given pen, and the shape itself last, on top.
        /// </summary>
        public override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            if (ContrastBackgroundGeometry != null)
            {
                drawingContext.DrawGeometry(ContrastBackgroundBrush, null, ContrastBackgroundGeometry);
            }

            if (CrossHairDragGeometry != null)
            {
                drawingContext.DrawGeometry(null, pen, CrossHairDragGeometry);
            }

            base.Draw(drawingContext, fillBrush, pen);
        }

        public virtual void MoveDeltaTo(Point offset)
        {
            // Only InitiateDrawing is called; the geometry is not rebuilt.
            InitiateDrawing();
        }

        public int ZIndex
        {
            get { return SingleShapePartModel.ZIndex; }
        }
    }
}
