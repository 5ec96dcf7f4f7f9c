/*
 * Wraps a plating yarn carrier reference table in a view model that holds one item view model per
 * data item and relays item changes to subscribers through a weak UI event. The constructor sets
 * ParentViewModel first, then replays each item already in DataTable through OnItemAdded. Item
 * view models get this instance and report changes via FireItemChangeEvent, which re-raises them
 * with the changed item attached. Cleanup clears subscribers before base cleanup.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.PlatingYarnCarrierRef
{
    #region Documentation

    ///<summary>
    ///Class TablePlatingYarnCarrierViewModel.
    ///Implements the <see cref="Phx.Components.ViewModelFactory.Base.Table.TableRefBaseViewModel" />
    ///Implements the <see cref="ITablePlatingYarnCarrierViewModel" />
    /// </summary>

    #endregion

    public class TablePlatingYarnCarrierViewModel : TableRefBaseViewModel<ITableRefPlatingYarnCarrier, ITableItemRefPlatingYarnCarrier, ITableItemPlatingYarnCarrierViewModel>, ITablePlatingYarnCarrierViewModel
    {
        #region Constructors

        public TablePlatingYarnCarrierViewModel(OrderDataViewModel parentViewModel, ITableRefPlatingYarnCarrier table) :
            base(table)
        {
            ParentViewModel = parentViewModel;

            // Existing rows get their view models here; OnItemAdded skips any data item that is
            // already wrapped.
            foreach (var tableItemRefPlatingYarnCarrier in DataTable)
            {
                OnItemAdded(tableItemRefPlatingYarnCarrier);
            }
        }

        #endregion

        #region further properties

        public IOrderDataViewModel OrderDataViewModel => ParentViewModel;
        public OrderDataViewModel ParentViewModel { get; }

        /// <summary>
        /// Walks three parent levels up from this table.
        /// </summary>
        public override IPatternProjectDataViewModel PatternProjectDataViewModel =>
            ParentViewModel.ParentViewModel.ParentViewModel;

        #endregion

        #region Private

        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        #endregion

        #region interface ITablePlatingYarnCarrierViewModel

        public event EventHandler<EventArgs<ITableItemPlatingYarnCarrierViewModel, TableItemRefPlatingYarnCarrierProperties>> ItemChanged
        {
            add { itemChangedUiWeakEvent.Add(value); }
            remove { itemChangedUiWeakEvent.Remove(value); }
        }

        #endregion

        #region interface IRepositoryBase

        public override void Cleanup()
        {
            // Subscribers are dropped before the base cleanup runs.
            itemChangedUiWeakEvent.Clear();
            base.Cleanup();
        }

        #endregion

        #region internal methods

        internal void FireItemChangeEvent(ITableItemPlatingYarnCarrierViewModel tableItemPlatingYarnCarrierViewModel, EventArgs<TableItemRefPlatingYarnCarrierProperties> e)
        {
            // Combines the item view model with the changed property from e.Argument into one
            // two-value argument.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemPlatingYarnCarrierViewModel, TableItemRefPlatingYarnCarrierProperties>(tableItemPlatingYarnCarrierViewModel, e.Argument));
        }

        #endregion

        #region Protected Overrides

        protected sealed override ITableItemPlatingYarnCarrierViewModel OnItemAdded(ITableItemRefPlatingYarnCarrier item)
        {
            // Returns null for a duplicate: if the same data item arrives twice, only the first
            // call creates a view model.
            if (MyItems.All(itm => itm.DataItem != item))
            {
                var newItem = new TableItemPlatingYarnCarrierViewModel(this, item);
                // The new item is added to the collection through its UI-thread sync method.
                InternalItems.AddSyncToUiThread(newItem);
                return newItem;
            }

            return null;
        }

        /// <summary>
        /// Empty override; nothing is set here.
        /// </summary>
        protected override void SetBaseInformation()
        {
        }

        #endregion
    }
}
