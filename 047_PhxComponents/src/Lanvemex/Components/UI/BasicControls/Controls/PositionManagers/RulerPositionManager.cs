using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Phx.Components.UI.BasicControls.Controls.PositionManagers
{
    /// <summary>
    /// Lays out the <see cref="Ruler"/> along one edge: its length and thickness, the major and minor
    /// tick lines, the labels and the mouse marker. The edge-specific parts are left to the derived
    /// managers (<see cref="LeftRulerManager"/>, <see cref="TopRulerManager"/>).
    /// </summary>
    public abstract class RulerPositionManager
    {
        protected RulerPositionManager(Ruler control)
        {
            Control = control;
        }

        /// <summary>
        /// The ruler this manager lays out.
        /// </summary>
        public Ruler Control { get; }

        /// <summary>
        /// The length of the ruler along its edge.
        /// </summary>
        public abstract double GetSize();

        /// <summary>
        /// The thickness of the ruler across its edge.
        /// </summary>
        public abstract double GetHeight();

        public abstract Line CreateMajorLine(double offset);

        public abstract Line CreateMinorLine(double offset);

        public abstract TextBlock CreateText(double value, double offset);

        public void UpdateFirstStepControl(Canvas control, double stepSize) => OnUpdateFirstStepControl(control, stepSize);

        public void UpdateStepRepeaterControl(Rectangle control, VisualBrush brush, double stepSize) => OnUpdateStepRepeaterControl(control, brush, stepSize);

        /// <summary>
        /// Moves the marker to the mouse position; false when the position is outside this ruler.
        /// </summary>
        public bool UpdateMakerPosition(Line marker, Point position) => OnUpdateMakerPosition(marker, position);

        protected abstract void OnUpdateFirstStepControl(Canvas control, double stepSize);

        protected abstract void OnUpdateStepRepeaterControl(Rectangle control, VisualBrush brush, double stepSize);

        protected abstract bool OnUpdateMakerPosition(Line marker, Point position);

        /// <summary>
        /// A one pixel tick line in the ruler's step colour; the caller sets its end points.
        /// </summary>
        protected Line GetBaseLine()
        {
            return new Line
            {
                Stroke = Control.StepColor,
                StrokeThickness = 1,
                SnapsToDevicePixels = true
            };
        }

        /// <summary>
        /// A label in the ruler's step colour; the caller places it.
        /// </summary>
        protected TextBlock GetTextBlock(string text)
        {
            return new TextBlock
            {
                Text = text,
                Foreground = Control.StepColor
            };
        }

        /// <summary>
        /// The culture of the labels: the ruler's TextCulture, else the current culture.
        /// </summary>
        protected CultureInfo GetTextCulture()
        {
            return Control.TextCulture ?? CultureInfo.CurrentCulture;
        }
    }
}
