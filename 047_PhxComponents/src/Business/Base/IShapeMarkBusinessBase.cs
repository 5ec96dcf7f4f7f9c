using System.Collections.Generic;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;

namespace Phx.Components.Business.Base
{
    /// <summary>
    /// Shape mark operations shared by the grading and the line shape shaping.
    /// </summary>
    public interface IShapeMarkBusinessBase : IShapingBusinessBase
    {
        void DeleteLineDependentShapeMarks(IEnumerable<ITableItemShapeMarkViewModel> tableItemShapeMarkViewModels);
        void CenterMarkContentToGradingPoint(ITableItemShapeMarkViewModel tableItemShapeMarkViewModel);
        void UpdateKnittingElementMirrorKind(ITableItemShapeMarkViewModel tableItemShapeMarkViewModel);
    }
}
