/*
 * Rebuilds this unit's State as a copy of the single pattern's design state. Start first resizes
 * State's rows and needles to the design's counts, clears the evidence messages and one custom
 * metadata entry, and copies the default and per-column control data. It then runs CopyData over
 * every State row and finally transfers the comments. CopyData walks the design rows in order and
 * writes each row's needle data and control data into a matching target row. When a row's racking
 * is flagged IsVjaV, rear needle actions and rear colour indices are shifted by the rear racking
 * value. Racking settings are carried forward to rows that leave them empty, and the
 * diffRowNumberVisual field set in Start renumbers the copied visual rows.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic;

public class ProcessUnitExpandNeedleActions : ProcessUnitExpandedBase, IProcessUnitExpandNeedleActions
{
    public override string UnitAbbreviation => EvidenceMessageKind.ENA.ToString();

    /// <summary>
    /// Start the process.
    /// </summary>
    public override void Start()
    {
        // First throws if the design state has no rows. Every copied visual row number is later
        // reduced by diffRowNumberVisual, so the first design row becomes 1: a first visual row of
        // 5 gives 4, and rows 5 and 7 become 1 and 3.
        IRowData firstCopyRowData = SinglePattern.DesignState.Rows.First();
        diffRowNumberVisual = firstCopyRowData.VisualRowNumber - 1;

        State.EvidenceMessages = Array.Empty<IEvidenceMessageData>();

        int origNrOfRowsCopy = SinglePattern.DesignState.NrOfRows;
        int origNrOfRows = State.NrOfRows;
        // The absolute difference is used by both branches below. For example, State with 10 rows
        // and a design with 8 gives 2, so rows 8 and 9 are removed and the first 8 are kept.
        int diffNrOfRows = Math.Abs(origNrOfRows - origNrOfRowsCopy);

        if (origNrOfRowsCopy < origNrOfRows)
        {
            State.RemoveRows(origNrOfRows - diffNrOfRows, diffNrOfRows);
        }
        else if (origNrOfRowsCopy > origNrOfRows)
        {
            // With 8 State rows and 10 design rows, 2 rows are inserted at index 7, the last
            // existing row. CopyData then overwrites every row.
            State.InsertRows(origNrOfRows - 1, (ushort)diffNrOfRows, true, false, false);
        }

        int needleCnt = SinglePattern.DesignState.NrOfNeedles;
        int origNrOfNeedles = State.NrOfNeedles;
        int diffNrOfNeedles = Math.Abs(origNrOfNeedles - needleCnt);

        // Same resizing as for rows, applied to needles, so CopyData normally finds equal needle
        // counts on both sides.
        if (needleCnt < origNrOfNeedles)
        {
            State.RemoveNeedles(origNrOfNeedles - diffNrOfNeedles, (ushort)diffNrOfNeedles);
        }
        else if (needleCnt > origNrOfNeedles)
        {
            State.InsertNeedles(origNrOfNeedles - 1, (ushort)diffNrOfNeedles, false, false);
        }

        State.MetaData.RemoveCustomMetaData("InsertedColumnCnt");

        CopyDefaultControlData();

        // CopyData returns false only when the design has more needles than State. In that case an
        // evidence message has been added and the comments are not transferred.
        if (!CopyData(0, State.NrOfRows))
        {
            return;
        }

        DependencyInjectionFactory.GetInstance<IStateCommentTransfer>().CopyComments(SinglePattern.DesignState, State);
    }

    public override bool IsFirstUnitOfSection => true;

    /// <summary>
    /// Read once per instance. CopyData iterates these kinds for every design row.
    /// </summary>
    private readonly Array existingNeedleDataKinds = Enum.GetValues(typeof(NeedleDataKind));

    /// <summary>
    /// Copies the default control data, then marks the needle bed centre column, matched by
    /// ColumnNumber against the first design column flagged as centre. It then visits each State
    /// column, matched by ColumnIndex, to copy the KW layer (KW projects only) and the column
    /// cycles.
    /// </summary>
    private void CopyDefaultControlData()
    {
        State.DefaultControlData.InitFrom(SinglePattern.DesignState.DefaultControlData);

        IColumnData? neededleDataOfCurrentColumn = SinglePattern.DesignState.Columns.FirstOrDefault(column => column.IsNeedleBedCenter);
        if (neededleDataOfCurrentColumn is not null)
        {
            IColumnData? col = State.Columns.FirstOrDefault(column => column.ColumnNumber == neededleDataOfCurrentColumn.ColumnNumber);

            if (col is not null)
            {
                col.IsNeedleBedCenter = true;
            }
        }

        foreach (IColumnData copyColumn in State.Columns)
        {
            IColumnData? origColumn = SinglePattern.DesignState.GetColumnByIndex(copyColumn.ColumnIndex);
            if (origColumn is not null)
            {
                if (PatternProject.ProjectKind == Phx.Components.Data.PatternData.PatternProject.PatternProjectKind.PatternKw)
                {
                    KwLayer? knittingLayer =
                        origColumn.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
                    // In a KW project, a design column without a knitting layer skips the rest of
                    // the loop body, so its column cycles are not copied either.
                    if (!knittingLayer.HasValue)
                    {
                        continue;
                    }
                    var kwLayerRw = copyColumn.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.KwLayer).GetWriteable();
                    kwLayerRw.SetKnittingLayer(knittingLayer.Value);
                    copyColumn.Set(ControlDataKind.KwLayer, kwLayerRw);
                }

                IControlDataColumnCycles cycles = origColumn.GetOrDefault<IControlDataColumnCycles>(ControlDataKind.ColumnCycles);
                // Empty cycles are not copied, so the State column keeps whatever cycles it
                // already has.
                if (cycles.Keys.Length > 0)
                {
                    copyColumn.Set(ControlDataKind.ColumnCycles, cycles.GetWriteable());
                }
            }
        }
    }

    /// <summary>
    /// Fills target rows from firstTargetRowIndex for cntTargetRows rows. If the design has more
    /// rows, extra rows are inserted; if it has fewer, the unused target rows are removed at the
    /// end.
    /// </summary>
    private bool CopyData(int firstTargetRowIndex, int cntTargetRows)
    {
        int cntUsedRows = 0;

        int cnt = SinglePattern.DesignState.NrOfNeedles;
        int maxNumNeedles = State.NrOfNeedles;

        // The needle data below is written over maxNumNeedles needles, so a design wider than
        // State is rejected with a message.
        if (cnt > maxNumNeedles)
        {
            AddMessage(new ENA_NeedleCountNotCorrectMessage(null));
            return false;
        }

        // Identity map from needle index to itself, for example 0,1,2,… Every copied row's
        // SourceNeedle data is set to it.
        ushort[] needleIndices = new ushort[maxNumNeedles];
        for (ushort i = 0; i < maxNumNeedles; i++)
        {
            needleIndices[i] = i;
        }

        // Only control data kinds available on the machine are copied from the design rows (see
        // the loop over origRow.UsedControlData).
        var controlDataKindsOfCurrentPatternMachine = new HashSet<ControlDataKind>();
        foreach (ControlDataKind controlDataKind in Enum.GetValues(typeof(ControlDataKind)))
        {
            if (MachineData.IsControlDataAvailable(controlDataKind))
            {
                controlDataKindsOfCurrentPatternMachine.Add(controlDataKind);
            }
        }

        // Additional front and rear racking are carried forward only on machines with four needle
        // beds and a non-zero maximum for that side.
        bool hasAdditionalFrontRacking = MachineData.Attrib.NeedleBed.Count == 4 && MachineData.Attrib.NeedleBed.MaxRackAdditionalBedFront > 0;
        bool hasAdditionalRearRacking = MachineData.Attrib.NeedleBed.Count == 4 && MachineData.Attrib.NeedleBed.MaxRackAdditionalBedRear > 0;
        // These hold the last racking values seen, across rows, to fill rows that leave them
        // empty.
        RackingTypeKind? lastRackingType = null;
        sbyte? lastRearValue =null;
        sbyte? lastAdditionalFrontValue = null;
        sbyte? lastAdditionalRearValue = null;
        foreach (IRowData origRow in SinglePattern.DesignState.Rows)
        {
            // Existing target rows are reused first. After that, one row at a time is inserted at
            // the last index of the target range, and the inserted row is used.
            IRowData copyRow = cntUsedRows < cntTargetRows
                               ? State.GetRowByIndex(firstTargetRowIndex + cntUsedRows)
                               : State.InsertRows(firstTargetRowIndex + cntTargetRows - 1, 1, true, false, false).First();
            cntUsedRows++;

            // rear stays 0 unless the row's KnittingInRacking is IsVjaV; a null control data
            // result counts as false. A missing rear value also gives 0.
            int rear = 0;
            if(origRow.GetOrDefault<IControlDataKnittingInRacking>(ControlDataKind.KnittingInRacking)?.IsVjaV == true)
            { 
                rear = origRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
            }
                       
            foreach (NeedleDataKind needleDataKind in existingNeedleDataKinds)
            {
                switch (needleDataKind)
                {
                    // case NeedleDataKind.YarnCarrier: (other version)
                    // case NeedleDataKind.YarnCarrierRear: (other version)
                    // case NeedleDataKind.StitchValue: (other version)
                    // case NeedleDataKind.StitchValueRear: (other version)
                    // case NeedleDataKind.Transfer: (other version)
                    // case NeedleDataKind.Module: (other version)
                    // case NeedleDataKind.ModuleRear: (other version)
                    // case NeedleDataKind.Intarsia: (other version)
                    case NeedleDataKind.Selection:
                    // case NeedleDataKind.LayerCw: (other version)
                        continue;

                    // Every needle of the target row records the design row's RowId.
                    case NeedleDataKind.SourceRow:
                        INeedleDataSourceRowRw raceRowRw = (INeedleDataSourceRowRw)copyRow.GetOrDefault(needleDataKind).GetWriteable();
                        raceRowRw.Fill(0, maxNumNeedles, origRow.RowId);
                        copyRow.Set(needleDataKind, raceRowRw);
                        break;

                    case NeedleDataKind.SourceNeedle:
                        INeedleDataSourceNeedleRw lastN = (INeedleDataSourceNeedleRw)copyRow.GetOrDefault(needleDataKind).GetWriteable();
                        
                        // Copies maxNumNeedles*2 bytes, so the direct data buffer is expected to
                        // hold at least maxNumNeedles entries.
                        Buffer.BlockCopy(needleIndices, 0, lastN.OpenDirectData(), 0, maxNumNeedles * sizeof(ushort));
                        lastN.CloseDirectData(true);

                        copyRow.Set(needleDataKind, lastN);
                        break;

                    // Only KW projects fill this kind. The value is KwLayer cast from 1 when the
                    // design row's knitting layer is L1, and from 0 otherwise.
                    case NeedleDataKind.RowLayer:
                        if (PatternProject.ProjectKind != Phx.Components.Data.PatternData.PatternProject.PatternProjectKind.PatternKw)
                        {
                            continue;
                        }

                        INeedleDataRowLayerRw layerKwRw = (INeedleDataRowLayerRw)copyRow.GetOrDefault(needleDataKind).GetWriteable();
                        layerKwRw.Fill(0, maxNumNeedles, (KwLayer)(origRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer == KwLayer.L1 ? 1 : 0));
                        copyRow.Set(needleDataKind, layerKwRw);
                        break;

                    case NeedleDataKind.NeedleActionFront:
                    case NeedleDataKind.NeedleActionRear:
                    {
                        INeedleDataNeedleAction nActOfOrig = (INeedleDataNeedleAction)origRow.GetOrDefault(needleDataKind);
                        // When the design row holds only the State's default action, the target
                        // stores null instead of a filled buffer.
                        if (nActOfOrig.Occurrences.Count == 1 &&
                            nActOfOrig.Occurrences.First() ==
                            (NeedleActionId)this.State.DefaultNeedleData.GetDefaultValue(needleDataKind))
                        {
                            copyRow.Set(needleDataKind, null);
                            continue;
                        }

                        INeedleDataBaseRw<NeedleActionId> nActRw = copyRow.GetOrDefault<INeedleDataNeedleAction>(needleDataKind).GetWriteable();
                        // Prefills every needle with Stitch, so needles that the shifted copy does
                        // not reach keep Stitch.
                        nActRw.Fill(0, maxNumNeedles, NeedleActionId.Stitch);

                        // For rear actions with rear != 0, the copy is shifted by rear. With 100
                        // needles and rear 3, design needles 3..99 go to 0..96, and 97..99 keep
                        // Stitch. With rear -2, design needles 0..97 go to 2..99, and 0..1 keep
                        // Stitch.
                        int needleShift = 0;
                        if (rear != 0 && needleDataKind == NeedleDataKind.NeedleActionRear)
                        {
                            ((IDangerousTryGetInternalNeedleDataBuffer<NeedleActionId>)copyRow.GetOrDefault(NeedleDataKind.NeedleActionFront)).TryGetInternalBuffer(out NeedleActionId[] origBufferNeedleActionsFront);

                            int start = rear < 0 ? 0 : nActRw.Length - rear;
                            for (int i = start; i < start + Math.Abs(rear); i++)
                            {
#pragma warning disable CS1718
                                if (origBufferNeedleActionsFront[i] != NeedleActionId.Stitch && origBufferNeedleActionsFront[i] != NeedleActionId.Stitch)
#pragma warning restore CS1718
                                {
                                    // nActRw[i] = NeedleActionId.Hold; (other version: no hold action here, the needle keeps Stitch)
                                }
                            }

                            needleShift = rear;
                        }

                        int startNeedle = Math.Max(0, needleShift);
                        int targetStartNeedle = Math.Max(0, -needleShift);
                        // Equals Length minus the absolute shift, so the copy never reads or
                        // writes past either end.
                        int cntNeeded = Math.Min(nActOfOrig.Length, nActOfOrig.Length - Math.Abs(needleShift));

                        nActRw.CopyFrom(targetStartNeedle, nActOfOrig, startNeedle, cntNeeded);
                        copyRow.Set(needleDataKind, nActRw);

                        // Do not set the colors, we will fill it later.
                        // We doesn't need to consider arranged in colors of tube or flat knitting
                        // because flattened in InlayKnitInTubeTransform.
                        if (!nActOfOrig.Any(nd => nd == NeedleActionId.Stitch))
                        {
                            // no color to fill, at least for this dataset
                            break;
                        }

                        // Front actions colour the front index and rear actions colour the rear
                        // index. Because the kinds are visited one by one, the colour index buffer
                        // is written once per action kind.
                        NeedleDataKind colorIndexKind =
                            needleDataKind == NeedleDataKind.NeedleActionFront ? NeedleDataKind.ColorIndexFront : NeedleDataKind.ColorIndexRear;

                        INeedleDataBaseRw nColorCisRw = copyRow.GetOrDefault(colorIndexKind)
                                                                          .GetWriteable();

                        // Walks each contiguous run of Stitch in the source and sets the matching
                        // colour-index needles to zero. Front stitches use ColorIndexFront and rear
                        // stitches use ColorIndexRear.
                        int origStart = 0;
                        // Worked example: with 100 needles, rear 3, and a Stitch run starting at
                        // 10 with a count of 5, startNeedle is 7 and cntNeeded is min(12,100)-7 =
                        // 5. Needles 7..11 are set, matching where the shifted actions landed. The
                        // loop ends when GetNextRange returns a Start of -1.
                        PhxSpan<int> origSpan = nActOfOrig.GetNextRange(NeedleActionId.Stitch, origStart);
                        while (origSpan.Start != -1)
                        {
                            // The span start is shifted by the same offset as the needle actions
                            // (left for a positive offset, right for a negative one), clamped to
                            // needle 0.
                            startNeedle = Math.Max(0, origSpan.Start - needleShift);
                            // The shifted span is cut where the copied needle actions end; a span
                            // shifted wholly out of the row gives a count of zero or less.
                            cntNeeded = Math.Min(origSpan.Start + origSpan.Count - needleShift, nActOfOrig.Length) - startNeedle;

                            ((INeedleDataColorIndexRw)nColorCisRw).Fill(startNeedle,
                                                                        cntNeeded, 
#pragma warning disable CS8625
                                                                        (Key16)0);
#pragma warning restore CS8625
                            // Resumes the search just past the current run, so each run is visited
                            // once.
                            origStart = origSpan.Start + origSpan.Count;
                            origSpan = nActOfOrig.GetNextRange(NeedleActionId.Stitch, origStart);
                        }

                        // Stored only after all runs are filled, so a row that does no Stitch
                        // keeps the colour index it already had.
                        copyRow.Set(colorIndexKind, nColorCisRw);
                        break;
                    }

                    default:
                    {
                        // Any other kind is copied whole when it is non-default in the design; a
                        // default design value stores null on the target.
                        INeedleDataBase nData = origRow.GetOrDefault(needleDataKind);
                        if (!nData.IsDefault)
                        {
                            INeedleDataBaseRw nDataRw = copyRow.GetOrDefault(needleDataKind).GetWriteable();

                            int needleShift = 0;
                            if (rear != 0)
                            {
                                if (needleDataKind == NeedleDataKind.ColorIndexRear /* || needleDataKind == NeedleDataKind.BackColorIndex || 
                                    needleDataKind == NeedleDataKind.BackIndex: other version */)
                                {
                                    // With rear != 0, only ColorIndexRear is shifted. It is
                                    // cleared first, so needles vacated by the shift hold the
                                    // default index. Other kinds keep a shift of 0 and copy their
                                    // full length.
                                    needleShift = rear;

                                    if (needleDataKind == NeedleDataKind.ColorIndexRear)
                                    {
                                        // clear rear
                                        ((INeedleDataColorIndexRw)nDataRw).Fill(0, maxNumNeedles, default);
                                    }
                                }
                            }

                            // Same offset arithmetic as for the needle actions: a positive shift
                            // reads from needle shift onward into needle 0, and a negative shift
                            // writes from needle -shift onward.
                            int sourceStartNeedle = Math.Max(0, needleShift);
                            int targetStartNeedle = Math.Max(0, -needleShift);
                            int cntNeeded = Math.Min(nData.Length, nData.Length - Math.Abs(needleShift));

                            nDataRw.CopyFrom(targetStartNeedle,
                                             nData,
                                             sourceStartNeedle,
                                             cntNeeded);

                            copyRow.Set(needleDataKind, nDataRw);
                        }
                        else
                        {
                            copyRow.Set(needleDataKind, null);
                        }

                        break;
                    }
                }
            }

            // clear all unused datas from pattern design
            foreach (var controlDataKind in copyRow.UsedControlData)
            {
                // Resets every control data kind the target row uses, so nothing set before
                // survives unless the design row sets it too.
                copyRow.Set(controlDataKind, null);
            }

            // copy for current used control data the values of original pattern
            foreach (var controlDataKind in origRow.UsedControlData)
            {
                if (controlDataKindsOfCurrentPatternMachine.Contains(controlDataKind))
                {
                    // Each stored value is a writeable taken from PhxClone of the design row's
                    // value.
                    copyRow.Set(controlDataKind, origRow.GetOrDefault(controlDataKind).PhxClone().GetWriteable());
                }
            }

            copyRow.VisualRowNumber = origRow.VisualRowNumber - diffRowNumberVisual;
            // Marks the copied row as belonging to this single pattern.
            copyRow.RegionOrSinglePatternKey = SinglePattern.Key;

            // These values are read after the design's control data was copied. A row with no
            // racking type inherits the last type seen in an earlier row.
            RackingTypeKind? type = copyRow.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType).RackingType;
            if (type.HasValue)
            {
                lastRackingType = type;
            }
            else if (lastRackingType.HasValue)
            {
                IControlDataRackingRearTypeRw row = copyRow.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType).GetWriteable();
                row.SetRackingType(lastRackingType.Value);
                copyRow.Set(ControlDataKind.RackingRearType, row);
            }
           
            // Carry-forward example: if row 1 has a rear value of 2 and row 2 has none, row 2 is
            // set to 2. If row 3 has -1, later empty rows get -1.
            var rearValue = copyRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value;
            if (rearValue.HasValue)
            {
                lastRearValue = rearValue;
            }
            else if (lastRearValue.HasValue)
            {
                IControlDataRackingRearValueRw rearValueRw = copyRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
                rearValueRw.SetValue(lastRearValue.Value);
                copyRow.Set(ControlDataKind.RackingRearValue, rearValueRw);
            }

            // Additional racking values are carried forward the same way, but only on machines
            // where the matching flag above is set.
            if (hasAdditionalFrontRacking)
            {
                var additionalFrontValue =  copyRow.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).Value;
                if (additionalFrontValue.HasValue)
                {
                    lastAdditionalFrontValue = additionalFrontValue;
                }
                else if (lastAdditionalFrontValue.HasValue)
                {
                    IControlDataRackingAdditionalFrontValueRw addFrontRw = copyRow.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).GetWriteable();
                    addFrontRw.SetValue(lastAdditionalFrontValue.Value);
                    copyRow.Set(ControlDataKind.RackingAdditionalFrontValue, addFrontRw);
                }
            }

            if (hasAdditionalRearRacking)
            {
                var additionalRearValue =  copyRow.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).Value;
                if (additionalRearValue.HasValue)
                {
                    lastAdditionalRearValue = additionalRearValue;
                }
                else if (lastAdditionalRearValue.HasValue)
                {
                    IControlDataRackingAdditionalRearValueRw addRearRw = copyRow.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).GetWriteable();
                    addRearRw.SetValue(lastAdditionalRearValue.Value);
                    copyRow.Set(ControlDataKind.RackingAdditionalRearValue, addRearRw);
                }
            }
        }

        // Removes the target rows from firstTargetRowIndex + cntUsedRows up to the end of the
        // requested range, which no design row filled.
        if (cntUsedRows < cntTargetRows)
        {
            IEnumerable<IRowData> notUsedRows = State.Rows.Where(row => row.RowIndex >= firstTargetRowIndex + cntUsedRows && row.RowIndex < firstTargetRowIndex + cntTargetRows);
            State.RemoveRows(notUsedRows);
        }

        return true;
    }

    /// <summary>
    /// Set in Start from the first design row and used by CopyData to renumber visual rows. It is
    /// valid only after Start has assigned it.
    /// </summary>
    private int diffRowNumberVisual;
}
