/*
 * Merges a cast-off row with the transfer row next to it, so that a single row does both jobs.
 * Start scans a range of rows and collects pairs of consecutive rows. In each pair one row is a
 * transfer row and the other passes IsPossibleCastOffRow4CombineCastOffAndTransfer. Both rows must
 * have the combine instruction On and equal rear racking values. The earlier row is always the
 * target and the following row the source. A second pass copies the source's cast-off and deliver
 * needle actions into the target, marks the target's rear racking type as CastOff and removes the
 * source row.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;

namespace Phx.Components.Technic
{
    /// <summary>
    /// This execution combines a cast-off row and a transfer row into a single row.<br></br>
    /// <b>Intention:</b> Edits the current state.
    /// </summary>
    public class ProcessUnitCombineCastOffAndTransfer : ProcessUnitTechnicBase , IProcessUnitCombineCastOffAndTransfer
    {
        /// <summary>
        /// Pairs found by the first pass of Start. Each scanned row adds at most one pair, so the
        /// list is in ascending order of target row index. Every Start call clears it, so it holds
        /// only the latest call's pairs.
        /// </summary>
        private readonly List<RowsToCombine> combineRowList = new List<RowsToCombine>();

        public override string UnitAbbreviation
        {
            get { return EvidenceMessageKind.CCT.ToString(); }
        }

        public override void Start()
        {
            // Covers every row. With zero rows the range is 0..-1, so the loop does nothing.
            this.Start(0, this.State.NrOfRows-1);
        }
        
        /// <summary>
        /// Both bounds are inclusive row indices. All pairs are collected before any row is
        /// removed, so these indices stay valid for the whole scan.
        /// </summary>
        public void Start(int fromRowIndex, int toRowIndex)
        {            
            combineRowList.Clear();
            // rowA is always the row directly after rowB. rowC and rowD are only used in the merge
            // pass.
            IRowData rowA, rowC, rowD;
            for (int rowIdx = fromRowIndex; rowIdx <= toRowIndex; rowIdx++)
            {
                IRowData rowB = State.GetRowByIndex(rowIdx);
                                
                // Case one: rowB is the transfer row, and the row after it must be the cast-off
                // row.
                if (rowB.IsTransferRow)
                {
                    if (rowB.GetOrDefault<IControlDataTransferCastingOffCombine>(ControlDataKind.TransferCastingOffCombine).TransferCastingOffCombineInstruction == TransferCastingOffCombine.On)
                    {
                        rowA = ((IStateDataBase)State).GetNextRow(rowB);
                        if (rowA != null)
                        {
                            if (rowA.GetOrDefault<IControlDataTransferCastingOffCombine>(ControlDataKind.TransferCastingOffCombine).TransferCastingOffCombineInstruction == TransferCastingOffCombine.On)
                            {
                                // The racking values are compared as nullable values, so two unset
                                // values also count as equal.
                                if (rowB.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value == rowA.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value)
                                {
                                    if (IsPossibleCastOffRow4CombineCastOffAndTransfer(rowA))
                                    {
                                        RowsToCombine rows = new RowsToCombine();
                                        rows.rowTrg = rowB;
                                        rows.rowSrc = rowA;
                                        combineRowList.Add(rows);
                                    }
                                }
                            }
                        }
                    }
                    
                }
                else
                {
                    // Case two: rowB is the cast-off row, and the row after it must be the
                    // transfer row. The earlier row is again the target.
                    if (IsPossibleCastOffRow4CombineCastOffAndTransfer(rowB))
                    {
                        if (rowB.GetOrDefault<IControlDataTransferCastingOffCombine>(ControlDataKind.TransferCastingOffCombine).TransferCastingOffCombineInstruction == TransferCastingOffCombine.On)
                        {
                            rowA = ((IStateDataBase)State).GetNextRow(rowB);
                            if (rowA != null)
                            {
                                if (rowA.GetOrDefault<IControlDataTransferCastingOffCombine>(ControlDataKind.TransferCastingOffCombine).TransferCastingOffCombineInstruction == TransferCastingOffCombine.On)
                                {
                                    if (rowB.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value == rowA.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value)
                                    {
                                        if (rowA.IsTransferRow)
                                        {
                                            RowsToCombine rows = new RowsToCombine();
                                            rows.rowTrg = rowB;
                                            rows.rowSrc = rowA;
                                            combineRowList.Add(rows);
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }
            
            // rowC and rowD hold the target and the removed source of the last successful merge. A
            // pair that follows can then be redirected if its target was that removed row.
            rowC = null;
            rowD = null;
            foreach (RowsToCombine entry in combineRowList)
            {
                INeedleDataNeedleActionRw naFrontTrg = entry.rowTrg.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                INeedleDataNeedleActionRw naRearTrg = entry.rowTrg.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                INeedleDataNeedleAction naFrontSrc = entry.rowSrc.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                INeedleDataNeedleAction naRearSrc = entry.rowSrc.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

                // Example: pairs (3,4) and (4,5) are found. Merging 4 into 3 removes row 4, so the
                // next entry's target 4 is replaced by row 3. That entry is always the very next
                // one, because the list is ordered by target index. The two fields are reset after
                // this one check.
                if (rowD != null && rowC != null)
                {                    
                    // If this entry's target is the removed source row, it is redirected to the
                    // previous target. That row must still pass the cast-off check, or the
                    // entry is skipped.
                    if (entry.rowTrg.RowId == rowD.RowId)
                    {
                        entry.rowTrg = rowC;
                        if (!IsPossibleCastOffRow4CombineCastOffAndTransfer(entry.rowTrg))
                        {
                            rowC = null;
                            rowD = null;
                            continue;
                        }
                        naFrontTrg = entry.rowTrg.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                        naRearTrg = entry.rowTrg.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                    }
                    rowC = null;
                    rowD = null;
                }

                // An unset racking value counts as 0. A pair is merged only when neither row has a
                // nonzero rear racking value.
                sbyte valTrg = entry.rowTrg.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.GetValueOrDefault();
                sbyte valSrc = entry.rowSrc.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.GetValueOrDefault();
                if (valTrg == 0 && valSrc == 0)
                {
                    if (valTrg == valSrc)
                    {
                        bool allOk = true;
                        // Checks only, and changes nothing. At each needle where the source casts
                        // off or delivers on either bed, the target must be in NormalOperation on
                        // both beds. Example: if the source has CastOff on front needle 5 and the
                        // target has any other action on rear needle 5, allOk becomes false and
                        // both rows stay unchanged.
                        for (int needleIdx = 0; needleIdx < State.NrOfNeedles; needleIdx++)
                        {
                            if (naFrontSrc[needleIdx].IsCastOff() || naFrontSrc[needleIdx].IsDeliver() || naRearSrc[needleIdx].IsCastOff() || naRearSrc[needleIdx].IsDeliver())
                            {
                                if (naFrontTrg[needleIdx] != NeedleActionId.NormalOperation || naRearTrg[needleIdx] != NeedleActionId.NormalOperation)
                                {
                                    allOk = false;
                                    break;
                                }
                            }
                        }
                        if (allOk)
                        {
                            for (int needleIdx = 0; needleIdx < State.NrOfNeedles; needleIdx++)
                            {
                                // Both beds are copied at such a needle, even when only one of
                                // them casts off or delivers. The source's action on the other bed
                                // therefore replaces the target's NormalOperation there too.
                                if (naFrontSrc[needleIdx].IsCastOff() || naFrontSrc[needleIdx].IsDeliver() || naRearSrc[needleIdx].IsCastOff() || naRearSrc[needleIdx].IsDeliver())
                                {
                                    ((INeedleDataBaseRw<NeedleActionId>)naFrontTrg)[needleIdx] = naFrontSrc[needleIdx];
                                    ((INeedleDataBaseRw<NeedleActionId>)naRearTrg)[needleIdx] = naRearSrc[needleIdx];
                                }
                            }
                            
                            // The edited needle data is written back to the target row with Set.
                            entry.rowTrg.Set(NeedleDataKind.NeedleActionFront, naFrontTrg);
                            entry.rowTrg.Set(NeedleDataKind.NeedleActionRear, naRearTrg);

                            var rearTypeTrg = entry.rowTrg.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType).GetWriteable();
                            rearTypeTrg.SetRackingType(RackingTypeKind.CastOff);
                            entry.rowTrg.Set(ControlDataKind.RackingRearType, rearTypeTrg);

                            // The row is removed inside the loop, so later entries may still name
                            // it. rowD and rowC let the next entry detect this.
                            this.State.RemoveRow(entry.rowSrc);
                            rowD = entry.rowSrc;
                            rowC = entry.rowTrg;
                        }
                    }
                }
            }            
        }

        /// <summary>
        /// Accepts a row only if it has at least one knockover action and, across both beds, no
        /// actions other than knockover, NormalOperation, CastOff, Deliver or DeliverFlg. It also
        /// rejects the row if any front knockover needle faces a rear knockover needle once the
        /// rear racking value is applied. A row with no knockover action always returns false.
        /// </summary>
        private bool IsPossibleCastOffRow4CombineCastOffAndTransfer(IRowData row)
        {
            // The set holds the distinct actions found on the front and rear beds together.
            HashSet<NeedleActionId> naInRow = new HashSet<NeedleActionId>(row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).Occurrences.Union(row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).Occurrences));
            if (naInRow.Any(entry => entry == NeedleActionId.KnockoverBed || entry == NeedleActionId.KnockoverSliderCam))
            {
                naInRow.Remove(NeedleActionId.KnockoverBed);
                naInRow.Remove(NeedleActionId.KnockoverSliderCam);
                naInRow.Remove(NeedleActionId.NormalOperation);
                naInRow.Remove(NeedleActionId.CastOff);
                naInRow.Remove(NeedleActionId.Deliver);
                naInRow.Remove(NeedleActionId.DeliverFlg);

                if (naInRow.Count == 0)
                {
                    var valRear = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.GetValueOrDefault();
                    var naFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                    var naRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

                    for (int needleFront = 0; needleFront < naFront.Length; needleFront++)
                    {
                        if (naFront[needleFront] == NeedleActionId.KnockoverBed || naFront[needleFront] == NeedleActionId.KnockoverSliderCam)
                        {
                            // Example: with a racking value of 2, front needle 7 is matched to
                            // rear needle 5. A matched index outside 0..Length-1 is skipped.
                            int needleRear = needleFront - valRear;
                            if (needleRear >= 0 && needleRear < naFront.Length)
                            {
                                if (naRear[needleRear] == NeedleActionId.KnockoverBed || naRear[needleRear] == NeedleActionId.KnockoverSliderCam)
                                {
                                    return false;
                                }
                            }
                        }
                    }

                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// A mutable pair made of a target row, which is kept, and a source row, which is removed.
        /// rowTrg can be reassigned when a chained pair is redirected to an earlier target.
        /// </summary>
        private class RowsToCombine
        {
            public IRowData rowTrg;
            public IRowData rowSrc;
        }
    }
}
