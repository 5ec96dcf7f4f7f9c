/*
 * Checks that a number has no more fractional digits than DecimalPlaces, after ',' and '.' are
 * mapped to the culture separator; empty or sign-only text passes.
 */
using System;

namespace Phx.Components.UI.BasicControls.Validation.Rules;

public class DecimalPlacesRule : ValidationRule
{
    #region Properties

    public int DecimalPlaces { get; set; }

    public override bool IsNumeric => true;

    #endregion

    #region MemberFunctions and Methods

    public override ErrorState Validate(string text)
    {
        text = ValidationHelper.ReplaceDotComma(text);

        if (ValidationHelper.IsNumericException(text))
        {
            return ErrorState.NoError;
        }

        if (decimal.TryParse(text, out decimal value))
        {
            return GetDecimals(value) <= DecimalPlaces
                ? ErrorState.NoError
                : ErrorState.ExceedsNumberOfDecimalDigits;
        }

        return ErrorState.ValueInvalid;
    }

    public override bool ValidateInput(string text)
    {
        return ValidationHelper.IsNumericValue(text);
    }

    /// <summary>
    /// Counts fractional digits by multiplying by 10^i until the result is whole, recursing with
    /// i+1; for 1.25 the checks fail at i=0 (1.25) and i=1 (12.5), and it returns 2 at 125.
    /// </summary>
    private int GetDecimals(decimal d, int i = 0)
    {
        double multiplier = Math.Pow(10, i);

        decimal result = (decimal)((double)d * multiplier);

        if (Math.Round(result) == result)
        {
            return i;
        }

        return GetDecimals(d, i + 1);
    }

    #endregion
}
