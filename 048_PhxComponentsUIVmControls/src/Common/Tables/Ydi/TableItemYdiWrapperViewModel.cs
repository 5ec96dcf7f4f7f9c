/*
 * Wraps one Ydi table item view model as a grid row, either as the main item or as one
 * single-pattern node, and groups that node's track values into rails of two tracks each. A
 * constructor or SetParent sets ParentViewModel and CurrentNodeViewModel and then runs InitRails.
 * InitRails builds the rails and sets VisibleRails, which switches each rail's IsVisible. Sorting,
 * reordering and adding or removing single-pattern rows are passed to the parent table view model.
 * The item's ItemChanged event is subscribed in InitItemViewModel, removed in Cleanup, and relayed
 * as property-change notifications.
 */
namespace Phx.Components.UI.VmControls.Common.Tables.Ydi
{
    using System.Collections.Generic;
    using System.Linq;

    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.UI.BasicControls.Contracts;
    using Phx.Components.UI.VmControls.Common.Tables.Base;
    using Phx.Components.UI.VmControls.Common.Tables.Ydi.DetailView;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;

    public class TableItemYdiWrapperViewModel : TableItemBaseWrapperViewModel<
                                                    ITableItemRefYdi,
                                                    ITableItemYdiViewModel,
                                                    ITableItemRefNodeYdi,
                                                    ITableItemNodeYdiViewModel>
    {
        /// <summary>
        /// Backing field for VisibleRails. It starts at 0, so an assignment of 0 on a new instance
        /// changes nothing.
        /// </summary>
        private byte visibleRails;

        /// <summary>
        /// Each new rail is inserted at index 0, so the list holds the highest track pair first.
        /// </summary>
        public IList<YdRailViewModel> Rails { get; } = new List<YdRailViewModel>();

        public TableItemYdiWrapperViewModel(
            TableYdiControlViewModel parentViewModel, 
            ITableItemYdiViewModel itemViewModel)
            : base(itemViewModel, WrapperType.MainItem, true)
        {
            this.ParentViewModel = parentViewModel;
            // The main-item row shows the item's main node rather than a single-pattern node.
            this.CurrentNodeViewModel = this.ItemViewModel.MainNodeViewModel;
            // InitRails reads both ParentViewModel and CurrentNodeViewModel, so it has to run
            // after they are assigned.
            this.InitRails();
        }

        public byte VisibleRails
        {
            get => this.visibleRails;
            set
            {
                // Rails are updated only when the count actually changes.
                if (this.VisibleRails != value)
                {
                    this.visibleRails = value;
                    if (this.Rails != null)
                    {
                        foreach (var ydRailViewModel in this.Rails)
                        {
                            // A rail is shown when its first track number is below twice the
                            // count. With VisibleRails 4 the limit is 8, so rails starting at
                            // tracks 1, 3, 5 and 7 are shown and the rail starting at 9 is hidden.
                            if (this.VisibleRails*2 > ydRailViewModel.TrackA.Track)
                            {
                                ydRailViewModel.IsVisible = true;
                            }
                            else
                            {
                                ydRailViewModel.IsVisible = false;
                            }
                        }
                    }
                }
            }
        }

        private void InitRails()
        {
            // Eight rails are used when no machine data is reachable or the template editor is
            // active.
            var trackColumnValue = 8;
            // When ParentViewModel is null the whole null-conditional chain yields null and the
            // default stays. PatternProjectDataViewModel itself is read without a null check.
            if (this.ParentViewModel?
                .PatternProjectDataViewModel
                .PatternCollectionViewModel?
                .MachineDataViewModel?
                .MachineData is not null && !TableBaseControlViewModel.IsTemplateEditor)
            {
                // Two tracks make one rail. For example, 16 tracks give 8 rails, and integer
                // division gives 8 rails for 17 tracks.
                trackColumnValue = this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineTrackYcConfigViewModel.TrackCount / 2;
            }

            // Track numbers start at 1 and advance by two, each rail pairing track and track + 1.
            // Six track values give rails at 1, 3 and 5. Rails is not cleared first, so each
            // further call adds another full set.
            for (byte track = 1; track < this.CurrentNodeViewModel.TrackValues.Count() + 1; track+=2)
            {
                var item = new YdRailViewModel
                {
                    TrackA = this.CurrentNodeViewModel[track], 
                    TrackB = this.CurrentNodeViewModel[(byte)(track + 1)],
                };
                this.Rails.Insert(0, item);
            }

            // The cast to byte wraps any value above 255.
            this.VisibleRails = (byte)trackColumnValue;
        }

        /// <summary>
        /// This is the single-pattern row: it shows the given node instead of the item's main node.
        /// </summary>
        public TableItemYdiWrapperViewModel(
            TableYdiControlViewModel parentViewModel, 
            ITableItemYdiViewModel itemViewModel,
            ITableItemNodeYdiViewModel singlePatternNode)
            : base(itemViewModel, WrapperType.SinglePatternItem, true)
        {
            this.ParentViewModel = parentViewModel;
            this.CurrentNodeViewModel = singlePatternNode;
            this.InitRails();
        }

        /// <summary>
        /// Leaves the parent and node unset and Rails empty until SetParent is called.
        /// </summary>
        public TableItemYdiWrapperViewModel()
        {

        }

        public override bool CanDrag => this.IsMainItem 
                                        && false /* other version: (this.ItemViewModel.ItemType == TableItemYdiType.Step || this.ItemViewModel.ItemType == TableItemYdiType.Note) */;

        public override bool CanDrop => this.IsMainItem 
                                        && false /* other version: (this.ItemViewModel.ItemType == TableItemYdiType.Step || this.ItemViewModel.ItemType == TableItemYdiType.Note) */;

        public override bool IsInGlobalStatus
        {
            get => base.IsInGlobalStatus;
            set
            {
                // The parent is told only on a real change, and it receives this wrapper.
                // ParentViewModel must already be set.
                if (this.IsInGlobalStatus != value)
                {
                    base.IsInGlobalStatus = value;
                    this.ParentViewModel.SetItemToGlobalStatus(this);
                }
            }
        }

        /// <summary>
        /// Passes the track number straight to the current node, using the same 1-based numbering
        /// as InitRails.
        /// </summary>
        public ITableItemNodeYdiTrackValueViewModel this[byte track] => this.CurrentNodeViewModel[track];

        public TableYdiControlViewModel ParentViewModel { get; private set; }

        /// <summary>
        /// Accepts every drag-drop item, whatever its type.
        /// </summary>
        public override bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem)
        {
            return true;
        }

