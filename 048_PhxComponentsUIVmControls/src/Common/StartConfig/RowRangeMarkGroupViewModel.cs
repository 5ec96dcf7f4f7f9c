/*
 * Holds one group of row range marks for selection: a head item that describes the group and the
 * member items that can be picked, optionally with an added empty choice. The members are shown
 * through a ListCollectionView that is sorted by SubIndex. That view is filtered by a key list,
 * which SetFilter replaces, and by whether the IRowRangeGrouper reports a key as used. The
 * selection is kept as a Key16, and changing it raises SelectionChanged, with null standing for
 * the empty key, as well as PropertyChanged. SetSelectedRowRangeMark can change the selection
 * without raising SelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;

namespace Phx.Components.UI.VmControls.Common.StartConfig
{
    public class RowRangeMarkGroupViewModel : BindingBase
    {
        private readonly WeakEvent selectionChangedWeakEvent = new WeakEvent();
        private Key16 selectedRowRangeMark;

        public RowRangeMarkGroupViewModel(IRowRangeGrouper rowRangeGrouper,
                                          IList<ITableItemRowRangeMarkViewModel> group)
        {
            RowRangeGrouper = rowRangeGrouper;

            // The group must contain a head item; otherwise First throws
            // InvalidOperationException.
            GroupItem = group.First(itm => itm.IsGroupHeadValue);
            PossibleItems = new ObservableCollection<ITableItemRowRangeMarkViewModel>(group.Where(itm => itm.IsGroupItemValue).ToList());
            if (GroupItem.IsEmptyItemPossible)
            {
                // The empty choice uses Key16.Empty and SubIndex 0, so after sorting it comes
                // before any member that has a higher SubIndex.
                DefaultTableItemRowRangeMarkViewModel emptyItem = new DefaultTableItemRowRangeMarkViewModel
                                                                {
                                                                    Description = String.Empty,
                                                                    Key = Key16.Empty,
                                                                    SubIndex = 0
                                                                };
                PossibleItems.Add(emptyItem);
            }
            // The filter starts by admitting every possible key until SetFilter narrows it.
            FilterdKeys = PossibleItems.Select(itm => itm.Key).ToList();
            // This throws when the group has no members and no empty choice. Because it goes
            // through the property setter, it can raise SelectionChanged before any handler has
            // had a chance to attach.
            SelectedRowRangeMark = PossibleItems.First().Key;
            ListCollectionView = new ListCollectionView(PossibleItems);
            ITableItemRowRangeMarkViewModel dummyItem = null;
            // The null local only gives the lambda a typed target for naming SubIndex.
            ListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.SubIndex), ListSortDirection.Ascending));
            ListCollectionView.Filter = ItemFilter;
        }



        public IRowRangeGrouper RowRangeGrouper { get; }
        public Boolean IsEnabled { get; set; } = true;

        public ITableItemRowRangeMarkViewModel GroupItem { get; }

        public ListCollectionView ListCollectionView { get; }

        public Boolean HasItems
        {
            // Reflects the view after filtering, not the contents of PossibleItems.
            get { return !ListCollectionView.IsEmpty; }
        }

        public ObservableCollection<ITableItemRowRangeMarkViewModel> PossibleItems { get; }


        public Key16 SelectedRowRangeMark
        {
            get { return selectedRowRangeMark; }
            set
            {
                if (!SelectedRowRangeMark.Equals(value))
                {
                    selectedRowRangeMark = value;
                    FireSelectedEvent();

                    OnAutoPropertyChanged();
                }
            }
        }

        private List<Key16> FilterdKeys { get; }

        public event EventHandler<Key16?> SelectionChanged
        {
            add { selectionChangedWeakEvent.Add(value); }
            remove { selectionChangedWeakEvent.Remove(value); }
        }

        public void SetSelectedRowRangeMark(Key16 newSelectedRowRangeMark, Boolean doFireSelectedEvent = true)
        {
            // Works like the property setter, but passing false updates the selection and the
            // binding without notifying SelectionChanged handlers.
            if (!SelectedRowRangeMark.Equals(newSelectedRowRangeMark))
            {
                selectedRowRangeMark = newSelectedRowRangeMark;
                if (doFireSelectedEvent)
                {
                    FireSelectedEvent();
                }

                OnAutoPropertyChanged(nameof(SelectedRowRangeMark));
            }
        }

        private void FireSelectedEvent()
        {
            // Handlers receive null for the empty selection and the key in every other case.
            if (selectedRowRangeMark.Equals(Key16.Empty))
            {
                selectionChangedWeakEvent.FireEvent(this, null);
            }
            else
            {
                selectionChangedWeakEvent.FireEvent(this, selectedRowRangeMark);
            }
        }

        internal void SetFilter(IList<Key16> keys)
        {
            // The list is cleared and refilled in place because ItemFilter reads it, and Refresh
            // then reruns the filter on every item. The current selection is left as it is, even
            // if its item gets filtered out.
            FilterdKeys.Clear();
            FilterdKeys.AddRange(keys);
            ListCollectionView.Refresh();
        }

        private Boolean ItemFilter(object obj)
        {
            if (obj is not ITableItemRowRangeMarkViewModel rowRangeMark)
            {
                return false;
            }

            // Items whose Key.Key is 0 are always shown, bypassing both the key list and the
            // grouper check.
            if (rowRangeMark.Key.Key == 0)
            {
                return true;
            }
            if (!FilterdKeys.Contains(rowRangeMark.Key))
            {
                return false;
            }

            // Without a grouper, every other item is hidden.
            return RowRangeGrouper is not null && RowRangeGrouper.IsUsed(rowRangeMark.Key);
        }
    }
}
