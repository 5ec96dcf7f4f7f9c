/*
 * Gives callers a one-argument conversion that starts the three-argument overload with fresh,
 * empty working lists.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using System.Collections.Generic;

namespace Phx.Components.Business
{

  /// <summary>   Convert Shape in Grade to LineShape. </summary>
  internal partial class ConvertGradingToLineShape : IConvertGradingToLineShape
  {
    public IShapeCollection ConvertToLineShape(IShapeCollection sourceShapeData)
    {
      List<IShapeSizeData> shapeSizeDatas = [];
      List<Key16> sequenceKeysPrimary = [];

      // New lists are made on each call, so no size data or keys carry over between conversions.
      return ConvertToLineShape(sourceShapeData, shapeSizeDatas, ref sequenceKeysPrimary);
    }
  }
}
