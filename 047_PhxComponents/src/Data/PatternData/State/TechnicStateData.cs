using System;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using Phx.Components.Data.PatternData.Machine;

namespace Phx.Components.Data.PatternData.State;

using Phx.Components.Data.PatternData.Pattern;
using System.Collections.Generic;

[DebuggerDisplay("TechnicState: {SinglePattern.Name}")]
internal partial class TechnicStateData : SinglePatternStateDataBase, ITechnicStateData
{
    #region Private Fields

    private TechnicStateData compactedTechnicState;

    #endregion

    #region public methods

    /// <summary>
    /// The compact copy is built on first call and then cached, so later edits to this state do not
    /// reach it until UnloadCompactCopyOfPatternRows clears the cache.
    /// </summary>
    public ITechnicStateData CreateCompactCopyOfPatternRows()
    {
        if (this.compactedTechnicState == null)
        {
            this.compactedTechnicState = new TechnicStateData(this.SinglePattern);
            this.CreateOrUpdateCompactCopyOfPatternRows(this.compactedTechnicState);
        }

        return this.compactedTechnicState;
    }

    /// <summary>
    /// Merges all rows that share a visual row number into one target row. For each column, the
    /// source row with the highest copy priority supplies the needle data.
    /// </summary>
    private void CreateOrUpdateCompactCopyOfPatternRows(StateDataBase targetState)
    {
        // The target gets one row per visual row, so target row indices run from 0 to
        // NrOfVisualRows - 1.
        targetState.CreateStateData(this.nrOfNeedles, this.NrOfVisualRows);
        var copyController = new Dictionary<int, CopyInstruction[]>();

        IRowData prevRow = null;
        var visRowIndex = 0;
        // Insert rows in target state
        foreach (var row in this.rows)
        {
            // The target index only advances when the visual row number changes from the previous
            // row. Rows of one visual row must therefore be consecutive in this.rows, or the same
            // visual row would take up two target rows.
            var visualRowNumberChanged = false;
            if (prevRow != null)
            {
                if (row.VisualRowNumber != prevRow.VisualRowNumber)
                {
                    visRowIndex++;
                    visualRowNumberChanged = true;
                }
            }
            else
            {
                visualRowNumberChanged = true;
            }

            if (visualRowNumberChanged)
            {
                ((IRowData)targetState.GetRowByIndex(visRowIndex)).VisualRowNumber = row.VisualRowNumber;
            }

            // Every source row competes for its visual row's target columns. The final winner per
            // column is only known after all rows are processed, which is why copying happens in a
            // second pass.
            this.CalculateCopyInstructions(row, visRowIndex, copyController);
            prevRow = row;
        }

        // Second pass: copies needle data from the winning source row of each column into the
        // target row.
        foreach (var (priorityRowIndex, columnPriorities) in copyController)
        {
            var targetRowIndex = priorityRowIndex;
            var targetRow = targetState.GetRowByIndex(targetRowIndex);
            var isFirstCopy = true;
            var reducedCombHookShift = 0;
            for (var columnIndex = 0; columnIndex < targetState.NrOfNeedles; columnIndex++)
            {
                var columnPriority = columnPriorities[columnIndex];
                // int.MaxValue is the Init value, so this column had no source row with a priority
                // above Undefined and stays at its default in the target.
                if (columnPriority.SourceRowIndex == int.MaxValue)
                {
                    continue;
                }

                var sourceRow = this.GetRowByIndex(columnPriority.SourceRowIndex);
                // Control data is taken only once per target row. It comes from the first knit row
                // of the visual row if there is one, otherwise from the source row of the first
                // column that has a source. The rear shift of that same row is used for all
                // columns of this target row.
                if (isFirstCopy)
                {
                    var knitRow = this.rows.Where(r => r.VisualRowNumber == targetRow.VisualRowNumber)
                        .FirstOrDefault(r => r.IsKnitRow);
                    if (knitRow != null)
                    {
                        this.CopyControlData(knitRow, targetRow);
                        var rearShift = knitRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                        if (rearShift.Value.HasValue && rearShift.Value.Value != 0)
                        {
                            // The rear bed is addressed at column + reducedCombHookShift. For
                            // example, a rear value of 2 gives a shift of -2, so front column 5
                            // maps to rear column 3.
                            reducedCombHookShift = -rearShift.Value.Value;
                        }
                    }
                    else
                    {
                        this.CopyControlData(sourceRow, targetRow);
                        var rearShift = sourceRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                        if (rearShift.Value.HasValue && rearShift.Value.Value != 0)
                        {
                            reducedCombHookShift = -rearShift.Value.Value;
                        }
                    }

                    isFirstCopy = false;
                }

                // Extends the run while neighbouring columns have the same source row, so that
                // each run is copied with one Array.Copy per data kind. For example, columns 0–3
                // from row 5 and column 4 from row 7 give a first span of width 4.
                for (var nextColumnIndex = columnIndex + 1; nextColumnIndex <= targetState.NrOfNeedles; nextColumnIndex++)
                {
                    if (nextColumnIndex == targetState.NrOfNeedles || columnPriority.SourceRowIndex != columnPriorities[nextColumnIndex].SourceRowIndex)
                    {
                        // nextColumnIndex points at the first column outside the run. Stepping
                        // back makes it the last column inside, so spanWidth = last - first + 1.
                        nextColumnIndex--;
                        var spanWidth = nextColumnIndex - columnIndex + 1;
                        // Front-side kinds are copied at the same column in source and target.
                        // Kinds not listed in this switch are not copied into the compact row.
                        foreach (NeedleDataKind needleDataKind in Enum.GetValues(typeof(NeedleDataKind)))
                        {
                            switch (needleDataKind)
                            {
                                case NeedleDataKind.SymbolId:
                                    this.CopyNeedleData<SymbolId>(columnIndex, spanWidth, sourceRow, targetRow, needleDataKind);
                                    break;
                                // other version: case NeedleDataKind.KnitWithYarncarrierFront: (no such kind here)
                                // other version: case NeedleDataKind.StitchlengthFirstKind: (no such kind here)
                                    // this.CopyNeedleData<Key16>(columnIndex, spanWidth, sourceRow, targetRow, needleDataKind);
                                    // break;
                                // other version: case NeedleDataKind.StitchlengthSecondKind: (no such kind here)
                                    // this.CopyNeedleData<StitchLengthSecondKind>(columnIndex, spanWidth, sourceRow, targetRow, needleDataKind);
                                    // break;
                                case NeedleDataKind.NeedleActionFront:
                                    this.CopyNeedleData<NeedleActionId>(columnIndex, spanWidth, sourceRow, targetRow, needleDataKind);
                                    break;
                                // other version: case NeedleDataKind.HookingId: (no such kind here)
                                // other version: case NeedleDataKind.ReducedKnittingForce: (no such kind here)
                                // other version: case NeedleDataKind.ReducedCombHook: (no such kind here)
                                    // this.CopyNeedleData<KeKey16>(columnIndex, spanWidth, sourceRow, targetRow, needleDataKind);
                                    // break;
                                // other version: case NeedleDataKind.CombHook: (no such kind here)
                                    // this.CopyNeedleData<JKey16>(columnIndex, spanWidth, sourceRow, targetRow, needleDataKind);
                                    // break;
                                // other version: case NeedleDataKind.Cardid: (no such kind here)
                                // other version: case NeedleDataKind.TarLevelData: (no such kind here)
                                // other version: case NeedleDataKind.FeedStopPerodFront: (no such kind here)
                                // other version: case NeedleDataKind.RackingWaferNoAndSinkDepthReference: (no such kind here)
                                // other version: case NeedleDataKind.RackingRoundNo: (no such kind here)
                                    // this.CopyNeedleData<ushort>(columnIndex, spanWidth, sourceRow, targetRow, needleDataKind);
                                    // break;
                                case NeedleDataKind.FormFlags:
                                // other version: case NeedleDataKind.FormflagsRear: (no such kind here)
                                    this.CopyNeedleData<FormFlags>(columnIndex, spanWidth, sourceRow, targetRow, needleDataKind);
                                    break;
                                // other version: case NeedleDataKind.SelectionByte1: (no such kind here)
                                    // this.CopyNeedleData<SelectionKind>(columnIndex, spanWidth, sourceRow, targetRow, needleDataKind);
                                    // break;
                                // other version: case NeedleDataKind.FeedControlbitField: (no such kind here)
                                    // this.CopyNeedleData<uint>(columnIndex, spanWidth, sourceRow, targetRow, needleDataKind);
                                    // break;
                                // other version: case NeedleDataKind.RackingBits: (no such kind here)
                                    // this.CopyNeedleData<int>(columnIndex, spanWidth, sourceRow, targetRow, needleDataKind);
                                    // break;
                                // other version: case NeedleDataKind.State: (no such kind here)
                                    // this.CopyNeedleData<SystemModificationKind>(columnIndex, spanWidth, sourceRow, targetRow, needleDataKind);
                                    // break;
                            }
                        }

                        // Rear-side kinds use the shifted column. The span is cut so that it stays
                        // inside 0..nrOfNeedles-1.
                        var columnIndexRear = columnIndex + reducedCombHookShift;
                        if (columnIndexRear < 0)
                        {
                            // For example, column 1, width 4 and shift -2 give rear -1. That
                            // becomes start 0 with width 3, dropping the one needle that falls off
                            // the left edge.
                            spanWidth -= Math.Abs(columnIndexRear);
                            columnIndexRear = 0;
                        }
                        else if (columnIndexRear + spanWidth >= this.nrOfNeedles)
                        {
                            // For example, with 10 needles, rear 8 and width 4, the run reaches
                            // column 12. Width drops by |10 - 8 - 4| = 2 to 2. When the run ends
                            // exactly at column 10 the reduction is 0.
                            spanWidth -= Math.Abs(this.nrOfNeedles - columnIndexRear - spanWidth);
                        }

                        // A span cut to zero or below, or a start past the last needle, copies no
                        // rear data for this run.
                        if (columnIndexRear < targetState.NrOfNeedles && spanWidth > 0)
                        {
                            foreach (NeedleDataKind needleDataKind in Enum.GetValues(typeof(NeedleDataKind)))
                            {
                                switch (needleDataKind)
                                {
                                    // other version: case NeedleDataKind.KnitWithYarncarrierRear: (no such kind here)
                                    // other version: case NeedleDataKind.StitchlengthFourthKindRear: (no such kind here)
                                        // this.CopyNeedleData<Key16>(columnIndexRear, spanWidth, sourceRow, targetRow, needleDataKind);
                                        // break;
                                    // other version: case NeedleDataKind.StitchlengthThirdKindRear: (no such kind here)
                                        // this.CopyNeedleData<StitchLengthSecondKind>(columnIndexRear, spanWidth, sourceRow, targetRow, needleDataKind);
                                        // break;
                                    case NeedleDataKind.NeedleActionRear:
                                        this.CopyNeedleData<NeedleActionId>(columnIndexRear, spanWidth, sourceRow, targetRow, needleDataKind);
                                        break;
                                    // other version: case NeedleDataKind.CarriagelockFront: (no such kind here)
                                        // this.CopyNeedleData<SystemModificationKind>(columnIndexRear, spanWidth, sourceRow, targetRow, needleDataKind);
                                        // break;
                                }
                            }
                        }

                        // Jumps to the last column of the run. The outer loop's increment then
                        // moves to the first column of the next run, and the break leaves the span
                        // search.
                        columnIndex = nextColumnIndex;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Dropping the cached copy makes the next CreateCompactCopyOfPatternRows rebuild it from the
    /// current rows.
    /// </summary>
    public void UnloadCompactCopyOfPatternRows()
    {
        this.compactedTechnicState = null;
    }

    #endregion

    #region private methods

    /// <summary>
    /// Copies spanWidth entries starting at columnIndex from the source buffer into the target's
    /// writeable buffer at the same index, then stores the written data back on the target row.
    /// </summary>
    private void CopyNeedleData<T>(int columnIndex, int spanWidth, IRowData sourceRow, IRowData targetRow, NeedleDataKind needleDataKind)
        where T : struct
    {
        ((NeedleDataBase<T>)sourceRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out var sourceBuffer);
        var targetData = (NeedleDataBase<T>)targetRow.GetOrDefault(needleDataKind).GetWriteable();
        Array.Copy(sourceBuffer, columnIndex, targetData.OpenDirectData(), columnIndex, spanWidth);
        targetData.CloseDirectData(true);
        targetRow.Set(needleDataKind, targetData);
    }

    /// <summary>
    /// Copies only the control kinds the source row uses. The same instance is set on the target;
    /// no clone is made here.
    /// </summary>
    private void CopyControlData(IRowData sourceRow, IRowData targetRow)
    {
        foreach (var controlDataKind in sourceRow.UsedControlData)
        {
            var controlDataBase = (IControlDataBaseRw)sourceRow.GetOrDefault(controlDataKind);
            targetRow.Set(controlDataKind, controlDataBase);
        }
    }

    /// <summary>
    /// Records, per column of the target row, which source row has the highest copy priority seen
    /// so far. The first source row for a target index creates its column array with every entry at
    /// Undefined and no source.
    /// </summary>
    private void CalculateCopyInstructions(IRowData sourceRow, int targetRowIndex, Dictionary<int, CopyInstruction[]> copyInstructionContainer)
    {
        if (!copyInstructionContainer.TryGetValue(targetRowIndex, out var prioList))
        {
            prioList = new CopyInstruction[sourceRow.State.NrOfNeedles];
            for (var i = 0; i < prioList.Length; i++)
            {
                prioList[i] = new CopyInstruction();
                prioList[i].Init();
            }

            copyInstructionContainer.Add(targetRowIndex, prioList);
        }

        sourceRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var needleActionsFront);
        sourceRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var needleActionsRear);
        var rearShift = sourceRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
        var reducedCombHookShift = 0;
        if (rearShift.Value.HasValue && rearShift.Value.Value != 0)
        {
            reducedCombHookShift = -rearShift.Value.Value;
        }

        // The front needle action sets the base priority. Actions not listed, including
        // NonWorkingNeedle and FeederBlank, leave it Undefined.
        for (var front = 0; front < prioList.Length; front++)
        {
            var prio = CopyPriority.Undefined;
            switch (needleActionsFront[front])
            {
                // other version: case NeedleActionId.StitchFrontTransferFront: (no such kind here)
                // other version: case NeedleActionId.DoubleStitchFrontTransferFront: (no such kind here)
                // other version: case NeedleActionId.StitchFrontTransferBack: (no such kind here)
                // other version: case NeedleActionId.StitchFrontTransferBackRackingNeedle: (no such kind here)
                // other version: case NeedleActionId.DoubleStitchFrontTransferBackRackingNeedle: (no such kind here)
                    // prio = CopyPriority.StitchFront;
                    // break;
                // other version: case NeedleActionId.Outside: (no such kind here)
                    // prio = CopyPriority.Outside;
                    // break;
                // other version: case NeedleActionId.TuckFront: (no such kind here)
                // other version: case NeedleActionId.TuckFrontTransferBack: (no such kind here)
                    // prio = CopyPriority.TuckFront;
                    // break;
                // other version: case NeedleActionId.FloatFront: (no such kind here)
                // other version: case NeedleActionId.FloatFrontTransferBack: (no such kind here)
                // other version: case NeedleActionId.FloatFrontTransferBackRackingNeedle: (no such kind here)
                    // prio = CopyPriority.Float;
                    // break;
                // other version: case NeedleActionId.NonWorkingNeedle: (no such kind here)
                // other version: case NeedleActionId.FeederBlank: (no such kind here)
                    // break;
            }

            // Check if rear action shows higher priority than current from front (except to float)
            if (prio < CopyPriority.StitchFront)
            {
                // The rear action is only considered below StitchFront. A front stitch or Outside
                // column therefore keeps its priority whatever the rear does.
                var rear = front + reducedCombHookShift;
                // With no shift, rear equals front and is always in range. With a shift, columns
                // whose rear index falls outside the needle bed skip the rear check.
                if (reducedCombHookShift == 0 || (rear >= 0 && rear < prioList.Length))
                {
                    switch (needleActionsRear[rear])
                    {
                        // other version: case NeedleActionId.StitchFrontTransferFront: (no such kind here)
                        // other version: case NeedleActionId.DoubleStitchFrontTransferFront: (no such kind here)
                        // other version: case NeedleActionId.StitchFrontTransferBack: (no such kind here)
                        // other version: case NeedleActionId.StitchFrontTransferBackRackingNeedle: (no such kind here)
                        // other version: case NeedleActionId.DoubleStitchFrontTransferBackRackingNeedle: (no such kind here)
                            // A rear stitch outranks everything except a front stitch and Outside.
                            // Those two never reach this point because their priority is already
                            // at or above StitchFront.
                            // prio = CopyPriority.StitchRear;
                            // break;
                        // other version: case NeedleActionId.TuckFront: (no such kind here)
                        // other version: case NeedleActionId.TuckFrontTransferBack: (no such kind here)
                            // A rear tuck only raises Undefined or Float, never a front tuck.
                            // if (prio < CopyPriority.TuckFront)
                            // {
                                // prio = CopyPriority.TuckRear;
                            // }

                            // break;
                        // other version: case NeedleActionId.FloatFront: (no such kind here)
                        // other version: case NeedleActionId.FloatFrontTransferBack: (no such kind here)
                        // other version: case NeedleActionId.FloatFrontTransferBackRackingNeedle: (no such kind here)
                        // {
                            // A rear float only fills an Undefined column. It never lowers an
                            // existing priority.
                            // if (prio == CopyPriority.Undefined)
                            // {
                                // prio = CopyPriority.Float;
                            // }

                            // break;
                        // }
                    }
                }
            }

            // Stes can only be overridden with a higher priority
            if (prio > prioList[front].Priority)
            {
                prioList[front].Priority = prio;
                prioList[front].SourceRowIndex = sourceRow.RowIndex;
            }
        }
    }

    /// <summary>
    /// The numeric order is the ranking used in the comparisons above and in
    /// CalculateCopyInstructions. Reordering the members changes which row wins a column.
    /// </summary>
    private enum CopyPriority : byte
    {
        Undefined = 0,
        Float = 1,
        TuckRear = 2,
        TuckFront = 3,
        StitchRear = 4,
        StitchFront = 5,
        Outside = 6,
    }

    private class CopyInstruction
    {
        internal int SourceRowIndex;

        internal CopyPriority Priority;

        internal void Init()
        {
            // int.MaxValue marks "no source row", and the copy pass skips such columns.
            this.SourceRowIndex = int.MaxValue;
            this.Priority = CopyPriority.Undefined;
        }
    }

    #endregion
}
