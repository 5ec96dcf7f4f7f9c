/*
 * Wraps one racking-correction table entry for the UI: it exposes the entry's type and index
 * through transactional setters, offers a combined editable text for both, and validates that
 * text. The constructor subscribes to the data item's change event, and Cleanup detaches it again.
 * Each data change is turned into property notifications, re-fired on this item's weak event and
 * passed on to the parent table through FireItemChangeEvent. Node view models are created in
 * OnNodeAdded, and per-pattern value view models come from GetSinglePatternValueRackingCorrection.
 */
#region Usings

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
using Phx.Extensions;
using Phx.Translation;

#endregion

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemRackingCorrectionViewModel : TableItemRefParameterBaseViewModel<TableRackingCorrectionViewModel,
        ITableItemRefRackingCorrection, ITableItemNodeRackingCorrectionViewModel, ITableItemRefNodeRackingCorrection>,
        ITableItemRackingCorrectionViewModel
    {
        #region Members

        /// <summary>
        /// Backs the ItemChanged event; held by this instance and cleared in Cleanup so no handlers
        /// survive the item.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        #endregion

        #region Constructors

        /// <summary>
        /// The subscription made here must be matched by the unsubscribe in Cleanup, otherwise the
        /// data item keeps calling into a discarded view model.
        /// </summary>
        public TableItemRackingCorrectionViewModel(TableRackingCorrectionViewModel parentViewModel,
            ITableItemRefRackingCorrection tableDataItem) : base(parentViewModel,
            tableDataItem)
            => DataItem.TableItemChanged += this.OnTableItemChanged;

        #endregion

        #region Interface ITableItemRackingCorrectionViewModel

        public Validator IndexValidation
        {
            get
            {
                // A new validator is built on every get, so the denied values reflect the parent's
                // items at the moment of reading.
                Validator validator = new Validator();

                validator.AddRule(new DenyEmptyValueRule());

                BannedStringRule bannedStringRule = new BannedStringRule
                    { BannedChars = "()[]{}" };

                validator.AddRule(bannedStringRule);
                DenyValuesRule denyValuesRule = new DenyValuesRule();

                // Collects the editable text of every item in the table, this one included.
                List<string> list = ParentViewModel.InternalItems
                    .Select(itm => itm.VciIndexEditable).ToList();

                // Remove drops only the first match, so a value shared with another item stays
                // denied; with items "3", "3", "5" and this item at "3", the list becomes "3", "5"
                // and "3" is still rejected.
                list.Remove(VciIndexEditable);
                denyValuesRule.DeniedValues = list;

                validator.AddRule(denyValuesRule);

                // Configured with Minimum 1 and Maximum 50, the same bounds the parent table uses
                // for IndexDirectValidation.
                IndexDirectRule r = new IndexDirectRule { Minimum = 1, Maximum = 50 };

                validator.AddRule(r);

                return validator;
            }
        }

        /// <summary>
        /// Produces text such as "TableItemRackingCorrectionViewModel Key : " followed by the key's
        /// Key value; ToString returns the same text.
        /// </summary>
        public string DebuggerDisplay => $"{nameof(TableItemRackingCorrectionViewModel)} {nameof(Key)} : {Key.Key}";

        public override string IndicatorText
        {
            get
            {
                // Only Index items show an indicator: the number, or
                // StaticTableItem.UndefinedIndex when no index is set; any other type gets an
                // empty string.
                if (ItemType == TableItemRackingCorrectionType.Index)
                {
                    return VciIndex.HasValue
                        ? VciIndex.ToString()
                        : StaticTableItem.UndefinedIndex;
                }

                return string.Empty;
            }
        }

        public TableItemRackingCorrectionType ItemType
        {
            get => DataItem.ItemType;
            set
            {
                // Assigning the current value does nothing, so no transaction is opened for it.
                if (ItemType != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableItemRefRackingCorrectionP_ItemType, () => DataItem.ItemType = value);
                }
            }
        }

        public ushort? VciIndex
        {
            get => DataItem.VciIndex;
            set
            {
                // Equal values are skipped; a real change is written inside a transaction with its
                // own TransactionId.
                if (VciIndex != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableItemRefRackingCorrectionP_VciIndex,
                        () => DataItem.VciIndex = value);
                }
            }
        }

        public string VciIndexEditable
        {
            get
            {
                // Direct items read as StaticTableItem.DirectValueString, Index items as their
                // number or empty text, and any other type as null.
                switch (ItemType)
                {
                    case TableItemRackingCorrectionType.Direct:
                        return StaticTableItem.DirectValueString;

                    case TableItemRackingCorrectionType.Index:
                        return VciIndex.HasValue ? VciIndex.ToString() : string.Empty;
                }

                return null;
            }
            set
            {
                if (VciIndexEditable != value)
                {
                    // Any text that parses as a ushort (0 to 65535) becomes the index; the range
                    // is not checked here, only by the validators.
                    if (ushort.TryParse(value, out ushort parsedVciIndexValue))
                    {
                        // The index is written before the type, each in its own transaction, so
                        // "7" on a Direct item first stores 7 and then switches to Index.
                        VciIndex = parsedVciIndexValue;
                        ItemType = TableItemRackingCorrectionType.Index;
                        return;
                    }

                    // Text equal to the direct marker switches the type only and leaves the stored
                    // index as it was.
                    if (value == StaticTableItem.DirectValueString)
                    {
                        ItemType = TableItemRackingCorrectionType.Direct;
                    }

                    // Null or empty text clears the index and forces Index type; text matching
                    // none of these cases changes nothing.
                    if (string.IsNullOrEmpty(value))
                    {
                        VciIndex = null;
                        ItemType = TableItemRackingCorrectionType.Index;
                    }
                }
            }
        }

        public event EventHandler<EventArgs<TableItemRefRackingCorrectionProperties>> ItemChanged
        {
            add => this.itemChangedUiWeakEvent.Add(value);
            remove => this.itemChangedUiWeakEvent.Remove(value);
        }

        #endregion



        #region Public Methods


        public ITableItemSinglePatternValueRackingCorrectionViewModel GetSinglePatternValueRackingCorrection(
            ISinglePatternDataViewModel singlePatternDataViewModel) => new TableItemSinglePatternRackingCorrectionValueViewModel(
            this, singlePatternDataViewModel);

        /// <summary>
        /// Unsubscribes from the data item first, then drops all ItemChanged handlers before the
        /// base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            DataItem.TableItemChanged -= this.OnTableItemChanged;
            this.itemChangedUiWeakEvent.Clear();
            base.Cleanup();
        }

        /// <summary>
        /// String-Darstellung des Elements
        /// </summary>
        public override string ToString() => DebuggerDisplay;

        #endregion

        #region Protected Methods

        protected override ITableItemNodeRackingCorrectionViewModel OnNodeAdded(
            ITableItemRefNodeRackingCorrection newItem, bool initial)
        {
            // A node whose data item already has a view model is ignored and null is returned, so
            // repeated notifications add no duplicates.
            if (NodeViewModels.All(itm => itm.NodeItem != newItem))
            {
                TableItemNodeRackingCorrectionViewModel nodeViewModel =
                    new TableItemNodeRackingCorrectionViewModel(this, newItem);

                // Nodes added during initial loading go straight into the collection; later
                // additions are marshalled to the UI thread.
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

        #endregion

        #region Private Methods

        private void OnTableItemChanged(object sender, EventArgs<TableItemRefRackingCorrectionProperties> e)
        {
            // Translates the changed data property into notifications for every view property that
            // depends on it; properties not listed here raise no notification but are still
            // forwarded below.
            switch (e.Argument)
            {
                case TableItemRefRackingCorrectionProperties.Key:
                    OnPropertyChanged(() => Key);
                    break;

                case TableItemRefRackingCorrectionProperties.IsFirmware:
                    OnPropertyChanged(() => IsFirmware);
                    break;

                case TableItemRefRackingCorrectionProperties.ItemColor:
                    OnPropertyChanged(() => ItemColor);
                    OnPropertyChanged(() => IndicatorColor);
                    break;

                case TableItemRefRackingCorrectionProperties.IsFavorite:
                    OnPropertyChanged(() => IsFavorite);
                    break;

                case TableItemRefRackingCorrectionProperties.IsOverwritable:
                    OnPropertyChanged(() => IsOverwritable);
                    break;

                case TableItemRefRackingCorrectionProperties.IsInSetup:
                    OnPropertyChanged(() => IsInSetup);
                    break;

                case TableItemRefRackingCorrectionProperties.IsUsedInSintralFunction:
                    OnPropertyChanged(() => IsUsedInSintralFunction);
                    break;

                case TableItemRefRackingCorrectionProperties.SortIndex:
                    OnPropertyChanged(() => SortIndex);
                    break;

                // The type also decides VciIndexEditable and IndicatorText, so both are refreshed
                // with it.
                case TableItemRefRackingCorrectionProperties.ItemType:
                    OnPropertyChanged(() => ItemType);
                    OnPropertyChanged(() => VciIndexEditable);
                    OnPropertyChanged(() => IndicatorText);
                    break;

                case TableItemRefRackingCorrectionProperties.VciIndex:
                    OnPropertyChanged(() => VciIndex);
                    OnPropertyChanged(() => VciIndexEditable);
                    OnPropertyChanged(() => IndicatorText);
                    // Node view models of the concrete type are told to update their index; nodes
                    // of other types are skipped by OfType.
                    this.NodeViewModels.OfType<TableItemNodeRackingCorrectionViewModel>()
                        .ForEach(itm => itm.UpdateIndex());
                    break;

                case TableItemRefRackingCorrectionProperties.MatchingName:
                    OnPropertyChanged(() => MatchingName);
                    break;

                case TableItemRefRackingCorrectionProperties.IsFromTemplate:
                    OnPropertyChanged(() => IsFromTemplate);
                    break;
            }

            // Every change, listed or not, is re-raised on this item's event and then reported to
            // the parent table with this item attached.
            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefRackingCorrectionProperties>(e.Argument));
            ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefRackingCorrectionProperties>(e.Argument));
        }
        #endregion
    }
}
