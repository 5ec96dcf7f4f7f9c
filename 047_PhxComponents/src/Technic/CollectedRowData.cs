/*
 * Tracks, row by row, the yarn feeding settings in force for each track and each yarn carrier.
 * Initialize must run first: it reads the Ydi and Yci tables into caches keyed by table key, sizes
 * the current arrays from the machine's track configuration and resets them to defaults. Update
 * then lays the values named by one row's keys over the current ones, so a value carries forward
 * until a later row replaces it. Recalculate rebuilds the state for a row by resetting and
 * replaying every earlier row in order. SaveState and RestoreState keep snapshots of the current
 * arrays under an integer index.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic;

public class CollectedRowData : ICollectedRowData
{
    /// <summary>
    /// Fixed stride of the cache numbering: carrier numbers in yciCache are 1 + carrier + track *
    /// 4, whatever the configured carrier count per track.
    /// </summary>
    private const ushort MaxYcPerTrack = 4;

    /// <summary>
    /// Position pair for one track, stored per table key and indexed by 1-based track number.
    /// </summary>
    private class YdCacheValue
    {
        public ushort LeftDeziNic;
        public ushort RightDeziNic;
    }

    /// <summary>
    /// Correction values for one carrier, indexed by the strided carrier number built from
    /// MaxYcPerTrack.
    /// </summary>
    private class YcCacheValue
    {
        public short Ka;
        public short Kb;
        public short KIa;
        public short KIb;
        public short InsertPositionOffset;
        public bool BorderTrackingDisabled;
    }


    /// <summary>
    /// For each key, slot 0 stays null and slots 1 to trackCount hold the tracks.
    /// </summary>
    private readonly Dictionary<Key16, YdCacheValue[]> ydiCache = new();
    /// <summary>
    /// For each key the length is 4 * trackCount + 1, so with 2 carriers per track, slots 3 and 4
    /// of the first track are never filled and stay null.
    /// </summary>
    private readonly Dictionary<Key16, YcCacheValue[]> yciCache = new();


    /// <summary>
    /// Indexed by 1-based track; slot 0 is never written by these methods.
    /// </summary>
    private CollectedYD[] currentYd;
    /// <summary>
    /// Dense indexing, track * maxYarnCarrierOnTrack + carrier, the same scheme that
    /// CalculateYcIndex returns.
    /// </summary>
    private CollectedYC[] currentYc;

    private IStateDataBase stateData;
    private ITableRefYdi tableYdi;
    private ITableRefYci tableYci;
    private int trackCount;
    private int maxYarnCarrierOnTrack;
    private int yarnCarrierCount;
    private ISinglePatternData singlePattern;

    /// <summary>
    /// Snapshots keyed by a caller-chosen index; SaveState and the release methods keep both
    /// dictionaries in step.
    /// </summary>
    private Dictionary<int, CollectedYD[]> storedYd;
    private Dictionary<int, CollectedYC[]> storedYc;

    public void Initialize(IStateDataBase stateDataBase, ISinglePatternData singlePatternData)
    {
        this.stateData = stateDataBase;
        this.singlePattern = singlePatternData;
        var machineData = this.stateData.FindMachineData();
        this.tableYci = this.stateData.PatternProject.TableYci;
        this.tableYdi = this.stateData.PatternProject.TableYdi;
        this.trackCount = machineData.Attrib.TrackYcConfig.TrackCount;
        this.maxYarnCarrierOnTrack = machineData.Attrib.TrackYcConfig.YcCountPerTrack;
        this.yarnCarrierCount = this.maxYarnCarrierOnTrack * this.trackCount;
        this.currentYd = new CollectedYD[this.trackCount + 1];
        this.currentYc = new CollectedYC[this.yarnCarrierCount];
        this.storedYc = new Dictionary<int, CollectedYC[]>();
        this.storedYd = new Dictionary<int, CollectedYD[]>();

        // Cache entries are only created when absent or grown when too short, and only
        // overwritten where the table has a value. Values from an earlier Initialize can
        // therefore remain, and a missing position stays 0.
        foreach(ITableItemRefYdi ydItem in this.tableYdi)
        {
            // Array.Resize creates a new array from a null reference and keeps existing entries
            // when it grows a short one, so earlier cache values survive the growth.
            if (!this.ydiCache.TryGetValue(ydItem.Key, out var ydArr) || ydArr.Length < this.trackCount + 1)
            {
                Array.Resize(ref ydArr, this.trackCount + 1);
                this.ydiCache[ydItem.Key] = ydArr;
            }

            for (byte tc = 1; tc <= this.trackCount; tc++)
            {
                if (this.ydiCache[ydItem.Key][tc] == null)
                    this.ydiCache[ydItem.Key][tc] = new YdCacheValue();

                var leftPos = ydItem.GetPositionLeft(singlePatternData, tc);
                var rightPos = ydItem.GetPositionRight(singlePatternData, tc);
                if (leftPos.HasValue)
                    this.ydiCache[ydItem.Key][tc].LeftDeziNic = (ushort)(leftPos.Value);

                if (rightPos.HasValue)
                    this.ydiCache[ydItem.Key][tc].RightDeziNic = rightPos.Value;
            }
        }

        foreach(ITableItemRefYci yci in this.tableYci)
        {
            if (!this.yciCache.TryGetValue(yci.Key, out var ycArr) || ycArr.Length < (ushort)(MaxYcPerTrack * this.trackCount) + 1)
            {
                Array.Resize(ref ycArr, (ushort)(MaxYcPerTrack * this.trackCount) + 1);
                this.yciCache[yci.Key] = ycArr;
            }

            for (var tc = 0; tc < trackCount; tc++)
            {
                for (var ycPt = 0; ycPt < this.maxYarnCarrierOnTrack; ycPt++)
                {
                    // With 2 carriers per track, track index 1 and carrier 0 give number 0 + 4 + 1
                    // = 5.
                    byte ycNumber = (byte)(ycPt + (tc * MaxYcPerTrack) + 1);
                    if (this.yciCache[yci.Key][ycNumber] == null)
                        this.yciCache[yci.Key][ycNumber] = new YcCacheValue();

                    var ka = yci.GetCorrectionValueLeft(singlePatternData, ycNumber);
                    if (ka.HasValue)
                        this.yciCache[yci.Key][ycNumber].Ka = ka.Value;

                    var kb = yci.GetCorrectionValueRight(singlePatternData, ycNumber);
                    if (kb.HasValue)
                        this.yciCache[yci.Key][ycNumber].Kb = kb.Value;

                    var kia = yci.GetIntarsiaCorrectionValueLeft(singlePatternData, ycNumber);
                    if (kia.HasValue)
                        this.yciCache[yci.Key][ycNumber].KIa = kia.Value;

                    var kib = yci.GetIntarsiaCorrectionValueRight(singlePatternData, ycNumber);
                    if (kib.HasValue)
                        this.yciCache[yci.Key][ycNumber].KIb = kib.Value;

                    var insPos = yci.GetEngagingWidth(singlePatternData, ycNumber);
                    if (insPos.HasValue)
                        this.yciCache[yci.Key][ycNumber].InsertPositionOffset = insPos.Value;

                    // Unlike the other fields, this flag is written on every pass, with no
                    // HasValue check.
                    this.yciCache[yci.Key][ycNumber].BorderTrackingDisabled = yci.GetIsAutomaticAdjust(singlePatternData, ycNumber);
                }
            }
        }

        // Leaves the current arrays at their defaults, so Update can be applied from the first
        // row.
        this.Reset();
    }

    /// <summary>
    /// A row without a key, a key missing from the cache, or a null slot leaves the earlier value
    /// in place.
    /// </summary>
    public void Update(IRowData rowData)
    {
        var ydiData = rowData.GetOrDefault<IControlDataYdi>(ControlDataKind.Ydi);
        var yciData = rowData.GetOrDefault<IControlDataYci>(ControlDataKind.Yci);

        if (ydiData.Key != null)
        {
            var key = ydiData.Key.Value;
            for (int tc = 1; tc <= this.trackCount; tc++)
            {
                YdCacheValue val = null;
                if (ydiCache.ContainsKey(key))
                    val = ydiCache[key][tc];

                if (val != null)
                {
                    this.currentYd[tc].LeftDeziNic = val.LeftDeziNic;
                    this.currentYd[tc].RightDeziNic = val.RightDeziNic;
                }
            }
        }

        if (yciData.Key != null)
        {
            var key = yciData.Key.Value;
            for (int tc = 0; tc < trackCount; tc++)
            {
                for (int ycPt = 0; ycPt < this.maxYarnCarrierOnTrack; ycPt++)
                {
                    // With 2 carriers per track, track index 1 and carrier 1 read cache number 6
                    // but write dense index 3.
                    ushort ycNumber = (ushort)(ycPt + (tc * MaxYcPerTrack) + 1);

                    YcCacheValue val = null;
                    if (yciCache.ContainsKey(key))
                        val = yciCache[key][ycNumber];

                    // caution: index isn't necessarily the same as yc.Index!
                    int index = this.maxYarnCarrierOnTrack * tc + ycPt;
                    if (val != null)
                    {
                        this.currentYc[index].Ka = val.Ka;
                        this.currentYc[index].Kb = val.Kb;
                        this.currentYc[index].KIa = val.KIa;
                        this.currentYc[index].KIb = val.KIb;
                        this.currentYc[index].InsertPositionOffset = val.InsertPositionOffset;
                        this.currentYc[index].BorderTrackingDisabled = val.BorderTrackingDisabled;
                    }
                }
            }
        }
    }

    /// <summary>
    /// knitRow is exclusive, so the state reflects rows 0 to knitRow - 1; with 0, only the Reset
    /// defaults remain.
    /// </summary>
    public void Recalculate(int knitRow)
    {
        // First reset everything to default
        this.Reset();

        // Next, update from start to knit row
        for (var rowIndex = 0; rowIndex < knitRow; rowIndex++)
        {
            IRowData row = this.stateData.GetRowByIndex(rowIndex);
            this.Update(row);
        }
    }

    public void Reset()
    {
        // Track positions come from the table's default Yd entry and are set only where it has a
        // value, while carrier values are always zeroed.
        var ydi = this.tableYdi.Yd;
        for (byte tc = 1; tc <= this.trackCount; tc++)
        {
            var left = ydi.GetPositionLeft(this.singlePattern, tc);
            var right = ydi.GetPositionRight(this.singlePattern, tc);
            if (left.HasValue)
                this.currentYd[tc].LeftDeziNic = left.Value;
            if (right.HasValue)
                this.currentYd[tc].RightDeziNic = right.Value;
        }

        for (int ycIndex = 0; ycIndex < this.yarnCarrierCount; ycIndex++)
        {
            this.currentYc[ycIndex].Ka = 0;
            this.currentYc[ycIndex].Kb = 0;
            this.currentYc[ycIndex].KIa = 0;
            this.currentYc[ycIndex].KIb = 0;
            this.currentYc[ycIndex].InsertPositionOffset = 0;
            this.currentYc[ycIndex].BorderTrackingDisabled = false;
        }
    }

    #region Getter

    /// <summary>
    /// track is 1-based, matching currentYd.
    /// </summary>
    public CollectedYD GetCurrentYD(int track)
    {
        return this.currentYd[track];
    }

    public CollectedYC GetCurrentYC(string ycName)
    {
        var ycIndex = this.CalculateYcIndex(ycName);
        return this.currentYc[ycIndex];
    }

    public CollectedYC GetCurrentYC(int ycIndex)
    {
        return this.currentYc[ycIndex];
    }

    /// <summary>
    /// Example with 4 carriers per track: "Y2C" has its first digit at position 1, giving feeder 2,
    /// and the letter C gives 2, so the index is (2 - 1) * 4 + 2 = 6. A second digit makes a
    /// two-digit feeder, as in "12A", which gives 11 * 4 + 0 = 44. An empty name fails on the first
    /// character read. A name with no digit, a feeder of 0, or a last letter outside A to D throws.
    /// </summary>
    public int CalculateYcIndex(string ycName)
    {
        int feeder;
        int pts;

        // find start of number
        int pos = 0;
        while (ycName[pos] < '0' || ycName[pos] > '9')
        {
            ++pos;
            if (pos >= ycName.Length)
                throw new Exception("Unknown yarn carrier name found!");
        }

        int.TryParse(ycName.Substring(pos, 1), out feeder);

        if (int.TryParse(ycName.Substring(pos + 1, 1), out pts))
        {
            feeder = feeder * 10 + pts;
        }
        if (feeder < 1)
            throw new Exception("Unknown yarn carrier name found!");

        switch (ycName.Substring(ycName.Length - 1, 1).ToUpper())
        {
            case "A":
                pts = 0;
                break;
            case "B":
                pts = 1;
                break;
            case "C":
                pts = 2;
                break;
            case "D":
                pts = 3;
                break;
            default:
                throw new Exception("Unknown yarn carrier name found!");
        }

        // yarn carrier names are wellformed, so we can use the pts to detect exceptions
        if (pts >= this.maxYarnCarrierOnTrack)
        {
            // With 2 carriers per track, the letters C and D end here.
            throw new Exception($"Too many yarn carriers on track {feeder}");
        }
        return (feeder - 1) * this.maxYarnCarrierOnTrack + pts;
    }

    #endregion Getter

    #region Memoize

    /// <summary>
    /// Overwrites any earlier snapshot at the same index; Clone makes new (shallow) arrays of the
    /// current ones.
    /// </summary>
    public void SaveState(int index)
    {
        this.storedYc[index] = (CollectedYC[])this.currentYc.Clone();
        this.storedYd[index] = (CollectedYD[])this.currentYd.Clone();
    }

    /// <summary>
    /// Needs snapshots at the index in both dictionaries; otherwise it returns false and keeps the
    /// current state. On success the stored arrays themselves become the current ones.
    /// </summary>
    public bool RestoreState(int index)
    {
        if (this.storedYc.ContainsKey(index) && this.storedYd.ContainsKey(index))
        {
            this.currentYc = this.storedYc[index];
            this.currentYd = this.storedYd[index];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removing an index that was never saved does nothing.
    /// </summary>
    public void ReleaseSavedState(int index)
    {
        this.storedYc.Remove(index);
        this.storedYd.Remove(index);
    }

    public void ReleaseAllSavedStates()
    {
        this.storedYc.Clear();
        this.storedYd.Clear();
    }

    #endregion Memoize
}
