using Phx.Components.Data.PatternData.State;
using Xunit;

namespace Phx.Tests.Foundation
{
  public class SymbolIdTests
  {
    [Fact]
    public void Numbers_TheCodeReadsAsNumbers_AreWhereItLooks()
    {
      // A new needle holds no symbol.
      Assert.Equal(SymbolId.Undefined, default(SymbolId));
      // The vector caches frame the symbols from 1000 up to Mesh, and index the needle actions
      // (up to EndOfElementSymbols) and the tilt symbols (from 20000) directly.
      Assert.Equal((SymbolId)1315, SymbolId.Mesh);
      Assert.True(SymbolId.StitchFront <= SymbolId.EndOfElementSymbols);
      Assert.True(SymbolId.StitchFrontAuto <= (SymbolId)999);
      Assert.Equal((ushort)SymbolAuxRanges.FirstViewRackingSymbol, (ushort)SymbolId.StartOfTiltSymbol);
      // Reference and additional numbers count from the start of their range.
      Assert.Equal((ushort)SymbolAuxRanges.FirstReferenceNumber + 7, (ushort)SymbolId.RefNo7);
      Assert.Equal((ushort)SymbolAuxRanges.LastCaFormPieceNo, (ushort)SymbolId.CaFormPieceNo31);
      Assert.Equal((ushort)SymbolAuxRanges.FirstAdditionalNumberL1 + 20, (ushort)SymbolId.AddNoL1_20);
    }

    [Fact]
    public void Ranges_TheCodeTests_HoldTheirMembersInOrder()
    {
      Assert.True(SymbolId.FirstStitchFrontSymbol < SymbolId.StitchFront && SymbolId.StitchFront < SymbolId.LastStitchFrontSymbol);
      Assert.True(SymbolId.SI1 < SymbolId.SI5 && SymbolId.SI5 < SymbolId.SI15);
      Assert.True(SymbolId.Single_Bullion_Start < SymbolId.Single_Bullion_End);
      Assert.True(SymbolId.ReducedAttributeRepetitionWidth1 < SymbolId.ReducedAttributeRepetitionWidth99);
      Assert.True(SymbolId.Symbol5000_Yarn_IIb_Warning < SymbolId.Symbol5999_Yarn_IIb_Warning_plated);
    }
  }
}
