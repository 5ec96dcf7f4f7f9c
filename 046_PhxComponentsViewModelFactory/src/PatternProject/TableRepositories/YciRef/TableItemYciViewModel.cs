/*
 * Wraps one YCI table row for the UI and builds its editing rules. Property writes go through
 * transactions. Change notices from the data item become property notifications and are then
 * forwarded to this row's subscribers and to TableYciViewModel.FireItemChangeEvent. The row also
 * owns view models for its node children: it creates them in OnNodeAdded, and refreshes their
 * index when YciIndex changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using static Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef
{
    [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemYciViewModel : TableItemRefParameterBaseViewModel<TableYciViewModel,
        ITableItemRefYci, ITableItemNodeYciViewModel, ITableItemRefNodeYci>, ITableItemYciViewModel
    {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        public TableItemYciViewModel(TableYciViewModel parentViewModel,
            ITableItemRefYci tableDataItem)
            : base(
                parentViewModel, tableDataItem)
        {
            this.DataItem.TableItemChanged += this.OnTableItemChanged;
        }

        # region Properties

        /// <summary>
        /// A new validator is built on every read, so the list of denied indices matches the
        /// current rows. Values must be non-empty, free of bracket characters, unique among the
        /// rows and within 1 to 20.
        /// </summary>
        public Validator IndexValidation
        {
            get
            {
                var validator = new Validator();
                validator.AddRule(new DenyEmptyValueRule());

                var validationRule = new BannedStringRule {BannedChars = "()[]{}"};

                validator.AddRule(validationRule);

                var notIdemRule = new DenyValuesRule();
                // Rows with no index contribute an empty string, because a Nullable without a
                // value returns "" from ToString.
                var indexList = this.ParentViewModel.InternalItems.Select(itm => itm.YciIndex.ToString()).ToList();

                // This row's own index is removed so that keeping the current value passes. With
                // rows 1, 3 and 5, row 3 is denied only "1" and "5". Remove drops one entry only,
                // so a second row with the same index still denies that value.
                indexList.Remove(this.YciIndex.ToString());
                notIdemRule.DeniedValues = indexList;

                validator.AddRule(notIdemRule);

                var indexRule = new IndexDirectRule {Minimum = 1, Maximum = 20};
                validator.AddRule(indexRule);

                return validator;
            }
        }

        public string DebuggerDisplay => $"{nameof(TableItemYciViewModel)} {nameof(this.Key)} : {this.Key.Key}";

        public override string IndicatorText
        {
            get
            {
                if (false /* this.ItemType == TableItemYciType.YarnCarrier: other version */)
                {
                    if (this.YciIndex.HasValue)
                    {
                        return this.YciIndex.ToString();
                    }

                    return StaticTableItem.UndefinedIndex;
                }

                return string.Empty;
            }
        }

        public TableItemYciType ItemType
        {
            get => this.DataItem.ItemType;
            set
            {
                // Equal values are skipped, so no empty transaction is recorded.
                if (!this.ItemType.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetYCItemType,
                        () => this.DataItem.ItemType = value);
                }
            }
        }

        /// <summary>
        /// Nullable Equals treats two nulls as equal, so clearing an index that is already empty
        /// does nothing.
        /// </summary>
        public Nullable<ushort> YciIndex
        {
            get => this.DataItem.YciIndex;
            set
            {
                if (!this.YciIndex.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetTableItemRefYciIndex,
                        () => this.DataItem.YciIndex = value);
                }
            }
        }

        # endregion

        public event EventHandler<EventArgs<TableItemRefYciProperties>> ItemChanged
        {
            add => this.itemChangedUiWeakEvent.Add(value);
            remove => this.itemChangedUiWeakEvent.Remove(value);
        }

        /// <summary>
        /// Returns the single pattern YCI values view model for the given single pattern.
        /// </summary>
        public ITableItemSinglePatternValueYciViewModel GetSinglePatternValueYci(
            ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            // A new wrapper is created on each call, pairing this row with the given single
            // pattern; nothing is cached.
            return new TableItemSinglePatternYciValuesViewModel(this, singlePatternDataViewModel);
        }

        public override void Cleanup()
        {
            // The data-item handler is detached and this row's subscribers are cleared before the
            // base cleanup runs.
            this.DataItem.TableItemChanged -= this.OnTableItemChanged;
            this.itemChangedUiWeakEvent.Clear();

            base.Cleanup();
        }

        public override string ToString()
        {
            return this.DebuggerDisplay;
        }

        # region protected FunctionsOverrides

        /// <summary>
        /// A node already wrapped, compared by reference, is ignored and null is returned. When
        /// initial is true the view model is added directly; otherwise it goes through
        /// AddSyncToUiThread.
        /// </summary>
        protected override ITableItemNodeYciViewModel OnNodeAdded(ITableItemRefNodeYci newItem, bool initial)
        {
            if (this.NodeViewModels.All(itm => itm.NodeItem != newItem))
            {
                var itemViewModel = new TableItemNodeYciViewModel(this, newItem);

                if (initial)
                {
                    this.NodeViewModels.Add(itemViewModel);
                }
                else
                {
                    this.NodeViewModels.AddSyncToUiThread(itemViewModel);
                }

                return itemViewModel;
            }

            return null;
        }

        # endregion

        # region Private Functions

        private void OnTableItemChanged(object sender, EventArgs<TableItemRefYciProperties> e)
        {
            switch (e.Argument)
            {
                case TableItemRefYciProperties.Key:
                    this.OnPropertyChanged(nameof(this.Key));
                    break;

                case TableItemRefYciProperties.ItemColor:
                    // IndicatorColor is notified together with ItemColor so that bindings to it
                    // refresh too.
                    this.OnPropertyChanged(nameof(this.ItemColor));
                    this.OnPropertyChanged(nameof(this.IndicatorColor));
                    break;

                case TableItemRefYciProperties.IsFavorite:
                    this.OnPropertyChanged(nameof(this.IsFavorite));
                    break;

                case TableItemRefYciProperties.IsFirmware:
                    this.OnPropertyChanged(nameof(this.IsFirmware));
                    break;

                case TableItemRefYciProperties.IsOverwritable:
                    this.OnPropertyChanged(nameof(this.IsOverwritable));
                    break;

                case TableItemRefYciProperties.IsInSetup:
                    this.OnPropertyChanged(nameof(this.IsInSetup));
                    break;
                case TableItemRefYciProperties.IsUsedInSintralFunction:
                    this.OnPropertyChanged(nameof(this.IsUsedInSintralFunction));
                    break;

                case TableItemRefYciProperties.SortIndex:
                    this.OnPropertyChanged(nameof(this.SortIndex));
                    break;
                case TableItemRefYciProperties.MatchingName:
                    this.OnPropertyChanged(nameof(this.MatchingName));
                    break;

                case TableItemRefYciProperties.ItemType:
                    this.OnPropertyChanged(() => this.ItemType);
                    break;

                case TableItemRefYciProperties.YciIndex:
                    this.OnPropertyChanged(() => this.YciIndex);
                    // The node view models also show the row index, so each one is told to update
                    // when YciIndex changes.
                    this.NodeViewModels.OfType<TableItemNodeYciViewModel>().ForEach(itm => itm.UpdateIndex());
                    break;

                case TableItemRefYciProperties.IsFromTemplate:
                    this.OnPropertyChanged(nameof(this.IsFromTemplate));
                    break;
            }

            // Forwarded after the notifications, for every argument, to this row's subscribers and
            // then to the table, which adds the row as the sender.
            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefYciProperties>(e.Argument));
            this.ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefYciProperties>(e.Argument));
        }

        # endregion
    }
}
