/*
 * Keeps the process state for stroke generation: for each yarn carrier, whether it sits in the
 * clamp or in the park position. It also keeps the left and right machine clamp switches, catch-up
 * jobs keyed by carrier, row ids to remove, and multi-system data. ProcessStateData owns one of
 * each part, can be deep-copied, and compares part by part in IsEqualState. This lets two states
 * reached along different paths be checked for equality. UpdateAndFinish advances the state after
 * a row by applying carrier movements, stroke-row modifications and the row's machine commands in
 * that order, so later steps override earlier ones. RequestedParameters bundles what a row request
 * asks for and offers predicates over its knitting system and carriage direction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.TechnicStrokeGeneration;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;


namespace Phx.Components.Technic;

//##########################################


internal struct RequestedParameters
{
    internal KnittingSystem KnitSys;
    internal CarriageDirection CarriageDir;
    internal Key16 MsYc;
    internal int RowIndex;
    internal uint RowId;
    internal ProcessRowArea sourceRowArea;
    internal NeedlePresetKind NeedlePresetKind;

    /// <summary>
    /// Compares every field except RowIndex, so two requests with the same RowId but different
    /// RowIndex count as equal. MsYc is compared by its Key value only. Taking the argument by ref
    /// avoids copying the struct.
    /// </summary>
    internal bool Equals(ref RequestedParameters other)
    {
        if (KnitSys != other.KnitSys 
            || this.CarriageDir != other.CarriageDir 
            || MsYc.Key != other.MsYc.Key
            || RowId != other.RowId
            || sourceRowArea != other.sourceRowArea 
            || this.NeedlePresetKind != other.NeedlePresetKind
            )
            return false;

        return true;
    }

    /// <summary>
    /// Compares by enum value, so this returns true for S1, for S6, and for every KnittingSystem
    /// value whose number lies between them.
    /// </summary>
    internal bool IsSystemS1ToS6()
    {
        if (KnitSys >= KnittingSystem.S1 && KnitSys <= KnittingSystem.S6)
            return true;
        return false;
    }

    internal bool IsSystemS0()
    {
        if (KnitSys == KnittingSystem.S0)
            return true;
        return false;
    }

    internal bool IsSystemAutarc()
    {
        if (KnitSys == KnittingSystem.YCAWithoutOverrunPath || KnitSys == KnittingSystem.YCAWithOverrunPath)
            return true;
        return false;
    }

    /// <summary>
    /// This is the union of IsAutarcMovement and IsAutarcVertical: the two YCA travel directions
    /// plus the three YCA vertical positions.
    /// </summary>
    internal bool IsAutarcMovementOrVertical()
    {
        if (CarriageDir == CarriageDirection.RightToLeftYCA ||
            CarriageDir == CarriageDirection.LeftToRightYCA ||
            CarriageDir == CarriageDirection.VerticalKnittingPosYCA ||
            CarriageDir == CarriageDirection.VerticalUpperPosYCA ||
            CarriageDir == CarriageDirection.VerticalLowerPosYCA)
            return true;
        return false;
    }

    internal bool IsAutarcMovement()
    {
        if (CarriageDir == CarriageDirection.RightToLeftYCA ||
            CarriageDir == CarriageDirection.LeftToRightYCA)
            return true;
        return false;
    }

    internal bool IsAutarcVertical()
    {
        if (CarriageDir == CarriageDirection.VerticalKnittingPosYCA ||
            CarriageDir == CarriageDirection.VerticalUpperPosYCA ||
            CarriageDir == CarriageDirection.VerticalLowerPosYCA)
            return true;
        return false;
    }

    /// <summary>
    /// Only plain RightToLeft and LeftToRight count here; every YCA direction returns false.
    /// </summary>
    internal bool IsCarriageDirectionReal()
    {
        if (this.CarriageDir == CarriageDirection.RightToLeft || this.CarriageDir == CarriageDirection.LeftToRight)
            return true;
        return false;
    }

} //end struct RequestedParameters

//##########################################

internal class CatchedUpJobs
{
    /// <summary>
    /// Maps each carrier key to a uint reference id; IsEqualState depends only on the pairs held in
    /// this map.
    /// </summary>
    public Dictionary<Key16, uint> YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId;

    public CatchedUpJobs()
    {
        YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId = new Dictionary<Key16, uint>();
    }

    /// <summary>
    /// Copies the pairs into a new dictionary, so later adds or removes on either instance do not
    /// show in the other.
    /// </summary>
    public CatchedUpJobs(CatchedUpJobs other)
    {
        YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId = new Dictionary<Key16, uint>(other.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId);
    }

    /// <summary>
    /// Equal counts plus every key of this map found in the other with the same value means both
    /// maps hold exactly the same pairs, since keys are unique. For example, {k:3} against {k:4}
    /// fails on the value check, and {k:3} against {j:3} fails on TryGetValue.
    /// </summary>
    public bool IsEqualState(CatchedUpJobs other)
    {
        // check dict count
        int cnt1 = this.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId.Count;
        int cnt2 = other.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId.Count;
        if (cnt1 != cnt2)
            return false;

        // check content
        uint value;
        foreach (KeyValuePair<Key16, uint> elem in this.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId)
        {
            if (!other.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId.TryGetValue(elem.Key, out value))
                return false;

            if (elem.Value != value)
                return false;
        }

        // if not returned yet, everything seems to be fine
        return true;
    }

} //end class CatchedUpJobs


//##########################################


internal class ProcessStateData
{
    internal MultiSystemData MultiSystemData;
    internal YcStateCollection YCsState;
    internal CatchedUpJobs CatchedUpJobsToExcetute;
    internal List<uint> StateRowsToRemove;
    internal McStateData McState;


    /// <summary>
    /// Without a parameter dictionary, YCsState stays empty, and any later indexer read for a
    /// carrier throws KeyNotFoundException from the underlying dictionary. A carrier starts in the
    /// clamp only when useClamb is true and its parameters do not exclude it from clamping. For
    /// example, useClamb true with IsExcludingYcForClamping true gives a carrier that starts
    /// outside the clamp.
    /// </summary>
    internal ProcessStateData(Dictionary<Key16, YcParameter> ycParameterDict = null, bool useClamb = true,
        bool leftClampActive = true, bool rightClampActive = true)
    {
        YCsState = new YcStateCollection();
        CatchedUpJobsToExcetute = new CatchedUpJobs();
        if (ycParameterDict != null)
        {
            foreach (KeyValuePair<Key16, YcParameter> entry in ycParameterDict)
            {
                bool useClambAct = useClamb;

                if (useClambAct && entry.Value.IsExcludingYcForClamping)
                    useClambAct = false;

                var ycStateData = new YcStateData(useClambAct);
                YCsState.Add(entry.Key, ycStateData);
            }
        }
        StateRowsToRemove = new List<uint>();
        this.MultiSystemData = new MultiSystemData(true);
        McState = new McStateData(leftClampActive, rightClampActive);
    }

    /// <summary>
    /// Deep copy: collections and sub-states are rebuilt, so running UpdateAndFinish on the copy
    /// leaves the source untouched. The copied YcStateData objects receive fresh creationIndex
    /// values.
    /// </summary>
    internal ProcessStateData(ProcessStateData other)
    {
        YCsState = new YcStateCollection(other.YCsState);
        CatchedUpJobsToExcetute = new CatchedUpJobs(other.CatchedUpJobsToExcetute);
        this.MultiSystemData = new MultiSystemData(other.MultiSystemData);
        StateRowsToRemove = new List<uint>();
        foreach (uint rowIndex in other.StateRowsToRemove)
            StateRowsToRemove.Add(rowIndex);
        McState = new McStateData(other.McState);
    }


    /// <summary>
    /// Compares each part in turn and stops at the first mismatch. StateRowsToRemove is compared by
    /// count and membership, not by order, so with repeated ids, [1,1,2] and [1,2,2] compare equal.
    /// </summary>
    internal bool IsEqualState(ProcessStateData other)
    {
        if (!this.CatchedUpJobsToExcetute.IsEqualState(other.CatchedUpJobsToExcetute))
            return false;
        if (!this.YCsState.IsEqualState(other.YCsState))
            return false;
        if (this.StateRowsToRemove.Count != other.StateRowsToRemove.Count)
            return false;
        foreach (uint rowIndex in this.StateRowsToRemove)
        {
            if (!other.StateRowsToRemove.Contains(rowIndex))
                return false;
        }
        if (!this.MultiSystemData.IsEqualState(other.MultiSystemData))
            return false;
        if (!this.McState.IsEqualState(other.McState))
            return false;

        return true;
    }

    internal void UpdateAndFinish(RequestedParameters request, StrokeGenGlobAccessor globAccessor, StrokeRowData actStrokeRow)
    {
        RowDataCache cachedRow = globAccessor.PatternCache.Get(request.RowIndex);

        // When the request names a single carrier (MsYc not empty), only that carrier changes: it
        // leaves both the clamp and the park position. Otherwise every carrier listed in the row's
        // control data is updated.
        if (request.MsYc.Key != Key16.Empty.Key)
        {
            YCsState[request.MsYc].IsInClamp = false;
            YCsState[request.MsYc].IsInParkPosition = false;
        }
        else
        {
            // Each listed carrier is in the clamp exactly when its control data moves it to the
            // clamp position, and its park flag ends up cleared. Carriers not listed keep their
            // previous flags.
            foreach (IControlDataYc ycData in cachedRow.ControlDataYcs)
            {
                if (ycData.IsMovementToClampPos())
                    YCsState[ycData.YcColorKey].IsInClamp = true;
                else
                    YCsState[ycData.YcColorKey].IsInClamp = false;

                if (false /* other version: ycData.BorderPos == YCBorderPos.ParkPosition */)
                    YCsState[ycData.YcColorKey].IsInParkPosition = true;
                else
                    YCsState[ycData.YcColorKey].IsInParkPosition = false;
            }
        }

        // Row modifications run after the control data, so a RemoveClamp or CreateClamp entry here
        // overrides the clamp flag set above for that carrier.
        foreach (var modInfo in actStrokeRow.GetStrokeRowModificationInfo())
        {
            if (modInfo.RowModKind == RowModificationKind.RemoveClamp)
                YCsState[modInfo.YcColorKey].IsInClamp = false;
            if (modInfo.RowModKind == RowModificationKind.CreateClamp)
                YCsState[modInfo.YcColorKey].IsInClamp = true;
        }


        // If a row carries both the 0 and the 1 command for the same side, the 1 command wins
        // because it is applied second.
        if (cachedRow.SintralCommands.YCR0L)
            McState.IsClampLeftActive = false;
        if (cachedRow.SintralCommands.YCR1L)
            McState.IsClampLeftActive = true;
        if (cachedRow.SintralCommands.YCR0R)
            McState.IsClampRightActive = false;
        if (cachedRow.SintralCommands.YCR1R)
            McState.IsClampRightActive = true;

        // reset after S0 (all in clamp except the ones excluded from clamping, which go to park position)
        if (cachedRow.SintralCommands.S0Y && globAccessor.TechnicConfigData.UseClamp)
        {
            // Applied last, so for every carrier this overrides all steps above: carriers not
            // excluded from clamping go into the clamp, and excluded ones go to the park position.
            // It runs only when the row has S0Y and the technic configuration uses the clamp.
            foreach (var entry in YCsState)
            {
                if (!globAccessor.McConfigData.YcStaticPara[entry.Key].IsExcludingYcForClamping)
                {
                    entry.Value.IsInClamp = true;
                    entry.Value.IsInParkPosition = false;
                }
                else
                {
                    entry.Value.IsInClamp = false;
                    entry.Value.IsInParkPosition = true;
                }
            }
        }
    }

} // end class ProcessStateData

