/*
 * An image that paints a fill under its picture and a second brush over it, both across the whole
 * render area. Both brushes are dependency properties flagged AffectsRender, so changing either
 * one redraws the element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Controls
{
    /// <summary>
    /// Image of the grid cells with a brush drawn over the picture (e.g. a state mark) and a
    /// background that keeps the whole cell hit-testable.
    /// </summary>
    public class OverlayImage : Image
    {
        public static readonly DependencyProperty BackgroundProperty =
            Control.BackgroundProperty.AddOwner(typeof(OverlayImage), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty OverlayBrushProperty =
            DependencyProperty.Register(nameof(OverlayBrush), typeof(Brush), typeof(OverlayImage),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        public Brush OverlayBrush
        {
            get { return (Brush)GetValue(OverlayBrushProperty); }
            set { SetValue(OverlayBrushProperty, value); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Both rectangles cover the full RenderSize, not only the part the picture fills. For
            // example, a 40×20 element showing a 20×20 picture gets both brushes over the whole
            // 40×20. The drawing order gives the layers: background, then picture, then overlay. A
            // null brush draws nothing.
            var bounds = new Rect(RenderSize);
            if (Background != null)
                dc.DrawRectangle(Background, null, bounds);

            base.OnRender(dc);

            if (OverlayBrush != null)
                dc.DrawRectangle(OverlayBrush, null, bounds);
        }
    }
}