        /// <summary>
        /// Completes an instance made with the parameterless constructor and always binds it to the
        /// main node.
        /// </summary>
        public void SetParent(TableYdiControlViewModel tableYdiControlViewModel)
        {
            this.ParentViewModel = tableYdiControlViewModel;
            this.CurrentNodeViewModel = this.ItemViewModel.MainNodeViewModel;

            this.InitRails();
        }

        internal override void InitItemViewModel()
        {
            base.InitItemViewModel();
            
            // This subscription is paired with the removal in Cleanup.
            this.ItemViewModel.ItemChanged += this.OnItemChanged;
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // Detaching stops the item view model from keeping this wrapper reachable through the
            // event.
            this.ItemViewModel.ItemChanged -= this.OnItemChanged;
        }

        /// <summary>
        /// Uses the parent's full row list, so a row works on its siblings through the parent.
        /// </summary>
        protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefYdi, ITableItemYdiViewModel, ITableItemRefNodeYdi, ITableItemNodeYdiViewModel>> GetInternalItems()
        {
            return this.ParentViewModel.InternalItems;
        }

        protected override int GetMaxSortIndex()
        {
            return this.ParentViewModel.GetMaxSortIndex();
        }

        /// <summary>
        /// Passes a copy of the new nodes, so later changes to the incoming list do not reach the
        /// parent.
        /// </summary>
        protected override void OnAddSinglePatternItems(IList<ITableItemNodeYdiViewModel> newItems)
        {
            this.ParentViewModel.CreateAndAddSinglePatternItems(this, newItems.ToList());
        }

        protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefYdi, ITableItemYdiViewModel, ITableItemRefNodeYdi, ITableItemNodeYdiViewModel>> OnRemoveSinglePatternItems(IList<ITableItemNodeYdiViewModel> oldItems)
        {
            return this.ParentViewModel.OnRemoveSinglePatternItems(oldItems.ToList());
        }

        protected override void ReorderItems(int newSortIndex)
        {
            // The parent rearranges the rows, so this wrapper only names itself and the target
            // index.
            this.ParentViewModel.ReorderItems(this, newSortIndex);
        }

        private void OnItemChanged(object sender, System.EventArgs<TableItemRefYdiProperties> e)
        {
            var arg = e.Argument;

            // Only colour and sort-index changes are relayed; other properties are ignored. A
            // sort-index change raises three notifications so that bindings on all three
            // sort-index views refresh.
            switch (arg)
            {
                case TableItemRefYdiProperties.ItemColor:
                    this.OnPropertyChanged(() => this.ItemColor);
                    break;
                case TableItemRefYdiProperties.SortIndex:
                    this.OnPropertyChanged(() => this.SortIndex);
                    this.OnPropertyChanged(() => this.SortIndexForWorkWithGroup);
                    this.OnPropertyChanged(() => this.SortIndexForWorkWithOrder);
                    break;
            }
        }
    }
}
