/*
 * View model for one YPI table item: it exposes the item's index with validation, keeps one node
 * view model per data node, and relays data changes. The constructor subscribes to
 * DataItem.TableItemChanged. OnTableItemChanged turns each change into property notifications,
 * renumbers the nodes when the index changes, and then raises this item's ItemChanged and the
 * parent table's aggregated event. Cleanup detaches the subscription and clears the event handlers
 * before the base cleanup runs.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef;
using Phx.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef
{
    [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemYpiViewModel : TableItemRefParameterBaseViewModel<TableYpiViewModel, ITableItemRefYpi, ITableItemNodeYpiViewModel, ITableItemRefNodeYpi>, ITableItemYpiViewModel
    {
        public TableItemYpiViewModel(TableYpiViewModel parentViewModel, ITableItemRefYpi tableDataItem) : base(parentViewModel, tableDataItem)
        {
            DataItem.TableItemChanged += OnTableItemChanged;
        }

        /// <summary>
        /// A new Validator is built on every read, so the list of denied values always reflects the
        /// current sibling indexes.
        /// </summary>
        public Validator IndexValidation
        {
            get
            {
                var valid = new Validator();

                valid.AddRule(new DenyEmptyValueRule());
                valid.AddRule(new BannedStringRule { BannedChars = "()[]{}" });

                var denyValuesRule = new DenyValuesRule();
                // Collects the index text of every item in the parent table, including this one.
                var denyStringRange =
                    ParentViewModel.InternalItems.Select(itm => itm.YpiIndex.ToString()).ToList();
                // Removes this item's own index so the item doesn't clash with itself. List.Remove
                // drops only the first match: with indexes 1, 2, 2 where this item holds 2, the
                // list still denies "1" and "2", so a duplicate stays flagged.
                denyStringRange.Remove(YpiIndex.ToString());
                denyValuesRule.DeniedValues = denyStringRange;
                valid.AddRule(denyValuesRule);

                // Only indexes from 1 through 9 pass this rule.
                var validationIndexRule = new Base.ValidationHelper.IndexDirectRule
                {
                    Minimum = 1m,
                    Maximum = 9m
                };

                valid.AddRule(validationIndexRule);

                return valid;
            }
        }

        public string DebuggerDisplay => $"{nameof(TableItemYpiViewModel)} {nameof(Key)} : {Key.Key}";

        /// <summary>
        /// An unset index is shown as the shared undefined-index text instead of a number.
        /// </summary>
        public override string IndicatorText =>
            YpiIndex == null? Base.Table.TableItem.StaticTableItem.UndefinedIndex : YpiIndex.ToString();
        public ushort? YpiIndex
        {
            get => DataItem.YpiIndex;
            set
            {
                // Skips the transaction when the value is unchanged; the UI updates later through
                // OnTableItemChanged once the data item raises its change.
                if (YpiIndex != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.MasterTableEditYpi, () => DataItem.YpiIndex = value);
                }
            }
        }

        public event EventHandler<EventArgs<TableItemRefYpiProperties>> ItemChanged
        {
            add
            {
                itemChangedUiWeakEvent.Add(value);
            }
            remove
            {
                itemChangedUiWeakEvent.Remove(value);
            }
        }

        private readonly Infrastructure.UiWeakEvent itemChangedUiWeakEvent = new Infrastructure.UiWeakEvent();

        /// <summary>
        /// Returns a new view model on every call; nothing is cached here.
        /// </summary>
        public ITableItemSinglePatternValueYpiViewModel GetSinglePatternValueYpi(PatternCollection.Order.SinglePattern.ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            return new TableItemSinglePatternYpiValuesViewModel(this, singlePatternDataViewModel);
        }

        public override void Cleanup()
        {
            // Detach from the data item first so no change can fire into handlers that are being
            // cleared.
            DataItem.TableItemChanged -= OnTableItemChanged;
            itemChangedUiWeakEvent.Clear();
            base.Cleanup();
        }

        public override string ToString()
        {
            return DebuggerDisplay;
        }

        /// <summary>
        /// Returns null when the node already has a view model, so adding the same data node twice
        /// creates no duplicate.
        /// </summary>
        protected override ITableItemNodeYpiViewModel? OnNodeAdded(ITableItemRefNodeYpi newItem, bool initial)
        {

            if (NodeViewModels.All(itm => itm.NodeItem != newItem))
            {
                var nodeVm = new TableItemNodeYpiViewModel(this, newItem);
                // During the initial load the node goes straight into the collection; later
                // additions are routed through Factory.AddSyncToUiThread.
                if (initial)
                {
                    NodeViewModels.Add(nodeVm);
                }
                else
                {
                    Factory.AddSyncToUiThread(NodeViewModels, nodeVm);
                }
                return nodeVm;
            }
            return null;
        }

        private void OnTableItemChanged(object? sender, EventArgs<TableItemRefYpiProperties> e)
        {
            switch (e.Argument)
            {
                case TableItemRefYpiProperties.Key:
                    OnPropertyChanged(() => Key);
                    break;
                case TableItemRefYpiProperties.IsFirmware:
                    OnPropertyChanged(() => IsFirmware);
                    break;
                // The indicator color depends on the item color, so both are refreshed.
                case TableItemRefYpiProperties.ItemColor:
                    OnPropertyChanged(() => ItemColor);
                    OnPropertyChanged(() => IndicatorColor);
                    break;
                case TableItemRefYpiProperties.IsFavorite:
                    OnPropertyChanged(() => IsFavorite);
                    break;
                case TableItemRefYpiProperties.IsOverwritable:
                    OnPropertyChanged(() => IsOverwritable);
                    break;
                // An index change also changes the indicator text and each node's index, so the
                // nodes are told to update as well.
                case TableItemRefYpiProperties.YpiIndex:
                    OnPropertyChanged(() => YpiIndex);
                    OnPropertyChanged(() => IndicatorText);
                    NodeViewModels.OfType<TableItemNodeYpiViewModel>().ForEach((itm) => itm.UpdateIndex());
                    break;
                case TableItemRefYpiProperties.SortIndex:
                    OnPropertyChanged(() => SortIndex);
                    break;
                case TableItemRefYpiProperties.IsUsedInSintralFunction:
                    OnPropertyChanged(() => IsUsedInSintralFunction);
                    break;
                case TableItemRefYpiProperties.IsInSetup:
                    OnPropertyChanged(() => IsInSetup);
                    break;
                case TableItemRefYpiProperties.MatchingName:
                    OnPropertyChanged(() => MatchingName);
                    break;
                case TableItemRefYpiProperties.IsFromTemplate:
                    OnPropertyChanged(() => IsFromTemplate);
                    break;

            }


            // Raised for every argument, including ones without a case above, after the local
            // notifications.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefYpiProperties>(e.Argument));
            // The parent re-raises the change on its own ItemChanged event with this item
            // attached, so listeners can watch the whole table through one event.
            ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefYpiProperties>(e.Argument));
        }
    }
}
