using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.Status;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.Base.Table
{
    /// <summary>
    ///     This class is the common implementation of the TableDataManager based on the concept of TableData.
    ///     To create your own TableDataManager inherit from this class and add the extension methods.
    /// </summary>
    public abstract class TableRefBaseViewModel<TDataTable, TDataTableItem, TItemViewModel>
        : TableRefBaseViewModel, ITableRefBaseViewModel<TDataTable, TDataTableItem, TItemViewModel>
        where TDataTable : ITableRefBase<TDataTableItem>
        where TDataTableItem : ITableItemRefBase
        where TItemViewModel : ITableItemRefBaseViewModel<TDataTableItem>
    {
        private readonly UiWeakEvent isUsedChangedUiWeakEvent = new UiWeakEvent();
        private readonly UiWeakEvent isReferencedChangedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        /// From here on the item view models follow the rows that the table adds and removes; the
        /// tables wrap the rows that are already there in their own constructors.
        /// </summary>
        protected TableRefBaseViewModel(TDataTable table)
        {
            DataTable = table;
            InternalItems = new AsyncObservableCollection<TItemViewModel>();
            DataTable.TableCollectionChanged += OnTableCollectionChanged;
        }

        /// <summary>
        /// Unhooks the data table, cleans up the item view models and drops the listeners.
        /// </summary>
        public override void Cleanup()
        {
            DataTable.TableCollectionChanged -= OnTableCollectionChanged;
            MyItems.OfType<TableItemRefBaseViewModel>().ForEach(itm => itm.Cleanup());
            isUsedChangedUiWeakEvent.Clear();
            isReferencedChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// The event that is fired if the IsUsed flag of <see cref="ITableItemRefBaseViewModel{TDataTableItem}"/>
        /// </summary>
        public event EventHandler<EventArgs<TItemViewModel, bool>> IsUsedChanged
        {
            // Handlers are held weakly, so a subscriber that is never unsubscribed can still be
            // collected.
            add => isUsedChangedUiWeakEvent.Add(value);
            remove => isUsedChangedUiWeakEvent.Remove(value);
        }

        /// <summary>
        /// The event that is fired if the IsReferenced flag of <see cref="ITableItemRefBaseViewModel{TDataTableItem}"/>
        /// </summary>
        public event EventHandler<EventArgs<TItemViewModel, bool>> IsReferencedChanged
        {
            add => isReferencedChangedUiWeakEvent.Add(value);
            remove => isReferencedChangedUiWeakEvent.Remove(value);
        }

        /// <summary>
        /// Fires the event <see cref="IsUsedChanged"/>
        /// </summary>
        internal override void FireIsUsedChangeEvent(ITableItemRefBaseViewModel tableItemRefBaseViewModel)
        {
            // The cast requires that every item passed in is of this table's item view model type.
            isUsedChangedUiWeakEvent.FireEvent(this,
                new EventArgs<TItemViewModel, bool>((TItemViewModel)tableItemRefBaseViewModel,
                    tableItemRefBaseViewModel.IsUsed)
            );
        }

        /// <summary>
        /// Fires the event <see cref="IsReferencedChanged"/>
        /// </summary>
        internal override void FireIsReferencedChangeEvent(ITableItemRefBaseViewModel tableItemRefBaseViewModel)
        {
            isReferencedChangedUiWeakEvent.FireEvent(this,
                new EventArgs<TItemViewModel, bool>((TItemViewModel)tableItemRefBaseViewModel,
                    tableItemRefBaseViewModel.IsReferenced)
            );
        }

        /// <summary>
        /// Called if an item was added to the table.
        /// </summary>
        protected abstract TItemViewModel OnItemAdded(TDataTableItem item);


        /// <summary>
        /// Items of the TableDataManager
        /// </summary>
        public ReadOnlyObservableCollection<TItemViewModel> Items { get; set; }



        /// <summary>
        /// This items have to be used to manipulate the viewmodel items.
        /// </summary>
        internal AsyncObservableCollection<TItemViewModel> InternalItems
        {
            // The cast assumes the base field always holds an AsyncObservableCollection of this
            // item type, which the setter below guarantees when the value is set here.
            get => (AsyncObservableCollection<TItemViewModel>)internalItems;
            set
            {
                // Assigning the same collection again returns early, so Items is only rebuilt when
                // the backing collection actually changes.
                if (InternalItems == value)
                {
                    return;
                }

                internalItems = value;
                // Items is a read-only wrapper over the new collection, so the view sees every
                // change made through InternalItems without being able to edit the list itself.
                Items = new ReadOnlyObservableCollection<TItemViewModel>(value);
            }
        }

        /// <summary>
        /// Init all used flags. This is called after loading a project
        /// or if everything must be completely refreshed 
        /// </summary>
        internal void InitUsedFlags()
        {
            // Every item's used status is recomputed through the project's used-information view
            // model, which may raise IsUsedChanged for each row.
            foreach (var itm in MyItems.OfType<TableItemRefBaseViewModel>())
            {
                ((UsedInformationViewModel)PatternProjectDataViewModel.StatusViewModel.UsedInformationViewModel).UpdateTableItemStatus(itm);
            }
        }

        /// <summary>
        /// Init all referenced flags. This is called after loading a project
        /// or if everything must be completely refreshed 
        /// </summary>
        internal void InitReferencedFlags()
        {
            foreach (var itm in MyItems.OfType<TableItemRefBaseViewModel>())
            {
                ((StatusViewModel)PatternProjectDataViewModel.StatusViewModel).ReferencedInformationViewModel.UpdateTableItemStatus(itm);
            }
        }

        /// <summary>
        ///     The data table of the container.
        /// </summary>
        public TDataTable DataTable { get; }

        /// <summary>
        /// The kind of the data table.
        /// </summary>
        public override TableKind TableKind => DataTable.Kind;

        /// <summary>
        /// Creates an item of the items list
        /// </summary>
        public virtual TDataTableItem CreateItem()
        {
            var result = DataTable.CreateItem();
            // The key comes from the table's own free-key lookup, so a new row never reuses a key
            // that is already present in the table.
            result.Key = CreateNewKey();
            // Rows created inside the template editor are marked as template rows; in every other
            // application kind the flag keeps the value the table gave it.
            if (ApplicationSettings.ApplicationKind == ApplicationKind.TemplateEditor)
            {
                result.IsFromTemplate = true;
            }

            return result;
        }

        /// <summary>
        /// Adds an item to the table
        /// </summary>
        public TItemViewModel AddItem(TDataTableItem newItem)
        {
            // The add runs inside an undoable transaction, and the item view model is created by
            // the table change handler during the add, not here.
            TransactionManagerHelper.UseTransaction((TransactionId)60072, () => DataTable.Add(newItem));

            // The view model is looked up after the add; the result is null if the table did not
            // raise the change event for this item.
            return (TItemViewModel)MyItems.FirstOrDefault(itm => itm.DataItem.Equals(newItem));
        }

        /// <summary>
        /// Removes an item from the table. Checks first if the table item can be removed <see cref="ITableItemViewModel.CanRemove"/>
        /// Uses a new transaction
        /// </summary>
        public virtual bool RemoveItem(TItemViewModel itemToRemove)
        {
            // The check comes first and short-circuits, so no transaction is opened when the row
            // cannot be removed.
            return CanRemoveItem(itemToRemove) && TransactionManagerHelper.UseTransaction((TransactionId)60075, () => DataTable.Remove(itemToRemove.DataItem));
        }

        /// <summary>
        /// An item can be removed while nothing references it; the tables add their own rules.
        /// </summary>
        public virtual bool CanRemoveItem(TItemViewModel item)
        {
            return !item.IsReferenced;
        }

        /// <inheritdoc />
        public override void ChangeLanguage()
        {
            // Items refresh their text first, then the table itself.
            InternalItems.ForEach(itm => itm.ChangeLanguage());
            base.ChangeLanguage();
        }

        /// <summary>
        ///     Called after item was removed
        /// </summary>
        protected virtual void OnItemRemoved(ITableItemRefBase item)
        {
            // Matching is by reference on the data item, which differs from AddItem, where Equals
            // is used.
            var viewModel = MyItems.FirstOrDefault(itm => itm.DataItem == item);


            // A removal for a row that has no view model is ignored.
            if (viewModel != null)
            {
                // The view model leaves the visible list on the UI thread first and is only then
                // cleaned up, so the view never binds to a cleaned-up item.
                InternalItems.RemoveSyncToUiThread((TItemViewModel)viewModel);
                ((TableItemRefBaseViewModel)viewModel).Cleanup();
            }
        }

        /// <summary>
        /// Creates a free key for this table.
        /// </summary>
        private Key16 CreateNewKey()
        {
            // Table kinds without a case below keep the empty key, so CreateItem hands back an
            // item whose key is Key16.Empty.
            Key16 result = Key16.Empty;
            switch (TableKind)
            {

                // Each table kind asks its own table interface for a free key, and the cast fails
                // at runtime if DataTable does not implement the interface matching TableKind.
                case TableKind.ShapeLine:
                    result = ((ITableRefShapeLine)this.DataTable).GetFreeMainKey();
                    break;
                case TableKind.ShapeMark:
                    result = ((ITableRefShapeMark)this.DataTable).GetNextFreeKey();
                    break;
                case TableKind.SintralPrint:
                    result = ((ITableRefSintralPrint)this.DataTable).GetNextFreeKey();
                    break;
                case TableKind.RowRangeMark:
                    result = ((ITableRefRowRangeMark)DataTable).GetNextFreeMainKey();
                    break;
                case TableKind.FabricPiece:
                    result = ((ITableRefFabricPiece)DataTable).GetNextFreeMainKey();
                    break;
                case TableKind.GradingPoint:
                    result = ((ITableRefGradingPoint)DataTable).GetNextFreeMainKey();
                    break;
                case TableKind.ControlDimensioning:
                    result = ((ITableRefControlDimensioning)DataTable).GetNextFreeMainKey();
                    break;
                case TableKind.Dimensioning:
                    result = ((ITableRefDimensioning)DataTable).GetNextFreeMainKey();
                    break;
                case TableKind.KnittingRangeType:
                    result = ((ITableRefKnittingRange)DataTable).GetNextFreeMainKey();
                    break;
                case TableKind.Yarn:
                    result = ((ITableRefYarn)DataTable).GetNextFreeKey();
                    break;
                case TableKind.Jacquard:
                    result = ((ITableRefJacquard)DataTable).GetNextFreeMainKey();
                    break;
                case TableKind.Measurement2:
                    result = ((ITableRefMeasurement)DataTable).GetNextFreeMainKey();
                    break;
                case TableKind.Formula:
                    result = ((ITableRefFormula)DataTable).GetNextFreeMainKey();
                    break;
                case TableKind.GlobalSintralFunctionCall:
                    result = ((ITableRefGlobalSintralFunctionCall)DataTable).GetNextFreeMainKey();
                    break;
                case TableKind.RowSintralFunctionCall:
                    result = ((ITableRefRowSintralFunctionCall)DataTable).GetNextFreeKey();
                    break;
                case TableKind.StitchDensity:
                    result = ((ITableRefStitchDensity)DataTable).GetNextFreeMainKey();
                    break;
                case TableKind.ColorCombination:
                    result = ((ITableRefColorCombination)DataTable).GetNextFreeKey();
                    break;
                case TableKind.YarnFeeding:
                    result = ((ITableRefYarnFeeding)DataTable).GetNextFreeKey();
                    break;
                case TableKind.FournisseurGroups:
                    result = ((ITableRefFournisseurGroup)DataTable).GetNextFreeKey();
                    break;
                case TableKind.FormBorderColor:
                    result = ((ITableRefFormBorderColor)DataTable).GetNextFreeKey();
                    break;
                case TableKind.FormMarks:
                    result = ((ITableRefFormMarks)DataTable).GetNextFreeKey();
                    break;
                case TableKind.FormPiece:
                    result = ((ITableRefFormPiece)DataTable).GetNextFreeKey();
                    break;
                case TableKind.NeedleBedDistance:
                    result = ((ITableRefNeedleBedDistance)DataTable).GetNextFreeKey();
                    break;
            }


            return result;
        }

        private void OnTableCollectionChanged(object sender,
            EventArgs<Enum, ITableItemRefBase> e)
        {
            // The first argument is the change kind and the second is the row; only Added and
            // Removed are handled and every other change type is ignored.
            var tableChange = (TableChangeType)e.FirstArgument;
            var item = (TDataTableItem)e.SecondArgument;

            switch (tableChange)
            {
                // View models are created while the table adds the row, so they exist by the time
                // the add completes and AddItem can find them.
                case TableChangeType.Added:
                    OnItemAdded(item);
                    break;
                // Removal is handled after the data row is gone, so a removal that does not
                // complete leaves the view model in place.
                case TableChangeType.Removed:
                    OnItemRemoved(item);
                    break;
            }
        }
    }
}
