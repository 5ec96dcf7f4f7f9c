/*
 * Wraps one YCLI table item for a grid row, either as the item's main row or as the row of one
 * single-pattern node, and routes list operations to the owning TableYcliControlViewModel. The
 * protected overrides for listing, sorting and adding or removing single-pattern rows all forward
 * to ParentViewModel, so it must be set before the base class calls them. Item type decides drag
 * and drop: only an Index main row can be dragged, while Index or DirectValue main rows accept
 * drops. Item change events become property notifications for color and sort index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;

namespace Phx.Components.UI.VmControls.Common.Tables.Ycli
{
    public class TableItemYcliWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefYcli, ITableItemYcliViewModel, ITableItemRefNodeYcli, ITableItemNodeYcliViewModel>
    {
        #region constructor
        /// <summary>
        /// Main row: its current node is the item's main node.
        /// </summary>
        public TableItemYcliWrapperViewModel(TableYcliControlViewModel parentViewModel, ITableItemYcliViewModel itemViewModel) : base(itemViewModel, WrapperType.MainItem)
        {
            ParentViewModel = parentViewModel;
            CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
        }

        /// <summary>
        /// Single-pattern row: shows the given node instead of the main node.
        /// </summary>
        public TableItemYcliWrapperViewModel(TableYcliControlViewModel parentViewModel, ITableItemYcliViewModel itemViewModel, ITableItemNodeYcliViewModel singlePatternNode) : base(itemViewModel, WrapperType.SinglePatternItem)
        {
            ParentViewModel = parentViewModel;
            CurrentNodeViewModel = singlePatternNode;
        }

        /// <summary>
        ///     Use only for unit tests
        /// </summary>
        public TableItemYcliWrapperViewModel()
        : base()
        {
        }
        #endregion

        #region properties

        /// <inheritdoc />
        public override bool CanDrag => IsMainItem && ItemViewModel.ItemType == TableItemYcliType.Index;

        /// <inheritdoc />
        public override bool CanDrop => IsMainItem && (ItemViewModel.ItemType == TableItemYcliType.DirectValue ||
                                                       ItemViewModel.ItemType == TableItemYcliType.Index);

        /// <inheritdoc />
        public override void ChangeToDirectValue()
        {
            // Afterwards the row can still accept drops but can no longer be dragged, because
            // CanDrag requires Index.
            ItemViewModel.ItemType = TableItemYcliType.DirectValue;
        }

        /// <inheritdoc />
        public override void ChangeToIndexValue()
        {
            // A main row becomes draggable again once its type is Index.
            ItemViewModel.ItemType = TableItemYcliType.Index;
        }

        public override bool IsInGlobalStatus
        {
            get => base.IsInGlobalStatus;
            set
            {
                // The parent is told only on an actual change, and only after the base value is
                // set, so it sees the new status.
                if (IsInGlobalStatus != value)
                {
                    base.IsInGlobalStatus = value;
                    ParentViewModel.SetItemToGlobalStatus(this);
                }
            }
        }

        /// <summary>
        /// Set by the constructors or SetParent; the parameterless constructor leaves it null until
        /// SetParent is called.
        /// </summary>
        public TableYcliControlViewModel ParentViewModel { get; private set; }
        #endregion

        #region public methods
        /// <inheritdoc />
        public override bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem)
        {
            // Every drop item is accepted here; the type rules sit in CanDrop.
            return true;
        }

        /// <summary>
        /// Besides linking the parent, this resets the current node to the main node, so a
        /// single-pattern row then shows the main node.
        /// </summary>
        public void SetParent(TableYcliControlViewModel tableYcliControlViewModel)
        {
            ParentViewModel = tableYcliControlViewModel;
            CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;

        }

        /// <summary>
        /// The handler is attached after the base initialization.
        /// </summary>
        internal override void InitItemViewModel()
        {
            base.InitItemViewModel();
            ItemViewModel.ItemChanged += OnItemChanged;
        }

        /// <summary>
        /// The handler is detached after the base cleanup, so ItemViewModel must still be set at
        /// that point.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            ItemViewModel.ItemChanged -= OnItemChanged;
        }
        #endregion

        #region protected methods

        protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefYcli, ITableItemYcliViewModel, ITableItemRefNodeYcli, ITableItemNodeYcliViewModel>> GetInternalItems()
        {
            // Rows come from the parent, so sorting and grouping see every row of the table, not
            // just this one.
            return ParentViewModel.InternalItems;
        }

        protected override int GetMaxSortIndex()
        {
            return ParentViewModel.GetMaxSortIndex();
        }

        protected override void OnAddSinglePatternItems(IList<ITableItemNodeYcliViewModel> newItems)
        {
            // The new nodes are copied into a list before being handed to the parent, which builds
            // and inserts their rows.
            ParentViewModel.CreateAndAddSinglePatternItems(this, newItems.ToList());
        }

        protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefYcli, ITableItemYcliViewModel, ITableItemRefNodeYcli, ITableItemNodeYcliViewModel>> OnRemoveSinglePatternItems(
            IList<ITableItemNodeYcliViewModel> oldItems)
        {
            // The parent returns the rows it removed for the given nodes.
            return ParentViewModel.OnRemoveSinglePatternItems(oldItems.ToList());
        }

        protected override void ReorderItems(int newSortIndex)
        {
            // The parent moves this row to the requested sort index and adjusts the others.
            ParentViewModel.ReorderItems(this, newSortIndex);
        }
        #endregion

        #region private methods

        /// <summary>
        /// Only color and sort index changes are passed on; a sort index change refreshes all three
        /// sort-index properties together, and any other property is ignored.
        /// </summary>
        private void OnItemChanged(object sender, EventArgs<TableItemRefYcliProperties> e)
        {
            switch (e.Argument)
            {
                case TableItemRefYcliProperties.ItemColor:
                    OnPropertyChanged(() => ItemColor);
                    break;
                case TableItemRefYcliProperties.SortIndex:
                    OnPropertyChanged(() => SortIndex);
                    OnPropertyChanged(() => SortIndexForWorkWithGroup);
                    OnPropertyChanged(() => SortIndexForWorkWithOrder);
                    break;
            }
        }
        #endregion
    }
}
