/*
 * Checks a technic state's knit rows for a carriage direction set on a row where more than one
 * inside-shape span of the same piece is fully knitted, and collects the matching rows' search ids
 * and positions into one evidence message. CheckDirectionsinV walks the row range after
 * CorrectRowRangeIndexes has adjusted it, reads control and needle data from each row, and appends
 * at most one message to the shared error list.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Class for checking the pre-conditions of patterns.
    /// </summary>
    public partial class CheckPreConditions : ICheckPreConditions
    {
        internal bool CheckDirectionsinV(ITechnicStateData technicState, ref List<EvidenceMessage> errorList,
            int fromRowIndex = -1, int toRowIndex = -1)
        {
            // Kw states are not checked and report no error.
            if (technicState.IsStateKw)
            {
                return false;
            }

            if (true /* technicState.SinglePattern.Configuration.SeparatePatternAreasInstruction != SeparatePatternAreasInstruction.MovePartCompletely: other version */)
            {
                return false;
            }

            // The bounds are passed by reference, so the loop uses the range
            // CorrectRowRangeIndexes sets, and it includes toRowIndex.
            CorrectRowRangeIndexes(technicState, ref fromRowIndex, ref toRowIndex);

            List<string> ruids = new List<string>();
            var prePos = new List<(uint? Y, uint X, ControlDataKind? ControlDataKind)>();
            var error = false;

            for (var index = fromRowIndex; index <= toRowIndex; index++)
            {
                var row = technicState.GetRowByIndex(index);

                if (!row.IsKnitRow)
                {
                    continue;
                }

                // Rows whose CA entry has a key are skipped.
                if (row.GetOrDefault<IControlDataCA>(ControlDataKind.CA).Key != null)
                {
                    continue;
                }

                var cd = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);

                // Only rows with an explicit, non-default carriage direction instruction are
                // checked.
                if (cd.CarriageDirectionInstruction == null || row.IsDefault(ControlDataKind.CarriageDirection))
                {
                    continue;
                }

                var cdSpans = row.GetInsideShapeSpansWithPieceNumbers();
                // Only the first piece with two or more inside-shape spans is examined; other
                // pieces in the row are ignored.
                var pieceRow = cdSpans.GroupBy(a => a.partNumber).ToList();

                //check only between insideshapes 
                var valid = pieceRow.FirstOrDefault(fabricPiece => fabricPiece.Select(a => a.span).Count() > 1);
                if (valid == null)
                {
                    continue;
                }

                var pieceList = new List<IEnumerable<SymbolId>>();
                var frontNa = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                var rearNa = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

                // Front and rear needle actions are paired by needle position into one symbol id
                // per needle; Zip stops at the shorter sequence.
                var completeRow = frontNa.ToList().Zip(rearNa, (front, rear) => new { front, rear })
                    .ToList()
                    .Select(needleAction => new NeedleActionIds(needleAction.front, needleAction.rear))
                    .Select(itm => itm.SymbolId);

                var rowBetweenInsideAreas = completeRow.ToList();

                foreach (var cdSpan in valid)
                {
                    var span = cdSpan.span;
                    // Each span's Start and Count index into the per-needle list, so Start 4 and
                    // Count 3 yield needles 4 to 6.
                    var insideAreaRowSpan = rowBetweenInsideAreas.Skip(span.Start).Take(span.Count);
                    pieceList.Add(insideAreaRowSpan);
                }

                var areaKnits = new List<bool>();

                foreach (var insideArea in pieceList)
                {
                    // An area counts as knitting only when none of its needles is Float or symbol
                    // id 0; an empty span counts as knitting because All is true on empty input.
                    areaKnits.Add(insideArea.All(itm => itm != SymbolId.Float) && insideArea.All(itm => itm != 0));
                }

                if (areaKnits.Count(areaKnitting => areaKnitting) > 1)
                {
                    ruids.Add(searchSyntaxGenerator.SearchRowById(row.RowId));
                    // Records the row's position at the start of the piece's second span.
                    var pos = technicState.GetPositionIdsAtIndex(valid.Select(a => a.span).ToList()[1].Start, row.RowIndex);
                    prePos.Add((null, pos.Y, ControlDataKind.CarriageDirection));
                    error = true;
                }
            }

            if (error)
            {
                // All flagged rows go into one message, added only when at least one row was
                // flagged.
                errorList.Add(new PRE_DirectionsWithMultiInsideAreasMessage(technicState, ruids, prePos));
            }

            return error;
        }
    }
}
