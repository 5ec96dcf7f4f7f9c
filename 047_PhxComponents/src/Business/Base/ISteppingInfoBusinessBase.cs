using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.Business.Base
{
    /// <summary>
    /// The stepping information texts of a shape element and its single shape (steps per line,
    /// free shape marks, knitting ranges, yarns, total width and height).
    /// </summary>
    public interface ISteppingInfoBusinessBase : IShapingBusinessBase
    {
        IEnumerable<KeyValuePair<ITableItemShapeLineViewModel, string>> GetSteppingInfoOfShapeElement(IShapeElementDataViewModel shapeElementDataViewModel);
        IEnumerable<string[]> GetFreeShapeMarkPositionsAndNames(ISingleShapeDataViewModel singleShapeDataViewModel);
        IEnumerable<string[]> GetKnittingRangeYarnAndModuleText(ISingleShapeDataViewModel singleShapeDataViewModel);
        string GetYarnString(IShapeElementDataViewModel shapeElementDataViewModel, Key16 colorKey, string? rowInfoWithModuleInfo = null);
        string GetTotalWidth(IShapeElementDataViewModel shapeElementDataViewModel);
        string GetTotalHeight(IShapeElementDataViewModel shapeElementDataViewModel);
    }
}
