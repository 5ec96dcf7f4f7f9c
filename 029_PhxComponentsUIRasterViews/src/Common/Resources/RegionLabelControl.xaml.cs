/*
 * Places a label on a Canvas relative to a vertically scrolled viewport, and recomputes that
 * placement whenever the offset, zoom, panel size, viewport height or width, or the control's own
 * rendered size changes. Every change path ends in RepositionLabel. It reads the row positions
 * from a RegionLabelViewModel data context, sets Canvas.Top, and sets Canvas.Left as well when
 * right alignment is requested. Zoom and panel size never enter the arithmetic; a change to either
 * only triggers a recompute with the current values. Until the data context is a
 * RegionLabelViewModel, no position is ever set.
 */
using Phx.Components.UI.RasterViews.ViewModels.Additionals;
using System.Windows;

namespace Phx.Components.UI.RasterViews.Common.Resources
{
    using System.Windows.Controls;

    public class RegionLabelControl : ContentControl
    {
        #region dependency properties

        /// <summary>
        /// Defaults to 0.0. Its callback passes the new value straight into RepositionLabel instead
        /// of reading the property back.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register(nameof(VerticalOffset), typeof(double), typeof(RegionLabelControl), new FrameworkPropertyMetadata(0.0, VerticalOffsetPropertyChangedCallback));

        /// <summary>
        /// Defaults to 1.0. The value is not used in the position calculation; it only triggers a
        /// reposition.
        /// </summary>
        public static readonly DependencyProperty ZoomValueProperty = DependencyProperty.Register(nameof(ZoomValue), typeof(double), typeof(RegionLabelControl), new FrameworkPropertyMetadata(1.0, ZoomValuePropertyChangedCallback));

        /// <summary>
        /// Defaults to an empty Size. As with zoom, only the change notification matters, since the
        /// size itself is not read.
        /// </summary>
        public static readonly DependencyProperty PanelSizeProperty = DependencyProperty.Register(nameof(PanelSize), typeof(Size), typeof(RegionLabelControl), new FrameworkPropertyMetadata(new Size(), PatternPanelSizePropertyChangedCallback));

        public static readonly DependencyProperty ViewportHeightProperty = DependencyProperty.Register(nameof(ViewportHeight), typeof(double), typeof(RegionLabelControl), new FrameworkPropertyMetadata(0.0, ViewportHeightPropertyChangedCallback));

        public static readonly DependencyProperty ViewportWidthProperty = DependencyProperty.Register(nameof(ViewportWidth), typeof(double), typeof(RegionLabelControl), new FrameworkPropertyMetadata(0.0, ViewportWidthPropertyChangedCallback));

        #endregion

        #region functions

        private static void PatternPanelSizePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RegionLabelControl regionLabelControl)
            {
                RepositionLabel(regionLabelControl.VerticalOffset, regionLabelControl);
            }
        }

        /// <summary>
        /// The label's bottom edge is placed on the region's start row. For example,
        /// StartRowNumberYPos 500, offset 300 and label height 20 give a viewport position of 200
        /// and a top of 180. Returns without changes when the data context is not a
        /// RegionLabelViewModel.
        /// </summary>
        private static void RepositionLabel(double verticalOffset, RegionLabelControl regionLabelControl)
        {
            if (!(regionLabelControl.DataContext is RegionLabelViewModel regionLabelViewModel))
            {
                return;
            }

            double itemPositionInViewport = regionLabelViewModel.StartRowNumberYPos - verticalOffset;
            double position = itemPositionInViewport - regionLabelControl.RenderSize.Height;
            double startRowNumberYPosNextPattern = regionLabelViewModel.EndRowNumberYPos - verticalOffset;

            // if position of label is out of bounds and pattern is visible in grid, then position label in grid
            if (itemPositionInViewport > regionLabelControl.ViewportHeight && startRowNumberYPosNextPattern < regionLabelControl.ViewportHeight)
            {
                position = regionLabelControl.ViewportHeight - regionLabelControl.RenderSize.Height;
            }

            // Canvas.Top and Canvas.Left are attached properties, so they only take effect when
            // the parent panel is a Canvas.
            Canvas.SetTop(regionLabelControl, position);
            // IsHorizontalAlignmentRight is a plain property, so changing it does not reposition
            // the label by itself. When it is false, Canvas.Left is left as it was.
            if (regionLabelControl.IsHorizontalAlignmentRight)
            {
                Canvas.SetLeft(regionLabelControl, regionLabelControl.ViewportWidth - regionLabelControl.RenderSize.Width);
            }
        }

        private static void VerticalOffsetPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RegionLabelControl regionLabelControl)
            {
                RepositionLabel((double)e.NewValue, regionLabelControl);
            }
        }

        private static void ViewportHeightPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RegionLabelControl regionLabelControl)
            {
                RepositionLabel(regionLabelControl.VerticalOffset, regionLabelControl);
            }
        }

        private static void ViewportWidthPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RegionLabelControl regionLabelControl)
            {
                RepositionLabel(regionLabelControl.VerticalOffset, regionLabelControl);
            }
        }

        private static void ZoomValuePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RegionLabelControl regionLabelControl)
            {
                RepositionLabel(regionLabelControl.VerticalOffset, regionLabelControl);
            }
        }

        /// <summary>
        /// RenderSize feeds both the top and left calculations. The label is therefore placed again
        /// after layout gives it a new size, once the base handling has run.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            RepositionLabel(this.VerticalOffset, this);
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the horizontal alignment of the control.
        /// </summary>
        public bool IsHorizontalAlignmentRight { get; set; }

        /// <summary>
        /// Setting this only triggers a reposition through its change callback.
        /// </summary>
        public Size PanelSize
        {
            get => (Size)this.GetValue(PanelSizeProperty);

            set => this.SetValue(PanelSizeProperty, value);
        }

        /// <summary>
        /// Gets or sets the vertical offset.
        /// </summary>
        public double VerticalOffset
        {
            get => (double)this.GetValue(VerticalOffsetProperty);

            set => this.SetValue(VerticalOffsetProperty, value);
        }

        /// <summary>
        /// Serves as the bottom bound for clamping in RepositionLabel; a change re-runs placement.
        /// </summary>
        public double ViewportHeight
        {
            get => (double)this.GetValue(ViewportHeightProperty);

            set => this.SetValue(ViewportHeightProperty, value);
        }

        /// <summary>
        /// Used only when right alignment is on, to put the label's right edge at the viewport's
        /// right edge.
        /// </summary>
        public double ViewportWidth
        {
            get => (double)this.GetValue(ViewportWidthProperty);

            set => this.SetValue(ViewportWidthProperty, value);
        }

        /// <summary>
        /// Setting this only triggers a reposition.
        /// </summary>
        public double ZoomValue
        {
            get => (double)this.GetValue(ZoomValueProperty);

            set => this.SetValue(ZoomValueProperty, value);
        }

        #endregion
    }
}
