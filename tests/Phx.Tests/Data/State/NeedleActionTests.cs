/*
 * Checks that NeedleActionIds pairs a front-bed and a rear-bed NeedleActionId. NeedleDataConverter
 * maps each pair to a SymbolId and back again. The pair's Front:Rear text is read back by
 * TryParse, and equal pairs act as one hash key.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Xunit;

namespace Phx.Tests.Data.State
{
  /// <summary>
  /// A needle of a row holds one action per bed; the pair maps to the symbol drawn for it and
  /// back, and reads and writes itself as "Front:Rear".
  /// </summary>
  public class NeedleActionTests
  {
    /// <summary>
    /// Each row gives the front action, the rear action and the expected symbol. Not on one bed
    /// yields the other bed's single symbol: for example, Not with Tuck gives TuckRear.
    /// </summary>
    [Theory]
    [InlineData(NeedleActionId.Stitch, NeedleActionId.Not, SymbolId.StitchFront)]
    [InlineData(NeedleActionId.Not, NeedleActionId.Tuck, SymbolId.TuckRear)]
    [InlineData(NeedleActionId.Stitch, NeedleActionId.Stitch, SymbolId.StitchFrontAndRear)]
    [InlineData(NeedleActionId.Stitch, NeedleActionId.Tuck, SymbolId.StitchFrontTuckRear)]
    [InlineData(NeedleActionId.Tuck, NeedleActionId.Stitch, SymbolId.StitchRearTuckFront)]
    [InlineData(NeedleActionId.Undefined, NeedleActionId.Undefined, SymbolId.Undefined)]
    public void PairOfActions_GivesItsSymbol_AndTheSymbolGivesThePairBack(NeedleActionId front, NeedleActionId rear, SymbolId symbol)
    {
      Assert.Equal(symbol, new NeedleActionIds(front, rear).SymbolId);

      // Undefined is checked in one direction only; the reverse mapping is asserted just for real
      // symbols.
      if (symbol != SymbolId.Undefined)
      {
        NeedleDataConverter.GetNeedleActionIds(symbol, out var backFront, out var backRear);
        Assert.Equal((front, rear), (backFront, backRear));
      }
    }

    [Fact]
    public void PairOfActions_GivesItsDescription_OrInvalid()
    {
      Assert.Equal(AlternateNeedleActionDescriptionId.StitchTuck,
        NeedleDataConverter.CreateAlternateNeedleActionDescriptionId(NeedleActionId.Stitch, NeedleActionId.Tuck));
      // A pair with no description, such as LoopSinking with Tuck, gives Invalid rather than a
      // value.
      Assert.Equal(AlternateNeedleActionDescriptionId.Invalid,
        NeedleDataConverter.CreateAlternateNeedleActionDescriptionId(NeedleActionId.LoopSinking, NeedleActionId.Tuck));
      // Action values outside the enum fall back to an Undefined symbol.
      Assert.Equal(SymbolId.Undefined, NeedleDataConverter.CreateSymbolId((NeedleActionId)255, (NeedleActionId)255));
    }

    [Fact]
    public void NeedleActionIds_ReadBackWhatTheyWrite_AndRefuseOtherText()
    {
      var ids = new NeedleActionIds(NeedleActionId.Tuck, NeedleActionId.CastOff);

      // ToString gives the Front:Rear text, and TryParse of that text gives back an equal pair.
      Assert.True(NeedleActionIds.TryParse(ids.ToString(), out var back));
      Assert.True(ids.Equals(back));

      // TryParse fails on one part, three parts, an unknown action name or empty text. After a
      // failed parse the out value is null.
      Assert.False(NeedleActionIds.TryParse("Tuck", out back));
      Assert.Null(back);
      Assert.False(NeedleActionIds.TryParse("Tuck:Stitch:Not", out back));
      Assert.False(NeedleActionIds.TryParse("Tuck:Nothing", out back));
      Assert.False(NeedleActionIds.TryParse("", out back));
    }

    [Fact]
    public void EqualPairs_AreOneKeyInAHashSet()
    {
      var set = new HashSet<NeedleActionIds> { new NeedleActionIds(NeedleActionId.Stitch, NeedleActionId.Tuck) };

      Assert.Contains(new NeedleActionIds(NeedleActionId.Stitch, NeedleActionId.Tuck), set);
      // Add returns false because an equal pair is already in the set, which needs Equals and
      // GetHashCode to agree.
      Assert.False(set.Add(new NeedleActionIds(NeedleActionId.Stitch, NeedleActionId.Tuck)));
    }
  }
}
