/*
 * Accepts any text that parses as a decimal in the current culture once ',' and '.' are
 * normalized; empty or sign-only text passes as unfinished input.
 */
namespace Phx.Components.UI.BasicControls.Validation.Rules;

public class IsDoubleRule : ValidationRule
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

        return decimal.TryParse(ValidationHelper.ReplaceDotComma(text), out _)
                   ? ErrorState.NoError
                   : ErrorState.ValueInvalid;
    }

    public override bool ValidateInput(string text)
    {
        // Typing is gated by IsNumericValue, which parses without normalizing separators.
        return ValidationHelper.IsNumericValue(text);
    }

    #endregion
}
