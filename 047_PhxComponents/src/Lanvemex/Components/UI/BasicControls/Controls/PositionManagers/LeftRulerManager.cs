using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Phx.Components.UI.BasicControls.Controls.PositionManagers
{
    /// <summary>
    /// Manage the positions of the <see cref="Ruler"/> control on the left side
    /// </summary>
    /// <seealso cref="RulerPositionManager" />
    public class LeftRulerManager : RulerPositionManager
    {
        public LeftRulerManager(Ruler control) : base(control)
        {
        }

        /// <summary>
        /// Gets the size of the ruler.
        /// </summary>
        /// <value>The size of the ruler.</value>
        public override double GetSize()
        {
            // On the left edge the ruler is vertical. Its length is therefore ActualHeight, and
            // its thickness (GetHeight) is ActualWidth.
            return Control.ActualHeight;
        }

        /// <summary>
        /// Gets the height of the ruler.
        /// </summary>
        /// <value>The height of the ruler.</value>
        public override double GetHeight()
        {
            return Control.ActualWidth;
        }

        /// <summary>
        /// Create a major line
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <returns>The new instance of the line</returns>
        public override Line CreateMajorLine(double offset)
        {
            var line = GetBaseLine();
            line.X1 = 0;
            line.Y1 = offset;
            line.X2 = GetHeight();
            line.Y2 = offset;

            return line;
        }

        /// <summary>
        /// Create a minor line
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <returns>The new instance of the line</returns>
        public override Line CreateMinorLine(double offset)
        {
            var height = GetHeight();
            var line = GetBaseLine();

            // The minor tick hangs from the right edge inward by MinorStepRatio of the thickness,
            // and X1 is truncated to int. Example: width 18 and ratio 0.25 give 13.5, so X1 is 13
            // and the tick spans 13 to 18.
            line.X1 = (int)(height * (1 - Control.MinorStepRatio));
            line.Y1 = offset;
            line.X2 = height;
            line.Y2 = offset;

            return line;
        }

        /// <summary>
        /// Creates a new instance a text based on below parameters
        /// </summary>
        /// <param name="value">The value of the text</param>
        /// <param name="offset">The offset.</param>
        /// <returns>
        /// The new instance of the text
        /// </returns>
        public override TextBlock CreateText(double value, double offset)
        {
            // Stacks the formatted number one character per line for vertical reading and drops
            // whitespace characters. "120" becomes "1", "2", "0" on separate lines. TextFormat
            // must yield at least one non-whitespace character, or Aggregate throws.
            var multiline = value.ToString(Control.TextFormat, GetTextCulture()).Select(x => x.ToString(CultureInfo.InvariantCulture))
                                    .Where(x => !String.IsNullOrWhiteSpace(x))
                                    .Aggregate((x, y) => x + Environment.NewLine + y);

            var textBlock = GetTextBlock(multiline);
            // Offset runs along the vertical axis here, so it sets Canvas.Top.
            textBlock.SetValue(Canvas.TopProperty, offset);

            return textBlock;
        }

        /// <summary>
        /// Triggered when [update first step control].
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="stepSize">The step size.</param>
        protected override void OnUpdateFirstStepControl(Canvas control, double stepSize)
        {
            // The first step sits at the top and is exactly one step tall.
            control.VerticalAlignment = VerticalAlignment.Top;
            control.Height = stepSize;
        }

        /// <summary>
        /// Triggered when [update step repeater control].
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="brush">The brush.</param>
        /// <param name="stepSize">The step size.</param>
        protected override void OnUpdateStepRepeaterControl(Rectangle control, VisualBrush brush, double stepSize)
        {
            // Each brush tile is one step tall and the full ruler thickness wide.
            brush.Viewport = new Rect(0, 0, GetHeight(), stepSize);
            // The repeater starts one step down, just after the first step canvas.
            control.Margin = new Thickness(0, stepSize, 0, 0);
        }

        /// <summary>
        /// Update the position of the maker position
        /// </summary>
        /// <param name="marker">The marker object</param>
        /// <param name="position">The mouse position</param>
        /// <returns> 
        /// True if were inside the regions of this ruler otherwise false
        /// </returns>
        protected override bool OnUpdateMakerPosition(Line marker, Point position)
        {
            // Positions exactly on either end count as outside, and the marker is left unchanged.
            if (position.Y <= 0 || position.Y >= GetSize())
                return false;

            marker.X1 = 0;
            marker.Y1 = position.Y;
            marker.X2 = GetHeight();
            marker.Y2 = position.Y;

            return true;
        }
    }
}
