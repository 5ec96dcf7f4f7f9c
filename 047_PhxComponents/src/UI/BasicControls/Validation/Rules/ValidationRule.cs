/*
 * Contract for rules: Validate grades finished text as an ErrorState, ValidateInput accepts or
 * rejects an edit, and IsNumeric marks number rules.
 */
namespace Phx.Components.UI.BasicControls.Validation.Rules;

public abstract class ValidationRule
{
    #region Properties

    public abstract bool IsNumeric { get; }

    #endregion

    #region MemberFunctions and Methods

    public abstract ErrorState Validate(string text);

    public abstract bool ValidateInput(string text);

    #endregion
}
