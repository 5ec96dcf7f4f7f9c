/*
 * Wraps one stitch-length table item for the stitch-length grid, either as the main row or as a
 * row for a single pattern node. List work such as reordering, sort-index lookup and adding or
 * removing single-pattern rows is forwarded to the owning TableStitchLengthControlViewModel.
 * Construction sets the parent and the current node before InitItemViewModel subscribes to item,
 * node and gauge-collection events, and Cleanup removes the same handlers. Those events become
 * property-change notifications so bindings refresh. Setting the group index finds or creates a
 * stitch-length group in the pattern project and stores its key on the item.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Commands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.StaticRepositories.PowerTensionSettingsMode;
using static Phx.Components.ViewModelFactory.ViewModel;
using System;
using System.Collections.Specialized;
using System.Windows;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.VmControls.Common.Tables.Interfaces;
using WrapperType = Phx.Components.UI.VmControls.Common.Tables.Base.WrapperType;

namespace Phx.Components.UI.VmControls.Common.Tables.StitchLength
{
    public sealed class TableItemStitchLengthsWrapperViewModel : TableItemBaseWrapperViewModel
        <ITableItemRefStitchLength,
            ITableItemStitchLengthViewModel,
            ITableItemRefNodeStitchLength,
            ITableItemNodeStitchLengthViewModel>
    {
        #region Internal fields

        /// <summary>
        /// Filled on the first read of PowerTensionSettingsItems and kept afterwards; null means
        /// not loaded yet.
        /// </summary>
        private List<IPowerTensionSettingsModeItemViewModel> powerTensionSettingsItems;

        #endregion

        #region Constructors

        /// <summary>
        /// Main-row wrapper: the node shown is the item's main node.
        /// </summary>
        public TableItemStitchLengthsWrapperViewModel
            (TableStitchLengthControlViewModel parentViewModel,
                ITableItemStitchLengthViewModel itemViewModel)
            : base(itemViewModel, WrapperType.MainItem, false) {

            ParentViewModel = parentViewModel;
            CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;

            // Parent and node must be set first, because InitItemViewModel subscribes to events on
            // CurrentNodeViewModel.
            InitItemViewModel();
        }

        /// <summary>
        /// Single-pattern wrapper: it shares the item view model with the main row but shows the
        /// given node instead of the main node.
        /// </summary>
        public TableItemStitchLengthsWrapperViewModel
            (TableStitchLengthControlViewModel parentViewModel,
                ITableItemStitchLengthViewModel itemViewModel,
                ITableItemNodeStitchLengthViewModel singlePatternNode)
            : base(itemViewModel, WrapperType.SinglePatternItem, false) {

            ParentViewModel = parentViewModel;
            CurrentNodeViewModel = singlePatternNode;

            InitItemViewModel();
        }

        /// <summary>
        ///     Konstruktor für den DesignTime
        /// </summary>
        public TableItemStitchLengthsWrapperViewModel() { 
            
        }

        #endregion

        #region Overrides of TableItemBaseWrapperViewModel

        /// <summary>
        /// Switching to a direct value is allowed only from an index value, and only when the item
        /// is not used in a Sintral function.
        /// </summary>
        public override bool CanChangeToDirectValue {
            get {
                return ItemViewModel.ItemType == TableItemStitchLengthType.IndexValue && !ItemViewModel.IsUsedInSintralFunction;
            }
        }

        /// <summary>
        /// Only direct values can switch to index values; the Sintral check applies only in the
        /// other direction.
        /// </summary>
        public override bool CanChangeToIndexValue {
            get {
                return ItemViewModel.ItemType == TableItemStitchLengthType.DirectValue;
            }
        }

        public override bool CanDrag {
            get {
                // Nur hauptitems kann man ziehen
                // Die Untervarianten nicht
                if (IsMainItem) {
                    // Under the All or CustomerStatus filter, firmware items are locked in place;
                    // under any other filter a firmware main item of direct or index type can
                    // still be dragged.
                    if ((ParentViewModel.ActiveTableFilter == TableFilter.All || ParentViewModel.ActiveTableFilter == TableFilter.CustomerStatus) && ItemViewModel.IsFirmware) {
                        return false;
                    }

                    return ItemViewModel.ItemType == TableItemStitchLengthType.DirectValue
                           || ItemViewModel.ItemType == TableItemStitchLengthType.IndexValue;
                }

                return false;
            }
        }

        /// <summary>
        /// Only main rows of direct or index type accept drops; no firmware or filter check is made
        /// here, that pairing is decided per item in CanDropItem.
        /// </summary>
        public override bool CanDrop {
            get {
                return IsMainItem && (ItemViewModel.ItemType == TableItemStitchLengthType.DirectValue
                                      || ItemViewModel.ItemType == TableItemStitchLengthType.IndexValue);
            }
        }
        
        /// <summary>
        /// Gives the translated Table_DirectValue text for direct values and an empty string for
        /// any other item type; OnItemChanged raises its change when ItemType changes.
        /// </summary>
        public string IndexToolTip
        {
            get
            {
                string indexToolTip = string.Empty;

                if (ItemViewModel.ItemType == TableItemStitchLengthType.DirectValue)
                {
                    indexToolTip = Translation["Table_DirectValue"].ToString();
                }

                return indexToolTip;
            }
        }

        public override bool IsInGlobalStatus {
            get { return base.IsInGlobalStatus; }
            set {
                // The equality check keeps the parent from being told again when the value set is
                // the one already held.
                if (IsInGlobalStatus != value) {
                    base.IsInGlobalStatus = value;

                    ParentViewModel.SetItemToGlobalStatus(this);
                }
            }
        }

        public override bool IsInGlobalStatusFront {
            get { return base.IsInGlobalStatusFront; }
            set {
                if (IsInGlobalStatusFront != value) {
                    base.IsInGlobalStatusFront = value;
                    // Hier unterscheide ich, ob die Strg-Taste gedrückt ist, dann werden beide Seiten aktiviert.
                    // Wird sie nicht gedrückt, sind die Seiten unabhängig voneinander
                    if (Keyboard.Modifiers != ModifierKeys.Control) {
                        // Written through base so the Rear override and its own parent call are
                        // skipped; the parent is told once below.
                        base.IsInGlobalStatusRear = false;
                    }

                    // Called after both sides are updated, so the parent sees the final front and
                    // rear combination.
                    ParentViewModel.SetItemToGlobalStatus(this);
                }
            }
        }

        public override bool IsInGlobalStatusRear {
            get { return base.IsInGlobalStatusRear; }
            set {
                if (IsInGlobalStatusRear != value) {
                    base.IsInGlobalStatusRear = value;
                    // Hier unterscheide ich, ob die Strg-Taste gedrückt ist, dann werden beide Seiten aktiviert.
                    // Wird sie nicht gedrückt, sind die Seiten unabhängig voneinander
                    if (Keyboard.Modifiers != ModifierKeys.Control) {
                        // Written through base for the same reason as in the Front setter: no
                        // second parent call.
                        base.IsInGlobalStatusFront = false;
                    }

                    ParentViewModel.SetItemToGlobalStatus(this);
                }
            }
        }
        
        /// <summary>
        /// Finds the current node's gauge value by gauge id; returns null when no entry has that id
        /// and the first match if several do.
        /// </summary>
        public ITableItemNodeStitchLengthGaugeNpMmValueViewModel this[byte gaugeId]
            => CurrentNodeViewModel.GaugeNpMmValueCollection.FirstOrDefault( itm => itm.GaugeId == gaugeId);

        /// <summary>
        /// Set by the constructors and by SetParent; still null after the design-time constructor,
        /// so members that reach the parent need one of those first.
        /// </summary>
        public TableStitchLengthControlViewModel ParentViewModel { get; private set; }

        /// <summary>
        /// The factory's items are copied once into a new list, so items added to that source later
        /// do not appear here.
        /// </summary>
        public IEnumerable<IPowerTensionSettingsModeItemViewModel> PowerTensionSettingsItems {
            get {
                if (powerTensionSettingsItems == null) {
                    powerTensionSettingsItems = new List<IPowerTensionSettingsModeItemViewModel>();

                    IPowerTensionSettingsModeViewModel powerTensionSettingsTableViewModel
                        = Factory.GetPowerTensionSettingsModeViewModel();


                    // Die statischen Powertensiontabellen vom Repository holen
                    powerTensionSettingsItems.AddRange(powerTensionSettingsTableViewModel.Items);

                }

                return powerTensionSettingsItems;
            }
        }

        public ushort? StitchLengthGroupIndex {
            get {
                // Read through the item's group view model; null when the item has no group.
                return ItemViewModel.TableItemStitchLengthGroupViewModel?.NpgkIndex;
            }
            set {
                if (StitchLengthGroupIndex != value) {
                    // An existing group with the requested index is reused; a new group is created
                    // below only when none matches.
                    ITableItemStitchLengthGroupViewModel existValue
                        = ParentViewModel.PatternProjectDataViewModel.TableStitchLengthGroupViewModel
                            .Items
                            .FirstOrDefault(itm => itm.NpgkIndex == value);

                    // The old key is cleared only if a group with the current index is actually
                    // found in the project table.
                    if (StitchLengthGroupIndex != null) {
                        ITableItemStitchLengthGroupViewModel oldStitchLengthGroupViewModel
                            = ParentViewModel.PatternProjectDataViewModel.TableStitchLengthGroupViewModel
                                .Items
                                .FirstOrDefault(itm => itm.NpgkIndex == StitchLengthGroupIndex);

                        if (oldStitchLengthGroupViewModel != null) {
                            // Erst einmal den alten Key entfehrnen
                            ItemViewModel.TableItemStitchLengthGroupKey = Key16.Empty;
                        }
                    }

                    // A null value assigns no new key, so the item is left without a group only
                    // when the old one was found and cleared above.
                    if (value != null) {
                        // Example: changing from 3 to 5 with no group 5 present clears the key of
                        // group 3, creates an item with NpgkIndex 5, adds it, and stores the
                        // returned group's Key on the item.
                        if (existValue == null) {
                            ITableItemRefStitchLengthGroup item = ParentViewModel.PatternProjectDataViewModel.TableStitchLengthGroupViewModel.CreateItem();
                            item.NpgkIndex = value.Value;

                            existValue = ParentViewModel.PatternProjectDataViewModel.TableStitchLengthGroupViewModel.AddItem(item);
                        }

                        // If AddItem gives back null, the item keeps the cleared key.
                        if (existValue != null) {
                            ItemViewModel.TableItemStitchLengthGroupKey = existValue.Key;
                        }
                    }


                    // Group membership may have changed, so the group view model is refreshed
                    // along with this property.
                    OnPropertyChanged(() => StitchLengthGroupViewModel);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Scans every group in the project for one whose item list contains this item and returns
        /// the first such group, or null; it is computed on each read, so it only shows new values
        /// when its change is raised.
        /// </summary>
        public ITableItemStitchLengthGroupViewModel StitchLengthGroupViewModel {
            get {
                foreach (ITableItemStitchLengthGroupViewModel itemStitchLengthGroupViewModel in
                    ParentViewModel.PatternProjectDataViewModel.TableStitchLengthGroupViewModel.Items) {
                    if (itemStitchLengthGroupViewModel.TableItemStitchLengthViewModels
                        .Contains(ItemViewModel)) {

                        return itemStitchLengthGroupViewModel;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// The getter reads IsProtectWithInheritance while the setter writes the node's own
        /// IsProtect, so setting true on a node that already reads true through inheritance writes
        /// nothing.
        /// </summary>
        public bool IsProtect {
            get { return CurrentNodeViewModel.IsProtectWithInheritance; }
            set {
                if (IsProtect != value) {
                    CurrentNodeViewModel.IsProtect = value;
                }
            }
        }

        /// <summary>
        /// OnItemChanged calls this when the group key changes; it raises both group properties so
        /// bindings re-read them.
        /// </summary>
        public void UpdateStitchLengthGroup() {
            OnPropertyChanged(() => StitchLengthGroupIndex);
            OnPropertyChanged(() => StitchLengthGroupViewModel);
        }

        public override bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem)
        {
            // Anything other than a stitch-length wrapper may be dropped; a stitch-length wrapper
            // only when both items agree on IsFirmware, so firmware and non-firmware items are not
            // mixed.
            return !(dataGridDragDropItem is TableItemStitchLengthsWrapperViewModel stitchLengthWrapper) || ItemViewModel.IsFirmware == stitchLengthWrapper.ItemViewModel.IsFirmware;
        }

        /// <summary>
        /// Sets the type without checking CanChangeToDirectValue; callers decide whether the change
        /// is allowed.
        /// </summary>
        public override void ChangeToDirectValue()
        {
            ItemViewModel.ItemType = TableItemStitchLengthType.DirectValue;
        }

        public override void ChangeToIndexValue()
        {
            ItemViewModel.ItemType = TableItemStitchLengthType.IndexValue;
        }

        /// <summary>
        /// Resets the node to the item's main node but, unlike the constructors, does not call
        /// InitItemViewModel, so event handlers stay on the node they were attached to before.
        /// </summary>
        public void SetParent(TableStitchLengthControlViewModel tableStitchLengthControlViewModel) {
            ParentViewModel = tableStitchLengthControlViewModel;
            CurrentNodeViewModel = ItemViewModel.MainNodeViewModel;
        }

        /// <summary>
        /// Raises change for every property, so gauge-dependent bindings such as the indexer
        /// re-read their values.
        /// </summary>
        public void UpdateGauges() {
            OnAllPropertiesChanged();
        }

        #endregion

        #region Overrides of TableItemBaseWrapper

        /// <summary>
        /// Needs ItemViewModel and CurrentNodeViewModel already set; Cleanup removes exactly these
        /// three handlers.
        /// </summary>
        internal override void InitItemViewModel() {
            base.InitItemViewModel();

            ItemViewModel.ItemChanged += OnItemChanged;
            CurrentNodeViewModel.NodeChanged += OnNodeChanged;
            CurrentNodeViewModel.GaugeNpMmValueCollection.AddCollectionChanged(OnGaugeNpMmValuesChanged);
        }

        /// <summary>
        /// CurrentNodeViewModel must still be the node the handlers were attached to, otherwise the
        /// removal below does not detach them.
        /// </summary>
        public override void Cleanup() {
            base.Cleanup();

            ItemViewModel.ItemChanged -= OnItemChanged;
            CurrentNodeViewModel.NodeChanged -= OnNodeChanged;
            CurrentNodeViewModel.GaugeNpMmValueCollection.RemoveCollectionChanged(OnGaugeNpMmValuesChanged);
        }

        /// <summary>
        /// Liefert dei internen Items
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefStitchLength, ITableItemStitchLengthViewModel, ITableItemRefNodeStitchLength, ITableItemNodeStitchLengthViewModel>> GetInternalItems()
        {
            // Base-class list operations work on the parent's item list, so all wrappers of the
            // table share one collection.
            return ParentViewModel.InternalItems;
        }

        protected override int GetMaxSortIndex()
        {
            // Delegates to the parent, which holds every row of the table.
            return ParentViewModel.GetMaxSortIndex();
        }

        protected override void OnAddSinglePatternItems
            (IList<ITableItemNodeStitchLengthViewModel> newItems) {

            // The parent turns the new single-pattern nodes into wrapper rows; the list is copied
            // with ToList before it is handed over.
            ParentViewModel.CreateAndAddSinglePatternItems(this, newItems.ToList());
        }

        protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefStitchLength, ITableItemStitchLengthViewModel, ITableItemRefNodeStitchLength, ITableItemNodeStitchLengthViewModel>> OnRemoveSinglePatternItems
            (IList<ITableItemNodeStitchLengthViewModel> oldItems) {

            // Returns the wrappers the parent removed for the given nodes.
            return ParentViewModel.OnRemoveSinglePatternItems(oldItems.ToList());
        }

        protected override void ReorderItems(int newSortIndex)
        {
            // Reordering is left to the parent, since moving this row shifts the other rows too.
            ParentViewModel.ReorderItems(this, newSortIndex);
        }

        #endregion

        private void OnGaugeNpMmValuesChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // Any change to the gauge collection refreshes every property, because any gauge-bound
            // value may be affected.
            OnAllPropertiesChanged();
        }

        private void UpdateIsProtect() {
            OnPropertyChanged(() => IsProtect);
        }

        private void UpdateSubItemsIsProtect() {
            // Only a main row updates its sub-rows; single-pattern rows share its ItemViewModel
            // and are found by reference equality on it.
            if (IsMainItem) {
                IEnumerable<TableItemStitchLengthsWrapperViewModel> subItems
                    = ParentViewModel.InternalItems
                        .Where(itm => itm.IsMainItem == false
                                      && itm.ItemViewModel == ItemViewModel);

                foreach (TableItemStitchLengthsWrapperViewModel subItem in subItems) {
                    // A sub-row's IsProtect reads the inherited state, so it may change when the
                    // main node's flag changes.
                    subItem.UpdateIsProtect();
                }
            }
        }

        private void OnNodeChanged(object sender, EventArgs<TableItemRefNodeStitchLengthProperties> e) {
            // Only IsProtect is handled; other node properties cause no refresh here.
            switch (e.Argument) {
                // Yarn-length changes need no refresh here; they fall through to an empty break on
                // purpose.
                // Other version (no yarn length properties here):
                // case TableItemRefNodeStitchLengthProperties.InvariantYarnLength:
                // case TableItemRefNodeStitchLengthProperties.TransferYarnLength:
                // case TableItemRefNodeStitchLengthProperties.TakedownYarnLength:
                // case TableItemRefNodeStitchLengthProperties.NaturalYarnLength:
                //     break;
                case TableItemRefNodeStitchLengthProperties.IsProtect:
                    // Raised for this row first, then passed on to any single-pattern rows of the
                    // same item.
                    OnPropertyChanged(() => IsProtect);

                    // IsProtect möchte ich nur auf MainItem durchführen.
                    UpdateSubItemsIsProtect();

                    break;
            }

        }

        private void OnItemChanged(object sender, EventArgs<TableItemRefStitchLengthProperties> e) {
            // Maps item property changes to the wrapper properties that depend on them; properties
            // not listed raise no notification.
            switch (e.Argument) {
                case TableItemRefStitchLengthProperties.SortIndex:
                    OnPropertyChanged(() => SortIndex);
                    OnPropertyChanged(() => SortIndexForWorkWithGroup);
                    OnPropertyChanged(() => SortIndexForWorkWithOrder);

                    break;
                case TableItemRefStitchLengthProperties.ItemColor:
                    OnPropertyChanged(() => ItemColor);

                    break;
                case TableItemRefStitchLengthProperties.ItemType:
                    OnPropertyChanged(() => IndexToolTip);

                    break;
                // Other version (the item has no name property here):
                // case TableItemRefStitchLengthProperties.Name:
                //     // A name change can alter whether the item counts as used in a Sintral
                //     // function.
                //     OnPropertyChanged(() => IsNotUsedInSintralFunction);
                //     break;
                case TableItemRefStitchLengthProperties.TableItemStitchLengthGroupKey:
                    // A new group key changes both the group index and the group found by
                    // membership.
                    UpdateStitchLengthGroup();
                    break;
                // case TableItemRefStitchLengthProperties.NpgkIndex: (other version)
                //     break;
            }
        }
    }
}
