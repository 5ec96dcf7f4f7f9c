/*
 * Declares shape-size creation for line shapes: a new size from parameters, the first size of a
 * shape collection, and a duplicate of an existing size.
 */
using Phx.Components.Business.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;

namespace Phx.Components.Business.LineShape;

public interface IShapeSizeBusinessForLineShape : IShapingBusinessForLineShapeBase, IShapeSizeBusinessBase
{
    /// <summary>
    /// Both creation methods may return null, while duplication always returns a view model.
    /// </summary>
    IShapeSizeDataViewModel? CreateNewShapeSizeForLineShape(IShapeCollectionViewModel shapeCollectionViewModel, NewShapeSizeParameter newShapeSizeParameter);
    IShapeSizeDataViewModel? CreateFirstShapeSizeForLineShape(IShapeCollectionViewModel shapeCollectionViewModel);
    IShapeSizeDataViewModel DuplicateShapeSizeForLineShape(IShapeSizeDataViewModel sourceShapeSize);
}
