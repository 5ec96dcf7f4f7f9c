using System;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Tables;
using Xunit;

namespace Phx.Tests.Business
{
  // The yarn consumption weighs a carrier's length by the grams per metre of its yarn: counts
  // (Nm, Nec) are divided by the thread count, weights (tex, dtex, den) multiplied by it.
  public class CalculateYarnConsumptionTests
  {
    [Theory]
    [InlineData(YarnQualityUnit.NM, 20.0, 2, 0.1)]
    [InlineData(YarnQualityUnit.NEC, 30.0, 2, 1.0 / (15 * 1.6934))]
    [InlineData(YarnQualityUnit.TEX, 50.0, 2, 0.1)]
    [InlineData(YarnQualityUnit.DTEX, 500.0, 2, 0.1)]
    [InlineData(YarnQualityUnit.DEN, 150.0, 2, 300.0 / 9000)]
    public void GetGrammPerMeter_ConvertsEachUnit(YarnQualityUnit unit, double quality, int threads, double expected)
    {
      var yarn = new TableItemRefYarn(null) { QualityUnit = unit, Quality = quality, ThreadsInYarn = threads };
      double grammPerMeter = DependencyInjectionFactory.GetInstance<ICalculateYarnConsumption>().GetGrammPerMeter(yarn);
      Assert.Equal(expected, grammPerMeter, 9);
    }

    [Fact]
    public void GetGrammPerMeter_RefusesAUnitWithoutFormula()
    {
      var yarn = new TableItemRefYarn(null) { QualityUnit = YarnQualityUnit.NEW };
      Assert.Throws<ArgumentOutOfRangeException>(() => new CalculateYarnConsumption().GetGrammPerMeter(yarn));
    }
  }
}
