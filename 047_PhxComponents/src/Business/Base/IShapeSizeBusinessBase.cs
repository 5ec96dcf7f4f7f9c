using System.Collections.Generic;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;

namespace Phx.Components.Business.Base
{
    /// <summary>
    /// Shape size operations; the creating ones are reached through the editing-mode interfaces
    /// (IShapeSizeBusinessForGrading, IShapeSizeBusinessForLineShape).
    /// </summary>
    public interface IShapeSizeBusinessBase : IShapingBusinessBase
    {
        /// <summary>
        /// Exchanges the places of the two sizes in the size order.
        /// </summary>
        void MoveShapeSizeAfter(IShapeSizeDataViewModel first, IShapeSizeDataViewModel second);

        void RemoveShapeSize(IShapeSizeDataViewModel shapeSizeDataViewModel);

        IEnumerable<string> GetSizeNamesBeforeFirstExisting(IShapeCollectionViewModel shapeCollectionViewModel);

        IEnumerable<string> GetSizeNamesAfterLastExisting(IShapeCollectionViewModel shapeCollectionViewModel);
    }
}
