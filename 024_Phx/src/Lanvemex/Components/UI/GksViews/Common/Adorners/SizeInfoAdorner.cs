/*
 * Adorner that shows a SizeInfoControl over an element and exposes the adorned element and a zoom
 * value as dependency properties. The control's DataContext is the adorner itself, so its template
 * can bind to ResizeableContentElement and Zoom.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Phx.Components.UI.GksViews.Common.Adorners
{
    public class SizeInfoAdorner : Adorner
    {
        public static readonly DependencyProperty ResizeableContentElementProperty =
            DependencyProperty.Register(
                nameof(ResizeableContentElement),
                typeof(UIElement),
                typeof(SizeInfoAdorner),
                new PropertyMetadata(null));

        /// <summary>
        /// Registered under a string name, with a default of 0.0 until the constructor sets it.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty =
            DependencyProperty.Register("Zoom", typeof(double), typeof(SizeInfoAdorner), new PropertyMetadata(0.0));

        private readonly SizeInfoControl infoControl;

        private readonly VisualCollection visuals;

        public UIElement ResizeableContentElement
        {
            get => (UIElement)this.GetValue(ResizeableContentElementProperty);
            set => this.SetValue(ResizeableContentElementProperty, value);
        }

        public double Zoom
        {
            get => (double)this.GetValue(ZoomProperty);
            set => this.SetValue(ZoomProperty, value);
        }

        protected override int VisualChildrenCount => this.visuals.Count;

        public SizeInfoAdorner(UIElement designerItem, double zoom)
            : base(designerItem)
        {
            base.SnapsToDevicePixels = true;
            this.ResizeableContentElement = designerItem;
            this.Zoom = zoom;
            // Unlike the rotate adorners, the DataContext here is the adorner, not the adorned
            // element. The element is reached through ResizeableContentElement.
            this.infoControl = new SizeInfoControl { DataContext = this };
            this.visuals = new VisualCollection(this) { this.infoControl };
        }

        protected override Visual GetVisualChild(int index)
        {
            return this.visuals[index];
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // The control fills the adorner's arranged size, starting at (0,0).
            this.infoControl.Arrange(new Rect(new Point(0, 0), arrangeBounds));
            return arrangeBounds;
        }
    }
}
