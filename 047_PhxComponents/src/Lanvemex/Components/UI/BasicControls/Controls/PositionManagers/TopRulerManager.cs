using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Phx.Components.UI.BasicControls.Controls.PositionManagers
{
    /// <summary>
    /// Manage the positions of the <see cref="Ruler"/> control on the top side
    /// </summary>
    /// <seealso cref="RulerPositionManager" />
    public class TopRulerManager : RulerPositionManager
    {
        public TopRulerManager(Ruler control) : base(control)
        {
        }

        /// <summary>
        /// Gets the size of the ruler.
        /// </summary>
        /// <value>The size of the ruler.</value>
        public override double GetSize()
        {
            // On the top edge the ruler is horizontal. Its length is therefore ActualWidth, and
            // its thickness is ActualHeight.
            return Control.ActualWidth;
        }

        /// <summary>
        /// Gets the height of the ruler.
        /// </summary>
        /// <value>The height of the ruler.</value>
        public override double GetHeight()
        {
            return Control.ActualHeight;
        }

        /// <summary>
        /// Create a major line
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <returns>The new instance of the line</returns>
        public override Line CreateMajorLine(double offset)
        {
            var line = GetBaseLine();
            line.X1 = offset;
            line.Y1 = 0;
            line.X2 = offset;
            line.Y2 = GetHeight();

            return line;
        }

        /// <summary>
        /// Create a minor line
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <returns>The new instance of the line</returns>
        public override Line CreateMinorLine(double offset)
        {
            var line = GetBaseLine();
            line.X1 = offset;
            // The minor tick rises from the bottom edge, and unlike the left ruler it is not
            // truncated. Example: height 18 and ratio 0.25 give Y1 = 13.5, so the tick spans 13.5
            // to 18.
            line.Y1 = GetHeight() * (1 - Control.MinorStepRatio);
            line.X2 = offset;
            line.Y2 = GetHeight();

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
            // The text stays on one line, since it reads horizontally.
            var textBlock = GetTextBlock(value.ToString(Control.TextFormat, GetTextCulture()));
            // The text's left edge is placed at the offset.
            textBlock.SetValue(Canvas.LeftProperty, offset);

            return textBlock;
        }

        /// <summary>
        /// Triggered when [update first step control].
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="stepSize">The step size.</param>
        protected override void OnUpdateFirstStepControl(Canvas control, double stepSize)
        {
            // The first step sits at the left and is exactly one step wide.
            control.HorizontalAlignment = HorizontalAlignment.Left;
            control.Width = stepSize;
        }

        /// <summary>
        /// Triggered when [update step repeater control].
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="brush">The brush.</param>
        /// <param name="stepSize">The step size.</param>
        protected override void OnUpdateStepRepeaterControl(Rectangle control, VisualBrush brush, double stepSize)
        {
            // Each brush tile is one step wide and the full ruler thickness high.
            brush.Viewport = new Rect(0, 0, stepSize, GetHeight());
            // The repeater starts one step to the right, after the first step canvas.
            control.Margin = new Thickness(stepSize, 0, 0, 0);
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
            if (position.X <= 0 || position.X >= GetSize())
                return false;

            marker.X1 = position.X;
            marker.Y1 = 0;
            marker.X2 = position.X;
            marker.Y2 = GetHeight();

            return true;
        }


    }
}
