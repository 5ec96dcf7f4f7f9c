/*
 * Tests the validator, which runs its rules in the order they were added and returns the error of
 * the first one that fails, and then two rules on their own: decimal places, with comma or point
 * as the separator, and step size.
 */
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Xunit;

namespace Phx.Tests.CoreUI
{
  /// <summary>
  /// The input validation of the number fields and table cells: the rules and the validator that
  /// runs them in order.
  /// </summary>
  public class ValidationRuleTests
  {
    /// <summary>
    /// Each case stops at a different rule: blank text stops at the empty rule before any parse,
    /// "abc" at the number parse, and 11 and -1 only at the range 0..10. "10" passes, so the
    /// maximum counts as inside the range.
    /// </summary>
    [Theory]
    [InlineData("", ErrorState.EmptyInput)]
    [InlineData("   ", ErrorState.EmptyInput)]
    [InlineData("abc", ErrorState.ValueInvalid)]
    [InlineData("11", ErrorState.ValueExceedsMaximum)]
    [InlineData("-1", ErrorState.ValueExceedsMinimum)]
    [InlineData("10", ErrorState.NoError)]
    public void Validator_ReportsTheFirstRuleThatFails(string text, ErrorState expected)
    {
      var validator = new Validator();
      validator.AddRule(new DenyEmptyValueRule());
      validator.AddRule(new IsDoubleRule());
      validator.AddRule(new RangeRule { Minimum = 0, Maximum = 10 });

      Assert.Equal(expected, validator.Validate(text));
    }

    [Fact]
    public void DecimalPlacesAndSteps_CommaOrPointAsSeparator_SignAloneIsStillTyping()
    {
      var decimals = new DecimalPlacesRule { DecimalPlaces = 1 };
      var steps = new StepSizeRule { StepSize = 0.5m };

      Assert.Equal(ErrorState.NoError, decimals.Validate("1,5"));
      Assert.Equal(ErrorState.ExceedsNumberOfDecimalDigits, decimals.Validate("1.25"));
      Assert.Equal(ErrorState.NoError, steps.Validate("1.5"));
      // 1.3 is not a multiple of 0.5 (1.3 / 0.5 = 2.6). A lone minus sign is accepted as text
      // still being typed.
      Assert.Equal(ErrorState.ValueBetweenSteppingRange, steps.Validate("1.3"));
      Assert.Equal(ErrorState.NoError, steps.Validate("-"));
    }
  }
}
