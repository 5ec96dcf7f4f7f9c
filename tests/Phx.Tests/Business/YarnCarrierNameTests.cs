using System;
using Phx.Components.Business.Importers;
using Xunit;

namespace Phx.Tests.Business
{
  // The setup importer (ImportSetup2File) turns the carrier names of setup entries into the
  // carrier numbers of its tables: four carriers A to D per number.
  public class YarnCarrierNameTests
  {
    [Theory]
    [InlineData("Y3B", 10)]
    [InlineData("-Y3B", 10)]
    [InlineData("Y-3B", 10)]
    [InlineData("Y1A", 1)]
    [InlineData("Y2C", 7)]
    [InlineData("Y8D", 32)]
    public void GetYarnCarrierNumber_CountsFourCarriersPerNumber(string name, int number)
    {
      Assert.Equal(number, YarnCarrierNameProvider.GetYarnCarrierNumber(name));
    }

    [Fact]
    public void GetYarnCarrierNumber_RefusesALetterAfterD()
    {
      Assert.Throws<NotSupportedException>(() => YarnCarrierNameProvider.GetYarnCarrierNumber("Y3E"));
    }
  }
}
