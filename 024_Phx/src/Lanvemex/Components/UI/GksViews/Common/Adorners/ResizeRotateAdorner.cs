/*
 * Adorner that hosts a single ResizeRotateControl over a framework element. The element is set as
 * the control's DataContext, so the control's template can bind to it. The control is the
 * adorner's only visual child and is arranged to fill the adorner's whole bounds.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Phx.Components.UI.GksViews.Common.Adorners
{
    public class ResizeRotateAdorner : Adorner
    {
        private readonly ResizeRotateControl control;

        private readonly VisualCollection visuals;

        public ResizeRotateAdorner(FrameworkElement designerItem)
            : base(designerItem)
        {
            this.control = new ResizeRotateControl { DataContext = designerItem };
            this.visuals = new VisualCollection(this) { this.control };
        }

        protected override int VisualChildrenCount => this.visuals.Count;

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // The control gets the full arranged size, starting at the adorner's origin.
            this.control.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override Visual GetVisualChild(int index)
        {
            return this.visuals[index];
        }
    }
}
