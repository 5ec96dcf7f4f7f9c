/*
 * Wraps a table of row-range-mark references as a view model holding one item view model per table
 * row. The constructor sends each existing data item through OnItemAdded, which skips duplicates
 * and adds new view models on the UI thread. Item view models report property changes through
 * FireItemChangeEvent, which republishes them as ItemChanged with the item attached.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef
{
    public class TableRowRangeMarkViewModel : TableRefBaseViewModel<ITableRefRowRangeMark, ITableItemRefRowRangeMark, ITableItemRowRangeMarkViewModel>, ITableRowRangeMarkViewModel
    {
        /// <summary>
        /// This event is raised when an item within table has been changed.
        /// </summary>
        public event EventHandler<EventArgs<ITableItemRowRangeMarkViewModel, TableItemRefRowRangeMarkProperties>> ItemChanged
        {
            // Handlers are stored in itemChangedUiWeakEvent rather than in a normal delegate
            // field, and Cleanup clears them.
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }
        //
        // -------------------------------------------------- Constructors ---------------------------------------------------
        //
        public TableRowRangeMarkViewModel(ITableRefRowRangeMark table)
            : base(table)
        {
            // DataTable is filled by the base constructor, so existing rows are wrapped here; the
            // duplicate check in OnItemAdded keeps repeated rows from being wrapped twice.
            foreach (var element in DataTable)
            {
                OnItemAdded(element);
            }
        }
        //
        // ------------------------------------------------ Public methods ---------------------------------------------------
        //
        /// <summary>
        /// Gets the patternProjectDataViewModel.
        /// </summary>
        public override IPatternProjectDataViewModel PatternProjectDataViewModel => null;
        //
        // ---------------------------------------------- Non-public methods -------------------------------------------------
        //
        internal void FireItemChangeEvent(ITableItemRowRangeMarkViewModel tableItemRowRangeMarkViewModel,
            EventArgs<TableItemRefRowRangeMarkProperties> e)
        {
            // Turns the item's single-argument property event into a two-argument event, so
            // subscribers learn both which item changed and which property changed.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemRowRangeMarkViewModel, TableItemRefRowRangeMarkProperties>(tableItemRowRangeMarkViewModel,
                e.Argument));
        }

        protected sealed override ITableItemRowRangeMarkViewModel OnItemAdded(ITableItemRefRowRangeMark item)
        {
            // Data items are compared by reference; an item that is already wrapped returns null
            // and nothing is added.
            if(MyItems.All(itm => itm.DataItem != item))
            {
                var tableItemRowRangeMarkViewModel = new TableItemRowRangeMarkViewModel(this, item);
                Factory.AddSyncToUiThread<ITableItemRowRangeMarkViewModel>(InternalItems, tableItemRowRangeMarkViewModel);
                return tableItemRowRangeMarkViewModel;
            }
            return null;
        }

        public override void Cleanup()
        {
            // Subscribers are dropped before the base cleanup, so none of them is called during or
            // after the teardown.
            itemChangedUiWeakEvent.Clear();
            base.Cleanup();
        }


        /// <summary>
        /// Sets the basic information for a new instance.
        /// </summary>
        protected override void SetBaseInformation()
        {
            DisplayName = Translation["RowMark_ControlDataFindReplaceDialog"].ToString();
            BackgroundColor = ApplicationSettings.DefaultColors.ColorGroupSintral;
            IconResource = "RowRangeMark16";
            // The white icon name is derived by suffix, giving "RowRangeMark16_White".
            IconWhiteResource = IconResource + "_White";
        }

        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
    }
}
