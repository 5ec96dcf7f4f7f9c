/*
 * Draws a linear scale along the top or left edge of a templated control. The scale has evenly
 * spaced major ticks with numeric labels, nine minor ticks between each pair, and an optional
 * marker line that follows the mouse. A change to any drawing property, or a resize, pushes a
 * signal into a subject that exists only while the control is loaded. After 25 ms without new
 * signals, a redraw is queued on the application dispatcher. DrawRuler takes its pixel and value
 * step either from its own calculation, which it publishes through StepProperties, or from
 * SlaveStepProperties; it then fills one tile of ticks that a VisualBrush repeats, and adds
 * labels. Orientation-dependent geometry is delegated to a position manager, which is swapped when
 * Position changes.
 */
using Phx.Components.UI.BasicControls.Controls.PositionManagers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Phx.Components.UI.BasicControls.Controls
{
    /// <summary>
    /// Represents a custom control that displays a ruler (basic step between values aims to increase by one unit)
    /// and the cursor (when properly configured)inside.
    /// </summary>
    [TemplatePart(Name = LabelsControlName, Type = typeof(Canvas))]
    [TemplatePart(Name = StepRepeaterBrushName, Type = typeof(VisualBrush))]
    [TemplatePart(Name = StepRepeaterControlName, Type = typeof(Rectangle))]
    [TemplatePart(Name = FirstMajorStepControlName, Type = typeof(Canvas))]
    [TemplatePart(Name = MarkerName, Type = typeof(Line))]
    public class Ruler : Control, IDisposable
    {
        #region Constants

        /// <summary>
        /// Quiet period for the refresh throttle: a burst of property changes or resize events
        /// closer together than 25 ms yields a single redraw, run 25 ms after the last one.
        /// </summary>
        private readonly TimeSpan refreshDelay = TimeSpan.FromMilliseconds(25);

        private const string MarkerName = "PART_Marker";
        private const string FirstMajorStepControlName = "PART_FirstMajorStepControl";
        private const string StepRepeaterControlName = "PART_StepRepeaterControl";
        private const string StepRepeaterBrushName = "PART_StepRepeaterBrush";
        private const string LabelsControlName = "PART_LabelsControl";
        /// <summary>
        /// Number of minor intervals per major step, so the tile gets lines at 1/10 to 9/10 of the
        /// step. GetMajorStep also multiplies MinPixelSize by it and appends it as the fallback
        /// mantissa.
        /// </summary>
        private const int SubStepNumber = 10;

        #endregion Constants

        #region Fields

        /// <summary>
        /// Set by the first Dispose(bool) call so that later calls do nothing.
        /// </summary>
        private bool disposedValue;

        // Disposable usage to manage subscription
        private System.Reactive.Subjects.Subject<bool> updateSubject;
        /// <summary>
        /// Throttled subscription created in OnRulerLoaded and disposed in UnloadControl; while
        /// updateSubject is null, before Loaded or after Unloaded, RefreshRuler does nothing.
        /// </summary>
        private IDisposable updateSubcription;

        // Ruler manger
        private RulerPositionManager rulerPostionControl;

        // CONTROLS
        private bool isLoadedInternal = false;

        /// <summary>
        /// Template parts resolved in OnApplyTemplate; each stays null when the template has no
        /// element of that name and type.
        /// </summary>
        private Line marker;
        private Canvas firstMajorStepControl;
        private Rectangle stepRepeaterControl;
        private VisualBrush stepRepeaterBrush;
        private Canvas labelsControl;

        #endregion Fields

        #region Properties

        #region MaxValue

        /// <summary>
        /// The NaN default keeps CanDrawMasterMode false, so a ruler that computes its own step
        /// draws nothing until MaxValue is set to a positive number.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register(
                "MaxValue", typeof(double), typeof(Ruler),
            new FrameworkPropertyMetadata(double.NaN, OnChangedRulerUpdate));

        /// <summary>
        /// Gets or sets the value representing the physical range of the ruler.
        /// </summary>
        public double MaxValue
        {
            get => (double)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        #endregion

        #region PositionProperty

        /// <summary>
        /// Changing Position replaces the orientation manager at once; the callback does not itself
        /// queue a redraw.
        /// </summary>
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register(
                "Position", typeof(RulerPosition), typeof(Ruler),
            new FrameworkPropertyMetadata(RulerPosition.Top, OnRulerPositionChanged));

        /// <summary>
        /// Gets or sets the position of the ruler.
        /// </summary>
        public RulerPosition Position
        {
            get => (RulerPosition)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        #endregion

        #region MajorStepValues

        /// <summary>
        /// Candidate mantissas for the major step, tried in sequence order by GetMajorStep; with
        /// the default 1, 2, 5 the steps run through 10, 20, 50, 100 and so on in value units.
        /// </summary>
        public static readonly DependencyProperty MajorStepValuesProperty =
            DependencyProperty.Register(
                "MajorStepValues", typeof(IEnumerable<int>), typeof(Ruler),
                new FrameworkPropertyMetadata(new[] { 1, 2, 5 }, OnChangedRulerUpdate));

        /// <summary>
        /// Gets or sets the sequence of values representing the major step.
        /// <para/>
        /// The values should be between 1 and 9 included.
        /// <para/>
        /// The minor step will be calculated by dividing the step by 10.
        /// </summary>
        public IEnumerable<int> MajorStepValues
        {
            get => (IEnumerable<int>)GetValue(MajorStepValuesProperty);
            set => SetValue(MajorStepValuesProperty, value);
        }

        #endregion

        #region MinPixelSize

        /// <summary>
        /// GetMajorStep requires each major step to cover at least SubStepNumber times this many
        /// pixels, so every minor interval is at least this wide.
        /// </summary>
        public static readonly DependencyProperty MinPixelSizeProperty =
            DependencyProperty.Register(
                "MinPixelSize", typeof(int), typeof(Ruler),
                new FrameworkPropertyMetadata(4, OnChangedRulerUpdate));

        /// <summary>
        /// Gets or sets the minimum pixel size between two major steps.
        /// <para/>
        /// This value will be used to calculate the simplest step size as possible
        /// according to the <see cref="MajorStepValues"/>.
        /// <para/>
        /// The step has to be greater (or equal) to this value
        /// (except when <see cref="MaxValue"/> corresponds to the ruler size).
        /// </summary>
        public int MinPixelSize
        {
            get => (int)GetValue(MinPixelSizeProperty);
            set => SetValue(MinPixelSizeProperty, value);
        }

        #endregion

        #region ValueStepTransformProperty

        /// <summary>
        /// Applied only to the value step used for labels, after StepProperties has been written,
        /// so the published step stays untransformed and tick spacing is unaffected.
        /// </summary>
        public static readonly DependencyProperty ValueStepTransformProperty =
            DependencyProperty.Register(
                "ValueStepTransform", typeof(Func<double, double>), typeof(Ruler),
                new FrameworkPropertyMetadata(null, OnChangedRulerUpdate));

        /// <summary>
        /// Set a funct to display other value that current value
        /// </summary>
        public Func<double, double> ValueStepTransform
        {
            get => (Func<double, double>)GetValue(ValueStepTransformProperty);
            set => SetValue(ValueStepTransformProperty, value);
        }

        #endregion

        #region MarkerControlReferenceProperty

        /// <summary>
        /// Each change detaches OnExternalMouseMouve from the old element and attaches it to the
        /// new one, whether or not the ruler is loaded.
        /// </summary>
        public static readonly DependencyProperty MarkerControlReferenceProperty =
            DependencyProperty.Register(
                "MarkerControlReference", typeof(UIElement), typeof(Ruler),
                new FrameworkPropertyMetadata(null, OnMarkerControlReferenceChanged));

        /// <summary>
        /// The control to check the mouse move event to compute and diplay the marker on the ruler.
        /// </summary>
        public UIElement MarkerControlReference
        {
            get => (UIElement)GetValue(MarkerControlReferenceProperty);
            set => SetValue(MarkerControlReferenceProperty, value);
        }

        #endregion

        #region StepColor

        public static readonly DependencyProperty StepColorProperty =
            DependencyProperty.Register(
                "StepColor", typeof(Brush), typeof(Ruler),
                new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Black), OnChangedRulerUpdate));

        /// <summary>
        /// The color of the major and minor steps.
        /// </summary>
        public Brush StepColor
        {
            get => (Brush)GetValue(StepColorProperty);
            set => SetValue(StepColorProperty, value);
        }

        #endregion

        #region MinorStepRatio

        public static readonly DependencyProperty MinorStepRatioProperty =
           DependencyProperty.Register(
               "MinorStepRatio", typeof(double), typeof(Ruler),
               new FrameworkPropertyMetadata(0.33, OnChangedRulerUpdate));

        /// <summary>
        /// The ratio between the major and the minor step (must be between 0 and 1).
        /// </summary>
        public double MinorStepRatio
        {
            get => (double)GetValue(MinorStepRatioProperty);
            set => SetValue(MinorStepRatioProperty, value);
        }

        #endregion

        #region DisplayZeroLine

        /// <summary>
        /// When true, the major line in the repeated tile sits at offset 0, so a tick appears at
        /// the ruler origin; otherwise it sits one full step in.
        /// </summary>
        public static readonly DependencyProperty DisplayZeroLineProperty =
           DependencyProperty.Register(
               "DisplayZeroLine", typeof(bool), typeof(Ruler),
               new FrameworkPropertyMetadata(false, OnChangedRulerUpdate));

        /// <summary>
        /// The value that indicate whether the step "0" should be displayed.
        /// </summary>
        public bool DisplayZeroLine
        {
            get => (bool)GetValue(DisplayZeroLineProperty);
            set => SetValue(DisplayZeroLineProperty, value);
        }

        #endregion

        #region OffsetProerty

        // Dependency registration

        public static readonly DependencyProperty OffsetProperty =
           DependencyProperty.Register(
               "Offset", typeof(double), typeof(Ruler), new PropertyMetadata(0.0, OnChangedRulerUpdate));

        /// <summary>
        /// The value of the offset. The end value will be equal to the sum of the offset and MaxValue.
        /// </summary>
        public double Offset
        {
            // Added to each label value in DrawRuler; it shifts the numbers, not the tick
            // positions.
            get => (double)GetValue(OffsetProperty);
            set => SetValue(OffsetProperty, value);
        }

        #endregion

        #region StepPropertiesProperty

        /// <summary>
        /// Registered without a change callback, so writing it from GetStepProperties during a draw
        /// does not schedule another refresh. It holds the step this ruler computed itself.
        /// </summary>
        public static readonly DependencyProperty StepPropertiesProperty =
           DependencyProperty.Register(
               "StepProperties", typeof(RulerStepProperties), typeof(Ruler),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public RulerStepProperties StepProperties
        {
            get => (RulerStepProperties)GetValue(StepPropertiesProperty);
            set => SetValue(StepPropertiesProperty, value);
        }

        #endregion

        #region SlaveStepPropertiesProperty

        /// <summary>
        /// When set, the ruler skips its own step computation and uses this pixel size and value,
        /// such as the StepProperties of another Ruler. Its presence alone satisfies
        /// CanDrawSlaveMode, without MaxValue.
        /// </summary>
        public static readonly DependencyProperty SlaveStepPropertiesProperty =
           DependencyProperty.Register(
               "SlaveStepProperties", typeof(RulerStepProperties), typeof(Ruler),
               new FrameworkPropertyMetadata(null, OnChangedRulerUpdate));

        public RulerStepProperties SlaveStepProperties
        {
            get => (RulerStepProperties)GetValue(SlaveStepPropertiesProperty);
            set => SetValue(SlaveStepPropertiesProperty, value);
        }

        #endregion

        #region TextFormatProperty

        // Using a DependencyProperty as the backing store for TextFormat.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TextFormatProperty =
           DependencyProperty.Register(
               "TextFormat", typeof(string), typeof(Ruler),
               new FrameworkPropertyMetadata("N0", OnChangedRulerUpdate));

        /// <summary>
        /// A value that represents the format of the texts
        /// </summary>
        public string TextFormat
        {
            get => (string)GetValue(TextFormatProperty);
            set => SetValue(TextFormatProperty, value);
        }

        #endregion

        #region TextCultureProperty

        public static readonly DependencyProperty TextCultureProperty =
           DependencyProperty.Register(
               "TextCulture", typeof(CultureInfo), typeof(Ruler),
               new FrameworkPropertyMetadata(null, OnChangedRulerUpdate));

        public CultureInfo TextCulture
        {
            get => (CultureInfo)GetValue(TextCultureProperty);
            set => SetValue(TextCultureProperty, value);
        }

        #endregion

        #region TextOverflowProperty

        // Using a DependencyProperty as the backing store for TextOverflow.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TextOverflowProperty =
           DependencyProperty.Register(
               "TextOverflow", typeof(RulerTextOverflow), typeof(Ruler),
               new FrameworkPropertyMetadata(RulerTextOverflow.Visible, OnChangedRulerUpdate));

        /// <summary>
        /// Hidden drops a label when its interval, minus the last minor interval, does not fit
        /// within the ruler; Visible keeps every label whose start lies within it.
        /// </summary>
        public RulerTextOverflow TextOverflow
        {
            get => (RulerTextOverflow)GetValue(TextOverflowProperty);
            set => SetValue(TextOverflowProperty, value);
        }

        #endregion

        #endregion

        #region Event handlers

        #region Constructors

        /// <summary>
        /// Aliased edges keep one-pixel tick lines sharp. The Top manager is created here to match
        /// Position's default, because the property callback does not run for a default value and
        /// every draw needs a manager.
        /// </summary>
        public Ruler()
        {
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
            UpdateRulerPosition(RulerPosition.Top);

            // Subscriptions that need the live control are made in OnRulerLoaded, which
            // UnloadControl re-arms for the next load.
            Loaded += OnRulerLoaded;
        }

        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (Template != null)
            {
                marker = Template.FindName(MarkerName, this) as Line;

                firstMajorStepControl = Template.FindName(FirstMajorStepControlName, this) as Canvas;

                stepRepeaterControl = Template.FindName(StepRepeaterControlName, this) as Rectangle;
                stepRepeaterBrush = Template.FindName(StepRepeaterBrushName, this) as VisualBrush;

                labelsControl = Template.FindName(LabelsControlName, this) as Canvas;
            }
        }

        /// <summary>
        /// Requests a redraw rather than drawing: the signal goes through the throttle, and it is
        /// dropped while the control is not loaded because updateSubject is null.
        /// </summary>
        public void RefreshRuler()
        {
            updateSubject?.OnNext(true);
        }

        /// <summary>
        /// Mouse moves over the ruler itself move the marker, just as moves over
        /// MarkerControlReference do.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            var position = e.GetPosition(this);
            UpdateMarkerPosition(position);
        }

        #region ChangedValues

        private static void OnRulerPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((d as Ruler) is Ruler ruler && e.NewValue is RulerPosition position)
            {
                ruler.UpdateRulerPosition(position);
            }
        }

        private static void OnMarkerControlReferenceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((d as Ruler) is not Ruler ruler)
            {
                return;
            }
            ruler.UpdateMarkerControlReference((UIElement)e.OldValue, (UIElement)e.NewValue);
        }

        /// <summary>
        /// Shared callback of the drawing properties; it only requests a throttled refresh.
        /// </summary>
        private static void OnChangedRulerUpdate(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((d as Ruler) is not Ruler ruler)
            {
                return;
            }

            ruler.RefreshRuler();
        }

        #endregion ChangedValues

        private void OnRulerLoaded(object sender, RoutedEventArgs e)
        {
            // Detached here and re-attached by UnloadControl, so this setup runs once per load of
            // the control.
            Loaded -= OnRulerLoaded;

            SizeChanged += OnRulerSizeChanged;
            Unloaded += OnRulerUnloaded;

            // A fresh subject per load, since UnloadControl disposes the previous one.
            updateSubject = new System.Reactive.Subjects.Subject<bool>();

            // Passing the same element as old and new removes any earlier handler before adding
            // one, so the element never carries it twice.
            UpdateMarkerControlReference(MarkerControlReference, MarkerControlReference);

            // Throttle emits off the UI thread, so DrawRuler, which touches visuals, is posted to
            // the application dispatcher.
            updateSubcription = updateSubject.Throttle(refreshDelay).Subscribe(
                _ => Application.Current.Dispatcher.BeginInvoke(() => this.DrawRuler()));
            isLoadedInternal = true;

            // Draws once for the state reached before loading, since signals sent earlier were
            // dropped.
            RefreshRuler();
        }

        private void UnloadControl()
        {
            // If the unmount of the control is called before the loading
            // Then we must stop the instruction (Actually the unmount of the control is called after the initialisation of the component and before the controle is loaded)
            if (!isLoadedInternal)
            {
                return;
            }

            // Re-arms OnRulerLoaded so that a control loaded again after Unloaded rebuilds its
            // subscriptions.
            Loaded += OnRulerLoaded;
            SizeChanged -= OnRulerSizeChanged;
            Unloaded -= OnRulerUnloaded;

            MarkerControlReference?.RemoveHandler(MouseMoveEvent, new MouseEventHandler(OnExternalMouseMouve));

            // Disposing the subscription stops any pending throttled signal; a draw already posted
            // to the dispatcher can still run.
            updateSubcription?.Dispose();
            updateSubject?.Dispose();
            updateSubject = null;

            isLoadedInternal = false;
        }

        private void OnRulerUnloaded(object sender, RoutedEventArgs e)
        {
            UnloadControl();
        }

        /// <summary>
        /// The position is taken relative to the ruler, not the sender, so the marker lines up with
        /// the ruler's scale while the mouse is over another element.
        /// </summary>
        private void OnExternalMouseMouve(object sender, MouseEventArgs e)
        {
            var position = e.GetPosition(this);
            UpdateMarkerPosition(position);
        }

        #region Update control

        /// <summary>
        /// Any value other than Left, including Top, gets the top-edge manager.
        /// </summary>
        private void UpdateRulerPosition(RulerPosition position)
        {
            if (position == RulerPosition.Left)
            {
                rulerPostionControl = new LeftRulerManager(this);
            }
            else
            {
                rulerPostionControl = new TopRulerManager(this);
            }
        }

        private void UpdateMarkerPosition(Point point)
        {
            if (marker == null || rulerPostionControl == null)
            {
                return;
            }

            // The manager places the marker and returns whether it should show; when it returns
            // false the marker is collapsed.
            bool isVisible = rulerPostionControl.UpdateMakerPosition(marker, point);

            marker.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnRulerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RefreshRuler();
        }

        #endregion

        #region Control actions

        /// <summary>
        /// Needs a non-zero size and either a slave step, or a positive MaxValue together with step
        /// candidates.
        /// </summary>
        private bool CanDrawRuler()
        {
            return this.ValidateSize() && (this.CanDrawSlaveMode() || this.CanDrawMasterMode());
        }

        private bool ValidateSize()
        {
            return ActualWidth > 0 && ActualHeight > 0;
        }

        private bool CanDrawSlaveMode()
        {
            return SlaveStepProperties != null;
        }

        private bool CanDrawMasterMode()
        {
            return MajorStepValues != null && !double.IsNaN(MaxValue) && MaxValue > 0;
        }

        private void DrawRuler()
        {
            if (!CanDrawRuler())
            {
                return;
            }

            // majorStep receives the pixel length of one step and textValue the value step,
            // possibly transformed, in the order GetStepProperties returns them.
            var (majorStep, textValue) = this.GetStepProperties();

            // Number of step positions needed to cover the ruler, rounding up: a 500-pixel ruler
            // with 50-pixel steps gives 10, and a 520-pixel ruler gives 11.
            double numberOfStep = Math.Ceiling(this.rulerPostionControl.GetSize() / majorStep);

            double subStep = majorStep / SubStepNumber;
            // Both panels are rebuilt from empty on every draw.
            firstMajorStepControl.Children.Clear();
            labelsControl.Children.Clear();

            // Only one major interval is drawn as real lines, nine minor ticks followed by one
            // major line, and the repeater brush tiles this canvas across the ruler.
            this.GenerateSubSteps(subStep, 0);

            double offsetStepControl = this.DisplayZeroLine ? 0 : majorStep;

            firstMajorStepControl.Children.Add(this.rulerPostionControl.CreateMajorLine(offsetStepControl));

            rulerPostionControl.UpdateFirstStepControl(firstMajorStepControl, majorStep);
            rulerPostionControl.UpdateStepRepeaterControl(stepRepeaterControl, stepRepeaterBrush, majorStep);

            stepRepeaterBrush.Visual = firstMajorStepControl;

            // Draw labels using text blocks
            for (int i = 0; i < numberOfStep; i++)
            {
                double controlPosition = (majorStep * i);

                // Example with 50-pixel steps and 5-pixel minor intervals on a 520-pixel ruler:
                // under Hidden, the label at 500 needs 500 + 50 - 5 = 545 ≤ 520, so it is dropped;
                // under Visible, 500 ≤ 520 keeps it.
                bool hasToPrintText = TextOverflow == RulerTextOverflow.Hidden ?
                    controlPosition + majorStep - subStep <= this.rulerPostionControl.GetSize() : controlPosition <= this.rulerPostionControl.GetSize();

                if (hasToPrintText)
                {
                    // Label numbers count value steps from Offset: with a value step of 100 and
                    // Offset 1000, labels read 1000, 1100, 1200 at pixel positions 0, 50, 100.
                    var labelPosition = i * textValue + Offset;
                    var textBlock = rulerPostionControl.CreateText(labelPosition, controlPosition);

                    labelsControl.Children.Add(textBlock);
                }
            }
        }

        /// <summary>
        /// Returns the pixel length of a major step first and its value second.
        /// </summary>
        private (double majorStep, double majorStepValue) GetStepProperties()
        {
            double pixelSize;
            double majorStep;
            if (this.SlaveStepProperties == null)
            {
                (pixelSize, majorStep) = this.GetMajorStep();

                StepProperties = new RulerStepProperties { PixelSize = pixelSize, Value = majorStep };
            }
            else
            {
                (pixelSize, majorStep) = SlaveStepProperties;
            }

            if (ValueStepTransform != null)
            {
                majorStep = ValueStepTransform(majorStep);
            }

            return (pixelSize, majorStep);
        }

        private (double pixelSize, double majorStep) GetMajorStep()
        {
            var size = rulerPostionControl.GetSize();

            // Calculate the minimum step
            // minStep corresponds to a multiple of MajorStepValues multiplied by 10^n
            var minStepValue = ((MinPixelSize * SubStepNumber) / size) * MaxValue;

            // Splits the minimum step into a mantissa in [1, 10) and a power of ten. For example,
            // MinPixelSize 4, a 500-pixel ruler and MaxValue 1000 give 40 / 500 × 1000 = 80 value
            // units, so powerOfTen is 1 and the mantissa is 8.
            int powerOfTen = (int)Math.Floor(Math.Log10(minStepValue));
            double normalizeMinStepValue = minStepValue / Math.Pow(10, powerOfTen);

            // The first candidate, in sequence order, strictly above the mantissa is chosen, and
            // SubStepNumber is appended as the fallback when no listed value is larger. Continuing
            // the example, 1, 2 and 5 are not above 8, so 10 × 10 = 100 is chosen.
            var majorStepValue = MajorStepValues.Union(new[] { SubStepNumber }).First(x => x > (normalizeMinStepValue)) * Math.Pow(10, powerOfTen);

            // Converts back to pixels: 500 × 100 / 1000 = 50 pixels per major step, so each minor
            // interval is 5 pixels, not below MinPixelSize.
            var pixelSize = size * majorStepValue / MaxValue;

            return (pixelSize, majorStepValue);
        }

        /// <summary>
        /// Minor lines beyond the ruler's length are skipped, which matters when one step is longer
        /// than the whole ruler.
        /// </summary>
        private void GenerateSubSteps(double subPixelSize, double offset)
        {
            for (int i = 1; i < SubStepNumber; i++)
            {
                double position = offset + i * subPixelSize;

                if (position <= this.rulerPostionControl.GetSize())
                {
                    firstMajorStepControl.Children.Add(rulerPostionControl.CreateMinorLine(position));
                }
            }
        }

        private void UpdateMarkerControlReference(UIElement oldElement, UIElement newElement)
        {
            if (oldElement != null)
            {
                oldElement.MouseMove -= OnExternalMouseMouve;
            }

            if (newElement != null)
            {
                newElement.MouseMove += OnExternalMouseMouve;
            }
        }

        #endregion

        #endregion Event handlers

        #region IDisposable Support

        /// <summary>
        /// Only the disposing path releases anything, through UnloadControl, which does nothing if
        /// the control is not currently loaded.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    this.UnloadControl();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }

    /// <summary>
    /// Pixel length and value of one major step, as a Ruler writes to StepProperties or reads from
    /// SlaveStepProperties.
    /// </summary>
    public class RulerStepProperties
    {
        public double PixelSize { get; set; }
        public double Value { get; set; }

        /// <summary>
        /// Lets GetStepProperties unpack an instance straight into a (pixelSize, value) pair.
        /// </summary>
        public void Deconstruct(out double pixelSize, out double value)
        {
            pixelSize = this.PixelSize;
            value = this.Value;
        }
    }
}
