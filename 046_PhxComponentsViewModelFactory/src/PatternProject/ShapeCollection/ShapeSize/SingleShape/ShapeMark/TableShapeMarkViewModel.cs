/*
 * Builds and holds the view models for the shape-mark rows of one table under a single-shape view
 * model. The constructor wraps each row already in the table through OnItemAdded, which skips rows
 * that are already wrapped and adds new wrappers to InternalItems via AddSyncToUiThread.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using System.Linq;
using static Phx.Components.ViewModelFactory.Factory;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark
{
    public class TableShapeMarkViewModel : TableRefBaseViewModel<ITableRefShapeMark, ITableItemRefShapeMark, ITableItemShapeMarkViewModel>, ITableShapeMarkViewModel
    {
        public TableShapeMarkViewModel(SingleShapeDataViewModel parentViewModel,
                                        ITableRefShapeMark table)
            : base(table)
        {
            ParentViewModel = parentViewModel;

            foreach (ITableItemRefShapeMark item in DataTable)
            {
                OnItemAdded(item);
            }
        }

        public SingleShapeDataViewModel ParentViewModel { get; }

        /// <summary>
        /// Walks four parent levels up from the single-shape view model.
        /// </summary>
        public override IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel;

        /// <summary>
        /// Returns null and adds nothing when an existing item view model already wraps this row,
        /// so no row is wrapped twice.
        /// </summary>
        protected sealed override ITableItemShapeMarkViewModel OnItemAdded(ITableItemRefShapeMark item)
        {
            if (MyItems.All(itm => (itm.DataItem != item)) == true)
            {
                var tableItemViewModel = new TableItemShapeMarkViewModel(this, item);

                AddSyncToUiThread(InternalItems, tableItemViewModel);

                return tableItemViewModel;
            }

            return null;
        }

        protected override void SetBaseInformation()
        {
            DisplayName = Translation["ShapeMarkLineVectorGks_ShapeMarkLinePoint"].ToString();
        }
    }
}
