/*
 * Presents one color combination row as a view model and keeps a YarnCollection of color schema
 * view models that mirrors the row's yarn items. The constructor fills that collection from the
 * project's color schema table. It then follows the row's combination add and remove notifications
 * to keep the collection in step. Edits to Description, Rating and the item list go through a
 * transaction helper, and the resulting data events come back through the row's change handlers.
 * Property changes become PropertyChanged, then the item's weak ItemChanged event, then the parent
 * table's event, in that order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorSchemaRef;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorCombinationRef
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemColorCombinationViewModel : TableItemRefBaseViewModel<TableColorCombinationViewModel, ITableItemRefColorCombination>, ITableItemColorCombinationViewModel
    {
        /// <summary>
        /// Holds the schema view models found for this row's yarn items. Keys with no matching
        /// schema are left out, so it can be shorter than YarnColorCombinationItems.
        /// </summary>
        private ObservableCollection<ITableItemColorSchemaViewModel> yarnCollection;

        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
        
        public TableItemColorCombinationViewModel(TableColorCombinationViewModel parentViewModel, ITableItemRefColorCombination tableDataItem) : base(parentViewModel, tableDataItem)
        {
            DataItem.TableItemChanged += OnTableItemChanged;
            // The collection has to exist before InitYarnCollection adds to it; the combination
            // change handler is attached only after that first fill.
            yarnCollection = new ObservableCollection<ITableItemColorSchemaViewModel>();
            InitYarnCollection();
            DataItem.ColorCombinationsCollectionChanged += DataItemOnColorCombinationsCollectionChanged;
        }

        public string Description
        {
            get => DataItem.Description;
            set
            {
                // Equal values are ignored, so no transaction is opened for an assignment that
                // changes nothing; the notification for a real change comes back through
                // OnTableItemChanged.
                if (Description != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.Description = value);
                }
            }
        }

        public ushort Rating
        {
            get => DataItem.Rating;
            set
            {
                if (Rating != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.Rating = value);
                }
            }
        }

        public IReadOnlyList<YarnColorCombinationItem> YarnColorCombinationItems => DataItem.Items;

        public ObservableCollection<ITableItemColorSchemaViewModel> YarnCollection => yarnCollection;

        /// <summary>
        /// YarnCollection is not touched here; it is updated when the data row reports the addition
        /// through its combination change event.
        /// </summary>
        public void Add(YarnColorCombinationItem newItem)
        {
            TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.Add(newItem));
        }

        public void Remove(YarnColorCombinationItem item)
        {
            TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => { DataItem.Remove(item); });
        }

        public void Remove(Key16 yarnColorKey)
        {
            TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => { DataItem.Remove(yarnColorKey); });
        }

        /// <summary>
        /// Orders combinations by key value: keys 5 and 3 give 2, so the first sorts after the
        /// second. Objects of any other type fall back to the base comparison.
        /// </summary>
        public override int CompareTo(object obj)
        {
            if (obj is TableItemColorCombinationViewModel comboItem)
            {
                return Key.Key - comboItem.Key.Key;
            }
            return base.CompareTo(obj);
        }

        public event EventHandler<EventArgs<TableItemRefColorCombinationProperties>> ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        public override void Cleanup()
        {
            DataItem.TableItemChanged -= OnTableItemChanged;
            DataItem.ColorCombinationsCollectionChanged -= DataItemOnColorCombinationsCollectionChanged;
            itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Only Key, Description and Rating map to a property notification, but every value is
        /// still forwarded through both events.
        /// </summary>
        private void OnTableItemChanged(object sender, EventArgs<TableItemRefColorCombinationProperties> eventArgs)
        {
            switch (eventArgs.Argument)
            {
                case TableItemRefColorCombinationProperties.Key:
                    OnPropertyChanged(() => Key);
                    break;
                case TableItemRefColorCombinationProperties.Description:
                    OnPropertyChanged(() => Description);
                    break;
                case TableItemRefColorCombinationProperties.Rating:
                    OnPropertyChanged(() => Rating);
                    break;
            }
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefColorCombinationProperties>(eventArgs.Argument));
            ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefColorCombinationProperties>(eventArgs.Argument));
        }

        private void DataItemOnColorCombinationsCollectionChanged(object sender, EventArgs<TableItemRefColorCombinationsChangeKind, Key16> eventArgs)
        {
            switch (eventArgs.FirstArgument)
            {
                // On a reload only a property change is raised, and yarnCollection is not rebuilt
                // here.
                // case TableItemRefColorCombinationsChangeKind.Reloaded: (other version)
                //     OnPropertyChanged(() => YarnCollection) ;
                //     break;
                case TableItemRefColorCombinationsChangeKind.Added:
                    {
                        // The added key is resolved against the project's color schema table. If
                        // no schema has that key, nothing is added, but the property change is
                        // still raised.
                        var added = ParentViewModel.PatternProjectDataViewModel.TableColorSchemaViewModel.Items.FirstOrDefault(x => x.Key.Key == eventArgs.SecondArgument.Key);
                        if (added != null)
                        {
                            yarnCollection.Add(added);
                        }

                        OnPropertyChanged(() => YarnCollection);
                    }

                    break;
                case TableItemRefColorCombinationsChangeKind.Removed:
                    {
                        // When no yarn has the key, removed is null and Remove leaves the
                        // collection unchanged.
                        var removed = yarnCollection.FirstOrDefault(x => x.Key.Key == eventArgs.SecondArgument.Key);
                        yarnCollection.Remove(removed);
                        OnPropertyChanged(() => YarnCollection);
                    }

                    break;
            }
        }

        /// <summary>
        /// Keeps the order of YarnColorCombinationItems. An item whose ColorSchemaKey has no schema
        /// is skipped, and two items with the same key add the same view model twice.
        /// </summary>
        private void InitYarnCollection()
        {
            var colorSchemaCollection = ParentViewModel.PatternProjectDataViewModel.TableColorSchemaViewModel.Items;
            foreach (var item in YarnColorCombinationItems)
            {
                var value = colorSchemaCollection.FirstOrDefault(x => x.Key.Key == item.ColorSchemaKey.Key);
                if (value != null)
                {
                    yarnCollection.Add(value);
                }
            }
            
            OnPropertyChanged(() => YarnCollection);
        }
    }
}
