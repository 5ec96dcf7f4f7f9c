/*
 * Widens or narrows a run of needle columns over a chosen range of rows by rewriting each row's
 * per-needle arrays in place. A positive stretch factor works in two passes. The first pass
 * spreads every inner column over stretchFactor + 1 neighbouring positions. The second pass walks
 * the resulting groups and rewrites the extra positions, so that symbols, needle actions, form
 * offsets, marks, module keys and form flags fit a widened pattern rather than repeating the lead
 * column. A zero or negative factor keeps every second column and packs the kept ones together. In
 * both directions the column-level cycle data moves with the columns only while the first selected
 * row is handled, because it belongs to columns, not rows.
 */
using System.Linq;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.KnittingElements;
// using static Phx.Components.Data.PatternData.State.TechnicFirstLevelBase; (declared nowhere; nothing in this piece is read through it)

namespace Phx.Components.Business
{
    partial class Technic1x1 : ITechnic1x1
    {
        #region

        /// <summary>
        /// Rows are chosen by RowIndex between firstRowIndex and lastRowIndex inclusive, and
        /// columns by the class members firstColumnInside and lastColumnInside. The method also
        /// reads is1x1UnevenWidth, keData and patternProjectData and does not change them. Copy
        /// code exists for side, side + 1 and side + 2 only, so only stretch factors 1 and 2 fill
        /// every position of a group. shapeToPattern changes where the write positions start in
        /// both stretch passes, and when set it leaves the source columns unerased.
        /// </summary>
        private void ShiftData(IStateDataBase state, int firstRowIndex, int lastRowIndex, int stretchFactor, bool shapeToPattern)
        {
            // A positive factor stretches the span. Zero or any negative value takes the packing
            // branch below, which uses neither the factor's size nor shapeToPattern.
            if (stretchFactor > 0)
            {
                // Column cycles live on columns, not rows, so they must be moved only once per
                // call. This flag stays false for the first selected row and is set true at the
                // end of each row's pass.
                var controlSequenceStepShapeKeyInterpreted = false;
                // The row filter is inclusive on both ends. Rows outside the range keep their
                // arrays untouched, even though their columns' cycle data may be moved during the
                // first row.
                foreach (IRowData rowData in state.Rows.Where(entry => entry.RowIndex >= firstRowIndex && entry.RowIndex <= lastRowIndex))
                {
                    // Each of the 24 needle data kinds is fetched through GetWriteable and edited
                    // by index. The edits reach the row only through the matching rowData.Set
                    // calls at the end of this row's pass, so a new kind added here must also be
                    // stored there.
                    var symbolId = rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                    var needleActionFront = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                    var needleActionRear = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                    var systemModificationFront = rowData.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
                    var systemModificationRear = rowData.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();
                    var offsetX = rowData.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
                    var offsetY = rowData.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
                    var keKey = rowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
                    var colorIndexFront = rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                    var colorIndexRear = rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                    var stitchLengthIndexFront = rowData.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
                    var stitchLengthIndexRear = rowData.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
                    var stitchLengthSecondFront = rowData.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront).GetWriteable();
                    var stitchLengthSecondRear = rowData.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear).GetWriteable();
                    var sourceNeedle = rowData.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).GetWriteable();
                    var sourceRow = rowData.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetWriteable();
                    var keKeyModule = rowData.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                    var keKeyModuleFlags = rowData.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
                    var flags = rowData.GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1).GetWriteable();
                    var jacquardKeys = rowData.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
                    var rangeMarks = rowData.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).GetWriteable();
                    var transparency = rowData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                    var keBorderColor = rowData.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
                    var keTileMark = rowData.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).GetWriteable();
                    // side is the left end of the group that receives the rightmost inner column.
                    // Example: first 0, last 3, factor 1 gives 4 * 2 - 2 + 0 = 6, so column 3
                    // lands on 6 and 7, the top of a widened span of 8 positions. With first 2,
                    // last 5, factor 1 it gives 4 * 2 - 2 + 2 = 8, so column 5 lands on 8 and 9.
                    var side = (lastColumnInside - firstColumnInside + 1) * (stretchFactor + 1) - (stretchFactor + 1) + firstColumnInside;
                    if (shapeToPattern)
                    {
                        // With shapeToPattern the first group starts lower. Example: first 0, last
                        // 7, factor 1 gives 7 + 1 - 2 - 0 = 6, so column 7 is written to 6 and 7.
                        side = lastColumnInside + 1 - (stretchFactor + 1) - firstColumnInside;
                    }
                    // The walk runs from right to left, so every write lands at or above a column
                    // that has already been read. With first 0, last 3 and factor 1, column 3 goes
                    // to 6–7, column 2 to 4–5 and column 1 to 2–3. A left-to-right walk with the
                    // same targets would put column 1's copies on 2 and 3 before those columns
                    // were read. The first column is not visited; it is handled after the loop.
                    for (var itemIndex = lastColumnInside; itemIndex > firstColumnInside; itemIndex--)
                    {
                        var source = itemIndex;
                        // Every kind is copied the same way: the source value goes to both side
                        // and side + 1. The second pass later adjusts the copy at side + 1 for the
                        // kinds that must not simply repeat.
                        symbolId[side] = symbolId[source];
                        symbolId[side + 1] = symbolId[source];

                        needleActionFront[side] = needleActionFront[source];
                        needleActionFront[side + 1] = needleActionFront[source];

                        needleActionRear[side] = needleActionRear[source];
                        needleActionRear[side + 1] = needleActionRear[source];

                        systemModificationFront[side] = systemModificationFront[source];
                        systemModificationFront[side + 1] = systemModificationFront[source];

                        systemModificationRear[side] = systemModificationRear[source];
                        systemModificationRear[side + 1] = systemModificationRear[source];

                        offsetX[side] = offsetX[source];
                        offsetX[side + 1] = offsetX[source];

                        offsetY[side] = offsetY[source];
                        offsetY[side + 1] = offsetY[source];

                        keKey[side] = keKey[source];
                        keKey[side + 1] = keKey[source];

                        colorIndexFront[side] = colorIndexFront[source];
                        colorIndexFront[side + 1] = colorIndexFront[source];

                        colorIndexRear[side] = colorIndexRear[source];
                        colorIndexRear[side + 1] = colorIndexRear[source];

                        stitchLengthIndexFront[side] = stitchLengthIndexFront[source];
                        stitchLengthIndexFront[side + 1] = stitchLengthIndexFront[source];

                        stitchLengthIndexRear[side] = stitchLengthIndexRear[source];
                        stitchLengthIndexRear[side + 1] = stitchLengthIndexRear[source];

                        stitchLengthSecondFront[side] = stitchLengthSecondFront[source];
                        stitchLengthSecondFront[side + 1] = stitchLengthSecondFront[source];

                        stitchLengthSecondRear[side] = stitchLengthSecondRear[source];
                        stitchLengthSecondRear[side + 1] = stitchLengthSecondRear[source];

                        sourceNeedle[side] = sourceNeedle[source];
                        sourceNeedle[side + 1] = sourceNeedle[source];

                        sourceRow[side] = sourceRow[source];
                        sourceRow[side + 1] = sourceRow[source];

                        keKeyModule[side] = keKeyModule[source];
                        keKeyModule[side + 1] = keKeyModule[source];

                        keKeyModuleFlags[side] = keKeyModuleFlags[source];
                        keKeyModuleFlags[side + 1] = keKeyModuleFlags[source];

                        flags[side] = flags[source];
                        flags[side + 1] = flags[source];

                        jacquardKeys[side] = jacquardKeys[source];
                        jacquardKeys[side + 1] = jacquardKeys[source];

                        rangeMarks[side] = rangeMarks[source];
                        rangeMarks[side + 1] = rangeMarks[source];

                        transparency[side] = transparency[source];
                        transparency[side + 1] = transparency[source];

                        keBorderColor[side] = keBorderColor[source];
                        keBorderColor[side + 1] = keBorderColor[source];

                        keTileMark[side] = keTileMark[source];
                        keTileMark[side + 1] = keTileMark[source];

                        // Only during the first selected row does the source column's cycle data
                        // travel to the new group positions. In later rows the flag is true and
                        // this block is skipped.
                        if (!controlSequenceStepShapeKeyInterpreted)
                        {
                            var columnData = state.GetColumnByIndex(source);
                            if (columnData != null)
                            {
                                var controlDataColumnCycles = columnData.GetOrDefault<IControlDataColumnCycles>(ControlDataKind.ColumnCycles);
                                // Cycles are moved only when the source column holds keys. Both
                                // new positions receive a writeable copy, and the source column's
                                // entry is set to null so the cycles do not stay at the old index.
                                if (controlDataColumnCycles.Keys.Length > 0)
                                {
                                    state.GetColumnByIndex(side).Set(ControlDataKind.ColumnCycles, controlDataColumnCycles.GetWriteable());
                                    state.GetColumnByIndex(side + 1).Set(ControlDataKind.ColumnCycles, controlDataColumnCycles.GetWriteable());
                                    columnData.Set(ControlDataKind.ColumnCycles, null);
                                }
                            }
                        }

                        // A factor of 2 needs a third position per group. This block repeats the
                        // same copy into side + 2 for every kind.
                        if (stretchFactor == 2)
                        {
                            symbolId[side + 2] = symbolId[source];

                            needleActionFront[side + 2] = needleActionFront[source];

                            needleActionRear[side + 2] = needleActionRear[source];

                            systemModificationFront[side + 2] = systemModificationFront[source];

                            systemModificationRear[side + 2] = systemModificationRear[source];

                            offsetX[side + 2] = offsetX[source];

                            offsetY[side + 2] = offsetY[source];

                            keKey[side + 2] = keKey[source];

                            colorIndexFront[side + 2] = colorIndexFront[source];

                            colorIndexRear[side + 2] = colorIndexRear[source];

                            stitchLengthIndexFront[side + 2] = stitchLengthIndexFront[source];

                            stitchLengthIndexRear[side + 2] = stitchLengthIndexRear[source];

                            stitchLengthSecondFront[side + 2] = stitchLengthSecondFront[source];

                            stitchLengthSecondRear[side + 2] = stitchLengthSecondRear[source];

                            sourceNeedle[side + 2] = sourceNeedle[source];

                            sourceRow[side + 2] = sourceRow[source];

                            keKeyModule[side + 2] = keKeyModule[source];

                            keKeyModuleFlags[side + 2] = keKeyModuleFlags[source];

                            flags[side + 2] = flags[source];

                            jacquardKeys[side + 2] = jacquardKeys[source];

                            rangeMarks[side + 2] = rangeMarks[source];

                            transparency[side + 2] = transparency[source];

                            keBorderColor[side + 2] = keBorderColor[source];

                            keTileMark[side + 2] = keTileMark[source];

                            // This is the same first-row cycle move, applied to the third position
                            // of a factor-2 group.
                            if (!controlSequenceStepShapeKeyInterpreted)
                            {
                                var columnData = state.GetColumnByIndex(source);
                                if (columnData != null)
                                {
                                    var controlDataColumnCycles = columnData.GetOrDefault<IControlDataColumnCycles>(ControlDataKind.ColumnCycles);
                                    if (controlDataColumnCycles.Keys.Length > 0)
                                    {
                                        state.GetColumnByIndex(side + 2).Set(ControlDataKind.ColumnCycles, controlDataColumnCycles.GetWriteable());
                                        columnData.Set(ControlDataKind.ColumnCycles, null);
                                    }
                                }
                            }
                        }

                        // Without shapeToPattern, the source column is erased after its copies are
                        // written, so no stale data stays where the column used to be. Any erased
                        // position that falls inside a later, lower group is overwritten by that
                        // group's copies. Example: with first 0 and factor 1, erased position 3 is
                        // refilled by column 1's group at 2–3.
                        if (!shapeToPattern)
                        {
                            symbolId.SetEmptyAt(source);
                            needleActionFront.SetEmptyAt(source);
                            needleActionRear.SetEmptyAt(source);
                            systemModificationFront.SetEmptyAt(source);
                            systemModificationRear.SetEmptyAt(source);
                            offsetX.SetEmptyAt(source);
                            offsetY.SetEmptyAt(source);
                            keKey.SetEmptyAt(source);
                            colorIndexFront.SetEmptyAt(source);
                            colorIndexRear.SetEmptyAt(source);
                            stitchLengthIndexFront.SetEmptyAt(source);
                            stitchLengthIndexRear.SetEmptyAt(source);
                            stitchLengthSecondFront.SetEmptyAt(source);
                            stitchLengthSecondRear.SetEmptyAt(source);
                            sourceNeedle.SetEmptyAt(source);
                            sourceRow.SetEmptyAt(source);
                            keKeyModule.SetEmptyAt(source);
                            keKeyModuleFlags.SetEmptyAt(source);
                            flags.SetEmptyAt(source);
                            jacquardKeys.SetEmptyAt(source);
                            rangeMarks.SetEmptyAt(source);
                            transparency.SetEmptyAt(source);
                            keBorderColor.SetEmptyAt(source);
                            keTileMark.SetEmptyAt(source);
                        }

                        // The write position moves one group to the left: 6 to 4 for factor 1, or
                        // 9 to 6 for factor 2.
                        side -= (stretchFactor + 1);
                    }
                    // The loop stops above firstColumnInside, so the first column keeps its place
                    // and is copied only into firstColumnInside + 1. No copy to firstColumnInside
                    // + 2 is made here, even for factor 2.
                    symbolId[firstColumnInside + 1] = symbolId[firstColumnInside];
                    needleActionFront[firstColumnInside + 1] = needleActionFront[firstColumnInside];
                    needleActionRear[firstColumnInside + 1] = needleActionRear[firstColumnInside];
                    systemModificationFront[firstColumnInside + 1] = systemModificationFront[firstColumnInside];
                    systemModificationRear[firstColumnInside + 1] = systemModificationRear[firstColumnInside];
                    offsetX[firstColumnInside + 1] = offsetX[firstColumnInside];
                    offsetY[firstColumnInside + 1] = offsetY[firstColumnInside];
                    keKey[firstColumnInside + 1] = keKey[firstColumnInside];
                    colorIndexFront[firstColumnInside + 1] = colorIndexFront[firstColumnInside];
                    colorIndexRear[firstColumnInside + 1] = colorIndexRear[firstColumnInside];
                    stitchLengthIndexFront[firstColumnInside + 1] = stitchLengthIndexFront[firstColumnInside];
                    stitchLengthIndexRear[firstColumnInside + 1] = stitchLengthIndexRear[firstColumnInside];
                    stitchLengthSecondFront[firstColumnInside + 1] = stitchLengthSecondFront[firstColumnInside];
                    stitchLengthSecondRear[firstColumnInside + 1] = stitchLengthSecondRear[firstColumnInside];
                    sourceNeedle[firstColumnInside + 1] = sourceNeedle[firstColumnInside];
                    sourceRow[firstColumnInside + 1] = sourceRow[firstColumnInside];
                    keKeyModule[firstColumnInside + 1] = keKeyModule[firstColumnInside];
                    keKeyModuleFlags[firstColumnInside + 1] = keKeyModuleFlags[firstColumnInside];
                    flags[firstColumnInside + 1] = flags[firstColumnInside];
                    jacquardKeys[firstColumnInside + 1] = jacquardKeys[firstColumnInside];
                    rangeMarks[firstColumnInside + 1] = rangeMarks[firstColumnInside];
                    transparency[firstColumnInside + 1] = transparency[firstColumnInside];
                    keBorderColor[firstColumnInside + 1] = keBorderColor[firstColumnInside];
                    keTileMark[firstColumnInside + 1] = keTileMark[firstColumnInside];
                    // The first column's cycles are copied to its neighbour during the first row.
                    // Unlike the loop above, they are not removed from the first column, which
                    // does not move.
                    if (!controlSequenceStepShapeKeyInterpreted)
                    {
                        var columnData = state.GetColumnByIndex(firstColumnInside);
                        if (columnData != null)
                        {
                            var controlDataColumnCycles = columnData.GetOrDefault<IControlDataColumnCycles>(ControlDataKind.ColumnCycles);
                            if (controlDataColumnCycles.Keys.Length > 0)
                            {
                                state.GetColumnByIndex(firstColumnInside + 1).Set(ControlDataKind.ColumnCycles, controlDataColumnCycles.GetWriteable());
                            }
                        }
                    }
                    // This stores all 24 edited arrays back into the row so the second pass can
                    // read the widened data.
                    rowData.Set(NeedleDataKind.SymbolId, symbolId);
                    rowData.Set(NeedleDataKind.KeKey, keKey);
                    rowData.Set(NeedleDataKind.KeOffsetX, offsetX);
                    rowData.Set(NeedleDataKind.KeOffsetY, offsetY);
                    rowData.Set(NeedleDataKind.ColorIndexFront, colorIndexFront);
                    rowData.Set(NeedleDataKind.ColorIndexRear, colorIndexRear);
                    rowData.Set(NeedleDataKind.NeedleActionFront, needleActionFront);
                    rowData.Set(NeedleDataKind.NeedleActionRear, needleActionRear);
                    rowData.Set(NeedleDataKind.SystemModificationFront, systemModificationFront);
                    rowData.Set(NeedleDataKind.SystemModificationRear, systemModificationRear);
                    rowData.Set(NeedleDataKind.StitchLengthIndexFront, stitchLengthIndexFront);
                    rowData.Set(NeedleDataKind.StitchLengthIndexRear, stitchLengthIndexRear);
                    rowData.Set(NeedleDataKind.StitchLengthSecondFront, stitchLengthSecondFront);
                    rowData.Set(NeedleDataKind.StitchLengthSecondRear, stitchLengthSecondRear);
                    rowData.Set(NeedleDataKind.SourceNeedle, sourceNeedle);
                    rowData.Set(NeedleDataKind.SourceRow, sourceRow);
                    rowData.Set(NeedleDataKind.FormModuleKey, keKeyModule);
                    rowData.Set(NeedleDataKind.FormFlags, keKeyModuleFlags);
                    rowData.Set(NeedleDataKind.FormFlagsL1, flags);
                    rowData.Set(NeedleDataKind.JacquardKey, jacquardKeys);
                    rowData.Set(NeedleDataKind.NeedleRangeMarks, rangeMarks);
                    rowData.Set(NeedleDataKind.Transparency, transparency);
                    rowData.Set(NeedleDataKind.FormBorderColorKey, keBorderColor);
                    rowData.Set(NeedleDataKind.FormMarkKey, keTileMark);
                    // Set after the first row, so every later row skips the column-level cycle
                    // moves and they run once per call.
                    controlSequenceStepShapeKeyInterpreted = true;
                }
                // The second pass covers the same inclusive row range. It re-reads the arrays
                // stored by the first pass and rewrites the copy positions of each group according
                // to the lead position's content.
                foreach (IRowData rowData in state.Rows.Where(entry => entry.RowIndex >= firstRowIndex && entry.RowIndex <= lastRowIndex))
                {
                    var symbolId = rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                    var needleActionFront = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                    var needleActionRear = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                    var systemModificationFront = rowData.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
                    var systemModificationRear = rowData.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();
                    var colorIndexFront = rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                    var colorIndexRear = rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                    var offsetX = rowData.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
                    var keKey = rowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
                    var keKeyModule = rowData.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                    var keKeyModuleFlags = rowData.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
                    var flags = rowData.GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1).GetWriteable();
                    var jacquardKeys = rowData.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
                    var keTileMark = rowData.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).GetWriteable();
                    var transparency = rowData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                    // side is the exclusive end of the walk. Example: first 0, last 3, factor 1
                    // gives 4 * 2 - 1 = 7. The leads visited are then 0, 2, 4 and 6, whose copies
                    // reach index 7.
                    var side = (lastColumnInside + 1) * (stretchFactor + 1) - 1;
                    if (shapeToPattern)
                    {
                        // With shapeToPattern the walk ends at lastColumnInside instead of at the
                        // widened end.
                        side = lastColumnInside;
                    }
                    // itemIndex visits only the lead, the leftmost position of each group, and
                    // edits positions itemIndex + 1 (and + 2 for factor 2). Example with first 0
                    // and last 3: leads 0, 2, 4, 6 for factor 1, and leads 0, 3, 6, 9 for factor
                    // 2, where side is 11.
                    for (var itemIndex = firstColumnInside; itemIndex < side; itemIndex++)
                    {
                        // For SehKante and SehKanteVar the copies keep the lead's symbol but get
                        // needle action Not on both beds and no system modification, so only the
                        // lead needle acts.
                        if (symbolId[itemIndex] == SymbolId.SehKante || symbolId[itemIndex] == SymbolId.SehKanteVar)
                        {
                            symbolId[itemIndex + 1] = symbolId[itemIndex];
                            needleActionFront[itemIndex + 1] = NeedleActionId.Not;
                            needleActionRear[itemIndex + 1] = NeedleActionId.Not;
                            systemModificationFront[itemIndex + 1] = SystemModificationKind.None;
                            systemModificationRear[itemIndex + 1] = SystemModificationKind.None;
                            if (stretchFactor == 2)
                            {
                                symbolId[itemIndex + 2] = symbolId[itemIndex];
                                needleActionFront[itemIndex + 2] = NeedleActionId.Not;
                                needleActionRear[itemIndex + 2] = NeedleActionId.Not;
                                systemModificationFront[itemIndex + 2] = SystemModificationKind.None;
                                systemModificationRear[itemIndex + 2] = SystemModificationKind.None;
                            }
                        }
                        else if (symbolId[itemIndex] == SymbolId.KuebelwagenRow)
                        {
                            // KuebelwagenRow is handled the same way: the copies carry that symbol
                            // with action Not and no system modification.
                            symbolId[itemIndex + 1] = SymbolId.KuebelwagenRow;
                            needleActionFront[itemIndex + 1] = NeedleActionId.Not;
                            needleActionRear[itemIndex + 1] = NeedleActionId.Not;
                            systemModificationFront[itemIndex + 1] = SystemModificationKind.None;
                            systemModificationRear[itemIndex + 1] = SystemModificationKind.None;
                            if (stretchFactor == 2)
                            {
                                symbolId[itemIndex + 2] = SymbolId.KuebelwagenRow;
                                needleActionFront[itemIndex + 2] = NeedleActionId.Not;
                                needleActionRear[itemIndex + 2] = NeedleActionId.Not;
                                systemModificationFront[itemIndex + 2] = SystemModificationKind.None;
                                systemModificationRear[itemIndex + 2] = SystemModificationKind.None;
                            }
                        }
                        else
                        {
                            // Any other non-zero symbol is not repeated; the copies get
                            // SymbolId.Rasterized. A zero symbol on the lead leaves the copies'
                            // symbols as the first pass wrote them.
                            if ((ushort)symbolId[itemIndex] != 0)
                            {
                                symbolId[itemIndex + 1] = SymbolId.Rasterized;
                                if (stretchFactor == 2)
                                {
                                    symbolId[itemIndex + 2] = SymbolId.Rasterized;
                                }
                            }

                            // The copies' needle actions follow the lead by precedence. Knitting
                            // on either bed gives Knit on both beds; otherwise
                            // OneSideModification; otherwise Tuck; otherwise Not when a ke key is
                            // set; otherwise Stitch. Because of this order, a lead that is
                            // knitting in front and Tuck at the rear gives Knit copies. Each
                            // branch also clears the copies' system modifications.
                            if (NeedleActionIdExtensionInData.IsKnitting(needleActionFront[itemIndex]) || NeedleActionIdExtensionInData.IsKnitting(needleActionRear[itemIndex]))
                            {
                                needleActionFront[itemIndex + 1] = NeedleActionIdExtensionInData.Knit;
                                needleActionRear[itemIndex + 1] = NeedleActionIdExtensionInData.Knit;
                                systemModificationFront[itemIndex + 1] = SystemModificationKind.None;
                                systemModificationRear[itemIndex + 1] = SystemModificationKind.None;
                                if (stretchFactor == 2)
                                {
                                    needleActionFront[itemIndex + 2] = NeedleActionIdExtensionInData.Knit;
                                    needleActionRear[itemIndex + 2] = NeedleActionIdExtensionInData.Knit;
                                    systemModificationFront[itemIndex + 2] = SystemModificationKind.None;
                                    systemModificationRear[itemIndex + 2] = SystemModificationKind.None;
                                }
                            }
                            else if (needleActionFront[itemIndex] == NeedleActionId.OneSideModification || needleActionRear[itemIndex] == NeedleActionId.OneSideModification)
                            {
                                // OneSideModification on either bed of the lead is set on both
                                // beds of the copies.
                                needleActionFront[itemIndex + 1] = NeedleActionId.OneSideModification;
                                needleActionRear[itemIndex + 1] = NeedleActionId.OneSideModification;
                                systemModificationFront[itemIndex + 1] = SystemModificationKind.None;
                                systemModificationRear[itemIndex + 1] = SystemModificationKind.None;
                                if (stretchFactor == 2)
                                {
                                    needleActionFront[itemIndex + 2] = NeedleActionId.OneSideModification;
                                    needleActionRear[itemIndex + 2] = NeedleActionId.OneSideModification;
                                    systemModificationFront[itemIndex + 2] = SystemModificationKind.None;
                                    systemModificationRear[itemIndex + 2] = SystemModificationKind.None;
                                }
                            }
                            else if (needleActionFront[itemIndex] == NeedleActionId.Tuck || needleActionRear[itemIndex] == NeedleActionId.Tuck)
                            {
                                // Tuck on either bed of the lead is set on both beds of the
                                // copies.
                                needleActionFront[itemIndex + 1] = NeedleActionId.Tuck;
                                needleActionRear[itemIndex + 1] = NeedleActionId.Tuck;
                                systemModificationFront[itemIndex + 1] = SystemModificationKind.None;
                                systemModificationRear[itemIndex + 1] = SystemModificationKind.None;
                                if (stretchFactor == 2)
                                {
                                    needleActionFront[itemIndex + 2] = NeedleActionId.Tuck;
                                    needleActionRear[itemIndex + 2] = NeedleActionId.Tuck;
                                    systemModificationFront[itemIndex + 2] = SystemModificationKind.None;
                                    systemModificationRear[itemIndex + 2] = SystemModificationKind.None;
                                }
                            }
                            else if (keKey[itemIndex].Key > 0)
                            {
                                // A lead with a ke key and none of the actions above leaves its
                                // copies idle on both beds.
                                needleActionFront[itemIndex + 1] = NeedleActionId.Not;
                                needleActionRear[itemIndex + 1] = NeedleActionId.Not;
                                systemModificationFront[itemIndex + 1] = SystemModificationKind.None;
                                systemModificationRear[itemIndex + 1] = SystemModificationKind.None;
                                if (stretchFactor == 2)
                                {
                                    needleActionFront[itemIndex + 2] = NeedleActionId.Not;
                                    needleActionRear[itemIndex + 2] = NeedleActionId.Not;
                                    systemModificationFront[itemIndex + 2] = SystemModificationKind.None;
                                    systemModificationRear[itemIndex + 2] = SystemModificationKind.None;
                                }
                            }
                            else
                            {
                                // This is the fallback when nothing above matched: the copies get
                                // Stitch on both beds.
                                needleActionFront[itemIndex + 1] = NeedleActionId.Stitch;
                                needleActionRear[itemIndex + 1] = NeedleActionId.Stitch;
                                systemModificationFront[itemIndex + 1] = SystemModificationKind.None;
                                systemModificationRear[itemIndex + 1] = SystemModificationKind.None;
                                if (stretchFactor == 2)
                                {
                                    needleActionFront[itemIndex + 2] = NeedleActionId.Stitch;
                                    needleActionRear[itemIndex + 2] = NeedleActionId.Stitch;
                                    systemModificationFront[itemIndex + 2] = SystemModificationKind.None;
                                    systemModificationRear[itemIndex + 2] = SystemModificationKind.None;
                                }
                            }
                        }
                        // For a lead whose ke key is found in keData, offsetX is rebased from
                        // hotspotOffsetXDesign to hotspotOffsetXDesignNew and scaled by the group
                        // width. Each copy gets the next offset. Example: offsetX 5,
                        // hotspotOffsetXDesign 2, hotspotOffsetXDesignNew 4, factor 1 gives offset
                        // 3, lead 3 * 2 + 4 = 10, copy 11. If the key is not in keData, the
                        // offsets stay as copied.
                        if (keKey[itemIndex].Key > 0)
                        {
                            var module = keData.FirstOrDefault(info => info.key.Key == keKey[itemIndex].Key);
                            if (module != null)
                            {
                                var offset = (ushort)(offsetX[itemIndex] - module.hotspotOffsetXDesign);
                                offsetX[itemIndex] = (ushort)((offset * (stretchFactor + 1)) + module.hotspotOffsetXDesignNew);
                                offsetX[itemIndex + 1] = (ushort)((offset * (stretchFactor + 1)) + 1 + module.hotspotOffsetXDesignNew);
                                if (stretchFactor == 2)
                                {
                                    offsetX[itemIndex + 2] = (ushort)((offset * (stretchFactor + 1)) + 2 + module.hotspotOffsetXDesignNew);
                                }
                            }
                        }
                        // A non-empty form mark stays only on the lead. The copies get Key16.Empty
                        // so the mark appears once per group.
                        if (keTileMark[itemIndex].Key != Key16.Empty.Key)
                        {
                            keTileMark[itemIndex + 1] = Key16.Empty;
                            if (stretchFactor == 2)
                            {
                                keTileMark[itemIndex + 2] = Key16.Empty;
                            }
                        }
                        // The copies keep a form module key only when patternProjectData's module
                        // collection reports its type as CatwalkAppliance. For any other type the
                        // key stays on the lead alone and the copies get KeKey16.Empty.
                        if (keKeyModule[itemIndex].Key != 0)
                        {
                            keKeyModule[itemIndex + 1] = (ModuleTypes.CatwalkAppliance == patternProjectData.ModuleCollection.GetModuleType(keKeyModule[itemIndex])) ? keKeyModule[itemIndex] : KeKey16.Empty;
                            if (stretchFactor == 2)
                            {
                                keKeyModule[itemIndex + 2] = (ModuleTypes.CatwalkAppliance == patternProjectData.ModuleCollection.GetModuleType(keKeyModule[itemIndex])) ? keKeyModule[itemIndex] : KeKey16.Empty;
                            }
                        }
                        // When the lead's FormFlags carry the Preview bit, RemoveSeparation is
                        // applied to the lead. For factor 2 it is also applied to the first copy,
                        // but the second copy at + 2 is not touched here.
                        if ((keKeyModuleFlags[itemIndex] & FormFlags.Preview) != 0)
                        {
                            var value = keKeyModuleFlags[itemIndex];
                            FormFlagsEncoder.RemoveSeparation(ref value);
                            keKeyModuleFlags[itemIndex] = value;

                            if (stretchFactor == 2)
                            {
                                var item = keKeyModuleFlags[itemIndex + 1];
                                FormFlagsEncoder.RemoveSeparation(ref item);
                                keKeyModuleFlags[itemIndex + 1] = item;
                            }
                        }
                        // The same Preview handling is applied to the FormFlagsL1 array, with the
                        // same rule for the first copy under factor 2.
                        if ((flags[itemIndex] & FormFlags.Preview) != 0)
                        {
                            var value = flags[itemIndex];
                            FormFlagsEncoder.RemoveSeparation(ref value);
                            flags[itemIndex] = value;

                            if (stretchFactor == 2)
                            {
                                var item = flags[itemIndex + 1];
                                FormFlagsEncoder.RemoveSeparation(ref item);
                                flags[itemIndex + 1] = item;
                            }
                        }
                        // With is1x1UnevenWidth set, a group whose first copy sits at or beyond
                        // side has its copies turned into transparent Stitch needles with no ke
                        // key, no module key and offset 0. Example: side 7, factor 1, lead 6 gives
                        // copy 7 ≥ 7, so position 7 is blanked this way.
                        if (is1x1UnevenWidth && (itemIndex + 1) >= side)
                        {
                            keKeyModule[itemIndex + 1] = KeKey16.Empty;
                            keKey[itemIndex + 1] = KeKey16.Empty;
                            offsetX[itemIndex + 1] = 0;
                            needleActionFront[itemIndex + 1] = NeedleActionId.Stitch;
                            needleActionRear[itemIndex + 1] = NeedleActionId.Stitch;
                            transparency[itemIndex + 1] = NeedleTransparency.Transparent;
                            if (stretchFactor == 2)
                            {
                                keKeyModule[itemIndex + 2] = KeKey16.Empty;
                                keKey[itemIndex + 2] = KeKey16.Empty;
                                offsetX[itemIndex + 2] = 0;
                                needleActionFront[itemIndex + 2] = NeedleActionId.Stitch;
                                needleActionRear[itemIndex + 2] = NeedleActionId.Stitch;
                                transparency[itemIndex + 2] = NeedleTransparency.Transparent;
                            }
                        }
                        // Together with the loop's own increment, this jumps past the group's
                        // copies to the next lead.
                        itemIndex += stretchFactor;
                    }
                    // Set when a seam edge is replaced below. This pass otherwise does not store
                    // the colour arrays, so the flag decides whether they are written back.
                    var removeReason = false;
                    // Unlike the group walk above, this loop visits every position up to side,
                    // copies included. It judges each position by its neighbours as they stand
                    // after the rewrite.
                    for (var itemIndex = firstColumnInside; itemIndex < side; itemIndex++)
                    {
                        if (symbolId[itemIndex] == SymbolId.SehKante || symbolId[itemIndex] == SymbolId.SehKanteVar)
                        {
                            // A neighbour is needed on both sides, so positions 0 and NrOfNeedles
                            // - 1 are never changed by this check.
                            if (0 < itemIndex && itemIndex < (state.NrOfNeedles - 1))
                            {
                                // A SehKante or SehKanteVar position is dropped only when all four
                                // neighbouring actions (front and rear, left and right) are either
                                // empty, with byte value 0, or Tuck.
                                if ((byte)needleActionFront[itemIndex + 1] == 0 || NeedleActionId.Tuck == needleActionFront[itemIndex + 1])
                                {
                                    if ((byte)needleActionRear[itemIndex + 1] == 0 || NeedleActionId.Tuck == needleActionRear[itemIndex + 1])
                                    {
                                        if ((byte)needleActionFront[itemIndex - 1] == 0 || NeedleActionId.Tuck == needleActionFront[itemIndex - 1])
                                        {
                                            if ((byte)needleActionRear[itemIndex - 1] == 0 || NeedleActionId.Tuck == needleActionRear[itemIndex - 1])
                                            {
                                                // The dropped seam edge becomes a plain Tuck on both
                                                // beds with no symbol, no system modification and
                                                // empty colour keys.
                                                symbolId[itemIndex] = SymbolId.None;
                                                needleActionFront[itemIndex] = NeedleActionId.Tuck;
                                                needleActionRear[itemIndex] = NeedleActionId.Tuck;
                                                systemModificationFront[itemIndex] = SystemModificationKind.None;
                                                systemModificationRear[itemIndex] = SystemModificationKind.None;

                                                colorIndexFront[itemIndex] = Key16.Empty;
                                                colorIndexRear[itemIndex] = Key16.Empty;

                                                removeReason = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The colour arrays are stored only when at least one seam edge in this row
                    // was replaced.
                    if (removeReason)
                    {
                        rowData.Set(NeedleDataKind.ColorIndexFront, colorIndexFront);
                        rowData.Set(NeedleDataKind.ColorIndexRear, colorIndexRear);
                    }
                    // This stores the second pass's arrays back into the row. Kinds that this pass
                    // did not fetch keep the values stored by the first pass.
                    rowData.Set(NeedleDataKind.SymbolId, symbolId);
                    rowData.Set(NeedleDataKind.NeedleActionFront, needleActionFront);
                    rowData.Set(NeedleDataKind.NeedleActionRear, needleActionRear);
                    rowData.Set(NeedleDataKind.SystemModificationFront, systemModificationFront);
                    rowData.Set(NeedleDataKind.SystemModificationRear, systemModificationRear);
                    rowData.Set(NeedleDataKind.KeOffsetX, offsetX);
                    rowData.Set(NeedleDataKind.FormModuleKey, keKeyModule);
                    rowData.Set(NeedleDataKind.FormFlags, keKeyModuleFlags);
                    rowData.Set(NeedleDataKind.FormFlagsL1, flags);
                    rowData.Set(NeedleDataKind.JacquardKey, jacquardKeys);
                    rowData.Set(NeedleDataKind.FormMarkKey, keTileMark);
                    rowData.Set(NeedleDataKind.Transparency, transparency);
                }
            }
            else
            {
                // For a zero or negative factor, the span is halved. The first column stays, and
                // columns firstColumnInside + 2, + 4, ... are packed into firstColumnInside + 1, +
                // 2, .... The columns in between are dropped.
                var controlSequenceStepShapeKeyInterpreted = false;
                foreach (IRowData rowData in state.Rows.Where(entry => entry.RowIndex >= firstRowIndex && entry.RowIndex <= lastRowIndex))
                {
                    var symbolId = rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                    var needleActionFront = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                    var needleActionRear = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                    var systemModificationFront = rowData.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
                    var systemModificationRear = rowData.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();
                    var offsetX = rowData.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
                    var offsetY = rowData.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
                    var keKey = rowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
                    var colorIndexFront = rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                    var colorIndexRear = rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                    var stitchLengthIndexFront = rowData.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
                    var stitchLengthIndexRear = rowData.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
                    var stitchLengthSecondFront = rowData.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront).GetWriteable();
                    var stitchLengthSecondRear = rowData.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear).GetWriteable();
                    var sourceNeedle = rowData.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).GetWriteable();
                    var sourceRow = rowData.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetWriteable();
                    var keKeyModule = rowData.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                    var keKeyModuleFlags = rowData.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
                    var flags = rowData.GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1).GetWriteable();
                    var jacquardKeys = rowData.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
                    var rangeMarks = rowData.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).GetWriteable();
                    var transparency = rowData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                    var keBorderColor = rowData.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
                    var keTileMark = rowData.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).GetWriteable();
                    // Packed positions start right after the first column, which stays where it
                    // is.
                    var side = firstColumnInside + 1;
                    // Example: first 0, last 7 moves column 2 to 1, 4 to 2 and 6 to 3, dropping
                    // columns 1, 3, 5 and 7. The walk also stops before NrOfNeedles, so it never
                    // reads a source past the needle bed.
                    for (var itemIndex = firstColumnInside + 2; itemIndex <= lastColumnInside && itemIndex < state.NrOfNeedles; itemIndex += 2)
                    {
                        // A Preview bit on the dropped column to the right (itemIndex + 1) makes
                        // AddSeparation run on the kept column's FormFlags before that column is
                        // copied, so the change moves with it.
                        if ((keKeyModuleFlags[itemIndex + 1] & FormFlags.Preview) != 0)
                        {
                            var value = keKeyModuleFlags[itemIndex];
                            FormFlagsEncoder.AddSeparation(ref value);
                            keKeyModuleFlags[itemIndex] = value;
                        }
                        // The same check is applied to FormFlagsL1: a Preview bit on the dropped
                        // neighbour adds separation to the kept column.
                        if ((flags[itemIndex + 1] & FormFlags.Preview) != 0)
                        {
                            var value = flags[itemIndex];
                            FormFlagsEncoder.AddSeparation(ref value);
                            flags[itemIndex] = value;
                        }
                        // Each kind is copied once to the packed position. Dropped columns are not
                        // copied anywhere.
                        var source = itemIndex;
                        symbolId[side] = symbolId[source];

                        needleActionFront[side] = needleActionFront[source];
                        needleActionRear[side] = needleActionRear[source];

                        systemModificationFront[side] = systemModificationFront[source];
                        systemModificationRear[side] = systemModificationRear[source];

                        offsetX[side] = offsetX[source];
                        offsetY[side] = offsetY[source];

                        keKey[side] = keKey[source];

                        colorIndexFront[side] = colorIndexFront[source];
                        colorIndexRear[side] = colorIndexRear[source];

                        stitchLengthIndexFront[side] = stitchLengthIndexFront[source];
                        stitchLengthIndexRear[side] = stitchLengthIndexRear[source];

                        stitchLengthSecondFront[side] = stitchLengthSecondFront[source];
                        stitchLengthSecondRear[side] = stitchLengthSecondRear[source];

                        sourceNeedle[side] = sourceNeedle[source];

                        sourceRow[side] = sourceRow[source];

                        keKeyModule[side] = keKeyModule[source];

                        keKeyModuleFlags[side] = keKeyModuleFlags[source];

                        flags[side] = flags[source];

                        jacquardKeys[side] = jacquardKeys[source];

                        rangeMarks[side] = rangeMarks[source];

                        transparency[side] = transparency[source];

                        keBorderColor[side] = keBorderColor[source];

                        keTileMark[side] = keTileMark[source];

                        // During the first row only, the kept column's cycles move to its packed
                        // position and its own entry is cleared.
                        if (!controlSequenceStepShapeKeyInterpreted)
                        {
                            var columnData = state.GetColumnByIndex(source);
                            if (columnData != null)
                            {
                                var controlDataColumnCycles = columnData.GetOrDefault<IControlDataColumnCycles>(ControlDataKind.ColumnCycles);
                                if (controlDataColumnCycles.Keys.Length > 0)
                                {
                                    state.GetColumnByIndex(side).Set(ControlDataKind.ColumnCycles, controlDataColumnCycles.GetWriteable());
                                    columnData.Set(ControlDataKind.ColumnCycles, null);
                                }
                            }
                            // The cycles of the dropped column at source + 1 are discarded, since
                            // that column no longer has a position.
                            columnData = state.GetColumnByIndex(source + 1);
                            if (columnData != null)
                            {
                                columnData.Set(ControlDataKind.ColumnCycles, null);
                            }
                        }

                        // side grows by one while itemIndex grows by two, so side stays below
                        // itemIndex. No kept column, and no neighbour checked for Preview, is
                        // overwritten before it is read.
                        side++;
                    }
                    // This stores all 24 packed arrays back into the row.
                    rowData.Set(NeedleDataKind.SymbolId, symbolId);
                    rowData.Set(NeedleDataKind.KeKey, keKey);
                    rowData.Set(NeedleDataKind.KeOffsetX, offsetX);
                    rowData.Set(NeedleDataKind.KeOffsetY, offsetY);
                    rowData.Set(NeedleDataKind.ColorIndexFront, colorIndexFront);
                    rowData.Set(NeedleDataKind.ColorIndexRear, colorIndexRear);
                    rowData.Set(NeedleDataKind.NeedleActionFront, needleActionFront);
                    rowData.Set(NeedleDataKind.NeedleActionRear, needleActionRear);
                    rowData.Set(NeedleDataKind.SystemModificationFront, systemModificationFront);
                    rowData.Set(NeedleDataKind.SystemModificationRear, systemModificationRear);
                    rowData.Set(NeedleDataKind.StitchLengthIndexFront, stitchLengthIndexFront);
                    rowData.Set(NeedleDataKind.StitchLengthIndexRear, stitchLengthIndexRear);
                    rowData.Set(NeedleDataKind.StitchLengthSecondFront, stitchLengthSecondFront);
                    rowData.Set(NeedleDataKind.StitchLengthSecondRear, stitchLengthSecondRear);
                    rowData.Set(NeedleDataKind.SourceNeedle, sourceNeedle);
                    rowData.Set(NeedleDataKind.SourceRow, sourceRow);
                    rowData.Set(NeedleDataKind.FormModuleKey, keKeyModule);
                    rowData.Set(NeedleDataKind.FormFlags, keKeyModuleFlags);
                    rowData.Set(NeedleDataKind.FormFlagsL1, flags);
                    rowData.Set(NeedleDataKind.JacquardKey, jacquardKeys);
                    rowData.Set(NeedleDataKind.NeedleRangeMarks, rangeMarks);
                    rowData.Set(NeedleDataKind.Transparency, transparency);
                    rowData.Set(NeedleDataKind.FormBorderColorKey, keBorderColor);
                    rowData.Set(NeedleDataKind.FormMarkKey, keTileMark);
                    // Set after the first row, so the cycle moves and discards run once per call
                    // rather than once per row.
                    controlSequenceStepShapeKeyInterpreted = true;
                }
            }
        }
        #endregion
    }
}
