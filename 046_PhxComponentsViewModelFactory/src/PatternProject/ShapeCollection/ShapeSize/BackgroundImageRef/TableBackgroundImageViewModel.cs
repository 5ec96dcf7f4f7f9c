/*
 * Wraps each row of a background image reference table in an item view model and relays per-item
 * property changes to table-level listeners. The constructor calls OnItemAdded for every row
 * already in DataTable. OnItemAdded creates a TableItemBackgroundImageViewModel only for rows that
 * are not yet wrapped and passes it to Factory.AddSyncToUiThread for InternalItems. Item view
 * models report their changes through FireItemChangeEvent, which re-raises them on ItemChanged
 * together with the item that changed. PatternProjectDataViewModel is not stored here; it is read
 * two levels up the parent chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.BackgroundImageRef;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.BackgroundImageRef
{
    /// <summary>
    /// view model for the background image reference table
    /// </summary>
    public class TableBackgroundImageViewModel : TableRefBaseViewModel<ITableRefBackgroundImage, ITableItemRefBackgroundImage, ITableItemBackgroundImageViewModel>, ITableBackgroundImageViewModel
    {
        #region Constructors and Destructors

        /// <param name="parentViewModel">
        /// The parent view model
        /// </param>
        /// <param name="table">
        /// The table
        /// </param>
        public TableBackgroundImageViewModel(
            ShapeSizeDataViewModel parentViewModel, 
            ITableRefBackgroundImage table)
            : base(table)
        {
            // The parent is assigned before the loop, so item view models created there already
            // see a table whose ParentViewModel and PatternProjectDataViewModel can be read.
            ParentViewModel = parentViewModel;

            // Wraps the rows that exist at construction time. Rows added later reach OnItemAdded
            // through the base class, not through this loop.
            foreach (var value in DataTable)
            {
                OnItemAdded(value);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the parent shape size data view model
        /// </summary>
        public ShapeSizeDataViewModel ParentViewModel { get; }

        /// <summary>
        /// Gets the pattern project data view model.
        /// </summary>
        public override IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel.ParentViewModel.PatternProjectDataViewModel;
        #endregion
        #region Public Methods and Operators

        /// <summary>
        /// Holds the ItemChanged subscribers. The add and remove accessors go through it, so
        /// handlers are kept only here.
        /// </summary>
        readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        /// <summary>Occurs when an item property has been changed.</summary>
        public event EventHandler<EventArgs<ITableItemBackgroundImageViewModel, TableItemRefBackgroundImageProperties>>
            ItemChanged {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // The table's ItemChanged subscribers are dropped after the base cleanup has run.
            itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// fire ItemChange Event to Repository
        /// </summary>
        internal void FireItemChangeEvent(ITableItemBackgroundImageViewModel tableItemSintralPrintViewModel, 
                                          EventArgs<TableItemRefBackgroundImageProperties> e)
        {
            // Turns an item-level event into a table-level one. The table is the sender, and the
            // args pair the item view model with the property taken from e.Argument, so one
            // handler on the table can tell which row changed.
            itemChangedUiWeakEvent.FireEvent(
                this, 
                new EventArgs<ITableItemBackgroundImageViewModel, TableItemRefBackgroundImageProperties>(
                    tableItemSintralPrintViewModel, 
                    e.Argument));
        }

        protected sealed override ITableItemBackgroundImageViewModel OnItemAdded(
            ITableItemRefBackgroundImage item)
        {
            // Reference check against DataItem prevents a second view model for the same row. For
            // example, if rows A and B are already wrapped, calling OnItemAdded(A) again finds a
            // match, creates nothing and returns null. Callers must therefore handle a null
            // result.
            if (MyItems.All(itm => itm.DataItem != item))
            {
                var itemViewModel = new TableItemBackgroundImageViewModel(this, item);
                Factory.AddSyncToUiThread(InternalItems, itemViewModel);
                return itemViewModel;
            }

            return null;
        }

        /// <summary>
        /// Empty override; this table sets no base information.
        /// </summary>
        protected override void SetBaseInformation()
        {
            
        }

     

        #endregion
    }
}
