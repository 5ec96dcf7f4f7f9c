/*
 * Wraps a formula reference table in a view model, creating one item view model per data item. It
 * does this the same way as the other reference tables: the constructor passes each existing item
 * through OnItemAdded and then sets the used and referenced flags. CreateItem prepares a new
 * formula data item with an index and one size-specific data entry per shape size. GetNewItemText
 * and GetNewFormulaDescriptionValidation support quick adding by proposing a free default name and
 * supplying a description validator. Table-level ItemChanged subscribers are notified through
 * FireItemChangeEvent.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using ValidationHelper = Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula {

    public class TableFormulaViewModel : TableRefBaseViewModel<ITableRefFormula, ITableItemRefFormula, ITableItemFormulaViewModel>, ITableFormulaViewModel {

        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        #region Init
        public TableFormulaViewModel(GradingDataViewModel parentViewModel, ITableRefFormula table) : base(table) {
            ParentViewModel = parentViewModel;

            // Every existing data item is wrapped first, so the flag initialisation below runs
            // over the complete item list.
            foreach (var item in DataTable) {
                OnItemAdded(item);
            }

            //Set FormulaUsedFlags
            InitUsedFlags();
            InitReferencedFlags();
        }
        #endregion Init

        public GradingDataViewModel ParentViewModel { get; }

        public override IPatternProjectDataViewModel PatternProjectDataViewModel {
            get { return ParentViewModel.ParentViewModel.PatternProjectDataViewModel; }
        }

        public override void Cleanup() {
            base.Cleanup();
            itemChangedUiWeakEvent.Clear();
        }

        public override ITableItemRefFormula CreateItem() {
            var newItem = base.CreateItem();
            // The new item is placed after the existing ones. For example, with three items it
            // gets Index 3.
            newItem.Index = Items.Count;
            // Adds one size-specific entry per shape size of the shape collection, each tagged
            // with that size's Id. If there are no shape sizes, the item gets no entries.
            foreach (var shapeSize in ParentViewModel.ParentViewModel.ShapeSizeCollection) {
                var sizeSpecificData = newItem.CreateSizeSpecificMeasurementOrFormulaData();
                sizeSpecificData.ShapeSizeId = shapeSize.Id;
                newItem.AddSizeSpecificMeasurementOrFormulaData(sizeSpecificData);
            }
            return newItem;
        }

        #region Quick Add
        public string GetNewItemText() {
            string testSizeName;
            int dummyName = 0;
            // Counts up from 1 until the translated prefix plus the number matches no existing
            // Description exactly. If names 1 and 2 exist it returns 3, but if only name 2 exists
            // it returns 1.
            do {
                dummyName++;
                testSizeName = Translation["NewFormulaDummy"] + " " + dummyName;
            } while (Items.Any(itm => itm.Description == testSizeName));

            return testSizeName;
        }

        public Validator GetNewFormulaDescriptionValidation() {
            // The validation rules come from the shape collection-level view model, two levels up,
            // rather than from this table.
            return ValidationHelper.GetNewMeasurementOrFormulaDescriptionValidation(ParentViewModel.ParentViewModel);
        }
        #endregion Quick Add

        public event EventHandler<EventArgs<ITableItemFormulaViewModel, TableItemRefFormulaProperties>> ItemChanged {
            add { this.itemChangedUiWeakEvent.Add(value); }
            remove { this.itemChangedUiWeakEvent.Remove(value); }
        }

        internal void FireItemChangeEvent(ITableItemFormulaViewModel tableItem, EventArgs<TableItemRefFormulaProperties> e) {
            // Combines the item and the property from e into one event argument for table-level
            // listeners.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemFormulaViewModel, TableItemRefFormulaProperties>(tableItem, e.Argument));
        }

        protected sealed override ITableItemFormulaViewModel OnItemAdded(ITableItemRefFormula item) {
            // A data item that is already wrapped, compared by reference, yields null and adds
            // nothing.
            if (MyItems.All(itm => itm.DataItem != item)) {
                var tableItemFormulaViewModel = new TableItemFormulaViewModel(this, item);
                Factory.AddSyncToUiThread(InternalItems, tableItemFormulaViewModel);
                return tableItemFormulaViewModel;
            }
            return null;
        }

        protected override void SetBaseInformation() { }
    }
}
