/*
 * Wraps one take-down-main table data item as a view model that edits its index and type,
 * validates the index text and builds per-pattern value view models. It subscribes to
 * DataItem.TableItemChanged in the constructor, turns each data change into property
 * notifications, and then forwards the change to its own ItemChanged subscribers and to the parent
 * table. Edits to ItemType and WMFIndex go through TransactionManagerHelper, each under its own
 * transaction id. WMFIndexEditable merges the index and the direct-value mode into one text field.
 * Cleanup must run to undo the constructor's subscription.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using static Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using System.Linq;
using System;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef
{
    [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemTakeDownMainViewModel
        : TableItemRefParameterBaseViewModel<TableTakeDownMainViewModel, ITableItemRefTakeDownMain, ITableItemNodeTakeDownMainViewModel,
            ITableItemRefNodeTakeDownMain>, ITableItemTakeDownMainViewModel
    {
        #region Members

        /// <summary>
        /// Backs the ItemChanged event; Cleanup clears it so no subscriber is notified after
        /// teardown.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        #endregion

        #region Constructor

        public TableItemTakeDownMainViewModel(TableTakeDownMainViewModel parentViewModel,
            ITableItemRefTakeDownMain tableDataItem)
            : base(parentViewModel, tableDataItem)
        {
            // Undone in Cleanup; without that call the data item keeps this view model reachable
            // through the handler.
            DataItem.TableItemChanged += OnTableItemChanged;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Builds a fresh Validator on every read so the denied list reflects the current siblings.
        /// Rules: not empty, none of the bracket characters, not equal to another item's editable
        /// index, and in the range 1 to 50.
        /// </summary>
        public Validator IndexValidation
        {
            get
            {
                Validator validator = new Validator();
                validator.AddRule(new DenyEmptyValueRule());
                BannedStringRule bannedStringRule = new BannedStringRule();
                bannedStringRule.BannedChars = "()[]{}";
                validator.AddRule(bannedStringRule);
                DenyValuesRule denyValuesRule = new DenyValuesRule();
                var list = ParentViewModel.InternalItems.Select(itm => itm.WMFIndexEditable).ToList();
                // Removes only this item's own text once, so editing without a change passes,
                // while a duplicate held by another item stays denied.
                list.Remove(WMFIndexEditable);
                denyValuesRule.DeniedValues = list;
                validator.AddRule(denyValuesRule);
                IndexDirectRule indexValidationRule = new IndexDirectRule();
                indexValidationRule.Minimum = 1;
                indexValidationRule.Maximum = 50;
                validator.AddRule(indexValidationRule);

                return validator;
            }
        }

        public string DebuggerDisplay => "TableItemTakeDownMainViewModel" + " " + "Key" + " : " + Key.Key;

        public override string IndicatorText
        {
            get
            {
                // Only index-typed items show an indicator; a missing index shows the
                // UndefinedIndex text, e.g. WMFIndex 7 gives "7".
                if (ItemType == TableItemTakeDownMainType.IndexValue)
                {
                    return WMFIndex == null ? StaticTableItem.UndefinedIndex : WMFIndex.ToString();
                }

                return string.Empty;
            }
        }

        public TableItemTakeDownMainType ItemType
        {
            get => DataItem.ItemType;
            set
            {
                // Skipping equal values avoids recording an empty transaction.
                if (ItemType == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.TableItemTakeDownMainType,
                    () => DataItem.ItemType = value);
            }
        }

        public ushort? WMFIndex
        {
            get => DataItem.WMFIndex;
            set
            {
                // Same guard as ItemType: only a real change opens a transaction.
                if (WMFIndex != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableItemTakeDownMainIndex,
                        () => DataItem.WMFIndex = value);
                }
            }
        }

        public string WMFIndexEditable
        {
            get
            {
                // Index items show the number or an empty string, direct items show
                // DirectValueString, and any other type yields null.
                if (ItemType == TableItemTakeDownMainType.IndexValue)
                {
                    return WMFIndex == null ? string.Empty : WMFIndex.ToString();
                }

                if (ItemType == TableItemTakeDownMainType.DirectValue)
                {
                    return StaticTableItem.DirectValueString;
                }

                return null;
            }
            set
            {
                // Compared against the getter's text, so retyping the shown value changes nothing.
                if (value == WMFIndexEditable)
                {
                    return;
                }

                ushort outIndex;
                // ushort.TryParse rejects negatives and overflow, so "-1" or "70000" fall through
                // to the else branch and, unless empty or the direct marker, are ignored.
                if (ushort.TryParse(value, out outIndex))
                {
                    // The index is written before the type switch, so typing "7" on a direct item
                    // runs two transactions: WMFIndex becomes 7, then ItemType becomes IndexValue.
                    WMFIndex = outIndex;
                    if (ItemType == TableItemTakeDownMainType.DirectValue)
                    {
                        ItemType = TableItemTakeDownMainType.IndexValue;
                    }
                }
                else
                {
                    // Typing the direct marker switches an index item to direct mode but leaves
                    // WMFIndex as it was.
                    if ((value == StaticTableItem.DirectValueString) && (ItemType == TableItemTakeDownMainType.IndexValue))
                    {
                        ItemType = TableItemTakeDownMainType.DirectValue;
                    }
                    // Clearing the field removes the index and forces index mode, so a direct item
                    // emptied this way becomes an index item with no index.
                    if (string.IsNullOrEmpty(value))
                    {
                        WMFIndex = null;
                        if (ItemType == TableItemTakeDownMainType.DirectValue)
                        {
                            ItemType = TableItemTakeDownMainType.IndexValue;
                        }
                    }
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Subscriptions are held by itemChangedUiWeakEvent instead of a delegate field.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefTakeDownMainProperties>> ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a new view model each call; the caller owns it.
        /// </summary>
        public ITableItemSinglePatternValueTakeDownMainViewModel GetSinglePatternValueTakeDownMain(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            return new TableItemSinglePatternTakeDownMainValueViewModel(this, singlePatternDataViewModel);
        }

        public override void Cleanup()
        {
            // Unsubscribes before base cleanup so no data change arrives while the base tears
            // down.
            DataItem.TableItemChanged -= OnTableItemChanged;
            itemChangedUiWeakEvent.Clear();
            base.Cleanup();
        }

        public override string ToString()
        {
            return DebuggerDisplay;
        }

        #endregion

        #region Protected Methods

        protected override ITableItemNodeTakeDownMainViewModel OnNodeAdded(ITableItemRefNodeTakeDownMain newItem, bool initial)
        {
            // A node already wrapped gets no second view model and the method returns null, so
            // callers must handle null.
            if (!NodeViewModels.Any(itm => itm.NodeItem == newItem))
            {
                var vm = new TableItemNodeTakeDownMainViewModel(this, newItem);
                // The initial load adds directly; later additions are marshalled to the UI thread
                // through AddSyncToUiThread.
                if (initial)
                {
                    NodeViewModels.Add(vm);
                }
                else
                {
                    NodeViewModels.AddSyncToUiThread(vm);
                }

                return vm;
            }

            return null;
        }

        #endregion

        #region Private Methods

        private void OnTableItemChanged(object sender, EventArgs<TableItemRefTakeDownMainProperties> e)
        {
            switch (e.Argument)
            {
                case TableItemRefTakeDownMainProperties.Key:
                    OnPropertyChanged(() => Key);
                    break;
                case TableItemRefTakeDownMainProperties.IsFirmware:
                    OnPropertyChanged(() => IsFirmware);
                    break;
                case TableItemRefTakeDownMainProperties.ItemColor:
                    OnPropertyChanged(() => ItemColor);
                    OnPropertyChanged(() => IndicatorColor);
                    break;
                case TableItemRefTakeDownMainProperties.IsFavorite:
                    OnPropertyChanged(() => IsFavorite);
                    break;
                case TableItemRefTakeDownMainProperties.IsOverwritable:
                    OnPropertyChanged(() => IsOverwritable);
                    break;
                case TableItemRefTakeDownMainProperties.SortIndex:
                    OnPropertyChanged(() => SortIndex);
                    break;
                // WMFIndexEditable and IndicatorText are derived from ItemType, so they are raised
                // with it.
                case TableItemRefTakeDownMainProperties.ItemType:
                    OnPropertyChanged(() => ItemType);
                    OnPropertyChanged(() => WMFIndexEditable);
                    OnPropertyChanged(() => IndicatorText);
                    break;
                case TableItemRefTakeDownMainProperties.WMFIndex:
                    OnPropertyChanged(() => WMFIndex);
                    OnPropertyChanged(() => WMFIndexEditable);
                    OnPropertyChanged(() => IndicatorText);
                    // Each node view model is told to refresh its index after the item's index
                    // changes.
                    NodeViewModels.OfType<TableItemNodeTakeDownMainViewModel>()
                        .ForEach(itm => itm.UpdateIndex());
                    break;
                case TableItemRefTakeDownMainProperties.IsUsedInSintralFunction:
                    OnPropertyChanged(() => IsUsedInSintralFunction);
                    break;
                case TableItemRefTakeDownMainProperties.IsInSetup:
                    OnPropertyChanged(() => IsInSetup);
                    break;
                case TableItemRefTakeDownMainProperties.MatchingName:
                    OnPropertyChanged(() => MatchingName);
                    break;
                case TableItemRefTakeDownMainProperties.IsFromTemplate:
                    OnPropertyChanged(() => IsFromTemplate);
                    break;
            }

            // Runs for every argument, including those without a case above, so subscribers and
            // the parent table see all changes, each with a new args object carrying the same
            // argument.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefTakeDownMainProperties>(e.Argument));
            ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefTakeDownMainProperties>(e.Argument));
        }

        #endregion
    }
}