//##########################################

internal class McStateData
{
    /// <summary>
    /// Machine-level switches for the left and right clamp; the constructor sets them and
    /// UpdateAndFinish toggles them from the row's commands.
    /// </summary>
    private bool isClampLeftActive = false;
    private bool isClampRightActive = false;

    public McStateData(bool clampLeftActive, bool clampRightActive)
    {
        this.isClampLeftActive = clampLeftActive;
        this.isClampRightActive = clampRightActive;
    }

    public McStateData(McStateData other)
    {
        this.isClampLeftActive = other.isClampLeftActive;
        this.isClampRightActive = other.isClampRightActive;
    }

    public bool IsClampLeftActive
    {
        get { return this.isClampLeftActive; }
        set { this.isClampLeftActive = value; }
    }

    public bool IsClampRightActive
    {
        get { return this.isClampRightActive; }
        set { this.isClampRightActive = value; }
    }

    public bool IsEqualState(McStateData other)
    {
        if (this.isClampLeftActive != other.isClampLeftActive)
            return false;
        if (this.isClampRightActive != other.isClampRightActive)
            return false;
        return true;
    }

    /// <summary>
    /// For example, left active and right inactive renders as "CR1L CR0R".
    /// </summary>
    public override string ToString()
    {
        string ret = "";
        if (isClampLeftActive)
            ret += "CR1L";
        else
            ret += "CR0L";
        if (isClampRightActive)
            ret += " CR1R";
        else
            ret += " CR0R";
        return ret;
    }
} //end class McStateData


