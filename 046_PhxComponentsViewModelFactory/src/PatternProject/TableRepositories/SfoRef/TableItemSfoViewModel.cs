/*
 * View model for one SFO table item. It exposes the fournisseur index key and fournisseur group
 * with change-checked, transactional setters. It creates a TableItemNodeSfoViewModel for each node
 * the base reports through OnNodeAdded. Changes from the data item's TableItemChanged event become
 * property notifications, are re-raised through this item's weak ItemChanged event, and are then
 * passed to the parent table's FireItemChangeEvent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoRef
{
    /// <summary>
    /// view model for table sfo items
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemSfoViewModel : TableItemRefParameterBaseViewModel<TableSfoViewModel, ITableItemRefSfo, ITableItemNodeSfoViewModel, ITableItemRefNodeSfo>, ITableItemSfoViewModel
    {
        #region privates
        /// <summary>
        /// Backs the public ItemChanged event; OnTableItemChanged fires it, and Cleanup clears its
        /// handlers.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="TableItemSfoViewModel"/> class.
        /// </summary>
        public TableItemSfoViewModel(TableSfoViewModel parentViewModel, ITableItemRefSfo tableDataItem)
            : base(parentViewModel, tableDataItem)
        {
            // Cleanup removes this handler before calling the base cleanup.
            DataItem.TableItemChanged += OnTableItemChanged;
        }
        #endregion

        #region IRepositoryItem Member

        /// <summary>
        /// Gets a debugger representation of the instance of type TableItemSfoViewModel.
        /// </summary>
        public string DebuggerDisplay => $"{nameof(TableItemSfoViewModel)} {nameof(Key)} : {Key.Key}";

        /// <summary>
        /// Gets the text in the Indicator for highlight debugging purposes
        /// </summary>
        public override string IndicatorText => DebuggerDisplay;

        /// <summary>
        /// fournisseur index
        /// </summary>
        public Key16 TableFournisseurIndexKey
        {
            get { return DataItem.TableFournisseurIndexKey; }
            set
            {
                // Only the numeric Key is compared, so a Key16 carrying the same number is treated
                // as no change.
                if (TableFournisseurIndexKey.Key != value.Key)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ItemCollectionOperation, () => DataItem.TableFournisseurIndexKey = value);
                }
            }
        }

        /// <summary>
        /// Gets the fournisseur index view model.
        /// </summary>
        public ITableItemFournisseurIndexViewModel TableItemFournisseurIndexViewModel => ParentViewModel.PatternProjectDataViewModel.TableFournisseurIndexViewModel.Items.First(x => x.Key.Key == TableFournisseurIndexKey.Key);

        /// <summary>
        /// Gets or sets the fournisseur group.
        /// </summary>
        public Key16 FournisseurGroup
        {
            get => DataItem.FournisseurGroup;
            set
            {
                // Same Key-only comparison as TableFournisseurIndexKey before the transactional
                // write.
                if (FournisseurGroup.Key != value.Key)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ItemCollectionOperation, () => DataItem.FournisseurGroup = value);
                }
            }
        }

        /// <summary>
        /// true, if the defined parameter is used
        /// </summary>
        public bool IsUsed => DataItem.IsUsed;

        /// <summary>
        /// Occurs when this item has been changed
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefSfoProperties>> ItemChanged { add { itemChangedUiWeakEvent.Add(value); } remove { itemChangedUiWeakEvent.Remove(value); } }

        /// <summary>
        /// gets the single pattern value sfo view model
        /// </summary>
        /// <param name="singlePatternDataViewModel"></param>
        /// <returns></returns>
        public ITableItemSinglePatternValueSfoViewModel GetSinglePatternValueSfo(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            // Creates a new value view model on each call; nothing is cached.
            return new TableItemSinglePatternSfoValueViewModel(this, singlePatternDataViewModel);
        }

        #endregion
        #region IRepositoryItem Member

        /// <summary>
        /// dispose
        /// </summary>
        public override void Cleanup()
        {
            // Unhooks from the data item before clearing handlers, so no change event fires into a
            // half-cleared instance.
            DataItem.TableItemChanged -= OnTableItemChanged;
            itemChangedUiWeakEvent.Clear();
            base.Cleanup();
        }

        /// <summary>
        /// Converts this instance to a string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return DebuggerDisplay;
        }
        #endregion

        #region Structure cycle methods

        /// <summary>
        /// Called when [structure node association added].
        /// </summary>
        /// <param name="newItem">The new item.</param>
        /// <param name="initial">initial landing</param>
        /// <returns></returns>
        protected override ITableItemNodeSfoViewModel OnNodeAdded(ITableItemRefNodeSfo newItem, bool initial)
        {
            // The interface-typed != compares references, so a node already wrapped returns null
            // instead of a second view model.
            if (NodeViewModels.All(itm => itm.NodeItem != newItem))
            {
                var newNode = new TableItemNodeSfoViewModel(this, newItem);

                // Initial loading adds directly to NodeViewModels; later additions go through
                // Factory.AddSyncToUiThread.
                if (initial)
                {
                    NodeViewModels.Add(newNode);
                }
                else
                {
                    Factory.AddSyncToUiThread(NodeViewModels, newNode);
                }

                return newNode;
            }
            return null;
        }
        #endregion

        #region Privates
        /// <summary>
        /// Handle any changes in the item
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs{TableItemRefSfoProperties}"/> instance containing the event data.</param>
        private void OnTableItemChanged(object sender, EventArgs<TableItemRefSfoProperties> e)
        {
            // Each data property argument raises its own notification; arguments without a case
            // raise none but are still forwarded below.
            switch (e.Argument)
            {
                case TableItemRefSfoProperties.Key:
                    OnPropertyChanged(() => Key);
                    break;

                case TableItemRefSfoProperties.ItemColor:
                    // The indicator color follows the item color, so both are raised.
                    OnPropertyChanged(() => ItemColor);
                    OnPropertyChanged(() => IndicatorColor);
                    break;

                case TableItemRefSfoProperties.IsFavorite:
                    OnPropertyChanged(() => IsFavorite);
                    break;

                case TableItemRefSfoProperties.IsFirmware:
                    OnPropertyChanged(() => IsFirmware);
                    break;

                case TableItemRefSfoProperties.IsOverwritable:
                    OnPropertyChanged(() => IsOverwritable);
                    break;

                case TableItemRefSfoProperties.IsInSetup:
                    OnPropertyChanged(() => IsInSetup);
                    break;

                case TableItemRefSfoProperties.IsUsedInSintralFunction:
                    OnPropertyChanged(() => IsUsedInSintralFunction);
                    break;

                case TableItemRefSfoProperties.SortIndex:
                    OnPropertyChanged(() => SortIndex);
                    break;

                case TableItemRefSfoProperties.TableFournisseurIndexKey:
                    // The index view model is derived from the key, so it is refreshed together
                    // with it.
                    OnPropertyChanged(() => TableFournisseurIndexKey);
                    OnPropertyChanged(() => TableItemFournisseurIndexViewModel);
                    break;

                case TableItemRefSfoProperties.FournisseurGroup:
                    OnPropertyChanged(() => FournisseurGroup);
                    break;

                case TableItemRefSfoProperties.IsUsed:
                    OnPropertyChanged(() => IsUsed);
                    break;

                case TableItemRefSfoProperties.IsFromTemplate:
                    OnPropertyChanged(() => IsFromTemplate);
                    break;

                case TableItemRefSfoProperties.MatchingName:
                    OnPropertyChanged(() => MatchingName);
                    break;
            }

            // Subscribers of this item are notified first, then the parent table receives the same
            // argument for its own listeners.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefSfoProperties>(e.Argument));
            ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefSfoProperties>(e.Argument));
        }
        #endregion
    }
}
