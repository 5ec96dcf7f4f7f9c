/*
 * Accepts text of at most 8 characters in which each character is a digit from 1 to 6;
 * ValidateInput always returns true, so the check runs only on Validate.
 */
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.BasicControls.Validation.Rules;

public class TransferMultiSystemOrderRule : ValidationRule
{
    #region Properties

    public override bool IsNumeric => true;

    #endregion

    #region MemberFunctions and Methods

    public override ErrorState Validate(string text)
    {
        if (!ValidateValue(text))
        {
            return ErrorState.ValueInvalid;
        }
        return ErrorState.NoError;
    }

    public override bool ValidateInput(string text)
    {
        return true;
    }

    /// <summary>
    /// Null text throws on Length, and empty text has no characters and returns true; for example
    /// "1236" passes, "17" fails on the 7 and "12a" fails on the a.
    /// </summary>
    public bool ValidateValue(string text)
    {
        // eliminate pasting text which is too long
        if (text.Length > 8)
        {
            return false;
        }

        List<int> systems = new List<int>();

        foreach (char chr in text.ToCharArray())
        {
            if (!int.TryParse(chr.ToString(), out int result))
            {
                return false;
            }

            systems.Add(result);
        }
        
        // valid numbers
        if (systems.Any(a=> a is < 1 or > 6))
        {
            return false;
        }

        HashSet<int> systemHashSet = new HashSet<int>();

        foreach (int system in systems)
        {
            systemHashSet.Add(system);
        }

        return true;
    }

    #endregion
}
