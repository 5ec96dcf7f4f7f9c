/*
 * Extends position info for mark items with an origin kind for all sizes and a jacquard flag for
 * yarn calculation.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables;

public interface ITableItemRefPositionInfoMarkBase : ITableItemRefPositionInfoBase {
  OriginKind OriginPointAllSizes { get; set; }
  bool IsPatternElementJacquardForYarnCalculation { get; set; }
}
