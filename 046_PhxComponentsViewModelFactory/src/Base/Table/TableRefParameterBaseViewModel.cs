namespace Phx.Components.ViewModelFactory.Base.Table;

using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.Status;

/// <summary>
/// View model base class for tables displayed in a viewer.
/// </summary>
/// <typeparam name="TDataTableItem">The item type of the table.</typeparam>
/// <typeparam name="TItemViewModel">
/// The view model type of the items of the table.
/// </typeparam>
public abstract partial class TableRefParameterBaseViewModel<TDataTable, TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel>
    : TableRefNodeBaseViewModel<TDataTable, TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel>,
        ITableRefParameterBaseViewModel<TDataTable, TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel>
    where TDataTable : ITableRefBase<TDataTableItem>
    where TDataTableItem : ITableItemRefParameterBase<TDataNode>
    where TItemViewModel : class, ITableItemRefParameterBaseViewModel<TDataTableItem, TNodeViewModel, TDataNode>
    where TDataNode : ITableItemRefNodeBase
    where TNodeViewModel : class, ITableItemNodeBaseViewModel<TDataNode>
{
    #region private fields

    private AsyncObservableCollection<ITableItemRefParameterBaseViewModel<TDataTableItem, TNodeViewModel, TDataNode>> dynamicListCollectionViewWithEmptyItemItems;

    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="TableRefParameterBaseViewModel&lt;TDataTable,
    /// TDataTableItem, TItemViewModel&gt;"/> class.
    /// </summary>
    /// <param name="table">The table which is rendered.</param>
    /// <param name="tablePresenterViewModel">The table presenter.</param>
    protected TableRefParameterBaseViewModel(PatternProjectDataViewModel tablePresenterViewModel, TDataTable table)
        : base(tablePresenterViewModel, table)
    {
    }

    #endregion
    
    #region ITableRefBaseViewModel Members

    /// <summary>
    /// Common cleanup. This has to be called in derived classes in case the base
    /// destructor will not be called directly.
    /// </summary>
    public override void Cleanup()
    {
        // The list is only non-null once a view with the empty item has been built, which is also
        // the only time the handler was attached.
        if (this.dynamicListCollectionViewWithEmptyItemItems != null)
        {
            this.InternalItems.CollectionChanged -= this.OnInternalItemsChanged;
        }

        base.Cleanup();
    }

    private ListCollectionView? dynamicListCollectionViewWithEmptyItem;

    /// <summary>
    /// Gets the a ListCollectionView by the DynamicItems property for use with data binding,
    /// non updating in case the item list changes, empty item.
    /// </summary>
    [Obsolete("Do not use shared CollectionView instances. Create a new view via a factory method instead.")]
    public ListCollectionView DynamicListCollectionViewWithEmptyItem
    {
        get
        {
            // Return internal ListCollectionView if already created.
            if (this.dynamicListCollectionViewWithEmptyItem != null)
            {
                // Built once and then reused, so every binding that reads this property shares one
                // filter, sort and current position.
                return this.dynamicListCollectionViewWithEmptyItem;
            }

            // The list with the empty item is shared between this property and
            // CreateListCollectionViewWithEmptyItem; whichever runs first builds it and subscribes
            // once, and the other reuses it.
            if (this.dynamicListCollectionViewWithEmptyItemItems == null)
            {
            this.dynamicListCollectionViewWithEmptyItemItems = [];
            // The empty item has an empty key and transparent colours, and the custom sort is
            // given it so it can be placed apart from the real items.
            var dummyItem = new DefaultTableItemRefParameterBaseViewModel<TDataTableItem, TNodeViewModel, TDataNode>
            {
                Key = Key16.Empty,
                IndicatorText = string.Empty,
                ItemColor = new DataColor(Colors.Transparent),
                IndicatorColor = Colors.Transparent,
                IsUsed = true,
            };
            this.dynamicListCollectionViewWithEmptyItemItems.Add(dummyItem);

            // Watch internal InternalItems collection for changes (only fires for add and remove)
            this.InternalItems.CollectionChanged += this.OnInternalItemsChanged;
            // Replays every current item as one Add so the copy starts in the same order as
            // InternalItems; the handler was attached first, so an item added later is not lost.
            this.OnInternalItemsChanged(this.InternalItems, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, this.InternalItems));
            }

            // The filter runs on the empty item too; it passes because its IsUsed is true.
            this.dynamicListCollectionViewWithEmptyItem = new ListCollectionView(this.dynamicListCollectionViewWithEmptyItemItems)
            {
                Filter = this.BaseUsedItemFilter,
                CustomSort = new ListCollectionViewTableCustomSortEmptyItem<ITableItemRefParameterBaseViewModel<TDataTableItem, TNodeViewModel, TDataNode>>(this.dynamicListCollectionViewWithEmptyItemItems.First()),
            };

            this.SetListCollectionViewLiveSortingPropertiesAndLiveFilteringProperties(this.dynamicListCollectionViewWithEmptyItem);

            return this.dynamicListCollectionViewWithEmptyItem;
        }
    }

    /// <summary>
    /// Gets the a ListCollectionView by the InternalItems property for use as ItemsSource
    /// in data bound controls.
    /// </summary>
    [Obsolete("Do not use shared CollectionView instances. Create a new view via a factory method instead.")]
    public ListCollectionView DynamicListCollectionView
    {
        get => this.DynamicListCollectionViewInternal;
    }

    /// <summary>
    /// Gets the a ListCollectionView by the InternalItems property for use as ItemsSource
    /// in data bound controls.
    /// </summary>
    private ListCollectionView? dynamicListCollectionViewInternal;

    [Obsolete("Do not use shared CollectionView instances. Create a new view via a factory method instead.")]
    public Predicate<object> DynamicListCollectionViewFilter => this.DynamicListCollectionViewInternal.Filter;

    private ListCollectionView DynamicListCollectionViewInternal
    {
        get
        {
            // Return internal ListCollectionView if already created.
            if (this.dynamicListCollectionViewInternal != null)
            {
                return this.dynamicListCollectionViewInternal;
            }

            // The view works directly on InternalItems, so it has no empty item and needs no sync
            // handler.
            this.dynamicListCollectionViewInternal = new ListCollectionView(this.InternalItems)
            {
                // With this filter we filter some items/pattern.
                Filter = this.BaseUsedItemFilter,

                CustomSort = new ListCollectionViewTableCustomSort<TItemViewModel>(),
            };

            this.SetListCollectionViewLiveSortingPropertiesAndLiveFilteringProperties(this.dynamicListCollectionViewInternal);

            return this.dynamicListCollectionViewInternal;
        }
    }

    /// <summary>
    /// The prefix is given without its dot; an empty or null prefix means the property names are
    /// used as they are.
    /// </summary>
    public void SetListCollectionViewLiveSortingPropertiesAndLiveFilteringProperties(ListCollectionView listCollectionView, string prefix = "")
    {
        if (!string.IsNullOrEmpty(prefix))
        {
            prefix += ".";
        }

        // Only used inside the expression trees to read property names; it is never dereferenced.
        TItemViewModel? dummyItem = null; 

        // Some views cannot change live shaping; in that case sorting and filtering are only
        // applied on a refresh.
        if (listCollectionView.CanChangeLiveSorting)
        {
            // The prefix lets the same item properties be watched when a view's elements wrap the
            // item view model, for example "Item" turns into "Item.SortIndex".
            listCollectionView.LiveSortingProperties.Add(prefix + Property.NameOf(() => dummyItem!.SortIndex));

            listCollectionView.IsLiveSorting = true;
        }

        if (listCollectionView.CanChangeLiveFiltering)
        {
            // With this filter we filter some items/pattern.
            listCollectionView.LiveFilteringProperties.Add(prefix + Property.NameOf(() => dummyItem!.IsUsed));
            listCollectionView.LiveFilteringProperties.Add(prefix + Property.NameOf(() => dummyItem!.IsFavorite));
            listCollectionView.LiveFilteringProperties.Add(prefix + Property.NameOf(() => dummyItem!.IsInSetup));
            listCollectionView.LiveFilteringProperties.Add(prefix + Property.NameOf(() => dummyItem!.IsUsedInSintralFunction));
            // A change of reporting state on any item has to re-run the filter, because firmware
            // items are hidden or shown depending on it.
            listCollectionView.LiveFilteringProperties.Add(prefix + Property.NameOf(() => dummyItem!.ParentViewModel.PatternProjectDataViewModel.StatusViewModel.ReportingState));
            listCollectionView.IsLiveFiltering = true;
        }
    }

    /// <summary>
    /// Synchronizes the collection with the empty item with the changes of the InternalItems collection.
    /// </summary>
    private void OnInternalItemsChanged(object? sender, NotifyCollectionChangedEventArgs e)
        => SyncCollection(this.dynamicListCollectionViewWithEmptyItemItems!, e);

    private static void SyncCollection<T>(ICollection<T> observableCollection, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems != null)
                {
                    foreach (var item in e.NewItems.OfType<T>())
                    {
                        observableCollection.Add(item);
                    }
                }

                break;
            // Replace, Move and Reset are ignored, so after a Reset or Replace on InternalItems
            // the copy keeps stale items until they are removed one by one.
            case NotifyCollectionChangedAction.Remove:
                if (e.OldItems != null)
                {
                    foreach (var o in e.OldItems.OfType<T>())
                    {
                        var item = o;
                        // Matching uses Equals rather than reference identity, and only the first
                        // match is removed, so an item that appears twice needs two Remove events.
                        var itemToRemove = observableCollection.FirstOrDefault(itm => itm != null && itm.Equals(item));
                        if (itemToRemove != null)
                        {
                            observableCollection.Remove(itemToRemove);
                        }
                    }
                }

                break;
            // There are other cases possible but not important for collection synchronization
        }
    }

    /// <summary>
    /// Filter about which items should be displayed.
    /// </summary>
    /// <param name="o">object o</param>
    /// <returns>result</returns>
    private bool BaseUsedItemFilter(object o)
    {
        // Items of any other type, including nulls, are always hidden.
        if (o is not ITableItemRefParameterBaseViewModel<TDataTableItem, TNodeViewModel, TDataNode> itemViewModel)
        {
            return false;
        }

        if (itemViewModel.IsUsed)
        {
            return true;
        }

        if (itemViewModel.IsUsedInSintralFunction)
        {
            return true;
        }

        if (itemViewModel.IsInSetup)
        {
            return true;
        }

        if (itemViewModel.IsFavorite)
        {
            return true;
        }

        // Firmware items are hidden only while a pattern is being reported and a single pattern is
        // selected; with no selected pattern they are always shown.
        // The reporting states of this version (Project, Order, CurrentView) are all reporting
        // states (the enum has no "not reporting" None), so firmware items show only without a
        // selected single pattern.
        var showFirmwareItems = false;
        if (this.PatternProjectDataViewModel.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel == null)
        {
            showFirmwareItems = true;
        }

        // Hiding firmware items if we reporting a pattern. (So hide firmware items iff ReportingState != None && Pattern set)
        if (showFirmwareItems && !itemViewModel.IsFirmware)
        {
            return true;
        }

        return false;
    }

    public ListCollectionView CreateListCollectionViewWithEmptyItem()
    {
        // Builds the shared list and subscribes only on the first call; later calls wrap the same
        // list in a new view, so every view gets its own filter and sort state but sees the same
        // items.
        if (this.dynamicListCollectionViewWithEmptyItemItems == null)
        {
            this.dynamicListCollectionViewWithEmptyItemItems = new AsyncObservableCollection<ITableItemRefParameterBaseViewModel<TDataTableItem, TNodeViewModel, TDataNode>>();

            var dummyItem = new DefaultTableItemRefParameterBaseViewModel<TDataTableItem, TNodeViewModel, TDataNode>
            {
                Key = Key16.Empty,
                IndicatorText = string.Empty,
                ItemColor = new DataColor(Colors.Transparent),
                IndicatorColor = Colors.Transparent,
                IsUsed = true,
            };
            this.dynamicListCollectionViewWithEmptyItemItems.Add(dummyItem);

            // Watch internal InternalItems collection for changes (only fires for add and remove)
            this.InternalItems.CollectionChanged += this.OnInternalItemsChanged;
            this.OnInternalItemsChanged(this.InternalItems, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, this.InternalItems));
        }

        ListCollectionView result = new(this.dynamicListCollectionViewWithEmptyItemItems)
            {
                Filter = this.BaseUsedItemFilter,
                CustomSort = new ListCollectionViewTableCustomSortEmptyItem<ITableItemRefParameterBaseViewModel<TDataTableItem, TNodeViewModel, TDataNode>>(this.dynamicListCollectionViewWithEmptyItemItems.First())
            };

        this.SetListCollectionViewLiveSortingPropertiesAndLiveFilteringProperties(result);

        return result;
    }

    #region private classes

    private partial class ListCollectionViewTableCustomSortEmptyItem<TSortItem>
        : IComparer
        where TSortItem : ITableItemRefParameterBaseViewModel
    {
        #region private fields

        private readonly TSortItem emptyItem;

        private const int LeftItemToUpper = 1;

        private const int LeftItemToLower = -1;

        #endregion
        #region constructors

        public ListCollectionViewTableCustomSortEmptyItem(TSortItem emptyItem)
        {
            this.emptyItem = emptyItem;
        }

        #endregion

        /// <summary>
        /// The empty item sorts before all others; the other items sort as
        /// <see cref="ListCollectionViewTableCustomSort{TItemViewModel}"/> orders them.
        /// </summary>
        public int Compare(object? x, object? y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }

            if (ReferenceEquals(x, this.emptyItem))
            {
                return LeftItemToLower;
            }

            if (ReferenceEquals(y, this.emptyItem))
            {
                return LeftItemToUpper;
            }

            return new ListCollectionViewTableCustomSort<TSortItem>().Compare(x, y);
        }
    }
    #endregion

    #endregion
}
