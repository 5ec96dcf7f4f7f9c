/*
 * Presents one single-pattern group row from a table as a view model and tracks which single
 * patterns belong to the group. It listens to the group's data item and turns each reported
 * property change into a property-changed notification. It then raises its own ItemChanged and
 * passes the same change to the owning table view model. Callers add or remove patterns through
 * AddSinglePattern and RemoveSinglePattern. Each of those calls rebuilds three collections: the
 * knitting elements, module arrangements and colour arrangements used by any pattern in the group.
 * Cleanup undoes the data-item subscription and drops the item's own event handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SinglePatternGroupRef
{
    public class TableItemSinglePatternGroupViewModel : TableItemRefBaseViewModel<TableSinglePatternGroupViewModel, ITableItemRefSinglePatternGroup>,
                                                        ITableItemSinglePatternGroupViewModel
    {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        public TableItemSinglePatternGroupViewModel(TableSinglePatternGroupViewModel parentViewModel, ITableItemRefSinglePatternGroup tableDataItem)
            : base(parentViewModel, tableDataItem)
        {
            // The data item's event holds a delegate to this instance, so Cleanup must remove it
            // for the view model to stop receiving changes.
            DataItem.TableItemChanged += this.OnTableItemChanged;
            // Each pair below is a writable collection plus a read-only wrapper over it, so
            // changes made here show up through the wrapper.
            this.SinglePatternItems = new AsyncObservableCollection<ISinglePatternDataViewModel>();
            this.SinglePatternCollection = new ReadOnlyObservableCollection<ISinglePatternDataViewModel>(this.SinglePatternItems);
            this.UsedKnittingElementItems = new AsyncObservableCollection<IModuleLocalViewModel>();
            this.UsedKnittingElementCollection = new ReadOnlyObservableCollection<IModuleLocalViewModel>(this.UsedKnittingElementItems);
            this.UsedModuleArrangementItems = new AsyncObservableCollection<IModuleArrangementLocalViewModel>();
            this.UsedModuleArrangementCollection = new ReadOnlyObservableCollection<IModuleArrangementLocalViewModel>(this.UsedModuleArrangementItems);
            this.UsedColorArrangementItems = new AsyncObservableCollection<IColorArrangementLocalViewModel>();
            this.UsedColorArrangementCollection = new ReadOnlyObservableCollection<IColorArrangementLocalViewModel>(this.UsedColorArrangementItems);
        }

        public AsyncObservableCollection<ISinglePatternDataViewModel> SinglePatternItems { get; }

        public ReadOnlyObservableCollection<ISinglePatternDataViewModel> SinglePatternCollection { get; }

        public AsyncObservableCollection<IModuleLocalViewModel> UsedKnittingElementItems { get; }

        public ReadOnlyObservableCollection<IModuleLocalViewModel> UsedKnittingElementCollection { get; }

        public AsyncObservableCollection<IModuleArrangementLocalViewModel> UsedModuleArrangementItems { get; }

        public ReadOnlyObservableCollection<IModuleArrangementLocalViewModel> UsedModuleArrangementCollection { get; }

        public ReadOnlyObservableCollection<IColorArrangementLocalViewModel> UsedColorArrangementCollection { get; }

        public AsyncObservableCollection<IColorArrangementLocalViewModel> UsedColorArrangementItems { get; }

        public string IndicatorText => string.Empty;

        /// <summary>
        /// The setter writes only when the value differs. The resulting notification comes through
        /// OnTableItemChanged, not from the setter.
        /// </summary>
        public int SortIndex
        {
            get => this.DataItem.SortIndex;
            set
            {
                if (this.SortIndex != value)
                {
                    this.DataItem.SortIndex = value;
                }
            }
        }

        [NotNull]
        public string Name
        {
            get => this.DataItem.Name;
            set
            {
                if (this.Name != value)
                {
                    this.DataItem.Name = value;
                }
            }
        }

        /// <summary>
        /// Items of this type are ordered by subtracting their Key.Key values; keys 5 and 3 give 2,
        /// so this item sorts after the other. Any other object falls back to the base comparison.
        /// </summary>
        public override int CompareTo(object obj)
        {
            var value = obj as TableItemSinglePatternGroupViewModel;
            if (value != null)
            {
                return this.Key.Key - value.Key.Key;
            }
            return base.CompareTo(obj);
        }

        /// <summary>
        /// Handlers are kept in a UiWeakEvent, and Cleanup clears every one of them.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefSinglePatternGroupProperties>> ItemChanged
        {
            add => this.itemChangedUiWeakEvent.Add(value);
            remove => this.itemChangedUiWeakEvent.Remove(value);
        }

        public override void Cleanup()
        {
            this.DataItem.TableItemChanged -= this.OnTableItemChanged;
            this.itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// After the pattern list changes, all three used-element collections are recomputed so
        /// they stay the union of what the group's patterns use.
        /// </summary>
        internal void AddSinglePattern(SinglePatternDataViewModel singlePatternDataViewModel)
        {
            this.SinglePatternItems.Add(singlePatternDataViewModel);

            this.UpdateUsedKnittingElements();
            this.UpdateUsedColorArrangements();
            this.UpdateUsedModuleArrangements();
        }

        internal void RemoveSinglePattern(SinglePatternDataViewModel singlePatternDataViewModel)
        {
            this.SinglePatternItems.Remove(singlePatternDataViewModel);

            this.UpdateUsedKnittingElements();
            this.UpdateUsedColorArrangements();
            this.UpdateUsedModuleArrangements();
        }

        /// <summary>
        /// Gathers the colour arrangements of every pattern and removes duplicates by default
        /// equality. It then adds the missing entries and removes the stale ones in place instead
        /// of replacing the collection. For example, patterns using {A,B} and {B,C} against a
        /// current {A,D} add B and C, remove D, and leave {A,B,C}.
        /// </summary>
        internal void UpdateUsedColorArrangements()
        {
            var usedToUseItems = new List<IColorArrangementLocalViewModel>();
            foreach (ISinglePatternDataViewModel item in this.SinglePatternItems)
            {
                usedToUseItems.AddRange(item.UsedColorArrangementCollection);
            }
            usedToUseItems = usedToUseItems.Distinct().ToList();

            foreach (IColorArrangementLocalViewModel usedToUseItem in usedToUseItems)
            {
                if (!this.UsedColorArrangementItems.Contains(usedToUseItem))
                {
                    this.UsedColorArrangementItems.Add(usedToUseItem);
                }
            }

            // Iterates a snapshot so that removals do not change the collection being enumerated.
            foreach (IColorArrangementLocalViewModel usedKnittingElement in this.UsedColorArrangementItems.ToList())
            {
                if (!usedToUseItems.Contains(usedKnittingElement))
                {
                    this.UsedColorArrangementItems.Remove(usedKnittingElement);
                }
            }
        }

        /// <summary>
        /// Same reconcile-in-place steps as for colour arrangements. The checks go through the
        /// read-only wrapper, which reflects UsedModuleArrangementItems.
        /// </summary>
        internal void UpdateUsedModuleArrangements()
        {
            var usedToUseItems = new List<IModuleArrangementLocalViewModel>();
            foreach (ISinglePatternDataViewModel item in this.SinglePatternItems)
            {
                usedToUseItems.AddRange(item.UsedModuleArrangementCollection);
            }
            usedToUseItems = usedToUseItems.Distinct().ToList();

            foreach (IModuleArrangementLocalViewModel usedToUseItem in usedToUseItems)
            {
                if (!this.UsedModuleArrangementCollection.Contains(usedToUseItem))
                {
                    this.UsedModuleArrangementItems.Add(usedToUseItem);
                }
            }

            foreach (IModuleArrangementLocalViewModel usedKnittingElement in this.UsedModuleArrangementCollection.ToList())
            {
                if (!usedToUseItems.Contains(usedKnittingElement))
                {
                    this.UsedModuleArrangementItems.Remove(usedKnittingElement);
                }
            }
        }

        /// <summary>
        /// Same reconcile-in-place steps, applied to the knitting elements used by the group's
        /// patterns.
        /// </summary>
        internal void UpdateUsedKnittingElements()
        {
            var usedToUseItems = new List<IModuleLocalViewModel>();
            foreach (ISinglePatternDataViewModel item in this.SinglePatternItems)
            {
                usedToUseItems.AddRange(item.UsedKnittingElementCollection);
            }
            usedToUseItems = usedToUseItems.Distinct().ToList();

            foreach (IModuleLocalViewModel usedToUseItem in usedToUseItems)
            {
                if (!this.UsedKnittingElementItems.Contains(usedToUseItem))
                {
                    this.UsedKnittingElementItems.Add(usedToUseItem);
                }
            }

            foreach (IModuleLocalViewModel usedKnittingElement in this.UsedKnittingElementItems.ToList())
            {
                if (!usedToUseItems.Contains(usedKnittingElement))
                {
                    this.UsedKnittingElementItems.Remove(usedKnittingElement);
                }
            }
        }

        /// <summary>
        /// Turns the reported data property into a property-changed notification for Key, Name or
        /// SortIndex. Any other value matches no case but still reaches both events below.
        /// </summary>
        private void OnTableItemChanged(object sender, EventArgs<TableItemRefSinglePatternGroupProperties> eventArgs)
        {
            switch (eventArgs.Argument)
            {
                case TableItemRefSinglePatternGroupProperties.Key:
                    {
                        this.OnPropertyChanged(
                            (Expression<Func<Key16>>)
                            (() => this.Key));
                    }
                    break;

                case TableItemRefSinglePatternGroupProperties.Name:
                    {
                        this.OnPropertyChanged(
                            (Expression<Func<string>>)
                            (() => this.Name));
                    }
                    break;

                // A sort index change affects every single pattern in the project, not only those
                // in this group. The null-conditional skips the refresh when no pattern collection
                // exists. OfType limits it to SinglePatternDataViewModel instances.
                case TableItemRefSinglePatternGroupProperties.SortIndex:
                    {
                        this.OnPropertyChanged(
                            (Expression<Func<int>>)
                            (() => this.SortIndex));

                        // Alle Strickschriften aktualisieren, damit die richtigen GroupSortIndexs passen
                        this.ParentViewModel.ParentViewModel.PatternCollectionViewModel?.AllSinglePatternCollection.OfType<SinglePatternDataViewModel>().ForEach(itm => itm.GroupSortIndexChanged());
                    }
                    break;
            }

            // Raises this item's event first, then the table's, which carries this item along with
            // the property.
            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefSinglePatternGroupProperties>(eventArgs.Argument));
            this.ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefSinglePatternGroupProperties>(eventArgs.Argument));
        }
    }
}