//##########################################

internal class YcStateData
{
    /// <summary>
    /// Taken from the static IndexCounter on every construction, copies included, so each new
    /// instance gets the next number. It is not part of IsEqualState.
    /// </summary>
    internal readonly int creationIndex;
    internal static int IndexCounter = 0;

    private bool isInClamp = false;
    private bool isInParkPosition = false;

    public YcStateData(bool useClamb)
    {
        this.isInClamp = useClamb;
        this.isInParkPosition = false;
        this.creationIndex = YcStateData.IndexCounter++;
    }

    public YcStateData(YcStateData other)
    {
        this.isInClamp = other.isInClamp;
        this.isInParkPosition = other.isInParkPosition;
        this.creationIndex = YcStateData.IndexCounter++;
    }

    public bool IsInClamp
    {
        get { return this.isInClamp; }
        set { this.isInClamp = value; }
    }

    public bool IsInParkPosition
    {
        get { return this.isInParkPosition; }
        set { this.isInParkPosition = value; }
    }

    public bool IsEqualState(YcStateData other)
    {
        if (this.isInClamp != other.isInClamp)
            return false;
        if (this.isInParkPosition != other.isInParkPosition)
            return false;
        return true;
    }

    public override string ToString()
    {
        string ret = "";
        if (isInClamp)
            ret += "In Clamp";
        else
            ret += "Not in Clamp";
        if (isInParkPosition)
            ret += " In ParkPos";
        else
            ret += " Not in ParkPos";

        return ret;
    }

