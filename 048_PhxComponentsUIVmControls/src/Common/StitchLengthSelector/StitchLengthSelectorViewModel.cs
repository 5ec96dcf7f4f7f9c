/*
 * Keeps a sorted, filtered list of stitch length choices for a selector. Each row of the table's
 * Items is wrapped and mirrored as that collection changes, while two fixed entries are kept
 * throughout: a default entry whose Value is null and an empty entry whose Value is Key16.Empty. A
 * ListCollectionView filters the table rows through the table's own filter, always shows the fixed
 * entries, and sorts with a comparer that puts default first and empty second. The selection is
 * held only as a nullable key and is resolved to a wrapper on each read.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.BasicControls.Extensions;
using static Phx.Components.UI.BasicControls.Helpers.Property;
using Phx.Components.UI.VmControls.Common.Tables.ShapeLine;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using System.Collections;
using System.Collections.ObjectModel;

namespace Phx.Components.UI.VmControls.Common.StitchLengthSelector
{
    public class StitchLengthSelectorViewModel : BindingBase, ICleanup
    {
        //=====================================================================
        #region private field
        //=====================================================================
        private readonly ObservableCollection<StitchLengthItemWrapperViewModel> stitchLengthItems = [];
        /// <summary>
        /// null means the default entry is selected, because the default wrapper is the one whose
        /// Value is null.
        /// </summary>
        private Key16? selectedKey = null;
        /// <summary>
        /// defaultItem and emptyItem are compared by reference in the filter, the sort and the
        /// Reset handling, so they must stay the same instances for the object's lifetime.
        /// </summary>
        private readonly StitchLengthItemWrapperViewModel defaultItem;
        private readonly StitchLengthItemWrapperViewModel emptyItem;
        #endregion

        //=====================================================================
        #region private event field
        //=====================================================================
        private readonly UiWeakEvent selectedStitchLengthChangedUiWeakEvent = new();
        #endregion

        //=====================================================================
        #region ctor
        //=====================================================================
        public StitchLengthSelectorViewModel(ITableStitchLengthViewModel tableStitchLengthViewModel)
        {
            // The property has to be set first because the next calls read
            // TableStitchLengthViewModel.Items.
            this.TableStitchLengthViewModel = tableStitchLengthViewModel;
            //Sort the collection once it is created:
            //* Add a collection changed handler to the source collection to keep track of changed items
            TableStitchLengthViewModel.Items.AddCollectionChanged(this.OnStitchLengthCollectionChanged);
            //* Add all elements in the source collection already available to the underlying collection
            OnStitchLengthCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TableStitchLengthViewModel.Items));

            //Add default and empty value items
            DefaultTableItemStitchLengthViewModel defaultTableItemStitchLengthViewModel = new()
            {
                Key = Key16.Empty,
                IndicatorText = string.Empty,
                IndicatorColor = System.Windows.Media.Colors.Transparent,
                SortIndex = 0
            };
            // The default entry starts with a placeholder table item keyed Key16.Empty.
            // SetDefaultKey later swaps in a real row from the table.
            this.defaultItem = new StitchLengthItemWrapperViewModel(defaultTableItemStitchLengthViewModel)
            {
                IsDefaultValue = true,
                Value = null
            };
            // The fixed entries are added after the table rows, so their place in the list differs
            // from their place in the view. Only the CustomSort decides the displayed order.
            stitchLengthItems.Add(defaultItem);

            DefaultTableItemStitchLengthViewModel defaultTableItemStitchLengthViewModelEmpty = new()
            {
                Key = Key16.Empty,
                IndicatorText = string.Empty,
                IndicatorColor = System.Windows.Media.Colors.Transparent,
                SortIndex = 0
            };
            // The empty entry has its own placeholder instance and a non-null Value, so a selected
            // key of Key16.Empty can resolve to it while null resolves to the default.
            this.emptyItem = new StitchLengthItemWrapperViewModel(defaultTableItemStitchLengthViewModelEmpty)
            {
                IsEmptyValue = true,
                Value = Key16.Empty
            };
            stitchLengthItems.Add(emptyItem);

            //Pass back a list view
            this.StitchLengthView = new ListCollectionView(stitchLengthItems);
            // to generate live sorting and live filtering property name array
            StitchLengthItemWrapperViewModel? dummyItem = null;
            // The null local is used only to build the property path for
            // TableItemStitchLengthViewModel. The table uses that path to set live sorting and
            // live filtering on the view.
            this.TableStitchLengthViewModel.SetListCollectionViewLiveSortingPropertiesAndLiveFilteringProperties(
                this.StitchLengthView, NameOf(() => dummyItem.TableItemStitchLengthViewModel));

            this.StitchLengthView.Filter = new Predicate<object>(WrappedFilter);
            // The table's comparer only ever receives table items. The wrapper comparer handles
            // the two fixed entries before it gets there.
            this.StitchLengthView.CustomSort = new WrappedSortComparer(new ListCollectionViewTableCustomSort<ITableItemStitchLengthViewModel>(), defaultItem, emptyItem);
        }

        #endregion

        //=====================================================================
        #region public method
        //=====================================================================
        public void SetDefaultKey(Key16 defaultKey)
        {
            if (defaultItem is not null)
            {
                // If no row has the key, FirstOrDefault gives null and the default entry is left
                // without a table item.
                defaultItem.TableItemStitchLengthViewModel = TableStitchLengthViewModel.Items.FirstOrDefault(
                    itm => itm.Key.Equals(defaultKey));
            }
        }
        /// <summary>
        /// SetKey changes only the stored key and raises PropertyChanged for SelectedStitchLength.
        /// Unlike the SelectedStitchLength setter, it does not fire SelectedStitchLengthChanged, so
        /// it can sync the view from outside without echoing an event back.
        /// </summary>
        public void SetKey(Key16? key)
        {
            if (key is not null)
            {
                this.SelectedKey = key.Value;
            }
            else
            {
                this.SelectedKey = null;
            }
        }
        #endregion

        //=====================================================================
        #region public event
        //=====================================================================
        public event EventHandler<EventArgs<Key16?>> SelectedStitchLengthChanged
        {
            add
            {
                // Handlers are held by UiWeakEvent and not by a normal delegate field, so
                // subscribing does not need to go through this field directly.
                selectedStitchLengthChangedUiWeakEvent.Add(value);
            }

            remove
            {
                selectedStitchLengthChangedUiWeakEvent.Remove(value);
            }
        }
        public void ClearSelectedStitchLengthChangedEventHandlers()
        {
            // All subscribers are removed at once, including any that were never removed
            // individually.
            selectedStitchLengthChangedUiWeakEvent.Clear();
        }
        #endregion

        //=====================================================================
        #region public property
        //=====================================================================
        public StitchLengthItemWrapperViewModel? SelectedStitchLength
        {
            get
            {
                if (SelectedKey is not null)
                {
                    // The search runs over the underlying list in insertion order, not the view
                    // order. If a table row is keyed Key16.Empty, it can match before the empty
                    // entry does.
                    return stitchLengthItems.FirstOrDefault(itm => itm.Value.Equals(SelectedKey.Value));
                }
                else
                {
                    // With no key, the first wrapper with a null Value is returned. In the shown
                    // code that is only the default entry.
                    return stitchLengthItems.FirstOrDefault(itm => itm.Value is null);
                }
            }
            set
            {
                // Assigning null is ignored. A binding that clears its selection therefore leaves
                // the current key in place.
                if (value is not null)
                {
                    Key16? key = value.Value;
                    //Avoid unnessessary sets
                    if (this.SelectedStitchLength != value)
                    {
                        // The field is written directly, bypassing the SelectedKey setter, so the
                        // PropertyChanged for this property is raised once below. For example,
                        // picking the default entry stores null, and handlers receive EventArgs
                        // with a null key.
                        selectedKey = key;

                        // The event fires before PropertyChanged, so subscribers see the new key
                        // before bindings refresh.
                        OnSelectedStitchLengthChanged();
                        OnAutoPropertyChanged();
                    }
                }
            }
        }
        /// <summary>
        /// The setter raises PropertyChanged for SelectedStitchLength and not for SelectedKey,
        /// because the displayed selection is what depends on it.
        /// </summary>
        public Key16? SelectedKey { get => selectedKey; private set { if (!selectedKey.Equals(value)) { selectedKey = value; OnPropertyChanged(() => this.SelectedStitchLength); } } }
        public ITableStitchLengthViewModel TableStitchLengthViewModel { get; }
        public ListCollectionView StitchLengthView { get; }
        #endregion

        //=====================================================================
        #region public method - ICleanup implementation
        //=====================================================================
        public void Cleanup()
        {
            // Only the source collection handler is detached. Event subscribers and wrappers are
            // left as they are.
            this.TableStitchLengthViewModel.Items.RemoveCollectionChanged(this.OnStitchLengthCollectionChanged);
        }
        #endregion

        //=====================================================================
        #region private event
        //=====================================================================
        private void OnSelectedStitchLengthChanged()
        {
            selectedStitchLengthChangedUiWeakEvent.FireEvent(this, new EventArgs<Key16?>(this.SelectedKey));
        }
        #endregion

        //=====================================================================
        #region private method
        //=====================================================================
        private bool WrappedFilter(object obj)
        {
            // The view only holds wrappers, so any other object is hidden.
            if (obj is not StitchLengthItemWrapperViewModel itemWrapperViewModel)
            { return false; }
            // The fixed entries bypass the table filter, so they stay visible whatever the table
            // filters out.
            if (ReferenceEquals(itemWrapperViewModel, emptyItem) || ReferenceEquals(itemWrapperViewModel, defaultItem))
            { return true; }
            return this.TableStitchLengthViewModel.DynamicListCollectionViewFilter(
                itemWrapperViewModel.TableItemStitchLengthViewModel);
        }
        #endregion

        //=====================================================================
        #region private method - event
        //=====================================================================
        private void OnStitchLengthCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add, Remove and Reset are mirrored. Replace and Move leave the wrapper list
            // unchanged.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems is not null)
                    {
                        // OfType skips entries of other types, and each wrapper's Value takes the
                        // row's Key.
                        foreach (ITableItemStitchLengthViewModel newItem in e.NewItems.OfType<ITableItemStitchLengthViewModel>())
                        {
                            StitchLengthItemWrapperViewModel wrapperToAdd = new(newItem)
                            {
                                Value = newItem.Key
                            };
                            stitchLengthItems.Add(wrapperToAdd);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems is not null)
                    {
                        foreach (ITableItemStitchLengthViewModel oldItem in e.OldItems.OfType<ITableItemStitchLengthViewModel>())
                        {
                            // The wrapper is matched by its wrapped table item. A row with no
                            // wrapper is skipped without error.
                            StitchLengthItemWrapperViewModel? wrapperToRemove = stitchLengthItems.FirstOrDefault(itm => itm.TableItemStitchLengthViewModel == oldItem);
                            if (wrapperToRemove is not null)
                            { stitchLengthItems.Remove(wrapperToRemove); }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Keeps the fixed entries and rebuilds the table rows from the current items.
                    for (int i = stitchLengthItems.Count - 1; i >= 0; i--)
                    {
                        // The loop runs backward so that RemoveAt does not shift the indices still
                        // to be visited.
                        if (!ReferenceEquals(stitchLengthItems[i], defaultItem) && !ReferenceEquals(stitchLengthItems[i], emptyItem))
                        { stitchLengthItems.RemoveAt(i); }
                    }
                    // The rows are rebuilt by replaying the whole current Items collection as an
                    // Add. This is the same path the constructor uses.
                    OnStitchLengthCollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TableStitchLengthViewModel.Items));
                    break;
            }
        }
        #endregion

        //=====================================================================
        #region nested class
        //=====================================================================
        private class WrappedSortComparer : IComparer
        {
            //=================================================================
            #region private field
            //=================================================================
            private IComparer baseComparer;
            private StitchLengthItemWrapperViewModel defaultItem;
            private StitchLengthItemWrapperViewModel emptyItem;
            /// <summary>
            /// The signs follow IComparer: -1 places the left item before the right one, and 1
            /// places it after.
            /// </summary>
            private const int LeftItemToUpper = 1;
            private const int LeftItemToLower = -1;
            #endregion

            //=================================================================
            #region ctor
            //=================================================================
            public WrappedSortComparer(IComparer comparer, StitchLengthItemWrapperViewModel defaultItem, StitchLengthItemWrapperViewModel emptyItem)
            {
                this.baseComparer = comparer;
                this.defaultItem = defaultItem;
                this.emptyItem = emptyItem;
            }
            #endregion

            //=================================================================
            #region public method
            //=================================================================
            public int Compare(object x, object y)
            {
                // If either argument is not a wrapper, the result is 0, so such objects keep no
                // defined order.
                if (x is StitchLengthItemWrapperViewModel wrapperLeft
                    && y is StitchLengthItemWrapperViewModel wrapperRight)
                {
                    // An entry compared with itself is equal, so a fixed entry never sorts before
                    // itself.
                    if (ReferenceEquals(wrapperLeft, wrapperRight))
                    {
                        return 0;
                    }

                    // The default check comes first, so default sorts ahead of every entry, empty
                    // included. For (default, empty) the result is -1, and for (empty, default) it
                    // is 1.
                    bool leftIsDefaultValue = wrapperLeft.Equals(defaultItem);
                    bool rightIsDefaultValue = wrapperRight.Equals(defaultItem);
                    if (leftIsDefaultValue)
                    {
                        return LeftItemToLower;
                    }
                    else if (rightIsDefaultValue)
                    {
                        return LeftItemToUpper;
                    }

                    // Empty sorts ahead of every table row but after the default entry.
                    bool leftIsEmptyValue = wrapperLeft.Equals(emptyItem);
                    bool rightIsEmptyValue = wrapperRight.Equals(emptyItem);
                    if (leftIsEmptyValue)
                    {
                        return LeftItemToLower;
                    }
                    else if (rightIsEmptyValue)
                    {
                        return LeftItemToUpper;
                    }

                    // Two table rows are ordered by the table's comparer applied to their wrapped
                    // items.
                    return baseComparer.Compare(wrapperLeft.TableItemStitchLengthViewModel, wrapperRight.TableItemStitchLengthViewModel);
                }
                return 0;
            }
            #endregion
        }
        #endregion
    }
}
