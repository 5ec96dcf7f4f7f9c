/*
 * Requires a number to be an exact multiple of StepSize, after separator normalization; empty or
 * sign-only text passes.
 */
using System;

namespace Phx.Components.UI.BasicControls.Validation.Rules;

public class StepSizeRule : ValidationRule
{
    #region Properties

    public override bool IsNumeric => true;

    public decimal StepSize { get; set; }

    #endregion

    #region MemberFunctions and Methods

    public override ErrorState Validate(string text)
    {
        text = ValidationHelper.ReplaceDotComma(text);

        if (ValidationHelper.IsNumericException(text))
        {
            return ErrorState.NoError;
        }

        // On non-numeric text decimal.Parse throws a FormatException.
        decimal value = Decimal.Parse(text);

        return this.IsValueBetweenSteps(value, StepSize)
            ? ErrorState.NoError
            : ErrorState.ValueBetweenSteppingRange;
    }

    public override bool ValidateInput(string text)
    {
        return ValidationHelper.IsNumericValue(text);
    }

    /// <summary>
    /// Uses the decimal remainder: with a step of 2.5, 7.5 passes, but 7 leaves 2 and fails; a
    /// StepSize of 0 throws DivideByZeroException.
    /// </summary>
    private bool IsValueBetweenSteps(decimal value, decimal stepSize)
    {
        return value % stepSize == 0;
    }

    #endregion
}
