/*
 * Provides a numeric up/down field that keeps three nullable doubles apart: Value is the committed
 * result, InternalValue is what is being typed or stepped, and lastValidValue is what Escape and
 * empty input fall back to. OnApplyTemplate finds the text box and two repeat buttons by name and
 * copies step size, decimal places, limits, empty-value permission, default text and validator
 * onto the text box as TextBoxBehavior attached properties. Arrow keys, the mouse wheel, the
 * buttons and the two routed commands all call ChangeValueByStepSize, which checks the stepped
 * text against a validator and then commits through OnPreviewLostKeyboardFocus. Typed text reaches
 * InternalValue on each change and becomes Value on focus loss or Enter, or on every keystroke
 * when ShouldDirectApplyValue is set. Change callbacks for limits, decimal places, step size and
 * Value end in ValidateOnValueChanged, which copies Value into the working fields only after both
 * limits have been changed or a validator exists.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

using Phx.Components.UI.BasicControls.Behavior;
using Phx.Components.UI.BasicControls.Helpers.Attached;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;

namespace Phx.Components.UI.BasicControls.Controls
{
    /// <summary>
    /// Implements the number control
    /// </summary>
    [TemplatePart(Name = ButtonDownName, Type = typeof(RepeatButton))]
    [TemplatePart(Name = ButtonUpName, Type = typeof(RepeatButton))]
    [TemplatePart(Name = TextBoxName, Type = typeof(TextBox))]
    public class NumberControl : Control
    {
        /// <summary>
        /// Identifies the <see cref="CanBeNull"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanBeNullProperty;

        /// <summary>
        /// Identifies the <see cref="Culture"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CultureProperty;

        /// <summary>
        /// Identifies the <see cref="DecimalPlaces"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DecimalPlacesProperty;

        /// <summary>
        /// Identifies the <see cref="HideTextBlock"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HideTextBlockProperty;

        /// <summary>
        /// Identifies the <see cref="DefaultValue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultValueProperty;

        /// <summary>
        /// Identifies the <see cref="DirectValue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DirectValueProperty;

        /// <summary>
        /// Identifies the <see cref="IsMaximumReached"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsMaximumReachedProperty;

        /// <summary>
        /// Identifies the <see cref="IsMinimumReached"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsMinimumReachedProperty;

        /// <summary>
        /// Identifies the <see cref="Maximum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty;

        /// <summary>
        /// Identifies the <see cref="Minimum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty;

        /// <summary>
        /// Identifies the <see cref="ShouldDirectApplyValue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShouldDirectApplyValueProperty;

        /// <summary>
        /// Identifies the <see cref="IsUndoEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsUndoEnabledProperty;

        /// <summary>
        /// Identifies the <see cref="StepSize"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StepSizeProperty;

        /// <summary>
        /// Identifies the <see cref="Validation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValidationProperty;

        /// <summary>
        /// Identifies the <see cref="Value"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty;

        /// <summary>
        /// Identifies the <see cref="ValueString"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueStringProperty;

        /// <summary>
        /// Command to decrease the value.
        /// </summary>
        public static RoutedCommand DecreaseCommand { get; } = new RoutedCommand("IncreaseCommand", typeof(NumberControl));

        /// <summary>
        /// Command to increase the value.
        /// </summary>
        public static RoutedCommand IncreaseCommand { get; } = new RoutedCommand("IncreaseCommand", typeof(NumberControl));

        /// <summary>
        /// Consts
        /// </summary>
        private const string ButtonDownName = "PART_ButtonDown";
        private const string ButtonUpName = "PART_ButtonUp";
        /// <summary>
        /// With no decimal places, values are formatted and limits are rounded to whole numbers
        /// until DecimalPlaces is changed.
        /// </summary>
        private const int DefaultDecimalPlaces = 0;
        /// <summary>
        /// OnApplyTemplate pushes StepSize to the text box only when it differs from this default,
        /// so the text box otherwise keeps its own step setting.
        /// </summary>
        private const double DefaultStepSize = 1d;
        private const string TextBoxName = "PART_InputField";
        /// <summary>
        /// Replaced on every GetValueString call by the NumberFormat of a clone of Culture, so that
        /// setting NumberDecimalDigits never alters the shared culture object.
        /// </summary>
        private NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
        private RepeatButton buttonDown;
        private RepeatButton buttonUp;
        /// <summary>
        /// Raised by UpdateValueString while it writes Text itself, so OnTextChanged does not parse
        /// the control's own formatted output back into InternalValue.
        /// </summary>
        private bool doIgnoreNextTextChangeEvent;
        /// <summary>
        /// Cleared by OnTextChanged while it stores a parsed value, so UpdateValueString does not
        /// overwrite the text being typed and ValidateOnValueChanged does not select it all.
        /// </summary>
        private bool doTextBoxUpdates = true;
        /// <summary>
        /// Working value behind InternalValue; it may be out of range or not yet accepted by a
        /// validator until a commit copies it into Value.
        /// </summary>
        private double? internalValue = null;
        /// <summary>
        /// Both flags start false because the limits default to NaN. Each becomes true on the first
        /// change of its limit, and both are needed before ValidateOnValueChanged acts without a
        /// validator.
        /// </summary>
        private bool isMaximumSet;
        private bool isMinimumSet;
        /// <summary>
        /// Last accepted value. Escape restores it, a rejected commit reverts to it, and empty text
        /// falls back to it when CanBeNull is false.
        /// </summary>
        private double? lastValidValue = null;
        private TextBox textBox;

        /// <summary>
        /// Runs once for the type: registers every dependency property, binds the two commands and
        /// the Up/Down keys at class level, sets the default style key and hooks mouse-down for
        /// focusing.
        /// </summary>
        static NumberControl()
        {
            CanBeNullProperty = DependencyProperty.Register(
                nameof(CanBeNull),
                typeof(bool),
                typeof(NumberControl),
                new PropertyMetadata(false, OnCanBeNullChanged));

            // The default is read once, when this static constructor runs, so instances that never
            // set Culture all use the culture that was current at that moment.
            CultureProperty = DependencyProperty.Register(
                nameof(Culture),
                typeof(CultureInfo),
                typeof(NumberControl),
                new FrameworkPropertyMetadata(CultureInfo.CurrentCulture, OnCultureChanged));

            // ValidateDecimalPlaces rejects negative counts, so SetValue with a negative number
            // throws instead of storing it.
            DecimalPlacesProperty = DependencyProperty.Register(
                nameof(DecimalPlaces),
                typeof(int),
                typeof(NumberControl),
                new FrameworkPropertyMetadata(DefaultDecimalPlaces, OnDecimalPlacesChanged), ValidateDecimalPlaces);

            HideTextBlockProperty = DependencyProperty.Register(
                nameof(HideTextBlock),
                typeof(bool),
                typeof(NumberControl),
                new PropertyMetadata(false));

            // Used only as display text for the empty text box and as the starting point for
            // stepping when Value is null; it never becomes Value on its own.
            DefaultValueProperty = DependencyProperty.Register(
                nameof(DefaultValue),
                typeof(double?),
                typeof(NumberControl),
                new PropertyMetadata(null, OnDefaultValueChanged));

            // Receives every InternalValue assignment and binds two-way with PropertyChanged by
            // default, so a bound source sees uncommitted typed or stepped values while Value
            // still holds the committed one.
            DirectValueProperty = DependencyProperty.Register(nameof(DirectValue),
                typeof(double?),
                typeof(NumberControl),
                new FrameworkPropertyMetadata(null, OnDirectValue)
                {
                    BindsTwoWayByDefault = true,
                    DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

            IsMaximumReachedProperty = DependencyProperty.Register(
                nameof(IsMaximumReached),
                typeof(bool),
                typeof(NumberControl),
                new FrameworkPropertyMetadata(false));

            IsMinimumReachedProperty = DependencyProperty.Register(
                nameof(IsMinimumReached),
                typeof(bool),
                typeof(NumberControl),
                new FrameworkPropertyMetadata(false));

            // NaN means no upper limit: ValueInRange treats it as open and comparisons against it
            // are false, so IsMaximumReached stays false. CoerceMaximum rounds set values to
            // DecimalPlaces.
            MaximumProperty = DependencyProperty.Register(nameof(Maximum),
                typeof(double),
                typeof(NumberControl),
                new FrameworkPropertyMetadata(double.NaN, OnMaximumChanged, CoerceMaximum));

            // NaN means no lower limit, in the same way as Maximum, and the value is rounded by
            // CoerceMinimum.
            MinimumProperty = DependencyProperty.Register(
                nameof(Minimum),
                typeof(double),
                typeof(NumberControl),
                new FrameworkPropertyMetadata(double.NaN, OnMinimumChanged, CoerceMinimum));

            ShouldDirectApplyValueProperty = DependencyProperty.Register(
                nameof(ShouldDirectApplyValue),
                typeof(bool),
                typeof(NumberControl),
                new PropertyMetadata(false));

            IsUndoEnabledProperty = DependencyProperty.Register(
                nameof(IsUndoEnabled),
                typeof(bool),
                typeof(NumberControl),
                new PropertyMetadata(true));

            // ValidateStepSize rejects zero and negative steps outright, and CoerceStepSize then
            // fits an accepted step to DecimalPlaces.
            StepSizeProperty = DependencyProperty.Register(nameof(StepSize),
                typeof(double),
                typeof(NumberControl),
                new PropertyMetadata(DefaultStepSize, OnStepSizeChanged, CoerceStepSize), ValidateStepSize);

            ValidationProperty = DependencyProperty.Register(
                nameof(Validation), typeof(Validator),
                typeof(NumberControl),
                new PropertyMetadata(null, OnValidationChanged));

            // The committed value. Every change, whether from a binding or from the control, runs
            // OnValueChanged and so ValidateOnValueChanged.
            ValueProperty = DependencyProperty.Register(
                nameof(Value),
                typeof(double?),
                typeof(NumberControl),
                new FrameworkPropertyMetadata(null, OnValueChanged)
                {
                    BindsTwoWayByDefault = true,
                    DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

            // Has no public setter; UpdateValueString writes it only while no template text box
            // exists.
            ValueStringProperty = DependencyProperty.Register(
                nameof(ValueString),
                typeof(string),
                typeof(NumberControl),
                new FrameworkPropertyMetadata());

            // Up and Down pressed anywhere in a NumberControl run the commands, which step the
            // value the same way the buttons and the text box key handler do.
            CommandManager.RegisterClassCommandBinding(typeof(NumberControl), new CommandBinding(IncreaseCommand, OnIncreaseCommand));
            CommandManager.RegisterClassInputBinding(typeof(NumberControl), new InputBinding(IncreaseCommand, new KeyGesture(Key.Up)));
            CommandManager.RegisterClassCommandBinding(typeof(NumberControl), new CommandBinding(DecreaseCommand, OnDecreaseCommand));
            CommandManager.RegisterClassInputBinding(typeof(NumberControl), new InputBinding(DecreaseCommand, new KeyGesture(Key.Down)));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumberControl), new FrameworkPropertyMetadata(typeof(NumberControl)));
            // Registered with handledEventsToo set to true, so a click that a template child
            // already handled still moves focus into the control.
            EventManager.RegisterClassHandler(typeof(NumberControl), MouseDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown), true);
        }

        /// <summary>
        /// Determines the direction to change the value.
        /// </summary>
        public enum ChangeDirection
        {
            /// <summary>
            /// Increases the value.
            /// </summary>
            Increase,

            /// <summary>
            /// Decreases the value.
            /// </summary>
            Decrease,
        }

        #region Public Properties

        /// <summary>
        /// Determines if the user can provide a null value as input.
        /// </summary>
        public bool CanBeNull
        {
            get
            {
                return (bool)GetValue(CanBeNullProperty);
            }

            set
            {
                SetValue(CanBeNullProperty, value);
            }
        }

        /// <summary>
        /// Determines if the value is applied instantly.
        /// </summary>
        public bool ShouldDirectApplyValue
        {
            get
            {
                return (bool)GetValue(ShouldDirectApplyValueProperty);
            }

            set
            {
                SetValue(ShouldDirectApplyValueProperty, value);
            }
        }

        /// <summary>
        /// Determines if undo is enables.
        /// </summary>
        public bool IsUndoEnabled
        {
            get
            {
                return (bool)GetValue(IsUndoEnabledProperty);
            }
            set
            {
                SetValue(IsUndoEnabledProperty, value);
            }
        }

        /// <summary>
        /// Determines if the button is hidden in Control.
        /// </summary>
        public bool HideTextBlock
        {
            get
            {
                return (bool)GetValue(HideTextBlockProperty);
            }

            set
            {
                SetValue(HideTextBlockProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the culture for the number format.
        /// </summary>
        public CultureInfo Culture
        {
            get
            {
                return (CultureInfo)GetValue(CultureProperty);
            }

            set
            {
                SetValue(CultureProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the decimal places to use for internal calculations.
        /// </summary>
        public int DecimalPlaces
        {
            get
            {
                return (int)GetValue(DecimalPlacesProperty);
            }

            set
            {
                SetValue(DecimalPlacesProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the value which is used instead of <see langword="null"/>.
        /// </summary>
        public double? DefaultValue
        {
            get
            {
                return (double?)GetValue(DefaultValueProperty);
            }

            set
            {
                SetValue(DefaultValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the direct value of the control.
        /// </summary>
        /// <remarks>
        /// Used for the bindings only.
        /// </remarks>
        public double? DirectValue
        {
            get
            {
                return (double?)GetValue(DirectValueProperty);
            }
            set
            {
                SetValue(DirectValueProperty, value);
            }
        }

        /// <summary>
        /// Gets the indicator if the value is equal or above <see cref="Maximum"/>
        /// </summary>
        public bool IsMaximumReached
        {
            get
            {
                return (bool)GetValue(IsMaximumReachedProperty);
            }

            // Written only by ValidateValueInRange; while true, ChangeValueByStepSize does not add
            // a step.
            private set
            {
                SetValue(IsMaximumReachedProperty, value);
            }
        }

        /// <summary>
        /// Gets the indicator if the value is equal or below <see cref="Minimum"/>
        /// </summary>
        public bool IsMinimumReached
        {
            get
            {
                return (bool)GetValue(IsMinimumReachedProperty);
            }

            // Written only by ValidateValueInRange; while true, ChangeValueByStepSize does not
            // subtract a step.
            private set
            {
                SetValue(IsMinimumReachedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the upper limit.
        /// </summary>
        public double Maximum
        {
            get
            {
                return (double)GetValue(MaximumProperty);
            }

            set
            {
                SetValue(MaximumProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the lower limit.
        /// </summary>
        public double Minimum
        {
            get
            {
                return (double)GetValue(MinimumProperty);
            }

            set
            {
                SetValue(MinimumProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the step size.
        /// </summary>
        public double StepSize
        {
            get
            {
                return (double)GetValue(StepSizeProperty);
            }

            set
            {
                SetValue(StepSizeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the validation.
        /// </summary>
        public Validator Validation
        {
            get
            {
                return (Validator)GetValue(ValidationProperty);
            }
            set
            {
                SetValue(ValidationProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of the control.
        /// </summary>
        public double? Value
        {
            get
            {
                return (double?)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Gets the value of the control as string.
        /// </summary>
        public string ValueString
        {
            get
            {
                return (string)GetValue(ValueStringProperty);
            }
        }

        /// <summary>
        /// Gets the error state.
        /// </summary>
        public ErrorState ErrorState => this.textBox?.GetValue(TextBoxBehavior.ErrorStateProperty) is ErrorState errorState ? errorState : ErrorState.NoError;

        /// <summary>
        /// Gets or sets the inner value which can contain values which are not allowed.
        /// </summary>
        private double? InternalValue
        {
            get
            {
                return this.internalValue;
            }

            set
            {
                // The field is set first because ValidateValueInRange reads it back through the
                // getter to recompute both reached flags.
                this.internalValue = value;
                // Mirrors every working value out through DirectValue, including values that have
                // not been committed to Value.
                this.DirectValue = value;
                this.ValidateValueInRange();
            }
        }

        #endregion Public Properties

        /// <summary>
        /// Applies the template and connects the template parts.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (this.Template != null)
            {
                // If the template has no text box of this name, every step below that touches the
                // text box is skipped and the control has no field for typing.
                this.textBox = this.Template.FindName(TextBoxName, this) as TextBox;
                if (this.textBox != null)
                {
                    // WeakEventManager subscribes without the text box holding a strong reference
                    // to this control's handlers.
                    WeakEventManager<TextBox, EventArgs>.AddHandler(this.textBox, "LostFocus", this.OnTextBoxLostFocus);
                    WeakEventManager<TextBox, TextChangedEventArgs>.AddHandler(this.textBox, "TextChanged", this.OnTextChanged);
                    WeakEventManager<TextBox, KeyEventArgs>.AddHandler(this.textBox, "PreviewKeyDown", this.OnPreviewKeyDown);
                    WeakEventManager<TextBox, MouseWheelEventArgs>.AddHandler(this.textBox, "MouseWheel", this.OnMouseWheel);
                    WeakEventManager<TextBox, KeyboardFocusChangedEventArgs>.AddHandler(this.textBox, "PreviewLostKeyboardFocus", this.OnPreviewLostKeyboardFocus);

                    // Compared with double.Epsilon rather than with ==, so only a step that really
                    // differs from 1 overrides the text box's own step setting.
                    if (Math.Abs(this.StepSize - DefaultStepSize) > double.Epsilon)
                    {
                        this.textBox.SetValue(TextBoxBehavior.StepSizeProperty, this.StepSize);
                    }

                    // Copies the current settings once; later changes reach the text box through
                    // the property change callbacks, which skip the text box while it is still
                    // null.
                    this.textBox.SetValue(TextBoxBehavior.DecimalPlacesProperty, this.DecimalPlaces);
                    this.textBox.SetValue(TextBoxBehavior.MinimumProperty, this.Minimum);
                    this.textBox.SetValue(TextBoxBehavior.MaximumProperty, this.Maximum);
                    this.textBox.SetValue(TextBoxBehavior.AllowEmptyValueProperty, this.CanBeNull);

                    // The default value is shown as the text box's default text, formatted with
                    // the current Culture and DecimalPlaces.
                    if (this.DefaultValue.HasValue)
                    {
                        this.textBox.SetValue(PhoenixProperties.DefaultTextProperty, GetValueString(this, this.DefaultValue));
                    }

                    if (this.Validation != null)
                    {
                        this.textBox.SetValue(TextBoxBehavior.ValidationProperty, this.Validation);
                    }
                }

                this.buttonUp = this.GetTemplateChild(ButtonUpName) as RepeatButton;
                this.buttonDown = this.GetTemplateChild(ButtonDownName) as RepeatButton;

                // The buttons are wired only when both are found, so a template with just one
                // repeat button gets neither Click nor LostFocus handling.
                if (this.buttonUp != null && this.buttonDown != null)
                {
                    WeakEventManager<RepeatButton, RoutedEventArgs>.AddHandler(this.buttonUp, "Click", this.OnButtonUpClicked);
                    WeakEventManager<RepeatButton, RoutedEventArgs>.AddHandler(this.buttonDown, "Click", this.OnButtonDownClicked);
                    WeakEventManager<RepeatButton, RoutedEventArgs>.AddHandler(this.buttonUp, "LostFocus", this.OnChildLostFocus);
                    WeakEventManager<RepeatButton, RoutedEventArgs>.AddHandler(this.buttonDown, "LostFocus", this.OnChildLostFocus);
                }
            }
        }

        /// <summary>
        /// Set value from <see cref="InternalValue"/>
        /// </summary>
        internal void SetInternalValueToValue()
        {
            // Commits the working value directly, without a validator check and without changing
            // lastValidValue.
            this.Value = this.InternalValue;
        }

        /// <summary>
        /// Focus the textblock.
        /// </summary>
        internal void FocusTextBlock()
        {
            this.textBox?.Focus();
        }

        /// <summary>
        /// Handles PreviewKeyDown.
        /// </summary>
        /// <param name="e">Event Args</param>
        /// <remarks>
        /// Used for the tests.
        /// </remarks>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Routes key presses that reach the control itself through the same
            // Up/Down/Escape/Enter handling as the text box.
            this.OnPreviewKeyDown(this, e);
        }

        /// <summary>
        /// Handles preview lost of keyboard focus
        /// </summary>
        /// <param name="e">Event args</param>
        /// <remarks>
        /// Used for the Tests.
        /// </remarks>
        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnPreviewLostKeyboardFocus(e);

            // Runs the text commit whenever keyboard focus is about to leave any element in the
            // control; the handler does not read its arguments, so nulls are passed.
            this.OnPreviewLostKeyboardFocus(null, null);
        }

        /// <summary>
        /// Overrides the got keyboard focus.
        /// </summary>
        /// <param name="e">Focus changed event args</param>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Passes focus that lands on the control on to its text box, so typing goes into the
            // field; this is skipped when focus is already inside the text box.
            if (this.textBox != null && !this.textBox.IsKeyboardFocusWithin)
            {
                FocusManager.SetFocusedElement(this, this.textBox);
            }

            base.OnGotKeyboardFocus(e);
        }

        /// <summary>
        /// Change the value according to the current <see cref="ChangeDirection"/>
        /// </summary>
        /// <param name="direction"> Increase or decrease the step size. </param>
        protected virtual void ChangeValueByStepSize(ChangeDirection direction)
        {
            // Starts from InternalValue rather than Value, so stepping continues from typed text
            // that has not yet been committed.
            double? valueToChange = this.InternalValue;
            bool isSetToZero = false;
            bool isSetToNotCorrespondingMaximumMinimum = false;
            bool allowValueChange = true;
            double? currentValue = this.Value;

            // When nothing is committed, DefaultValue becomes the starting point. For example,
            // Value null and DefaultValue 5 with step 1 makes Up give 6.
            if (!currentValue.HasValue)
            {
                currentValue = this.DefaultValue;
                if (currentValue.HasValue)
                {
                    valueToChange = this.DefaultValue;
                }
            }

            if (valueToChange is null)
            {
                // A limit that is NaN counts as unset, so an empty control with no limits starts
                // at 0.
                if (ValueInRange(0, this.Minimum, this.Maximum))
                {
                    valueToChange = 0d;
                    // With Minimum 0, the first press from empty lands on 0 in either direction
                    // without taking a step.
                    if (this.Minimum == 0d)
                    {
                        isSetToZero = true;
                    }
                    else if (this.Maximum == 0d)
                    {
                        // With Maximum 0 and Minimum not 0, an empty control goes to 0 on Up
                        // without stepping, while Down still subtracts. For example, Maximum 0,
                        // Minimum NaN and step 1 make Down give -1.
                        isSetToNotCorrespondingMaximumMinimum = true;
                    }
                }
                else
                {
                    // When 0 lies outside the limits, the value jumps to the near edge without
                    // stepping. For example, with Minimum 5 and Maximum 10, Up gives 5 and Down
                    // gives 10.
                    allowValueChange = false;
                    valueToChange = direction == ChangeDirection.Increase ? this.Minimum : this.Maximum;
                }
            }

            if (direction == ChangeDirection.Increase)
            {
                // The reached flags describe the current InternalValue. The step is not clamped,
                // so 9.5 with step 1 and Maximum 10 becomes 10.5, and only the validator below can
                // keep it out.
                if ((!this.IsMaximumReached && !isSetToZero && !isSetToNotCorrespondingMaximumMinimum) && allowValueChange)
                {
                    valueToChange += this.StepSize;
                }
            }

            if (direction == ChangeDirection.Decrease)
            {
                if ((!this.IsMinimumReached && !isSetToZero) && allowValueChange)
                {
                    valueToChange -= this.StepSize;
                }
            }

            // The control's own validator is preferred and checks the formatted step result; when
            // the step is rejected, InternalValue, the text and Value all stay unchanged.
            if (this.Validation != null)
            {
                if (this.Validation.Validate(this.GetValueString(valueToChange)) == ErrorState.NoError)
                {
                    // An accepted step is written as working value and text first; the commit call
                    // then parses that text into Value and lastValidValue.
                    this.InternalValue = valueToChange;
                    this.UpdateValueString();
                    this.OnPreviewLostKeyboardFocus(null, null);
                }
            }
            else
            {
                // Without a control validator, the validator attached to the text box is used. If
                // the text box has none, errorState is null and no step is applied.
                var errorState = (this.textBox.GetValue(TextBoxBehavior.ValidationProperty) as Validator)?.Validate(this.GetValueString(valueToChange));
                if (errorState == ErrorState.NoError)
                {
                    this.InternalValue = valueToChange;
                    this.UpdateValueString();
                    this.OnPreviewLostKeyboardFocus(null, null);
                }
            }
        }

        /// <summary>
        /// A NaN limit counts as open. For example, (0, NaN, 10) is in range, while (0, 5, NaN) is
        /// not because 0 is below 5.
        /// </summary>
        private static bool ValueInRange(double value, double minimum, double maximum)
        {
            return (double.IsNaN(minimum) || value >= minimum) && (double.IsNaN(maximum) || value <= maximum);
        }

        private static object CoerceMaximum(DependencyObject element, object basevalue)
        {
            double value = (double)basevalue;
            NumberControl numberControl = (NumberControl)element;

            // Math.Round rounds midpoints to even by default. With DecimalPlaces 0, a Maximum of
            // 2.5 becomes 2, and 9.96 with one place becomes 10.0. NaN stays NaN, so an unset
            // limit remains unset.
            return Math.Round(value, numberControl.DecimalPlaces);
        }

        private static object CoerceMinimum(DependencyObject element, object basevalue)
        {
            double value = (double)basevalue;
            NumberControl numberControl = (NumberControl)element;

            // Uses the same rounding as Maximum; for example, 0.75 with one decimal place becomes
            // 0.8.
            return Math.Round(value, numberControl.DecimalPlaces);
        }

        private static object CoerceStepSize(DependencyObject element, object basevalue)
        {
            double value = (double)basevalue;
            NumberControl numberControl = (NumberControl)element;
            // A step that rounds up is kept, and a step that rounds down is replaced by the
            // smallest step. With one decimal place, 0.26 becomes 0.3, while 0.24 and 0.04 both
            // become 0.1, so a step never rounds to 0.
            double roundedValue = Math.Round(value, numberControl.DecimalPlaces);
            if (roundedValue < value)
            {
                roundedValue = GetSmallestStepSize(numberControl.DecimalPlaces);
            }

            return roundedValue;
        }

        /// <summary>
        /// Gets the smallest step size.
        /// </summary>
        /// <param name="decimalPlaces">Decimal places</param>
        /// <returns> Returns the smallest step size. </returns>
        private static double GetSmallestStepSize(int decimalPlaces)
        {
            // DecimalPlaces validation already keeps negative counts out, so this guard only
            // matters for other callers.
            if (decimalPlaces < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(decimalPlaces), "Can not be negative.");
            }

            double smallestStepSize = 1d;
            // Divides 1 by ten once per decimal place. For example, 2 places give 0.01 and 0
            // places give 1.
            for (int i = 0; i < decimalPlaces; i++)
            {
                smallestStepSize /= 10d;
            }

            return smallestStepSize;
        }

        private static string GetValueString(NumberControl numberControl, double? inputValue)
        {
            // Also replaces the control's shared numberFormatInfo field, just as the instance
            // overload does.
            numberControl.numberFormatInfo = ((CultureInfo)numberControl.Culture.Clone()).NumberFormat;
            numberControl.numberFormatInfo.NumberDecimalDigits = numberControl.DecimalPlaces;

            // The "f" format uses NumberDecimalDigits. For example, 3.14159 with two places gives
            // "3.14" in en-US and "3,14" in de-DE, and null gives an empty string.
            return inputValue is double value
                ? value.ToString("f", numberControl.numberFormatInfo).ToString(numberControl.Culture)
                : string.Empty;
        }

        private static void OnCanBeNullChanged(DependencyObject element, DependencyPropertyChangedEventArgs eventArgs)
        {
            // Before the template is applied there is no text box, and OnApplyTemplate copies
            // CanBeNull later instead.
            if ((element as NumberControl)?.textBox is TextBox textBox)
            {
                textBox.SetValue(TextBoxBehavior.AllowEmptyValueProperty, eventArgs.NewValue);
            }
        }

        private static void OnCultureChanged(DependencyObject element, DependencyPropertyChangedEventArgs eventArgs)
        {
            (element as NumberControl)?.UpdateValueString();
        }

        private static void OnDecimalPlacesChanged(DependencyObject element, DependencyPropertyChangedEventArgs eventArgs)
        {
            NumberControl numberControl = (NumberControl)element;
            // The step and limits are coerced again before anything else, so they are rounded with
            // the new number of places; a limit whose value changes also runs its own change
            // callback.
            numberControl.CoerceValue(StepSizeProperty);
            numberControl.CoerceValue(MinimumProperty);
            numberControl.CoerceValue(MaximumProperty);
            numberControl.CoerceValue(ValueProperty);

            numberControl.textBox?.SetValue(TextBoxBehavior.DecimalPlacesProperty, eventArgs.NewValue);
            // Revalidates so the shown text is reformatted with the new number of decimal places.
            ValidateOnValueChanged(numberControl);
        }

        private static void OnDecreaseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The class command binding fires only for NumberControl instances, so the cast holds.
            NumberControl numberControl = (NumberControl)sender;
            numberControl.ChangeValueByStepSize(ChangeDirection.Decrease);
        }

        private static void OnDefaultValueChanged(DependencyObject element, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (element is NumberControl numberControl)
            {
                // A null default gives an empty default text, because GetValueString returns
                // string.Empty for null.
                numberControl.textBox?.SetValue(PhoenixProperties.DefaultTextProperty, GetValueString(numberControl, eventArgs.NewValue as double?));
            }
        }

        private static void OnDirectValue(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is NumberControl control)
            {
                var newValue = (double?)e.NewValue;
                control.DirectValue = newValue;
            }
        }

        private static void OnIncreaseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            NumberControl numberControl = (NumberControl)sender;
            numberControl.ChangeValueByStepSize(ChangeDirection.Increase);
        }

        private static void OnMaximumChanged(DependencyObject element, DependencyPropertyChangedEventArgs eventArgs)
        {
            NumberControl numberControl = (NumberControl)element;
            // Value is coerced again and the reached flags are refreshed against the new limit
            // before the text box gets it.
            numberControl.CoerceValue(ValueProperty);
            numberControl.ValidateValueInRange();
            // Marks the upper limit as set; together with isMinimumSet, this lets
            // ValidateOnValueChanged act without a validator.
            numberControl.isMaximumSet = true;

            numberControl.textBox?.SetValue(TextBoxBehavior.MaximumProperty, eventArgs.NewValue);
            ValidateOnValueChanged(numberControl);
        }

        private static void OnMinimumChanged(DependencyObject element, DependencyPropertyChangedEventArgs eventArgs)
        {
            NumberControl numberControl = (NumberControl)element;
            // Maximum is coerced again before Value, then the flags are refreshed and the lower
            // limit is marked as set.
            numberControl.CoerceValue(MaximumProperty);
            numberControl.CoerceValue(ValueProperty);
            numberControl.ValidateValueInRange();
            numberControl.isMinimumSet = true;

            numberControl.textBox?.SetValue(TextBoxBehavior.MinimumProperty, eventArgs.NewValue);
            ValidateOnValueChanged(numberControl);
        }

        private static void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a click while focus is outside the control moves focus in. The event is marked
            // handled when Focus succeeds, and an earlier handled state is kept.
            if (sender is NumberControl numberControl && !numberControl.IsKeyboardFocusWithin)
            {
                e.Handled = numberControl.Focus() || e.Handled;
            }
        }

        private static void OnStepSizeChanged(DependencyObject element, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (element is NumberControl numberControl)
            {
                // The flags are refreshed at once, but the text box copy and the revalidation
                // happen only after the template has supplied a text box.
                numberControl.CoerceValue(ValueProperty);
                numberControl.ValidateValueInRange();

                if (numberControl.textBox != null)
                {
                    numberControl.textBox.SetValue(TextBoxBehavior.StepSizeProperty, eventArgs.NewValue);
                    ValidateOnValueChanged(numberControl);
                }
            }
        }

        private static void OnValidationChanged(DependencyObject element, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (element is NumberControl numberControl)
            {
                // Setting Validation to null changes nothing here, so the limits, decimal places,
                // step and CanBeNull taken from the previous validator remain.
                if (eventArgs.NewValue is Validator validator)
                {
                    var rangeRule = validator.GetRule<RangeRule>();
                    if (rangeRule != null)
                    {
                        // Minimum is assigned before Maximum, and each assignment runs its change
                        // callback, so both set-flags become true and ValidateOnValueChanged
                        // becomes active.
                        numberControl.Minimum = (double)rangeRule.Minimum;
                        numberControl.Maximum = (double)rangeRule.Maximum;
                    }

                    var decimalPlaces = validator.GetRule<DecimalPlacesRule>();
                    if (decimalPlaces != null)
                    {
                        // Applied after the limits, so OnDecimalPlacesChanged coerces the limits
                        // already set from the range rule once more with the new number of places.
                        numberControl.DecimalPlaces = decimalPlaces.DecimalPlaces;
                    }

                    var stepSize = validator.GetRule<StepSizeRule>();
                    if (stepSize != null)
                    {
                        numberControl.StepSize = (double)stepSize.StepSize;
                    }

                    var denyValuesRule = validator.GetRule<DenyValuesRule>();
                    // Empty input is allowed exactly when the validator has no DenyValuesRule,
                    // which replaces any CanBeNull value set before.
                    numberControl.CanBeNull = denyValuesRule == null;
                    numberControl.textBox?.SetValue(TextBoxBehavior.ValidationProperty, validator);
                }
            }
        }

        private static void OnValueChanged(DependencyObject element, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (element is NumberControl numberControl)
            {
                // Every Value change, whether from a binding or from a commit inside the control,
                // goes through the same synchronisation.
                ValidateOnValueChanged(numberControl);
            }
        }

        private static bool ValidateDecimalPlaces(object value)
        {
            return (int)value >= 0;
        }

        private static void ValidateOnValueChanged(NumberControl numberControl)
        {
            // Without a validator and with at least one limit never changed, Value changes stop
            // here and do not reach InternalValue, lastValidValue or the text.
            if (!numberControl.isMinimumSet || !numberControl.isMaximumSet)
            {
                if (numberControl.Validation == null)
                {
                    return;
                }
            }

            // An external Value replaces the working value and becomes the restore point for
            // Escape, discarding any uncommitted typed text.
            numberControl.InternalValue = numberControl.lastValidValue = numberControl.Value;
            numberControl.ValidateValueInRange();
            numberControl.UpdateValueString();
            if (numberControl.IsKeyboardFocusWithin)
            {
                if (numberControl.textBox == null)
                {
                    return;
                }

                if (string.IsNullOrEmpty(numberControl.textBox.Text))
                {
                    return;
                }

                // Selects all text in a focused field so the next keystroke replaces it; this is
                // skipped while the user is typing or when each keystroke is applied directly.
                if (numberControl.doTextBoxUpdates && !numberControl.ShouldDirectApplyValue)
                {
                    numberControl.textBox.SelectAll();
                }
            }
        }

        private static bool ValidateStepSize(object value)
        {
            return (double)value > 0d;
        }

        private string GetValueString(double? valueToString)
        {
            // Clones Culture so that NumberDecimalDigits is set on a copy, and formats with "f" to
            // DecimalPlaces digits; null gives an empty string.
            this.numberFormatInfo = ((CultureInfo)this.Culture.Clone()).NumberFormat;
            this.numberFormatInfo.NumberDecimalDigits = this.DecimalPlaces;

            return valueToString is double value ? value.ToString("f", this.numberFormatInfo) : string.Empty;
        }

        private void OnButtonDownClicked(object sender, RoutedEventArgs e)
        {
            // Marked handled so the button's Click goes no further once it has stepped the value.
            e.Handled = true;
            this.ChangeValueByStepSize(ChangeDirection.Decrease);
        }

        private void OnButtonUpClicked(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            this.ChangeValueByStepSize(ChangeDirection.Increase);
        }

        private void OnChildLostFocus(object sender, RoutedEventArgs e)
        {
            // OnLostFocus is raised only after focus has left the text box, both buttons and the
            // control as a whole, so moving between its own parts does not count as losing focus.
            if (!this.textBox.IsKeyboardFocused && !this.buttonDown.IsKeyboardFocused && !this.buttonUp.IsKeyboardFocused && !this.IsKeyboardFocusWithin)
            {
                this.OnLostFocus(e);
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Up:
                    this.ChangeValueByStepSize(ChangeDirection.Increase);
                    // Marked handled so the text box does not also move its caret for the arrow
                    // key.
                    e.Handled = true;
                    break;

                case Key.Down:
                    this.ChangeValueByStepSize(ChangeDirection.Decrease);
                    e.Handled = true;
                    break;

                case Key.Escape:
                    // Value is assigned first, which runs OnValueChanged, and then InternalValue
                    // is set to the same restore point; text that was never accepted is discarded.
                    this.InternalValue = this.Value = this.lastValidValue;
                    this.UpdateValueString();
                    break;

                case Key.Enter:
                    // Enter commits the typed text without moving focus; like Escape, the key is
                    // not marked handled.
                    this.OnPreviewLostKeyboardFocus(null, null);
                    break;
            }
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Each wheel event moves one step whatever the size of Delta; a Delta of 0 counts as a
            // decrease.
            this.ChangeValueByStepSize(e.Delta > 0 ? ChangeDirection.Increase : ChangeDirection.Decrease);
            e.Handled = true;
        }

        /// <summary>
        /// Commits the typed text. Text that parses as a number becomes Value only if the text
        /// box's validator accepts it; otherwise Value falls back to the last accepted value. With
        /// no validator on the text box, parsed text is accepted as it is. Empty text becomes null
        /// only when CanBeNull is set; otherwise the last accepted value is restored, and nothing
        /// changes if there is none yet.
        /// </summary>
        private void OnPreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs eventArgs)
        {
            // NumberStyles.Number accepts group separators, a sign and a decimal separator in
            // Culture. For example, "1,234.5" parses as 1234.5 in en-US.
            if (double.TryParse(this.textBox.Text, NumberStyles.Number, this.Culture, out double parsed))
            {
                if (this.textBox.GetValue(TextBoxBehavior.ValidationProperty) is Validator validator)
                {
                    // The validator checks the raw typed text, not the parsed number.
                    if (validator.Validate(this.textBox.Text) == ErrorState.NoError)
                    {
                        this.InternalValue = parsed;
                        this.lastValidValue = this.InternalValue;
                    }
                }
                else
                {
                    this.InternalValue = parsed;
                    this.lastValidValue = this.InternalValue;
                }

                // Value always takes lastValidValue, so rejected text reverts to the last accepted
                // value; the text is then reformatted to DecimalPlaces, while the stored value
                // itself is not rounded here.
                this.Value = this.lastValidValue;
                this.InternalValue = this.Value;
                this.UpdateValueString();
            }
            else if (this.CanBeNull && string.IsNullOrEmpty(this.textBox.Text))
            {
                this.lastValidValue = this.InternalValue = this.Value = null;
            }
            else if (!this.CanBeNull && string.IsNullOrEmpty(this.textBox.Text))
            {
                // With no earlier accepted value, empty text stays empty and Value is left
                // unchanged.
                if (this.lastValidValue.HasValue)
                {
                    this.InternalValue = this.Value = this.lastValidValue;
                    this.UpdateValueString();
                }
            }
        }

        private void OnTextBoxLostFocus(object sender, EventArgs e)
        {
            // LostFocus is a routed event, so its arguments are always RoutedEventArgs and the
            // cast holds.
            this.OnChildLostFocus(sender, (RoutedEventArgs)e);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Text written by UpdateValueString is skipped here, so only user edits are parsed
            // back into the working value.
            if (!this.doIgnoreNextTextChangeEvent)
            {
                // Partial input that does not parse yet, such as "-", leaves InternalValue at its
                // previous value.
                if (double.TryParse(this.textBox.Text, NumberStyles.Number, this.Culture, out double result))
                {
                    // Suppresses rewriting the text box while InternalValue changes from the
                    // user's own typing, so the caret and partial formatting stay as typed.
                    this.doTextBoxUpdates = false;
                    this.InternalValue = result;
                    this.doTextBoxUpdates = true;
                }
            }

            // In direct-apply mode, every text change, including the control's own rewrites, is
            // committed at once.
            if (this.ShouldDirectApplyValue)
            {
                this.OnPreviewLostKeyboardFocus(null, null);
            }
        }

        private void UpdateValueString()
        {
            if (this.InternalValue.HasValue)
            {
                double value = this.InternalValue.Value;
                var stringValue = this.GetValueString(value);
                // With no template text box, the formatted value is published through ValueString
                // instead.
                if (this.textBox is null)
                {
                    this.SetValue(ValueStringProperty, stringValue.ToString(this.Culture));
                }
                else
                {
                    // The caret position is saved before the rewrite and put back afterwards, so
                    // reformatting does not move the cursor while the user edits.
                    int oldCaretPosition = this.textBox.CaretIndex;
                    this.doIgnoreNextTextChangeEvent = true;
                    // When called during typing from OnTextChanged, the typed text is left alone,
                    // because doTextBoxUpdates is false.
                    if (this.doTextBoxUpdates)
                    {
                        this.textBox.Text = stringValue.ToString(this.Culture);
                    }

                    this.doIgnoreNextTextChangeEvent = false;
                    if (this.textBox.CaretIndex != oldCaretPosition)
                    {
                        this.textBox.CaretIndex = oldCaretPosition;
                    }
                }
            }
            else
            {
                if (this.textBox != null)
                {
                    // A null working value clears the text box; ValueString is not cleared in this
                    // case.
                    this.textBox.Text = string.Empty;
                }
            }
        }

        private void ValidateValueInRange()
        {
            // Lifted comparisons involving null or a NaN limit are false, so an empty control or
            // an open limit never counts as reached. For example, InternalValue 10 and Maximum 10
            // set IsMaximumReached.
            this.IsMaximumReached = this.InternalValue >= this.Maximum && this.InternalValue.HasValue;
            this.IsMinimumReached = this.InternalValue <= this.Minimum && this.InternalValue.HasValue;
        }
    }
}
