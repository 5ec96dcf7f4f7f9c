/*
 * Holds the ordered lines of one form shape element, expands them into a flat sequence and turns
 * their relative steps into absolute positions. Lines are added with AddLine. ExpandLines then
 * multiplies grouped runs, repeated lines and rest lines in place, and CalculateAbsolutCoordinates
 * chains each line's X and Y stepping from a shared start point. Move shifts that start point and
 * recalculates. CalculateBoundingBox and DoRasterize read the finished positions, so coordinates
 * need to be calculated after expansion and before those two are used.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Phx.Components.Business
{
    [DebuggerDisplay("{FormShapeElement.ShapeElement.ShapeElementType} #{FormShapeElement.Key}: Side={RotationType}, Count={Count}")]
    internal class FormShapeLines
    {
        private readonly List<FormShapeLine> formShapeLines = new List<FormShapeLine>();
        /// <summary>
        /// Origin from which CalculateAbsolutCoordinates chains the line positions; the StartPoint
        /// setter stores it without recalculating, unlike Move.
        /// </summary>
        private Position<int> startPoint = Position<int>.Empty;
        #region construction
        internal FormShapeLines(FormShapeElement formShapeElement, LineLocation lineLocation, RotationType rotation)
        {
            FormShapeElement = formShapeElement;
            LineLocation = lineLocation;
            RotationType = rotation;
        }
        #endregion
        #region properties
        internal int Count => formShapeLines.Count;
        internal FormShapeElement FormShapeElement { get; }
        internal LineLocation LineLocation { get; }
        internal RotationType RotationType { get; }
        internal IEnumerable<FormShapeLine> Lines => formShapeLines.AsEnumerable();
        /// <summary>
        /// Returns the first line whose key matches, or null when none does; the ushort overload
        /// compares against the same Key.Key value.
        /// </summary>
        internal FormShapeLine this[Key16 key] => formShapeLines.FirstOrDefault(line => line.Key.Key == key.Key);
        internal FormShapeLine this[ushort key] => formShapeLines.FirstOrDefault(line => line.Key.Key == key);
        /// <summary>
        /// Throws on an empty list, so DoRasterize requires at least one line.
        /// </summary>
        internal FormShapeLine FirstLine => formShapeLines.First();
        #endregion
        #region methods
        /// <summary>
        /// The first line added is flagged as first, and a single-step line whose shape line
        /// suppresses the first Y keeps no vertical step. The back-reference is set before the line
        /// joins the list.
        /// </summary>
        internal void AddLine(FormShapeLine newShapeLine)
        {
            if (formShapeLines.Count == 0)
            {
                newShapeLine.IsFirstLine = true;
            }
            if (newShapeLine.SteppingFactor == 1 && newShapeLine.ShapeLine.IsHandKnittingSuppressFirstYForSubLine)
            {
                newShapeLine.SteppingY = 0;
            }
            newShapeLine.FormShapeLines = this;
            formShapeLines.Add(newShapeLine);
        }
        internal void CalculateAbsolutCoordinates()
        {
            // Each line starts where the previous one ended: with a start of (0,2) and steps (1,3)
            // then (2,-8), the lines start at (0,2) and (1,5), and the running point ends at
            // (3,-3).
            Position<int> actPoint = startPoint;
            foreach (FormShapeLine line in formShapeLines)
            {
                line.StartPosition = actPoint;
                actPoint.X += line.SteppingX;
                actPoint.Y += line.SteppingY;
                // Lines flagged to keep vertical moves at the origin are cut off at Y = 0, and
                // their own SteppingY is enlarged by the overshoot so it matches the clamped
                // point; in the example above the second step becomes -5 and the point becomes
                // (3,0).
                if (actPoint.Y < 0 && line.ShapeLine.IsVerticalAlwaysToOriginForMainLine)
                {
                    line.SteppingY += Math.Abs(actPoint.Y);
                    actPoint.Y = 0;
                }
            }
        }
        internal ShapeBoundingBox CalculateBoundingBox()
        {
            // Collects the start and end of every line; an empty list yields the box as newly
            // constructed.
            ShapeBoundingBox shapeBoundingBox = new();
            if (formShapeLines.Count > 0)
            {
                foreach (FormShapeLine shapeLine in formShapeLines)
                {
                    shapeBoundingBox.Add(shapeLine.StartPosition);
                    shapeBoundingBox.Add(shapeLine.EndPosition);
                }
            }
            return shapeBoundingBox;
        }
        internal void Move(Position<int> offset)
        {
            // A zero offset changes nothing and skips the recalculation.
            if (offset.X != 0 || offset.Y != 0)
            {
                startPoint.X += offset.X;
                startPoint.Y += offset.Y;
                CalculateAbsolutCoordinates();
            }
        }
        internal void Move(Dimension<int> offset)
        {
            // Same as the Position overload, with Width and Height used as the X and Y shift.
            if (offset.Width != 0 || offset.Height != 0)
            {
                startPoint.X += offset.Width;
                startPoint.Y += offset.Height;
                CalculateAbsolutCoordinates();
            }
        }
        internal void ExpandLines()
        {
            // The order matters: grouping runs are copied first, then repeat expansion moves each
            // line's rest flag to the last copy of its sequence, so rest lines are inserted after
            // the whole sequence.
            if (formShapeLines.Count > 0)
            {
                // I.
                ExpandAllGroupingLines();
                // II.
                ExpandRepeatLines();
                // III.
                ExpandRestLines();
            }
        }
        internal void TraceData()
        {
            Trace.Indent();
            foreach (FormShapeLine line in formShapeLines)
            {
                line.TraceData();
            }
            Trace.Unindent();
        }
        internal Position<int> StartPoint
        {
            get => startPoint;
            set => startPoint = value;
        }
        protected void ExpandAllGroupingLines()
        {
            // Sub items are expanded in a first pass; afterwards each sub item whose main item has
            // a group id takes over that id and factor before the pass over all lines.
            ExpandGroupingLines(true); // first for sub items only
            // subitem uses former ranges
            foreach (FormShapeLine shapeLine in formShapeLines.Where(shapeLine => shapeLine.TableItemShapeLine.IsSubItem))
            {
                if (shapeLine.TableItemShapeLineMain.GroupFactorId != 0)
                {
                    shapeLine.GroupFactorId = shapeLine.TableItemShapeLineMain.GroupFactorId;
                    shapeLine.GroupFactor = shapeLine.TableItemShapeLineMain.GroupFactor;
                }
            }
            ExpandGroupingLines(false);
        }
        /// <summary>
        /// Finds a run of consecutive lines sharing the group id of its first line and inserts
        /// GroupFactor minus one copies of the whole run directly after it, then searches on past
        /// the inserted copies. For example, lines A and B with id 3 and factor 2 followed by C
        /// with id 0 become A, B, A', B', C, and the next search starts at C. With onlySubLines
        /// only the run's first line must be a sub item.
        /// </summary>
        protected void ExpandGroupingLines(bool onlySubLines)
        {
            // Every search accepts any GroupFactorId from 1 up; expanded lines carry id 0.
            int index = formShapeLines.FindIndex(x => (!onlySubLines || x.TableItemShapeLine.IsSubItem) && x.GroupFactorId >= 1);
            if (index >= 0)
            {
                ushort groupFactorId = formShapeLines[index].GroupFactorId;
                while (index >= 0)
                {
                    // The factor of the run's first line sets the total number of occurrences, so
                    // a factor of 0 or 1 adds no copies.
                    ushort lastIndex = formShapeLines[index].GroupFactor;
                    int endIndex;
                    bool currentLinesFound = false;
                    for (endIndex = index + 1; endIndex < formShapeLines.Count; endIndex++)
                    {
                        if (formShapeLines[endIndex].GroupFactorId != groupFactorId)
                        {
                            // Steps back to the last line still in the run; when the run reaches
                            // the end of the list the loop leaves endIndex at Count, and the check
                            // below steps back the same way.
                            endIndex--;
                            currentLinesFound = true;
                            break;
                        }
                    }
                    if (!currentLinesFound)
                    {
                        endIndex--;
                    }
                    for (int i = index; i <= endIndex; i++)
                    {
                        formShapeLines[i].IsGroupRepeatExpanded = true;
                    }
                    // Copies are inserted after endIndex, so the indices of the run itself stay
                    // valid while copying.
                    int insertPos = endIndex + 1;
                    for (ushort group = 1; group < lastIndex; group++)
                    {
                        for (int i = index; i <= endIndex; i++)
                        {
                            formShapeLines.Insert(insertPos++, new FormShapeLine(formShapeLines[i], this, false));
                        }
                    }
                    index = formShapeLines.FindIndex(insertPos, x => (!onlySubLines || x.TableItemShapeLine.IsSubItem) && x.GroupFactorId >= 1);
                    if (index >= 0)
                    {
                        groupFactorId = formShapeLines[index].GroupFactorId;
                    }
                }
            }
        }
        protected void ExpandRestLines()
        {
            // After each insertion the search restarts at the beginning, so the loop ends only
            // once no line reports HasRest; each flagged line gets one copy, built with the
            // constructor's last argument true, right after it.
            int index = formShapeLines.FindIndex(x => x.HasRest);
            while (index >= 0)
            {
                FormShapeLine prevShapeLine = formShapeLines[index];
                prevShapeLine.HasRest = false;
                FormShapeLine firstRestLine = new(prevShapeLine, this, true);
                formShapeLines.Insert(index + 1, firstRestLine);
                index = formShapeLines.FindIndex(x => x.HasRest);
            }
        }
        protected void ExpandRepeatLines()
        {
            // Lines that are not repeated count as the last line of their own sequence.
            formShapeLines.Where(x => x.SteppingFactor == 1).ForEach(x => x.IsLastRepeatedLine = true);
            // to speed things up use FindIndex instead of moving index around
            int index = formShapeLines.FindIndex(x => x.SteppingFactor > 1);
            // Expands the first line with a factor above 1 into that many lines in total: a factor
            // of 3 at index 2 inserts copies at 3 and 4, and index 4 becomes the last repeated
            // line.
            while (index >= 0)
            {
                FormShapeLine lastShapeLine = formShapeLines[index];
                ushort repeatCnt = lastShapeLine.SteppingFactor;
                lastShapeLine.IsLineRepeatExpanded = true;
                // repeat lines after it
                for (ushort repeat = 1; repeat < repeatCnt; repeat++)
                {
                    // line in sequence is not last line
                    FormShapeLine repeatShapeLine = new(lastShapeLine, this, false);
                    // Only the last line of the sequence may carry the rest flag, which is copied
                    // from the original below.
                    repeatShapeLine.HasRest = false;
                    formShapeLines.Insert(index + repeat, repeatShapeLine);
                }
                // last line of a sequence
                int lastIndex = index + repeatCnt - 1;
                formShapeLines[lastIndex].IsLastRepeatedLine = true;
                formShapeLines[lastIndex].HasRest = lastShapeLine.HasRest;
                lastShapeLine.HasRest = false;
                // The suppressed first Y applies to the original only; the copies were made before
                // this and keep their vertical step.
                if (lastShapeLine.ShapeLine.IsHandKnittingSuppressFirstYForSubLine)
                {
                    lastShapeLine.SteppingY = 0;
                }
                // The search restarts from the start, so the loop ends only when no line reports a
                // SteppingFactor above 1.
                index = formShapeLines.FindIndex(x => x.SteppingFactor > 1);
            }
        }
        internal void DoRasterize(RasterFormShapeElementInfo rasterFormShapeElementInfo, TemporaryRasterMatrix tempRasterMatrix)
        {
            // The element's raster position is the start of the first line, which throws when
            // there are no lines.
            rasterFormShapeElementInfo.PositionX = FirstLine.StartPosition.X;
            rasterFormShapeElementInfo.PositionY = FirstLine.StartPosition.Y;
            rasterFormShapeElementInfo.Border = RasterBorderType.NoBorder;
            bool isFirst = true;
            foreach (FormShapeLine formShapeLine in formShapeLines)
            {
                // isFirst is passed by reference and is true only for the first call; it is reset
                // afterwards whatever the line did with it.
                formShapeLine.DoRasterize(rasterFormShapeElementInfo, tempRasterMatrix, ref isFirst);
                isFirst = false;
            }
        }

        /// <summary>
        /// First non-zero vertical step among the lines, or 0 when every line steps only
        /// horizontally or not at all; FirstXStepping does the same for X.
        /// </summary>
        internal int FirstYStepping => formShapeLines.FirstOrDefault(line => line.SteppingY != 0)?.SteppingY ?? 0;
        internal int FirstXStepping => formShapeLines.FirstOrDefault(line => line.SteppingX != 0)?.SteppingX ?? 0;

        /// <summary>
        /// Returns a single-axis step from the first line that moves at all. Pure horizontal or
        /// vertical steps are kept; for a diagonal step a negative Y keeps only X, otherwise only Y
        /// is kept, so (3,-2) gives (3,0) and (3,2) gives (0,2). With no moving line the result is
        /// Dimension&lt;int&gt;.Empty.
        /// </summary>
        internal Dimension<int> GetFirstStepping()
        {
            foreach (FormShapeLine line in formShapeLines)
            {
                int stepx = line.SteppingX;
                int stepy = line.SteppingY;

                if (stepx != 0 && stepy == 0)
                    return new Dimension<int>(line.SteppingX, 0);
                if (stepy != 0 && stepx == 0)
                    return new Dimension<int>(0, line.SteppingY);

                if (stepy != 0 && stepx != 0)
                {
                    if (stepy < 0 && stepx != 0)
                        return new Dimension<int>(line.SteppingX, 0);

                    if (stepy != 0)
                        return new Dimension<int>(0, line.SteppingY);

                    if (stepx != 0)
                        return new Dimension<int>(line.SteppingX, 0);
                }
            }

            return Dimension<int>.Empty;
        }

        #endregion
    }
}
