using Phx.Components.Business;
using Phx.Components.Data.PatternData.Shape;
using Xunit;

namespace Phx.Tests.Business
{
  /// <summary>
  /// A shape line's function for the shaping calculation follows its line type; multi step lines
  /// take their jag form (narrowing) or the multi step widening.
  /// </summary>
  public class BasicShapeLineFctsTests
  {
    [Theory]
    [InlineData(ShapeLineFunctionType.Narrowing, ShapeMultiStepJagType.SawTeeth, false, ShapeLineFunction.Narrowing)]
    [InlineData(ShapeLineFunctionType.Narrowing, ShapeMultiStepJagType.SawTeeth, true, ShapeLineFunction.SpikeLeft)]
    [InlineData(ShapeLineFunctionType.Narrowing, ShapeMultiStepJagType.Trapeze, true, ShapeLineFunction.SpikeV)]
    [InlineData(ShapeLineFunctionType.Widening, ShapeMultiStepJagType.Trapeze, true, ShapeLineFunction.MultiStepWiden)]
    [InlineData(ShapeLineFunctionType.KwCollarNarrowing, ShapeMultiStepJagType.Default, true, ShapeLineFunction.WithoutFunction)]
    public void LineFunction_FollowsLineTypeAndMultiStepJag(ShapeLineFunctionType type, ShapeMultiStepJagType jag, bool isMultiStep, ShapeLineFunction expected)
    {
      Assert.Equal(expected, BasicShapeLineFcts.GetShapeLineFunctionCom(type, jag, isMultiStep));
    }
  }
}
