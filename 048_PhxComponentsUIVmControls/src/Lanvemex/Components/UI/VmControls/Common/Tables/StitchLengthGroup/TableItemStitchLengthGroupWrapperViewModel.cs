/*
 * Wraps one stitch length group table item as a row of the stitch length group table, either as
 * the main item or as a single-pattern item tied to one pattern node. Drag, drop, sort index,
 * reorder and single-pattern add or remove requests are passed on to the parent table control view
 * model, which owns the row collection. Item change events are turned into property-changed
 * notifications for the bound row properties, and the node change handler follows the current node
 * as it changes. ParentViewModel must be set before any member that reaches the parent runs, and
 * Cleanup detaches both event handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.BasicData.Tables;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup;

namespace Phx.Components.UI.VmControls.Common.Tables.StitchLengthGroup
{
    public class TableItemStitchLengthGroupWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefStitchLengthGroup, ITableItemStitchLengthGroupViewModel,
        ITableItemRefNodeStitchLengthGroup, ITableItemNodeStitchLengthGroupViewModel>
    {
        /// <summary>
        /// Main-item constructor: the row follows the item's MainNodeViewModel as its current node.
        /// </summary>
        public TableItemStitchLengthGroupWrapperViewModel(TableStitchLengthGroupControlViewModel parentViewModel, ITableItemStitchLengthGroupViewModel itemViewModel)
            : base(itemViewModel, WrapperType.MainItem, true)
        {
            ParentViewModel = parentViewModel;
            CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
        }

        /// <summary>
        /// Single-pattern constructor: the row is bound to the given pattern node instead of the
        /// main node and is marked as a SinglePatternItem wrapper.
        /// </summary>
        public TableItemStitchLengthGroupWrapperViewModel(TableStitchLengthGroupControlViewModel parentViewModel, ITableItemStitchLengthGroupViewModel itemViewModel,
            ITableItemNodeStitchLengthGroupViewModel singlePatternNode)
            : base(itemViewModel, WrapperType.SinglePatternItem, true)
        {
            ParentViewModel = parentViewModel;
            CurrentNodeViewModel = singlePatternNode;
        }

        /// <summary>
        /// Leaves ParentViewModel and the current node unset, so SetParent has to be called before
        /// members that reach the parent, such as CanDrag, IsInGlobalStatus or ReorderItems.
        /// </summary>
        public TableItemStitchLengthGroupWrapperViewModel()
        {
        }

        #region Properties

        /// <summary>
        /// Switching between direct and index values is not offered for stitch length groups, so
        /// the matching Change methods below do nothing.
        /// </summary>
        public override bool CanChangeToDirectValue => false;

        public override bool CanChangeToIndexValue => false;

        /// <summary>
        /// Only main items can be dragged. Under the Pattern or PatternAndFirmware filter a
        /// firmware item stays in place; under any other filter a firmware main item can still be
        /// dragged.
        /// </summary>
        public override bool CanDrag
        {
            get
            {
                if (IsMainItem)
                {
                    if (ParentViewModel.ActiveTableFilter == TableFilter.Pattern || ParentViewModel.ActiveTableFilter == TableFilter.PatternAndFirmware)
                        if (ItemViewModel.IsFirmware)
                            return false;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Only main items accept drops; whether a given dragged item may land here is decided by
        /// CanDropItem.
        /// </summary>
        public override bool CanDrop
        {
            get
            {
                return IsMainItem;
            }
        }

        public string IndexToolTip
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The parent is told only when the value actually changes, so setting the same value twice
        /// does not call SetItemToGlobalStatus again.
        /// </summary>
        public override bool IsInGlobalStatus
        {
            get => base.IsInGlobalStatus;
            set
            {
                if (IsInGlobalStatus != value)
                {
                    // The base value is stored first so the parent already sees the new status
                    // when it is notified.
                    base.IsInGlobalStatus = value;
                    ParentViewModel.SetItemToGlobalStatus(this);
                }
            }
        }

        public TableStitchLengthGroupControlViewModel ParentViewModel { get; private set; }
        /// <summary>
        /// The text is looked up in Translation on every read.
        /// </summary>
        public string IndexValidationGroupErrorText => Translation["Table_StitchLengthGroup_IndexValidationError"].ToString();

        #endregion Properties

        #region Methods

        /// <summary>
        /// Keeps firmware and non-firmware items apart: another stitch length group wrapper is
        /// refused when its IsFirmware differs from this item's, so a firmware row dropped onto a
        /// non-firmware row gives false. Drag items of any other type are accepted.
        /// </summary>
        public override bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem)
        {
            return !(dataGridDragDropItem is TableItemStitchLengthGroupWrapperViewModel currentDragDropItem &&
                     ItemViewModel.IsFirmware != currentDragDropItem.ItemViewModel.IsFirmware);
        }

        public override void ChangeToDirectValue()
        {
        }

        public override void ChangeToIndexValue()
        {
        }

        /// <summary>
        /// Attaches a wrapper built with the parameterless constructor to its table and points it
        /// at the item's main node, as the main-item constructor does.
        /// </summary>
        public void SetParent(TableStitchLengthGroupControlViewModel tableStitchLengthGroupControlViewModel)
        {
            ParentViewModel = tableStitchLengthGroupControlViewModel;
            CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
        }

        /// <summary>
        /// Extends the base setup with a subscription to item changes; Cleanup removes the same
        /// handler.
        /// </summary>
        internal override void InitItemViewModel()
        {
            base.InitItemViewModel();
            ItemViewModel.ItemChanged += OnItemChanged;
        }

        /// <summary>
        /// Moves the NodeChanged subscription from the old node to the new one, so only the current
        /// node reports into this row. Either side may be null, for example on first assignment or
        /// when the node is cleared.
        /// </summary>
        internal override void OnCurrentNodeViewModelChanged(ITableItemNodeStitchLengthGroupViewModel oldValue, ITableItemNodeStitchLengthGroupViewModel newValue)
        {
            if (oldValue is not null)
            {
                oldValue.NodeChanged -= OnCurrentNodeViewModelChanged;
            }

            if (newValue is not null)
            {
                newValue.NodeChanged += OnCurrentNodeViewModelChanged;
            }
        }

        private void OnCurrentNodeViewModelChanged(object sender, EventArgs<TableItemRefNodeStitchLengthGroupProperties> e)
        {
            switch (e.Argument)
            {
                // case TableItemRefNodeStitchLengthGroupProperties.IsActive: (other version)
                //     break;

                // case TableItemRefNodeStitchLengthGroupProperties.Status: (other version)
                //     break;

                // case TableItemRefNodeStitchLengthGroupProperties.MotorSpeed: (other version)
                //     break;

                // case TableItemRefNodeStitchLengthGroupProperties.IsTakeupOpen: (other version)
                //     break;
            }
        }

        /// <summary>
        /// Undoes the subscriptions made in InitItemViewModel and OnCurrentNodeViewModelChanged, so
        /// the item and the node no longer hold this wrapper through their events.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            ItemViewModel.ItemChanged -= OnItemChanged;

            if (CurrentNodeViewModel is not null)
            {
                CurrentNodeViewModel.NodeChanged -= OnCurrentNodeViewModelChanged;
            }
        }

        /// <summary>
        /// The row list, the maximum sort index, single-pattern add and remove, and reordering all
        /// go to the parent table, which owns the collection of wrappers.
        /// </summary>
        protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefStitchLengthGroup, ITableItemStitchLengthGroupViewModel, ITableItemRefNodeStitchLengthGroup, ITableItemNodeStitchLengthGroupViewModel>> GetInternalItems()
        {
            return ParentViewModel.InternalItems;
        }

        protected override int GetMaxSortIndex()
        {
            return ParentViewModel.GetMaxSortIndex();
        }

        protected override void OnAddSinglePatternItems(IList<ITableItemNodeStitchLengthGroupViewModel> newItems)
        {
            // The new nodes are copied into a list with ToList before they are passed to the
            // parent.
            ParentViewModel.CreateAndAddSinglePatternItems(this, newItems.ToList());
        }

        protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefStitchLengthGroup, ITableItemStitchLengthGroupViewModel, ITableItemRefNodeStitchLengthGroup, ITableItemNodeStitchLengthGroupViewModel>> OnRemoveSinglePatternItems(IList<ITableItemNodeStitchLengthGroupViewModel> oldItems)
        {
            return ParentViewModel.OnRemoveSinglePatternItems(oldItems.ToList());
        }

        protected override void ReorderItems(int newSortIndex)
        {
            ParentViewModel.ReorderItems(this, newSortIndex);
        }

        /// <summary>
        /// Maps item property changes to the wrapper properties bound in the grid; any other
        /// property kind is ignored.
        /// </summary>
        private void OnItemChanged(object sender, EventArgs<TableItemRefStitchLengthGroupProperties> e)
        {
            TableItemRefStitchLengthGroupProperties propertyChange = e.Argument;
            switch (propertyChange)
            {
                case TableItemRefStitchLengthGroupProperties.ItemColor:
                    OnPropertyChanged(() => ItemColor);
                    break;

                // A sort index change refreshes SortIndex and both derived sort index properties.
                case TableItemRefStitchLengthGroupProperties.SortIndex:
                    OnPropertyChanged(() => SortIndex);
                    OnPropertyChanged(() => SortIndexForWorkWithGroup);
                    OnPropertyChanged(() => SortIndexForWorkWithOrder);
                    break;

                // The row shows this flag through IsNotUsedInSintralFunction, so that property is
                // the one notified.
                case TableItemRefStitchLengthGroupProperties.IsUsedInSintralFunction:
                    OnPropertyChanged(() => IsNotUsedInSintralFunction);
                    break;
            }
        }

        #endregion Methods
    }
}
