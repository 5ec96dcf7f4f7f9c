/*
 * Common base for shape parts drawn as WPF DrawingVisuals. It keeps the zoom, rotation, offset,
 * one reusable pen, the working fill brush and a DrawingVisualState. Any state change, state
 * replacement or zoom change ends in InitiateDrawing. That method restyles the pen and fill from
 * the state flags and renders through the virtual Draw inside RenderOpen, replacing the previous
 * content. Line widths are divided by ZoomValue; with DefaultThickness 1 at zoom 4 the pen is 0.25
 * wide.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals
{
    public abstract class DrawingVisualBase : DrawingVisual
    {
        /// <summary>
        /// Working fill handed to Draw. The restyle method overwrites it by reference, and setting
        /// StandardFillBrush resets it.
        /// </summary>
        private Brush currentFillBrush;
        /// <summary>
        /// Created with the object, so DrawingVisualState is never null; the constructor subscribes
        /// to its event.
        /// </summary>
        private DrawingVisualState drawingVisualState = new DrawingVisualState();
        private Brush standardFillBrush;
        protected Point visualOffsetOfDrawingVisual;
        private double zoomValue;

        /// <summary>
        /// Does not draw. The default isActive false marks the state inactive. The rotation is
        /// stored negated in VisualRotateTransform, which stays null at angle 0.
        /// </summary>
        protected DrawingVisualBase(double zoomValue, double zoomRescalingFactor, Point visualOffsetOfDrawingVisuals, int rotationAngle, bool isActive = false)
        {
            VisualEdgeMode = EdgeMode.Aliased;
            StandardPenBrush = ColorResource.StandardBlack;
            DefaultThickness = 1;
            MouseOverSelectedThickness = 2;
            CurrentPen = new Pen();
            // Assigns the field rather than ZoomValue, so the virtual, drawing ZoomChanged does
            // not run from the constructor.
            this.zoomValue = zoomValue;
            ZoomRescalingFactor = zoomRescalingFactor;
            RotationAngle = rotationAngle;
            if (RotationAngle != 0)
            {
                VisualRotateTransform = new RotateTransform
                {
                    Angle = -RotationAngle
                };
            }
            // Goes through the setter so WPF VisualOffset is set too, unless the offset equals the
            // field's (0,0) default.
            VisualOffsetOfDrawingVisual = visualOffsetOfDrawingVisuals;

            DrawingVisualState.IsInactive = !isActive;
            DrawingVisualState.DrawingStateChanged += DrawingVisualState_DrawingStateChanged;
        }

        internal Pen CurrentPen { get; set; }

        internal double DefaultThickness { get; set; }

        /// <summary>
        /// Replacing the state moves the DrawingStateChanged subscription to the new object and
        /// redraws. DrawingVisualState does not override Equals, so the check compares references.
        /// </summary>
        internal DrawingVisualState DrawingVisualState
        {
            get => drawingVisualState;
            set
            {
                if (drawingVisualState.Equals(value))
                {
                    return;
                }
                drawingVisualState.DrawingStateChanged -= DrawingVisualState_DrawingStateChanged;
                drawingVisualState = value;
                drawingVisualState.DrawingStateChanged += DrawingVisualState_DrawingStateChanged;
                InitiateDrawing();
            }
        }

        internal Geometry Geometry { get; set; }

        internal double MouseOverSelectedThickness { get; set; }

        internal int RotationAngle {get;}

        /// <summary>
        /// A new standard brush also replaces the working fill. A null standard brush means the
        /// shape is unfilled, and restyling then leaves the working fill null.
        /// </summary>
        internal Brush StandardFillBrush
        {
            get => standardFillBrush;
            set
            {
                if (standardFillBrush == value)
                {
                    return;
                }

                standardFillBrush = value;
                currentFillBrush = value;
            }
        }

        internal Brush StandardPenBrush { get; set; }

        internal virtual Point VisualOffsetOfDrawingVisual
        {
            get => visualOffsetOfDrawingVisual;
            set
            {
                if (visualOffsetOfDrawingVisual == value)
                {
                    return;
                }
                visualOffsetOfDrawingVisual = value;
                VisualOffset = value.ToVector();
            }
        }

        internal RotateTransform VisualRotateTransform { get; set; }

        internal double ZoomRescalingFactor { get; set; }

        /// <summary>
        /// Changes under 0.01 are ignored, for example 2.005 against 2. Larger ones call
        /// ZoomChanged, which rebuilds geometry and redraws.
        /// </summary>
        internal double ZoomValue
        {
            get => zoomValue;
            set
            {
                if (Math.Abs(zoomValue - value) < 0.01)
                {
                    return;
                }
                zoomValue = value;
                ZoomChanged();
            }
        }

        public virtual void DrawingVisualState_DrawingStateChanged(object sender, DrawingVisualStateKind drawingVisualStateKind)
        {
            InitiateDrawing();
        }

        /// <summary>
        /// Pen, then fill, then render, so Draw always gets the styles for the current state.
        /// </summary>
        public virtual void InitiateDrawing()
        {
            RestyleVisualStateBasedPen(CurrentPen);
            RestyleVisualStateBasedFillBrush(ref currentFillBrush);
            using (DrawingContext dc = RenderOpen())
            {
                Draw(dc, currentFillBrush, CurrentPen);
            }
        }

        internal virtual void CreateGeometries()
        {
        }

        /// <summary>
        /// The default draws only Geometry and nothing while it is null.
        /// </summary>
        internal virtual void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            if (Geometry == null)
            {
                return;
            }

            drawingContext.DrawGeometry(fillBrush, pen, Geometry);
        }

        internal virtual void InitScreenTip(ScreenTipWithErrorState screenTip)
        {
            screenTip.Header = "Undefined";
            screenTip.Description = string.Empty;
        }

        /// <summary>
        /// The first matching flag wins: mouse-over, drawing echo, target, related, standard.
        /// Target and related turn transparent when there is no standard fill. If no flag is set,
        /// the brush from the previous restyle stays.
        /// </summary>
        internal virtual void RestyleVisualStateBasedFillBrush(ref Brush fillBrush)
        {
            if (fillBrush == null)
            {
                return;
            }

            if (DrawingVisualState.IsMouseOver)
            {
                fillBrush = ColorResource.StandardMouseOverFill;
                return;
            }

            if (DrawingVisualState.IsDrawingEcho)
            {
                fillBrush = ColorResource.DrawingEchoFill;
                return;
            }

            if (DrawingVisualState.IsTarget)
            {
                fillBrush = StandardFillBrush != null ? ColorResource.ActionValidTargetFill : ColorResource.Transparent;
                return;
            }
            if (DrawingVisualState.IsRelated)
            {
                fillBrush = StandardFillBrush != null ? ColorResource.RelatedFill : ColorResource.Transparent;
                return;
            }
            if (DrawingVisualState.IsStandard)
            {
                fillBrush = StandardFillBrush ?? ColorResource.Transparent;
            }
        }

        /// <summary>
        /// Thickness is reset to DefaultThickness / zoom before the checks. Hovering an unfilled
        /// shape, or any target, gets MouseOverSelectedThickness, which is 2 / zoom by default.
        /// Selection and inactivity are not read here.
        /// </summary>
        internal virtual void RestyleVisualStateBasedPen(Pen pen)
        {
            pen.Thickness = DefaultThickness / ZoomValue;
            if (DrawingVisualState.IsMouseOver)
            {
                pen.Brush = ColorResource.StandardMouseOver;
                if (StandardFillBrush== null)
                {
                    pen.Thickness = MouseOverSelectedThickness / ZoomValue;
                }
                return;
            }
            if (DrawingVisualState.IsDrawingEcho)
            {
                pen.Brush = ColorResource.DrawingEchoFill;
                return;
            }
            if (DrawingVisualState.IsTarget)
            {
                pen.Brush = ColorResource.ActionValidTargetBorder;
                pen.Thickness = MouseOverSelectedThickness / ZoomValue;
                return;
            }

            if (DrawingVisualState.IsRelated)
            {
                pen.Brush = ColorResource.Related;
                return;
            }
            pen.Brush = StandardPenBrush;
        }

        /// <summary>
        /// Order: hover plus selected, hover, selected, then target, echo, inactive, related and
        /// standard. Thickness is reset to the default only after the selection cases, so each
        /// earlier return sets its own width. Unfilled shapes get the thicker line as targets and
        /// when related.
        /// </summary>
        internal void RestyleVisualStateBasedPenSelectable(Pen pen)
        {
            if (DrawingVisualState.IsMouseOver && DrawingVisualState.IsSelected)
            {
                pen.Brush = StandardFillBrush != null ? ColorResource.SelectedBorder : ColorResource.MouseOverSelected;
                pen.Thickness = MouseOverSelectedThickness / ZoomValue;
                return;
            }
            if (DrawingVisualState.IsMouseOver)
            {
                if (StandardFillBrush == null)
                {
                    pen.Brush = ColorResource.StandardMouseOver;
                    pen.Thickness = MouseOverSelectedThickness / ZoomValue;
                }
                else
                {
                    pen.Brush = ColorResource.StandardMouseOverPen;
                }
                return;
            }

            if (DrawingVisualState.IsSelected)
            {
                pen.Brush = StandardFillBrush != null ? ColorResource.SelectedBorder : ColorResource.SelectedAlternative;
                pen.Thickness = MouseOverSelectedThickness / ZoomValue;
                return;
            }

            pen.Thickness = DefaultThickness / ZoomValue;

            if (DrawingVisualState.IsTarget)
            {
                pen.Brush = ColorResource.ActionValidTargetFill;
                if (StandardFillBrush == null)
                {
                    pen.Thickness = MouseOverSelectedThickness / ZoomValue;
                }
                return;
            }
            if (DrawingVisualState.IsDrawingEcho)
            {
                pen.Brush = ColorResource.DrawingEchoBorder;
                return;
            }
            if (DrawingVisualState.IsInactive)
            {
                pen.Brush = Brushes.Gray;
                return;
            }

            if (DrawingVisualState.IsRelated)
            {
                pen.Brush = ColorResource.Related;
                if (StandardFillBrush == null)
                {
                    pen.Thickness = MouseOverSelectedThickness / ZoomValue;
                }
                return;
            }
            pen.Brush = StandardPenBrush;
        }

        /// <summary>
        /// Geometry is rebuilt before the redraw because Draw reads it.
        /// </summary>
        internal virtual void ZoomChanged()
        {
            CreateGeometries();
            InitiateDrawing();
        }
    }
}
