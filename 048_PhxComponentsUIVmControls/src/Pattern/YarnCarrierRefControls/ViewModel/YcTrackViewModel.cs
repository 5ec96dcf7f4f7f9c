/*
 * Models one track of four yarn carrier slots, A to D, which can be dragged along a position scale
 * from 0 to 4. A continuous TrackPosition is rounded to an integer BaseTrackPosition. When that
 * changes, each slot's SenBasePosition is rewritten from the rail's BasePositionTranslationTable
 * inside a transaction, and the view model three parent levels up is notified. The allowed drag
 * range is recomputed after every base change, based on which slots are referenced. All four slots
 * must be filled through SetYcSlot before the slot-reading members run, and Cleanup removes the
 * configuration subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModel
{
	public class YcTrackViewModel : BindingBase, ICleanup
	{
		private const byte DefaultMinTrackPosition = 0;
		private const byte DefaultMaxTrackPosition = 4;
		private readonly Dictionary<byte, YcSlotViewModel> slots = new Dictionary<byte, YcSlotViewModel>();
		private Ylr activeYlr = Ylr.Disable;
		private bool doSnappedToTick;
		private bool isLeftLocked;
		private bool isRightLocked;
		private byte trackIndex;
		private byte ylrTrackIndex;
		/// <summary>
		/// Both positions start at 2, the middle of the default 0 to 4 range.
		/// </summary>
		private byte baseTrackPosition = 2;
		private double trackPosition = 2.0;

		#region [ ---------- Properties ---------- ]

		/// <summary>
		/// This limit and MinTrackPosition bound the values TrackPosition accepts. They stay at the
		/// defaults 4 and 0 until UpdateBasePositionMoveRange first runs.
		/// </summary>
		private byte MaxTrackPosition { get; set; } = DefaultMaxTrackPosition;

		public YcRailViewModel ParentViewModel { get; }

		public YcTrackViewModel(YcRailViewModel parentViewModel)
		{
			this.ParentViewModel = parentViewModel;
			// Keys 0 to 3 are created up front so that YcSlotA to YcSlotD and SetYcSlot can index
			// without a KeyNotFoundException. The slots remain null until they are assigned.
			this.slots.Add(0, null);
			this.slots.Add(1, null);
			this.slots.Add(2, null);
			this.slots.Add(3, null);
			this.ParentViewModel.ParentViewModel.ParentViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationChanged += this.ConfigurationDataViewModelOnConfigurationChanged;
		}

		public Ylr ActiveYlr
		{
			get { return this.activeYlr; }
			set
			{
				if (this.activeYlr != value)
				{
					this.activeYlr = value;
					this.OnPropertyChanged(() => this.VisibleTrackIndex);
				}
			}
		}

		public Dictionary<byte, List<BasePosition>> BasePositionTranslationTable => this.ParentViewModel.ParentViewModel.BasePositionTranslationTable;

		public byte BaseTrackPosition
		{
			get { return this.baseTrackPosition; }
			set
			{
				if (this.baseTrackPosition != value)
				{
					// The move range is updated before TrackPosition is assigned, because the new
					// base may lie outside the old range, and the TrackPosition setter would then
					// reject it. Since the new value is already an integer, it snaps to itself, so
					// the slot base positions are not rewritten here.
					this.baseTrackPosition = value;
					this.UpdateBasePositionMoveRange();
					this.TrackPosition = value;
					this.OnAutoPropertyChanged();
				}
			}
		}

		public bool CanDragTrack => this.YcSlotA.YcUsageSen1.Usage != YcUsageState.NotUsed ||
									this.YcSlotB.YcUsageSen1.Usage != YcUsageState.NotUsed ||
									this.YcSlotC.YcUsageSen1.Usage != YcUsageState.NotUsed ||
									this.YcSlotD.YcUsageSen1.Usage != YcUsageState.NotUsed;

		public bool CanMovePosition => !this.ParentViewModel.ParentViewModel.ParentViewModel.PatternCollectionViewModel
			.ConfigurationDataViewModel.UseClamp;

		public bool DoSnappedToTick
		{
			set
			{
				if (this.doSnappedToTick != value)
				{
					this.doSnappedToTick = value;
					if (this.doSnappedToTick)
					{
						// This rounds to the nearest integer, with halves rounding up. For
						// example, 2.3 gives 230/50 = 4, which is even, so the result is 200/100 =
						// 2. And 2.6 gives 5, which is odd, so the result is 300/100 = 3.
						var resultSnapped = Convert.ToInt16(this.TrackPosition * 100.0) / 50;
						resultSnapped = ((resultSnapped % 2 == 0) ? resultSnapped * 50 : (resultSnapped + 1) * 50) / 100;

						// The snap compares the rounded value with the base only; trackPosition
						// itself keeps its unrounded value.
						if (this.BaseTrackPosition != resultSnapped)
						{
							var oldTrackPosition = this.baseTrackPosition;
							this.baseTrackPosition = (byte)resultSnapped;
							this.UpdateYcItemsBasePosition(oldTrackPosition);
							this.OnPropertyChanged(() => this.BaseTrackPosition);
						}
					}
				}
			}
		}

		public bool IsLeftLocked
		{
			get { return this.isLeftLocked; }
			set
			{
				if (this.isLeftLocked != value)
				{
					this.isLeftLocked = value;
					this.OnAutoPropertyChanged();
					this.ParentViewModel.ParentViewModel.TrackLockChanged(this);
				}
			}
		}

		public bool IsRightLocked
		{
			get { return this.isRightLocked; }
			set
			{
				if (this.isRightLocked != value)
				{
					this.isRightLocked = value;
					this.OnAutoPropertyChanged();
					this.ParentViewModel.ParentViewModel.TrackLockChanged(this);
				}
			}
		}

		public IEnumerable<YcSlotViewModel> Slots => this.slots.Values.ToList();

		public byte TrackIndex
		{
			get { return this.trackIndex; }
			set
			{
				if (this.trackIndex != value)
				{
					this.trackIndex = value;
					this.OnPropertyChanged(() => this.VisibleTrackIndex);
				}
			}
		}

		public double TrackPosition
		{
			get { return this.trackPosition; }
			set
			{
				if (Math.Abs(this.trackPosition - value) > 0.001)
				{
					// Out-of-range values are discarded, but the change notification below is
					// still raised, so bindings read back the unchanged value.
					if (value <= this.MaxTrackPosition && value >= this.MinTrackPosition)
					{
						this.trackPosition = value;
						var resultSnapped = Convert.ToInt16(this.TrackPosition * 100.0) / 50;
						resultSnapped = ((resultSnapped % 2 == 0) ? resultSnapped * 50 : (resultSnapped + 1) * 50) / 100;

						if (this.BaseTrackPosition != resultSnapped)
						{
							var oldTrackPosition = this.baseTrackPosition;
							this.baseTrackPosition = (byte)resultSnapped;
							this.UpdateYcItemsBasePosition(oldTrackPosition);
							this.OnPropertyChanged(() => this.BaseTrackPosition);
						}
					}
					this.OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Returns trackIndex while no YLR is active and ylrTrackIndex otherwise. For this reason,
		/// each of the three inputs raises a change for this property.
		/// </summary>
		public byte VisibleTrackIndex => (this.activeYlr == Ylr.Disable)
			? this.trackIndex : this.ylrTrackIndex;

		public YcSlotViewModel YcSlotA => this.slots[0];

		public YcSlotViewModel YcSlotB => this.slots[1];

		public YcSlotViewModel YcSlotC => this.slots[2];

		public YcSlotViewModel YcSlotD => this.slots[3];

		public byte YlrTrackIndex
		{
			get { return this.ylrTrackIndex; }
			set
			{
				if (this.ylrTrackIndex != value)
				{
					this.ylrTrackIndex = value;
					this.OnPropertyChanged(() => this.VisibleTrackIndex);
				}
			}
		}

		private byte MinTrackPosition { get; set; } = DefaultMinTrackPosition;

		#endregion [ ---------- Properties ---------- ]

		#region [ ---------- Methods ---------- ]

		private void ConfigurationDataViewModelOnConfigurationChanged(object sender, EventArgs<ConfigurationProperties> e)
		{
			if (e.Argument == ConfigurationProperties.UseClamp)
			{
				this.OnPropertyChanged(() => this.CanMovePosition);
			}
		}

		public void Cleanup()
		{
			this.slots.Clear();
			this.ParentViewModel.ParentViewModel.ParentViewModel.PatternCollectionViewModel.ConfigurationDataViewModel
				.ConfigurationChanged -= this.ConfigurationDataViewModelOnConfigurationChanged;
		}

		/// <summary>
		/// Positions are 1-based: 1 to 4 map to slots A to D, and any other value is ignored.
		/// </summary>
		public void SetYcSlot(int position, YcSlotViewModel slot)
		{
			switch (position)
			{
				case 1:
					this.slots[0] = slot;
					break;

				case 2:
					this.slots[1] = slot;
					break;

				case 3:
					this.slots[2] = slot;
					break;

				case 4:
					this.slots[3] = slot;
					break;
			}
		}

		/// <summary>
		/// Derives the base position by searching the translation table for the key whose entry at
		/// the slot's index equals that slot's SenBasePosition. Slot A is used unless it is unused
		/// while another slot is used. In that case the first used slot among B, C and D is used.
		/// If no row matches, First throws.
		/// </summary>
		public void UpdateBasePositionOnTrack()
		{
			if (this.YcSlotA.YcUsage.Usage == YcUsageState.NotUsed)
			{
				if (this.Slots.Any(x => x.YcUsage.Usage != YcUsageState.NotUsed))
				{
					if (this.YcSlotB.YcUsage.Usage != YcUsageState.NotUsed)
					{
						this.BaseTrackPosition = this.BasePositionTranslationTable.First(x => x.Value[1] == this.YcSlotB.SenBasePosition).Key;
					}
					else if (this.YcSlotC.YcUsage.Usage != YcUsageState.NotUsed)
					{
						this.BaseTrackPosition = this.BasePositionTranslationTable.First(x => x.Value[2] == this.YcSlotC.SenBasePosition).Key;
					}
					else if (this.YcSlotD.YcUsage.Usage != YcUsageState.NotUsed)
					{
						this.BaseTrackPosition = this.BasePositionTranslationTable.First(x => x.Value[3] == this.YcSlotD.SenBasePosition).Key;
					}
					this.UpdateBasePositionMoveRange();
					return;
				}
			}

			if (this.YcSlotA != null)
			{
				this.BaseTrackPosition = this.BasePositionTranslationTable.First(x => x.Value[0] == this.YcSlotA.SenBasePosition).Key;
				this.UpdateBasePositionMoveRange();
			}
		}

		/// <summary>
		/// A track can only be dropped onto an empty track that is a different track, while YLR is
		/// active, and only when the source track uses at least one slot.
		/// </summary>
		internal bool CanReceiveItem(YcTrackViewModel track, DragUnit unitToDrop)
		{
			if (this == track)
			{
				return false;
			}
			if (this.ActiveYlr == Ylr.Disable)
			{
				return false;
			}
			return unitToDrop == DragUnit.Track && this.YcSlotA.YcUsageSen1.Usage == YcUsageState.NotUsed &&
				   this.YcSlotB.YcUsageSen1.Usage == YcUsageState.NotUsed &&
				   this.YcSlotC.YcUsageSen1.Usage == YcUsageState.NotUsed &&
				   this.YcSlotD.YcUsageSen1.Usage == YcUsageState.NotUsed &&
						 (track.YcSlotA.YcUsageSen1.Usage != YcUsageState.NotUsed ||
						  track.YcSlotB.YcUsageSen1.Usage != YcUsageState.NotUsed ||
						  track.YcSlotC.YcUsageSen1.Usage != YcUsageState.NotUsed ||
						  track.YcSlotD.YcUsageSen1.Usage != YcUsageState.NotUsed);
		}

		/// <summary>
		/// Extends the range outward from the base one step at a time until a referenced slot
		/// blocks the way. For example, with base 2, the Max loop checks slot B and then A, while
		/// the Min loop checks slot C and then D. Every slot must be non-null.
		/// </summary>
		private void UpdateBasePositionMoveRange()
		{
			this.MaxTrackPosition = this.BaseTrackPosition;
			while (this.MaxTrackPosition != 4)
			{
				if (((ITableItemRefBaseViewModel)this.slots[(byte)(DefaultMaxTrackPosition - this.MaxTrackPosition - 1)]
					.SenYc)
					.IsReferenced)
				{
					break;
				}
				this.MaxTrackPosition += 1;
			}
			this.MinTrackPosition = this.BaseTrackPosition;
			while (this.MinTrackPosition != 0)
			{
				if (((ITableItemRefBaseViewModel)this.slots[(byte)(DefaultMaxTrackPosition - this.MinTrackPosition)]
					.SenYc)
					.IsReferenced)
				{
					break;
				}
				this.MinTrackPosition -= 1;
			}
		}

		private void UpdateYcItemsBasePosition(byte oldTrackPosition)
		{
			// All four slot writes and the parent notification happen inside one
			// ChangeYcBasePosition transaction. Each table row must hold at least four entries,
			// indexed 0 to 3 for slots A to D.
			using (TransactionUnit transactionUnit = new TransactionUnit(TransactionId.ChangeYcBasePosition, true, default(Guid)))
			{
				var targetTrackPos = this.BaseTrackPosition;
				this.YcSlotA.SenBasePosition = this.BasePositionTranslationTable[targetTrackPos][0];
				this.YcSlotB.SenBasePosition = this.BasePositionTranslationTable[targetTrackPos][1];
				this.YcSlotC.SenBasePosition = this.BasePositionTranslationTable[targetTrackPos][2];
				this.YcSlotD.SenBasePosition = this.BasePositionTranslationTable[targetTrackPos][3];
				this.ParentViewModel.ParentViewModel.ParentViewModel.OnTrackBasePositionChanged(this, oldTrackPosition);
			}
			// The range is recomputed after the transaction is disposed, using the new base.
			this.UpdateBasePositionMoveRange();
		}

		/// <summary>
		/// Unlike the IsLeftLocked setter, this does not call TrackLockChanged, and it raises the
		/// notification even when the value is unchanged.
		/// </summary>
		public void SetLeftLocked(bool value)
		{
			this.isLeftLocked = value;
			this.OnPropertyChanged(() => IsLeftLocked);
		}

		public void SetRightLocked(bool value)
		{
			this.isRightLocked = value;
			this.OnPropertyChanged(() => IsRightLocked);
		}

		#endregion [ ---------- Methods ---------- ]
	}
}
