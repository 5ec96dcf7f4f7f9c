/*
 * Turns a text box into a checked number field by using attached settings. Setting any limit or
 * the own Validator on a TextBox hooks its TextChanged event once, guarded by a private flag. From
 * then on, every text change or setting change runs Revalidate. Revalidate first runs the own
 * Validator, then a validator rebuilt from the current limits, and writes the first error into
 * ErrorState and HasError.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;

namespace Phx.Components.UI.BasicControls.Behavior
{
    /// <summary>
    /// Attached properties that make a text box a number input: its limits (Minimum, Maximum,
    /// StepSize, DecimalPlaces, AllowEmptyValue) and an own Validation. Each text change is
    /// validated, first by the own Validation, then by the validator built from the limits; the
    /// result is kept in ErrorState and HasError.
    /// </summary>
    public static class TextBoxBehavior
    {
        /// <summary>
        /// Typed as object so any value Convert.ToDecimal accepts can be set; a value it cannot
        /// convert counts as unset.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.RegisterAttached(
            "Minimum", typeof(object), typeof(TextBoxBehavior), new PropertyMetadata(null, OnSettingChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.RegisterAttached(
            "Maximum", typeof(object), typeof(TextBoxBehavior), new PropertyMetadata(null, OnSettingChanged));

        public static readonly DependencyProperty StepSizeProperty = DependencyProperty.RegisterAttached(
            "StepSize", typeof(object), typeof(TextBoxBehavior), new PropertyMetadata(null, OnSettingChanged));

        public static readonly DependencyProperty DecimalPlacesProperty = DependencyProperty.RegisterAttached(
            "DecimalPlaces", typeof(object), typeof(TextBoxBehavior), new PropertyMetadata(null, OnSettingChanged));

        /// <summary>
        /// DenyEmptyValueRule is added only when this is false.
        /// </summary>
        public static readonly DependencyProperty AllowEmptyValueProperty = DependencyProperty.RegisterAttached(
            "AllowEmptyValue", typeof(bool), typeof(TextBoxBehavior), new PropertyMetadata(true, OnSettingChanged));

        public static readonly DependencyProperty ValidationProperty = DependencyProperty.RegisterAttached(
            "Validation", typeof(Validator), typeof(TextBoxBehavior), new PropertyMetadata(null, OnSettingChanged));

        /// <summary>
        /// Has no change callback; only Revalidate writes it, so values set from outside are
        /// overwritten on the next text change.
        /// </summary>
        public static readonly DependencyProperty ErrorStateProperty = DependencyProperty.RegisterAttached(
            "ErrorState", typeof(ErrorState), typeof(TextBoxBehavior), new PropertyMetadata(ErrorState.NoError));

        public static readonly DependencyProperty HasErrorProperty = DependencyProperty.RegisterAttached(
            "HasError", typeof(bool), typeof(TextBoxBehavior), new PropertyMetadata(false));

        /// <summary>
        /// Private per-box flag that keeps the TextChanged handler from being added again each time
        /// another setting changes.
        /// </summary>
        private static readonly DependencyProperty IsAttachedProperty = DependencyProperty.RegisterAttached(
            "IsAttached", typeof(bool), typeof(TextBoxBehavior), new PropertyMetadata(false));

        /// <summary>
        /// The validator that the limits set on the element give: no empty text unless allowed, a
        /// number, within Minimum and Maximum, with at most DecimalPlaces decimals, a multiple of
        /// StepSize.
        /// </summary>
        public static Validator Validation(DependencyObject element)
        {
            // Unlike the Validation attached property, this builds a new validator on every call
            // from the current settings, so a changed limit applies on the next check with nothing
            // cached.
            var validator = new Validator();
            if (!(bool)element.GetValue(AllowEmptyValueProperty))
            {
                validator.AddRule(new DenyEmptyValueRule());
            }

            validator.AddRule(new IsDoubleRule());

            var minimum = ToDecimal(element.GetValue(MinimumProperty));
            var maximum = ToDecimal(element.GetValue(MaximumProperty));
            if (minimum.HasValue || maximum.HasValue)
            {
                // A missing side becomes the decimal extreme; with Minimum 0 and no Maximum, the
                // range is 0 to decimal.MaxValue.
                validator.AddRule(new RangeRule { Minimum = minimum ?? decimal.MinValue, Maximum = maximum ?? decimal.MaxValue });
            }

            var decimalPlaces = ToDecimal(element.GetValue(DecimalPlacesProperty));
            if (decimalPlaces.HasValue)
            {
                // The cast drops the fraction, so a DecimalPlaces of 2.7 gives 2.
                validator.AddRule(new DecimalPlacesRule { DecimalPlaces = (int)decimalPlaces.Value });
            }

            var stepSize = ToDecimal(element.GetValue(StepSizeProperty));
            // A step of zero adds no step rule.
            if (stepSize.HasValue && stepSize.Value != 0)
            {
                validator.AddRule(new StepSizeRule { StepSize = stepSize.Value });
            }

            return validator;
        }

        /// <summary>
        /// Whether the validator accepts the text.
        /// </summary>
        public static bool IsInputValid(Validator validator, string text)
        {
            return validator.Validate(text) == ErrorState.NoError;
        }

        private static decimal? ToDecimal(object value)
        {
            if (value == null)
            {
                return null;
            }

            // For strings, Convert.ToDecimal parses with the current culture.
            try
            {
                return Convert.ToDecimal(value);
            }
            catch (Exception exception) when (exception is FormatException or InvalidCastException or OverflowException)
            {
                // The three conversion failures give null, so a bad setting acts as if it were not
                // set; other exceptions propagate.
                return null;
            }
        }

        private static void OnSettingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Elements that are not TextBoxes keep the values but are never validated.
            if (d is TextBox textBox)
            {
                if (!(bool)textBox.GetValue(IsAttachedProperty))
                {
                    textBox.SetValue(IsAttachedProperty, true);
                    // The handler reads the box from sender, so it captures no state from this
                    // call.
                    textBox.TextChanged += (sender, _) => Revalidate((TextBox)sender);
                }

                // Checks right away, so ErrorState reflects the new setting before any typing.
                Revalidate(textBox);
            }
        }

        private static void Revalidate(TextBox textBox)
        {
            // A missing own Validator counts as no error. An error from it wins, and the limits
            // are checked only when it passes.
            var state = (textBox.GetValue(ValidationProperty) as Validator)?.Validate(textBox.Text) ?? ErrorState.NoError;
            if (state == ErrorState.NoError)
            {
                state = Validation(textBox).Validate(textBox.Text);
            }

            textBox.SetValue(ErrorStateProperty, state);
            textBox.SetValue(HasErrorProperty, state != ErrorState.NoError);
        }
    }
}
