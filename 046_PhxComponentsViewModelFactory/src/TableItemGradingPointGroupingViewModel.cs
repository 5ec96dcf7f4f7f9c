/*
 * Wraps one grading point grouping data item. GradingPointViewModels is kept in step with the
 * item's GradingPointKeys by reusing the point view models from the sibling grading point table
 * and assigning each one to this group. Changes on the data item raise property notifications or
 * re-sync the points, and every change is then forwarded through ItemChanged. The two flag setters
 * write through transactions. Cleanup unhooks the handler, releases the points from the group and
 * drops the ItemChanged subscribers.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;

namespace Phx.Components.ViewModelFactory
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemGradingPointGroupingViewModel : TableItemRefBaseViewModel<TableGradingPointGroupingViewModel,
            ITableItemRefGradingPointGrouping>,
        ITableItemGradingPointGroupingViewModel
    {
        /// <summary>
        /// Holds the subscribers of ItemChanged, which is raised from OnTableItemChanged.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
        public ObservableCollection<ITableItemGradingPointViewModel> GradingPointViewModels { get; } = new();

        public TableItemGradingPointGroupingViewModel(TableGradingPointGroupingViewModel parentViewModel,
            ITableItemRefGradingPointGrouping tableDataItem) :
            base(parentViewModel, tableDataItem)
        {
            // The handler is hooked before the first sync, so later key changes re-run
            // UpdateGradingPointItems.
            DataItem.TableItemChanged += OnTableItemChanged;
            UpdateGradingPointItems();
            // The read-only wrapper views the same collection, so later adds and removes show
            // through it.
            GradingPointCollection = new ReadOnlyObservableCollection<ITableItemGradingPointViewModel>(GradingPointViewModels);
        }
        public ITableGradingPointGroupingViewModel TableGradingPointGroupingViewModel => ParentViewModel;
        
        private void UpdateGradingPointItems()
        {
            // The view models are diffed against the data by key value. For example, existing
            // {1,2} and data {2,3} remove 1 and add 3, while 2 is left untouched.
            var existingModelKeys = GradingPointViewModels.Select(itm => itm.Key.Key).ToList();
            var dataKeys = GradingPointKeys.Select(itm => itm.Key).ToList();
            var itemsToRemove = existingModelKeys.Except(dataKeys);
            var itemsToAdd = dataKeys.Except(existingModelKeys);
                
            // remove not existing items
            foreach (var keyToRemove in itemsToRemove)
            {
                // A removed point is first released from this group and then taken out of the
                // collection on the UI thread.
                var toRemove = GradingPointViewModels.FirstOrDefault(itm => itm.Key.Key == keyToRemove);
                if (toRemove != null)
                {
                    ((TableItemGradingPointViewModel)toRemove).RemoveFromGroup();
                    Factory.RemoveSyncToUiThread(GradingPointViewModels, toRemove);
                }
            }
            
            // add new not existing items
            foreach (var keyToAdd in itemsToAdd)
            {
                // Points come from the grading table that belongs to the same grading data. A key
                // with no matching point is skipped, so the collection can hold fewer entries than
                // GradingPointKeys.
                var toAdd = ParentViewModel.ParentViewModel.TableGradingPointViewModel.Items.FirstOrDefault(itm => itm.Key.Key == keyToAdd);
                if (toAdd != null)
                {
                    ((TableItemGradingPointViewModel) toAdd).SetToGroup(this);
                    Factory.AddSyncToUiThread(GradingPointViewModels, toAdd);
                }
            }
        }
        
        public ReadOnlyObservableCollection<ITableItemGradingPointViewModel> GradingPointCollection { get; }

        public bool IsAbsolutePositionXFixedForMove
        {
            get => DataItem.IsAbsolutePositionXFixedForMove;
            set
            {
                // Writing an unchanged value opens no transaction. The change notification is not
                // raised here; it arrives later through OnTableItemChanged.
                if (IsAbsolutePositionXFixedForMove != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetContourAttributeProperty, () => DataItem.IsAbsolutePositionXFixedForMove = value);
                }
            }
        }
        
        public bool IsAbsolutePositionYFixedForMove
        {
            get => DataItem.IsAbsolutePositionYFixedForMove;
            set
            {
                if (IsAbsolutePositionYFixedForMove != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetContourAttributeProperty, () => DataItem.IsAbsolutePositionYFixedForMove = value);
                }
            }
        }

        /// <summary>
        /// Also returned by ToString.
        /// </summary>
        public string DebuggerDisplay => $"{"TableItemGradingPointGroupingViewModel"} {"Key"} : {Key.Key}";

        public event EventHandler<EventArgs<TableItemRefGradingPointGroupingProperties>> ItemChanged
        {
            add => this.itemChangedUiWeakEvent.Add(value);
            remove => this.itemChangedUiWeakEvent.Remove(value);
        }

        public override void Cleanup()
        {
            // Unhooking first stops any further re-sync while the group is being torn down.
            DataItem.TableItemChanged -= OnTableItemChanged;
            foreach (var itm in GradingPointViewModels)
            {
                ((TableItemGradingPointViewModel)itm).RemoveFromGroup();
            }
            this.itemChangedUiWeakEvent.Clear();
        }
        
        public Key16[] GradingPointKeys => DataItem.GradingPointKeys;
        
        public override string ToString()
        {
            return DebuggerDisplay;
        }

        private void OnTableItemChanged(object sender, EventArgs<TableItemRefGradingPointGroupingProperties> eventArgs)
        {
            // Key and flag changes only raise notifications. A change of GradingPointKeys re-diffs
            // the point collection.
            switch (eventArgs.Argument)
            {
                case TableItemRefGradingPointGroupingProperties.Key:
                    this.OnPropertyChanged(() => this.Key);
                    break;
                case TableItemRefGradingPointGroupingProperties.GradingPointKeys:
                    UpdateGradingPointItems();
                    break;
                case TableItemRefGradingPointGroupingProperties.IsAbsolutePositionXFixedForMove:
                    this.OnPropertyChanged(() => this.IsAbsolutePositionXFixedForMove);
                    break;
                case TableItemRefGradingPointGroupingProperties.IsAbsolutePositionYFixedForMove:
                    this.OnPropertyChanged(() => this.IsAbsolutePositionYFixedForMove);
                    break;
            }

            // This runs for every argument, including values the switch does not handle, after the
            // local update has finished.
            this.itemChangedUiWeakEvent.FireEvent(new object[] {this, new EventArgs<TableItemRefGradingPointGroupingProperties>(eventArgs.Argument) });
        }
    }
}
