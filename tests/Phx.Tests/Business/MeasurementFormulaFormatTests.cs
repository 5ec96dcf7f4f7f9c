using Phx.Components.Business;
using Xunit;

namespace Phx.Tests.Business
{
  /// <summary>
  /// A grading formula stores its lengths as "[P&lt;cm&gt;]" tokens; the user sees them in the
  /// input unit, inches being the centimetres divided by 2.54, with two decimals.
  /// </summary>
  public class MeasurementFormulaFormatTests
  {
    [Theory]
    [InlineData(true, "[Waist] / 2 + 5.08 cm - 2.54 cm")]
    [InlineData(false, "[Waist] / 2 + 2.00 inch - 1.00 inch")]
    public void StoredLengths_AreShownInTheInputUnit(bool isInputInCm, string expected)
    {
      Assert.Equal(expected, MeasurementBusinessForGrading.GetUserFormatFormulaExpression("[Waist] / 2 + [P5.08] - [P2.54]", isInputInCm));
    }
  }
}
