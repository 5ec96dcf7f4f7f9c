/*
 * Accepts a number if it lies inside at least one of the inclusive intervals in Ranges, which
 * callers fill after construction; empty or sign-only text passes.
 */
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.BasicControls.Validation.Rules;

public class MultiRangeRule : ValidationRule
{
    #region Constructors

    public MultiRangeRule()
    {
        Ranges = new List<Range>();
    }

    #endregion

    #region Properties

    public override bool IsNumeric => true;
    public IList<Range> Ranges { get; }

    #endregion

    #region MemberFunctions and Methods

    public override ErrorState Validate(string text)
    {
        text = ValidationHelper.ReplaceDotComma(text);

        if (ValidationHelper.IsNumericException(text))
        {
            return ErrorState.NoError;
        }

        // With Ranges [0,10] and [20,30], "15" returns ValueExceedsMaximum and "20" passes;
        // unparseable text and an empty Ranges list also yield ValueExceedsMaximum.
        if (decimal.TryParse(text, out decimal value) &&
            Ranges.Any(range => IsInRange(value, range.Minimum, range.Maximum) == 0))
        {
            return ErrorState.NoError;
        }

        return ErrorState.ValueExceedsMaximum;
    }

    public override bool ValidateInput(string text)
    {
        return ValidationHelper.IsNumericValue(text);
    }

    /// <summary>
    /// Returns -1 below the minimum, 1 above the maximum and 0 inside, with both bounds included.
    /// </summary>
    private static int IsInRange(decimal value, decimal minimum, decimal maximum)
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
