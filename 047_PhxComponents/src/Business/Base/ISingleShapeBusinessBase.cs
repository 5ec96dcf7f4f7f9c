namespace Phx.Components.Business.Base
{
    /// <summary>
    /// Single shape operations; the callers reach them through the editing-mode interfaces
    /// (ISingleShapeBusinessForGrading, ISingleShapeBusinessForLineShape).
    /// </summary>
    public interface ISingleShapeBusinessBase : IShapingBusinessBase
    {
        double CalcPercentualBindOffWidth(Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.ITableItemShapeLineViewModel shapeLine);
    }
}
