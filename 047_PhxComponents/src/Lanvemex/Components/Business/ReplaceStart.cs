/*
 * Assembles, in DEBUG builds only, plain-text diagnostic reports in a StringBuilder for two kinds
 * of pattern data. Dump_RepeatSegments groups repeat segments by InsideShapeIndex and then by
 * RepeatIndex, checks each group's structure and records each result as a True/False CHECK flag.
 * It then lists every segment per repeat group. Dump_KwStartTubeDatas lists each start tube's
 * width, row and span values and, when present, its doubling settings. Both methods are static and
 * share no state, so they can be called in any order.
 */
using System.Diagnostics;
using System.Text;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Business;



#region Public IReplaceStart

/// <seealso cref="IReplaceStart" />
internal partial class ReplaceStart : IReplaceStart
{
    #region DEBUG Analyse

    /// <summary>
    /// Because of Conditional("DEBUG"), calls to this method are compiled only when DEBUG is
    /// defined at the call site, so release builds skip both the grouping work and the string
    /// building.
    /// </summary>
    [Conditional("DEBUG")]
    private static void Dump_RepeatSegments(IModuleStateData keStateData, IReadOnlyList<IRepeatSegment> repeatSegments)
    {
        StringBuilder sb = new("=== Dump_RepeatSegments =======================================================\n");
        sb.AppendLine($"02 Analysis of '{keStateData.Module.MetaData.Name}'");

        sb.AppendLine("RepeatSegments:");

        for (int i = 0; i < repeatSegments.Count; i++)
        {
            sb.AppendLine($"  {i,2}. Segment: {repeatSegments[i]}");
        }

        // Each distinct InsideShapeIndex becomes one group, and the group count is reported as the
        // number of tubes the pattern is for.
        IGrouping<int, IRepeatSegment>[] shapeCountGroup = repeatSegments.GroupBy(a => a.InsideShapeIndex).ToArray();

        int nShapeIndexCount = shapeCountGroup.Length;
        sb.AppendLine($"ShapeIndexAnzahl: {nShapeIndexCount}   Für Muster mit {nShapeIndexCount} Schläuche.");

        foreach (IGrouping<int, IRepeatSegment> shapeGroup in shapeCountGroup)
        {
            sb.AppendLine($" - Segmente mit dem ShapeIndex {shapeGroup.Key}:");

            int countOpeningShapeStatus = shapeGroup.Count(a => a.ShapeStatus == ShapeStatus.OpeningShape);
            sb.AppendLine($"    + für Schlauch mit {countOpeningShapeStatus} Öffnungen");

            int cnt23 = shapeGroup.Count(a => a.RepeatSegmentKind == RepeatSegmentKind.RepetitionSegment && a.ShapeStatus != default);
            sb.AppendLine($"    + Anzahl Wiederholsegmente: {cnt23}");

            IGrouping<int, IRepeatSegment>[] repeatGroup = shapeGroup.GroupBy(a => a.RepeatIndex).ToArray();
            int nRepeatGroupCount = repeatGroup.Length;

            sb.AppendLine($"    + Anzahl 'Wiederholungs-Gruppen 'Innerhalb': {nRepeatGroupCount}   CHECK={cnt23 == nRepeatGroupCount}");

            IRepeatSegment[] startSegment = shapeGroup.Where(a => a.RepeatSegmentKind == RepeatSegmentKind.StartSegment).ToArray();

            // The start checks run only when the group has at least one StartSegment, which also
            // makes First() below safe.
            if (startSegment.Any())
            {
                // Exactly one start segment per group is expected.
                bool startSegmentCount = startSegment.Length == 1;
                IRepeatSegment firstStartSegment = startSegment.First();
                int firstStartSegmentRepeat = firstStartSegment.RepeatIndex;

                // The start segment must sit at the first repeat group in its direction, for
                // example index 3 of 4 groups when RightToLeft. An unknown direction yields false.
                bool startSegmentRepeatIndex = firstStartSegment.RepeatDirection switch
                {
                    RepeatDirection.LeftToRight => firstStartSegmentRepeat == 0,
                    RepeatDirection.RightToLeft => firstStartSegmentRepeat == (nRepeatGroupCount - 1),
                    _                         => false
                };
                sb.AppendLine($"    + Startbereich vorhanden! CHECK-COUNT={startSegmentCount} RepeatIndex={firstStartSegmentRepeat} CHECK-REPEATINDEX={startSegmentRepeatIndex}");
            }

            IRepeatSegment[] endSegment = shapeGroup.Where(a => a.RepeatSegmentKind == RepeatSegmentKind.EndSegment).ToArray();

            if (endSegment.Any())
            {
                IRepeatSegment firstEndSegment = endSegment.First();
                int nEndSegmentCount = endSegment.Length;

                int endSegmentRepetIndex = firstEndSegment.RepeatIndex;
                // Unlike start segments, several end segments are allowed, but they must all share
                // the first one's RepeatIndex.
                bool endSegmentRepeatIndexIsSame = endSegment.All(a => a.RepeatIndex == endSegmentRepetIndex);

                // This mirrors the start check: LeftToRight expects the last group (3 of 4) and
                // RightToLeft expects group 0.
                bool bEndSegmentRepeatIndex = firstEndSegment.RepeatDirection switch
                {
                    RepeatDirection.LeftToRight => endSegmentRepetIndex == (nRepeatGroupCount - 1),
                    RepeatDirection.RightToLeft => endSegmentRepetIndex == 0,
                    _                         => false
                };
                sb.AppendLine($"    + Endbereiche vorhanden! Anzahl={nEndSegmentCount} RepeatIndex={endSegmentRepetIndex} CHECK-SAME-REPEATINDEX={endSegmentRepeatIndexIsSame} CHECK-REPEATINDEX={bEndSegmentRepeatIndex}");
            }

            IGrouping<int, IRepeatSegment>[] fillSegmentGroups = repeatGroup.Where(_group => _group.Any(a => a.RepeatSegmentKind == RepeatSegmentKind.FillSegment)).ToArray();

            // The flag is true when every repeat group but one contains a FillSegment, for example
            // 3 of 4 groups.
            bool badFillSegmentGroupsCount = fillSegmentGroups.Length == (repeatGroup.Length - 1);
            sb.AppendLine($"    + Anzahl von Gruppen mit FillingSegments={fillSegmentGroups.Length} CHECK-CountOfGrupsWithFillingSegments={badFillSegmentGroupsCount}");

            // These two counts run over all repeatSegments, not just the current shape group, so
            // every shape group reports the same totals.
            int countOfOpeningShapeSegments = repeatSegments.Count(a => a.ShapeStatus == ShapeStatus.OpeningShape);
            int countOfInsideShapeSegments  = repeatSegments.Count(a => a.ShapeStatus == ShapeStatus.InsideShape);
            // One more InsideShape than OpeningShape segment is expected, for example 3 opening
            // and 4 inside gives true.
            bool countIsOk = ((countOfInsideShapeSegments - 1) == countOfOpeningShapeSegments);
            sb.AppendLine($"    + Anzahl OpeningShape={countOfOpeningShapeSegments} InsideShape{countOfInsideShapeSegments}  CHECK-Count={countIsOk}");

            for (int i = 0; i < repeatGroup.Length; i++)
            {
                IGrouping<int, IRepeatSegment> group = repeatGroup[i];
                sb.AppendLine($"    + {group.Key}. RepeatGroup:");

                foreach (IRepeatSegment segment in group)
                {
                    // Writes a one-letter prefix naming the segment kind; any value outside these
                    // cases gets no prefix but still gets the detail line below.
                    switch (segment.RepeatSegmentKind)
                    {
                        case RepeatSegmentKind.Undefined:
                            sb.Append("        U-Segment:");
                            break;

                        case RepeatSegmentKind.StartSegment:
                            sb.Append("        S-Segment:");
                            break;

                        case RepeatSegmentKind.RepetitionSegment:
                            sb.Append("        R-Segment:");
                            break;

                        case RepeatSegmentKind.FillSegment:
                            sb.Append("        F-Segment:");
                            break;

                        case RepeatSegmentKind.EndSegment:
                            sb.Append("        E-Segment:");
                            break;

                        case RepeatSegmentKind.InvalidSegment:
                            sb.Append("        I-Segment:");
                            break;
                    }
                    // Positions are padded to width 3 and counts to width 2 so the columns line
                    // up.
                    sb.AppendLine($" [# {segment.Number,2}]:  {segment.StartPosition,3} .. {segment.EndPosition,3}  count={segment.Count,2}  Excess={segment.CntExcessWidth}  {segment.RepeatDirection}");
                }
            }
        }
    }

