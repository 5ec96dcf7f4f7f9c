/*
 * Exposes one carriage speed table item to the UI by wrapping its data item (`DataItem`). Its type
 * and index can be edited directly, or through `MsecIndexEditable`, which turns one edit string
 * into index and type changes. Setters write through `TransactionManagerHelper` transactions and
 * raise no notifications themselves. The data item's `TableItemChanged` event comes back through
 * `OnTableItemChanged`, which raises the matching property notifications and refreshes each node's
 * sortable index. It then forwards the change to this item's own `ItemChanged` subscribers and to
 * the parent table. Node view models are created in `OnNodeAdded`, and per-pattern value view
 * models in `GetSinglePatternValueCarriageSpeed`; `Cleanup` undoes the constructor's event
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using ValidationHelper = Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Extensions;
using Phx.Framework;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemCarriageSpeedViewModel : TableItemRefParameterBaseViewModel<TableCarriageSpeedViewModel, ITableItemRefCarriageSpeed, ITableItemNodeCarriageSpeedViewModel, ITableItemRefNodeCarriageSpeed>, ITableItemCarriageSpeedViewModel
    {
        #region Member

        /// <summary>
        /// Backs the `ItemChanged` event; `Cleanup` clears every subscriber from it.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        #endregion

        #region CTor

        /// <inheritdoc cref="TableItemRefParameterBaseViewModel{IDataTableCarriageSpeedViewModel,IDataTableItemCarriageSpeed,IDataTableItemNodeCarriageSpeedViewModel,IDataTableItemRefNodeCarriageSpeed}" />
        public TableItemCarriageSpeedViewModel(TableCarriageSpeedViewModel parentViewModel, ITableItemRefCarriageSpeed tableDataItem) :
            base(parentViewModel, tableDataItem)
        {
            // The data item holds a reference to this view model through this handler until
            // `Cleanup` removes it.
            DataItem.TableItemChanged += OnTableItemChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the validation.
        /// </summary>
        /// <value>The validation.</value>
        public Validator IndexValidation
        {
            get
            {
                // A new `Validator` is built on every get, so the denied values always reflect the
                // table's items at the moment of the call.
                Validator validator = new Validator();

                validator.AddRule(new DenyEmptyValueRule());

                BannedStringRule bannedStringRule = new BannedStringRule
                {
                    BannedChars = "()[]{}"
                };
                validator.AddRule(bannedStringRule);

                DenyValuesRule denyValuesRule = new DenyValuesRule();
                // Collects the editable index text of every item in the parent table, this one
                // included.
                List<string> indexLst = ParentViewModel.InternalItems.Select(itm => itm.MsecIndexEditable).ToList();
                // `List.Remove` drops only the first match, so this item does not collide with
                // itself, but a value shared with another item stays denied. Example: the table
                // holds "3", "3" and "5", and this item shows "3"; the list becomes "3", "5", so
                // "3" is still rejected.
                indexLst.Remove(MsecIndexEditable);
                denyValuesRule.DeniedValues = indexLst;
                validator.AddRule(denyValuesRule);

                // Bounds 2 and 20 are handed to `IndexDirectRule`, which decides how they apply to
                // the entered text.
                ValidationHelper.IndexDirectRule indexRule = new ValidationHelper.IndexDirectRule
                {
                    Minimum = 2,
                    Maximum = 20,
                };
                validator.AddRule(indexRule);

                return validator;
            }
        }

        /// <inheritdoc />
        public string DebuggerDisplay => $"{nameof(TableItemCarriageSpeedViewModel)} {nameof(Key)} : {Key.Key}";

        /// <inheritdoc />
        public override string IndicatorText
        {
            get
            {
                // An `Index` item shows its number or the undefined marker, `DirectValue` shows
                // nothing, and `MSEC0`/`MSEC1` show their fixed labels.
                switch (ItemType)
                {
                    case TableItemCarriageSpeedType.Index:
                        return MsecIndex.HasValue ? MsecIndex.ToString() : StaticTableItem.UndefinedIndex;
                    case TableItemCarriageSpeedType.DirectValue:
                        return string.Empty;
                    case TableItemCarriageSpeedType.MSEC0:
                        return StaticTableItem.CarriageSpeedTypeMSEC0;
                    case TableItemCarriageSpeedType.MSEC1:
                        return StaticTableItem.CarriageSpeedTypeMSEC1;
                }

                // Reached only for an `ItemType` value not covered by the switch.
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the item type.
        /// </summary>
        /// <value>The item type.</value>
        public TableItemCarriageSpeedType ItemType
        {
            get => DataItem.ItemType;
            set
            {
                // Equal values return early, so no transaction is opened when nothing changes.
                if (ItemType == value)
                {
                    return;
                }

                // The write runs inside a transaction with id `TCarriageSpeedIndex`; the property
                // notification arrives afterwards via `OnTableItemChanged`, not from this setter.
                TransactionManagerHelper.UseTransaction(TransactionId.TCarriageSpeedIndex, () => DataItem.ItemType = value);
            }
        }

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        /// <value>The index.</value>
        public ushort? MsecIndex
        {
            get => DataItem.MsecIndex;
            set
            {
                // Same early return as `ItemType`, so an unchanged index opens no transaction.
                if (MsecIndex == value)
                {
                    return;
                }   

                // Uses its own transaction id `T_MSEC_ITEM`, separate from the type change.
                TransactionManagerHelper.UseTransaction(TransactionId.T_MSEC_ITEM, () => DataItem.MsecIndex = value);
            }
        }

        /// <summary>
        /// Gets or sets the MsecIndex.
        /// </summary>
        /// <value>The MsecIndex.</value>
        public string MsecIndexEditable
        {
            get
            {
                // Mirrors `IndicatorText` except in two cases. An `Index` item without a value
                // gives an empty string, and `DirectValue` gives `DirectValueString`. Both values
                // are accepted by the setter below.
                switch (ItemType)
                {
                    case TableItemCarriageSpeedType.Index:
                        return MsecIndex.HasValue ? MsecIndex.ToString() : string.Empty;
                    case TableItemCarriageSpeedType.DirectValue:
                        return StaticTableItem.DirectValueString;
                    case TableItemCarriageSpeedType.MSEC0:
                        return StaticTableItem.CarriageSpeedTypeMSEC0;
                    case TableItemCarriageSpeedType.MSEC1:
                        return StaticTableItem.CarriageSpeedTypeMSEC1;
                }

                return null;
            }
            set
            {
                // Typing back the currently shown text, such as an `MSEC0` label, changes nothing.
                if (MsecIndexEditable == value)
                {
                    return;
                }

                // Numeric text sets the index and turns a `DirectValue` item into an `Index` item,
                // as two separate transactions. Example: "7" on a `DirectValue` item gives
                // `MsecIndex` 7 and `ItemType` `Index`. On `MSEC0`/`MSEC1` only the index changes.
                // Text outside the ushort range, such as "70000", fails to parse and falls to the
                // else branch.
                if (ushort.TryParse(value, out ushort data))
                {
                    MsecIndex = data;

                    if (ItemType == TableItemCarriageSpeedType.DirectValue)
                    {
                        ItemType = TableItemCarriageSpeedType.Index;
                    }
                }
                else
                {
                    // `DirectValueString` switches the type only from `Index` and leaves
                    // `MsecIndex` as it is; on `MSEC0`/`MSEC1` it has no effect.
                    if (value == StaticTableItem.DirectValueString &&
                        ItemType == TableItemCarriageSpeedType.Index)
                    {
                        ItemType = TableItemCarriageSpeedType.DirectValue;
                    }

                    // Empty or null text clears the index and returns a `DirectValue` item to
                    // `Index`. Any other non-numeric text changes nothing.
                    if (string.IsNullOrEmpty(value))
                    {
                        MsecIndex = null;
                        if (ItemType == TableItemCarriageSpeedType.DirectValue)
                        {
                            ItemType = TableItemCarriageSpeedType.Index;
                        }
                    }
                }
            }
        }

        #endregion

        #region Methods

        /// <inheritdoc />
        public event EventHandler<EventArgs<TableItemRefCarriageSpeedProperties>> ItemChanged
        {
            // Subscribers are kept in `itemChangedUiWeakEvent` rather than a plain delegate field.
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        /// <inheritdoc />
        public override void Cleanup()
        {
            // Detaches from the data item and drops all `ItemChanged` subscribers before the base
            // cleanup runs.
            DataItem.TableItemChanged -= OnTableItemChanged;
            itemChangedUiWeakEvent.Clear();
            
            base.Cleanup();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return DebuggerDisplay;
        }

        protected override ITableItemNodeCarriageSpeedViewModel OnNodeAdded(ITableItemRefNodeCarriageSpeed newItem, bool initial)
        {
            // Guards against wrapping the same node twice; a node that is already wrapped yields
            // null and no new view model.
            if (NodeViewModels.All(itm => itm.NodeItem != newItem))
            {
                TableItemNodeCarriageSpeedViewModel nodeViewModel = new TableItemNodeCarriageSpeedViewModel(this, newItem);
                
                // During initial population the node is added directly. Later additions go through
                // `Factory.AddSyncToUiThread`.
                if (initial)
                {
                    NodeViewModels.Add(nodeViewModel);
                }
                else
                {
                    Factory.AddSyncToUiThread(NodeViewModels, nodeViewModel);
                }

                return nodeViewModel;
            }

            return null;
        }

        public ITableItemSinglePatternValueCarriageSpeedViewModel GetSinglePatternValueCarriageSpeed(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            // Each call creates a new instance bound to this item and the given pattern; nothing
            // here caches it.
            return new TableItemSinglePatternCarriageSpeedValuesViewModel(this, singlePatternDataViewModel);
        }

        private void OnTableItemChanged(object sender, EventArgs<TableItemRefCarriageSpeedProperties> e)
        {
            // Maps each data property to the view-model properties that depend on it.
            switch (e.Argument)
            {
                case TableItemRefCarriageSpeedProperties.Key:
                    OnPropertyChanged(() => Key);
                    break;
                case TableItemRefCarriageSpeedProperties.IsFirmware:
                    OnPropertyChanged(() => IsFirmware);
                    break;
                case TableItemRefCarriageSpeedProperties.ItemColor:
                    // The indicator color is refreshed together with the item color.
                    OnPropertyChanged(() => ItemColor);
                    OnPropertyChanged(() => IndicatorColor);
                    break;
                // case TableItemRefCarriageSpeedProperties.Description: (other version: this version's carriage speed item raises no Description)
                //     // Descriptions are raised on the node view models, so nothing is refreshed
                //     // here.
                //     break;
                case TableItemRefCarriageSpeedProperties.IsFavorite:
                    OnPropertyChanged(() => IsFavorite);
                    break;
                case TableItemRefCarriageSpeedProperties.IsOverwritable:
                    OnPropertyChanged(() => IsOverwritable);
                    break;
                case TableItemRefCarriageSpeedProperties.IsInSetup:
                    OnPropertyChanged(() => IsInSetup);
                    break;
                case TableItemRefCarriageSpeedProperties.IsUsedInSintralFunction:
                    OnPropertyChanged(() => IsUsedInSintralFunction);
                    break;
                case TableItemRefCarriageSpeedProperties.SortIndex:
                    OnPropertyChanged(() => SortIndex);
                    break;
                // An index change alters both display strings and every node's
                // `MsecIndexSortable`, so all are refreshed.
                case TableItemRefCarriageSpeedProperties.MsecIndex:
                    OnPropertyChanged(() => MsecIndex);
                    OnPropertyChanged(() => IndicatorText);
                    OnPropertyChanged(() => MsecIndexEditable);
                    NodeViewModels.OfType<TableItemNodeCarriageSpeedViewModel>().ForEach(itm => itm.UpdateIndex());
                    break;
                // A type change affects the same derived values as an index change.
                case TableItemRefCarriageSpeedProperties.ItemType:
                    OnPropertyChanged(() => ItemType);
                    OnPropertyChanged(() => IndicatorText);
                    OnPropertyChanged(() => MsecIndexEditable);
                    NodeViewModels.OfType<TableItemNodeCarriageSpeedViewModel>().ForEach(itm => itm.UpdateIndex());
                    break;
                case TableItemRefCarriageSpeedProperties.MatchingName:
                    OnPropertyChanged(() => MatchingName);
                    break;
                case TableItemRefCarriageSpeedProperties.IsFromTemplate:
                    OnPropertyChanged(() => IsFromTemplate);
                    break;
            }

            // Forwarding happens for every argument, including ones the switch does not match.
            // This item's subscribers are notified first, then the parent table.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefCarriageSpeedProperties>(e.Argument));
            ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefCarriageSpeedProperties>(e.Argument));
        }

        #endregion
    }
}
