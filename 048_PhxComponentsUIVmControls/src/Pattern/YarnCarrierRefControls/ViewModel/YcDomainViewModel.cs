using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModel
{
    /// <summary>
    /// The yarn carrier park of the yarn carrier definition: a slot per yarn carrier (keys 65 to 128,
    /// four per track), sorted onto 16 tracks on 8 rails, as the technic preset domain builds it; the
    /// selection, display mode, active sen and Ylr side of its slots and tracks.
    /// </summary>
    public class YcDomainViewModel : BindingBase, ICleanup
    {
        private const int SlotCountInTrack = 4;
        private const int TrackCount = 16;

        private readonly List<YcRailViewModel> rails = new List<YcRailViewModel>();
        private SenUsage activeSen;
        private Ylr activeYlr = Ylr.Disable;
        private byte visibleRails;
        private DisplayMode ycParkDisplayMode;
        private bool isSlotColorVisible = true;
        private bool isTechnicColorVisible;
        private bool isFournisseurGroupVisible;
        private bool isYarnMeasureWheelVisible;

        public YcDomainViewModel(YarnCarriersDataViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            YcSlotViewModelCollection = new Collection<YcSlotViewModel>();
            // Each key 0..4 of a track position names the base positions of its four slots, one
            // step further right per key.
            BasePositionTranslationTable = new Dictionary<byte, List<BasePosition>>
            {
                { 0, new List<BasePosition> { BasePosition.B03, BasePosition.B04, BasePosition.B05, BasePosition.B06 } },
                { 1, new List<BasePosition> { BasePosition.B04, BasePosition.B05, BasePosition.B06, BasePosition.B07 } },
                { 2, new List<BasePosition> { BasePosition.B05, BasePosition.B06, BasePosition.B07, BasePosition.B08 } },
                { 3, new List<BasePosition> { BasePosition.B06, BasePosition.B07, BasePosition.B08, BasePosition.B09 } },
                { 4, new List<BasePosition> { BasePosition.B07, BasePosition.B08, BasePosition.B09, BasePosition.B10 } }
            };
            ClearSelectionCommand = new ActionCommand(DeselectAll);
            isTechnicColorVisible = parentViewModel.IsTechnicColorVisible;

            foreach (var entry in ParentViewModel.TableYcViewModel.Items.Where(
                         entry => ((ITableItemRefBaseViewModel)entry).Key.GetTableColorType() == TableColorTypes.YarnCarrierColor))
            {
                YcSlotViewModelCollection.Add(new YcSlotViewModel(ParentViewModel, entry));
            }

            for (int railIndex = 0; railIndex < TrackCount / 2; railIndex++)
            {
                rails.Add(new YcRailViewModel(this));
            }

            SortSlotsToRails();
            // Two tracks per rail.
            VisibleRails = (byte)(ParentViewModel.MachineDataViewModel.MachineTrackYcConfigViewModel.TrackCount / 2);
        }

        /// <summary>
        /// Raised when the pictures of the sen knitting areas must be drawn again.
        /// </summary>
        public event EventHandler UpdateSenPictureEvent;

        [NotNull]
        public YarnCarriersDataViewModel ParentViewModel { get; }

        [NotNull]
        public Collection<YcSlotViewModel> YcSlotViewModelCollection { get; }

        public Dictionary<byte, List<BasePosition>> BasePositionTranslationTable { get; }

        public ActionCommand ClearSelectionCommand { get; }

        /// <summary>
        /// The first VisibleRails rails, highest first.
        /// </summary>
        public IEnumerable<YcRailViewModel> Rails => rails.Take(VisibleRails).Reverse();

        public byte VisibleRails
        {
            get => visibleRails;
            set
            {
                if (visibleRails != value)
                {
                    visibleRails = value;
                    OnPropertyChanged(() => Rails);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Tracks are moved as a whole only in the tandem Ylr display, where each track belongs to a
        /// Ylr side (a track accepts no dropped track while no Ylr is active).
        /// </summary>
        public bool CanDragDropTracks => YcParkDisplayMode == DisplayMode.Ylr || YcParkDisplayMode == DisplayMode.RightYlr;

        public Ylr ActiveYlr
        {
            get => activeYlr;
            set
            {
                if (activeYlr != value)
                {
                    activeYlr = value;
                    AllTracks.ForEach(track => track.ActiveYlr = activeYlr);
                    OnAutoPropertyChanged();
                }
            }
        }

        public SenUsage ActiveSen
        {
            get => activeSen;
            set
            {
                if (activeSen != value)
                {
                    activeSen = value;
                    YcSlotViewModelCollection.ForEach(slot => slot.ActiveSen = activeSen);
                    // The base position of a track depends on the shown sen.
                    AllTracks.ForEach(track => track.UpdateBasePositionOnTrack());
                    OnAutoPropertyChanged();
                }
            }
        }

        public DisplayMode YcParkDisplayMode
        {
            get => ycParkDisplayMode;
            set
            {
                if (ycParkDisplayMode != value)
                {
                    ycParkDisplayMode = value;
                    foreach (YcSlotViewModel slot in YcSlotViewModelCollection)
                    {
                        slot.ResetSlotBehavior();
                        if (ycParkDisplayMode == DisplayMode.TechnicYarnPreset)
                        {
                            slot.SlotBehavior = SlotBehavior.TechnicOnly;
                        }
                    }

                    OnPropertyChanged(() => CanDragDropTracks);
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsSlotColorVisible
        {
            get => isSlotColorVisible;
            set
            {
                if (isSlotColorVisible != value)
                {
                    isSlotColorVisible = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsTechnicColorVisible
        {
            get => isTechnicColorVisible;
            set
            {
                if (isTechnicColorVisible != value)
                {
                    isTechnicColorVisible = value;
                    YcSlotViewModelCollection.ForEach(slot => slot.IsTechnicColorVisible = value);
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsFournisseurGroupVisible
        {
            get => isFournisseurGroupVisible;
            set
            {
                if (isFournisseurGroupVisible != value)
                {
                    isFournisseurGroupVisible = value;
                    YcSlotViewModelCollection.ForEach(slot => slot.IsFournisseurGroupVisible = value);
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsYarnMeasureWheelVisible
        {
            get => isYarnMeasureWheelVisible;
            set
            {
                if (isYarnMeasureWheelVisible != value)
                {
                    isYarnMeasureWheelVisible = value;
                    YcSlotViewModelCollection.ForEach(slot => slot.IsYarnMeasureWheelVisible = value);
                    OnAutoPropertyChanged();
                }
            }
        }

        private IEnumerable<YcTrackViewModel> AllTracks => rails.SelectMany(rail => rail.Tracks).Where(track => track != null).ToList();

        /// <summary>
        /// Sets the active Ylr side and orders the tracks onto the rails by that side's track
        /// numbers, two per rail from the last one.
        /// </summary>
        public void SetActiveYlr(Ylr ylr)
        {
            ActiveYlr = ylr;

            YcTrackViewModel[] trackList = Rails.SelectMany(x => x.Tracks)
                .OrderBy(x => ylr == Ylr.Right ? x.YlrTrackIndex : x.TrackIndex)
                .ToArray();

            int count = trackList.Length - 1;
            foreach (YcRailViewModel rail in Rails)
            {
                if (count < 0)
                {
                    break;
                }

                for (int i = 0; i < 2 && count >= 0; i++, count--)
                {
                    if (count % 2 != 0)
                    {
                        rail.TrackA = trackList[count];
                    }
                    else
                    {
                        rail.TrackB = trackList[count];
                    }
                }
            }
        }

        /// <summary>
        /// A slot may be dragged when it belongs to this park and the park is not showing the Ylr
        /// track arrangement, where whole tracks are moved.
        /// </summary>
        public bool CanDragSlotCheck(YcSlotViewModel slot)
        {
            return YcSlotViewModelCollection.Contains(slot) && !CanDragDropTracks;
        }

        public void SelectAll()
        {
            foreach (YcSlotViewModel slot in YcSlotViewModelCollection.Where(x => x.SlotState != SlotState.SlotNotSet))
            {
                slot.SetIsSlotSelected(true);
            }
        }

        public void DeselectAll()
        {
            RemoveSelectionExpectedKey();
            ParentViewModel.YarnCarrierPropertiesViewModel.TableItemYcViewModel = null;
        }

        /// <summary>
        /// A slot of this park was selected: it becomes the only selected slot and its carrier is
        /// shown in the properties.
        /// </summary>
        internal void OnSlotSelectionChanged(YcSlotViewModel ycSlotViewModel)
        {
            if (YcSlotViewModelCollection.Contains(ycSlotViewModel))
            {
                RemoveSelectionExpectedKey();
                ycSlotViewModel.SetIsSlotSelected(true);
                ParentViewModel.YarnCarrierPropertiesViewModel.TableItemYcViewModel = ycSlotViewModel.SenYc;
            }
        }

        internal void RemoveSelectionExpectedKey()
        {
            foreach (YcSlotViewModel slot in YcSlotViewModelCollection.Where(x => x.IsSlotSelected || x.IsTechnicSelected || x.IsYarnCarrierSelected).ToList())
            {
                slot.Unselect();
            }
        }

        internal void SetTechnicStateForYcInvalid(IEnumerable<Key16> ycKeys)
        {
            DependencyInjectionFactory.GetInstance<IApplicationService>().SinglePatternService.CheckYcDependencies(ParentViewModel.TableYcViewModel, ycKeys.ToList());
        }

        /// <summary>
        /// Works out again which of Sen2 to Sen4 is independent of Sen1: a sen is independent while
        /// a carrier keeps a rail or base position of its own for it or a track keeps a split position
        /// for it; then the slots and track positions are refreshed.
        /// </summary>
        public Task ResetSenInformation()
        {
            List<ITableItemYcViewModel> carriers = ParentViewModel.TableYcViewModel.Items.ToList();
            List<ITableItemRefYcTrack> trackRows = ParentViewModel.TableYcTrackViewModel.DataTable
                .Where(x => x.YcTrackEntryType == YcTrackEntryType.BasisTandemPosition).ToList();

            ParentViewModel.IsSen2Independent = carriers.Any(x => x.RailInSEN2 != 0 || x.BasePositionSEN2 != BasePosition.NOT_SET)
                                                || trackRows.Any(x => x.TrackSplitPositionSen2.HasValue);
            ParentViewModel.IsSen3Independent = carriers.Any(x => x.RailInSEN3 != 0 || x.BasePositionSEN3 != BasePosition.NOT_SET)
                                                || trackRows.Any(x => x.TrackSplitPositionSen3.HasValue);
            ParentViewModel.IsSen4Independent = carriers.Any(x => x.RailInSEN4 != 0 || x.BasePositionSEN4 != BasePosition.NOT_SET)
                                                || trackRows.Any(x => x.TrackSplitPositionSen4.HasValue);

            YcSlotViewModelCollection.ForEach(slot => slot.UpdateUsage());
            AllTracks.ForEach(track => track.UpdateBasePositionOnTrack());
            return Task.CompletedTask;
        }

        public void FireUpdateSenPictureEvent()
        {
            UpdateSenPictureEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Writes a track's allocation locks into its lock row of the yarn carrier track table (read
        /// by the track assignment); a row with no lock left is removed.
        /// </summary>
        internal void TrackLockChanged(YcTrackViewModel track)
        {
            ITableRefYcTrack table = ParentViewModel.TableYcTrackViewModel.DataTable;
            ITableItemRefYcTrack row = table.FirstOrDefault(x => x.YcTrackEntryType == YcTrackEntryType.TrackAllocationLock && x.Track == track.TrackIndex);

            if (!track.IsLeftLocked && !track.IsRightLocked)
            {
                if (row != null)
                {
                    table.Remove(row);
                }

                return;
            }

            if (row == null)
            {
                Key16 key = table.GetNextFreeKey();
                row = ParentViewModel.TableYcTrackViewModel.CreateItem();
                row.Key = key;
                row.Track = track.TrackIndex;
                row.YcTrackEntryType = YcTrackEntryType.TrackAllocationLock;
                table.Add(row);
            }

            row.LeftSideForAllocationLocked = track.IsLeftLocked;
            row.RightSideForAllocationLocked = track.IsRightLocked;
        }

        public void Cleanup()
        {
            YcSlotViewModelCollection.ForEach(slot => slot.Cleanup());
            rails.ForEach(rail => rail.Cleanup());
            rails.Clear();
            YcSlotViewModelCollection.Clear();
        }

        /// <summary>
        /// Puts the slots of keys 65 to 128 onto the 16 tracks, four per track (track 0: 65..68),
        /// two tracks per rail; each track takes its locks from the track table.
        /// </summary>
        private void SortSlotsToRails()
        {
            if (!YcSlotViewModelCollection.Any())
            {
                return;
            }

            ITableRefYcTrack trackTable = ParentViewModel.TableYcTrackViewModel.DataTable;
            for (ushort trackIndex = 0; trackIndex < TrackCount; trackIndex++)
            {
                ushort key1 = (ushort)(65 + trackIndex * SlotCountInTrack);
                ushort key2 = (ushort)(key1 + SlotCountInTrack - 1);
                YcRailViewModel rail = rails[trackIndex / 2];
                YcTrackViewModel track = trackIndex % 2 == 0 ? rail.TrackB : rail.TrackA;
                for (ushort ycKey = key1; ycKey <= key2; ycKey++)
                {
                    YcSlotViewModel slot = YcSlotViewModelCollection.First(x => ((ITableItemRefBaseViewModel)x.SenYc).Key.Equals(ycKey));
                    track.SetYcSlot(ycKey - key1 + 1, slot);
                }

                // Track numbers start at 1; a Ylr side numbers its tracks the same way until a track is
                // moved to the other side.
                track.TrackIndex = (byte)(trackIndex + 1);
                track.YlrTrackIndex = track.TrackIndex;
                ITableItemRefYcTrack lockRow = trackTable.FirstOrDefault(x => x.YcTrackEntryType == YcTrackEntryType.TrackAllocationLock && x.Track == track.TrackIndex);
                track.SetLeftLocked(lockRow?.LeftSideForAllocationLocked ?? false);
                track.SetRightLocked(lockRow?.RightSideForAllocationLocked ?? false);
                track.UpdateBasePositionOnTrack();
            }
        }
    }
}
