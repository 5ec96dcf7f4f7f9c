/*
 * Holds the yarn-measure wheel table as a collection of row view models, one per data item. It
 * builds them at construction and as items are added. New items start with a correction of zero.
 * Row-level changes reach this table through FireItemChangeEvent, which re-raises them on the weak
 * ItemChanged event tagged with the originating row. Its display name comes from the translation
 * resources.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnMeasureNpRef;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnMeasureWheelRef
{
    public class TableYarnMeasureWheelViewModel : TableRefParameterBaseViewModel<ITableRefYarnMeasureWheel, ITableItemRefYarnMeasureWheel, ITableItemYarnMeasureWheelViewModel, ITableItemRefNodeYarnMeasureWheel, ITableItemNodeYarnMeasureWheelViewModel>,
        ITableYarnMeasureWheelViewModel
    {
	    private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

	    public TableYarnMeasureWheelViewModel(PatternProject.PatternProjectDataViewModel parentViewModel, ITableRefYarnMeasureWheel table)
		    : base(parentViewModel, table)
	    {
		    // Stored before the loop below so the parent is available while the row view models
		    // are being created.
		    this.ParentViewModel = parentViewModel;

		    // Wraps every item already present in the data table. Because OnItemAdded is sealed,
		    // this constructor call always reaches the implementation in this class.
		    foreach(var item in this.DataTable)
		    {
			    OnItemAdded(item);
		    }
        }

	    public override ITableItemRefYarnMeasureWheel CreateItem()
	    {
		    var newItem = base.CreateItem();
		    // Every freshly created row starts with a correction of 0 rather than whatever default
		    // the base created.
		    newItem.MainNode.Correction = 0;
		    return newItem;
	    }

        public override IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel;

        public event EventHandler<EventArgs<ITableItemYarnMeasureWheelViewModel, TableItemRefYarnMeasureWheelProperties>> ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        public override void Cleanup()
        {
	        base.Cleanup();
            itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Called by each row's change handler; it pairs the row view model with the changed
        /// property so table subscribers know which row changed.
        /// </summary>
        internal void FireItemChangeEvent(ITableItemYarnMeasureWheelViewModel tableItemYarnMeasureWheelViewModel, EventArgs<TableItemRefYarnMeasureWheelProperties> e)
        {
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemYarnMeasureWheelViewModel, TableItemRefYarnMeasureWheelProperties>(tableItemYarnMeasureWheelViewModel, e.Argument));
        }

	    protected sealed override ITableItemYarnMeasureWheelViewModel OnItemAdded(ITableItemRefYarnMeasureWheel item)
	    {
            // Guards against wrapping the same data item twice; a duplicate returns null and
            // nothing is added.
            if (MyItems.All(itm => itm.DataItem != item))
            {
	            var item2 = new TableItemYarnMeasureWheelViewModel(this, item);

	            Factory.AddSyncToUiThread(InternalItems, item2);
	            return item2;
            }

            return null;
	    }

	    protected override void SetBaseInformation()
	    {
		    // Looks up the title under the translation key and uses its string form as the table's
		    // display name.
		    DisplayName = base.Translation["Tables_YarnMeasureWheel_Title"].ToString();
	    }
    }
}
