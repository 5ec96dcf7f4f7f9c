/*
 * Finds the rectangular areas of a pattern's needle rows that carry a given range mark, with X as
 * the needle position and Y as the row index. GetArea checks whether one mark fills a single solid
 * rectangle and returns Rectangle.Empty when it does not. GetAreas scans every row's ranges and
 * grows rectangles per mark value, joining a range to any rectangle of the same mark that it
 * overlaps in the row above.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using CartesianRectangle = System.Drawing.Rectangle;

namespace Phx.Components.Business;
class PatternElementRepetitionUtilities
{
    internal static CartesianRectangle GetArea(IStateDataBase stateData, NeedleRangeMark needleRangeMark)
    {
        // The first and last rows that contain the mark anywhere set the vertical extent. The rows
        // between them are checked in the loop below.
        IRowData? start = stateData.Rows.FirstOrDefault(a => a.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).Occurrences.Contains(needleRangeMark));
        IRowData? end = stateData.Rows.LastOrDefault(a => a.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).Occurrences.Contains(needleRangeMark));

        if (start is null || end is null)
        {
            return CartesianRectangle.Empty;
        }

        // The column span comes from the start row alone. Every row up to end must repeat it
        // exactly.
        int indexStart = start.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).IndexOf(a => a == needleRangeMark);
        int indexEnd = start.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).LastIndexOf(a => a == needleRangeMark);

        for (int i = start.RowIndex; i <= end.RowIndex; i++)
        {
            List<NeedleRangeMark> marks = stateData.GetRowByIndex(i).GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).ToList();

            int index = marks.IndexOf(needleRangeMark);
            int indexLast = marks.LastIndexOf(needleRangeMark);

            // A row whose mark starts or ends at other positions, or that lacks the mark (index
            // -1), breaks the rectangle.
            if (indexStart != index || indexEnd != indexLast)
            {
                return CartesianRectangle.Empty;
            }

            for (int j = indexStart; j <= indexEnd; j++)
            {
                // Any other mark between the first and last position means the span has a gap.
                if (marks[j] != needleRangeMark)
                {
                    return CartesianRectangle.Empty;
                }
            }
        }

        // For example, a mark filling columns 3..5 in rows 2..4 gives X=3, Y=2, Width=3, Height=3.
        return new CartesianRectangle(indexStart, start.RowIndex, indexEnd - indexStart + 1, end.RowIndex - start.RowIndex + 1);
    }

    internal static Dictionary<NeedleRangeMark, List<CartesianRectangle>> GetAreas(IStateDataBase stateData)
    {
        Dictionary<NeedleRangeMark, List<CartesianRectangle>> areas = new Dictionary<NeedleRangeMark, List<CartesianRectangle>>();

        for (int i = 0; i < stateData.NrOfRows; i++)
        {
            foreach (var range in stateData.GetRowByIndex(i).GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).GetRanges().ToArray())
            {
                if (!areas.ContainsKey(range.Value))
                {
                    areas[range.Value] = [];
                }

                // Each range becomes a one-row rectangle. Its Count is the width.
                var rectangle = new CartesianRectangle(range.Span.Start, i, range.Span.Count, 1);
                var testRectangle = rectangle;
                // Moving the top up one row lets the test hit rectangles ending at row i-1 whose
                // columns overlap. Rectangles that only touch side by side are not hit, because
                // IntersectsWith needs a real overlap. Row 0 at (2,0,3,1) and row 1 at (3,1,4,1)
                // union to (2,0,5,2).
                testRectangle = CartesianRectangle.FromLTRB(testRectangle.Left, testRectangle.Top - 1, testRectangle.Right, testRectangle.Bottom);
                var intersectionRects = areas[range.Value].Where(a => a.IntersectsWith(testRectangle)).ToArray();
                if (intersectionRects.Any())
                {
                    foreach (var rect in intersectionRects)
                    {
                        int iRect = areas[range.Value].IndexOf(rect);
                        // An earlier merge in this loop may already have overwritten this entry,
                        // so IndexOf can return -1.
                        if (iRect >= 0)
                        {
                            areas[range.Value][iRect] = CartesianRectangle.Union(rect, rectangle);

                            // The grown bounding box can now overlap other rectangles of the same
                            // mark. These are unioned in, and all of them are set to the merged
                            // rectangle.
                            var touching = areas[range.Value].Where(a => a.IntersectsWith(areas[range.Value][iRect])).ToArray();
                            foreach (var rect2 in touching)
                            {
                                areas[range.Value][iRect] = CartesianRectangle.Union(rect2, areas[range.Value][iRect]);
                            }

                            foreach (var rect2 in touching)
                            {
                                int iRect2 = areas[range.Value].IndexOf(rect2);
                                if (iRect2 >= 0)
                                {
                                    areas[range.Value][iRect2] = areas[range.Value][iRect];
                                }
                            }
                        }
                    }

                    // Merging leaves equal copies in the list, and the HashSet reduces them to one
                    // each.
                    var hash = areas[range.Value].ToHashSet();
                    if (hash.Count != areas[range.Value].Count)
                    {
                        areas[range.Value].Clear();
                        areas[range.Value].AddRange(hash);
                    }
                }
                else
                {
                    areas[range.Value].Add(rectangle);
                }
            }
        }

        return areas;
    }
}
