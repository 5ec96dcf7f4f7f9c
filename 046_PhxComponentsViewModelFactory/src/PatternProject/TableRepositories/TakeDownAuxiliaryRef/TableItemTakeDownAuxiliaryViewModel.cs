/*
 * Presents one take-down-auxiliary table item to the UI. It exposes the item's type and WPF index
 * through setters that each run in a transaction, plus one editable text that can change both at
 * once, and it builds a validator for that text. It also wraps the item's nodes and creates
 * per-single-pattern value view models. The constructor subscribes to the data item's
 * TableItemChanged event. OnTableItemChanged turns each change into property notifications and, on
 * index changes, tells the node view models to refresh their sort key. It then forwards the change
 * to this item's own subscribers and to the parent table.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Base;
    using Base.Table.TableItem;
    using static Base.ValidationHelper;
    using Data;
    using Data.PatternData.Tables;
    using Extensions;
    using static Factory;
    using Infrastructure;
    using PatternProject.PatternCollection.Order.SinglePattern;
    using UI.BasicControls.Validation;
    using UI.BasicControls.Validation.Rules;

    /// <summary>
    ///     Implements the MVVM ViewModel for the <see cref="TableItemTakeDownAuxiliaryViewModel" />
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemTakeDownAuxiliaryViewModel :
        TableItemRefParameterBaseViewModel<
            TableTakeDownAuxiliaryViewModel, ITableItemRefTakeDownAuxiliary,
            ITableItemNodeTakeDownAuxiliaryViewModel, ITableItemRefNodeTakeDownAuxiliary>,
        ITableItemTakeDownAuxiliaryViewModel
    {
        /// <summary>
        ///     The item changed ui weak event.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        ///     Initializes a new instance of the <see cref="TableItemTakeDownAuxiliaryViewModel" /> class.
        /// </summary>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <param name="tableDataItem">TableDataItem instance.</param>
        public TableItemTakeDownAuxiliaryViewModel(TableTakeDownAuxiliaryViewModel parentViewModel,
            ITableItemRefTakeDownAuxiliary tableDataItem) : base(parentViewModel, tableDataItem)
        {
            // Undone in Cleanup, which must run before this view model is dropped.
            DataItem.TableItemChanged += this.OnTableItemChanged;
        }

        public Validator IndexValidation
        {
            get
            {
                // A new validator is built on every read, so the denied values always reflect the
                // sibling items as they are now. It rejects empty text, any of the six bracket
                // characters, text equal to another item's text, and, through IndexDirectRule,
                // values outside 1 to 50.
                Validator indexValidator = new Validator();
                indexValidator.AddRule(new DenyEmptyValueRule());
                BannedStringRule bannedStringRule = new BannedStringRule
                { BannedChars = "()[]{}" };
                indexValidator.AddRule(bannedStringRule);

                DenyValuesRule denyValuesRule = new DenyValuesRule();
                // Collects the editable text of every item, including this one.
                List<string> otherValues = ParentViewModel.InternalItems
                    .Select(itm => itm.WPFIndexEditable).ToList();
                // List.Remove drops only the first match, so this item does not clash with itself,
                // but a real duplicate stays. For texts "3", "5", "3" and this item "3", the list
                // becomes "5", "3", and "3" is still denied.
                otherValues.Remove(WPFIndexEditable);
                denyValuesRule.DeniedValues = otherValues;
                indexValidator.AddRule(denyValuesRule);

                IndexDirectRule indexDirectRule = new IndexDirectRule()
                { Minimum = 1, Maximum = 50 };
                indexValidator.AddRule(indexDirectRule);

                return indexValidator;
            }
        }

        /// <summary>
        /// Used by the DebuggerDisplay attribute and by ToString, and shows only the inner Key
        /// value.
        /// </summary>
        public string DebuggerDisplay => $"{nameof(TableItemTakeDownAuxiliaryViewModel)} {nameof(Key)} : {Key.Key}";

        /// <inheritdoc />
        public override string IndicatorText
        {
            get
            {
                // Only Index items show indicator text, which is the number or the UndefinedIndex
                // placeholder when no index is set. Every other type shows an empty string.
                if (ItemType == TableItemTakeDownAuxiliaryType.Index)
                {
                    return WPFIndex.HasValue ? WPFIndex.ToString() : StaticTableItem.UndefinedIndex;
                }

                return string.Empty;
            }
        }

        /// <summary>
        ///     Gets or sets the type of the item.
        /// </summary>
        public TableItemTakeDownAuxiliaryType ItemType
        {
            get => DataItem.ItemType;
            set
            {
                // Skipping an equal value avoids opening an empty transaction.
                if (ItemType != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ChangeTakeDownAuxiliaryItemType, () => DataItem.ItemType = value);
                }
            }
        }

        public ushort? WPFIndex
        {
            get => DataItem.WPFIndex;
            set
            {
                // Nullable comparison, so null replaced by null is a no-op.
                if (WPFIndex != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ChangeTakeDownAuxiliaryWpfIndex, () => DataItem.WPFIndex = value);
                }
            }
        }

        public string WPFIndexEditable
        {
            get
            {
                // DirectValue maps to the DirectValueString marker, and Index maps to the number
                // or an empty string. Any other type yields null.
                switch (ItemType)
                {
                    case TableItemTakeDownAuxiliaryType.DirectValue:
                        return StaticTableItem.DirectValueString;
                    case TableItemTakeDownAuxiliaryType.Index:
                        return WPFIndex.HasValue ? WPFIndex.ToString() : string.Empty;
                }

                return null;
            }
            set
            {
                // Compared against the current text, so re-entering what is shown writes nothing.
                if (WPFIndexEditable != value)
                {
                    // A parsable number sets the index and then forces Index type, so entering "7"
                    // on a DirectValue item leaves an Index item with 7. The two writes run as two
                    // separate transactions. Negative numbers and values above 65535 do not parse
                    // and fall to the else branch.
                    if (ushort.TryParse(value, out ushort resultIndex))
                    {
                        WPFIndex = resultIndex;
                        if (ItemType == TableItemTakeDownAuxiliaryType.DirectValue)
                        {
                            ItemType = TableItemTakeDownAuxiliaryType.Index;
                        }
                    }
                    else
                    {
                        // Typing the marker switches an Index item to DirectValue and leaves the
                        // stored WPFIndex as it was.
                        if (value == StaticTableItem.DirectValueString && ItemType == TableItemTakeDownAuxiliaryType.Index)
                        {
                            ItemType = TableItemTakeDownAuxiliaryType.DirectValue;
                        }

                        // Empty or null text clears the index and turns a DirectValue item back
                        // into Index. Any other unparsable text, such as "abc", changes nothing.
                        if (string.IsNullOrEmpty(value))
                        {
                            WPFIndex = null;
                            if (ItemType == TableItemTakeDownAuxiliaryType.DirectValue)
                            {
                                ItemType = TableItemTakeDownAuxiliaryType.Index;
                            }
                        }
                    }
                }
            }
        }

        /// <inheritdoc />
        public event EventHandler<EventArgs<TableItemRefTakeDownAuxiliaryProperties>> ItemChanged
        {
            add => this.itemChangedUiWeakEvent.Add(value);
            remove => this.itemChangedUiWeakEvent.Remove(value);
        }

        /// <inheritdoc />
        public ITableItemSinglePatternValueTakeDownAuxiliaryViewModel GetSinglePatternValueTakeDownAuxiliary(
            ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            // Returns a new instance on each call; nothing is cached here.
            return new TableItemSinglePatternTakeDownAuxValueViewModel(this, singlePatternDataViewModel);
        }

        /// <inheritdoc />
        public override void Cleanup()
        {
            // Detaches and clears subscribers before the base cleanup runs.
            DataItem.TableItemChanged -= this.OnTableItemChanged;
            this.itemChangedUiWeakEvent.Clear();

            base.Cleanup();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return this.DebuggerDisplay;
        }

        /// <inheritdoc />
        protected override ITableItemNodeTakeDownAuxiliaryViewModel OnNodeAdded(ITableItemRefNodeTakeDownAuxiliary newItem, bool initial)
        {
            // A node that is already wrapped is ignored, and the method returns null for it.
            if (NodeViewModels.All(itm => itm.NodeItem != newItem))
            {
                TableItemNodeTakeDownAuxiliaryViewModel nodeViewModel =
                    new TableItemNodeTakeDownAuxiliaryViewModel(this, newItem);

                // Initial loading adds directly, while later additions go through
                // AddSyncToUiThread.
                if (initial)
                {
                    NodeViewModels.Add(nodeViewModel);
                }
                else
                {
                    NodeViewModels.AddSyncToUiThread(nodeViewModel);
                }

                return nodeViewModel;
            }

            return null;
        }

        /// <summary>
        ///     Called when [table item changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs{TableItemRefTakeDownAuxiliaryProperties}" /> instance containing the event data.</param>
        private void OnTableItemChanged(object sender, EventArgs<TableItemRefTakeDownAuxiliaryProperties> e)
        {
            // ItemColor also refreshes IndicatorColor. ItemType and WPFIndex also refresh
            // WPFIndexEditable and IndicatorText, because both of those are derived from the type
            // and the index together.
            switch (e.Argument)
            {
                case TableItemRefTakeDownAuxiliaryProperties.Key:
                    this.OnPropertyChanged(() => this.Key);
                    break;
                case TableItemRefTakeDownAuxiliaryProperties.IsFirmware:
                    this.OnPropertyChanged(() => this.IsFirmware);
                    break;
                case TableItemRefTakeDownAuxiliaryProperties.ItemColor:
                    this.OnPropertyChanged(() => this.ItemColor);
                    this.OnPropertyChanged(() => this.IndicatorColor);
                    break;
                case TableItemRefTakeDownAuxiliaryProperties.IsFavorite:
                    this.OnPropertyChanged(() => this.IsFavorite);
                    break;
                case TableItemRefTakeDownAuxiliaryProperties.IsOverwritable:
                    this.OnPropertyChanged(() => this.IsOverwritable);
                    break;
                case TableItemRefTakeDownAuxiliaryProperties.SortIndex:
                    this.OnPropertyChanged(() => this.SortIndex);
                    break;
                case TableItemRefTakeDownAuxiliaryProperties.ItemType:
                    this.OnPropertyChanged(() => this.ItemType);
                    this.OnPropertyChanged(() => this.WPFIndexEditable);
                    this.OnPropertyChanged(() => this.IndicatorText);
                    break;
                case TableItemRefTakeDownAuxiliaryProperties.WPFIndex:
                    this.OnPropertyChanged(() => this.WPFIndex);
                    this.OnPropertyChanged(() => this.WPFIndexEditable);
                    this.OnPropertyChanged(() => this.IndicatorText);
                    // Node sort keys are built from this item's index, so each concrete node view
                    // model is told to re-announce its key.
                    this.NodeViewModels.OfType<TableItemNodeTakeDownAuxiliaryViewModel>().
                        ForEach(itm => itm.UpdateIndex());
                    break;
                case TableItemRefTakeDownAuxiliaryProperties.IsUsedInSintralFunction:
                    this.OnPropertyChanged(() => this.IsUsedInSintralFunction);
                    break;
                case TableItemRefTakeDownAuxiliaryProperties.IsInSetup:
                    this.OnPropertyChanged(() => this.IsInSetup);
                    break;
                case TableItemRefTakeDownAuxiliaryProperties.MatchingName:
                    this.OnPropertyChanged(() => this.MatchingName);
                    break;
                case TableItemRefTakeDownAuxiliaryProperties.IsFromTemplate:
                    this.OnPropertyChanged(() => this.IsFromTemplate);
                    break;
                    // Handle all events explicit because of compatibility.
                    // Missing or new types need to be handled here!
            }

            // Runs for every argument, including ones the switch does not list. Own subscribers
            // are notified first, then the table, which re-raises the change with this item
            // attached.
            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefTakeDownAuxiliaryProperties>(e.Argument));
            this.ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefTakeDownAuxiliaryProperties>(e.Argument));
        }
    }
}
