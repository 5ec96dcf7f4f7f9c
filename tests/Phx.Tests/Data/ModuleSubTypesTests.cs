using Phx.Components.Data.PatternData.KnittingElements;

using Xunit;

namespace Phx.Tests.Data
{
  /// <summary>
  /// The net jacquard and KW start checks take the subtypes of their group, both ends included;
  /// the stripe twill, the empty jacquard and the widenings beside them are no part of it. A
  /// jacquard type converts to its jacquard subtype (the empty one to JacquardEmpty).
  /// </summary>
  public class ModuleSubTypesTests
  {
    [Fact]
    public void NetJacquardAndKwStart_AreTheirGroupsWithBothEnds()
    {
      Assert.True(ModuleSubTypes.JacquardNetFull.IsNetJacquard());
      Assert.True(ModuleSubTypes.JacquardNet1x4.IsNetJacquard());
      Assert.False(ModuleSubTypes.JacquardEmpty.IsNetJacquard());
      Assert.False(ModuleSubTypes.JacquardStripeTwill.IsNetJacquard());

      Assert.True(ModuleSubTypes.KwStartAllTubularsTogether.IsKwStart());
      Assert.True(ModuleSubTypes.KwStartShortTubularWithoutProtectionThread.IsKwStart());
      Assert.False(ModuleSubTypes.WideningKwNoCorrection.IsKwStart());
      Assert.False(ModuleSubTypes.Undefined.IsKwStart());
    }

    [Fact]
    public void JacquardType_ConvertsToItsJacquardSubtype_TheEmptyOneToo()
    {
      Assert.Equal(ModuleSubTypes.JacquardEmpty, JacquardTypes.Empty.ConvertToKnittingElementSubTypes());
      Assert.True(JacquardTypes.Net1x3.ConvertToKnittingElementSubTypes().IsNetJacquard());
      Assert.Equal(ModuleSubTypes.Undefined, JacquardTypes.Undefined.ConvertToKnittingElementSubTypes());
    }
  }
}
