/*
 * Rejects negative numbers after separator normalization; zero and empty or sign-only text pass.
 */
namespace Phx.Components.UI.BasicControls.Validation.Rules;

public class IsPositiveRule : ValidationRule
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

        // On non-numeric text decimal.Parse throws a FormatException here, so no error state is
        // returned for it.
        decimal value = decimal.Parse(ValidationHelper.ReplaceDotComma(text));

        return value >= 0
            ? ErrorState.NoError
            : ErrorState.ValueInvalid;
    }

    public override bool ValidateInput(string text)
    {
        return ValidationHelper.IsNumericValue(text);
    }

    #endregion
}
