/*
 * Keeps a yarn feeding table in step with the yarn carriers that are in use. The constructor fills
 * YarnCarrierCollection from the parent order's used carriers that have a base position and a
 * non-zero track. It wraps every existing row in an item view model and creates a row for each
 * such carrier that has none. Once RecolorSlimStateViewModel is assigned, changes in its carrier
 * table run UpdateYarnFeedingControl, which rebuilds the carrier list, removes rows of carriers no
 * longer present and adds one row per thread of each carrier's assigned yarn color. Those handlers
 * do nothing between a Started and a Completed technical processing message, and Cleanup detaches
 * all subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnToColorAssignmentRef;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YarnFeeding
{
    public class TableYarnFeedingViewModel : TableRefBaseViewModel<ITableRefYarnFeeding, ITableItemRefYarnFeeding, ITableItemYarnFeedingViewModel>, ITableYarnFeedingViewModel, IEventAggregatorConsumer<TechnicalProcessingStatusMessage>
    {
        /// <inheritdoc />
        public TableYarnFeedingViewModel(OrderDataViewModel parentViewModel, ITableRefYarnFeeding table) : base(table)
        {
            // Registers for TechnicalProcessingStatusMessage so Handle can set the processing
            // flag; Cleanup unsubscribes.
            EventAggregator.Subscribe(this);

            // Must be set before the loop below, which reads the carriers from
            // ParentViewModel.TableYc.
            ParentViewModel = parentViewModel;

            // Reset YarnCarrierCollection
            foreach (ITableItemRefYc itemRefYc in ParentViewModel.TableYc.Where(item => item.IsUsed).ToList())
            {
                // Carriers with BasePosition.None or track 0 never enter the collection;
                // UpdateYarnFeedingControl applies the same filter.
                if (itemRefYc.BasePosition != BasePosition.None && itemRefYc.Track != 0)
                {
                    YarnCarrierCollection.Add(itemRefYc);
                }
            }

            // Wraps each row already in the table; OnItemAdded returns null for rows that already
            // have a view model.
            foreach (ITableItemRefYarnFeeding itemRefYarnFeeding in DataTable)
            {
                OnItemAdded(itemRefYarnFeeding);
            }

            // Add used YCs
            foreach (ITableItemRefYc itemRefYc in YarnCarrierCollection)
            {
                // Only a carrier without any row gets one, e.g. a used carrier with key 3 and no
                // row receives a single new row with YarnCarrierKey 3 and no yarn key set.
                if (!ContainsYarnCarrierKey(itemRefYc.Key) && itemRefYc.BasePosition != BasePosition.None && itemRefYc.Track != 0)
                {
                    ITableItemRefYarnFeeding itemRef = DataTable.CreateItem(DataTable.GetNextFreeKey()) ;
                    itemRef.YarnCarrierKey = itemRefYc.Key;
                }
            }
        }

        /// <summary>
        /// Backing field whose TableYcViewModel events drive UpdateYarnFeedingControl.
        /// </summary>
        private IRecolorSlimStateViewModel recolorSlimStateViewModel;

        public ObservableCollection<ITableItemRefYc> YarnCarrierCollection { get; } = new ObservableCollection<ITableItemRefYc>();

        public IRecolorSlimStateViewModel RecolorSlimStateViewModel
        {
            get => recolorSlimStateViewModel;
            // A non-null value is stored and the three carrier table handlers are attached;
            // assigning null only detaches them from the current instance and leaves the field
            // pointing at it.
            set
            {
                if (value != null)
                {
                    recolorSlimStateViewModel = value;
                    recolorSlimStateViewModel.TableYcViewModel.ItemChanged += TableYcViewModelOnItemChanged;
                    recolorSlimStateViewModel.TableYcViewModel.ItemSubNodeTechnicYarnChanged +=
                        TableYcViewModelOnItemSubNodeTechnicYarnChanged;
                    recolorSlimStateViewModel.TableYcViewModel.ItemSubNodeYarnCarrierChanged +=
                        TableYcViewModelOnItemSubNodeYarnCarrierChanged;
                }
                else if (RecolorSlimStateViewModel != null)
                {
                    recolorSlimStateViewModel.TableYcViewModel.ItemChanged -= TableYcViewModelOnItemChanged;
                    recolorSlimStateViewModel.TableYcViewModel.ItemSubNodeTechnicYarnChanged -=
                        TableYcViewModelOnItemSubNodeTechnicYarnChanged;
                    recolorSlimStateViewModel.TableYcViewModel.ItemSubNodeYarnCarrierChanged -=
                        TableYcViewModelOnItemSubNodeYarnCarrierChanged;
                }
            }
        }

        public IOrderDataViewModel OrderDataViewModel => ParentViewModel;
        public OrderDataViewModel ParentViewModel { get; }
        public override IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel.ParentViewModel.ParentViewModel;

        /// <summary>
        /// Holds ItemChanged subscribers instead of a plain delegate field; Cleanup clears it.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        public event EventHandler<EventArgs<ITableItemYarnFeedingViewModel, TableItemRefYcReportProperties>> ItemChanged
        {
            add
            {
                itemChangedUiWeakEvent.Add(value);
            }
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        /// <summary>
        /// Removes every row and then rebuilds rows from the recolor state's carrier table, so
        /// RecolorSlimStateViewModel must be set before this is called.
        /// </summary>
        public void ReloadYcData()
        {
            foreach (Key16 key in DataTable.Keys)
            {
                DataTable.Remove(key);
            }
            UpdateYarnFeedingControl();
        }

        private bool isTechnicalProcessingRunning;
        /// <summary>
        /// Any status other than Started or Completed leaves isTechnicalProcessingRunning
        /// unchanged.
        /// </summary>
        public void Handle(TechnicalProcessingStatusMessage message)
        {
            switch (message.StatusInfo)
            {
                case TechnicalProcessingStatusMessage.Status.Started:
                    isTechnicalProcessingRunning = true;
                    break;

                // case TechnicalProcessingStatusMessage.Status.Error: (other version)
                // case TechnicalProcessingStatusMessage.Status.Cancel: (other version)
                case TechnicalProcessingStatusMessage.Status.Completed:
                    isTechnicalProcessingRunning = false;
                    break;
            }
        }

        /// <summary>
        /// Undoes, in order, the aggregator subscription, the ItemChanged subscribers and the
        /// carrier table handlers, before the base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            EventAggregator.Unsubscribe( this );
            itemChangedUiWeakEvent.Clear();

            if (recolorSlimStateViewModel != null)
            {
                recolorSlimStateViewModel.TableYcViewModel.ItemChanged -= TableYcViewModelOnItemChanged;
                recolorSlimStateViewModel.TableYcViewModel.ItemSubNodeTechnicYarnChanged -= TableYcViewModelOnItemSubNodeTechnicYarnChanged;
                recolorSlimStateViewModel.TableYcViewModel.ItemSubNodeYarnCarrierChanged -= TableYcViewModelOnItemSubNodeYarnCarrierChanged;
            }

            base.Cleanup();
        }

        /// <summary>
        /// Re-raises a property change of one item as the table-level ItemChanged, pairing the item
        /// view model with the changed property taken from e.Argument.
        /// </summary>
        internal void FireItemChangeEvent(ITableItemYarnFeedingViewModel tableItemYarnFeedingViewModel, EventArgs<TableItemRefYcReportProperties> e)
        {
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemYarnFeedingViewModel, TableItemRefYcReportProperties>(tableItemYarnFeedingViewModel, e.Argument));
        }

        /// <inheritdoc />
        protected sealed override ITableItemYarnFeedingViewModel OnItemAdded(ITableItemRefYarnFeeding item)
        {
            // Prevents a second view model for the same data row; for a row already wrapped,
            // nothing is added and null is returned.
            if (MyItems.All(itm => itm.DataItem != item))
            {
                var tableItemYarnFeedingViewModel = new TableItemYarnFeedingViewModel(this, item);
                // The new view model goes into InternalItems through Factory.AddSyncToUiThread
                // rather than by a direct add.
                Factory.AddSyncToUiThread(InternalItems, tableItemYarnFeedingViewModel);

                return tableItemYarnFeedingViewModel;
            }
            return null;
        }

        /// <summary>
        /// Intentionally sets nothing for this table.
        /// </summary>
        protected override void SetBaseInformation()
        {
        }

        /// <summary>
        /// Rebuilds the carrier list from the recolor state's carrier table, removes rows of
        /// missing carriers, adds a placeholder row for new carriers and expands rows per yarn
        /// thread of each carrier's assigned color.
        /// </summary>
        private void UpdateYarnFeedingControl()
        {
            // Find active YCs
            var ycToAdd = RecolorSlimStateViewModel.TableYcViewModel.DataTable.Where(item => item.IsUsed).ToList();

            // Reset YarnCarrierCollection
            YarnCarrierCollection.Clear();
            foreach (ITableItemRefYc itemRefYc in ycToAdd)
            {
                if (itemRefYc.BasePosition != BasePosition.None && itemRefYc.Track != 0)
                {
                    YarnCarrierCollection.Add(itemRefYc);
                }
            }

            // Points each item at the carrier instance just added to the list by matching key; an
            // item whose carrier is not in the list keeps its previous selection.
            foreach (var item in Items)
            {
                ITableItemRefYc yarnCarrier = YarnCarrierCollection.FirstOrDefault(x => x.Key.Key == item.YarnCarrierKey.Key);
                if (yarnCarrier != null)
                {
                    item.SelectedYarnCarrier = yarnCarrier;
                }
            }

            // Rows removed here are also checked by the add loop below before a placeholder row is
            // created.
            var itemsToRemove = new List<ITableItemRefYarnFeeding>();

            // Check missing YCs
            if (ycToAdd.Count >= DataTable.Count)
            {
                // Runs only when the used carriers are at least as many as the rows: with 4 used
                // carriers and 3 rows, rows whose carrier key is not among them are removed; with
                // 2 carriers and 5 rows nothing is removed here. ycToAdd also counts used carriers
                // without a base position or track.
                foreach (ITableItemRefYarnFeeding itemRefYarnFeeding in DataTable)
                {
                    if (ycToAdd.FirstOrDefault(x => (x as ITableItemRefYc).Key.Key == itemRefYarnFeeding.YarnCarrierKey.Key) == null)
                    {
                        itemsToRemove.Add(itemRefYarnFeeding);
                    }
                }

                foreach (var removeItem in itemsToRemove)
                {
                    DataTable.Remove(removeItem);
                }
            }

            // Add yarn carrier with remaining states
            foreach (var yarnCarrier in ycToAdd)
            {
                // Creates one placeholder row with only the carrier key set for a listed carrier
                // that has no row yet.
                if (!ContainsYarnCarrierKey(yarnCarrier.Key) && yarnCarrier.BasePosition != BasePosition.None && yarnCarrier.Track != 0 && itemsToRemove.FirstOrDefault(x => x.Key.Key == yarnCarrier.Key.Key) == null)
                {
                    ITableItemRefYarnFeeding itemRefYarnFeeding =
                        DataTable.CreateItem(DataTable.GetNextFreeKey());
                    itemRefYarnFeeding.YarnCarrierKey = yarnCarrier.Key;
                }

                // Color expansion applies only to carriers with an assigned yarn color, a base
                // position and a non-zero track; an assignment key not found in the yarn to color
                // table is skipped.
                if (yarnCarrier.AssignedYarnColor.Key != Key16.Empty.Key && yarnCarrier.BasePosition != BasePosition.None && yarnCarrier.Track != 0)
                {
                    ITableItemYarnToColorAssignmentViewModel yarnToColorAssignmentRef = ParentViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.TableYarnToColorAssignmentViewModel.Items.FirstOrDefault(x => x.Key.Key == yarnCarrier.AssignedYarnColor.Key);
                    if (yarnToColorAssignmentRef != null)
                    {
                        // False means the carrier's row count differs from the thread count of its
                        // assignment; then rows are appended unless there are already too many.
                        // True means the count matches and only an empty yarn key is filled in
                        // below.
                        if (!CheckColorAssignmentCount(yarnToColorAssignmentRef, yarnCarrier.Key, out var isYarnCarrierCountGreater))
                        {
                            if (yarnToColorAssignmentRef.HasSubItems)
                            {
                                if (isYarnCarrierCountGreater)
                                {
                                    // Too many rows for this carrier: the whole carrier is
                                    // skipped, including the placeholder cleanup.
                                    continue;
                                }

                                // Example: sub items with thread counts 2 and 1 on a carrier that
                                // has one placeholder row give a count of 1 against 3, so three
                                // rows are added (two, then one) and the placeholder is removed
                                // below, leaving 3.
                                foreach (var yarnToColorAssignmentRefSubItem in yarnToColorAssignmentRef.SubItems)
                                {
                                    // A ThreadCount of 0 or 1 produces one row, as does the else
                                    // branch; larger counts produce one row per thread.
                                    if (yarnToColorAssignmentRefSubItem.ThreadCount > 1)
                                    {
                                        for (int i = 0; i < yarnToColorAssignmentRefSubItem.ThreadCount; i++)
                                        {
                                            var yarnFeeding = DataTable.CreateItem(DataTable.GetNextFreeKey());
                                            yarnFeeding.YarnCarrierKey = yarnCarrier.Key;
                                            yarnFeeding.YarnKey = yarnToColorAssignmentRefSubItem.YarnKey;
                                        }
                                    }
                                    else
                                    {
                                        var yarnFeeding = DataTable.CreateItem(DataTable.GetNextFreeKey());
                                        yarnFeeding.YarnCarrierKey = yarnCarrier.Key;
                                        yarnFeeding.YarnKey = yarnToColorAssignmentRefSubItem.YarnKey;
                                    }
                                }
                            }
                            else
                            {
                                if (isYarnCarrierCountGreater)
                                {
                                    // Same rule as for sub items: more rows than threads means the
                                    // carrier is left as it is.
                                    continue;
                                }

                                // single color or duplicate color
                                if (yarnToColorAssignmentRef.ThreadCount > 1)
                                {
                                    for (int i = 0; i < yarnToColorAssignmentRef.ThreadCount; i++)
                                    {
                                        var yarnFeeding = DataTable.CreateItem(DataTable.GetNextFreeKey());
                                        yarnFeeding.YarnCarrierKey = yarnCarrier.Key;
                                        yarnFeeding.YarnKey = yarnToColorAssignmentRef.YarnKey;
                                    }
                                }
                                else
                                {
                                    var yarnFeeding = DataTable.CreateItem(DataTable.GetNextFreeKey());
                                    yarnFeeding.YarnCarrierKey = yarnCarrier.Key;
                                    yarnFeeding.YarnKey = yarnToColorAssignmentRef.YarnKey;
                                }
                            }

                            // Reset empty primary yarn key
                            var yarnFeedingResetYarn = DataTable.Where(x => x.YarnCarrierKey.Key == yarnCarrier.Key.Key && x.YarnKey.Key == Key16.Empty.Key).ToList();
                            // Removes this carrier's rows whose yarn key is empty, which drops the
                            // placeholder once real yarn rows exist.
                            foreach (var vm in yarnFeedingResetYarn)
                            {
                                DataTable.Remove(vm);
                            }
                        }
                        else
                        // update first block yarn carrier
                        {
                            // With a matching count and no sub items, the first row of this
                            // carrier with an empty yarn key gets the assignment's yarn key;
                            // assignments with sub items are left untouched.
                            if (!yarnToColorAssignmentRef.HasSubItems)
                            {
                                ITableItemYarnFeedingViewModel vm = Items.FirstOrDefault(x => x.YarnCarrierKey.Key == yarnCarrier.Key.Key && x.YarnKey.Key == Key16.Empty.Key);
                                if (vm != null)
                                {
                                    vm.YarnKey = yarnToColorAssignmentRef.YarnKey;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After the rebuild, a carrier that is no longer used loses its first row, but only when
        /// the carrier list is at least as long as the table; further rows of that carrier stay.
        /// </summary>
        private void TableYcViewModelOnItemSubNodeYarnCarrierChanged(object sender, EventArgs<IYcDataViewModel, YcProperties> e)
        {
            // Skip processing if the processing is running
            if (isTechnicalProcessingRunning)
            {
                return;
            }

            UpdateYarnFeedingControl();

            // Remove missing YC in DataTable
            if (!e.FirstArgument.IsUsed && YarnCarrierCollection.Count >= DataTable.Count)
            {
                ITableItemRefYarnFeeding itemToRemove = DataTable.FirstOrDefault(x => x.YarnCarrierKey.Key == e.FirstArgument.TableItemYcViewModel.Key.Key );
                if (itemToRemove != null)
                {
                    DataTable.Remove(itemToRemove);
                }
            }
        }

        /// <summary>
        /// The extra removal here only runs when the changed property is IsUsed, and it reaches the
        /// carrier key through TableItemYcViewModel.
        /// </summary>
        private void TableYcViewModelOnItemSubNodeTechnicYarnChanged(object sender, EventArgs<ITechnicYarnDataViewModel, TableItemRefTechnicColorProperties> e)
        {
            // Skip processing if the processing is running
            if (isTechnicalProcessingRunning)
            {
                return;
            }

            UpdateYarnFeedingControl();

            // Remove missing YC in DataTable
            if (e.SecondArgument == TableItemRefTechnicColorProperties.IsUsed && !e.FirstArgument.IsUsed && YarnCarrierCollection.Count >= DataTable.Count)
            {
                ITableItemRefYarnFeeding itemToRemove = DataTable.FirstOrDefault(x => x.YarnCarrierKey.Key == e.FirstArgument.TableItemYcViewModel.Key.Key);
                if (itemToRemove != null)
                {
                    DataTable.Remove(itemToRemove);
                }
            }
        }

        /// <summary>
        /// Unlike the two sub-node handlers, the carrier key is read directly from the changed item
        /// view model.
        /// </summary>
        private void TableYcViewModelOnItemChanged(object sender, EventArgs<ITableItemYcViewModel, TableItemRefYcProperties> e)
        {
            // Skip processing if the processing is running
            if (isTechnicalProcessingRunning)
            {
                return;
            }

            UpdateYarnFeedingControl();

            // Remove missing YC in DataTable
            if (!e.FirstArgument.IsUsed && YarnCarrierCollection.Count >= DataTable.Count)
            {
                ITableItemRefYarnFeeding itemToRemove = DataTable.FirstOrDefault(x => x.YarnCarrierKey.Key == e.FirstArgument.Key.Key);
                if (itemToRemove != null)
                {
                    DataTable.Remove(itemToRemove);
                }
            }
        }

        /// <summary>
        /// Compares the raw Key values, so two Key16 instances with the same Key count as equal.
        /// </summary>
        private bool ContainsYarnCarrierKey(Key16 keyToCheck)
        {
            return DataTable.FirstOrDefault(x => x.YarnCarrierKey.Key == keyToCheck.Key) != null;
        }

        /// <summary>
        /// Counts the rows assigned to the carrier over a list copy of the table.
        /// </summary>
        private int CheckYarnCarrierCount(Key16 keyToCheck)
        {
            return DataTable.ToList().Where(x => x.YarnCarrierKey.Key == keyToCheck.Key ).Count();
        }

        /// <summary>
        /// Example: sub items with thread counts 3, 0 and 1 give 3 + 1 + 1 = 5 expected rows, since
        /// any count of 1 or less counts as one; without sub items ThreadCount is used as it
        /// stands, so 0 stays 0. Returns true only for an exact match and sets isGreater when the
        /// carrier has more rows than expected.
        /// </summary>
        private bool CheckColorAssignmentCount(ITableItemYarnToColorAssignmentViewModel yarnToColorAssignmentViewModel,
            Key16 keyToCheck, out bool isGreater)
        {
            int groupColorCount = 0;
            isGreater = false;

            if (yarnToColorAssignmentViewModel.HasSubItems)
            {
                foreach (var group in yarnToColorAssignmentViewModel.SubItems)
                {
                    if (group.ThreadCount > 1)
                    {
                        groupColorCount += group.ThreadCount;
                    }
                    else
                    {
                        groupColorCount++;
                    }
                }
            }
            else
            {
                groupColorCount = yarnToColorAssignmentViewModel.ThreadCount;
            }

            if (CheckYarnCarrierCount(keyToCheck) > groupColorCount)
            {
                isGreater = true;
            }

            return (CheckYarnCarrierCount(keyToCheck) == groupColorCount);
        }
    }
}
