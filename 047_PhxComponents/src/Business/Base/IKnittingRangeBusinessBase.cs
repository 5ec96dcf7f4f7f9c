using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using ITableItemKnittingRangeViewModel = Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange.ITableItemKnittingRangeViewModel;

namespace Phx.Components.Business.Base {
    /// <summary>
    /// Knitting range operations on a shape collection. Main items hold sub items, so each call
    /// takes the view model it acts on rather than an index.
    /// </summary>
    public interface IKnittingRangeBusinessBase : IShapingBusinessBase {
        /// <summary>
        /// Adds a new main knitting range item to the given shape collection and returns its view
        /// model, so the caller can select or edit it.
        /// </summary>
        ITableItemKnittingRangeViewModel AddKnittingRangeItem(IShapeCollectionViewModel shapeCollectionViewModel);

        /// <summary>
        /// Adds a sub item beneath the given main item and returns the new sub item's view model.
        /// </summary>
        ITableItemKnittingRangeViewModel AddKnittingRangeSubItem(ITableItemKnittingRangeViewModel mainItem);
        /// <summary>
        /// Moves the knitting range list items.
        /// </summary>
        /// <param name="source">The source item.</param>
        /// <param name="target">The target item.</param>
        void MoveKnittingRangeItem(ITableItemKnittingRangeViewModel source, ITableItemKnittingRangeViewModel target);

        /// <summary>
        /// Removes the knitting range.
        /// </summary>
        /// <param name="itemToRemove">The item to remove.</param>
        void RemoveKnittingRangeItem(ITableItemKnittingRangeViewModel itemToRemove);

        /// <summary>
        /// Updates the knitting range.
        /// </summary>
        /// <param name="changedTableItemKnittingRangeViewModel">The changed table item knitting range view model.</param>
        /// <param name="changedValue">The changed value.</param>
        void UpdateKnittingRange(ITableItemKnittingRangeViewModel changedTableItemKnittingRangeViewModel, TableItemRefKnittingRangeProperties changedValue);
    }
}
