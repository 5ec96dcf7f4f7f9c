using System.Text.RegularExpressions;

namespace Phx.Components.UI.BasicControls.Validation.Rules;

public class IsStringRule : ValidationRule
{
    #region Properties

    public override bool IsNumeric => false;

    #endregion

    #region MemberFunctions and Methods

    /// <summary>
    /// Valid if the text contains at least one ASCII letter; "a1" passes and "äö" fails.
    /// </summary>
    public override ErrorState Validate(string text)
    {
        Regex regex = new Regex(@"[a-zA-Z]");

        return !regex.IsMatch(text)
            ? ErrorState.ValueInvalid
            : ErrorState.NoError;
    }

    public override bool ValidateInput(string text)
    {
        // Partial input may still gain a letter later, so any text is accepted while typing.
        return true;
    }

    #endregion
}
