/*
 * Requires whole numbers that fit in an int, after separator normalization; empty or sign-only
 * text passes.
 */
namespace Phx.Components.UI.BasicControls.Validation.Rules;

public class IsIntegerRule : ValidationRule
{
    #region Properties

    public override bool IsNumeric => true;

    #endregion

    #region MemberFunctions and Methods

    public override ErrorState Validate(string text)
    {
        if (ValidationHelper.IsNumericException(text))
        {
            return ErrorState.NoError;
        }

        if (int.TryParse(ValidationHelper.ReplaceDotComma(text), out _))
        {
            return ErrorState.NoError;
        }

        // Text that is numeric but not an int, such as "3.5" or "3000000000", is reported as
        // ValueExceedsMaximum; non-numeric text is ValueInvalid.
        return decimal.TryParse(ValidationHelper.ReplaceDotComma(text), out _)
                   ? ErrorState.ValueExceedsMaximum
                   : ErrorState.ValueInvalid;
    }

    public override bool ValidateInput(string text)
    {
        return ValidationHelper.IsNumericValue(text);
    }

    #endregion
}
