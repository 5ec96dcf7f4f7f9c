/*
 * Wraps a fabric-piece reference table in a view model whose item list mirrors the table's data
 * items. The constructor stores the parent and then passes each existing data item through
 * OnItemAdded. OnItemAdded creates one item view model per data item and adds it to InternalItems
 * through Factory.AddSyncToUiThread. FireItemChangeEvent republishes a single item's property
 * change on the table-level ItemChanged event, and Cleanup empties that event's subscriber list
 * after the base cleanup.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.FabricPiece {

    public class TableFabricPieceViewModel : TableRefBaseViewModel<ITableRefFabricPiece, ITableItemRefFabricPiece, ITableItemFabricPieceViewModel>,
        ITableFabricPieceViewModel {

        /// <summary>
        /// Backs the ItemChanged event: its add and remove accessors route here, and Cleanup clears
        /// it.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();


        #region Init
        public TableFabricPieceViewModel(GradingDataViewModel parentViewModel, ITableRefFabricPiece table) : base(table) {
            ParentViewModel = parentViewModel;

            // The return value is ignored because OnItemAdded already puts the new view model into
            // InternalItems.
            foreach (var item in DataTable) {
                OnItemAdded(item);
            }
        }
        #endregion Init


        public GradingDataViewModel ParentViewModel { get; }

        public override IPatternProjectDataViewModel PatternProjectDataViewModel {
            // Resolves two levels up: the grading data view model's own parent supplies the
            // project data view model.
            get { return ParentViewModel.ParentViewModel.PatternProjectDataViewModel; }
        }


        public event EventHandler<EventArgs<ITableItemFabricPieceViewModel, TableItemRefFabricPieceProperties>> ItemChanged {
            add { itemChangedUiWeakEvent.Add(value); }
            remove { itemChangedUiWeakEvent.Remove(value); }
        }

        public override void Cleanup() {
            base.Cleanup();
            itemChangedUiWeakEvent.Clear();
        }

        internal void FireItemChangeEvent(TableItemFabricPieceViewModel tableItemFabricPieceViewModel, EventArgs<TableItemRefFabricPieceProperties> e) {
            // Pairs the sending item with the changed property from e, so ItemChanged listeners
            // learn both which item and which property changed.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemFabricPieceViewModel, TableItemRefFabricPieceProperties>(tableItemFabricPieceViewModel, e.Argument));
        }

        protected sealed override ITableItemFabricPieceViewModel OnItemAdded(ITableItemRefFabricPiece item) {
            // Returns null when this data item is already wrapped. Interface operands compare by
            // reference here, so a table that yields the same item twice gets only one view model.
            if (MyItems.All(itm => itm.DataItem != item)) {
                var tableItemFabricPieceViewModel = new TableItemFabricPieceViewModel(this, item);
                Factory.AddSyncToUiThread(InternalItems, tableItemFabricPieceViewModel);
                return tableItemFabricPieceViewModel;
            }
            return null;
        }

        protected override void SetBaseInformation() { }
    }
}
