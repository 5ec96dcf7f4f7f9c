/*
 * Wraps a presser foot correction table item view model as one table row, shown either as the main
 * item or as one single-pattern node, and sets the rules for dragging, dropping and switching
 * between direct and index values. List access, the maximum sort index, reordering and adding or
 * removing single-pattern rows are all handed to the parent table view model. ItemChanged events
 * from the item view model are subscribed in InitItemViewModel and removed in Cleanup, and each is
 * turned into property-change notifications for the bound row. The parent must be set through a
 * constructor or SetParent before any member that reads ParentViewModel runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;

namespace Phx.Components.UI.VmControls.Common.Tables.PresserFootCorrection
{
    /// <summary>
    /// ViewModel for Table Item Presser Foot Correction Type with ViewModel Wrapper
    /// </summary>
    public class TableItemPresserFootCorrectionWrapperViewModel :TableItemBaseWrapperViewModel<ITableItemRefPresserFootCorrection, ITableItemPresserFootCorrectionViewModel, ITableItemRefNodePresserFootCorrection, ITableItemNodePresserFootCorrectionViewModel>
    {
        #region Ctor

        /// <summary>
        /// Main-item row: the current node is the item's own main node.
        /// </summary>
        public TableItemPresserFootCorrectionWrapperViewModel(TablePresserFootCorrectionControlViewModel parentViewModel, ITableItemPresserFootCorrectionViewModel itemViewModel)
            : base(itemViewModel, WrapperType.MainItem, true)
        {
            ParentViewModel = parentViewModel;
            CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
        }

        /// <summary>
        /// Single-pattern row: the same item is shown through the given pattern node instead of its
        /// main node.
        /// </summary>
        public TableItemPresserFootCorrectionWrapperViewModel(TablePresserFootCorrectionControlViewModel parentViewModel, ITableItemPresserFootCorrectionViewModel itemViewModel, ITableItemNodePresserFootCorrectionViewModel singlePatternNode)
            : base(itemViewModel, WrapperType.SinglePatternItem, true)
        {
            ParentViewModel = parentViewModel;
            CurrentNodeViewModel = singlePatternNode;
        }

        /// <summary>
        /// Leaves ParentViewModel and CurrentNodeViewModel unset, and SetParent assigns them later.
        /// </summary>
        public TableItemPresserFootCorrectionWrapperViewModel()
        {
        }
        #endregion

        #region Context Menu
        
        public override bool CanChangeToDirectValue
        {
            // Switching to a direct value is offered only for Index items whose
            // IsUsedInSintralFunction is false. The cast requires the item view model to also
            // implement ITableItemRefParameterBaseViewModel, or it throws InvalidCastException.
            get { return ItemViewModel.ItemType == TableItemPresserFootCorrectionType.Index && !((ITableItemRefParameterBaseViewModel)ItemViewModel).IsUsedInSintralFunction; }
        }
        public override bool CanChangeToIndexValue
        {
            // The reverse switch has no usage check, so any DirectValue item can become an index.
            get { return ItemViewModel.ItemType == TableItemPresserFootCorrectionType.DirectValue; }
        }
      
        #endregion

        #region Cell/Row Drag and Drop

        public override bool CanDrag
        {
            get
            {
                if (IsMainItem)
                {
                    // Under the User or All filter a firmware main item cannot be dragged, and
                    // under any other filter the firmware flag is not checked.
                    if (ParentViewModel.ActiveTableFilter == Phx.Components.UI.BasicControls.Enums.TableFilter.User || ParentViewModel.ActiveTableFilter == Phx.Components.UI.BasicControls.Enums.TableFilter.All)
                    {
                        if (((ITableItemRefParameterBaseViewModel)ItemViewModel).IsFirmware)
                            return false;
                    }
                // Only DirectValue or Index main items drag, and single-pattern rows never do.
                return ItemViewModel.ItemType == TableItemPresserFootCorrectionType.DirectValue || ItemViewModel.ItemType == TableItemPresserFootCorrectionType.Index;
                }

                return false;
            }
        }

        public override bool CanDrop
        {
            get
            {
                // Checks only the row kind and item type. Whether the firmware flags match is
                // decided in CanDropItem.
                return IsMainItem && (ItemViewModel.ItemType == TableItemPresserFootCorrectionType.DirectValue || ItemViewModel.ItemType == TableItemPresserFootCorrectionType.Index);
            }
        }

        public string IndexToolTip
        {
            get
            {
                // Only direct values get tooltip text from Translation, and index items get an
                // empty string.
                if (ItemViewModel.ItemType == TableItemPresserFootCorrectionType.DirectValue)
                    return Translation["Table_DirectValue"].ToString();

                return string.Empty;
            }

        }
        #endregion

        #region Context menu Commands

        public override void ChangeToDirectValue()
        {
            ItemViewModel.ItemType = TableItemPresserFootCorrectionType.DirectValue;
        }

        public override void ChangeToIndexValue()
        {
            ItemViewModel.ItemType = TableItemPresserFootCorrectionType.Index;
        }

        #endregion

        #region Properties
        public override bool IsInGlobalStatus
        {
            get { return base.IsInGlobalStatus; }
            set
            {
                // The parent is told only when the value really changes, and only after the base
                // value is stored, so SetItemToGlobalStatus sees the new state. Setting the same
                // value again does nothing.
                if (IsInGlobalStatus != value)
                {
                    base.IsInGlobalStatus = value;
                    ParentViewModel.SetItemToGlobalStatus(this);
                }
            }
        }

        public TablePresserFootCorrectionControlViewModel ParentViewModel { get; private set; }
        #endregion

        #region Overrides of TableItemBaseWrapperViewModel

        public override bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem)
        {
            // A dragged item that is not a presser foot correction wrapper is accepted. Otherwise
            // both rows must be firmware, or both must not be.
            var entry = (dataGridDragDropItem as  TableItemPresserFootCorrectionWrapperViewModel);
            if (entry == null)
                return true;
            return ((ITableItemRefParameterBaseViewModel)ItemViewModel).IsFirmware == ((ITableItemRefParameterBaseViewModel)entry.ItemViewModel).IsFirmware;
        }

        #endregion
        #region Implementation

        #region Implementation of ITableItemWrapperViewModel

        public void SetParent(TablePresserFootCorrectionControlViewModel tablePresserFootCorrectionControlViewModel)
        {
            ParentViewModel = tablePresserFootCorrectionControlViewModel;
            CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
        }

        #endregion

        #region Overrides of TablItemBaseWrapperViewModel

        internal override void InitItemViewModel()
        {
            base.InitItemViewModel();
            // Paired with the unsubscribe in Cleanup. Without Cleanup, the item view model keeps a
            // reference to this wrapper.
            ItemViewModel.ItemChanged += OnItemChanged;
        }

        public override void Cleanup()
        {
            base.Cleanup();
            ItemViewModel.ItemChanged -= OnItemChanged;

        }
        #endregion

        #region Overrides of TablItemBaseWrapperViewModel

        protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefPresserFootCorrection, ITableItemPresserFootCorrectionViewModel, ITableItemRefNodePresserFootCorrection, ITableItemNodePresserFootCorrectionViewModel>> GetInternalItems()
        {
            // The row list, maximum sort index and reordering all come from the parent, so every
            // wrapper of one table shares the same ordering.
            return ParentViewModel.InternalItems;
        }
        protected override int GetMaxSortIndex()
        {
            return ParentViewModel.GetMaxSortIndex();
        }

        protected override void OnAddSinglePatternItems(IList<ITableItemNodePresserFootCorrectionViewModel> newItems)
        {
            // ToList hands the parent a copy of the incoming nodes rather than the caller's list.
            ParentViewModel.CreateAndAddSinglePatternItems(this, newItems.ToList());
        }

        protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefPresserFootCorrection, ITableItemPresserFootCorrectionViewModel, ITableItemRefNodePresserFootCorrection, ITableItemNodePresserFootCorrectionViewModel>> OnRemoveSinglePatternItems(IList<ITableItemNodePresserFootCorrectionViewModel> oldItems)
        {
            return ParentViewModel.OnRemoveSinglePatternItems(oldItems.ToList());
        }

        protected override void ReorderItems(int newSortIndex)
        {
            ParentViewModel.ReorderItems(this, newSortIndex);
        }

        #endregion

        #endregion

        #region EventHandler

        private void OnItemChanged(object sender,EventArgs<TableItemRefPresserFootCorrectionProperties> e)
        {
            // Maps item property changes to row notifications, and any argument not listed here is
            // ignored.
            switch (e.Argument)
            {
                case TableItemRefPresserFootCorrectionProperties.ItemColor:
                    OnPropertyChanged(() => ItemColor);
                    break;
                case TableItemRefPresserFootCorrectionProperties.SortIndex:
                    // SortIndexForWorkWithGroup and SortIndexForWorkWithOrder are refreshed
                    // together with SortIndex.
                    OnPropertyChanged(() => SortIndex);
                    OnPropertyChanged(() => SortIndexForWorkWithGroup);
                    OnPropertyChanged(() => SortIndexForWorkWithOrder);
                    break;
                case TableItemRefPresserFootCorrectionProperties.ItemType:
                    // The tooltip depends on ItemType, so it is refreshed when the type switches.
                    OnPropertyChanged(() => IndexToolTip);
                    break;
                // case TableItemRefPresserFootCorrectionProperties.IsFixed: (other version)
                //     // IsFixed is received here but raises no notification.
                //     break;
                case TableItemRefPresserFootCorrectionProperties.IsUsedInSintralFunction:
                    OnPropertyChanged(() => IsNotUsedInSintralFunction);
                    break;
            }

        }

        #endregion

    }
}
