/*
 * Wraps one Yci table item view model as either the main row or a row for one single-pattern node,
 * and gives the grid its drag/drop rules and change notifications. Work on the whole collection
 * goes to the parent TableYciControlViewModel: listing items, sort indices, adding or removing
 * single-pattern rows and reordering. InitItemViewModel subscribes to the item's ItemChanged event
 * and Cleanup detaches it, so the two are called as a pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;

namespace Phx.Components.UI.VmControls.Common.Tables.Yci
{
  public class TableItemYciWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefYci, ITableItemYciViewModel, ITableItemRefNodeYci, ITableItemNodeYciViewModel>
    {
        #region Constructors

        /// <summary>
        /// Main-row wrapper, showing the item's main node.
        /// </summary>
        public TableItemYciWrapperViewModel(TableYciControlViewModel parentViewModel, ITableItemYciViewModel itemViewModel)
          : base(itemViewModel, WrapperType.MainItem, true)
        {
          ParentViewModel = parentViewModel;
          CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
        }

        /// <summary>
        /// Single-pattern wrapper, showing the given node rather than the item's main node.
        /// </summary>
        public TableItemYciWrapperViewModel(TableYciControlViewModel parentViewModel, ITableItemYciViewModel itemViewModel, ITableItemNodeYciViewModel singlePatternNode)
          : base(itemViewModel, WrapperType.SinglePatternItem, true)
        {
          ParentViewModel = parentViewModel;          
          CurrentNodeViewModel = singlePatternNode;
        }

        /// <summary>
        /// Leaves ParentViewModel and CurrentNodeViewModel unset. SetParent must run before the
        /// IsInGlobalStatus setter or any delegating method below, because they all dereference
        /// ParentViewModel.
        /// </summary>
        public TableItemYciWrapperViewModel()
        {
        }

        #endregion
        #region Properties

        /// <summary>
        /// Only main rows of IndexValue type can be dragged, while CanDrop also accepts
        /// DirectValue. For example, a DirectValue main row can be a drop target but not a drag
        /// source, and a single-pattern row is neither.
        /// </summary>
        public override bool CanDrag
        {
          get
          {
            if (!IsMainItem)
              return false;
            return ItemViewModel.ItemType is TableItemYciType.IndexValue;
          }
        }

        public override bool CanDrop => IsMainItem && (ItemViewModel.ItemType == TableItemYciType.DirectValue || ItemViewModel.ItemType == TableItemYciType.IndexValue);

        public override bool IsInGlobalStatus
        {
          get { return base.IsInGlobalStatus; }
          // The parent is told only when the value actually changes, and only after the base value
          // is stored, so it sees the new status.
          set
          {
            if (IsInGlobalStatus != value)
            {
              base.IsInGlobalStatus = value;
              ParentViewModel.SetItemToGlobalStatus(this);
            }
          }
        }

        public TableYciControlViewModel ParentViewModel { get; private set; }

        #endregion
        #region Methods

        public override void ChangeToDirectValue()
        {
          ItemViewModel.ItemType = TableItemYciType.DirectValue;
        }

        public override void ChangeToIndexValue()
        {
          ItemViewModel.ItemType = TableItemYciType.IndexValue;
        }

        public override bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem)
        {
          return true;
        }

        /// <summary>
        /// Sets the node to the item's main node, so this suits main rows only.
        /// </summary>
        public void SetParent(TableYciControlViewModel tableYciControlViewModel)
        {
          ParentViewModel = tableYciControlViewModel;
          CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
        }

        internal override void InitItemViewModel()
        {
          base.InitItemViewModel();
          ItemViewModel.ItemChanged += OnItemChanged;
        }

        public override void Cleanup()
        {
          base.Cleanup();
          // Unsubscribing removes the item view model's reference to this wrapper through the
          // event.
          ItemViewModel.ItemChanged -= OnItemChanged;
        }

        /// <summary>
        /// These overrides answer from the parent table's state. The node lists are copied with
        /// ToList before they are passed on.
        /// </summary>
        protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefYci, ITableItemYciViewModel, ITableItemRefNodeYci, ITableItemNodeYciViewModel>> GetInternalItems()
        {
          return ParentViewModel.InternalItems;
        }

        protected override int GetMaxSortIndex()
        {
          return ParentViewModel.GetMaxSortIndex();
        }

        protected override void OnAddSinglePatternItems(IList<ITableItemNodeYciViewModel> newItems)
        {
          ParentViewModel.CreateAndAddSinglePatternItems(this, newItems.ToList());
        }

        protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefYci, ITableItemYciViewModel, ITableItemRefNodeYci, ITableItemNodeYciViewModel>> OnRemoveSinglePatternItems(IList<ITableItemNodeYciViewModel> oldItems)
        {
          return ParentViewModel.OnRemoveSinglePatternItems(oldItems.ToList());
        }

        protected override void ReorderItems(int newSortIndex)
        {
          ParentViewModel.ReorderItems(this, newSortIndex);
        }

        private void OnItemChanged(object sender, EventArgs<TableItemRefYciProperties> e)
        {
          // A SortIndex change also raises notifications for the two derived sort properties, so
          // all three bindings refresh. Any other property value is ignored here.
          switch (e.Argument)
          {
            case TableItemRefYciProperties.ItemColor:
              OnPropertyChanged(() => ItemColor);
              break;
            case TableItemRefYciProperties.SortIndex:
              OnPropertyChanged(() => SortIndex);
              OnPropertyChanged(() => SortIndexForWorkWithGroup);
              OnPropertyChanged(() => SortIndexForWorkWithOrder);
              break;
          }
        }

        #endregion
    }
}
