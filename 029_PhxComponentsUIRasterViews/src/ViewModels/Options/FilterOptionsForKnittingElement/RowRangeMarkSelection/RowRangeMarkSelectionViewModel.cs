/*
 * Builds one RowRangeMarkGroupViewModel for each row range mark group of a module and reports when
 * any selection changes. Setting ModuleData fetches a grouper from the container, groups the
 * module's regions, sets the table (which also creates its table view-model) and rebuilds the
 * groups. CreateRowRangeItems detaches and clears the old groups, then groups the table items by
 * MainIndex and keeps only groups that have a head and at least one member. It then re-applies the
 * current selections through InitializeRowRangeMarks. A selection change in any group raises
 * Changed, except during initialization. Cleanup detaches and clears all groups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;
using Phx.Extensions;

namespace Phx.Components.UI.RasterViews.ViewModels.Options.FilterOptionsForKnittingElement.RowRangeMarkSelection
{
	public class RowRangeMarkSelectionViewModel : BindingBase, ICleanup
	{
		/// <summary>
		/// True only while InitializeRowRangeMarks assigns selections, so OnItemSelectionChanged
		/// does not raise Changed for those assignments.
		/// </summary>
		private bool isInIntit;

		private IModuleData moduleData;

		private IRowRangeGrouper rowRangeGrouper;

		private ITableRefRowRangeMark rowRangeMarkTable;

		private ITableRowRangeMarkViewModel tableRowRangeMarkViewModel;

		private readonly WeakEvent somethingChangedWeakEvent = new WeakEvent();

		public ObservableCollection<RowRangeMarkGroupViewModel> RowRangeMarks { get; } = new ObservableCollection<RowRangeMarkGroupViewModel>();

		public IModuleData ModuleData
		{
			get
			{
				return moduleData;
			}
			set
			{
				moduleData = value;
				// Every assignment fetches a fresh grouper. The cast requires the module data to
				// implement IRegionizedModuleData, and otherwise throws InvalidCastException.
				rowRangeGrouper = DependencyInjectionFactory.GetInstance<IRowRangeGrouper>();
				rowRangeGrouper.CreateRowRangeGroups((IRegionizedModuleData)value);
				// The table must be set before CreateRowRangeItems, because its setter creates the
				// table view-model whose Items are grouped there.
				RowRangeMarkTable = moduleData.TableRowRangeMark;
				if (rowRangeGrouper != null && RowRangeMarkTable != null)
				{
					CreateRowRangeItems();
				}
				else
				{
					// When there is no grouper or no table, the groups are detached from
					// OnItemSelectionChanged and removed.
					RowRangeMarks.ForEach(delegate(RowRangeMarkGroupViewModel itm)
					{
						itm.SelectionChanged -= OnItemSelectionChanged;
					});
					RowRangeMarks.Clear();
				}
			}
		}

		/// <summary>
		/// Lists only the groups whose filtered view currently shows at least one item.
		/// </summary>
		public IEnumerable<RowRangeMarkGroupViewModel> RowRangeMarkGroups => RowRangeMarks.Where((RowRangeMarkGroupViewModel itm) => !itm.ListCollectionView.IsEmpty);

		public event EventHandler Changed
		{
			add
			{
				somethingChangedWeakEvent.Add(value);
			}
			remove
			{
				somethingChangedWeakEvent.Remove(value);
			}
		}

		public ITableRefRowRangeMark RowRangeMarkTable
		{
			get
			{
				return rowRangeMarkTable;
			}
			set
			{
				// Interfaces compare by reference here, so assigning the same table object again
				// keeps the existing table view-model.
				if (RowRangeMarkTable != value)
				{
					rowRangeMarkTable = value;
					tableRowRangeMarkViewModel = ViewModel.Factory.GetTableRowRangeMarkViewModel(value);
				}
			}
		}

		public RowRangeMarkSelectionViewModel()
		{
			if (rowRangeGrouper != null && RowRangeMarkTable != null)
			{
				CreateRowRangeItems();
			}
		}

		public void Cleanup()
		{
			RowRangeMarks.ForEach(delegate(RowRangeMarkGroupViewModel itm)
			{
				itm.SelectionChanged -= OnItemSelectionChanged;
			});
			RowRangeMarks.Clear();
		}

		/// <summary>
		/// For each group, every key whose main number equals that group's MainIndex is assigned in
		/// turn, so when several keys match, the last one wins. Keys that match no group are
		/// ignored.
		/// </summary>
		public void InitializeRowRangeMarks(IList<Key16> rowRangeMarkKeys)
		{
			isInIntit = true;
			foreach (RowRangeMarkGroupViewModel rowRangeMark in RowRangeMarks)
			{
				foreach (Key16 rowRangeMarkKey in rowRangeMarkKeys)
				{
					if (rowRangeMarkKey.GetRowRangeMarkMainNumber() == rowRangeMark.GroupItem.MainIndex)
					{
						rowRangeMark.SelectedRowRangeMark = rowRangeMarkKey;
					}
				}
			}
			isInIntit = false;
		}

		private void CreateRowRangeItems()
		{
			RowRangeMarks.ForEach(delegate(RowRangeMarkGroupViewModel itm)
			{
				itm.SelectionChanged -= OnItemSelectionChanged;
			});
			RowRangeMarks.Clear();
			// When the grouper has no entries, no groups are created, but the selection step below
			// still runs, on an empty list.
			if (rowRangeGrouper.HasEntries)
			{
				foreach (IGrouping<ushort, ITableItemRowRangeMarkViewModel> item in tableRowRangeMarkViewModel.Items.GroupBy((ITableItemRowRangeMarkViewModel itm) => itm.MainIndex))
				{
					ITableItemRowRangeMarkViewModel tableItemRowRangeMarkViewModel = item.FirstOrDefault((ITableItemRowRangeMarkViewModel itm) => itm.IsGroupHeadValue);
					IEnumerable<ITableItemRowRangeMarkViewModel> source = item.Where((ITableItemRowRangeMarkViewModel itm) => itm.IsGroupItemValue);
					// Skipping groups without a head or without members keeps the First calls in
					// RowRangeMarkGroupViewModel's constructor from throwing.
					if (tableItemRowRangeMarkViewModel != null && source.Any())
					{
						RowRangeMarkGroupViewModel rowRangeMarkGroupViewModel = new RowRangeMarkGroupViewModel(rowRangeGrouper, item.ToList());
						rowRangeMarkGroupViewModel.SelectionChanged += OnItemSelectionChanged;
						RowRangeMarks.Add(rowRangeMarkGroupViewModel);
					}
				}
			}
			// Re-applies the groups' own current selections under the isInIntit guard. Because the
			// setter ignores equal keys, a group changes only if a different key in the list
			// matches its MainIndex, and Changed is not raised either way.
			InitializeRowRangeMarks(RowRangeMarks.Select((RowRangeMarkGroupViewModel itm) => itm.SelectedRowRangeMark).ToList());
		}

		private void OnItemSelectionChanged(object sender, Key16? key)
		{
			if (!isInIntit)
			{
				if (key.HasValue && sender is RowRangeMarkGroupViewModel rowRangeMarkGroupViewModel && false /* rowRangeMarkGroupViewModel.GroupItem.ItemType == TableItemRowRangeMarkType.Head (other version) */)
				{
					IEnumerable<Key16> availableSubKeys = rowRangeGrouper.GetAvailableSubKeys(key.Value);
					if (availableSubKeys != null)
					{
						List<Key16> list = availableSubKeys.ToList();
						list.Add(Key16.Empty);
						foreach (RowRangeMarkGroupViewModel rowRangeMark in RowRangeMarks)
						{
							if (rowRangeMark != rowRangeMarkGroupViewModel)
							{
								rowRangeMark.SetFilter(list);
							}
						}
					}
				}
				// Every selection change outside initialization raises Changed once, with
				// EventArgs.Empty.
				somethingChangedWeakEvent.FireEvent(this, EventArgs.Empty);
			}
		}
	}
}
