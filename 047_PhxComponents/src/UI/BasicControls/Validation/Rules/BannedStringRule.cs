/*
 * Rejects text that contains any character listed in BannedChars, both on final validation and
 * while typing.
 */
using System.Linq;

namespace Phx.Components.UI.BasicControls.Validation.Rules;

public class BannedStringRule : ValidationRule
{
    #region Properties

    public string BannedChars { get; set; }

    public override bool IsNumeric => false;

    #endregion

    #region MemberFunctions and Methods

    public override ErrorState Validate(string text)
    {
        // With BannedChars "#%", "a#b" returns ValueInvalid and "ab" passes; an empty BannedChars
        // bans nothing.
        return text.Any(chr => BannedChars.ToCharArray().Contains(chr))
            ? ErrorState.ValueInvalid
            : ErrorState.NoError;
    }

    public override bool ValidateInput(string text)
    {
        return !text.Any(chr => BannedChars.ToCharArray().Contains(chr));
    }
    #endregion
}
