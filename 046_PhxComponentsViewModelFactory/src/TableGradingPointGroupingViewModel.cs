/*
 * Table view model for grading point groupings. The constructor stores the parent grading view
 * model and then wraps each data item already in the table. OnItemAdded creates a wrapper only for
 * a data item that has none yet, and adds it to the item list on the UI thread. The pattern
 * project view model is reached by walking three parent links.
 */
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;

namespace Phx.Components.ViewModelFactory
{
    public class TableGradingPointGroupingViewModel : TableRefBaseViewModel<ITableRefGradingPointGrouping,
            ITableItemRefGradingPointGrouping, ITableItemGradingPointGroupingViewModel>, ITableGradingPointGroupingViewModel
    {
        public TableGradingPointGroupingViewModel(GradingDataViewModel parentViewModel,
            ITableRefGradingPointGrouping table) : base(table)
        {
            // This assignment must come before the loop. Each new item view model syncs its
            // grading points through ParentViewModel.ParentViewModel, which would still be null
            // otherwise.
            ParentViewModel = parentViewModel;
            foreach (ITableItemRefGradingPointGrouping itm in DataTable)
            {
                OnItemAdded(itm);
            }
        }

        public GradingDataViewModel ParentViewModel { get; }

        /// <summary>
        /// Sealed because the constructor calls it.
        /// </summary>
        protected sealed override ITableItemGradingPointGroupingViewModel OnItemAdded(
            ITableItemRefGradingPointGrouping item)
        {
            // Wrappers are matched to data items by reference. A data item that is already wrapped
            // returns null and is not added twice.
            if (MyItems.All(itm => itm.DataItem != item))
            {
                var itemGpG = new TableItemGradingPointGroupingViewModel(this, item);
                Factory.AddSyncToUiThread(InternalItems, itemGpG);
                return itemGpG;
            }

            return null;
        }

        protected override void SetBaseInformation()
        {
        }

        /// <summary>
        /// The chain runs from this table to GradingDataViewModel, then two more parent levels up.
        /// </summary>
        public override IPatternProjectDataViewModel PatternProjectDataViewModel =>
            ParentViewModel.ParentViewModel.ParentViewModel;
    }
}
