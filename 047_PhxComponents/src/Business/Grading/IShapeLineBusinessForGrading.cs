/*
 * Declares the grading variant of the shape-line operations, adding only sub-line removal to its
 * three base interfaces.
 */
using System.Collections.Generic;
using Phx.Components.Business.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.Business.Grading
{
    /// <summary>
    /// Calculation of shapes.
    /// </summary>
    public interface IShapeLineBusinessForGrading : IShapingBusinessForGradingBase, IShapingBusinessBase, IShapeLineBusinessBase
    {
        /// <summary>
        /// Takes a list so several sub-lines go in one call.
        /// </summary>
        void RemoveSubLines(IList<ITableItemShapeLineViewModel> shapeLinesToRemove);
    }
}
