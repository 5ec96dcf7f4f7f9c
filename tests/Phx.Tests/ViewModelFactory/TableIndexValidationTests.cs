using Phx.Components.UI.BasicControls.Validation;
using Xunit;
using FactoryValidation = Phx.Components.ViewModelFactory.Base.ValidationHelper;

namespace Phx.Tests.ViewModelFactory
{
  /// <summary>
  /// The index cells of the pattern project's tables (stitch length, racking correction, take-down
  /// ...) take an index in range or the direct value marker, which turns the item into a direct
  /// item; the shape measures' corrections keep one decimal in cm and two in inch.
  /// </summary>
  public class TableIndexValidationTests
  {
    [Theory]
    [InlineData("D", ErrorState.NoError)]
    [InlineData("7", ErrorState.NoError)]
    [InlineData("51", ErrorState.ValueExceedsMaximum)]
    [InlineData("0", ErrorState.ValueExceedsMinimum)]
    [InlineData("X", ErrorState.ValueInvalid)]
    public void IndexCell_TakesAnIndexInRangeOrTheDirectMarker(string text, ErrorState expected)
    {
      var rule = new FactoryValidation.IndexDirectRule { Minimum = 1, Maximum = 50 };

      Assert.Equal(expected, rule.Validate(text));
      Assert.Equal(expected != ErrorState.ValueInvalid, rule.ValidateInput(text));
    }

    [Fact]
    public void DimensioningCorrection_TwoDecimalsOnlyInInch()
    {
      Assert.Equal(ErrorState.NoError, FactoryValidation.DimensioningCorrectionInInchValidation.Validate("12.35"));
      Assert.Equal(ErrorState.ValueBetweenSteppingRange, FactoryValidation.DimensioningCorrectionInCmValidation.Validate("12.35"));
      Assert.Equal(ErrorState.NoError, FactoryValidation.DimensioningCorrectionInCmValidation.Validate("12.3"));
    }
  }
}
