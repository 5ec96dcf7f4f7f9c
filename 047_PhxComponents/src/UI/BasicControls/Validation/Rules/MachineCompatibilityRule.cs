/*
 * Marks text invalid when MakeMachineCompatibleFilename(false) would change it, so the text must
 * already match what that extension produces; typing is never blocked.
 */
namespace Phx.Components.UI.BasicControls.Validation.Rules;

public class MachineCompatibilityRule : ValidationRule
{
    #region Properties

    public override bool IsNumeric => false;

    #endregion

    #region MemberFunctions and Methods

    public override ErrorState Validate(string text)
    {
        string original = text;
        text = text.MakeMachineCompatibleFilename(false);

        return original != text
            ? ErrorState.ValueInvalid
            : ErrorState.NoError;
    }

    public override bool ValidateInput(string text)
    {
        return true;
    }

    #endregion
}
