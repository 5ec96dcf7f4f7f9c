/*
 * Draws a red outline, one unit wide, around its adorned element. The outline is sized from the
 * element's DesiredSize and placed at the adorner's origin.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using JetBrains.Annotations;

namespace Phx.Components.UI.GksViews.Common.Adorners
{
    public class SimpleBorderAdorner : Adorner
    {
        private readonly Pen currentPen;
        private readonly Point zeroPoint;
        private Rect borderRectangle;

        public SimpleBorderAdorner([NotNull] UIElement adornedElement)
            : base(adornedElement)
        {
            this.borderRectangle = new Rect();
            this.zeroPoint = new Point();
            this.currentPen = new Pen(Brushes.Red, 1.0);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // The rectangle field is reused and refreshed on every render. Its size follows the
            // element's DesiredSize from the last measure pass, not its arranged size.
            this.borderRectangle.Size = this.AdornedElement.DesiredSize;
            this.borderRectangle.Location = this.zeroPoint;
            drawingContext.DrawRectangle(
                null,
                this.currentPen,
                this.borderRectangle);
        }
    }
}
