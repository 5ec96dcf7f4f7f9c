/*
 * Wraps one yarn-carrier track row as a bindable view model and routes every change through
 * transactions and events. Each setter compares the new value with the data item's current value
 * and, if it differs, writes it inside a transaction named for that property. The view model
 * raises no property notification itself; the data item's TableItemChanged event comes back
 * through OnTableItemChanged. That handler notifies the matching property and forwards the change
 * to this item's subscribers and to the parent table. Cleanup detaches from the data item and
 * drops all subscribers.
 */
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Diagnostics;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcTrackRef
{
	[DebuggerDisplay("{DebuggerDisplay}")]
	public class TableItemYcTrackViewModel : TableItemRefBaseViewModel<TableYcTrackViewModel, ITableItemRefYcTrack>, ITableItemYcTrackViewModel
	{

		#region Private Fields

		/// <summary>
		/// Holds subscribers of ItemChanged; the add and remove accessors go through this object,
		/// and Cleanup clears it.
		/// </summary>
		private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
		#endregion

		#region Constructor / Destructor

		public TableItemYcTrackViewModel(TableYcTrackViewModel parentViewModel, ITableItemRefYcTrack tableDataItem) : base(parentViewModel, tableDataItem)
		{
			// Subscribing here links the data item to the view model, so that every data change,
			// whether from these setters or elsewhere, reaches the UI; Cleanup undoes it.
			DataItem.TableItemChanged += OnTableItemChanged;
		}

		#endregion

		#region Public Properties

		public byte ChangedTrackForTandemRight
		{
			get { return DataItem.ChangedTrackForTandemRight; }
			set
			{
				// Skips the write when the value is unchanged, so setting the same value opens no
				// transaction and triggers no change event.
				if(!ChangedTrackForTandemRight.Equals(value))
				{
					// The view model does not raise PropertyChanged here; the notification arrives
					// through OnTableItemChanged once the data item reports the change.
					TransactionManagerHelper.UseTransaction(TransactionId.Table_YcTrack_ChangedTrackForTandemRight_Changed, () => DataItem.ChangedTrackForTandemRight = value);
				}
			}
		}
	
		public string DebuggerDisplay 
		{ 
			// For a row whose key is 7 this yields "TableItemYcTrackViewModel Key : 7"; ToString
			// returns the same text.
			get { return $"{"TableItemYcTrackViewModel"} {"Key"} : {Key.Key}"; }
		}

		/// <summary>
		/// Always an empty string for this table.
		/// </summary>
		public string IndicatorText { get { return string.Empty; } }
	
		public bool? LeftSideForAllocationLocked
		{
			get { return DataItem.LeftSideForAllocationLocked; }
			set
			{
				if(!LeftSideForAllocationLocked.Equals(value))
				{
					TransactionManagerHelper.UseTransaction(TransactionId.Table_YcTrack_LeftSideForAllocationLocked_Changed, () => DataItem.LeftSideForAllocationLocked = value);
				}
			}
		}

		public bool? RightSideForAllocationLocked
		{
			get { return DataItem.RightSideForAllocationLocked; }
			set
			{
				if(!RightSideForAllocationLocked.Equals(value))
				{
					TransactionManagerHelper.UseTransaction(TransactionId.Table_YcTrack_RightSideForAllocationLocked_Changed, () => DataItem.RightSideForAllocationLocked = value);
				}
			}
		}

		public byte Track
		{
			get { return DataItem.Track; }
			set
			{
				if(!Track.Equals(value))
				{
					TransactionManagerHelper.UseTransaction(TransactionId.Table_YcTrack_Track_Changed, () => DataItem.Track = value);
				}
			}
		}

		public byte? TrackSplitPositionSen2
		{
			get { return DataItem.TrackSplitPositionSen2; }
			set
			{
				if(!TrackSplitPositionSen2.Equals(value))
				{
					TransactionManagerHelper.UseTransaction(TransactionId.Table_YcTrack_TrackSplitPositionSen2_Changed, () => DataItem.TrackSplitPositionSen2 = value);
				}
			}
		}

		public byte? TrackSplitPositionSen3
		{
			get { return DataItem.TrackSplitPositionSen3; }
			set
			{
				if(!TrackSplitPositionSen3.Equals(value))
				{
					TransactionManagerHelper.UseTransaction(TransactionId.Table_YcTrack_TrackSplitPositionSen3_Changed, () => DataItem.TrackSplitPositionSen3 = value);
				}
			}
		}

		public byte? TrackSplitPositionSen4
		{
			get { return DataItem.TrackSplitPositionSen4; }
			set
			{
				if(!TrackSplitPositionSen4.Equals(value))
				{
					TransactionManagerHelper.UseTransaction(TransactionId.Table_YcTrack_TrackSplitPositionSen4_Changed, () => DataItem.TrackSplitPositionSen4 = value);
				}
			}
		}

		public YcTrackEntryType YcTrackEntryType
		{
			get { return DataItem.YcTrackEntryType; }
			set
			{
				if(!YcTrackEntryType.Equals(value))
				{
					TransactionManagerHelper.UseTransaction(TransactionId.Table_YcTrack_YcTrackEntryType_Changed, () => DataItem.YcTrackEntryType = value);
				}
			}
		}

		#endregion

		#region public Methods

		public override int CompareTo(object obj)
		{
			var itm = obj as TableItemYcTrackViewModel;
			// Orders track items by the integer difference of their keys: keys 5 and 3 give 2, so
			// key 5 sorts after key 3. Any other object, null included, falls back to the base
			// comparison.
			return itm != null ? Key.Key - itm.Key.Key : base.CompareTo(obj);
		}

		#endregion

		#region Events

		public event EventHandler<EventArgs<TableItemRefYcTrackProperties>> ItemChanged
		{
			add { itemChangedUiWeakEvent.Add(value); }
			remove { itemChangedUiWeakEvent.Remove(value); }
		}
		#endregion

		#region Cleanup

		public override void Cleanup()
		{
			// Detaches from the data item so later data changes no longer reach this view model or
			// the parent table.
			DataItem.TableItemChanged -= OnTableItemChanged;
			itemChangedUiWeakEvent.Clear();
		}

		#endregion

		#region Overrides of Object

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString()
		{
			return DebuggerDisplay;
		}

		#endregion

		#region Private

		private void OnTableItemChanged(object sender, EventArgs<TableItemRefYcTrackProperties> eventArgs)
		{
			// Only the properties listed here raise PropertyChanged; any other value is still
			// forwarded by the two calls below.
			switch(eventArgs.Argument)
			{
				case TableItemRefYcTrackProperties.Key:
					OnPropertyChanged(() => Key);
					break;
				case TableItemRefYcTrackProperties.Track:
					OnPropertyChanged(() => Track);
					break;
				case TableItemRefYcTrackProperties.ChangedTrackForTandemRight:
					OnPropertyChanged(() => ChangedTrackForTandemRight);
					break;
				case TableItemRefYcTrackProperties.YcTrackEntryType:
					OnPropertyChanged(() => YcTrackEntryType);
					break;
				case TableItemRefYcTrackProperties.TrackSplitPositionSen2:
					OnPropertyChanged(() => TrackSplitPositionSen2);
					break;
				case TableItemRefYcTrackProperties.TrackSplitPositionSen3:
					OnPropertyChanged(() => TrackSplitPositionSen3);
					break;
				case TableItemRefYcTrackProperties.TrackSplitPositionSen4:
					OnPropertyChanged(() => TrackSplitPositionSen4);
					break;
				case TableItemRefYcTrackProperties.LeftSideForAllocationLocked:
					OnPropertyChanged(() => LeftSideForAllocationLocked);
					break;
				case TableItemRefYcTrackProperties.RightSideForAllocationLocked:
					OnPropertyChanged(() => RightSideForAllocationLocked);
					break;
			}
			// Item-level subscribers get the property only, since the sender is already this item.
			itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefYcTrackProperties>(eventArgs.Argument));
			// The parent table re-raises the change with this item attached, so table subscribers
			// learn which row changed.
			ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefYcTrackProperties>(eventArgs.Argument));

		}

		#endregion

	}
}
