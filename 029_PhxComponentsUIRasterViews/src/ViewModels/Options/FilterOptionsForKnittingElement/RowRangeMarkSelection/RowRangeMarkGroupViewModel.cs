/*
 * Shows one row range mark group, which is a table head entry plus its member entries, as one
 * selectable list. The constructor takes the head, collects the member items, may append an empty
 * entry, selects the first item and wraps the list in a ListCollectionView sorted by SubIndex and
 * filtered by ItemFilter. Changing the selection raises SelectionChanged, with null for the empty
 * key. SetFilter replaces the allowed keys and refreshes the view. An item then passes if its raw
 * key is zero, or if it is allowed and the grouper reports it as used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;

namespace Phx.Components.UI.RasterViews.ViewModels.Options.FilterOptionsForKnittingElement.RowRangeMarkSelection
{
	public class RowRangeMarkGroupViewModel : BindingBase, IEnumerable
	{
		private Key16 selectedRowRangeMark;

		private readonly WeakEvent selectionChangedWeakEvent = new WeakEvent();

		public IRowRangeGrouper RowRangeGrouper { get; }

		public event EventHandler<Key16?> SelectionChanged
		{
			add
			{
				selectionChangedWeakEvent.Add(value);
			}
			remove
			{
				selectionChangedWeakEvent.Remove(value);
			}
		}

		public bool IsEnabled { get; set; } = true;

		public ITableItemRowRangeMarkViewModel GroupItem { get; }

		public ListCollectionView ListCollectionView { get; }

		public bool HasItems => !ListCollectionView.IsEmpty;

		public ObservableCollection<ITableItemRowRangeMarkViewModel> PossibleItems { get; }

		public Key16 SelectedRowRangeMark
		{
			get
			{
				return selectedRowRangeMark;
			}
			set
			{
				// Assigning the key that is already selected does nothing, so no event and no
				// notification fire. Otherwise the event fires before the property notification.
				if (!SelectedRowRangeMark.Equals(value))
				{
					selectedRowRangeMark = value;
					FireSelectedEvent();
					OnAutoPropertyChanged();
				}
			}
		}

		private List<Key16> FilterdKeys { get; }

		public RowRangeMarkGroupViewModel(IRowRangeGrouper rowRangeGrouper, IList<ITableItemRowRangeMarkViewModel> group)
		{
			RowRangeGrouper = rowRangeGrouper;
			// First throws if the group has no head item. The caller only builds a group after
			// finding a head and at least one member.
			GroupItem = group.First((ITableItemRowRangeMarkViewModel itm) => itm.IsGroupHeadValue);
			PossibleItems = new ObservableCollection<ITableItemRowRangeMarkViewModel>(group.Where((ITableItemRowRangeMarkViewModel itm) => itm.IsGroupItemValue).ToList());
			// The added empty entry has SubIndex 0, so the ascending sort places it ahead of any
			// item with a higher SubIndex.
			if (GroupItem.IsEmptyItemPossible)
			{
				PossibleItems.Add(new DefaultTableItemRowRangeMarkViewModel
				{
					Description = string.Empty,
					Key = Key16.Empty,
					SubIndex = 0
				});
			}
			// At first every possible key is allowed, including the empty one, until SetFilter
			// replaces the list.
			FilterdKeys = PossibleItems.Select((ITableItemRowRangeMarkViewModel itm) => itm.Key).ToList();
			// This selects the first item in list order, not the first item in the sorted view. No
			// handler can be attached yet, so the event raised here reaches nobody.
			SelectedRowRangeMark = PossibleItems.First().Key;
			ListCollectionView = new ListCollectionView(PossibleItems);
			ITableItemRowRangeMarkViewModel dummyItem = null;
			// The null local only lets the lambda name SubIndex for the sort description. Its
			// value is never read.
			ListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.SubIndex), ListSortDirection.Ascending));
			ListCollectionView.Filter = ItemFilter;
		}

		private void FireSelectedEvent()
		{
			// An empty selection is reported as null, so listeners can tell "no mark" apart from a
			// real key.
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
			FilterdKeys.Clear();
			FilterdKeys.AddRange(keys);
			// Refresh runs ItemFilter again over every item, so HasItems and the visible list
			// reflect the new keys.
			ListCollectionView.Refresh();
		}

		private bool ItemFilter(object obj)
		{
			if (!(obj is ITableItemRowRangeMarkViewModel tableItemRowRangeMarkViewModel))
			{
				return false;
			}
			// A raw key value of zero always passes, whatever the allowed list or usage says.
			if (tableItemRowRangeMarkViewModel.Key.Key == 0)
			{
				return true;
			}
			// Without a grouper, every nonzero key is hidden.
			if (FilterdKeys.Contains(tableItemRowRangeMarkViewModel.Key) && RowRangeGrouper != null)
			{
				return RowRangeGrouper.IsUsed(tableItemRowRangeMarkViewModel.Key);
			}
			return false;
		}

		/// <summary>
		/// Enumerates all possible items, neither filtered nor sorted, unlike ListCollectionView.
		/// </summary>
		public IEnumerator<ITableItemRowRangeMarkViewModel> GetEnumerator()
		{
			return PossibleItems.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
