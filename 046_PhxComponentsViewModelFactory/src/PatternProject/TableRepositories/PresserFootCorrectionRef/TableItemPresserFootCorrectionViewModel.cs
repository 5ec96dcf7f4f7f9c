/*
 * View model for one presser foot correction entry of a pattern project's table. It sits between
 * the data item and the UI. It turns the data item's per-property change notifications into
 * property-changed calls. It also passes each change on, first to its own ItemChanged listeners
 * and then to the parent table. The item is either an ESCI index or a direct value, and
 * EsciIndexEditable maps that pair to and from a single editable string. Changes to ItemType and
 * EsciIndex are written through the transaction manager.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using static Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrectionRef
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemPresserFootCorrectionViewModel :
        TableItemRefParameterBaseViewModel<
            TablePresserFootCorrectionViewModel, ITableItemRefPresserFootCorrection,
            ITableItemNodePresserFootCorrectionViewModel,
            ITableItemRefNodePresserFootCorrection>,
        ITableItemPresserFootCorrectionViewModel
    {
        #region Events

        /// <summary>
        /// Holds the subscribers of this item's ItemChanged event; the event accessors fill it and
        /// Cleanup empties it.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new();

        #endregion

        #region Ctor

        public TableItemPresserFootCorrectionViewModel(TablePresserFootCorrectionViewModel parentViewModel,
            ITableItemRefPresserFootCorrection tableDataItem) : base(parentViewModel, tableDataItem)
        {
            // The subscription lasts until Cleanup removes this handler again.
            DataItem.TableItemChanged += OnTableItemChanged;
        }

        #endregion

        #region Public Properties

        public string DebuggerDisplay => $"{nameof(TableItemPresserFootCorrectionViewModel)} {nameof(Key)} : {Key.Key}";

        /// <summary>
        /// A new validator is built on every read, so the denied values match the sibling items as
        /// they are at that moment.
        /// </summary>
        public Validator IndexValidation
        {
            get
            {
                var validator = new Validator();
                validator.AddRule(new DenyEmptyValueRule());
                validator.AddRule(new BannedStringRule { BannedChars = "()[]{}" });
                var deniedValues = ParentViewModel.InternalItems.Select(itm => itm.EsciIndexEditable).ToList();
                // Remove drops only one occurrence of this item's own text, so the item does not
                // clash with itself. A sibling holding the same text is still denied.
                deniedValues.Remove(EsciIndexEditable);
                var deniedRule = new DenyValuesRule
                {
                    DeniedValues = deniedValues
                };
                validator.AddRule(deniedRule);
                // The index rule is given the bounds 1 to 50.
                validator.AddRule(new IndexDirectRule { Minimum = 1, Maximum = 50 });
                return validator;
            }
        }

        public override string IndicatorText
        {
            get
            {
                // Only Index items show text: either the number or the undefined-index
                // placeholder. Every other type yields an empty string.
                if (ItemType == TableItemPresserFootCorrectionType.Index)
                    return EsciIndex.HasValue
                        ? EsciIndex.ToString()
                        : StaticTableItem.UndefinedIndex;
                return string.Empty;
            }
        }

        public TableItemPresserFootCorrectionType ItemType
        {
            get => DataItem.ItemType;
            set
            {
                // An equal value returns before a transaction opens, so a no-op assignment records
                // nothing.
                if (ItemType == value)
                    return;
                TransactionManagerHelper.UseTransaction(TransactionId.PresserFootChangeItemType,
                    () => DataItem.ItemType = value);
            }
        }

        public ushort? EsciIndex
        {
            get => DataItem.EsciIndex;
            set
            {
                // Same guard as ItemType: an unchanged index opens no transaction.
                if (EsciIndex != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.PresserFootChangeSinglePatternValueIndex,
                        () => DataItem.EsciIndex = value);
            }
        }

        public string EsciIndexEditable
        {
            get
            {
                // Direct items show the shared direct-value string and an unset index shows an
                // empty string. Any other type yields null.
                return ItemType switch
                {
                    TableItemPresserFootCorrectionType.Direct => StaticTableItem.DirectValueString,
                    TableItemPresserFootCorrectionType.Index => EsciIndex.HasValue ? EsciIndex.ToString() : string.Empty,
                    _ => null
                };
            }
            set
            {
                if (EsciIndexEditable == value)
                    return;
                // For "12", EsciIndex becomes 12 and the type switches to Index, each in its own
                // transaction. A string such as "abc", "-1" or "70000" fails the ushort parse and
                // is ignored unless it equals the direct-value string.
                if (ushort.TryParse(value, out var index))
                {
                    EsciIndex = index;
                    ItemType = TableItemPresserFootCorrectionType.Index;
                }
                else if (value == StaticTableItem.DirectValueString)
                    ItemType = TableItemPresserFootCorrectionType.Direct;
                // An empty or null string clears the index and forces the Index type, so the item
                // shows as undefined.
                if (string.IsNullOrEmpty(value))
                {
                    EsciIndex = null;
                    ItemType = TableItemPresserFootCorrectionType.Index;
                }
            }
        }

        /// <summary>
        /// Direct items get ushort.MaxValue, so they sort above every real index. For example,
        /// items with index 3 and Direct get 3 and 65535; an unset index stays null.
        /// </summary>
        public ushort? EsciIndexSortable => ItemType == TableItemPresserFootCorrectionType.Direct ? ushort.MaxValue : EsciIndex;

        public event EventHandler<EventArgs<TableItemRefPresserFootCorrectionProperties>> ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            // ReSharper disable once DelegateSubtraction
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Each call creates a new view model that pairs this item with the given single-pattern
        /// data.
        /// </summary>
        public ITableItemSinglePatternValuePresserFootCorrectionViewModel GetSinglePatternValuePresserFootCorrection(
            ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            return new TableItemSinglePatternPresserFootCorrectionViewModel(this, singlePatternDataViewModel);
        }

        public override void Cleanup()
        {
            // Unhooks from the data item before the base cleanup runs, so no further changes reach
            // this instance.
            DataItem.TableItemChanged -= OnTableItemChanged;
            itemChangedUiWeakEvent.Clear();
            base.Cleanup();
        }

        public override string ToString() => DebuggerDisplay;

        #endregion

        #region non public methods

        protected override ITableItemNodePresserFootCorrectionViewModel OnNodeAdded(ITableItemRefNodePresserFootCorrection newItem,
            bool initial)
        {
            // A node that is already wrapped is skipped and null is returned, so the same node
            // never gets two view models.
            if (NodeViewModels.All(itm => itm.NodeItem != newItem))
            {
                var itemAdded = new TableItemNodePresserFootCorrectionViewModel(this, newItem);
                // The initial fill adds directly; later additions are marshalled to the UI thread.
                if (initial)
                    NodeViewModels.Add(itemAdded);
                else
                    NodeViewModels.AddSyncToUiThread(itemAdded);
                return itemAdded;
            }

            return null;
        }

        /// <summary>
        /// Raises property-changed for the properties that depend on the changed data property,
        /// then forwards the change in every case, including for values not handled by the switch.
        /// </summary>
        private void OnTableItemChanged(object sender, EventArgs<TableItemRefPresserFootCorrectionProperties> e)
        {
            switch (e.Argument)
            {
                case TableItemRefPresserFootCorrectionProperties.Key:
                    OnPropertyChanged(() => Key);
                    break;
                case TableItemRefPresserFootCorrectionProperties.IsFirmware:
                    OnPropertyChanged(() => IsFirmware);
                    break;
                case TableItemRefPresserFootCorrectionProperties.ItemColor:
                    OnPropertyChanged(() => ItemColor);
                    OnPropertyChanged(() => IndicatorColor);
                    break;
                case TableItemRefPresserFootCorrectionProperties.IsFavorite:
                    OnPropertyChanged(() => IsFavorite);
                    break;
                case TableItemRefPresserFootCorrectionProperties.IsOverwritable:
                    OnPropertyChanged(() => IsOverwritable);
                    break;
                case TableItemRefPresserFootCorrectionProperties.IsInSetup:
                    OnPropertyChanged(() => IsInSetup);
                    break;
                case TableItemRefPresserFootCorrectionProperties.IsUsedInSintralFunction:
                    OnPropertyChanged(() => IsUsedInSintralFunction);
                    break;
                case TableItemRefPresserFootCorrectionProperties.SortIndex:
                    OnPropertyChanged(() => SortIndex);
                    break;
                // EsciIndexEditable and IndicatorText are derived from ItemType, so they are
                // refreshed along with it.
                case TableItemRefPresserFootCorrectionProperties.ItemType:
                    OnPropertyChanged(() => ItemType);
                    OnPropertyChanged(() => EsciIndexEditable);
                    OnPropertyChanged(() => IndicatorText);
                    break;
                case TableItemRefPresserFootCorrectionProperties.EsciIndex:
                    OnPropertyChanged(() => EsciIndex);
                    OnPropertyChanged(() => EsciIndexEditable);
                    OnPropertyChanged(() => IndicatorText);
                    // The node view models are told to update their index as well, because they
                    // depend on this item's index.
                    NodeViewModels.OfType<TableItemNodePresserFootCorrectionViewModel>().ForEach(itm => itm.UpdateIndex());
                    break;
                case TableItemRefPresserFootCorrectionProperties.MatchingName:
                    OnPropertyChanged(() => MatchingName);
                    break;
                case TableItemRefPresserFootCorrectionProperties.IsFromTemplate:
                    OnPropertyChanged(() => IsFromTemplate);
                    break;
            }

            // This item's listeners are notified first, then the parent table, which wraps the
            // change together with this item.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefPresserFootCorrectionProperties>(e.Argument));
            ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefPresserFootCorrectionProperties>(e.Argument));
        }

        #endregion
    }
}
