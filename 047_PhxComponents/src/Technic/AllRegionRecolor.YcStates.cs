using Phx.Components.Data.PatternData.State;
using System;

namespace Phx.Components.Technic;

// Written (declared nowhere): the member of IAllRegionsRecolor that CalculateYcAndGenerateYcState
// and the yarn carrier definition ribbon call.
internal partial class AllRegionRecolor
{
  /// <summary>
  /// Gives every single pattern of the order its yarn carrier state, copied from the recolor slim
  /// state the yarn carrier assignment wrote (CreateYcStateByCopy): the yarn carrier colours of
  /// the needles, the kinds a yarn carrier state is read by (UsedFlagChecker reads a yc state's
  /// carriers under YcDefinitionColorKeyFront/Rear).
  /// </summary>
  public void CreateYcStatesForAllRegionsOfOrder()
  {
    foreach (var singlePattern in order.OrderedSinglePatterns)
    {
      singlePattern.CreateYcStateByCopy(Array.Empty<ControlDataKind>(),
        new[] { NeedleDataKind.YcDefinitionColorKeyFront, NeedleDataKind.YcDefinitionColorKeyRear });
    }
  }
}
