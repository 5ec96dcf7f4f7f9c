/*
 * Checks a number against one inclusive Minimum..Maximum interval and reports which side it left;
 * both bounds default to 0, so only zero passes until they are set.
 */
namespace Phx.Components.UI.BasicControls.Validation.Rules;

public class RangeRule : ValidationRule
{
    #region Properties

    public decimal Maximum { get; set; }
    public decimal Minimum { get; set; }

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

        // With Minimum 1 and Maximum 10, "0" gives ValueExceedsMinimum, "10" passes, "10.5" gives
        // ValueExceedsMaximum and "abc" gives ValueInvalid.
        if (decimal.TryParse(text, out decimal value))
        {
            int inRange = this.IsInRange(value, Minimum, Maximum);

            if (inRange < 0)
            {
                return ErrorState.ValueExceedsMinimum;
            }
            if (inRange > 0)
            {
                return ErrorState.ValueExceedsMaximum;
            }
            return ErrorState.NoError;
        }

        return ErrorState.ValueInvalid;
    }

    public override bool ValidateInput(string text)
    {
        return ValidationHelper.IsNumericValue(text);
    }

    /// <summary>
    /// Uses the same three-way comparison as MultiRangeRule: -1 below, 1 above, 0 within, with both
    /// bounds inclusive.
    /// </summary>
    private int IsInRange(decimal value, decimal minimum, decimal maximum)
    {
        if (value.CompareTo(minimum) < 0)
        {
            return -1;
        }

        if (value.CompareTo(maximum) > 0)
        {
            return 1;
        }

        return 0;
    }

    #endregion
}
