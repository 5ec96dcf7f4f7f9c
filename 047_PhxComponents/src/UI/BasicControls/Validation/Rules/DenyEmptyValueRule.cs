/*
 * Treats null, empty and whitespace-only text as EmptyInput on Validate, while ValidateInput
 * accepts every edit, so blank text is reported only at validation.
 */
using System;

namespace Phx.Components.UI.BasicControls.Validation.Rules;

public class DenyEmptyValueRule : ValidationRule
{
    #region Properties

    public override bool IsNumeric => false;

    #endregion

    #region MemberFunctions and Methods

    public override ErrorState Validate(string text)
    {
        if (String.IsNullOrEmpty(text))
        {
            return ErrorState.EmptyInput;
        }

        return String.IsNullOrWhiteSpace(text) ? ErrorState.EmptyInput : ErrorState.NoError;
    }

    public override bool ValidateInput(string text)
    {
        return true;
    }

    #endregion
}
