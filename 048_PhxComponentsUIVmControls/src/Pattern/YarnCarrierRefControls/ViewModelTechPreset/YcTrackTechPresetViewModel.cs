using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModelTechPreset
{
    /// <summary>
    /// Wraps the technic track preset's datastructures for the user interface
    /// </summary>
    public class YcTrackTechPresetViewModel : BindingBase, ICleanup
    {
        /// <summary>
        /// The track range 0 to 4 matches the four slots. UpdateBasePositionMoveRange maps a
        /// position p to slot index 4 - p - 1 (upper side) or 4 - p (lower side).
        /// </summary>
        private const byte DefaultMinTrackPosition = 0;
        private const byte DefaultMaxTrackPosition = 4;
        private Ylr activeYlr;

        private bool doSnappedToTick;
        private byte trackIndex;
        private byte ylrTrackIndex;
        /// <summary>
        /// Both values start at the middle position 2. This keeps the base position and the dragged
        /// position consistent before any slot is assigned.
        /// </summary>
        private byte baseTrackPosition = 2;
        private double trackPosition = 2;

        private readonly Dictionary<byte, YcSlotTechPresetViewModel> slots = new();

        private byte MaxTrackPosition { get; set; } = DefaultMaxTrackPosition;


        /// <summary>
        /// Initializes a new instance of the <see cref="YcTrackTechPresetViewModel"/> class.
        /// </summary>
        /// <param name="parentViewModel">The parent view model of the track - should be a track data view model.</param>
        public YcTrackTechPresetViewModel(YcRailTechPresetViewModel parentViewModel)
        {
            // Slots 0 to 3 are preset to null so the indexers and SetYcSlot always find the key.
            // Reading a slot's usage before SetYcSlot has filled it therefore dereferences null.
            ParentViewModel = parentViewModel;

            //Initialize empty slot dictionary
            slots.Add(0, null);
            slots.Add(1, null);
            slots.Add(2, null);
            slots.Add(3, null);
        }

        /// <summary>
        /// Gets  the active YLR to determine the YLR's track number
        /// </summary>
        /// <value>
        /// The active YLR.
        /// </value>
        public Ylr ActiveYlr
        {
            get => activeYlr;
            set
            {
                if (activeYlr != value)
                {
                    activeYlr = value;
                    // VisibleTrackIndex depends on the active YLR, so the view is told to re-read
                    // it whenever the YLR changes.
                    OnPropertyChanged(() => VisibleTrackIndex);
                }
            }
        }

        /// <summary>
        /// The translation table belongs to the grandparent view model. Each key is a base track
        /// position, and each value lists the base position expected for slots A to D at that track
        /// position.
        /// </summary>
        public Dictionary<byte, List<BasePosition>> BasePositionTranslationTable => ParentViewModel.ParentViewModel.BasePositionTranslationTable;

        /// <summary>
        /// Gets or sets the base track position.
        /// </summary>
        /// <value>
        /// The base track position.
        /// </value>
        public byte BaseTrackPosition
        {
            get => baseTrackPosition;
            set
            {
                if (baseTrackPosition != value)
                {
                    this.baseTrackPosition = value;
                    // Setting the base position also moves the dragged position onto it. The move
                    // range is measured from the new base first, because TrackPosition rejects
                    // values outside the min and max.
                    this.UpdateBasePositionMoveRange();
                    this.TrackPosition = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can drag track.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can drag track; otherwise, <c>false</c>.
        /// </value>
        public bool CanDragTrack
        {
            get
            {
                // A track can be dragged only when at least one of its four slots is used on SEN
                // 1.
                return YcSlotA.YcUsageSen1.Usage != YcUsageState.NotUsed ||
                       YcSlotB.YcUsageSen1.Usage != YcUsageState.NotUsed ||
                       YcSlotC.YcUsageSen1.Usage != YcUsageState.NotUsed ||
                       YcSlotD.YcUsageSen1.Usage != YcUsageState.NotUsed;
            }
        }

        /// <summary>
        /// Sets if the track should snapped to tick.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [do snapped to tick]; otherwise, <c>false</c>.
        /// </value>
        public bool DoSnappedToTick
        {
            set
            {
                // Snapping happens only when the flag turns on. Setting it to true again does
                // nothing.
                if (doSnappedToTick != value)
                {
                    doSnappedToTick = value;
                    if (doSnappedToTick)
                    {
                        // This rounds to the nearest whole position, with halves going up. For
                        // example, 2.3 gives 230 / 50 = 4 (even), so 200 / 100 = 2. And 2.6 gives
                        // 5 (odd), so 300 / 100 = 3.
                        int pos = Convert.ToInt16(this.TrackPosition * 100) / 50;
                        pos = ((pos % 2) == 0) ? pos * 50 : (pos + 1) * 50;
                        pos = pos / 100;

                        if (BaseTrackPosition != pos)
                        {
                            // The field is written directly rather than through BaseTrackPosition,
                            // so TrackPosition itself is not reset to the snapped value here.
                            baseTrackPosition = (byte)pos;
                            OnPropertyChanged(() => BaseTrackPosition);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the parent view model of the track - should be a track data view model.
        /// </summary>
        public YcRailTechPresetViewModel ParentViewModel { get; }

        /// <summary>
        /// Gets the view models of all slots
        /// </summary>
        public IEnumerable<YcSlotTechPresetViewModel> Slots => slots.Values.ToList();

        /// <summary>
        /// Gets or sets the track index.
        /// </summary>
        public byte TrackIndex
        {
            get => trackIndex;
            set
            {
                if (trackIndex != value)
                {
                    trackIndex = value;
                    OnPropertyChanged(() => VisibleTrackIndex);
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the track position.
        /// </summary>
        /// <value>
        /// The track position.
        /// </value>
        public double TrackPosition
        {
            get => trackPosition;
            set
            {
                // The 0.001 tolerance stops tiny floating point jitter from a drag from raising
                // change notifications.
                if (Math.Abs(trackPosition - value) > 0.001)
                {
                    //Bypass default track min and max positions
                    if (value <= this.MaxTrackPosition && value >= this.MinTrackPosition)
                    {
                        trackPosition = value;
                        // This uses the same rounding as DoSnappedToTick, so the base position
                        // follows the dragged position to the nearest step.
                        int pos = Convert.ToInt16(this.TrackPosition * 100) / 50;
                        pos = ((pos % 2) == 0) ? pos * 50 : (pos + 1) * 50;
                        pos = pos / 100;

                        if (BaseTrackPosition != pos)
                        {
                            this.baseTrackPosition = (byte)pos;
                            OnPropertyChanged(() => BaseTrackPosition);
                        }
                    }
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the index of the visible track.
        /// </summary>
        /// <value>
        /// The index of the visible track.
        /// </value>
        public byte VisibleTrackIndex
        {
            get
            {
                // Without an active YLR, the plain track index is shown. Otherwise the
                // YLR-specific index is shown.
                if (false) // other version: activeYlr == Ylr.None (no such Ylr here)
                {
                    return trackIndex;
                }

                return ylrTrackIndex;
            }
        }

        /// <summary>
        /// Gets the YC slot a.
        /// </summary>
        public YcSlotTechPresetViewModel YcSlotA => slots[0];

        /// <summary>
        /// Gets the YC slot b.
        /// </summary>
        public YcSlotTechPresetViewModel YcSlotB => slots[1];

        /// <summary>
        /// Gets the YC slot c.
        /// </summary>
        public YcSlotTechPresetViewModel YcSlotC => slots[2];

        /// <summary>
        /// Gets the YC slot d.
        /// </summary>
        public YcSlotTechPresetViewModel YcSlotD => slots[3];

        /// <summary>
        /// Gets or sets the YLR track index.
        /// </summary>
        public byte YlrTrackIndex
        {
            get => ylrTrackIndex;
            set
            {
                if (ylrTrackIndex != value)
                {
                    ylrTrackIndex = value;
                    OnPropertyChanged(() => VisibleTrackIndex);
                }
            }
        }

        private byte MinTrackPosition { get; set; } = DefaultMinTrackPosition;

        /// <summary>
        /// Perform cleanup action.
        /// </summary>
        public void Cleanup()
        {
            slots.Clear();
        }

        /// <summary>
        /// Sets the yc slot.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="slot">The slot.</param>
        public void SetYcSlot(int position, YcSlotTechPresetViewModel slot)
        {
            // Positions are 1-based, while slot keys are 0-based. Any position outside 1 to 4 is
            // ignored.
            switch (position)
            {
                case 1:
                    slots[0] = slot;
                    break;
                case 2:
                    slots[1] = slot;
                    break;
                case 3:
                    slots[2] = slot;
                    break;
                case 4:
                    slots[3] = slot;
                    break;
            }
        }

        /// <summary>
        /// Updates the base position on track.
        /// </summary>
        public void UpdateBasePositionOnTrack()
        {
            // If slot A is unused, the base position comes from the first used slot among B, C and
            // D. The value is looked up in that slot's column of the translation table.
            if (YcSlotA.YcUsage.Usage == YcUsageState.NotUsed)
            {
                if (Slots.Any(x => x.YcUsage.Usage != YcUsageState.NotUsed))
                {
                    if (YcSlotB.YcUsage.Usage != YcUsageState.NotUsed)
                    {
                        // First throws if no table entry matches the slot's base position, so the
                        // table must cover every position a slot can report.
                        this.BaseTrackPosition = BasePositionTranslationTable
                            .First(x => x.Value[1] == YcSlotB.SenBasePosition)
                            .Key;
                    }
                    else if (YcSlotC.YcUsage.Usage != YcUsageState.NotUsed)
                    {
                        this.BaseTrackPosition = BasePositionTranslationTable
                            .First(x => x.Value[2] == YcSlotC.SenBasePosition)
                            .Key;
                    }
                    else if (YcSlotD.YcUsage.Usage != YcUsageState.NotUsed)
                    {
                        this.BaseTrackPosition = BasePositionTranslationTable
                            .First(x => x.Value[3] == YcSlotD.SenBasePosition)
                            .Key;
                    }
                    // After a base position is chosen, the move range has to be recomputed because
                    // it is measured from that base.
                    this.UpdateBasePositionMoveRange();
                    return;
                }
            }

            // This is reached when slot A is used or when no slot is used at all. In both cases
            // slot A's column decides the base position.
            if (YcSlotA != null)
            {
                this.BaseTrackPosition = BasePositionTranslationTable
                    .First(x => x.Value[0] == YcSlotA.SenBasePosition)
                    .Key;
                this.UpdateBasePositionMoveRange();
            }
        }

        /// <summary>
        /// Determines whether this track can receive item.
        /// </summary>
        /// <param name="track">The track.</param>
        /// <param name="unitToDrop">The unit to drop.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can receive] the specified track; otherwise, <c>false</c>.
        /// </returns>
        internal bool CanReceiveItem(YcTrackTechPresetViewModel track, DragUnit unitToDrop)
        {
            // A track never accepts a drop of itself.
            if (this == track)
            {
                return false;
            }

            if (unitToDrop == DragUnit.Track)
            {
                // A track can be dropped only onto a track whose four slots are all unused on SEN
                // 1. The dragged track must have at least one used slot.
                return this.YcSlotA.YcUsageSen1.Usage == YcUsageState.NotUsed
                       && this.YcSlotB.YcUsageSen1.Usage == YcUsageState.NotUsed
                       && this.YcSlotC.YcUsageSen1.Usage == YcUsageState.NotUsed
                       && this.YcSlotD.YcUsageSen1.Usage == YcUsageState.NotUsed
                       && (track.YcSlotA.YcUsageSen1.Usage != YcUsageState.NotUsed
                           || track.YcSlotB.YcUsageSen1.Usage != YcUsageState.NotUsed
                           || track.YcSlotC.YcUsageSen1.Usage != YcUsageState.NotUsed
                           || track.YcSlotD.YcUsageSen1.Usage != YcUsageState.NotUsed);
            }

            return false;
        }

        /// <summary>
        /// This widens the move range from the base position outward until the next step would
        /// cover a slot whose SEN yarn carrier is referenced. For example, with base 2, the upper
        /// side checks slot 1 and then slot 0. The lower side checks slot 2 and then slot 3.
        /// </summary>
        private void UpdateBasePositionMoveRange()
        {
            this.MaxTrackPosition = this.BaseTrackPosition;
            while (this.MaxTrackPosition != DefaultMaxTrackPosition)
            {
                if (this.slots[(byte)(DefaultMaxTrackPosition - this.MaxTrackPosition - 1)].SenYc.IsReferenced)
                {
                    break;
                }
                this.MaxTrackPosition++;
            }

            this.MinTrackPosition = this.BaseTrackPosition;
            while (this.MinTrackPosition != DefaultMinTrackPosition)
            {
                if (this.slots[(byte)(DefaultMaxTrackPosition - this.MinTrackPosition)].SenYc.IsReferenced)
                {
                    break;
                }
                this.MinTrackPosition--;
            }
        }
    }
}