    /// <summary>
    /// This is also compiled only in DEBUG builds.
    /// </summary>
    [Conditional("DEBUG")]
    private static void Dump_KwStartTubeDatas(IReadOnlyList<KwStartTubeData> kwStartTubeDatas)
    {
        StringBuilder sb = new("=== Dump_KwStartTubeDatas ============================================================\n");
        sb.AppendLine($" kwStartTubeDatas:   Anzahl={kwStartTubeDatas.Count}");

        for (int i = 0; i < kwStartTubeDatas.Count; i++)
        {
            KwStartTubeData data = kwStartTubeDatas[i];
            IStartData startData = data.StartData;

            sb.AppendLine($"  {i,2}. \"{data.StartTubeName}\"");
            sb.AppendLine($"   -  WidthReduction: {data.WidthReduction,3}   SkipRowsPercentage: {data.SkipRowsPercentage}");
            // The span end is written as an inclusive index, Start + Count - 1. For example, Start
            // 10 and Count 5 prints 10..14, and a zero Count prints one less than Start.
            sb.AppendLine($"   -  RowIndex:       {data.RowIndex,3}  TubeSpan: {data.TubeSpan.Start,3}..{data.TubeSpan.Start + data.TubeSpan.Count - 1,3}  Count={data.TubeSpan.Count,3}");
            // StartData may be null; in that case only the name, width, row and span lines appear
            // for that tube.
            if (startData is not null)
            {
                sb.AppendLine("   -  StartData:");
                sb.AppendLine($"         UseDoubling: {startData.UseDoubling}");
                // L and R are the doubling widths on the left and right sides, printed next to the
                // element key or id.
                sb.AppendLine($"           DoublingElementKeyOrId:        {startData.DoublingElementKeyOrId}   L={startData.DoublingWidthLeft}  R={startData.DoublingWidthRight}");
                sb.AppendLine($"           DoublingDistanceToMiddleMode: {startData.DoublingDistanceToMiddleMode}  DoublingDistanceToMiddleFixedValue: {startData.DoublingDistanceToMiddleFixedValue} ");
                sb.AppendLine($"           DoublingDistanceToEachOtherMode: {startData.DoublingDistanceToEachOtherMode}  DoublingDistanceToEachOtherFixedValue: {startData.DoublingDistanceToEachOtherFixedValue} ");
                sb.AppendLine($"           DoublingStepAutoMoveMode: {startData.DoublingStepAutoMoveMode}");
                sb.AppendLine($"           DoublingShapeNarrowingLook: {startData.DoublingShapeNarrowingLook}  DoublingShapeOverlapWidthNarrowing: {startData.DoublingShapeOverlapWidthNarrowing}");
                // The inverse-doubling flag is printed with its own key or id and its left and
                // right widths, in the same format as the doubling line.
                sb.AppendLine($"         UseInverseDoubling: {startData.UseInverseDoubling}");
                sb.AppendLine($"           InverseDoublingElementKeyOrId: {startData.InverseDoublingElementKeyOrId}   L={startData.InverseDoublingWidthLeft}  R={startData.InverseDoublingWidthRight}");
            }
        }
    }

    #endregion
}

#endregion
