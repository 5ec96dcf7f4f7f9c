/*
 * Adorner that hosts a single RotateControl over a framework element. The element is set as the
 * control's DataContext, so the control's template can bind to it. The control is the adorner's
 * only visual child and is arranged to fill the adorner's whole bounds.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Phx.Components.UI.GksViews.Common.Adorners
{
    public class RotateAdorner : Adorner
    {
        private readonly RotateControl rotateControl;

        private readonly VisualCollection visuals;

        public RotateAdorner(FrameworkElement designerItem)
            : base(designerItem)
        {
            this.rotateControl = new RotateControl { DataContext = designerItem };
            this.visuals = new VisualCollection(this) { this.rotateControl };
        }

        protected override int VisualChildrenCount => this.visuals.Count;

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // The control gets the full arranged size, starting at the adorner's origin.
            this.rotateControl.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override Visual GetVisualChild(int index)
        {
            return this.visuals[index];
        }
    }
}
