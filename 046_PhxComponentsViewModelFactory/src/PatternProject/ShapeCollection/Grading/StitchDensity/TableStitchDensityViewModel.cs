/*
 * Builds a table view model over an ITableRefStitchDensity for the grading data view model that
 * owns it. The constructor wraps every existing data item in a TableItemStitchDensityViewModel,
 * then initialises the used and referenced flags from the base class. OnItemAdded guards against
 * wrapping the same data item twice. Rows report their changes back through FireItemChangeEvent,
 * which re-raises them on ItemChanged with the row attached, so one subscription covers the whole
 * table.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.StitchDensity
{
    public class TableStitchDensityViewModel
        : TableRefBaseViewModel<ITableRefStitchDensity, ITableItemRefStitchDensity, ITableItemStitchDensityViewModel>, ITableStitchDensityViewModel
    {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        public TableStitchDensityViewModel(
            GradingDataViewModel parentViewModel,
            ITableRefStitchDensity table
        )
            : base(table)
        {
            ParentViewModel = parentViewModel;

            // Rows are created before the flag initialisation below, so the flags are computed
            // over the full set of rows.
            foreach (var item in DataTable)
            {
                OnItemAdded(item);
            }

            InitUsedFlags();
            InitReferencedFlags();
        }


        public GradingDataViewModel ParentViewModel { get; }

        public override IPatternProjectDataViewModel PatternProjectDataViewModel =>
            ParentViewModel.ParentViewModel.ParentViewModel;

        protected sealed override ITableItemStitchDensityViewModel OnItemAdded(ITableItemRefStitchDensity item)
        {
            // Duplicate guard: if a row already wraps this exact data item, nothing is added and
            // null is returned.
            if (MyItems.All(itm => itm.DataItem != item))
            {
                var itemViewModel = new TableItemStitchDensityViewModel(this, item);
                // The new row is added to InternalItems through the factory's AddSyncToUiThread
                // helper rather than by a direct Add.
                Factory.AddSyncToUiThread<ITableItemStitchDensityViewModel>(InternalItems, itemViewModel);
                return itemViewModel;
                
            }

            return null;
            
        }

        protected override void SetBaseInformation()
        {
        }

        public event EventHandler<EventArgs<ITableItemStitchDensityViewModel, TableItemRefStitchDensityProperties>> ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        /// <summary>
        /// Called by each row after its own ItemChanged. It combines the row and the changed
        /// property into a two-argument event, with the table as sender.
        /// </summary>
        internal void FireItemChangeEvent(
            TableItemStitchDensityViewModel tableItemStitchDensityViewModel,
            EventArgs<TableItemRefStitchDensityProperties> e)
        {
            itemChangedUiWeakEvent.FireEvent(this,
                new EventArgs<ITableItemStitchDensityViewModel, TableItemRefStitchDensityProperties>(
                    tableItemStitchDensityViewModel, e.Argument));
        }
    }
}
