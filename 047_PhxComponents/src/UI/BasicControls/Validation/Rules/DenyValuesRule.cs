/*
 * Reports text equal to any entry in DeniedValues as ValueInvalid, using case-sensitive ordinal
 * string equality; ValidateInput never blocks typing.
 */
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.BasicControls.Validation.Rules;

public class DenyValuesRule : ValidationRule
{
    #region Properties

    public IEnumerable<string> DeniedValues { get; set; }

    public override bool IsNumeric => false;

    #endregion

    #region MemberFunctions and Methods

    public override ErrorState Validate(string text)
    {
        // An empty DeniedValues lets all text pass.
        return DeniedValues.Any(val => val == text)
            ? ErrorState.ValueInvalid
            : ErrorState.NoError;
    }

    public override bool ValidateInput(string text)
    {
        return true;
    }

    #endregion
}
