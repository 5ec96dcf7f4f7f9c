/*
 * Keeps an ordered rule list and runs the rules in sequence, stopping at the first failure;
 * callers use Validate for finished text and ValidateInput for each edit.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.UI.BasicControls.Validation.Rules;

namespace Phx.Components.UI.BasicControls.Validation;

public class Validator
{
    #region Fields

    private readonly List<ValidationRule> rules = new List<ValidationRule>();

    #endregion

    #region MemberFunctions and Methods

    /// <summary>
    /// Returns the first non-NoError state; with no rules the result is NoError.
    /// </summary>
    public ErrorState Validate(string text)
    {
        ErrorState state = ErrorState.NoError;

        foreach (ValidationRule rule in rules)
        {
            state = rule.Validate(text);
            if (state != ErrorState.NoError)
            {
                break;
            }
        }

        return state;
    }

    /// <summary>
    /// Stops at the first rule that returns false; an empty rule list accepts every edit.
    /// </summary>
    public bool ValidateInput(string text)
    {
        bool result = true;

        foreach (ValidationRule rule in rules)
        {
            result = rule.ValidateInput(text);
            if (!result)
            {
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Adding a rule that is already in the list moves it to the end, so it runs last.
    /// </summary>
    public void AddRule(ValidationRule rule)
    {
        if (rules.Contains(rule))
        {
            rules.Remove(rule);
        }

        rules.Add(rule);
    }

    public void RemoveRule(ValidationRule rule)
    {
        rules.Remove(rule);
    }

    public bool IsNumericValue() =>
        this.rules.Any(rule =>
            rule.IsNumeric);

    /// <summary>
    /// Removes only the first rule of type T; if there is none, Remove(null) leaves the list
    /// unchanged.
    /// </summary>
    public void RemoveRule<T>() where T : ValidationRule
    {
        T rule = rules.OfType<T>().FirstOrDefault();

        rules.Remove(rule);
    }

    public T GetRule<T>() where T : ValidationRule
    {
        return rules.OfType<T>().FirstOrDefault();
    }

    #endregion
}
