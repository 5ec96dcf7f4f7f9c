/*
 * Declares the private nested types used by the intarsia border process unit. Most of them are
 * plain field holders and enums for error codes, insert range kinds, border treatment kinds and
 * fpm properties to check. The only logic sits in BorderRangeInfo, whose two properties shift the
 * pattern edge by a feed correction.
 */
namespace Phx.Components.Technic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.State;

    public partial class ProcessUnitIntarsiaBorder : ProcessUnitTechnicBase, IProcessUnitIntarsiaBorder
    {
        private class Rectangle
        {
            public int columnIndexLeft;
            public int columnIndexRight;
            public int rowIndexBottom;
            public int rowIndexTop;
        }

        private class ErrorMessageCreatePatternElementFailed
        {
            public string keName;
            public PhxSpan<int> errorspan;
            public string searchAttribs;
            public int errorRowIndex;
        };

        private enum ErrorCode
        {
            NoError,
            ReferenceRowMissing,
            NotAllPositionsMatched,
            WeftYarnAndWeftFixRowsProblem,
        }

        private enum InsertTypeOfRange
        {
            Undefined,
            StartRange,
            RepeatRange,
            EndRange,
            StepRange,
            ExcessWidth
        }

        private enum BorderTreatment
        {
            Binding,
            Feed,
            TransitionCoarseToFine
        }

        private enum FpmPropertyToCheck
        {
            Binding,
            BorderFeed,
            MultigaugeBorder,
        }

        private partial class BorderRangeInfo
        {
            /// <summary>
            /// The edge column is Start on the left and Start + Count - 1 on the right. Shortening
            /// moves it inward by the correction, otherwise it moves outward.
            /// additionalPosForTransition always moves it outward. Example: feedRange.Count 5 and
            /// stepByFPM 3 give a correction of 2. On the right with Start 10, Count 6 and
            /// shortening, the edge is 10 + 5 - 2 = 13.
            /// </summary>
            public int FirstLastPositionAfterFeedCorrection
            {
                // Math.Max clamps the correction at zero, so a feed range no longer than the fpm
                // step never moves the edge.
                get
                {
                    /* steps can be bigger than 1 (fpm).
                    if steps are bigger than the fpmfactor (difference with +- 1) we have to add some pixels
                    */
                    var correction = Math.Max(0, feedRange.Count - this.stepByFPM);
                    if (isLeft)
                    {
                        if (isShortening)
                            return PatternSpan.Start + correction - additionalPosForTransition;
                        else
                            return PatternSpan.Start - correction - additionalPosForTransition;
                    }
                    else
                    {
                        if (isShortening)
                            return PatternSpan.Start + PatternSpan.Count - 1 - correction + additionalPosForTransition;
                        else
                            return PatternSpan.Start + PatternSpan.Count - 1 + correction + additionalPosForTransition;
                    }
                }
            }

            /// <summary>
            /// Applies the same correction as FirstLastPositionAfterFeedCorrection, but leaves out
            /// additionalPosForTransition.
            /// </summary>
            public PhxSpan<int> ModifiedSpan
            {
                get
                {
                    var correction = Math.Max(0, feedRange.Count - this.stepByFPM);
                    // On the left, start and count change together, so the right end stays fixed.
                    // Example: Start 10, Count 6, correction 2, widening gives (8, 8), still
                    // ending at 15.
                    if (isLeft)
                    {
                        if (isShortening)
                            return new(PatternSpan.Start + correction, PatternSpan.Count - correction);
                        else
                            return new(PatternSpan.Start - correction, PatternSpan.Count + correction);
                    }
                    else
                    {
                        // On the right only the count changes, so the start column stays fixed and
                        // the far end moves by the correction.
                        if (isShortening)
                            return new(PatternSpan.Start, PatternSpan.Count - correction);
                        else
                            return new(PatternSpan.Start, PatternSpan.Count + correction);
                    }
                }
            }
        }

        private class InsertInfo
        {
            public int fromPosKe;
            public int length;
            public InsertTypeOfRange typeRange;
            public int countInsert;
            public int toPosState;
        }
        private class RowInfo
        {
            public int rowIndexKe;

            public IRowData rowInPattern;
            public Key16 designColor;
            public Key16 ycDefinitionColor;
            public bool isInsertedRow;
        }

        private class InfoForRowInsert
        {
            public IStateDataBase srcState;
            public bool keWithMatching;
            public BorderTreatment borderTreatmentKind;
            public bool isLeft;
            public List<RowInfo> rows = new();
            public List<InsertInfo> ranges = new();
        }

        /// <summary>
        /// Keeps the row index, visible row number and row id next to the YC range and its border
        /// range, so they stay available with the range.
        /// </summary>
        private class JacquardRangeInfoBinding
        {
            public YcRangeInfo YcRangeInfo;
            public int originalRowIndex;
            public int originalVisRowNr;
            public uint originalRowId;
            public BorderRangeInfo borderRange;
        }
    }
}
