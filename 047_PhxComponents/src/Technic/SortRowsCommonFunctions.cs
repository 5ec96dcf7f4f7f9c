/*
 * Snapshots every state row into patternDataByRowIndex, splits each row into pattern span units,
 * and later writes rearranged source entries back into the state rows. Initialize reads tables and
 * defaults from StateData, lists used modules that have connection points and, when asked, takes
 * the snapshot and computes the spans, keeping any errors in errorMessages with one message per
 * kind. DoExpand walks a caller's SrcAndDestDataRow array from its last entry backwards against
 * the last state rows, inserting or removing rows. For each row it calls SetDataToDestination,
 * which moves the bound spans' needle and control data in and reshapes the row to its shape spans.
 * DoExpand depends on fields and the snapshot that Initialize sets up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Keeps state between calls. keData and patternDataByRowIndex are rebuilt by each snapshot and
    /// changedRows is reset by each DoExpand. keKeysWithMultigauge, rowsWithInvalidKeOffset and
    /// errorMessages are only ever added to, so their contents carry over into later Initialize
    /// calls on the same instance.
    /// </summary>
    internal class SortRowsCommonFunctions : ISortRowsCommonFunctions
    {
        #region [Private/protected Methods/Properties/Variables]

        #region Interface components

        /// <summary>
        /// One SortRowsPatternData per state row, stored under the row's RowIndex by
        /// GetPatternDataAndSave. It stays null until Initialize runs with doGetAndSavePatternData
        /// set. Span calculation reads only this snapshot, and SetDataToDestination reads each
        /// source row's control data from it rather than from the live row.
        /// </summary>
        private SortRowsPatternData[] patternDataByRowIndex;
        /// <summary>
        /// Resolved anew in each Initialize and given StateData as its State before the snapshot.
        /// It computes Yc ranges for rows that have none stored, and SetStitchLength and
        /// EvaluateStitchLength go through it when spans move.
        /// </summary>
        private IProcessUnitSharedMethods sharedMethods;

        /// <summary>
        /// Keys of used modules that have a nonzero ValidOfVersion and connections, rebuilt by
        /// SearchLocalizedKesWithConnectionPoints. With DoPatternSpansByConnectionPointModules set,
        /// a needle whose Ke key's UnFlaggedKey is in this list gets its span from
        /// GetPatternKeInstance instead of the plain color scan.
        /// </summary>
        private readonly List<Key16> localizedKesWithConnectionPoints = new List<Key16>();
        /// <summary>
        /// Ke keys already found to belong to a MultiGauge module, so the multigauge pass in
        /// CalculatePatternSpanData looks each such key up with GetRegionizedModule only once. Keys
        /// found not to be MultiGauge are not cached and are looked up again for every needle that
        /// carries them.
        /// </summary>
        private readonly List<KeKey16> keKeysWithMultigauge = new List<KeKey16>();
        /// <summary>
        /// Holds, per Ke key, the module, its connection point list, the carriage directions of its
        /// rows and every Ke instance built so far. Entries are added lazily by
        /// GetKeDataWithConnectionPoints on the first needle that needs one. The map is cleared at
        /// the start of each snapshot, since the instances' spans name row indices of that
        /// snapshot. A key that fails the checks gets no entry, so it is checked again on each
        /// later needle.
        /// </summary>
        private readonly Dictionary<KeKey16, SortRowsKeData> keData = new Dictionary<KeKey16, SortRowsKeData>();
        /// <summary>
        /// Stitch length table, asked per key whether its power tension setting is SwingStroke when
        /// knit rows are split by stitch length.
        /// </summary>
        private ITableRefStitchLength tableStitchLength;
        /// <summary>
        /// Key of the default front stitch length control data, read once per Initialize and handed
        /// to EvaluateStitchLength when a destination row's stitch lengths are rebuilt;
        /// defaultCdStitchLengthRear is the rear counterpart.
        /// </summary>
        private Key16? defaultCdStitchLengthFront;
        private Key16? defaultCdStitchLengthRear;
        /// <summary>
        /// RowIds of source rows that gave up at least one bound span during the current DoExpand.
        /// SetDataToDestination checks this list, so a row that only lost data and binds nothing
        /// from other rows still has its stitch lengths re-evaluated.
        /// </summary>
        private readonly List<uint> changedRows = new List<uint>();

        #endregion

        /// <summary>
        /// Builds the selection query that points an error message at one needle of one row;
        /// resolved once when the instance is created.
        /// </summary>
        private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

        /// <summary>
        /// Control data kinds copied from a source row into the destination row when one of its
        /// spans moves. Initialize fills it with every ControlDataKind except four that
        /// SetDataToDestination looks at separately.
        /// </summary>
        HashSet<ControlDataKind> controlData;
        /// <summary>
        /// Holds at most one message per kind: the first problem creates the message, and later
        /// ones of the same kind only add selection queries or pin positions to it.
        /// GetPatternDataAndSave succeeds only while this is empty, and Initialize copies the
        /// entries into Messages when it fails.
        /// </summary>
        private readonly Dictionary<SortRowsCommonFunctionsMessageKind, EvidenceMessage> errorMessages = new Dictionary<SortRowsCommonFunctionsMessageKind, EvidenceMessage>();

        /// <summary>
        /// Rows that reported an invalid Ke offset, repeats included. A later report adds a pin
        /// position only if its row is more than 10 rows away from every listed row. Example: after
        /// rows 3 and 8, row 20 (17 and 12 away) gets a pin, while row 12 (9 and 4 away) only gets
        /// a selection query.
        /// </summary>
        List<int> rowsWithInvalidKeOffset = new List<int>();

        #endregion

        #region [Interface members]

        #region Properties

        /// <summary>
        /// Must be set before Initialize. Every table, default and row used here comes through it,
        /// and DoExpand inserts and removes its rows.
        /// </summary>
        public ITechnicStateData StateData { get; set; }
        public ITableRefYc TableYcColor { get; set; }
        public ITableRefPlatingYarnCarrier TablePlatingYc { get; set; }
        public ITableRefMultiSystemYarnCarrier TableMultiSystemYc { get; set; }
        /// <summary>
        /// Set to true only at the end of a successful Initialize.
        /// </summary>
        public bool IsInitialized { get; private set; }
        /// <summary>
        /// Read during the snapshot, so it must be set before Initialize. When true, a default
        /// stitch length control data with a valid nonzero key is still kept in the snapshot.
        /// CalculatePatternSpanData then splits knit rows wherever the effective stitch length
        /// changes and tags spans whose stitch length uses SwingStroke.
        /// </summary>
        public bool DoPatternSpansByStitchLengthExtraRow { get; set; }
        /// <summary>
        /// Read during the snapshot. When true, needles of Ke modules listed in
        /// localizedKesWithConnectionPoints form spans from their Ke instances, and the total span
        /// count is checked against its limit.
        /// </summary>
        public bool DoPatternSpansByConnectionPointModules { get; set; }
        /// <summary>
        /// Created anew by each Initialize, so AddMessage must not be called before the first
        /// Initialize.
        /// </summary>
        public List<EvidenceMessage> Messages { get; private set; }

        #endregion

        #region Methods

        #region Inits

        /// <summary>
        /// Order matters here. The tables and sharedMethods must be set before the snapshot, and
        /// the Ke search must run before it because span calculation reads its result. With
        /// doGetAndSavePatternData false, only the setup and the Ke search run, the result is true,
        /// and patternDataByRowIndex keeps whatever an earlier call left.
        /// </summary>
        public bool Initialize(bool doGetAndSavePatternData)
        {
            // These color tables are the ones IsAnySameYarnfeederUsed and GetYcColors resolve Yc
            // definitions against.
            this.TableYcColor = this.StateData.SinglePattern.Order.TableYc;
            this.TablePlatingYc = this.StateData.SinglePattern.Order.TablePlatingYarnCarrier;
            this.TableMultiSystemYc = this.StateData.SinglePattern.Order.TableMultiSystemYarnCarrier;
            this.Messages = new List<EvidenceMessage>();
            this.sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
            // State must be assigned before GetPatternDataAndSave, which calls
            // ComputeYcRangesOfRowByDataOnly on this instance.
            this.sharedMethods.State = this.StateData;
            this.tableStitchLength = this.StateData.PatternProject.TableStitchLength;
            // Both defaults are read once here and are used only later, when SetDataToDestination
            // hands them to EvaluateStitchLength.
            this.defaultCdStitchLengthFront =
                this.StateData.DefaultControlData.Get<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).Key;
            this.defaultCdStitchLengthRear = this.StateData.DefaultControlData.Get<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).Key;
            // Starts from every defined ControlDataKind. CarriageDirection is written by
            // SetDataToDestination through CalculatedCarriageDirection, and Stroke, SintralPrint
            // and SintralFunction are looked at separately there, so none of the four is copied by
            // CopyControlData as part of this set.
            this.controlData = ((ControlDataKind[])Enum.GetValues(typeof(ControlDataKind))).ToHashSet();
            this.controlData.Remove(ControlDataKind.CarriageDirection);
            this.controlData.Remove(ControlDataKind.Stroke);
            this.controlData.Remove(ControlDataKind.SintralPrint); // to remove, do it only for found spans, because messages may be added
            this.controlData.Remove(ControlDataKind.SintralFunction); // to remove, do it only for found spans, because messages may be added

            // Also refreshes UsedInformation, which GetKeDataWithConnectionPoints later relies on
            // when the snapshot builds Ke instances.
            this.SearchLocalizedKesWithConnectionPoints();
            // The && short-circuits, so without the flag no snapshot is taken and the method goes
            // straight to success.
            if (doGetAndSavePatternData && !this.GetPatternDataAndSave()) {
                // Reached only on failure. Every collected error, one per kind, is moved into the
                // public message list for the caller.
                foreach (var msg in this.errorMessages) {
                    this.Messages.Add(msg.Value);
                }
                return false;
            }

            this.IsInitialized = true;
            return true;
        }

        #endregion

        #region General methods

        #region Get data methods

        /// <summary>
        /// Returns the field itself, so the caller sees later rebuilds, and any change it makes
        /// affects span calculation.
        /// </summary>
        public IList<Key16> GetLocalizedKesWithConnectionPoints()
        {
            return this.localizedKesWithConnectionPoints;
        }

        /// <summary>
        /// Returns the snapshot array itself, which is null before the first snapshot.
        /// </summary>
        public SortRowsPatternData[] GetPatternDataByRowIndex()
        {
            return this.patternDataByRowIndex;
        }

        /// <summary>
        /// Reports whether two Yc definitions share at least one main color, and sets
        /// areAllSameYarnFeeders when their color sets are equal. Plating Yc colors are expanded to
        /// their nonzero component keys before the comparison. Example: a plating definition with
        /// components A and B against a plain one with main color A gives true, with
        /// areAllSameYarnFeeders false and isPlatingColor true.
        /// </summary>
        public bool IsAnySameYarnfeederUsed(Key16 ycDefinition1, Key16 ycDefinition2, out bool areAllSameYarnFeeders,
            out bool isPlatingColor)
        {
            // isPlatingColor starts false and, once a plating Yc color has been expanded, stays
            // true even when the method returns false. areAllSameYarnFeeders is assigned on every
            // return path.
            isPlatingColor = false;

            if (ycDefinition1.Key == ycDefinition2.Key) {
                areAllSameYarnFeeders = true;
                isPlatingColor = ycDefinition1.GetTableColorType() == TableColorTypes.PlatingColor;
                return true;
            }

            // Different keys can still share a main number, which counts as the same Yc without
            // any table lookup.
            var color1MainColorNumber = ycDefinition1.GetColorKeyMainNumber();
            var color2MainColorNumber = ycDefinition2.GetColorKeyMainNumber();

            if (color1MainColorNumber == color2MainColorNumber) {
                areAllSameYarnFeeders = true;
                isPlatingColor = ((Key16)color1MainColorNumber).GetTableColorType() == TableColorTypes.PlatingColor;
                return true;
            }

            IList<Key16> allMainColorKeysOfColor1;
            // A plating Yc color stands for several components, taken from TablePlatingYc; any
            // other type stands only for its main number.
            if (ycDefinition1.GetTableColorType() == TableColorTypes.PlatingYcColor) {
                var platingYarnCarrierItem = this.TablePlatingYc[ycDefinition1];
                allMainColorKeysOfColor1 = platingYarnCarrierItem.NonZeroYcColorKeys.ToList();
                isPlatingColor = true;
            }
            else {
                allMainColorKeysOfColor1 = new List<Key16> { (Key16)color1MainColorNumber };
            }

            IList<Key16> allMainColorKeysOfColor2;
            if (ycDefinition2.GetTableColorType() == TableColorTypes.PlatingYcColor) {
                var platingYarnCarrierItem = this.TablePlatingYc[ycDefinition2];
                allMainColorKeysOfColor2 = platingYarnCarrierItem.NonZeroYcColorKeys.ToList();
                isPlatingColor = true;
            }
            else {
                allMainColorKeysOfColor2 = new List<Key16> { (Key16)color2MainColorNumber };
            }

            // Containment in both directions compares the lists as sets, ignoring order and
            // repeats. Two empty lists also pass both All checks and count as equal.
            if (allMainColorKeysOfColor1.All(c => allMainColorKeysOfColor2.Contains(c)) &&
                allMainColorKeysOfColor2.All(c => allMainColorKeysOfColor1.Contains(c))) {
                areAllSameYarnFeeders = true;
                return true;
            }

            // Partial overlap: some component is shared, but the sets differ.
            if (allMainColorKeysOfColor1.Any(c => allMainColorKeysOfColor2.Contains(c))) {
                areAllSameYarnFeeders = false;
                return true;
            }

            areAllSameYarnFeeders = false;
            return false;
        }

        #endregion

        /// <summary>
        /// Writes the caller's source entries into the state rows. Entry i is paired with state row
        /// tmpDstRowIndex, both counting down from the end. Inserted entries get new rows, and
        /// entries flagged DoRemoveRow lose their row. Before a row is overwritten with data from
        /// higher rows, lower entries that still need this row's data are written first. Initialize
        /// must already have taken a snapshot, since SetDataToDestination reads it.
        /// </summary>
        public void DoExpand(SrcAndDestDataRow[] srcDataRows, bool doCalcShapeSpans = false, bool doAdaptationOfGoreFlags = false)
        {
            // Only rows changed by this call should trigger stitch length re-evaluation in
            // SetDataToDestination.
            this.changedRows.Clear();

            // Runs first because it widens the entries' shape spans in place, and
            // SetDataToDestination reads those spans later.
            if (doCalcShapeSpans) {
                this.DoCalcShapeSpans(srcDataRows);
            }

            // Every needle data kind is copied when a span moves, except the two stitch length
            // indices. Those are merged through SetStitchLength and EvaluateStitchLength instead
            // of being overwritten.
            var needleDataExpanded = ((NeedleDataKind[])Enum.GetValues(typeof(NeedleDataKind))).ToList();
            needleDataExpanded.Remove(NeedleDataKind.StitchLengthIndexFront);
            needleDataExpanded.Remove(NeedleDataKind.StitchLengthIndexRear);
            var copyNeedleData = needleDataExpanded.ToArray();

            // Kinds emptied in the source row after a span moves out of it. Unlike the copy list,
            // this includes the stitch length indices, so the source keeps no stitch length for
            // needles it gave away.
            var clearNeedleData = new List<NeedleDataKind> {
                NeedleDataKind.NeedleActionFront,
                NeedleDataKind.NeedleActionRear,
                NeedleDataKind.ColorIndexFront,
                NeedleDataKind.ColorIndexRear,
                NeedleDataKind.YcDefinitionColorKeyFront,
                NeedleDataKind.YcDefinitionColorKeyRear,
                NeedleDataKind.StitchLengthIndexFront,
                NeedleDataKind.StitchLengthIndexRear,
                NeedleDataKind.KeKey,
                NeedleDataKind.KeOffsetX,
                NeedleDataKind.KeOffsetY,
                NeedleDataKind.JacquardKey,
                NeedleDataKind.CaOffsetX,
                NeedleDataKind.CaOffsetY,
                // NeedleDataKind.NeedleDataSinglebedActionFrontFlipped, (other version)
                // NeedleDataKind.NeedleDataSinglebedActionRearFlipped, (other version)
                // NeedleDataKind.NeedleDataCYCircleFlagsSymbols, (other version)
                // NeedleDataKind.NeedleDataKnitInOutInfo (other version)
            }.ToArray();

            // The two cursors move down together, so the last entry meets the last row; inserted
            // entries use up entries without moving the row cursor. Example: five entries and
            // eight rows pair entries 4..0 with rows 7..3 and leave rows 0..2 untouched. The loop
            // stops as soon as either cursor passes zero.
            var countSrcRows = srcDataRows.Length;
            var tmpDstRowIndex = this.StateData.NrOfRows - 1;
            for (var i = countSrcRows - 1; i >= 0 && tmpDstRowIndex >= 0; --i, --tmpDstRowIndex) {
                // All is also true for an empty list, so an entry that binds nothing is handled
                // like one whose spans were all moved: it is skipped, or its row is removed when
                // it is flagged.
                if (srcDataRows[i].BindedPatternSpanList.All(psd => psd.IsMoved)) {
                    if (srcDataRows[i].DoRemoveRow) {
                        var rowToRemove = this.StateData.GetRowByIndex(tmpDstRowIndex);
                        this.StateData.RemoveRow(rowToRemove);
                    }
                    continue;
                }

                #region Fake insert rows includes DoRemoveRow (Bind off and cast off...)

                // Counts the inserted entries directly below i, ignoring those flagged for
                // removal. The scan has no lower bound, so the caller must place a non-inserted
                // entry at a lower index than every run of inserted ones.
                var countInsertedVirtualRow = 0;
                var tmpPos = i;
                while (srcDataRows[tmpPos].IsInsertedRow) {
                    if (srcDataRows[tmpPos].DoRemoveRow) {
                        --tmpPos;
                        continue;
                    }
                    ++countInsertedVirtualRow;
                    --tmpPos;
                }

                if (countInsertedVirtualRow > 0) {
                    // Adds one row per counted entry at the current destination index. The filling
                    // below addresses the new rows as tmpDstRowIndex+1 up to
                    // tmpDstRowIndex+countInsertedVirtualRow.
                    this.StateData.InsertRows(tmpDstRowIndex, countInsertedVirtualRow, true, false, false);
                    // The form flags, source row and source needle of the row at the destination
                    // index are read once and cloned into every filled row. Each inserted row
                    // therefore starts with that row's shape and provenance, and default form
                    // flags are passed on as null.
                    var clonedDstRow = this.StateData.GetRowByIndex(tmpDstRowIndex);
                    var fm = clonedDstRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags);
                    var sourceRow = clonedDstRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow);
                    var sourceNeedle = clonedDstRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle);

                    while (i > tmpPos) {
                        if (srcDataRows[i].DoRemoveRow) {
                            --i;
                            continue;
                        }
                        // Entries are used up from the top. With two inserted entries, the first
                        // filled row is tmpDstRowIndex+2 and the next is tmpDstRowIndex+1, because
                        // the count drops together with i.
                        var newFilledRow = this.StateData.GetRowByIndex(tmpDstRowIndex + countInsertedVirtualRow);
                        newFilledRow.Set(NeedleDataKind.FormFlags, fm.IsDefault ? null : fm.PhxClone());
                        newFilledRow.Set(NeedleDataKind.SourceRow, sourceRow.PhxClone());
                        newFilledRow.Set(NeedleDataKind.SourceNeedle, sourceNeedle.PhxClone());

                        // Passing true makes SetDataToDestination hand CopyControlData a tracking
                        // array for this row.
                        this.SetDataToDestination(srcDataRows[i], newFilledRow, copyNeedleData, clearNeedleData, true);

                        // Marks gore form flags beside spans whose Yc range has a neighbor with
                        // isSpickel set. For each such range, the first bound span overlapping it
                        // and the first inside shape span overlapping that span are found, and the
                        // needles between their edges get gore. Example: shape 10..29 and pattern
                        // span 15..24 give gore on 10..14 for a left neighbor and on 25..29 for a
                        // right one.
                        if (doAdaptationOfGoreFlags &&
                            srcDataRows[i].YcRangesOfRow != null) {
                            var ycRangesWithNeighborSpikes =
                                srcDataRows[i].YcRangesOfRow.Where(ycr => ycr.LeftNeighbor.isSpickel || ycr.RightNeighbor.isSpickel);
                            var shapeSpanList = newFilledRow.GetInsideShapeSpans().ToArray();
                            ((IDangerousTryGetInternalNeedleDataBuffer<FormFlags>)newFilledRow.GetOrDefault(NeedleDataKind.FormFlags))
                                .TryGetInternalBuffer(out FormFlags[] formFlags);
                            var isGoreFlagsChanged = false;
                            foreach (var ycRange in ycRangesWithNeighborSpikes) {
                                var patternSpan = srcDataRows[i].BindedPatternSpanList
                                                                .FirstOrDefault(bps => bps.Span.Start <
                                                                                       ycRange.Span.Start + ycRange.Span.Count &&
                                                                                       bps.Span.Start + bps.Span.Count > ycRange.Span.Start);
                                // A range that no bound span overlaps gets no gore.
                                if (patternSpan == null) {
                                    continue;
                                }
                                var shapeSpan = shapeSpanList.FirstOrDefault(sp =>
                                    sp.Start <= patternSpan.Span.Start + patternSpan.Span.Count - 1 &&
                                    sp.Start + sp.Count - 1 >= patternSpan.Span.Start);
                                if (ycRange.LeftNeighbor.isSpickel) {
                                    for (var offX = shapeSpan.Start; offX <= patternSpan.Span.Start - 1; offX++) {
                                        FormFlagsEncoder.AddGore(ref formFlags[offX]);
                                        isGoreFlagsChanged = true;
                                    }
                                }

                                if (ycRange.RightNeighbor.isSpickel) {
                                    for (var offX = patternSpan.Span.Start + patternSpan.Span.Count;
                                        offX <= shapeSpan.Start + shapeSpan.Count - 1;
                                        offX++) {
                                        FormFlagsEncoder.AddGore(ref formFlags[offX]);
                                        isGoreFlagsChanged = true;
                                    }
                                }
                            }

                            // The edits were made in the buffer returned by TryGetInternalBuffer.
                            // They are copied over NrOfNeedles entries into a writeable clone,
                            // which Set then stores on the row.
                            if (isGoreFlagsChanged) {
                                var tmpWriteableFlags = (INeedleDataFormFlagsRw)newFilledRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).PhxClone();
                                Array.Copy(formFlags, 0, tmpWriteableFlags.OpenDirectData(), 0, this.StateData.NrOfNeedles);
                                tmpWriteableFlags.CloseDirectData(true);
                                newFilledRow.Set(NeedleDataKind.FormFlags, tmpWriteableFlags);
                            }
                        }

                        // When the loop ends, i equals tmpPos, the first non-inserted entry, which
                        // is paired with the row at tmpDstRowIndex below.
                        --i;
                        --countInsertedVirtualRow;
                    }
                }

                #endregion

                // A removal flag is honored only after the inserted rows were filled, since those
                // rows were placed relative to this one.
                var dstRow = this.StateData.GetRowByIndex(tmpDstRowIndex);
                if (srcDataRows[i].DoRemoveRow) {
                    this.StateData.RemoveRow(dstRow);
                    continue;
                }

                // Selects the bound spans that come from rows above the destination, which this
                // loop has already written. Before those spans overwrite this row, the while loop
                // looks among lower entries for one that still needs an unmoved span of this very
                // row overlapping a conflicting span. It then follows such needs further down.
                var conflictingIndices = srcDataRows[i].BindedPatternSpanList
                                                       .Where(psd => psd.SrcRowIndex > dstRow.RowIndex)
                                                       .ToArray();
                var tmpConflicts = conflictingIndices;
                var hasToAdjustIndex = tmpConflicts.Any();
                var tmpI = i;
                var tmpTmpDstRowIndex = tmpDstRowIndex;
                // Each pass follows the chain by one link. The found entry's row is derived by
                // assuming one row per entry, and its overlapping spans become the new conflicts.
                // When a link has no further dependant, that entry is written with
                // SetDataToDestination, which marks its spans moved, and the search restarts from
                // i. Example: entry 5 takes needles 10..19 from row 6 while entry 3 still needs
                // 12..15 of row 5, so entry 3 is written to row 3 first; the next pass finds
                // nothing and ends.
                while (hasToAdjustIndex) {
                    var hasFoundConflictRow = false;
                    if (tmpI > 0) {
                        foreach (var conflictSpan in tmpConflicts) {
                            var allConflictingRows = srcDataRows
                                                     .Take(tmpI)
                                                     .Where(data => data.BindedPatternSpanList.Any(psd =>
                                                                        psd.SrcRowIndex == tmpTmpDstRowIndex && !psd.IsMoved &&
                                                                        psd.Span.Start <= conflictSpan.Span.Start + conflictSpan.Span.Count - 1 &&
                                                                        psd.Span.Start + psd.Span.Count - 1 >= conflictSpan.Span.Start)
                                                     ).ToArray();
                            if (!allConflictingRows.Any()) {
                                continue;
                            }

                            tmpConflicts = allConflictingRows.First().BindedPatternSpanList
                                                             .Where(psd => !psd.IsMoved &&
                                                                           psd.Span.Start <= conflictSpan.Span.Start + conflictSpan.Span.Count - 1 &&
                                                                           psd.Span.Start + psd.Span.Count - 1 >= conflictSpan.Span.Start)
                                                             .ToArray();
                            hasFoundConflictRow = true;
                            var newIndexOfFirstConflictRowInSrcData = Array.IndexOf(srcDataRows, allConflictingRows.First());
                            tmpTmpDstRowIndex -= tmpI - newIndexOfFirstConflictRowInSrcData;
                            tmpI = newIndexOfFirstConflictRowInSrcData;
                            break;
                        }
                    }

                    if (!hasFoundConflictRow) {
                        if (tmpI == i) { //no falls through usage (diff oldRow and clonedRow = copying of bound off row) ...
                            hasToAdjustIndex = false;
                            continue;
                        }

                        var rowDstRow = this.StateData.GetRowByIndex(tmpTmpDstRowIndex);
                        this.SetDataToDestination(srcDataRows[tmpI], rowDstRow, copyNeedleData, clearNeedleData, true);
                        tmpConflicts = conflictingIndices;
                        tmpI = i;
                        tmpTmpDstRowIndex = tmpDstRowIndex;
                    }
                }

                #region Concrete set of pattern information

                // Final write of the entry into its own row. Passing false means CopyControlData
                // gets no tracking array, so every copied kind is overwritten.
                this.SetDataToDestination(srcDataRows[i], dstRow, copyNeedleData, clearNeedleData, false);

                #endregion
            }
        }

        #endregion

        #endregion

        #endregion

        #region [Private methods]

        /// <summary>
        /// Appends straight to Messages, outside the one-per-kind handling of errorMessages, so
        /// repeated calls add repeated entries. Messages exists only after Initialize.
        /// </summary>
        public void AddMessage([NotNull] EvidenceMessage msg)
        {
            this.Messages.Add(msg);
        }

        /// <summary>
        /// Collects the keys of modules that are in use, exist in the collection, have a nonzero
        /// ValidOfVersion and have connections. UpdateUsedInformation runs first so that
        /// IsModuleUsed reflects the current rows.
        /// </summary>
        private void SearchLocalizedKesWithConnectionPoints()
        {
            this.localizedKesWithConnectionPoints.Clear();
            this.StateData.UpdateUsedInformation();

            var moduleCollection = this.StateData.PatternProject.ModuleCollection;
            foreach (var moduleKey in moduleCollection.ModuleKeys) {
                if (!this.StateData.UsedInformation.IsModuleUsed(moduleKey)) {
                    continue;
                }

                var module = moduleCollection.GetModuleRegionHost(moduleKey)?.Module;

                if (module == null || module.MetaData.ValidOfVersion == 0 || false /* ((IRegionizedModuleData)module).ModuleType == ModuleTypes.Form: other version */ ||
                    !module.MetaData.HasConnections) {
                    continue;
                }

                this.localizedKesWithConnectionPoints.Add(moduleKey);
            }
        }

        /// <summary>
        /// Takes the snapshot in two passes. The first stores per row its flags, carriage
        /// direction, racking, clones of the needle data, shape spans, control data and Yc ranges.
        /// The second computes each row's pattern span units in ascending row order, which is
        /// required because span calculation for a non-knit row reads the spans of earlier rows.
        /// Returns false when any error was recorded.
        /// </summary>
        private bool GetPatternDataAndSave()
        {
            // keData is emptied because its Ke instances hold spans tied to the previous
            // snapshot's rows.
            this.patternDataByRowIndex = new SortRowsPatternData[this.StateData.NrOfRows];
            this.keData.Clear();
            var controlDataArray = Enum.GetValues(typeof(ControlDataKind));

            for (var tmpRowIndex = 0; tmpRowIndex < this.StateData.NrOfRows; tmpRowIndex++) {
                var actRow = this.StateData.GetRowByIndex(tmpRowIndex);
                // isCaInRow is true when the CA control data is not automatic. isBindOffInserted
                // is true when the row carries the custom metadata that SetDataToDestination
                // writes for bind-off entries. cdCarDir is null for an automatic carriage
                // direction.
                var rowData = new SortRowsPatternData {
                    rowId = actRow.RowId,
                    visualRowNumber = actRow.VisualRowNumber,
                    isKnitRow = actRow.IsKnitRow,
                    isTransferRow = actRow.IsTransferRow,
                    isCastOffLoopSinkRow = actRow.IsCastOffLoopSinkRow,
                    isCaInRow = !actRow.GetOrDefault<IControlDataCA>(ControlDataKind.CA).IsAuto,
                    cdCarDir = this.GetCarriageDirectionOfRow(actRow),
                    knitOutInfo = actRow.KnitOutInfos?.ToHashSet(),
                    rackingData = new SortRowsRackingData {
                        cdRackingRearType =
                            (IControlDataRackingRearType)actRow.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType)
                                                        .PhxClone(),
                        cdRackingRearValue =
                            (IControlDataRackingRearValue)actRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue)
                                                        .PhxClone(),
                        cdRackingAddFrontValue =
                            (IControlDataRackingAdditionalFrontValue)actRow.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind
                                                                                                                                      .RackingAdditionalFrontValue)
                                                                           .PhxClone(),
                        cdRackingAddRearValue =
                            (IControlDataRackingAdditionalRearValue)actRow.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind
                                                                                                                                    .RackingAdditionalRearValue)
                                                                          .PhxClone()
                    },
                    ndCiFront = (INeedleDataColorIndexFront)
                        actRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).PhxClone(),
                    ndCiRear =
                        (INeedleDataColorIndexRear)actRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).PhxClone(),
                    ndYcFront = (INeedleDataYcDefinitionColorKeyFront)
                        actRow.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).PhxClone(),
                    ndYcRear = (INeedleDataYcDefinitionColorKeyRear)
                        actRow.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).PhxClone(),
                    ndNaFront =
                        (INeedleDataNeedleActionFront)actRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
                                                            .PhxClone(),
                    ndNaRear = (INeedleDataNeedleActionRear)
                        actRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).PhxClone(),
                    ndFormFlags =
                        (INeedleDataFormFlags)actRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).PhxClone(),
                    ndExpandFlags = (INeedleDataExpandFlag)
                        actRow.GetOrDefault<INeedleDataExpandFlag>(NeedleDataKind.ExpandFlags).PhxClone(),
                    ndKeKey = (INeedleDataKeKey)
                        actRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).PhxClone(),
                    ndKeOffsetX =
                        (INeedleDataKeOffsetX)actRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).PhxClone(),
                    ndKeOffsetY =
                        (INeedleDataKeOffsetY)actRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).PhxClone(),
                    ndCaOffsetX = (INeedleDataCaOffsetX)
                        actRow.GetOrDefault<INeedleDataCaOffsetX>(NeedleDataKind.CaOffsetX).PhxClone(),
                    ndCaOffsetY = (INeedleDataCaOffsetY)
                        actRow.GetOrDefault<INeedleDataCaOffsetY>(NeedleDataKind.CaOffsetY).PhxClone(),
                    ndFormModuleKey = (INeedleDataFormModuleKey)
                        actRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).PhxClone(),

                    ndStitchLengthFront = (INeedleDataStitchLengthIndexFront)actRow
                                                                             .GetOrDefault<INeedleDataStitchLengthIndexFront>(
                                                                                  NeedleDataKind.StitchLengthIndexFront).PhxClone(),
                    ndStitchLengthRear = (INeedleDataStitchLengthIndexRear)actRow
                                                                           .GetOrDefault<INeedleDataStitchLengthIndexRear>(
                                                                                NeedleDataKind.StitchLengthIndexRear).PhxClone(),
                    ndJacKey = (INeedleDataJacquardKey)
                        actRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).PhxClone(),
                    ndSourceRow = (INeedleDataSourceRow)
                        actRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone(),
                    ndSourceNeedle = (INeedleDataSourceNeedle)
                        actRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone(),
                    shapeSpans = actRow.GetInsideShapeSpansWithPieceNumbers(),
                    isBindOffInserted = actRow.MetaData.GetCustomMetaData("IsBindOffInserted") != null
                };

                // CdControlData is indexed by the kind's integer value, and null means the row
                // uses the default. With stitch-length spans, a default front or rear stitch
                // length is still stored when its key is valid and nonzero, so
                // CalculatePatternSpanData sees the stitch length the row knits with. A default
                // with an invalid or zero key is stored as null.
                foreach (var type in controlDataArray) {
                    var controlDataType = (ControlDataKind)type;
                    if (this.DoPatternSpansByStitchLengthExtraRow) {
                        if (controlDataType == ControlDataKind.StitchLengthFront ||
                            controlDataType == ControlDataKind.StitchLengthRear) {
                            var controlData = actRow.GetOrDefault(controlDataType);
                            if (actRow.IsDefault(controlDataType)) {
                                if (controlDataType == ControlDataKind.StitchLengthFront) {
                                    if (((IControlDataStitchLengthFront)controlData).Key.IsKeyValid() &&
                                        ((IControlDataStitchLengthFront)controlData).Key.Value.Key != 0) {
                                        rowData.CdControlData[(int)controlDataType] = controlData.PhxClone();
                                    }
                                    else {
                                        rowData.CdControlData[(int)controlDataType] = null;
                                    }
                                }
                                else {
                                    if (((IControlDataStitchLengthRear)controlData).Key.IsKeyValid() &&
                                        ((IControlDataStitchLengthRear)controlData).Key.Value.Key != 0) {
                                        rowData.CdControlData[(int)controlDataType] = controlData.PhxClone();
                                    }
                                    else {
                                        rowData.CdControlData[(int)controlDataType] = null;
                                    }
                                }
                            }
                            else {
                                rowData.CdControlData[(int)controlDataType] = controlData.PhxClone();
                            }
                        }
                        else {
                            // Non-default kinds are stored through PhxClone, and the ?. passes on
                            // a null that GetOrDefault returns.
                            rowData.CdControlData[(int)controlDataType] = actRow.IsDefault(controlDataType) ? null : actRow.GetOrDefault(controlDataType)
                                ?.PhxClone();
                        }
                    }
                    else {
                        rowData.CdControlData[(int)controlDataType] = actRow.IsDefault(controlDataType) ? null : actRow.GetOrDefault(controlDataType)
                            ?.PhxClone();
                    }
                }

                // Yc ranges that SetDataToDestination stored on the row under YcColorRanges are
                // reused as they are. Only rows without them get ranges computed from the cloned
                // needle buffers through sharedMethods.
                var variedColorRows = actRow.MetaData.GetCustomMetaData("YcColorRanges");
                if (variedColorRows == null) {
                    // The buffers come from the snapshot's clones, so the computed ranges describe
                    // exactly the data stored for this row.
                    rowData.ndNaFront.TryGetInternalBuffer(out var actNaFront);
                    rowData.ndCiFront.TryGetInternalBuffer(out var actCiFront);
                    rowData.ndYcFront.TryGetInternalBuffer(out var actYcFront);
                    rowData.ndFormFlags.TryGetInternalBuffer(out var actFmFlags);
                    rowData.ndExpandFlags.TryGetInternalBuffer(out var actExFlags);
                    rowData.ndKeKey.TryGetInternalBuffer(out var actKeKey);
                    rowData.ndJacKey.TryGetInternalBuffer(out var actJacKey);
                    rowData.ndKeOffsetX.TryGetInternalBuffer(out var actKeOffsetX);
                    rowData.ndKeOffsetY.TryGetInternalBuffer(out var actKeOffsetY);
                    rowData.ndCaOffsetX.TryGetInternalBuffer(out var actCaOffsetX);
                    rowData.ndCaOffsetY.TryGetInternalBuffer(out var actCaOffsetY);
                    rowData.ndSourceRow.TryGetInternalBuffer(out var actSourceRow);
                    rowData.ndSourceNeedle.TryGetInternalBuffer(out var actSourceNeedle);
                    rowData.ycRangesOfRow = this.sharedMethods.ComputeYcRangesOfRowByDataOnly(actNaFront, actCiFront, actYcFront, actFmFlags, actExFlags,
                                                                                              actKeKey, actJacKey,
                                                                                              actKeOffsetX, actKeOffsetY, actCaOffsetX, actCaOffsetY,
                                                                                              actSourceRow, actSourceNeedle,
                                                                                              rowData.isCaInRow, rowData.shapeSpans,
                                                                                              actRow.RowIndex, true);
                }
                else {
                    rowData.ycRangesOfRow = (List<YcRangeInfo>)variedColorRows.Value;
                }

                this.patternDataByRowIndex[actRow.RowIndex] = rowData;
            }

            // Starts at the row count and grows by one less than the number of NoConnection spans
            // on each knit row with more than one span. Reaching 100000 records an error and stops
            // the pass. Example: 500 rows and one knit row with four NoConnection spans give 503.
            var countPatternSpans = this.StateData.NrOfRows;
            for (var tmpRowIndex = 0; tmpRowIndex < this.StateData.NrOfRows; tmpRowIndex++) {
                // Ascending order matters because the non-knit path inherits spans from the
                // patternSpanUnits of lower rows, which must already exist.
                this.patternDataByRowIndex[tmpRowIndex].patternSpanUnits = this.CalculatePatternSpanData(tmpRowIndex);
                if (this.patternDataByRowIndex[tmpRowIndex].patternSpanUnits == null) {
                    return false;
                }

                var patternSpanUnits = this.patternDataByRowIndex[tmpRowIndex].patternSpanUnits.ToList();

                // Each span takes the carriage direction of the first Yc range that overlaps it
                // and has a direction, and spans of kind Type_c also flag that range as a
                // connection point. The range objects are the ones held in the snapshot's list, so
                // the flag stays there.
                if (this.patternDataByRowIndex[tmpRowIndex].ycRangesOfRow != null) {
                    foreach (var patternSpan in patternSpanUnits) {
                        var ycRange = this.patternDataByRowIndex[tmpRowIndex].ycRangesOfRow.FirstOrDefault(ycr =>
                                ycr.Span.Start < patternSpan.Span.Start + patternSpan.Span.Count &&
                                ycr.Span.Start + ycr.Span.Count > patternSpan.Span.Start && ycr.Direction != null);
                        if (ycRange == null) {
                            continue;
                        }

                        if (patternSpan.CpKind == ConnectionPointKind.Type_c) {
                            ycRange.IsConnectionPoint = true;
                        }
                        patternSpan.CarDir = ycRange.Direction;
                        patternSpan.IsCarriageDirectionForced = ycRange.IsForcedDirection;
                    }
                }

                #region Set max value for pattern spans

                // The count check applies only with connection-point spans, and only on knit rows
                // split into at least two spans.
                if (!this.DoPatternSpansByConnectionPointModules ||
                    !this.patternDataByRowIndex[tmpRowIndex].isKnitRow ||
                    patternSpanUnits.Count <= 1
                ) {
                    continue;
                }

                if (patternSpanUnits.Count(span => span.CpKind == ConnectionPointKind.NoConnection) > 0) {
                    countPatternSpans += patternSpanUnits.Count(span => span.CpKind == ConnectionPointKind.NoConnection) - 1;

                    if (countPatternSpans >= 100000) {
                        this.errorMessages[SortRowsCommonFunctionsMessageKind.SCF_TooManyRowsInPatternAfterConnectionPoints] =
                            new SCF_TooManyRowsInPatternAfterConnectionPointsMessage(null);
                        break;
                    }
                }

                #endregion
            }

            return this.errorMessages.Count == 0;
        }

        /// <summary>
        /// Maps each row index in the inclusive range to that row's carriage direction, or null for
        /// automatic. It is used on a Ke's own state, so a span can look up the direction of a Ke
        /// row by its offset Y.
        /// </summary>
        private Dictionary<int, CarriageDirection?> GetCarriageDirections(IStateDataBase state, int fromRowIndex, int toRowIndex)
        {
            var carriageDirections = new Dictionary<int, CarriageDirection?>();
            foreach (var row in state.Rows.Where(r => r.RowIndex >= fromRowIndex && r.RowIndex <= toRowIndex)) {
                carriageDirections[row.RowIndex] = this.GetCarriageDirectionOfRow(row);
            }
            return carriageDirections;
        }

        private CarriageDirection? GetCarriageDirectionOfRow(IRowData row)
        {
            // value is of IControlDataCarriageDirection
            var controlData = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
            return controlData.IsAuto ? null : controlData.CarriageDirectionInstruction;
        }

        /// <summary>
        /// Splits one snapshot row into pattern span units. Non-knit rows take spans from shape
        /// spans with active needles, reusing the layout of the nearest earlier row that has a span
        /// at the needle. Knit rows are scanned needle by needle, and a new span starts wherever
        /// the Yc color, jacquard key, stitch length, shape span or a Ke span boundary changes.
        /// Finally, spans containing MultiGauge Ke needles are flagged.
        /// </summary>
        private IEnumerable<PatternSpanUnit> CalculatePatternSpanData(int rowIndex)
        {
            var patternSpanUnitsOfRow = new List<PatternSpanUnit>();
            PatternSpanUnit lastPatternSpanUnit = null;

            // Rear racking of this row, zero when unset. It shifts the rear needle compared in
            // non-knit rows and is stored in every span.
            var realRackingRear = this.patternDataByRowIndex[rowIndex].rackingData.cdRackingRearValue.Value.GetValueOrDefault();

            if (!this.patternDataByRowIndex[rowIndex].isKnitRow) {
                // actPosFront is also moved forward inside the body to the end of a span just
                // handled, so the loop's increment continues after that span.
                for (var actPosFront = 0; actPosFront < this.StateData.NrOfNeedles; actPosFront++) {
                    var usedPosInCaseOfMove = actPosFront;
                    var validSecondPosForCompare = true;

                    // With racking, the rear needle facing front needle p sits at p minus the
                    // racking. Example: racking 2 at needle 5 also checks rear needle 3. At needle
                    // 1 the shifted needle would be -1, so only the rear needle at the same
                    // position counts.
                    if (realRackingRear != 0) {
                        usedPosInCaseOfMove = actPosFront - realRackingRear;
                        validSecondPosForCompare &= usedPosInCaseOfMove >= 0 && usedPosInCaseOfMove < this.StateData.NrOfNeedles;
                    }

                    // A needle qualifies when its front action, its rear action or the rear action
                    // at the shifted position is neither empty nor Not.
                    if ((!NeedleActionIdExtensionInData.IsEmptyOrNANot(this.patternDataByRowIndex[rowIndex].ndNaFront[actPosFront])
                         && this.patternDataByRowIndex[rowIndex].ndNaFront[actPosFront] != NeedleActionId.Not) ||
                        (!NeedleActionIdExtensionInData.IsEmptyOrNANot(this.patternDataByRowIndex[rowIndex].ndNaRear[actPosFront]) &&
                         this.patternDataByRowIndex[rowIndex].ndNaRear[actPosFront] != NeedleActionId.Not ||
                         validSecondPosForCompare && 
                         (!NeedleActionIdExtensionInData.IsEmptyOrNANot(this.patternDataByRowIndex[rowIndex].ndNaRear[usedPosInCaseOfMove]) &&
                         this.patternDataByRowIndex[rowIndex].ndNaRear[usedPosInCaseOfMove] !=
                         NeedleActionId.Not))) {
                        var hasFoundPrevSpan = false;
                        // Needles outside every shape span are skipped; the check relies on the
                        // default tuple's span comparing equal to PhxSpan<int>.Empty.
                        var actShapeSpan = this
                                           .patternDataByRowIndex[rowIndex].shapeSpans
                                           .FirstOrDefault(shapeSpan =>
                                                               shapeSpan.Item1.Start <= actPosFront &&
                                                               shapeSpan.Item1.Start + shapeSpan.Item1.Count - 1 >= actPosFront);

                        if (actShapeSpan.Item1 == PhxSpan<int>.Empty) {
                            continue;
                        }

                        /*in case not knitted needle we assume same connection & tile
                         * for previous row*/
                        if (this.DoPatternSpansByConnectionPointModules) {
                            // For a Ke with connection points, the span comes from the Ke instance
                            // covering this needle, and the loop jumps to the span's last needle.
                            var keKey = this.patternDataByRowIndex[rowIndex].ndKeKey[actPosFront];
                            if (this.localizedKesWithConnectionPoints.Contains(keKey.UnFlaggedKey)) {
                                var keInstance = this.GetPatternKeInstance(rowIndex, actPosFront, keKey, out var patternSpan);
                                // No instance means the needle could not be matched. The first
                                // such needle creates the message with its position, later ones
                                // only add a selection query, and the needle gets no span.
                                if (keInstance == null) {
                                    var searchMessage = this.searchSyntaxGenerator.SearchPointByIndex(actPosFront, rowIndex);
                                    if (!this.errorMessages.ContainsKey(SortRowsCommonFunctionsMessageKind.SCF_InvalidKeWithConnectionPointsFound)) {
                                        var pos = this.StateData.GetPositionIdsAtIndex(actPosFront, rowIndex);
                                        this.errorMessages[SortRowsCommonFunctionsMessageKind.SCF_InvalidKeWithConnectionPointsFound] =
                                            new SCF_InvalidKeWithConnectionPointsFoundMessage(this.StateData, searchMessage, pos);
                                    }
                                    else {
                                        this.errorMessages[SortRowsCommonFunctionsMessageKind.SCF_InvalidKeWithConnectionPointsFound].SelectionQueries
                                            .Add(searchMessage);
                                    }

                                    continue;
                                }

                                if (patternSpan == null) {
                                    continue;
                                }
                                patternSpan.ActKeInstance = keInstance;
                                patternSpanUnitsOfRow.Add(patternSpan);
                                actPosFront = patternSpan.Span.Start + patternSpan.Span.Count - 1;

                                continue;
                            }
                        }

                        // Walks earlier rows, nearest first, looking for a span that covers this
                        // needle. A row without one is passed over, unless the needle has a Ke key
                        // that this earlier row also has somewhere inside the current shape span.
                        // In that case the search stops and no span is inherited.
                        for (var prevRowIndex = rowIndex - 1; prevRowIndex >= 0; prevRowIndex--) {
                            var prevData = this.patternDataByRowIndex[prevRowIndex];
                            var conflictSpan = prevData.patternSpanUnits.FirstOrDefault(ps =>
                                                                                            ps.Span.Start <= actPosFront &&
                                                                                            ps.Span.Start + ps.Span.Count - 1 >= actPosFront);
                            if (conflictSpan == null) {
                                var isSpanConnectionPointRelevant = true;
                                if (this.patternDataByRowIndex[rowIndex].ndKeKey[actPosFront].Key != 0) {
                                    for (var offX = actShapeSpan.Item1.Start; offX < actShapeSpan.Item1.Start + actShapeSpan.Item1.Count; offX++) {
                                        if (prevData.ndKeKey[offX].Key != this.patternDataByRowIndex[rowIndex].ndKeKey[actPosFront].Key) {
                                            continue;
                                        }

                                        isSpanConnectionPointRelevant = false;
                                        break;
                                    }
                                }

                                if (isSpanConnectionPointRelevant) {
                                    continue;
                                }

                                break;
                            }

                            // Inclusive overlap of the current shape span with the earlier span.
                            // Example: shape 10..39 and earlier span 20..49 give 20..39, count 20.
                            var isLastPatternSpan = true;
                            var tmpStart = Math.Max(actShapeSpan.Item1.Start, conflictSpan.Span.Start);
                            var tmpEnd = Math.Min(actShapeSpan.Item1.Start + actShapeSpan.Item1.Count, conflictSpan.Span.Start + conflictSpan.Span.Count) -
                                         1;
                            var tmpCount = tmpEnd - tmpStart + 1;

                            // Last span of this row whose end falls inside the current shape span.
                            // It decides whether the inherited layout extends that span or starts
                            // a new one.
                            var lastSpan = patternSpanUnitsOfRow.LastOrDefault(a =>
                                                                                   a.Span.Start + a.Span.Count - 1 >= actShapeSpan.Item1.Start &&
                                                                                   a.Span.Start + a.Span.Count - 1 <=
                                                                                   actShapeSpan.Item1.Start + actShapeSpan.Item1.Count - 1);
                            if (lastSpan != null) {
                                // With the same connection Ke key, the earlier span is stretched
                                // to actPosFront instead of a new one being added. When the source
                                // is the previous row (rowIndex-1), actPosFront first jumps to the
                                // end of that row's span, so the stretch covers it.
                                if (lastSpan.CpKeKey.Key == conflictSpan.CpKeKey.Key) {
                                    if (prevRowIndex == rowIndex - 1) {
                                        actPosFront = conflictSpan.Span.Start + conflictSpan.Span.Count - 1;
                                    }

                                    tmpEnd = actPosFront;
                                    lastSpan.Span.Count = tmpEnd - lastSpan.Span.Start + 1;
                                    isLastPatternSpan = false;
                                }
                                else {
                                    // With a different key, the existing span is cut to end just
                                    // before actPosFront, and the new span runs from actPosFront
                                    // to the end of the earlier row's span.
                                    if (lastSpan.Span.Start + lastSpan.Span.Count > actPosFront) {
                                        tmpEnd = actPosFront - 1;
                                        lastSpan.Span.Count = tmpEnd - lastSpan.Span.Start + 1;
                                        tmpStart = actPosFront;
                                        tmpEnd = conflictSpan.Span.Start + conflictSpan.Span.Count - 1;
                                        tmpCount = tmpEnd - tmpStart + 1;
                                        if (prevRowIndex == rowIndex - 1) {
                                            actPosFront = conflictSpan.Span.Start + conflictSpan.Span.Count - 1;
                                        }
                                    }
                                    else {
                                        tmpStart = actPosFront;
                                        tmpEnd = conflictSpan.Span.Start + conflictSpan.Span.Count - 1;
                                        tmpCount = tmpEnd - tmpStart + 1;
                                    }

                                    if (prevRowIndex == rowIndex - 1) {
                                        actPosFront = tmpEnd;
                                    }
                                }
                            }
                            else {
                                // Only the previous row (rowIndex-1) lets actPosFront jump; spans
                                // inherited from rows further back do not skip needles.
                                if (prevRowIndex == rowIndex - 1) {
                                    actPosFront = tmpEnd;
                                }
                            }

                            // The new span takes over the connection Ke key and Ke instance of the
                            // span it copies, and counts as both a knit-in and a knit-out span.
                            if (isLastPatternSpan) {
                                lastPatternSpanUnit = new PatternSpanUnit(rowIndex,
                                                                          new PhxSpan<int>(tmpStart, tmpCount),
                                                                          false,
                                                                          realRackingRear,
                                                                          Key16.Empty,
                                                                          Key16.Empty,
                                                                          this.patternDataByRowIndex[rowIndex].cdCarDir,
                                                                          actShapeSpan.Item2,
                                                                          actShapeSpan.Item3)
                                                        {
                                                            CpKeKey = conflictSpan.CpKeKey,
                                                            ActKeInstance = conflictSpan.ActKeInstance,
                                                            IsKnitInSpan = true,
                                                            IsKnitOutSpan = true
                                                        
                                                        };
                                patternSpanUnitsOfRow.Add(lastPatternSpanUnit);
                            }

                            hasFoundPrevSpan = true;
                            break;
                        }

                        // With nothing to inherit, the span runs from the end of this row's last
                        // span to the end of the shape span, or covers the whole shape span when
                        // the row has no span yet. Example: last span 20..24 in shape 10..39 gives
                        // 25..39. A result with no needles is dropped.
                        if (!hasFoundPrevSpan) {
                            if (patternSpanUnitsOfRow.Any()) {
                                var startPos = patternSpanUnitsOfRow.Last().Span.Start + patternSpanUnitsOfRow.Last().Span.Count;
                                var endPos = actShapeSpan.Item1.Start + actShapeSpan.Item1.Count - startPos;
                                lastPatternSpanUnit = new PatternSpanUnit(rowIndex,
                                                                          new PhxSpan<int>(startPos, endPos),
                                                                          false,
                                                                          realRackingRear,
                                                                          Key16.Empty,
                                                                          Key16.Empty,
                                                                          this
                                                                              .patternDataByRowIndex[rowIndex]
                                                                              .cdCarDir,
                                                                          actShapeSpan.Item2,
                                                                          actShapeSpan.Item3);
                            }
                            else {
                                lastPatternSpanUnit = new PatternSpanUnit(rowIndex,
                                                                          new PhxSpan<int>(actShapeSpan.Item1.Start, actShapeSpan.Item1.Count),
                                                                          false,
                                                                          realRackingRear,
                                                                          Key16.Empty,
                                                                          Key16.Empty,
                                                                          this
                                                                              .patternDataByRowIndex[rowIndex]
                                                                              .cdCarDir,
                                                                          actShapeSpan.Item2,
                                                                          actShapeSpan.Item3);
                                actPosFront = actShapeSpan.Item1.Start + actShapeSpan.Item1.Count - 1;
                            }

                            if (lastPatternSpanUnit.Span.Count <= 0) {
                                continue;
                            }
                            patternSpanUnitsOfRow.Add(lastPatternSpanUnit);
                        }
                    }
                }

                // Rows with no qualifying needle still get spans: one per shape span, or, when
                // there are no shape spans, one over all needles with zero for both trailing
                // values.
                if (!patternSpanUnitsOfRow.Any()) {
                    if (this.patternDataByRowIndex[rowIndex].shapeSpans.Any()) {
                        foreach (var shapeSpan in this.patternDataByRowIndex[rowIndex].shapeSpans) {
                            lastPatternSpanUnit = new PatternSpanUnit(rowIndex, new PhxSpan<int>(shapeSpan.Item1.Start, shapeSpan.Item1.Count), false,
                                                                      realRackingRear,
                                                                      Key16.Empty,
                                                                      Key16.Empty,
                                                                      this.patternDataByRowIndex[rowIndex].cdCarDir,
                                                                      shapeSpan.Item2,
                                                                      shapeSpan.Item3);
                            patternSpanUnitsOfRow.Add(lastPatternSpanUnit);
                        }
                        return patternSpanUnitsOfRow;
                    }

                    lastPatternSpanUnit = new PatternSpanUnit(rowIndex,
                                                              new PhxSpan<int>(0, this.StateData.NrOfNeedles),
                                                              false,
                                                              realRackingRear,
                                                              Key16.Empty,
                                                              Key16.Empty,
                                                              this.patternDataByRowIndex[rowIndex].cdCarDir,
                                                              0,
                                                              0);
                    patternSpanUnitsOfRow.Add(lastPatternSpanUnit);
                }

                return patternSpanUnitsOfRow;
            }

            // Stitch length keys come from the snapshot's control data; a null entry or an invalid
            // key gives Key16.Empty.
            var lastYcColor = Key16.Empty;
            var stitchLengthFrontCdKey = this.patternDataByRowIndex[rowIndex].CdControlData[(int)ControlDataKind.StitchLengthFront] != null
                                             ? ((IControlDataStitchLengthFront)this.patternDataByRowIndex[rowIndex].CdControlData[(int)ControlDataKind
                                                                                       .StitchLengthFront])?.Key
                                             : null;
            var cdStitchLengthFront = stitchLengthFrontCdKey.IsKeyValid()
                                          ? stitchLengthFrontCdKey.Value
                                          : Key16.Empty;
            var stitchLengthRearCdKey = this.patternDataByRowIndex[rowIndex].CdControlData[(int)ControlDataKind.StitchLengthRear] != null
                                            ? ((IControlDataStitchLengthRear)this.patternDataByRowIndex[rowIndex].CdControlData[(int)ControlDataKind
                                                                                      .StitchLengthRear])?.Key
                                            : null;
            var cdStitchLengthRear = stitchLengthRearCdKey.IsKeyValid() ? stitchLengthRearCdKey.Value : Key16.Empty;
            var lastStitchLengthFrontKey = Key16.Empty;
            var lastStitchLengthRearKey = Key16.Empty;
            var lastStitchLengthKnitKey = Key16.Empty;
            // Tracking state for the scan: the last needle's Yc color, stitch lengths and jacquard
            // key, and whether the next needle must start a new span. hasToInsertKnitStListKey
            // starts true so that the first used needle opens a span.
            var lastIsKnitStitchLengthInUse = true;
            var isStitchLengthInUse = false;
            var lastJKey = (ushort)0;
            var hasToInsertJKey = false;
            var hasToInsertKnitStListKey = true;
            for (var pos = 0; pos < this.StateData.NrOfNeedles; pos++) {
                // A needle without a front Yc definition belongs to no span and forces the next
                // used needle to open a new one, so gaps split spans.
                if (this.patternDataByRowIndex[rowIndex].ndYcFront[pos].Key == 0) {
                    /*empty needle*/
                    hasToInsertKnitStListKey = true;
                    continue;
                }

                var yarnColorIndex = this.patternDataByRowIndex[rowIndex].ndYcFront[pos];
                var designColorIndex = this.patternDataByRowIndex[rowIndex].ndCiFront[pos];
                var stitchLengthFrontKey = Key16.Empty;
                var stitchLengthRearKey = Key16.Empty;
                // The per-needle stitch length wins; a zero entry falls back to the row's control
                // data value.
                if (this.DoPatternSpansByStitchLengthExtraRow) {
                    stitchLengthFrontKey =
                        this.patternDataByRowIndex[rowIndex].ndStitchLengthFront[pos].Key == 0
                            ? cdStitchLengthFront
                            : this.patternDataByRowIndex[rowIndex].ndStitchLengthFront[pos];
                    stitchLengthRearKey =
                        this.patternDataByRowIndex[rowIndex].ndStitchLengthRear[pos].Key == 0
                            ? cdStitchLengthRear
                            : this.patternDataByRowIndex[rowIndex].ndStitchLengthRear[pos];
                }

                var stitchLengthKnitKey = Key16.Empty;
                var keKey = this.patternDataByRowIndex[rowIndex].ndKeKey[pos];
                var jacKey = this.patternDataByRowIndex[rowIndex].ndJacKey[pos].UnFlaggedKey;

                // A needle with a Ke key must carry realized offsets. ushort.MaxValue in X or Y
                // records an SCF_InvalidKeOffsetFound error, and the needle gets no span. The
                // first case creates the message with its position. Later cases add a selection
                // query, plus a pin only under the distance rule kept with
                // rowsWithInvalidKeOffset.
                if (keKey.Key != KeKey16.Empty.Key &&
                    (this.patternDataByRowIndex[rowIndex].ndKeOffsetX[pos] == ushort.MaxValue || this.patternDataByRowIndex[rowIndex].ndKeOffsetY[pos] ==
                    ushort.MaxValue)
                ) {
                    /*We accept only realized values for the offset*/
                    var searchMessage = this.searchSyntaxGenerator.SearchPointByIndex(pos, rowIndex);
                    if (!this.errorMessages.ContainsKey(SortRowsCommonFunctionsMessageKind.SCF_InvalidKeOffsetFound)) {
                        var pos1 = this.StateData.GetPositionIdsAtIndex(pos, rowIndex);
                        this.errorMessages[SortRowsCommonFunctionsMessageKind.SCF_InvalidKeOffsetFound] =
                            new SCF_InvalidKeOffsetFoundMessage(this.StateData, searchMessage, pos1);
                    }
                    else {
                        if (rowsWithInvalidKeOffset.All(tmpRowIndex => Math.Abs(rowIndex - tmpRowIndex) > 10)) {
                            var pos1 = this.StateData.GetPositionIdsAtIndex(pos, rowIndex);
                            this.errorMessages[SortRowsCommonFunctionsMessageKind.SCF_InvalidKeOffsetFound].PinPositions.Add((pos1.X, pos1.Y, null));
                        }
                        this.errorMessages[SortRowsCommonFunctionsMessageKind.SCF_InvalidKeOffsetFound].SelectionQueries.Add(searchMessage);
                    }
                    rowsWithInvalidKeOffset.Add(rowIndex);
                    continue;
                }

                PatternSpanUnit patternSpan = null;
                // For a Ke with connection points, the needle belongs to a span of its Ke
                // instance. A failed match is reported as on the non-knit path, and a needle for
                // which the instance yields no span of this row is skipped.
                if (this.DoPatternSpansByConnectionPointModules && this.localizedKesWithConnectionPoints.Contains(keKey.UnFlaggedKey)) {
                    var keInstance = this.GetPatternKeInstance(rowIndex, pos, keKey, out patternSpan);
                    if (keInstance == null) {
                        var searchMessage = this.searchSyntaxGenerator.SearchPointByIndex(pos, rowIndex);
                        if (!this.errorMessages.ContainsKey(SortRowsCommonFunctionsMessageKind.SCF_InvalidKeWithConnectionPointsFound)) {
                            var pos1 = this.StateData.GetPositionIdsAtIndex(pos, rowIndex);
                            this.errorMessages[SortRowsCommonFunctionsMessageKind.SCF_InvalidKeWithConnectionPointsFound] =
                                new SCF_InvalidKeWithConnectionPointsFoundMessage(this.StateData, searchMessage, pos1);
                        }
                        else {
                            this.errorMessages[SortRowsCommonFunctionsMessageKind.SCF_InvalidKeWithConnectionPointsFound].SelectionQueries
                                .Add(searchMessage);
                        }

                        continue;
                    }

                    if (patternSpan == null) {
                        continue;
                    }
                    patternSpan.ActKeInstance = keInstance;
                }

                // When the front or rear key differs from the previous needle, the stitch length
                // for the extra row is chosen. Front is tried first and rear only if front gives
                // none, and only a key whose power tension setting is SwingStroke counts. A new
                // span opens if either the new needle or the previous one uses such a key.
                // Example: front A with SwingStroke on needles 0..9 and B without it from 10 opens
                // a span at 10 with no extra-row key.
                if (this.DoPatternSpansByStitchLengthExtraRow) {
                    if (lastStitchLengthFrontKey.Key != stitchLengthFrontKey.Key || lastStitchLengthRearKey.Key != stitchLengthRearKey.Key) {
                        if (stitchLengthFrontKey.Key == 0 && stitchLengthRearKey.Key == 0) {
                            isStitchLengthInUse = false;
                        }
                        else {
                            if (stitchLengthFrontKey.Key != 0) {
                                isStitchLengthInUse = this.tableStitchLength[stitchLengthFrontKey]
                                    .GetPowerTensionSettings(this.StateData.SinglePattern) == PowerTensionSettingsMode.SwingStroke;
                                if (isStitchLengthInUse) {
                                    stitchLengthKnitKey = stitchLengthFrontKey;
                                }
                            }

                            if (stitchLengthKnitKey.Key == 0 && stitchLengthRearKey.Key != 0) {
                                isStitchLengthInUse = this.tableStitchLength[stitchLengthRearKey]
                                    .GetPowerTensionSettings(this.StateData.SinglePattern) == PowerTensionSettingsMode.SwingStroke;
                                if (isStitchLengthInUse) {
                                    stitchLengthKnitKey = stitchLengthRearKey;
                                }
                            }
                        }

                        hasToInsertKnitStListKey |= isStitchLengthInUse | lastIsKnitStitchLengthInUse;
                    }
                    else {
                        // With the same keys as the previous needle, that needle's choice carries
                        // over, and isStitchLengthInUse keeps the value it had then.
                        stitchLengthKnitKey = lastStitchLengthKnitKey;
                    }
                }

                // A jacquard change always opens a span. hasToInsertJKey records whether the new
                // key is nonzero and keeps that value until the next change.
                if (lastJKey != jacKey.Key) {
                    hasToInsertJKey = jacKey.Key != 0;
                    hasToInsertKnitStListKey = true;
                }

                // The first needle of a Ke span always opens a span of its own.
                if (patternSpan != null && pos == patternSpan.Span.Start) {
                    hasToInsertKnitStListKey = true;
                }
                                
                // A new unit starts at pos with one needle. It is either built from this needle's
                // colors and the shape span containing it, or cloned from the Ke span with its
                // start moved to pos.
                if (hasToInsertKnitStListKey || lastYcColor.Key != yarnColorIndex.Key) {
                    if (patternSpan == null) {
                        var shapeSpan = this.patternDataByRowIndex[rowIndex].shapeSpans
                                            .FirstOrDefault(sp => sp.Item1.Start <= pos && sp.Item1.Start + sp.Item1.Count - 1 >= pos);
                        lastPatternSpanUnit = new PatternSpanUnit(rowIndex,
                                                                  new PhxSpan<int>(pos, 1),
                                                                  true,
                                                                  realRackingRear,
                                                                  yarnColorIndex,
                                                                  designColorIndex,
                                                                  this.patternDataByRowIndex[rowIndex].cdCarDir,
                                                                  shapeSpan.Item2,
                                                                  shapeSpan.Item3)
                                                {
                                                    StitchLengthForExtraRow = isStitchLengthInUse ? stitchLengthKnitKey : Key16.Empty,
                                                    JacquardKey = hasToInsertJKey ? jacKey.Key : (ushort)0,
                                                    IsKnitInSpan = true,
                                                    IsKnitOutSpan = true,
                                                    IsMultigauge = false
                                                };
                    }
                    else {
                        lastPatternSpanUnit = patternSpan.PhxClone();
                        lastPatternSpanUnit.Span.Start = pos;
                        lastPatternSpanUnit.Span.Count = 1;
                        lastPatternSpanUnit.StitchLengthForExtraRow = isStitchLengthInUse ? stitchLengthKnitKey : Key16.Empty;
                        lastPatternSpanUnit.JacquardKey = hasToInsertJKey ? jacKey.Key : (ushort)0;
                        // Without stitch-length splitting, pos skips to the Ke span's last needle
                        // when the unit started at its first needle, so the whole Ke span stays
                        // one unit.
                        if (!this.DoPatternSpansByStitchLengthExtraRow) {
                            pos += patternSpan.Span.Count - 1;
                        }
                    }

                    ((List<Key16>)lastPatternSpanUnit.YcColorKeys).AddRange(this.GetYcColors(yarnColorIndex));
                    patternSpanUnitsOfRow.Add(lastPatternSpanUnit);
                }

                // Every used needle stretches the current unit up to itself. Example: a unit that
                // started at 12 and reaches needle 17 gets count 6.
                lastPatternSpanUnit.Span.Count = pos - lastPatternSpanUnit.Span.Start + 1;

                // The end of a shape span or of a Ke span closes the unit, so the next used needle
                // opens a new one.
                var isShapeSpanEnd = this.patternDataByRowIndex[rowIndex].shapeSpans.Any(sp => sp.Item1.Start + sp.Item1.Count - 1 == pos);
                hasToInsertKnitStListKey = isShapeSpanEnd;
                hasToInsertKnitStListKey |= patternSpan != null &&
                                            pos == patternSpan.Span.Start + patternSpan.Span.Count - 1;

                lastYcColor = yarnColorIndex;
                lastJKey = jacKey.Key;

                if (this.DoPatternSpansByStitchLengthExtraRow) {
                    // Clearing the last keys at a shape end makes the first needle of the next
                    // shape count as a stitch length change.
                    lastStitchLengthFrontKey = isShapeSpanEnd ? Key16.Empty : stitchLengthFrontKey;
                    lastStitchLengthRearKey = isShapeSpanEnd ? Key16.Empty : stitchLengthRearKey;
                    lastStitchLengthKnitKey = stitchLengthKnitKey;
                    lastIsKnitStitchLengthInUse = isStitchLengthInUse;
                }
            }

            // Flags a unit as multigauge when any of its needles has a Ke key that is cached as
            // multigauge or belongs to a MultiGauge module. The scan of a unit stops once it is
            // flagged.
            foreach (var ps in patternSpanUnitsOfRow) {
                for (var offX = ps.Span.Start; offX < ps.Span.Start + ps.Span.Count && !ps.IsMultigauge; offX++) {
                    var keyInNeedle = this.patternDataByRowIndex[rowIndex].ndKeKey[offX];
                    if (keyInNeedle.Key == 0) {
                        continue;
                    }
                    if (this.keKeysWithMultigauge.Contains(keyInNeedle)) {
                        ps.IsMultigauge = true;
                        continue;
                    }
                    var keInstance = this.StateData.FindModulesDataPresenter().GetRegionizedModule(keyInNeedle);
                    if (keInstance != null && keInstance.ModuleSubType == ModuleSubTypes.MultiGauge) {
                        ps.IsMultigauge = true;
                        this.keKeysWithMultigauge.Add(keyInNeedle);
                    }
                    else if (keInstance != null && (false /* keInstance.ModuleSubType == ModuleSubTypes.BandVertical: other version */ ||
                                                    false /* keInstance.ModuleSubType == ModuleSubTypes.BandHorizontal: other version */)) {
                        var scrOffX = this.patternDataByRowIndex[rowIndex].ndKeOffsetX[offX];
                        var scrOffY = this.patternDataByRowIndex[rowIndex].ndKeOffsetY[offX];
                        var tile = keInstance.GetTileOfKe(scrOffX, scrOffY);
                        ps.IsMultigauge = tile.AttribValues?.MultigaugeProperty == AttribMultiGauge.Coarse;
                    }
                }
            }

            return patternSpanUnitsOfRow;
        }

        /// <summary>
        /// Loads and caches data for one Ke key. Returns false when the module is unused, missing,
        /// has no positive ValidOfVersion or no connections, fails the IKECheck connection point
        /// check, or yields an empty list. On success the entry is added with Add, so the method
        /// must be called only for keys not yet in keData, as GetPatternKeInstance does.
        /// </summary>
        private bool GetKeDataWithConnectionPoints(KeKey16 keKey)
        {
            if (!this.StateData.UsedInformation.IsModuleUsed(keKey)) {
                return false;
            }
            var ke = this.StateData.FindModulesDataPresenter().GetRegionizedModule(keKey);

            if (ke == null || ke.MetaData.ValidOfVersion <= 0) {
                return false;
            }

            if (!ke.MetaData.HasConnections) {
                return false;
            }

            var keCheck = DependencyInjectionFactory.GetInstance<IKECheck>();
            keCheck.Module = (IModuleData)ke;
            if (!keCheck.CheckWithConnectionPointList(out var konPointList, false)) {
                return false;
            }

            if (konPointList == null) {
                return false;
            }

            // The list is reused when it already is a List; otherwise it is copied into one.
            var connectionPointInfos = (konPointList as List<IConnectionPointInfo>) ?? konPointList.ToList();
            if (!connectionPointInfos.Any()) {
                return false;
            }

            // Directions for all rows of the Ke's own state, keyed by Ke row index, so a span can
            // later look up the direction for its KeOffsetY.
            var keCarriageDirections = this.GetCarriageDirections(ke.StateData, 0, ke.StateData.NrOfRows - 1);
            var data = new SortRowsKeData
                       {
                           Ke = ke,
                           KeConnectionPointInfos = connectionPointInfos,
                           KeCarriageDirections = keCarriageDirections
                       };
            this.keData.Add(keKey, data);
            return true;
        }

        /// <summary>
        /// Finds or builds the Ke instance that contains needle actPos of row actRowIndex. An
        /// existing instance with a span covering that needle is returned together with that span.
        /// Otherwise a new instance is built through increasing row indices from actRowIndex, one
        /// span per row. Each span is found by scanning the row left and then right of a start
        /// position for needles of the same Ke tile, until connection points close it. The instance
        /// is cached and returned, or null is returned when no match could be made.
        /// </summary>
        private KnittingElementInstance GetPatternKeInstance(int actRowIndex, int actPos, KeKey16 actKeKey, out PatternSpanUnit patternSpanUnit)
        {
            patternSpanUnit = null;

            /*check if appropriate PhxSpan already exist*/
            if (this.keData.ContainsKey(actKeKey)) {
                if (this.keData[actKeKey].KePositionInstanceList.Count > 0) {
                    foreach (var keInstance in this.keData[actKeKey].KePositionInstanceList) {
                        patternSpanUnit =
                            keInstance.PatternSpanUnitList.FirstOrDefault(a => a.SrcRowIndex == actRowIndex && a.Span.Start <= actPos &&
                                                                               a.Span.Start +
                                                                               a.Span.Count > actPos);
                        if (patternSpanUnit != null) {
                            return keInstance;
                        }
                    }
                }
            }
            else {
                // The first time a key is met, its data is loaded. A key that fails the checks
                // returns null, which callers report as an invalid Ke.
                if (!this.GetKeDataWithConnectionPoints(actKeKey)) {
                    return null;
                }
            }

            var actKeOffsetX = this.patternDataByRowIndex[actRowIndex].ndKeOffsetX;
            var actKeOffsetY = this.patternDataByRowIndex[actRowIndex].ndKeOffsetY;
            // The tile is taken at this needle's Ke offsets; only needles whose offset X lies
            // between its FromNeedle and ToNeedle can join the instance.
            var actKeTile = this.keData[actKeKey].Ke.GetTileOfKe(actKeOffsetX[actPos], actKeOffsetY[actPos]);
            if (actKeTile == null) {
                return null;
            }
            // When the stored infos are not an array, only connection points whose
            // MinOffsetXWithNa and MaxOffsetXWithNa both lie inside the tile are kept.
            var connectionPointInfos = this.keData[actKeKey].KeConnectionPointInfos as IConnectionPointInfo[] ??
                                       this.keData[actKeKey]
                                           .KeConnectionPointInfos
                                           .Where(cp => cp.MinOffsetXWithNa >= actKeTile.FromNeedle && cp.MinOffsetXWithNa <= actKeTile.ToNeedle &&
                                                        cp.MaxOffsetXWithNa >= actKeTile.FromNeedle && cp.MaxOffsetXWithNa <= actKeTile.ToNeedle)
                                           .ToArray();

            var keInstancePattern = new KnittingElementInstance(this.keData[actKeKey].Ke.MetaData.IsConnectionPointsHandledTogether);
            var doInsertKeInstance = false;
            // Set to false when a knit-row span matches no connection point or a span is not
            // inserted; any false rejects the whole instance.
            var guessRightPosition = true;
            var tmpRowIndex = actRowIndex;

            // In KW state the instance may not cross into rows of another knitting layer, so the
            // row walk stops at the first layer change.
            Nullable<KwLayer> actKwLayer = null;
            if (this.StateData.IsStateKw) {
                actKwLayer = ((IControlDataKwLayer)this.patternDataByRowIndex[actRowIndex].CdControlData[(int)ControlDataKind.KwLayer])
                    .KnittingLayer;
            }
            // Rows are visited with increasing index from the start row until an end condition
            // sets doInsertKeInstance, the layer changes, or the rows run out.
            while (tmpRowIndex < this.StateData.NrOfRows && !doInsertKeInstance) {
                if (this.StateData.IsStateKw) {
                    var nextKwLayer =
                        ((IControlDataKwLayer)this.patternDataByRowIndex[tmpRowIndex].CdControlData[(int)ControlDataKind.KwLayer])
                        .KnittingLayer;
                    if (actKwLayer != nextKwLayer) {
                        break;
                    }
                }

                var ndKeKeyRow = this.patternDataByRowIndex[tmpRowIndex].ndKeKey;
                var ndKeOffsetXRow = this.patternDataByRowIndex[tmpRowIndex].ndKeOffsetX;
                var ndKeOffsetYRow = this.patternDataByRowIndex[tmpRowIndex].ndKeOffsetY;
                var ndYcFrontRow = this.patternDataByRowIndex[tmpRowIndex].ndYcFront;
                var ndCiFrontRow = this.patternDataByRowIndex[tmpRowIndex].ndCiFront;
                var ndNaFrontRow = this.patternDataByRowIndex[tmpRowIndex].ndNaFront;
                var ndNaRearRow = this.patternDataByRowIndex[tmpRowIndex].ndNaRear;
                var realRackingRear =
                    this.patternDataByRowIndex[tmpRowIndex].rackingData.cdRackingRearValue.Value.GetValueOrDefault();

                var doSearchLeftToRight = false;
                var validMatch = true;
                // The start row scans from actPos. Later rows start from the last needle of the
                // previous row's span, so the instance follows the Ke tile's position row by row.
                var pos = actPos;
                if (keInstancePattern.PatternSpanUnitList.Count > 0) {
                    pos = keInstancePattern.PatternSpanUnitList.Last().Span.Start + keInstancePattern.PatternSpanUnitList.Last().Span.Count - 1;
                }

                // Each pass builds one candidate span, and the loop ends once a span is inserted
                // or the match fails.
                while (validMatch) {
                    var shapeSpan = this.patternDataByRowIndex[tmpRowIndex].shapeSpans
                                        .FirstOrDefault(sp => sp.Item1.Start <= pos && sp.Item1.Start + sp.Item1.Count - 1 >= pos);
                    // The span starts with Start int.MaxValue and count zero; the first matching
                    // needle sets both.
                    var patternSpan = new PatternSpanUnit(tmpRowIndex,
                                                          new PhxSpan<int>(int.MaxValue, 0),
                                                          this.patternDataByRowIndex[tmpRowIndex].isKnitRow,
                                                          realRackingRear,
                                                          Key16.Empty,
                                                          Key16.Empty,
                                                          this.patternDataByRowIndex[tmpRowIndex].cdCarDir,
                                                          shapeSpan.Item2,
                                                          shapeSpan.Item3)
                                                      {
                                                          CpKeKey = actKeKey,
                                                          IsKnitInSpan = false,
                                                          IsKnitOutSpan = false,
                                                          IsMultigauge = this.keData[actKeKey].Ke.ModuleSubType == ModuleSubTypes.MultiGauge
                                                      };

                    var hasConnectionPoint = false;
                    var hasCpKnitInPoints = false;
                    var hasCpKnitOutPoints = false;
                    // The scan is bounded by the shape span that holds the start position, and
                    // leaving it ends the pass.
                    while (pos >= shapeSpan.Item1.Start && pos < shapeSpan.Item1.Start + shapeSpan.Item1.Count) {
                        // A needle belongs to the tile when it carries this Ke key and its offset
                        // X lies in the tile, and, in knit rows, when its offset Y is not beyond
                        // every connection point's SecondPoint.
                        var isNeedleOfKeTile = ndKeKeyRow[pos].Key == actKeKey.Key &&
                                               !(this.patternDataByRowIndex[tmpRowIndex].isKnitRow &&
                                                 connectionPointInfos.All(cpr => cpr.SecondPoint.Y < ndKeOffsetYRow[pos])) &&
                                               actKeTile.FromNeedle <= ndKeOffsetXRow[pos] && actKeTile.ToNeedle >= ndKeOffsetXRow[pos];
                        if (!isNeedleOfKeTile) {
                            // During the right-hand scan, a foreign needle ends the span once it
                            // has started and is stepped over before that. During the left-hand
                            // scan, empty Ke needles are stepped over until a match is found.
                            // Otherwise the scan turns right, starting from actPos or from the
                            // start of the previous row's span.
                            if (doSearchLeftToRight) {
                                if (hasConnectionPoint) {
                                    validMatch = false;
                                    break;
                                }

                                ++pos;
                                continue;
                            }

                            if (!hasConnectionPoint && pos > shapeSpan.Item1.Start && ndKeKeyRow[pos].Key == 0) {
                                --pos;
                                continue;
                            }
                            doSearchLeftToRight = true;
                            pos = actPos;
                            if (keInstancePattern.PatternSpanUnitList.Count > 0) {
                                pos = keInstancePattern.PatternSpanUnitList.Last().Span.Start;
                            }
                            continue;
                        }

                        // In knit rows after the first row, a tile needle that no span already in
                        // the instance covers breaks the link to the previous row. If the span has
                        // not started yet, the scan turns right once, and a second such needle
                        // ends the match.
                        if (!hasConnectionPoint && this.patternDataByRowIndex[tmpRowIndex].isKnitRow && pos != actPos &&
                            keInstancePattern.PatternSpanUnitList.Count > 0 &&
                            !keInstancePattern.PatternSpanUnitList.Any(a => a.Span.Start <= pos && a.Span.Start + a.Span.Count > pos)) {
                            if (!doSearchLeftToRight) {
                                doSearchLeftToRight = true;
                                pos = patternSpan.Span.Count > 0 ? patternSpan.Span.Start + patternSpan.Span.Count - 1 : actPos;
                                continue;
                            }
                            validMatch = false;
                            break;
                        }

                        // Knit-row needles whose front and rear actions are both empty or Not are
                        // passed over without ending the span.
                        if (this.patternDataByRowIndex[tmpRowIndex].isKnitRow &&
                            NeedleActionIdExtensionInData.IsEmptyOrNANot(ndNaFrontRow[pos]) &&
                            NeedleActionIdExtensionInData.IsEmptyOrNANot(ndNaRearRow[pos])) {
                            pos = doSearchLeftToRight ? pos + 1 : pos - 1;
                            continue;
                        }

                        // The first matching needle opens the span. If it is the very needle asked
                        // for, the span is also handed back through the out parameter.
                        if (!hasConnectionPoint) {
                            patternSpan.Span.Start = pos;
                            patternSpan.Span.Count = 1;
                            hasConnectionPoint = true;
                            if (pos == actPos && tmpRowIndex == actRowIndex) {
                                patternSpanUnit = patternSpan;
                            }
                        }
                        else {
                            // Later needles widen the span to include pos on either side. Example:
                            // span 10..12 and pos 8 give start 8 and count 5, that is 8..12.
                            var tmpStart = Math.Max(pos, patternSpan.Span.Start + patternSpan.Span.Count - 1);
                            patternSpan.Span.Start = Math.Min(patternSpan.Span.Start, pos);
                            patternSpan.Span.Count = tmpStart - patternSpan.Span.Start + 1;
                        }

                        // Reaching the Ke's last row ends the row walk after this row.
                        if (this.keData[actKeKey].Ke.StateData.NrOfRows - 1 == ndKeOffsetYRow[pos]) {
                            doInsertKeInstance = true;
                        }

                        IConnectionPointInfo connectionPoint;
                        // In knit rows a connection point is hit at its knit-in edge (FirstPoint
                        // Y) or its knit-out edge (SecondPoint Y). The left X is used while
                        // scanning left and the right X while scanning right.
                        if (this.patternDataByRowIndex[tmpRowIndex].isKnitRow) {
                            connectionPoint = connectionPointInfos.FirstOrDefault(cpr => cpr.FirstPoint.Y == ndKeOffsetYRow[pos] &&
                                                                                         (!doSearchLeftToRight && cpr.KnitInOffsetXLeft == ndKeOffsetXRow[pos] ||
                                                                                          doSearchLeftToRight && cpr.KnitInOffsetXRight == ndKeOffsetXRow[pos]) ||
                                                                                         cpr.SecondPoint.Y == ndKeOffsetYRow[pos] &&
                                                                                         (!doSearchLeftToRight &&
                                                                                          cpr.KnitOutOffsetXLeft == ndKeOffsetXRow[pos] ||
                                                                                          doSearchLeftToRight &&
                                                                                          cpr.KnitOutOffsetXRight == ndKeOffsetXRow[pos]));
                        }
                        else {
                            // In other rows, a connection point whose Y range strictly contains
                            // the needle's and which extends past it in the scan direction lets
                            // the scan continue. Otherwise the code looks for one whose edge lies
                            // exactly at the needle's offset X.
                            connectionPoint = connectionPointInfos.FirstOrDefault(cpr => cpr.FirstPoint.Y < ndKeOffsetYRow[pos] &&
                                                                                         cpr.SecondPoint.Y > ndKeOffsetYRow[pos] &&
                                                                                         (!doSearchLeftToRight &&
                                                                                          cpr.MinOffsetXWithNa < ndKeOffsetXRow[pos] ||
                                                                                          doSearchLeftToRight &&
                                                                                          cpr.MaxOffsetXWithNa > ndKeOffsetXRow[pos]));
                            if (connectionPoint != null) {
                                pos = doSearchLeftToRight ? pos + 1 : pos - 1;
                                continue;
                            }

                            connectionPoint = connectionPointInfos.FirstOrDefault(cpr => cpr.FirstPoint.Y < ndKeOffsetYRow[pos] &&
                                                                                         cpr.SecondPoint.Y > ndKeOffsetYRow[pos] &&
                                                                                         (!doSearchLeftToRight &&
                                                                                          cpr.MinOffsetXWithNa == ndKeOffsetXRow[pos] ||
                                                                                          doSearchLeftToRight &&
                                                                                          cpr.MaxOffsetXWithNa == ndKeOffsetXRow[pos]));
                        }

                        if (connectionPoint != null) {
                            // At the edge of a connection point's repetition span, the scan
                            // continues when the next needle carries the same Ke key and offset Y
                            // and its offset X is still inside the repetition span.
                            if (connectionPoint.RepetitionSpan.Count > 0) {
                                if (doSearchLeftToRight && connectionPoint.RepetitionSpan.Start + connectionPoint.RepetitionSpan.Count - 1 == ndKeOffsetXRow[pos] ||
                                    !doSearchLeftToRight && connectionPoint.RepetitionSpan.Start == ndKeOffsetXRow[pos]) {
                                    var tmpPositionLater = doSearchLeftToRight ? pos + 1 : pos - 1;
                                    if (tmpPositionLater >= 0 && tmpPositionLater < this.StateData.NrOfNeedles &&
                                        ndKeKeyRow[pos].Key == ndKeKeyRow[tmpPositionLater].Key &&
                                        ndKeOffsetYRow[pos] == ndKeOffsetYRow[tmpPositionLater] &&
                                        ndKeOffsetXRow[tmpPositionLater] >= connectionPoint.RepetitionSpan.Start &&
                                        ndKeOffsetXRow[tmpPositionLater] <= connectionPoint.RepetitionSpan.Start + connectionPoint.RepetitionSpan.Count - 1) {
                                        pos = tmpPositionLater;
                                        continue;
                                    }
                                }
                            }

                            // On a knit-out row, the left knit-out edge sets hasCpKnitInPoints and
                            // the right one sets hasCpKnitOutPoints; once both are set, the pass
                            // stops below.
                            if (connectionPoint.CpKind != ConnectionPointKind.NoConnection && connectionPoint.SecondPoint.Y == ndKeOffsetYRow[pos]) {
                                if (connectionPoint.KnitOutOffsetXLeft == ndKeOffsetXRow[pos]) {
                                    hasCpKnitInPoints = true;
                                }

                                if (connectionPoint.KnitOutOffsetXRight == ndKeOffsetXRow[pos]) {
                                    hasCpKnitOutPoints = true;
                                }
                            }

                            // The first edge found while scanning left turns the scan right from
                            // the span's end; an edge found while scanning right completes the
                            // span.
                            if (!doSearchLeftToRight) {
                                doSearchLeftToRight = true;
                                pos = patternSpan.Span.Count > 0 ? patternSpan.Span.Start + patternSpan.Span.Count - 1 : actPos;
                                continue;
                            }

                            validMatch = false;
                        }

                        if (hasCpKnitInPoints & hasCpKnitOutPoints) {
                            break;
                        }

                        // Stepping left past the shape span's start turns the scan right, from the
                        // span's end or from actPos if nothing was matched yet.
                        pos = doSearchLeftToRight ? pos + 1 : pos - 1;
                        if (!doSearchLeftToRight && pos < shapeSpan.Item1.Start) {
                            doSearchLeftToRight = true;
                            pos = patternSpan.Span.Count > 0 ? patternSpan.Span.Start + patternSpan.Span.Count - 1 : actPos;
                        }

                        if (!validMatch) {
                            break;
                        }
                    }

                    // With no tile needle in this row, the instance ends when the row is a knit
                    // row whose next row has a different visual row number, or when the Ke's last
                    // row was reached. The row walk stops either way.
                    if (!hasConnectionPoint) {
                        if (this.patternDataByRowIndex[tmpRowIndex].isKnitRow && tmpRowIndex + 1 < this.patternDataByRowIndex.Length &&
                            this.patternDataByRowIndex[tmpRowIndex].visualRowNumber != this.patternDataByRowIndex[tmpRowIndex + 1].visualRowNumber ||
                            this.keData[actKeKey].Ke.StateData.NrOfRows - 1 == ndKeOffsetYRow[pos]) {
                            doInsertKeInstance = true;
                        }
                        break;
                    }

                    // Ke offsets, Yc definition and design color are taken from the span's first
                    // needle.
                    patternSpan.KeOffsetY = ndKeOffsetYRow[patternSpan.Span.Start];
                    patternSpan.KeOffsetX = ndKeOffsetXRow[patternSpan.Span.Start];
                    patternSpan.YcDefinitionColor = ndYcFrontRow[patternSpan.Span.Start];
                    patternSpan.DesignColor = ndCiFrontRow[patternSpan.Span.Start];
                    ((List<Key16>)patternSpan.YcColorKeys).AddRange(this.GetYcColors(patternSpan.YcDefinitionColor));
                    // The direction first comes from the Ke row at the span's offset Y; a
                    // non-automatic direction on the pattern row itself replaces it below.
                    patternSpan.CarDir = this.keData[actKeKey].KeCarriageDirections[patternSpan.KeOffsetY];
                    patternSpan.IsOppositeYarnDirection = false /* patternSpan.CarDir == CarriageDirection.CdOppositeToPrevious: other version */ ||
                                                          false /* this.patternDataByRowIndex[tmpRowIndex].cdCarDir == CarriageDirection.CdOppositeToPrevious: other version */;

                    #region Filling information of patternSpan

                    if (this.patternDataByRowIndex[tmpRowIndex].cdCarDir.HasValue &&
                        true /* this.patternDataByRowIndex[tmpRowIndex].cdCarDir.Value != CarriageDirection.CdOppositeToPrevious: other version */) {
                        if (patternSpan.CarDir != null && true /* patternSpan.CarDir.Value != CarriageDirection.CdOppositeToPrevious: other version */) {
                            this.sharedMethods.IsSameYarnDirection(this.patternDataByRowIndex[tmpRowIndex].cdCarDir, patternSpan.CarDir);
                        }
                        patternSpan.CarDir = this.patternDataByRowIndex[tmpRowIndex].cdCarDir;
                    }

                    // A span with a known direction is marked as forced unless its yarn direction
                    // is opposite.
                    patternSpan.IsCarriageDirectionForced = patternSpan.CarDir != null && !patternSpan.IsOppositeYarnDirection;

                    // In knit rows, the connection point whose knit-in or knit-out edge covers the
                    // span's offset decides the span's role. NoConnection clears both flags and
                    // Type_a sets both. A knit-in row sets IsKnitInSpan and IsNested, and a
                    // knit-out row sets IsKnitOutSpan and is inserted only when both knit-out
                    // edges were seen. No matching point rejects the instance.
                    bool doInsert = true;
                    if (patternSpan.IsKnitRow) {
                        var cpkinfo = connectionPointInfos.FirstOrDefault(cp => cp.FirstPoint.Y == patternSpan.KeOffsetY && cp.KnitInOffsetXLeft <= patternSpan.KeOffsetX && cp.KnitInOffsetXRight >= patternSpan.KeOffsetX
                                                                                                                   || cp.SecondPoint.Y == patternSpan.KeOffsetY && cp.KnitOutOffsetXLeft <= patternSpan.KeOffsetX && cp.KnitOutOffsetXRight >= patternSpan.KeOffsetX);
                        if(cpkinfo != null) {
                            if(cpkinfo.CpKind == ConnectionPointKind.NoConnection) {
                                patternSpan.IsKnitInSpan = false;
                                patternSpan.IsKnitOutSpan = false;
                            }
                            else if (cpkinfo.CpKind == ConnectionPointKind.Type_a) {
                                patternSpan.IsKnitInSpan = true;
                                patternSpan.IsKnitOutSpan = true;
                                doInsert = true;
                            }
                            else if (cpkinfo.FirstPoint.Y == patternSpan.KeOffsetY) {
                                patternSpan.IsKnitInSpan = true;
                                patternSpan.IsNested = cpkinfo.IsNested;
                            }
                            else if (cpkinfo.SecondPoint.Y == patternSpan.KeOffsetY) {
                                patternSpan.IsKnitOutSpan = true;
                                doInsert = hasCpKnitInPoints & hasCpKnitOutPoints;
                            }
                            patternSpan.CpKind = cpkinfo.CpKind;
                            patternSpan.IsCpConstantDirection = cpkinfo.IsConstantDirection;
                        }
                        else {
                            guessRightPosition = false;
                        }
                    }

                    #endregion

                    // An inserted span ends this row's pass; a span that is not inserted rejects
                    // the instance.
                    if (doInsert) {
                        keInstancePattern.PatternSpanUnitList.Add(patternSpan);
                        validMatch = false;
                    } else
                        guessRightPosition = false;

                    pos = doSearchLeftToRight ? pos + 1 : pos - 1;
                }

                ++tmpRowIndex;
            }

            // A rejected instance yields null and is not cached.
            if (!guessRightPosition) {
                return null;
            }

            // The last span marks the instance's final row. The instance is cached in
            // KePositionInstanceList, so other needles of the same instance find it through the
            // lookup at the top.
            if (keInstancePattern.PatternSpanUnitList.Any()) {
                keInstancePattern.PatternSpanUnitList.Last().IsLastRowOfKeInstance = true;
                this.keData[actKeKey].KePositionInstanceList.Add(keInstancePattern);
                return keInstancePattern;
            }

            return null;
        }

        /// <summary>
        /// Resolves a Yc definition to the yarn color keys it uses. Plating Yc colors expand to
        /// their nonzero components, multi-system Yc colors to their nonzero columns with plating
        /// columns expanded again, and anything else stands for itself. Each key is then mapped:
        /// technic colors to their assigned yarn carrier key, or to themselves when none is
        /// assigned, and others to their main number. Zero results are dropped.
        /// </summary>
        private List<Key16> GetYcColors(Key16 ycDefinitionColor)
        {
            var yarnComponentColors = new List<Key16>();
            var ycDefColorType = ycDefinitionColor.GetTableColorType();
            var helperList = new List<Key16>();

            switch (ycDefColorType) {
                case TableColorTypes.PlatingYcColor:
                    var platingYarnCarrierItem = this.TablePlatingYc[ycDefinitionColor];
                    helperList.AddRange(platingYarnCarrierItem.NonZeroYcColorKeys.ToList());
                    break;
                case TableColorTypes.MultiSystemYcColor:
                    var columns = this.TableMultiSystemYc[ycDefinitionColor].NonZeroYcOrPlatingYcColorKeys.ToArray();
                    foreach (var ycDef in columns) {
                        if (ycDef.GetTableColorType() == TableColorTypes.PlatingYcColor) {
                            var platingItem = this.TablePlatingYc[ycDef];
                            helperList.AddRange(platingItem.NonZeroYcColorKeys.ToList());
                        }
                        else {
                            helperList.Add(ycDef);
                        }
                    }

                    break;
                default:
                    helperList.Add(ycDefinitionColor);
                    break;
            }

            foreach (var ycDef in helperList) {
                Key16 yarnColor;
                if (ycDef.GetTableColorType() == TableColorTypes.TechnicColor) {
                    var assignedYarnCarrierKey = this.TableYcColor.TableTechnicColor[ycDef].AssignedYarnCarrierKey;
                    yarnColor = assignedYarnCarrierKey.Key == 0 ? ycDef : assignedYarnCarrierKey;
                }
                else {
                    yarnColor = (Key16)ycDef.GetColorKeyMainNumber();
                }

                if (yarnColor.Key != 0) {
                    yarnComponentColors.Add(yarnColor);
                }
            }

            return yarnComponentColors;
        }

        /// <summary>
        /// Aligns the shape span edges of consecutive kept entries. When an entry has as many shape
        /// spans as the previous one and some are not master on a side, that side moves to the
        /// matching edge of the overlapping span in the previous entry. The previous spans are the
        /// already adjusted ones, so an edge can carry down several entries. A change in count, or
        /// an entry without spans, restarts the comparison.
        /// </summary>
        private void DoCalcShapeSpans(IEnumerable<SrcAndDestDataRow> srcDataRows)
        {
            var lastShapeData = new List<ShapeSpanData>();
            foreach (var actDataRow in srcDataRows.Where(dataRow => !dataRow.DoRemoveRow)) {
                if (!actDataRow.ShapeSpans.Any()) {
                    lastShapeData.Clear();
                    continue;
                }

                // A different number of shape spans cannot be paired, so the entry only becomes
                // the new reference.
                if (actDataRow.ShapeSpans.Count != lastShapeData.Count) {
                    lastShapeData = actDataRow.ShapeSpans.ToList();
                    continue;
                }

                if (actDataRow.ShapeSpans.All(shapeData => shapeData.IsMasterLeft && shapeData.IsMasterRight)) {
                    lastShapeData = actDataRow.ShapeSpans.ToList();
                    continue;
                }

                foreach (var actShapeData in actDataRow.ShapeSpans.Where(sd => !sd.IsMasterLeft || !sd.IsMasterRight)) {
                    // A non-master left edge takes the start of the first overlapping previous
                    // span and keeps its own end. Example: previous 10..29 and current 14..29 give
                    // 10..29.
                    if (!actShapeData.IsMasterLeft) {
                        var lastShapeSpan = lastShapeData.FirstOrDefault(ls =>
                                                                             ls.ShapeSpan.Item1.Start <= actShapeData.ShapeSpan.Item1.Start +
                                                                             actShapeData.ShapeSpan.Item1.Count - 1 &&
                                                                             ls.ShapeSpan.Item1.Start + ls.ShapeSpan.Item1.Count - 1 >=
                                                                             actShapeData.ShapeSpan.Item1.Start);
                        if (lastShapeSpan != null) {
                            var tmpEnd = actShapeData.ShapeSpan.Item1.Start + actShapeData.ShapeSpan.Item1.Count - 1;
                            actShapeData.ShapeSpan.Item1.Start = lastShapeSpan.ShapeSpan.Item1.Start;
                            actShapeData.ShapeSpan.Item1.Count = tmpEnd - actShapeData.ShapeSpan.Item1.Start + 1;
                        }
                    }

                    // A non-master right edge takes the end of the last overlapping previous span.
                    // Example: current 10..25 and previous 10..29 give count 20, that is 10..29.
                    if (!actShapeData.IsMasterRight) {
                        var lastShapeSpan = lastShapeData.LastOrDefault(ls =>
                                                                            ls.ShapeSpan.Item1.Start <=
                                                                            actShapeData.ShapeSpan.Item1.Start +
                                                                            actShapeData.ShapeSpan.Item1.Count - 1 &&
                                                                            ls.ShapeSpan.Item1.Start + ls.ShapeSpan.Item1.Count - 1 >=
                                                                            actShapeData.ShapeSpan.Item1.Start);
                        if (lastShapeSpan != null) {
                            var tmpEnd = lastShapeSpan.ShapeSpan.Item1.Start + lastShapeSpan.ShapeSpan.Item1.Count - 1;
                            actShapeData.ShapeSpan.Item1.Count = tmpEnd - actShapeData.ShapeSpan.Item1.Start + 1;
                        }
                    }
                }

                lastShapeData = actDataRow.ShapeSpans.ToList();
            }
        }

        /// <summary>
        /// Writes one source entry into dstRow. It stores the entry's Yc ranges and bind-off mark
        /// and sets the carriage direction and visual row number. It then moves every bound span
        /// from other rows into dstRow, with its needle data, stitch lengths and control data, and
        /// clears it in the source row. Last it recomputes the row's shape spans and resets needle
        /// data outside them. isInsertedRow only controls whether CopyControlData tracks kinds.
        /// </summary>
        private void SetDataToDestination(SrcAndDestDataRow sourceData, IRowData dstRow, NeedleDataKind[] copyNeedleData,
                                          NeedleDataKind[] clearNeedleData, bool isInsertedRow)
        {
            if (sourceData.YcRangesOfRow != null) {
                // Stored so that a later snapshot reads these ranges back instead of computing
                // them.
                dstRow.MetaData.SetCustomMetaData("YcColorRanges",
                                                  new CustomMetaDataItem { Value = sourceData.YcRangesOfRow });
            }

            if (sourceData.IsBindOffInserted) {
                dstRow.MetaData.SetCustomMetaData("IsBindOffInserted",
                                                  new CustomMetaDataItem { Value = true });
            }

            // A calculated direction is written when the entry is inserted, the row is automatic,
            // or the row's instruction differs. With neither a calculated nor an original
            // direction, the row's direction is removed, so it falls back to the default.
            if (sourceData.CalculatedCarriageDirection != null) {
                var dstCarDir = (IControlDataCarriageDirectionRw)dstRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection)
                                                                       .GetWriteable();
                if (sourceData.IsInsertedRow || dstCarDir.IsAuto ||
                    dstCarDir.CarriageDirectionInstruction !=
                    sourceData.CalculatedCarriageDirection) {
                    dstCarDir.SetCarriageDirectionInstruction(sourceData.CalculatedCarriageDirection.Value);
                    dstRow.Set(ControlDataKind.CarriageDirection, dstCarDir);
                }
            }
            else if (sourceData.OriginalCarriageDirection == null) {
                dstRow.Remove(ControlDataKind.CarriageDirection);
            }

            dstRow.VisualRowNumber = sourceData.OriginalVisRowNumber;

            var emptyKeKey = KeKey16.Empty;

            /*We always have to do this to get the collected stl*/
            if (sourceData.BindedPatternSpanList.Any(psd => psd.SrcRowIndex != dstRow.RowIndex) || this.changedRows.Contains(dstRow.RowId)) {
                // The current stitch lengths of dstRow are copied into local arrays.
                // SetStitchLength merges each moved span into them, and EvaluateStitchLength
                // writes the result back at the end.
                var isSlStListFrontSet = dstRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront)
                                                 .GetWriteable();
                var stitchLengthListFront = new Key16[isSlStListFrontSet.OpenDirectData().Length];
                Array.Copy(isSlStListFrontSet.OpenDirectData(), 0,
                           stitchLengthListFront, 0,
                           isSlStListFrontSet.OpenDirectData().Length);
                isSlStListFrontSet.CloseDirectData(true);

                var isSlStListRearSet = dstRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear)
                                                  .GetWriteable();
                var stitchLengthListRear = new Key16[isSlStListRearSet.OpenDirectData().Length];
                Array.Copy(isSlStListRearSet.OpenDirectData(), 0,
                           stitchLengthListRear, 0,
                           isSlStListRearSet.OpenDirectData().Length);
                isSlStListRearSet.CloseDirectData(true);

                var changedStitchLengthListFront = new bool[stitchLengthListFront.Length];
                var changedStitchLengthListRear = new bool[stitchLengthListRear.Length];
                var hasChangedCdStitchLengthFront = false;
                var hasChangedCdStitchLengthRear = false;

                /*index is the control data kind and the value is true if the CD was already transferred*/
                bool[] isTransferred = null;
                // Only inserted rows get a tracking array. With it, CopyControlData skips a kind
                // for later spans once some source had that kind at default.
                if (isInsertedRow) {
                    isTransferred = new bool[68];
                }
                foreach (var bindedSpan in sourceData.BindedPatternSpanList.ToArray()) { //ToArray for preventing modifiying
                    // patternData is the live source row. Its control data comes from the
                    // snapshot, while its buffers and racking come from the row itself.
                    var patternData = this.StateData.GetRowByIndex(bindedSpan.SrcRowIndex);
                    var actCdStitchLengthFront = (IControlDataStitchLengthFront)this.patternDataByRowIndex[patternData.RowIndex]
                        .CdControlData[(int)ControlDataKind.StitchLengthFront];
                    var actCdStitchLengthRear = (IControlDataStitchLengthRear)this.patternDataByRowIndex[patternData.RowIndex]
                        .CdControlData[(int)ControlDataKind.StitchLengthRear];

                    ((IDangerousTryGetInternalNeedleDataBuffer<KeKey16>)patternData.GetOrDefault(NeedleDataKind.FormModuleKey))
                        .TryGetInternalBuffer(out KeKey16[] actNdFormModuleKey);
                    ((IDangerousTryGetInternalNeedleDataBuffer<FormFlags>)patternData.GetOrDefault(NeedleDataKind.FormFlags))
                        .TryGetInternalBuffer(out FormFlags[] actNdFormFlags);
                    ((IDangerousTryGetInternalNeedleDataBuffer<Key16>)patternData.GetOrDefault(NeedleDataKind.StitchLengthIndexFront))
                        .TryGetInternalBuffer(out Key16[] actNdStitchLengthFront);
                    ((IDangerousTryGetInternalNeedleDataBuffer<Key16>)patternData.GetOrDefault(NeedleDataKind.StitchLengthIndexRear))
                        .TryGetInternalBuffer(out Key16[] actNdStitchLengthRear);
                    var realRackingRear =
                        ((IControlDataRackingRearValue)patternData.GetOrDefault(ControlDataKind.RackingRearValue)).Value
                        .GetValueOrDefault();

                    var hasChangedFormModuleKey = false;
                    // False when the source row has no such control data; when true, the rear
                    // range below is only shifted by the racking and not widened by rear color
                    // index.
                    var isVjaV = ((IControlDataKnittingInRacking)this.patternDataByRowIndex[patternData.RowIndex].CdControlData[(int)ControlDataKind.KnittingInRacking])?.IsVjaV ?? false;
                    foreach (var patternSpan in bindedSpan.PatternSpanUnitList) {
                        var dstSpanStart = patternSpan.Span.Start;
                        var srcSpanStart = patternSpan.Span.Start;
                        var srcSpanCount = patternSpan.Span.Count;
                        var srcNdSpanStart = patternSpan.Span.Start;
                        var srcNdSpanCount = patternSpan.Span.Count;

                        // Correction positions trim the bound span's outer edges. Example: bound
                        // span 10..29 with CorrectionPosStart 2 and CorrectionPosEnd 3, and one
                        // unit covering it, moves needles 12..26, count 15. The untrimmed 10..29
                        // is still what gets cleared in the source.
                        if (patternSpan.Span.Start == bindedSpan.Span.Start) {
                            dstSpanStart += bindedSpan.CorrectionPosStart;
                            srcSpanStart += bindedSpan.CorrectionPosStart;
                        }

                        if (patternSpan.Span.Start +
                            patternSpan.Span.Count ==
                            bindedSpan.Span.Start + bindedSpan.Span.Count) {
                            srcSpanCount = patternSpan.Span.Start + patternSpan.Span.Count - srcSpanStart - bindedSpan.CorrectionPosEnd;
                        }

                        // A unit trimmed to nothing moves nothing.
                        if (srcSpanCount <= 0) {
                            continue;
                        }

                        // Stitch lengths are merged for every bound unit, including those of
                        // dstRow's own row, before any data moves.
                        this.sharedMethods.SetStitchLength(actCdStitchLengthFront, actCdStitchLengthRear,
                                                           actNdStitchLengthFront, actNdStitchLengthRear,
                                                           ref stitchLengthListFront, ref stitchLengthListRear,
                                                           srcSpanStart, srcSpanCount, srcSpanStart, realRackingRear,
                                                           ref changedStitchLengthListFront, ref changedStitchLengthListRear,
                                                           ref hasChangedCdStitchLengthFront, ref hasChangedCdStitchLengthRear);

                        // Needle data moves only for units from other rows; dstRow's own units
                        // keep their data in place.
                        if (bindedSpan.SrcRowIndex != dstRow.RowIndex) {
                            // Without racking, or for non-knit rows, front and rear move together
                            // at the same needles, and the source range is cleared.
                            if (realRackingRear == 0 || !patternData.IsKnitRow) {
                                patternData.CopyNeedles(dstSpanStart, srcSpanStart, srcSpanCount, copyNeedleData,
                                                        ConsiderRacking.None, dstRow);
                                patternData.ClearNeedles(srcNdSpanStart, srcNdSpanCount, false, clearNeedleData);
                            }
                            else {
                                /*rear needle information is moved by the rear racking of the source row*/
                                var tmpDstSpanStart = dstSpanStart - realRackingRear;
                                var tmpSrcSpanStart = srcSpanStart - realRackingRear;
                                var tmpSrcSpanCount = srcSpanCount;
                                var tmpNdSpanStart = srcNdSpanStart - realRackingRear;
                                var tmpNdSpanCount = srcNdSpanCount;
                                var tmpDstSpanEnd = tmpDstSpanStart + tmpSrcSpanCount - 1;
                                var tmpNdSpanEnd = tmpNdSpanStart + tmpNdSpanCount - 1;

                                // Rear data sits racking needles away from the front. These loops
                                // widen the shifted rear range toward the span's edges over
                                // needles whose rear color index equals the edge needle's.
                                // Example: racking 2 and span 10..14 give rear range 8..12. When
                                // the rear color indices at 9 and 8 match needle 10 and those at
                                // 13 and 14 match needle 12, the range becomes 8..14.
                                if (!isVjaV) {
                                    ((IDangerousTryGetInternalNeedleDataBuffer<Key16>)patternData.GetOrDefault(NeedleDataKind.ColorIndexRear))
                                        .TryGetInternalBuffer(out Key16[] srcNdCiRear);
                                    if (realRackingRear > 0) {
                                        for (var tmpPos = dstSpanStart - 1; tmpPos >= dstSpanStart - realRackingRear; tmpPos--) {
                                            if (tmpPos < 0 || tmpPos >= this.StateData.NrOfNeedles || srcNdCiRear[tmpPos].Key != srcNdCiRear[dstSpanStart].Key) {
                                                break;
                                            }
                                            tmpDstSpanStart = tmpPos;
                                            tmpSrcSpanStart = tmpPos;
                                            tmpNdSpanStart = tmpPos;
                                        }
                                        for (var tmpPos = dstSpanStart + srcSpanCount - realRackingRear; tmpPos < dstSpanStart + srcSpanCount; tmpPos++) {
                                            if (tmpPos < 0 || tmpPos >= this.StateData.NrOfNeedles ||
                                                srcNdCiRear[tmpPos].Key != srcNdCiRear[dstSpanStart + srcSpanCount - realRackingRear - 1].Key) {
                                                break;
                                            }
                                            tmpDstSpanEnd = tmpPos;
                                            tmpNdSpanEnd = tmpPos;
                                        }
                                    }
                                    else {
                                        // For negative racking the same widening runs on the
                                        // mirrored side of the span.
                                        for (var tmpPos = dstSpanStart - realRackingRear - 1; tmpPos >= dstSpanStart; tmpPos--) {
                                            if (tmpPos < 0 || tmpPos >= this.StateData.NrOfNeedles ||
                                                srcNdCiRear[tmpPos].Key != srcNdCiRear[dstSpanStart - realRackingRear].Key) {
                                                break;
                                            }
                                            tmpDstSpanStart = tmpPos;
                                            tmpSrcSpanStart = tmpPos;
                                            tmpNdSpanStart = tmpPos;
                                        }
                                        for (var tmpPos = dstSpanStart + srcSpanCount; tmpPos < dstSpanStart + srcSpanCount - realRackingRear; tmpPos++) {
                                            if (tmpPos < 0 || tmpPos >= this.StateData.NrOfNeedles ||
                                                srcNdCiRear[tmpPos].Key != srcNdCiRear[dstSpanStart + srcSpanCount - 1].Key) {
                                                break;
                                            }
                                            tmpDstSpanEnd = tmpPos;
                                            tmpNdSpanEnd = tmpPos;
                                        }
                                    }
                                }

                                // Counts are recomputed from the widened ends.
                                tmpSrcSpanCount = tmpDstSpanEnd - tmpDstSpanStart + 1;
                                tmpNdSpanCount = tmpNdSpanEnd - tmpNdSpanStart + 1;

                                // Front data moves at the unit's own needles and rear data at the
                                // shifted range. Each list therefore leaves out the other side's
                                // color index, needle action, stitch length and Yc definition
                                // kinds.
                                var copyNeedleDataFront = copyNeedleData.ToList();
                                copyNeedleDataFront.Remove(NeedleDataKind.ColorIndexRear);
                                copyNeedleDataFront.Remove(NeedleDataKind.NeedleActionRear);
                                // copyNeedleDataFront.Remove(NeedleDataKind.NeedleDataSinglebedActionRearFlipped); (other version)
                                copyNeedleDataFront.Remove(NeedleDataKind.StitchLengthIndexRear);
                                // copyNeedleDataFront.Remove(NeedleDataKind.NeedleDataSinglebedActionRear); (other version)
                                copyNeedleDataFront.Remove(NeedleDataKind.YcDefinitionColorKeyRear);

                                var copyNeedleDataRear = copyNeedleData.ToList();
                                copyNeedleDataRear.Remove(NeedleDataKind.ColorIndexFront);
                                copyNeedleDataRear.Remove(NeedleDataKind.NeedleActionFront);
                                // copyNeedleDataRear.Remove(NeedleDataKind.NeedleDataSinglebedActionFrontFlipped); (other version)
                                copyNeedleDataRear.Remove(NeedleDataKind.StitchLengthIndexFront);
                                // copyNeedleDataRear.Remove(NeedleDataKind.NeedleDataSinglebedActionFront); (other version)
                                copyNeedleDataRear.Remove(NeedleDataKind.YcDefinitionColorKeyFront);

                                var clearNeedleDataFront = clearNeedleData.ToList();
                                clearNeedleDataFront.Remove(NeedleDataKind.ColorIndexRear);
                                clearNeedleDataFront.Remove(NeedleDataKind.NeedleActionRear);
                                // clearNeedleDataFront.Remove(NeedleDataKind.NeedleDataSinglebedActionRearFlipped); (other version)
                                clearNeedleDataFront.Remove(NeedleDataKind.StitchLengthIndexRear);
                                // clearNeedleDataFront.Remove(NeedleDataKind.NeedleDataSinglebedActionRear); (other version)
                                clearNeedleDataFront.Remove(NeedleDataKind.YcDefinitionColorKeyRear);

                                var clearNeedleDataRear = clearNeedleData.ToList();
                                clearNeedleDataRear.Remove(NeedleDataKind.ColorIndexFront);
                                clearNeedleDataRear.Remove(NeedleDataKind.NeedleActionFront);
                                // clearNeedleDataRear.Remove(NeedleDataKind.NeedleDataSinglebedActionFrontFlipped); (other version)
                                clearNeedleDataRear.Remove(NeedleDataKind.StitchLengthIndexFront);
                                // clearNeedleDataRear.Remove(NeedleDataKind.NeedleDataSinglebedActionFront); (other version)
                                clearNeedleDataRear.Remove(NeedleDataKind.YcDefinitionColorKeyFront);

                                patternData.CopyNeedles(dstSpanStart, srcSpanStart, srcSpanCount, copyNeedleDataFront.ToArray(),
                                                        ConsiderRacking.None,
                                                        dstRow);
                                patternData.CopyNeedles(tmpDstSpanStart, tmpSrcSpanStart, tmpSrcSpanCount, copyNeedleDataRear.ToArray(),
                                                        ConsiderRacking.None,
                                                        dstRow);
                                patternData.ClearNeedles(srcNdSpanStart, srcNdSpanCount, false, clearNeedleDataFront.ToArray());
                                patternData.ClearNeedles(tmpNdSpanStart, tmpNdSpanCount, false, clearNeedleDataRear.ToArray());
                            }

                            // Form module keys in the moved range are cleared in the source
                            // buffer. The buffer is written back to the row only after all units
                            // of this bound span are handled.
                            if (actNdFormModuleKey.Any(key => key.Key != 0)) {
                                for (var pos = srcNdSpanStart; pos < srcNdSpanStart + srcNdSpanCount; pos++) {
                                    if (actNdFormModuleKey[pos].Key == 0) {
                                        continue;
                                    }

                                    actNdFormModuleKey[pos] = emptyKeKey;

                                    var tmp = actNdFormFlags[pos] /* & ~FormFlags.FlagIsRoot & ~FormFlags.FlagYesEmb: other version, no such flags here */;
                                    actNdFormFlags[pos] = tmp;
                                    hasChangedFormModuleKey = true;
                                }
                            }
                        }
                    }

                    // Control data follows a moved span: the kinds in controlData are copied from
                    // the source row's snapshot into dstRow.
                    if (!bindedSpan.SrcRowIndex.Equals(dstRow.RowIndex)) {
                        /*Check controlData */
                        var typesToCheck = controlData.ToHashSet();
                        var actCarDir = (IControlDataStroke)this.patternDataByRowIndex[patternData.RowIndex].CdControlData[(int)ControlDataKind.Stroke];
                        bool hasExpandedCarDir = false;
                        if (actCarDir != null && actCarDir.StrokeInstruction.HasValue) {
                            switch (actCarDir.StrokeInstruction.Value) {
                                // case IControlDataEnums.Stroke.Temporary: (other version)
                                //     typesToCheck.Add(ControlDataKind.Stroke);
                                //     hasExpandedCarDir = true;
                                //     break;
                            }
                        }

                        var actSintralFunction = (IControlDataSintralFunction)this.patternDataByRowIndex[patternData.RowIndex].CdControlData[(int)ControlDataKind.SintralFunction];
                        bool hasExpandedSintralFunction = false;
                        if (actSintralFunction != null && actSintralFunction.Key.IsKeyValid()) {
                            var table = this.StateData.PatternProject.TableRowSintralFunctionCall;
                            switch (table[actSintralFunction.Key.Value].ExecutionDefinition) {
                                // case SintralExecutionDefinitionType.ForNRows: (other version)
                                //     typesToCheck.Add(ControlDataKind.SintralFunction);
                                //     hasExpandedSintralFunction = true;
                                //     break;
                            }
                        }
                        if (typesToCheck != null) {
                            // A kind that the source has at default removes a non-default value
                            // from dstRow.
                            this.CopyControlData(dstRow, this.patternDataByRowIndex[bindedSpan.SrcRowIndex].CdControlData, typesToCheck, isTransferred, true);
                            if (hasExpandedCarDir) {
                                this.patternDataByRowIndex[patternData.RowIndex].CdControlData[(int)ControlDataKind.Stroke] = null;
                                patternData.Set(ControlDataKind.Stroke, null);
                            }

                            if (hasExpandedSintralFunction) {
                                this.patternDataByRowIndex[patternData.RowIndex].CdControlData[(int)ControlDataKind.SintralFunction] = null;
                                patternData.Set(ControlDataKind.SintralFunction, null);
                            }
                        }

                        var actSintralPrint = (IControlDataSintralPrint)this.patternDataByRowIndex[patternData.RowIndex].CdControlData[(int)ControlDataKind.SintralPrint];
                        if (actSintralPrint != null) {
                            var actSintralPrintWriteable = (IControlDataSintralPrintRw)actSintralPrint.GetWriteable();
                            var hasChanges = false;
                            foreach (var key in actSintralPrint.Keys) {
                                switch (this.StateData.PatternProject.TableSintralPrint[key].ExecutionDefinition) {
                                    // case SintralExecutionDefinitionType.ForNRows: (other version)
                                    //     break;
                                    default:
                                        continue;
                                }

                                var tmpDstSintralPrint = (IControlDataSintralPrintRw)dstRow.GetOrDefault<IControlDataSintralPrint>(ControlDataKind.SintralPrint).GetWriteable();
                                if (tmpDstSintralPrint != null) {
                                    tmpDstSintralPrint.Add(key);
                                }

                                dstRow.Set(ControlDataKind.SintralPrint, tmpDstSintralPrint);
                                actSintralPrintWriteable.Remove(key);
                                hasChanges = true;
                            }

                            if (hasChanges) {
                                this.patternDataByRowIndex[patternData.RowIndex].CdControlData[(int)ControlDataKind.SintralPrint] = 
                                    (IControlDataSintralPrint)actSintralPrintWriteable;
                                patternData.Set(ControlDataKind.SintralPrint, actSintralPrintWriteable);
                            }
                        }

                        // Marking the span as moved lets DoExpand skip entries whose spans are all
                        // taken. Recording the source row makes its own later write re-evaluate
                        // stitch lengths.
                        bindedSpan.IsMoved = true;
                        this.changedRows.Add(this.patternDataByRowIndex[bindedSpan.SrcRowIndex].rowId);
                        // The cleared form module keys, and the form flags read with them, are
                        // written back to the source row through writeable copies of NrOfNeedles
                        // entries.
                        if (hasChangedFormModuleKey) {
                            var tmpNdFormModuleKey = patternData.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                            Array.Copy(actNdFormModuleKey, 0, tmpNdFormModuleKey.OpenDirectData(), 0, this.StateData.NrOfNeedles);
                            tmpNdFormModuleKey.CloseDirectData(true);
                            patternData.Set(NeedleDataKind.FormModuleKey, tmpNdFormModuleKey);

                            var tmpNdFormFlags = patternData.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
                            Array.Copy(actNdFormFlags, 0, tmpNdFormFlags.OpenDirectData(), 0, this.StateData.NrOfNeedles);
                            tmpNdFormFlags.CloseDirectData(true);
                            patternData.Set(NeedleDataKind.FormFlags, tmpNdFormFlags);
                        }
                    }
                }

                // The merged stitch lengths, the changed flags and the defaults read in Initialize
                // together decide what dstRow stores.
                this.sharedMethods.EvaluateStitchLength(dstRow, stitchLengthListFront, stitchLengthListRear,
                                                        changedStitchLengthListFront, changedStitchLengthListRear,
                                                        this.defaultCdStitchLengthFront,
                                                        this.defaultCdStitchLengthRear,
                                                        hasChangedCdStitchLengthFront, hasChangedCdStitchLengthRear);
            }

            /*calculate shape spans*/
            var calculatedSpans = new List<ValueTuple<PhxSpan<int>, byte, byte>>();
            foreach (var shapeSpanData in sourceData.ShapeSpans) {
                // ValueTuple above is copy of ShapeSpanData.ShapeSpan so we can't change this inside sourceData
                var tmpSpan = shapeSpanData.ShapeSpan;
                
                // Out-of-shape spans cut holes in the shape span. They are processed in list
                // order, each applied to what remains. Example: shape 10..39 with out span 20..24
                // adds 10..19 and continues with 25..39. An out span at the start, 10..14, moves
                // the start to 15, and one covering everything drops the shape span.
                if (shapeSpanData.SetOutOfShapeSpans.Any()) {
                    foreach (var psd in shapeSpanData.SetOutOfShapeSpans) {
                        if (psd.Start == tmpSpan.Item1.Start &&
                            psd.Start + psd.Count == tmpSpan.Item1.Start + tmpSpan.Item1.Count) {
                            tmpSpan.Item1 = PhxSpan<int>.Empty;
                            break;
                        }

                        if (psd.Start == tmpSpan.Item1.Start) {
                            tmpSpan.Item1.Start = psd.Start + psd.Count;
                            tmpSpan.Item1.Count -= psd.Count;
                        }
                        else {
                            tmpSpan.Item1.Count = psd.Start - tmpSpan.Item1.Start;
                            calculatedSpans.Add(tmpSpan);
                            if (psd.Start + psd.Count ==
                                shapeSpanData.ShapeSpan.Item1.Start + shapeSpanData.ShapeSpan.Item1.Count) {
                                tmpSpan.Item1 = PhxSpan<int>.Empty;
                                break;
                            }

                            var startAfter = psd.Start + psd.Count;
                            var endAfter = shapeSpanData.ShapeSpan.Item1.Start + shapeSpanData.ShapeSpan.Item1.Count - startAfter;
                            tmpSpan.Item1 = new PhxSpan<int>(startAfter, endAfter);
                        }
                    }

                    if (tmpSpan.Item1 != PhxSpan<int>.Empty) {
                        calculatedSpans.Add(tmpSpan);
                    }
                }
                else {
                    calculatedSpans.Add(tmpSpan);
                }
            }

            // In knit rows, every calculated shape span is widened to cover the units moved in
            // from other rows that overlap it. Example: shape 15..30 and a moved unit 12..20 give
            // 12..30.
            if (dstRow.IsKnitRow) {
                //Ensure all addedSpans are in normal shapeSpan after out of shape was setted
                var addedSpans = (from bindedSpan in sourceData.BindedPatternSpanList
                           from patternSpan in bindedSpan.PatternSpanUnitList
                           where patternSpan.SrcRowIndex != dstRow.RowIndex
                           select patternSpan).ToList();
                for (var i = 0; i < calculatedSpans.Count; i++) {
                    var shapeSpan = calculatedSpans[i];
                    var spansCrossingShapeSpan = (from addedSpan in addedSpans
                                                  where addedSpan.Span.Start < shapeSpan.Item1.Start + shapeSpan.Item1.Count &&
                                                        addedSpan.Span.Start + addedSpan.Span.Count > shapeSpan.Item1.Start
                                                  select addedSpan).ToList();
                    var hasChanged = false;
                    foreach (var patternSpan in spansCrossingShapeSpan) {
                        if (patternSpan.Span.Start < shapeSpan.Item1.Start) {
                            shapeSpan.Item1.Count += shapeSpan.Item1.Start - patternSpan.Span.Start;
                            shapeSpan.Item1.Start = patternSpan.Span.Start;
                            hasChanged = true;
                        }

                        if (patternSpan.Span.Start + patternSpan.Span.Count > shapeSpan.Item1.Start + shapeSpan.Item1.Count) {
                            shapeSpan.Item1.Count = patternSpan.Span.Start + patternSpan.Span.Count - shapeSpan.Item1.Start;
                            hasChanged = true;
                        }
                    }

                    if (hasChanged) {
                        calculatedSpans[i] = shapeSpan;
                    }
                }
            }

            ((IDangerousTryGetInternalNeedleDataBuffer<NeedleActionId>)dstRow.GetOrDefault(NeedleDataKind.NeedleActionFront)).TryGetInternalBuffer(out NeedleActionId[] actNdNaFront);
            ((IDangerousTryGetInternalNeedleDataBuffer<NeedleActionId>)dstRow.GetOrDefault(NeedleDataKind.NeedleActionRear)).TryGetInternalBuffer(out NeedleActionId[] actNdNaRear);
            ((IDangerousTryGetInternalNeedleDataBuffer<Key16>)dstRow.GetOrDefault(NeedleDataKind.ColorIndexFront)).TryGetInternalBuffer(out Key16[] actNdCiFront);
            ((IDangerousTryGetInternalNeedleDataBuffer<Key16>)dstRow.GetOrDefault(NeedleDataKind.ColorIndexRear)).TryGetInternalBuffer(out Key16[] actNdCiRear);
            ((IDangerousTryGetInternalNeedleDataBuffer<Key16>)dstRow.GetOrDefault(NeedleDataKind.YcDefinitionColorKeyFront)).TryGetInternalBuffer(out Key16[] actNdYcFront);
            ((IDangerousTryGetInternalNeedleDataBuffer<Key16>)dstRow.GetOrDefault(NeedleDataKind.YcDefinitionColorKeyRear)).TryGetInternalBuffer(out Key16[] actNdYcRear);
            ((IDangerousTryGetInternalNeedleDataBuffer<FormPieceSeparationFlags>)dstRow.GetOrDefault(NeedleDataKind.FormPieceSeparation)).TryGetInternalBuffer(out FormPieceSeparationFlags[] actNdPieceSeparation);
            ((IDangerousTryGetInternalNeedleDataBuffer<uint>)dstRow.GetOrDefault(NeedleDataKind.SourceRow)).TryGetInternalBuffer(out uint[] actNdSourceRow);
            ((IDangerousTryGetInternalNeedleDataBuffer<ushort>)dstRow.GetOrDefault(NeedleDataKind.SourceNeedle)).TryGetInternalBuffer(out ushort[] actNdSourceNeedle);
            // Buffers are edited in place, and each kind is written back only when at least one of
            // its needles changed.
            var dirtyNa = false;
            var dirtyNaRear = false;
            var dirtyCiYc = false;
            var dirtyCiYcRear = false;
            var dirtyPieceSeparation = false;
            var dirtySourceRow = false;
            var dirtySourceNeedle = false;

            // Indexed by the shape spans' Item2 value; it records which values already had their
            // first span handled.
            var hasShapeSpanSet = new bool[8];
            int countNeedlePos = 0;
            // Shape spans are swept in list order with one cursor that only moves forward. Needles
            // before a span lose their actions (set to Not, with color index and Yc definition
            // zeroed), their multi-piece separations, and their source row and needle. Inside a
            // span, empty or Not actions become Stitch.
            foreach (ValueTuple<PhxSpan<int>, byte, byte> shapeSpan in calculatedSpans) {
                for (; countNeedlePos < shapeSpan.Item1.Start; countNeedlePos++) {
                    if (actNdNaFront[countNeedlePos] != NeedleActionId.Not) {
                        actNdNaFront[countNeedlePos] = NeedleActionId.Not;
                        dirtyNa = true;

                        actNdCiFront[countNeedlePos] = (Key16)0;
                        actNdYcFront[countNeedlePos] = (Key16)0;
                        dirtyCiYc = true;
                    }

                    if (actNdNaRear[countNeedlePos] != NeedleActionId.Not) {
                        actNdNaRear[countNeedlePos] = NeedleActionId.Not;
                        dirtyNaRear = true;

                        actNdCiRear[countNeedlePos] = (Key16)0;
                        actNdYcRear[countNeedlePos] = (Key16)0;
                        dirtyCiYcRear = true;
                    }

                    if ((actNdPieceSeparation[countNeedlePos] & FormPieceSeparationFlags.AnyMultiPieceSeparations) != 0) {
                        actNdPieceSeparation[countNeedlePos] &= ~FormPieceSeparationFlags.AnyMultiPieceSeparations;
                        dirtyPieceSeparation = true;
                    }

                    if (actNdSourceRow[countNeedlePos] != uint.MaxValue) {
                        actNdSourceRow[countNeedlePos] = uint.MaxValue;
                        dirtySourceRow = true;
                    }

                    if (actNdSourceNeedle[countNeedlePos] != ushort.MaxValue) {
                        actNdSourceNeedle[countNeedlePos] = ushort.MaxValue;
                        dirtySourceNeedle = true;
                    }
                }

                // With more than one fabric piece, the first needle of the first span with a given
                // nonzero Item2 receives that value as its separation number, unless it already
                // has one.
                if (this.StateData.MultiFabricPieceCount > 1 && shapeSpan.Item2 > 0 && !hasShapeSpanSet[shapeSpan.Item2] &&
                    (actNdPieceSeparation[countNeedlePos] & FormPieceSeparationFlags.AnyMultiPieceSeparations) == 0) {
                    FormPieceSeparationFlagsEncoder.AddMultiPieceSeparationNumber(ref actNdPieceSeparation[countNeedlePos], shapeSpan.Item2);
                    dirtyPieceSeparation = true;
                }

                for (; countNeedlePos < shapeSpan.Item1.Start + shapeSpan.Item1.Count; countNeedlePos++) {
                    if (NeedleActionIdExtensionInData.IsEmpty(actNdNaFront[countNeedlePos]) ||
                        actNdNaFront[countNeedlePos] == NeedleActionId.Not) {
                        actNdNaFront[countNeedlePos] = NeedleActionId.Stitch;
                        dirtyNa = true;
                    }

                    if (NeedleActionIdExtensionInData.IsEmpty(actNdNaRear[countNeedlePos]) ||
                        actNdNaRear[countNeedlePos] == NeedleActionId.Not) {
                        actNdNaRear[countNeedlePos] = NeedleActionId.Stitch;
                        dirtyNaRear = true;
                    }

                    // Separation flags inside a span are cleared on every needle except the first.
                    if (countNeedlePos > shapeSpan.Item1.Start && (actNdPieceSeparation[countNeedlePos] & FormPieceSeparationFlags.AnyMultiPieceSeparations) != 0) {
                        actNdPieceSeparation[countNeedlePos] &= ~FormPieceSeparationFlags.AnyMultiPieceSeparations;
                        dirtyPieceSeparation = true;
                    }
                }

                hasShapeSpanSet[shapeSpan.Item2] = true;
            }

            // Needles after the last span get the same resets as those before a span, except that
            // piece-separation flags are left as they are.
            for (; countNeedlePos < this.StateData.NrOfNeedles; countNeedlePos++) {
                if (actNdNaFront[countNeedlePos] != NeedleActionId.Not) {
                    actNdNaFront[countNeedlePos] = NeedleActionId.Not;
                    dirtyNa = true;

                    actNdCiFront[countNeedlePos] = (Key16)0;
                    actNdYcFront[countNeedlePos] = (Key16)0;
                    dirtyCiYc = true;
                }

                if (actNdNaRear[countNeedlePos] != NeedleActionId.Not) {
                    actNdNaRear[countNeedlePos] = NeedleActionId.Not;
                    dirtyNaRear = true;

                    actNdCiRear[countNeedlePos] = (Key16)0;
                    actNdYcRear[countNeedlePos] = (Key16)0;
                    dirtyCiYcRear = true;
                }

                if (actNdSourceRow[countNeedlePos] != uint.MaxValue) {
                    actNdSourceRow[countNeedlePos] = uint.MaxValue;
                    dirtySourceRow = true;
                }

                if (actNdSourceNeedle[countNeedlePos] != ushort.MaxValue) {
                    actNdSourceNeedle[countNeedlePos] = ushort.MaxValue;
                    dirtySourceNeedle = true;
                }
            }

            // Each changed buffer is copied into a writeable instance of NrOfNeedles entries and
            // stored on the row; color index and Yc definition are written together.
            if (dirtyNa) {
                var tmpActDiFriFlags = dstRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                Array.Copy(actNdNaFront, 0, tmpActDiFriFlags.OpenDirectData(), 0, this.StateData.NrOfNeedles);
                tmpActDiFriFlags.CloseDirectData(true);
                dstRow.Set(NeedleDataKind.NeedleActionFront, tmpActDiFriFlags);
            }

            if (dirtyNaRear) {
                var tmpActDiRearFlags = dstRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                Array.Copy(actNdNaRear, 0, tmpActDiRearFlags.OpenDirectData(), 0, this.StateData.NrOfNeedles);
                tmpActDiRearFlags.CloseDirectData(true);
                dstRow.Set(NeedleDataKind.NeedleActionRear, tmpActDiRearFlags);
            }

            if (dirtyCiYc) {
                var tmpActDiCi = dstRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                Array.Copy(actNdCiFront, 0, tmpActDiCi.OpenDirectData(), 0, this.StateData.NrOfNeedles);
                tmpActDiCi.CloseDirectData(true);
                dstRow.Set(NeedleDataKind.ColorIndexFront, tmpActDiCi);

                var tmpNdDiYc = dstRow.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
                Array.Copy(actNdYcFront, 0, tmpNdDiYc.OpenDirectData(), 0, this.StateData.NrOfNeedles);
                tmpNdDiYc.CloseDirectData(true);
                dstRow.Set(NeedleDataKind.YcDefinitionColorKeyFront, tmpNdDiYc);
            }

            if (dirtyCiYcRear) {
                var tmpActDiCiRear = dstRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                Array.Copy(actNdCiRear, 0, tmpActDiCiRear.OpenDirectData(), 0, this.StateData.NrOfNeedles);
                tmpActDiCiRear.CloseDirectData(true);
                dstRow.Set(NeedleDataKind.ColorIndexRear, tmpActDiCiRear);

                var tmpNdDiYcRear = dstRow.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();
                Array.Copy(actNdYcRear, 0, tmpNdDiYcRear.OpenDirectData(), 0, this.StateData.NrOfNeedles);
                tmpNdDiYcRear.CloseDirectData(true);
                dstRow.Set(NeedleDataKind.YcDefinitionColorKeyRear, tmpNdDiYcRear);
            }

            if (dirtyPieceSeparation) {
                var tmpNdPieceSeparation = dstRow.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation).GetWriteable();
                Array.Copy(actNdPieceSeparation, 0, tmpNdPieceSeparation.OpenDirectData(), 0, this.StateData.NrOfNeedles);
                tmpNdPieceSeparation.CloseDirectData(true);
                dstRow.Set(NeedleDataKind.FormPieceSeparation, tmpNdPieceSeparation);
            }

            if (dirtySourceRow) {
                var sourceInfo = dstRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetWriteable();
                Array.Copy(actNdSourceRow, 0, sourceInfo.OpenDirectData(), 0, this.StateData.NrOfNeedles);
                sourceInfo.CloseDirectData(true);
                dstRow.Set(NeedleDataKind.SourceRow, sourceInfo);
            }

            if (dirtySourceNeedle) {
                var sourceNeedle = dstRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).GetWriteable();
                Array.Copy(actNdSourceNeedle, 0, sourceNeedle.OpenDirectData(), 0, this.StateData.NrOfNeedles);
                sourceNeedle.CloseDirectData(true);
                dstRow.Set(NeedleDataKind.SourceNeedle, sourceNeedle);
            }
        }

        /// <summary>
        /// Copies the chosen control data kinds from a snapshot array to destRow. A null source
        /// entry means default: the destination value is removed when doCopyDefaultControlData is
        /// set, and the kind is marked in changedControlData. With a tracking array, marked kinds
        /// are skipped; without one, every non-null kind is set. CA is copied with IsStart cleared.
        /// </summary>
        private void CopyControlData(IRowData destRow, IControlDataBase[] srcControlDataBase, HashSet<ControlDataKind> copyControlData,
                                     bool[] changedControlData, bool doCopyDefaultControlData)
        {
            // A null set copies nothing.
            if (copyControlData == null) {
                return;
            }

            foreach (var cd in copyControlData) {
                if (srcControlDataBase[(int)cd] == null) {
                    if (doCopyDefaultControlData && !destRow.IsDefault(cd)) {
                        destRow.Remove(cd);
                    }

                    if (changedControlData != null) {
                        changedControlData[(int)cd] = true;
                    }

                    continue;
                }

                if (changedControlData != null) {
                    if (changedControlData[(int)cd]) {
                        continue;
                    }
                    if (cd == ControlDataKind.CA) {
                        var tmpCdCa = ((IControlDataCARw)srcControlDataBase[(int)cd].PhxClone().GetWriteable());
                        tmpCdCa.IsStart = false;
                        destRow.Set(cd, tmpCdCa);
                    }
                    else {
                        destRow.Set(cd, srcControlDataBase[(int)cd].PhxClone().GetWriteable());
                    }

                    continue;
                }

                if (cd == ControlDataKind.CA) {
                    var tmpCdCa = ((IControlDataCARw)srcControlDataBase[(int)cd].PhxClone().GetWriteable());
                    tmpCdCa.IsStart = false;
                    destRow.Set(cd, tmpCdCa);
                }
                else {
                    destRow.Set(cd, srcControlDataBase[(int)cd].PhxClone().GetWriteable());
                }
            }
        }

        #endregion
    }
}
