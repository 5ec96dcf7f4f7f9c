/*
 * Declares the grading variant of the shape-size operations: creating a size inside a shape
 * collection and calculating one size from another.
 */
using Phx.Components.Business.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;

namespace Phx.Components.Business.Grading
{
    /// <summary>
    /// Calculation of shapes.
    /// </summary>
    public interface IShapeSizeBusinessForGrading : IShapingBusinessForGradingBase, IShapingBusinessBase, IShapeSizeBusinessBase
    {
        IShapeSizeDataViewModel CreateNewShapeSizeForGrading(IShapeCollectionViewModel shapeCollectionViewModel, NewShapeSizeParameter newShapeSizeParameter);
        /// <summary>
        /// The size to calculate and the reference size are separate arguments, and factor comes
        /// with its own useFactor switch.
        /// </summary>
        void CalculateShapeSize(IShapeSizeDataViewModel shapeSizeToCalculate, IShapeSizeDataViewModel referenceShapeSize, bool withGrading, bool increaseGrading, bool useFactor, double factor);
    }
}
