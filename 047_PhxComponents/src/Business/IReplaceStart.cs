using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business
{
    /// <summary>
    /// Fixed interface identifier for COM interop. Changing it gives the interface a different
    /// identity to any code that looks it up by this value.
    /// </summary>
    [Guid("E3B8E00B-2820-4F82-9B8C-C6A7F6B656EF")]
    public interface IReplaceStart
    {
        /// <summary>
        /// Inserting start double flat form data into tube pattern.
        /// </summary>
        void InsertFormDataForStart([NotNull] ISinglePatternStateDataBase singlePatternState, Key16 startModuleKey,
            PhxSpan<int> checkRange);

        /// <summary>
        /// Puts knitting segments in tubes.<br />
        /// The user has specified in the dialog how many tudes from the start should be inserted
        /// and what information should be included in the first tube.<br />
        /// The tubes are then filled with knitting segments of different lengths.
        /// </summary>
        IReadOnlyList<TubeInfo> CreateTubeInfos(IDesignStateData targetDesignState,
            IRowData firstCheckRowL1, IRowData firstCheckRowL0,
            PhxSpan<int> checkRange);

        /// <summary>
        /// Changed the grid positions in the supplied tube information data with the data in <paramref name="kwStartTubeDatas" />.
        /// </summary>
        void ModifyTubeInfosOfPatternWithStartTubeData(IReadOnlyList<TubeInfo> tubeInfosOfPattern,
            IReadOnlyList<KwStartTubeData> kwStartTubeDatas, IReadOnlyList<KwStartTubeKind> startTubeKinds);

        void SetMultiNarrowingKw(IRowData firstRowAfterStart, IStartData startDataOfTube, bool isAlwaysCalculate,
            IRegionizedModuleData startRegionizedModule, TubeInfo tubeInfoOfPattern);

        void SetMultiWideningKw(IRowData firstRowAfterStart, IStartData startDataOfTube, bool isAlwaysCalculate,
            IRegionizedModuleData startRegionizedModule, TubeInfo tubeInfoOfPattern);

        /// <summary>
        /// all infos which should be shown to the user
        /// </summary>
        [NotNull]
        IReadOnlyList<IEvidenceMessageData> EvidenceMessages { get; }

        /// <summary>
        /// Remove outside form columns.
        /// </summary>
        bool IsRemoveOutsideFormColumnsActive { get; set; }

        /// <summary>
        /// Remove outside form rows.
        /// </summary>
        bool IsRemoveOutsideFormRowsActive { get; set; }

        bool UpdateDoublingSteppingTable(IDesignStateData designState, IStartData targetStart);

        void InsertStart([NotNull] ISinglePatternStateDataBase singlePatternState, [NotNull] IStartData sourceStart);
        /// <summary>
        /// The two overloads differ only in how the source start is given: as start data or as a
        /// key or id of its knitting element.
        /// </summary>
        void InsertFirstStartKw([NotNull] ISinglePatternStateDataBase singlePatternState, [NotNull] IStartData sourceStart, IReadOnlyList<KwStartTubeData> kwStartTubeDatas);
        void InsertFirstStartKw([NotNull] ISinglePatternStateDataBase singlePatternState, UnionKeKeyOrId sourceStartElementKeyOrId, IReadOnlyList<KwStartTubeData> kwStartTubeDatas);

        bool RemoveStart([NotNull] ISinglePatternStateDataBase spState, UnionKeKeyOrId startKnittingElement);

        void SetStartDataToEmpty([NotNull] IStartData start);

        bool RemoveFirstStartKw([NotNull] ISinglePatternStateDataBase spState, UnionKeKeyOrId startKnittingElement);

        void InsertPickingUp([NotNull] IDesignStateData designState, UnionKeKeyOrId pickingUpKnittingElement);

        int InsertPickingUp([NotNull] IPatternElementStateData peState, UnionKeKeyOrId pickingUpKnittingElement);
        bool RemovePickingUp([NotNull] IDesignStateData designState, UnionKeKeyOrId pickingUpKnittingElement);
        bool RemovePickingUp([NotNull] IPatternElementStateData peState, UnionKeKeyOrId pickingUpKnittingElement);

        /// <summary>
        /// Add a start to a pattern element (design or module) and show dlg for parameter.
        /// </summary>
        /// <returns> Returns height of the start without the grading.
        /// If error is happened the return value is 0.
        /// </returns>
        int InsertStart([NotNull] IPatternElementData patternElement, [NotNull] ISingleShapeData singleShape,
            [NotNull] IStartData startDataToInsert,
            StartDataSource startDataSource, int heightOfStartDefinedByGrading);

        /// <summary>
        /// Inserted columns of left side of start.
        /// </summary>
        int InsertedColumnsOfLeftSide { get; }

        /// <summary>
        /// Inserted columns of right side of start.
        /// </summary>
        int InsertedColumnsOfRightSide { get; }

        /// <summary>
        /// Returns the row range marks of a start.<br />
        /// The keys <paramref name="rowRangeMarkKeys" /> define which marks will be returned.
        /// </summary>
        /// <param name="rowRangeMarkKeys"> See description of the method. </param>
        /// <param name="startRegionizedModuleData"> Data of the start module. </param>
        /// <param name="is1X1Technic"> "True" when the technic is PIK_PIK. </param>
        /// <returns> All marks as enumerable of <see cref="ControlDataRange" />. </returns>
        [NotNull]
        IEnumerable<ControlDataRange> GetRowRangeMarksOfStart([CanBeNull] Key16[] rowRangeMarkKeys,
            [NotNull] IRegionizedModuleData startRegionizedModuleData, bool is1X1Technic);

        /// <summary>
        /// Get first and last row of the start.
        /// </summary>
        /// <param name="startKnittingElement">      Key Or GridPosition of the knitting element. </param>
        /// <param name="designState">               Actual design state. </param>
        /// <param name="firstRow">                  First row of the insertion. </param>
        /// <param name="lastRow">                   Last row of the insertion. </param>
        /// <returns>                                Bool if start knitting element is found. </returns>
        bool GetFirstAndLastRowOfInsertedStart(UnionKeKeyOrId startKnittingElement, [NotNull] ISinglePatternStateDataBase designState,
            out IRowData firstRow, out IRowData lastRow);

        /// <summary>
        /// Get first and last row of an insertion.
        /// </summary>
        /// <param name="startKnittingElement">      Key Or GridPosition of the knitting element. </param>
        /// <param name="patternElement">            Knitting element with pattern data. </param>
        /// <param name="firstRow">                  First row of the insertion. </param>
        /// <param name="lastRow">                   Last row of the insertion. </param>
        /// <returns>                                Bool if start knitting element is found. </returns>
        bool GetFirstAndLastRowOfInsertedStart(UnionKeKeyOrId startKnittingElement, [NotNull] IPatternElementData patternElement,
            out IRowData firstRow, out IRowData lastRow);

        /// <summary>
        ///  Get all inserted columns due to the start.
        /// </summary>
        /// <param name="startKnittingElement">      Key Or GridPosition of the knitting element. </param>
        /// <param name="state">					 Actual state. </param>
        /// <param name="leftExcessColumns">	     List with all columns of left side inserted due to start. </param>
        /// <param name="rightExcessColumns">		 List with all columns of right side inserted due to start. </param>
        /// <returns>bool if start knitting element is found.</returns>
        bool GetLeftAndRightExcessWidthOfInsertedStart(UnionKeKeyOrId startKnittingElement,
            [NotNull] IStateDataBase state,
            out IReadOnlyList<IColumnData> leftExcessColumns, out IReadOnlyList<IColumnData> rightExcessColumns);


        void Dump_KwStart_InsideShapeSpans(IDesignStateData designState);

        void Dump_KwStart_TubeInfos(IDesignStateData designState);

        void Dump_TubeInfos(IDesignStateData targetDesignState, IReadOnlyList<TubeInfo> tubeInfos);

        void Dump_KwStart_RepeatSegements(IModuleStateData keStateData);

        void CalculateAndDumpInsertRangesForKwStart(IDesignStateData targetDesignState,
            IModuleStateData keStateData);

        public class TubeInfo
        {
            /// <summary>
            /// Both lists are created once in the constructor and never replaced, so they are never
            /// null and callers fill them through the properties below.
            /// </summary>
            readonly List<(KwLayer layer, PhxSpan<int> openingRange)> _openingRanges;
            readonly List<PhxSpan<int>> _insideShapeRanges;

            public TubeInfo()
            {
                _openingRanges = new List<(KwLayer layer, PhxSpan<int> openingRange)>();
                _insideShapeRanges = new List<PhxSpan<int>>();
            }

            public int Index { get; set; }
            public int From { get; set; }
            public int To { get; set; }

            /// <summary>
            /// True as soon as any opening range has been added, whichever layer it belongs to.
            /// </summary>
            public bool HasOpenings => _openingRanges.Any();

            public List<(KwLayer layer, PhxSpan<int> openingRange)> OpeningRanges
            {
                // Returns the live list, not a copy, so adding or removing entries changes this
                // tube directly.
                [NotNull] get => _openingRanges;
            }

            public List<PhxSpan<int>> InsideShapeRanges
            {
                // Also the live list. Inside ranges added here appear in Ranges tagged as not an
                // opening.
                [NotNull] get => _insideShapeRanges;
            }


            /// <summary>
            /// Built afresh on each read as a merged, sorted copy of both lists. Editing the result
            /// does not change the tube, and the layer of each opening is dropped.
            /// </summary>
            [NotNull]
            public List<(PhxSpan<int> span, bool isOpening)> Ranges
            {
                get
                {
                    var list = new List<(PhxSpan<int> span, bool isOpening)>();

                    _insideShapeRanges.ForEach(span => { list.Add((span, false)); });
                    _openingRanges.ForEach(opening => { list.Add((opening.openingRange, true)); });

                    // Ordered by start only and ends are ignored. List.Sort is not stable, so two
                    // ranges with the same start may come out in either order. For example, an
                    // opening starting at 0 and an inside range starting at 5 give the opening
                    // first, then the inside range.
                    list.Sort((range1, range2) => range1.span.Start < range2.span.Start
                        ? -1
                        : range1.span.Start > range2.span.Start
                            ? 1
                            : 0);

                    return list;
                }
            }

            /// <summary>
            /// Stored as ushort, so the excess width per side is limited to 0 to 65535 columns.
            /// </summary>
            public ushort InsertExcessWidthLeft { get; set; }

            /// <summary>
            /// Same range limit as the left side; a value above 65535 cannot be stored.
            /// </summary>
            public ushort InsertExcessWidthRight { get; set; }
        }
    }
}
