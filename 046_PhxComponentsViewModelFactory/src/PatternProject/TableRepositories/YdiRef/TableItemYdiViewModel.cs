using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using ValidationHelper = Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Extensions;
using System;
using System.Diagnostics;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef
{
    /// <summary>
    /// Viewmodel of a Ydi effect table item <see cref="ITableItemRefYdi"/>
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemYdiViewModel : TableItemRefParameterBaseViewModel<TableYdiViewModel, ITableItemRefYdi, ITableItemNodeYdiViewModel, ITableItemRefNodeYdi>, ITableItemYdiViewModel
    {
        /// <summary>
        /// Helper instance that stores weakly referenced event handlers for the ItemChanged event in a UI-thread-safe way.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        /// Initializes a new instance of the <see cref="TableItemYdiViewModel"/> class.
        /// </summary>
        /// <param name="parentViewModel">The parent viewmodel <see cref="TableYdiViewModel"/>.</param>
        /// <param name="tableDataItem">The underlying data instance of <see cref="ITableItemRefYdi"/>.</param>
        public TableItemYdiViewModel(TableYdiViewModel parentViewModel, ITableItemRefYdi tableDataItem)
            : base(parentViewModel, tableDataItem)
        {
            // This subscription is removed again in Cleanup.
            DataItem.TableItemChanged += OnTableItemChanged;
        }

        /// <summary>
        /// Gets the validator for the <see cref="YdiIndex"/> property.
        /// </summary>
        public Validator IndexValidation
        {
            get
            {
                var validator = new Validator();

                // not empty
                validator.AddRule(new UI.BasicControls.Validation.Rules.DenyEmptyValueRule());

                // not banned characters
                var bannedStringRule = new UI.BasicControls.Validation.Rules.BannedStringRule
                {
                    BannedChars = "()[]{}"
                };
                validator.AddRule(bannedStringRule);

                // no same index (except own index)
                var denyValueRule = new UI.BasicControls.Validation.Rules.DenyValuesRule();
                // Every index is compared as a string, and a missing index becomes an empty
                // string.
                var otherIndex = this.ParentViewModel.InternalItems.Select(itm => itm.YdiIndex.ToString()).ToList();
                // Remove drops only one occurrence of this item's own index, so another entry with
                // the same index is still denied.
                otherIndex.Remove(this.YdiIndex.ToString());
                denyValueRule.DeniedValues = otherIndex;

                validator.AddRule(denyValueRule);

                // The index must lie between 1 and 20.
                var rule = new ValidationHelper.IndexDirectRule
                {
                    Minimum = 1,
                    Maximum = 20
                };
                validator.AddRule(rule);

                return validator;
            }
        }

        /// <summary>
        /// Returns a string for debugging
        /// </summary>
        public string DebuggerDisplay => $"{nameof(TableItemYdiViewModel)} {nameof(Key)} : {Key.Key}";

        /// <summary>
        /// Gets the indicator content.
        /// </summary>
        public override string IndicatorText
        {
            get
            {
                switch (ItemType)
                {
                    case TableItemYdiType.Index:
                        // Only the Index type shows an indicator; a missing index shows the
                        // undefined marker instead of an empty text.
                        return this.YdiIndex.HasValue
                            ? this.YdiIndex.ToString()
                            : StaticTableItem.UndefinedIndex;

                    default:
                        // drop out
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public TableItemYdiType ItemType
        {
            get { return DataItem.ItemType; }
            set
            {
                if (ItemType != value)
                {
                    // The change is skipped when the value is unchanged, so no empty undo step is
                    // recorded.
                    TransactionManagerHelper.UseTransaction(TransactionId.Boss24TableItemRefYdiType, () => DataItem.ItemType = value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the YDI Index
        /// </summary>
        public ushort? YdiIndex
        {
            get { return DataItem.YdiIndex; }
            set
            {
                if (YdiIndex != value)
                {
                    // The value is written inside a transaction, so the change can be undone. The
                    // view refreshes from the TableItemChanged event, not from this setter.
                    TransactionManagerHelper.UseTransaction(TransactionId.Boss24TableItemRefYdiIndex, () => DataItem.YdiIndex = value);
                }
            }
        }

        /// <summary>
        /// Event which is raised if a property of the DataItem changed.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefYdiProperties>> ItemChanged
        {
            add { this.itemChangedUiWeakEvent.Add(value); }
            remove { this.itemChangedUiWeakEvent.Remove(value); }
        }

        /// <summary>
        /// Gets the single pattern ydi values.
        /// </summary>
        /// <param name="singlePatternDataViewModel">The single pattern data view model.</param>
        /// <returns>ITableItemSinglePatternValueYdiViewModel</returns>
        public ITableItemSinglePatternValueYdiViewModel GetSinglePatternValueYdi(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            return new TableItemSinglePatternYdiValuesViewModel(this, singlePatternDataViewModel);
        }

        /// <summary>
        /// Cleans up.
        /// </summary>
        public override void Cleanup()
        {
            DataItem.TableItemChanged -= OnTableItemChanged;

            itemChangedUiWeakEvent.Clear();
            base.Cleanup();
        }

        /// <summary>
        /// Returns a display string for the debugger.
        /// </summary>
        /// <returns>A <see cref="string" />
        /// representation of this instance.</returns>
        public override string ToString()
        {
            return DebuggerDisplay;
        }

        /// <summary>
        /// Creates and initializes a new node viewmodel and adds it to this viewmodel's child node collection.
        /// </summary>
        /// <param name="newItem">The node data instance for which a viewmodel should be created.</param>
        /// <param name="initial">Specifies whether this is a initial call from the constructor.</param>
        /// <returns>
        /// A <see cref="TableItemNodeYdiViewModel" />
        /// that represents a single node.
        /// </returns>
        protected override ITableItemNodeYdiViewModel OnNodeAdded(ITableItemRefNodeYdi newItem, bool initial)
        {
            // only add if it doesn't exists already
            if (NodeViewModels.All(itm => itm.NodeItem != newItem))
            {
                var result = new TableItemNodeYdiViewModel(this, newItem);

                // During the initial build the item is added directly. Later adds go through the
                // UI thread, because the collection is bound to the view.
                if (initial)
                {
                    NodeViewModels.Add(result);
                }
                else
                {
                    NodeViewModels.AddSyncToUiThread(result);
                }

                return result;
            }

            return null;
        }

        /// <summary>
        /// Event handler for <see cref="ITableItemRefYdi.TableItemChanged" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs{TableItemYdiProperties}" /> instance containing the event data.</param>
        private void OnTableItemChanged(object sender, EventArgs<TableItemRefYdiProperties> e)
        {
            switch (e.Argument)
            {
                case TableItemRefYdiProperties.Key:
                    this.OnPropertyChanged(() => Key);
                    break;

                case TableItemRefYdiProperties.IsFirmware:
                    this.OnPropertyChanged(() => IsFirmware);
                    break;

                case TableItemRefYdiProperties.ItemColor:
                    this.OnPropertyChanged(() => ItemColor);
                    this.OnPropertyChanged(() => IndicatorColor);
                    break;

                case TableItemRefYdiProperties.IsFavorite:
                    this.OnPropertyChanged(() => IsFavorite);
                    break;

                case TableItemRefYdiProperties.IsOverwritable:
                    this.OnPropertyChanged(() => IsOverwritable);
                    break;

                case TableItemRefYdiProperties.IsInSetup:
                    this.OnPropertyChanged(() => IsInSetup);
                    break;

                case TableItemRefYdiProperties.IsUsedInSintralFunction:
                    this.OnPropertyChanged(() => this.IsUsedInSintralFunction);
                    break;

                case TableItemRefYdiProperties.SortIndex:
                    this.OnPropertyChanged(() => this.SortIndex);
                    break;

                case TableItemRefYdiProperties.ItemType:
                    this.OnPropertyChanged(() => this.ItemType);
                    this.OnPropertyChanged(() => this.IndicatorText);
                    break;

                case TableItemRefYdiProperties.YdiIndex:
                    this.OnPropertyChanged(() => this.YdiIndex);
                    // The indicator text and the sort index of every node depend on YdiIndex, so
                    // all of them are refreshed together.
                    this.OnPropertyChanged(() => this.IndicatorText);
                    var items = NodeViewModels.OfType<TableItemNodeYdiViewModel>();
                    items.ForEach(itm => itm.UpdateIndex());
                    break;

                case TableItemRefYdiProperties.MatchingName:
                    this.OnPropertyChanged(() => this.MatchingName);
                    break;

                case TableItemRefYdiProperties.IsFromTemplate:
                    this.OnPropertyChanged(() => this.IsFromTemplate);
                    break;
            }

            // Direct subscribers are notified first, then the parent table is told about the same
            // change.
            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefYdiProperties>(e.Argument));
            this.ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefYdiProperties>(e.Argument));
        }
    }
}
