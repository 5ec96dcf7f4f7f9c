/*
 * Wraps each shape-line table item in a row view model and keeps sub lines linked to the main line
 * that shares their MainIndex. The constructor adds the existing items, and later table changes
 * reach the OnItemAdded and OnItemRemoved overrides. A new sub line is handed to its main line
 * through UpdateSubLineItems. A new main line collects the sub lines already present with its
 * index. A removed sub line is unlinked from its main line before the base removal runs.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine
{
    /// <seealso cref="Phx.Components.ViewModelFactory.Base.Table.TableRefBaseViewModel{Phx.Components.Data.PatternData.Tables.ITableRefShapeLine, Phx.Components.Data.PatternData.Tables.ITableItemRefShapeLine, Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.ITableItemShapeLineViewModel}" />
    /// <seealso cref="Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.ITableShapeLineViewModel" />
    public class TableShapeLineViewModel : TableRefBaseViewModel<ITableRefShapeLine, ITableItemRefShapeLine, ITableItemShapeLineViewModel>, ITableShapeLineViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TableShapeLineViewModel" /> class.
        /// </summary>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <param name="tableShapeMarkViewModel">The table shape mark view model.</param>
        /// <param name="table">The table.</param>
        public TableShapeLineViewModel(SingleShapeDataViewModel parentViewModel, ITableShapeMarkViewModel tableShapeMarkViewModel, ITableRefShapeLine table)
            : base(table)
        {
            ParentViewModel = parentViewModel;
            TableShapeMarkViewModel = tableShapeMarkViewModel;
            //  Mainlines first (MainIndex asc)
            foreach (var shapeLineItem in DataTable.Where(itm => !itm.IsSubItem))
            {
                // Main lines go in first so that GetMainLine can find the main line for each sub
                // line added in the second loop.
                OnItemAdded(shapeLineItem);
            }

            //  Sublines after mainlines (MainIndex and MainOfSubIndex asc)
            foreach (var shapeLineItem in DataTable.Where(itm => itm.IsSubItem))
            {
                OnItemAdded(shapeLineItem);
            }
        }

        /// <summary>
        /// Gets the parent view model.
        /// </summary>
        public SingleShapeDataViewModel ParentViewModel { get; }

        /// <summary>
        /// Walks four parent levels up from the single shape to reach the pattern project.
        /// </summary>
        public override IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel;

        /// <inheritdoc />
       public ITableShapeMarkViewModel TableShapeMarkViewModel { get; set; }

        protected IEnumerable<TableItemShapeLineViewModel> MyItems => InternalItems.OfType<TableItemShapeLineViewModel>();

        /// <summary>
        /// Returns null when no main line with the sub line's MainIndex is in the items, for
        /// example when a sub line arrives before its main line.
        /// </summary>
        internal TableItemShapeLineViewModel GetMainLine(TableItemShapeLineViewModel subLineTableItem) =>
            MyItems.FirstOrDefault(itm => itm.IsMainLine && itm.MainIndex == subLineTableItem.MainIndex);

        /// <inheritdoc />
        protected sealed override ITableItemShapeLineViewModel OnItemAdded(ITableItemRefShapeLine item)
        {
            // An item that is already wrapped is skipped and the method returns null, so a
            // repeated add creates no second row.
            if (MyItems.All(itm => itm.DataItem != item))
            {
                var tableItemViewModel = new TableItemShapeLineViewModel(this, item);
                InternalItems.AddSyncToUiThread(tableItemViewModel);

                if (tableItemViewModel.IsSubLine)
                {
                    GetMainLine(tableItemViewModel)?.UpdateSubLineItems(TableChangeType.Added, tableItemViewModel);
                }
                else
                {
                    // Covers a main line that arrives after its sub lines. If two sub lines with
                    // MainIndex 2 already exist, adding the main line with MainIndex 2 passes both
                    // to it as Added.
                    foreach (var tableItemShapeLineViewModelItem in MyItems.Where(itm => itm.IsSubLine && itm.MainIndex == item.MainIndex))
                    {
                        tableItemViewModel.UpdateSubLineItems(TableChangeType.Added, tableItemShapeLineViewModelItem);
                    }
                }
                return tableItemViewModel;
            }
            return null;
        }

        protected override void OnItemRemoved(ITableItemRefBase item)
        {
            //SubLine
            var tableItemViewModel = MyItems.FirstOrDefault(itm => itm.DataItem == item);
            // The lookup gives null for an item that was never wrapped. Only sub lines need
            // unlinking, and this happens before the base class removes the row.
            if (tableItemViewModel is { IsSubLine: true })
            {
                GetMainLine(tableItemViewModel)?.UpdateSubLineItems(TableChangeType.Removed, tableItemViewModel);
            }
            base.OnItemRemoved(item);
        }

        /// <inheritdoc />
        protected override void SetBaseInformation()
        {
            DisplayName = Translation["ViewModelFactory_ShapeLine"].ToString();
        }
    }
}
