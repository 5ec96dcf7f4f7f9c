/*
 * Wraps each row of a form piece reference table in a TableItemFormPieceViewModel and keeps every
 * row's combinable list current. Either constructor first resolves the project view model through
 * its parent chain, then wraps every row already in DataTable through OnItemAdded. Whenever a row
 * view model is added or removed, every row in InternalItems rebuilds its combinable list, because
 * one piece's options depend on which other pieces exist. Row changes come back through
 * FireItemChangeEvent and are raised again on the table's weak ItemChanged event with the row
 * attached.
 */
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table;
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormPieceRef
{
    /// <summary>
    /// ViewModel for the FormPieceTable
    /// </summary>
    public class TableFormPieceViewModel : TableRefBaseViewModel<ITableRefFormPiece, ITableItemRefFormPiece, ITableItemFormPieceViewModel>, ITableFormPieceViewModel
    {
        /// <summary>
        /// Fires the item change event.
        /// </summary>
        /// <param name="tableItemColorCombinationViewModel">The table item form piece view model.</param>
        /// <param name="e">The <see cref="System.EventArgs{TableItemRefFormPieceProperties}"/> instance containing the event data.</param>
        internal void FireItemChangeEvent(ITableItemFormPieceViewModel tableItemColorCombinationViewModel, EventArgs<TableItemRefFormPieceProperties> e)
        {
            // Pairs the changed row view model with the changed property taken from e, so
            // table-level subscribers learn both which row changed and what changed on it.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemFormPieceViewModel, TableItemRefFormPieceProperties>(tableItemColorCombinationViewModel, e.Argument));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableFormPieceViewModel" /> class.
        /// </summary>
        /// <param name="singlePatternDataViewModel">Specified pattern.</param>
        /// <param name="table">The table.</param>
        public TableFormPieceViewModel(SinglePatternDataViewModel singlePatternDataViewModel, ITableRefFormPiece table)
            : base(table)
        {
            // Only SinglePatternDataViewModel is set on this path, so PatternElementLocalViewModel
            // stays null; the other constructor does the reverse.
            SinglePatternDataViewModel = singlePatternDataViewModel;
            this.PatternProjectDataViewModel = singlePatternDataViewModel.ParentViewModel.PatternCollectionViewModel.PatternProjectDataViewModel;
            // Rows that exist before construction are wrapped here one by one, after the parent
            // links and the project view model have been set.
            foreach (ITableItemRefFormPiece item in DataTable)
            {
                OnItemAdded(item);
            }
        }

        /// <summary>
        /// Builds the table for a local pattern element; here the project view model is taken
        /// directly from the element's parent, not through a pattern collection.
        /// </summary>
        public TableFormPieceViewModel(PatternElementLocalViewModel patternElementLocalViewModel, ITableRefFormPiece table)
            : base(table)
        {
            PatternElementLocalViewModel = patternElementLocalViewModel;
            this.PatternProjectDataViewModel = patternElementLocalViewModel.ParentViewModel.PatternProjectDataViewModel;
            foreach (ITableItemRefFormPiece item in DataTable)
            {
                OnItemAdded(item);
            }
        }

        public override IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        /// <summary>
        /// Gets the pattern element local view model.
        /// </summary>
        /// <value>The pattern element local view model.</value>
        public IPatternElementLocalViewModel PatternElementLocalViewModel { get; }

        /// <summary>
        /// Gets the single pattern data view model.
        /// </summary>
        /// <value>The single pattern data view model.</value>
        public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

        /// <summary>
        /// Occurs when [item change event].
        /// </summary>
        public event EventHandler<EventArgs<ITableItemFormPieceViewModel, TableItemRefFormPieceProperties>> ItemChanged
        {
            // Subscribers are held by the UiWeakEvent rather than a plain delegate field, and
            // Cleanup drops them all at once.
            add { this.itemChangedUiWeakEvent.Add(value); }
            remove { this.itemChangedUiWeakEvent.Remove(value); }
        }

        /// <summary>
        /// The item changed UI weak event.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();


        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            // Subscribers are cleared after the base cleanup so that no listener outlives the view
            // model.
            itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Called when item added.
        /// </summary>
        /// <param name="item">The item.</param>
        protected sealed override ITableItemFormPieceViewModel OnItemAdded(ITableItemRefFormPiece item)
        {
            // Skips a row that already has a view model, so a row is wrapped only once and null is
            // returned for a repeat. The method is sealed because the constructors call it, so no
            // subclass override can run before the subclass is constructed.
            if (MyItems.All(itm => itm.DataItem != item))
            {
                var newEntry = new TableItemFormPieceViewModel(this, item);

                // The new entry reaches InternalItems through Factory.AddSyncToUiThread before the
                // refresh loop below, so that loop also covers the new row.
                Factory.AddSyncToUiThread(this.InternalItems, newEntry);

                //alle Formpieces sollen über die Verfügbarkeit informiert werden
                foreach (ITableItemFormPieceViewModel item2 in InternalItems)
                {
                    item2.UpdateCombinableList();
                }

                return newEntry;
            }
            return null;
        }

        /// <summary>
        /// Called when [item removed].
        /// </summary>
        /// <param name="item">The item which was removed.</param>
        protected override void OnItemRemoved(ITableItemRefBase item)
        {
            // The base removal runs first, so the refresh below reaches only the rows that remain.
            base.OnItemRemoved(item);

            //alle Formpieces sollen über die Verfügbarkeit informiert werden
            foreach (ITableItemFormPieceViewModel item1 in InternalItems)
            {
                item1.UpdateCombinableList();
            }
        }

        /// <summary>
        /// Sets the base information.
        /// </summary>
        protected override void SetBaseInformation()
        {
            // The white icon key is built from the base key, so "Dummy16" becomes "Dummy16_White".
            IconResource = "Dummy16";
            IconWhiteResource = this.IconResource + "_White";
            DisplayName = this.Translation["Formpiece"].ToString();
        }
    }
}