    /// <summary>
    /// Short version of the state: "C" when in clamp, "P" when in park position.
    /// </summary>
    /// <returns></returns>
    public string ToShortString()
    {
        // Returns an empty string when neither flag is set, and "CP" when both are set.
        string ret = "";
        if (isInClamp)
            ret += "C";
        if (isInParkPosition)
            ret += "P";
        return ret;
    }
} // end class YcStateData

//##########################################

internal class YcStateCollection : IEnumerable<KeyValuePair<Key16, YcStateData>>
{
    /// <summary>
    /// Bit n is set when the carrier with key FirstYarnCarrierColor + n was added. For example, key
    /// 67 gives smallKey 2 and sets bit 2 (value 4). This lets IsEqualState compare the key sets in
    /// one step.
    /// </summary>
    private ulong maskOfStoredYcs;
    private const int FirstYarnCarrierColor = 65;

    private Dictionary<int, YcStateData> dict;

    internal YcStateCollection()
    {
        maskOfStoredYcs = 0;
        this.dict = new Dictionary<int, YcStateData>();
    }

    internal YcStateCollection(YcStateCollection other)
    {
        maskOfStoredYcs = other.maskOfStoredYcs;
        this.dict = new Dictionary<int, YcStateData>(other.dict.Count);
        foreach (var entry in other.dict)
            this.dict.Add(entry.Key, new YcStateData(entry.Value));
    }


    internal void Clear()
    {
        maskOfStoredYcs = 0;
        this.dict.Clear();
    }

    /// <summary>
    /// Stores keys offset by FirstYarnCarrierColor. Adding the same key twice throws from
    /// Dictionary.Add, after the mask bit has already been set.
    /// </summary>
    internal void Add(Key16 key, YcStateData value)
    {
        int smallKey = key.Key - FirstYarnCarrierColor;
        maskOfStoredYcs |= ((ulong)1 << smallKey);
        dict.Add(smallKey, value);
    }

    /// <summary>
    /// Translates the key the same way as Add. The setter does not touch maskOfStoredYcs; only Add
    /// sets mask bits.
    /// </summary>
    internal YcStateData this[Key16 key]
    {
        get
        {
            int smallKey = key.Key - FirstYarnCarrierColor;
            return dict[smallKey];
        }
        set
        {
            int smallKey = key.Key - FirstYarnCarrierColor;
            dict[smallKey] = value;
        }
    }

    public IEnumerator<KeyValuePair<Key16, YcStateData>> GetEnumerator()
    {
        foreach (var entry in InternalEnumerator)
            yield return entry;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        foreach (KeyValuePair<Key16, YcStateData> entry in InternalEnumerator)
            yield return entry;
    }

    /// <summary>
    /// Rebuilds each Key16 by adding FirstYarnCarrierColor back, reversing the offset from Add. For
    /// example, stored key 2 is yielded as 67.
    /// </summary>
    IEnumerable<KeyValuePair<Key16, YcStateData>> InternalEnumerator
    {
        get
        {
            foreach (var entry in this.dict)
            {
                var key = new Key16();
                key.Key = (ushort)(entry.Key + YcStateCollection.FirstYarnCarrierColor);
                yield return new KeyValuePair<Key16, YcStateData>(key, entry.Value);
            }
        }
    }

    /// <summary>
    /// Equal masks mean both sides hold the same small keys, so the other.dict lookups below find
    /// every key. After that, each carrier's clamp and park flags must match.
    /// </summary>
    internal bool IsEqualState(YcStateCollection other)
    {
        // check key mask
        if (this.maskOfStoredYcs != other.maskOfStoredYcs)
            return false;

        // check contents
        foreach (KeyValuePair<int, YcStateData> thisIt in this.dict)
        {
            YcStateData otherYcState = other.dict[thisIt.Key];
            if (!thisIt.Value.IsEqualState(otherYcState))
                return false;
        }
        // if not returned yet, everything seems to be fine
        return true;
    }

    internal void CopyTo(YcStateCollection target)
    {
        throw new NotImplementedException("Renko: Dont call this");
    }

} // end class YcStateCollection
