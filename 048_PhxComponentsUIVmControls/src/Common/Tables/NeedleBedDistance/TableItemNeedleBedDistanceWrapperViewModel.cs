/*
 * Wraps one needle-bed-distance item view model as a table row. Color and sort index are read from
 * and written to the wrapped item, while global-status changes, reordering, the sibling list and
 * the maximum sort index are routed to the parent table view model. InitItemViewModel subscribes
 * to the item's ItemChanged event and Cleanup unsubscribes, so item changes raise PropertyChanged
 * for ItemColor or SortIndex on the wrapper. The parameterless constructor leaves ParentViewModel
 * null, so SetParent must run before those parent-routed members are used.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleBedDistanceRef;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Phx.Components.UI.VmControls.Common.Tables.NeedleBedDistance
{
    public class TableItemNeedleBedDistanceWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefNeedleBedDistance, ITableItemNeedleBedDistanceViewModel>
    {
        public TableItemNeedleBedDistanceWrapperViewModel(TableNeedleBedDistanceControlViewModel parentViewModel, ITableItemNeedleBedDistanceViewModel itemViewModel) :
            base(itemViewModel, true)
        {
            ParentViewModel = parentViewModel;
        }

        public TableItemNeedleBedDistanceWrapperViewModel()
        {
        }

        public bool CanEditIndex
        {
            get { return false; }
        }

        public string IndexToolTip
        {
            get { return string.Empty; }
        }

        public override bool IsInGlobalStatus
        {
            get { return base.IsInGlobalStatus; }
            set
            {
                // The comparison keeps the parent from being notified when the status is set to
                // the value it already has.
                if (IsInGlobalStatus != value)
                {
                    base.IsInGlobalStatus = value;
                    // The parent is called after the base stores the value, so it sees the row's
                    // new status.
                    ParentViewModel.SetItemToGlobalStatus(this);
                }
            }
        }

        public override DataColor ItemColor
        {
            get { return ItemViewModel.ItemColor; }
            set
            {
                // No PropertyChanged is raised here; OnItemChanged raises it when the item reports
                // an ItemColor change.
                if (ItemColor != value)
                {
                    ItemViewModel.ItemColor = value;
                }
            }
        }

        public TableNeedleBedDistanceControlViewModel ParentViewModel { get; private set; }

        internal override void InitItemViewModel()
        {
            base.InitItemViewModel();
            // This pairs with the unsubscribe in Cleanup; without Cleanup the item keeps a
            // reference to this wrapper through the handler.
            ItemViewModel.ItemChanged += OnItemChanged;
        }

        /// <summary>
        /// Sibling rows come from the parent's InternalItems, so ParentViewModel must be set before
        /// this is called.
        /// </summary>
        protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefNeedleBedDistance, ITableItemNeedleBedDistanceViewModel>> GetInternalItems()
        {
            return ParentViewModel.InternalItems;
        }

        public void SetParent(TableNeedleBedDistanceControlViewModel tableColorControlViewModel)
        {
            ParentViewModel = tableColorControlViewModel;
        }

        public override ushort SortIndex
        {
            get { return ItemViewModel.SortIndex; }
            set
            {
                if (SortIndex != value)
                {
                    // The item stores the index before the parent reorders, so the parent sees
                    // this row's new position; setting 3 on a row at 1 stores 3, then calls
                    // ReorderItems(this, 3).
                    ItemViewModel.SortIndex = value;
                    ReorderItems(value);
                }
            }
        }

        public override void Cleanup()
        {
            base.Cleanup();
            ItemViewModel.ItemChanged -= OnItemChanged;
        }

        protected override int GetMaxSortIndex()
        {
            return ParentViewModel.GetMaxSortIndex();
        }

        private void ReorderItems(int newSortIndex)
        {
            ParentViewModel.ReorderItems(this, newSortIndex);
        }

        private void OnItemChanged(object sender, EventArgs<TableItemRefNeedleBedDistanceProperties> e)
        {
            // Any other property value is ignored, so no notification is raised for it.
            switch (e.Argument)
            {
                case TableItemRefNeedleBedDistanceProperties.ItemColor:
                    OnPropertyChanged(() => ItemColor);
                    break;

                case TableItemRefNeedleBedDistanceProperties.SortIndex:
                    OnPropertyChanged(() => SortIndex);
                    break;
            }
        }
    }
}
