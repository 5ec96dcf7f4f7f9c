/*
 * Checks and updates the shape border data of a pattern's design state against the raster form
 * elements placed on it. That data is the per-needle form border color keys, form flags and form
 * module keys. Both public entry points stop early when there is no view model or forms are
 * pending, then get the pattern elements that have border data ranges from
 * ICreateShapeFromPattern. Checking compares each raster row with its design row, sorts
 * inconsistencies into categories, publishes them as evidence messages and returns whether none
 * was counted. Updating localizes the knitting element when needed and sends each exchange range
 * and update type to helpers that edit row buffers and write changed ones back.
 */
using Phx.Components.Business.Messages;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{
    /// <summary>
    /// The only instance state is the evidenceMessages list declared further down, which
    /// CheckRasterform fills and publishes. The update methods work only on their arguments and the
    /// rows they reach.
    /// </summary>
    internal class UpdateRasterformBorderData : IUpdateRasterformBorderData
    {
        /// <summary>
        /// Returns true without checking when the view model is null or the pattern has pending
        /// forms, so true means either no error or no check. Otherwise every raster cell of each
        /// returned element is compared with the design state and each inconsistency raises
        /// errorCount. The design state's EvidenceMessages are replaced before the method returns
        /// errorCount == 0.
        /// </summary>
        public bool CheckRasterform(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            var ret = true;
            if (singlePatternDataViewModel == null)
            {
                return ret;
            }

            // The loop body returns on its first pass, so this is an emptiness test. Any pending
            // form ends the check with true and leaves the evidence messages untouched.
            foreach (var pendingForm in singlePatternDataViewModel.SinglePattern.PendingForms)
            {
                //pattern has a pending form. Wait for it to calculate.
                return ret;
            }

            var designState = singlePatternDataViewModel.DesignState;
            // Needle count of the design state; it bounds the rightward walk that collects the run
            // of cells sharing a wrong-direction border color.
            int nrOfLoops = designState.NrOfNeedles;

            // The service is fetched on every call and gets SinglePatternDataViewModel set before
            // GetBorderDataUpdateRanges is called on the same instance. The check passes freshly
            // constructed filter and parameter objects, not caller values.
            var createShapeFromPattern = DependencyInjectionFactory.GetInstance<ICreateShapeFromPattern>();
            createShapeFromPattern.SinglePatternDataViewModel = singlePatternDataViewModel;
            var patternElementsToCheck = createShapeFromPattern.GetBorderDataUpdateRanges(new RasterformUpdateFilter(), new RasterformUpdateParameter());

            // Each error category has up to three collections. A Positions list holds every
            // offending cell as (column id, row id), a ColumnIds list holds (column id, row id,
            // null) tuples for the message, and a key list records which border color keys already
            // have a ColumnIds entry. Example: if border key 5 is wrong at ten cells, Positions
            // gets ten entries while ColumnIds and the key list get one each, from the first cell
            // met.
            var borderColorWrongDirectionPositions = new List<Position<uint>>();
            var borderColorReferencePositionsWrongDirection = new List<ushort>();
            var borderColorWrongDirectionColumnIds = new List<(uint? colIdx, uint rowIdx, ControlDataKind? cKind)>();

            // The form module and form step categories have no key list. Their ColumnIds entries
            // mark the first column of each contiguous run of offending columns in a row, tracked
            // by patternIndexRowStart and patternIndexRowStartKe.
            var movingMarginOrTailWithoutFormModulePositions = new List<Position<uint>>();
            var movingMarginOrTailWithoutFormModuleColumnIds = new List<(uint? colIdx, uint rowIdx, ControlDataKind? cKind)>();
            var movingMarginOrTailWithoutFormStepPositions = new List<Position<uint>>();
            var movingMarginOrTailWithoutFormStepColumnIds = new List<(uint? colIdx, uint rowIdx, ControlDataKind? cKind)>();

            // This category keeps positions only; its message receives the first position instead
            // of a ColumnIds list.
            var formFlagWithoutBorderColorPositions = new List<Position<uint>>();

            var borderColorWithoutFormFlagPositions = new List<Position<uint>>();
            var borderColorWithoutFormFlagColumnIds = new List<(uint? colIdx, uint rowIdx, ControlDataKind? cKind)>();
            var borderColorWithoutFormFlagPositionsReferencePositions = new List<ushort>();

            var borderColorWithoutBorderReferencePositions = new List<Position<uint>>();
            var borderColorWithoutBorderReferenceColumnIds = new List<(uint? colIdx, uint rowIdx, ControlDataKind? cKind)>();
            var borderColorWithoutBorderReferencePositionsReferencePositions = new List<ushort>();

            var fadeOutSymbolWithoutBorderReferencePositions = new List<Position<uint>>();
            var fadeOutSymbolColumnIds = new List<(uint? colIdx, uint rowIdx, ControlDataKind? cKind)>();
            var fadeOutSymbolWithoutBorderReferencePositionsReferencePositions = new List<ushort>();

            var stitchLengthSymbolWithoutBorderReferencePositions = new List<Position<uint>>();
            var stitchLengthSymbolColumnIds = new List<(uint? colIdx, uint rowIdx, ControlDataKind? cKind)>();
            var stitchLengthSymbolWithoutBorderReferencePositionsReferencePositions = new List<ushort>();

            var holesInShapeElementPositions = new List<Position<uint>>();
            var necklineSymbolsNotPairwisePositions = new List<Position<uint>>();
            var wrongDirectionAlignSymbolPositions = new List<Position<uint>>();

            var fadeOutSymbolWithoutModulePositions = new List<Position<uint>>();
            var fadeOutSymbolWithoutModuleReferencePositions = new List<ushort>();
            var fadeOutSymbolWithoutModuleColumnIds = new List<(uint? colIdx, uint rowIdx, ControlDataKind? cKind)>();
            var stitchLengthSymbolWithoutSlIndexPositions = new List<Position<uint>>();
            var stitchLengthSymbolWithoutSlIndexReferencePositions = new List<ushort>();
            var stitchLengthSymbolWithoutSlIndexColumnIds = new List<(uint? colIdx, uint rowIdx, ControlDataKind? cKind)>();

            // Counts offending cells, not distinct keys or messages, and alone decides the return
            // value. A wrong-direction cell counts once for each raster cell that triggers it,
            // even though its walk may add several positions.
            var errorCount = 0;

            foreach (var patternElementToCheck in patternElementsToCheck)
            {
                var patternElement = patternElementToCheck;
                {
                    // Offset between raster element and design state: raster column xRaster maps
                    // to design column xRaster - X, and raster row r to design row r - Y.
                    var positionPe = patternElement.PositionOffset;

                    var rasterElement = patternElement.RasterElement;
                    // Elements without a raster element add nothing to the check.
                    if (rasterElement != null)
                    {
                        // Two border color tables are compared: the raster element's own table,
                        // reached through the IFormDataTablePresenter cast, and the pattern's
                        // table from the view model. Both are searched by Key16 value below.
                        var borderColorDataTable = (rasterElement as IFormDataTablePresenter).TableFormBorderColor;
                        var borderColorDataTablePatternElement = singlePatternDataViewModel.TableFormBorderColorViewModel.DataTable;
                        var stateData = patternElement.RasterElement.StateData;
                        // Only RasterFormMode.L0 maps to layer L0; every other mode is treated as
                        // layer L1.
                        var knittingLayer = patternElement.Mode == RasterFormMode.L0 ? KwLayer.L0 : KwLayer.L1;

                        // Row indices, in Rows order, of the design rows whose KwLayer control
                        // data has the chosen layer. For non-L0 elements the mapped row number
                        // indexes this array instead of the full row list. Example: if rows 0, 2
                        // and 5 are on L1, sourceIndices is [0, 2, 5] and mapped row 1 stands for
                        // design row 2.
                        var sourceIndices = designState.Rows.Where(a => a.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer == knittingLayer).Select(a => a.RowIndex).ToArray();

                        for (var rowIndex = 0; rowIndex < patternElement.RasterElement.StateData.NrOfRows; rowIndex++)
                        {
                            var rowOfPe = stateData.GetRowByIndex(rowIndex);
                            // Design row number for this raster row. Example: with positionPe.Y =
                            // 2, raster row 5 gives 3; an L0 element then reads design row 3
                            // directly, any other mode reads design row sourceIndices[3].
                            var rowIndexGlobal = rowIndex - positionPe.Y;
                            // The value must be non-negative and, for non-L0 elements, below the
                            // number of design rows on the layer, because it is used directly as
                            // an index.
                            var rowState = patternElement.Mode == RasterFormMode.L0 ? designState.GetRowByIndex(rowIndexGlobal) : designState.GetRowByIndex(sourceIndices[rowIndexGlobal]);
                            // Run trackers for the two form module checks of the second pass,
                            // reset for every row. int.MaxValue makes sure the first offending
                            // column of a row starts a new run, because xPattern - 1 cannot equal
                            // it.
                            var patternIndexRowStart = int.MaxValue;
                            var patternIndexRowStartKe = int.MaxValue;

                            // Raw per-needle buffers that both passes index directly: the four
                            // raster buffers by xRaster, the six design buffers by xPattern. Each
                            // buffer must therefore cover the columns the loops reach.
                            rowOfPe.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).TryGetInternalBuffer(out var formModules);
                            rowOfPe.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).TryGetInternalBuffer(out var rasterFormBorderColors);
                            rowOfPe.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out var rasterFormFlags);
                            rowOfPe.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out var rasterTransparency);

                            rowState.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).TryGetInternalBuffer(out var formModulesState);
                            rowState.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).TryGetInternalBuffer(out var patternFormBorderColors);
                            rowState.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out var patternFormFlags);
                            rowState.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out var patternTransparency);
                            rowState.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var patternNeedleActionsFront);
                            rowState.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var patternNeedleActionsRear);

                            // Border color keys found with a wrong direction in this row. The
                            // second pass skips its border-reference checks for cells carrying
                            // such a key, so those cells are not also reported as missing
                            // references. The set is rebuilt for each row.
                            var foundColorReferences = new HashSet<ushort>();
                            // First pass: each raster cell with a border color and no
                            // stitch-length flag is checked. The direction stored for its color is
                            // compared with the direction stored for the design color at the
                            // mapped column.
                            for (var xRaster = 0; xRaster < patternElement.RasterElement.StateData.NrOfNeedles; xRaster++)
                            {
                                // Design column for this raster column; example: offset X = 3 and
                                // xRaster = 5 give xPattern = 2.
                                var xPattern = xRaster - patternElement.PositionOffset.X;
                                if (rasterFormBorderColors[xRaster].Key != Key16.Empty.Key)
                                {
                                    //Border is colored in raster form. Now search if direction of reference and source agree
                                    if ((rasterFormFlags[xRaster] & (FormFlags.BorderStitchLengthFront | FormFlags.BorderStitchLengthRear)) == 0 && true /* other version: (rasterFormFlags[xRaster] & FormFlags.IsTwoColorKnittingElement) == 0 */)
                                    {
                                        // FirstOrDefault yields null when a key is not in its
                                        // table, and the null tests below then skip the cell
                                        // without reporting it.
                                        var itemInFormBorderColorTableRaster =
                                            borderColorDataTable.FirstOrDefault(a => a.Key.Key == rasterFormBorderColors[xRaster].Key);
                                        var itemInFormBorderColorTablePattern =
                                            borderColorDataTablePatternElement.FirstOrDefault(a => a.Key.Key == patternFormBorderColors[xPattern].Key);

                                        // A mismatch is reported only when both colors are found
                                        // in their tables and their Direction values differ.
                                        if (itemInFormBorderColorTableRaster != null && itemInFormBorderColorTablePattern != null && itemInFormBorderColorTableRaster.Direction != itemInFormBorderColorTablePattern.Direction)
                                        {
                                            foundColorReferences.Add(patternFormBorderColors[xPattern].Key);
                                            errorCount++;

                                            // The key list spans all rows and elements of this
                                            // call, so each wrong-direction key gets a single
                                            // ColumnIds entry, taken from the first cell where it
                                            // was found.
                                            if (!borderColorReferencePositionsWrongDirection.Contains(patternFormBorderColors[xPattern].Key))
                                            {
                                                // The ControlDataKind part of the tuple is left
                                                // null; only column id and row id identify the cell.
                                                borderColorWrongDirectionColumnIds.Add((designState.GetColumnByIndex(xPattern).ColumnId,
                                                    rowState.RowId, null));

                                                borderColorReferencePositionsWrongDirection.Add(
                                                    patternFormBorderColors[xPattern].Key);
                                            }

                                            // The raster direction decides which way the offending
                                            // run is collected. Right walks from xPattern towards
                                            // nrOfLoops and any other direction walks towards
                                            // column 0; the walk stops at the first column whose
                                            // design border color differs. Example: design key K
                                            // at columns 4 to 6 and another key at 7, with
                                            // xPattern 4 and direction Right, add columns 4, 5 and
                                            // 6.
                                            if (itemInFormBorderColorTableRaster.Direction == DirectionType.Right)
                                            {
                                                for (var x = xPattern; x < nrOfLoops; x++)
                                                {
                                                    if (patternFormBorderColors[x].Key !=
                                                        patternFormBorderColors[xPattern].Key)
                                                    {
                                                        break;
                                                    }

                                                    borderColorWrongDirectionPositions.Add(
                                                        new Position<uint>(designState.GetColumnByIndex(x).ColumnId,
                                                            rowState.RowId));
                                                }
                                            }
                                            else
                                            {
                                                // Mirror of the rightward walk; it ends at column 0
                                                // or at the first column with a different design
                                                // key.
                                                for (var x = xPattern; x >= 0; x--)
                                                {
                                                    if (patternFormBorderColors[x].Key !=
                                                        patternFormBorderColors[xPattern].Key)
                                                    {
                                                        break;
                                                    }

                                                    borderColorWrongDirectionPositions.Add(
                                                        new Position<uint>(designState.GetColumnByIndex(x).ColumnId,
                                                            rowState.RowId));
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Second pass over the same row: per-cell checks between raster and
                            // design form modules, border colors and form flags. The checks are
                            // independent, so one cell can be counted in several categories.
                            for (var xRaster = 0; xRaster < patternElement.RasterElement.StateData.NrOfNeedles; xRaster++)
                            {
                                var xPattern = xRaster - patternElement.PositionOffset.X;

                                if (true /* other version: patternTransparency[xPattern] != NeedleTransparency.ColorTypesNeedleNotExist */)
                                {
                                    // The raster has a form module where the design state has
                                    // none. Consecutive offending columns form one run, and only
                                    // the first column of a run gets a ColumnIds entry. Example:
                                    // offending columns 3, 4, 5 and 9 add four positions but
                                    // ColumnIds entries only for 3 and 9.
                                    if (formModules[xRaster].Key != KeKey16.Empty.Key && formModulesState[xPattern].Key == KeKey16.Empty.Key)
                                    {
                                        if (true /* other version: patternNeedleActionsFront[xPattern] != NeedleActionId.KomplottEinschaltschloesserplatine && patternNeedleActionsFront[xPattern] != NeedleActionId.KomplottEinschaltschloesserplatineL0 && patternNeedleActionsRear[xPattern] != NeedleActionId.KomplottEinschaltschloesserplatine && patternNeedleActionsRear[xPattern] != NeedleActionId.KomplottEinschaltschloesserplatineL0 */)
                                        {
                                            movingMarginOrTailWithoutFormStepPositions.Add(new Position<uint>(designState.GetColumnByIndex(xPattern).ColumnId, rowState.RowId));
                                            errorCount++;
                                            if (xPattern - 1 != patternIndexRowStart)
                                            {
                                                movingMarginOrTailWithoutFormStepColumnIds.Add((designState.GetColumnByIndex(xPattern).ColumnId, rowState.RowId, null));
                                            }
                                            patternIndexRowStart = xPattern;
                                        }
                                    }

                                    // Reverse case: the design state has a form module at this
                                    // column but the raster has none. Runs are tracked separately
                                    // through patternIndexRowStartKe, in the same way as above.
                                    if (formModules[xRaster].Key == KeKey16.Empty.Key && formModulesState[xPattern].Key != KeKey16.Empty.Key)
                                    {
                                        var patternModuletype = designState.SinglePattern.PatternProject.ModuleCollection.GetModuleRegionHost(formModulesState[xPattern].UnFlaggedKey).Module.ModuleType;
                                        if (true /* other version: patternModuletype != ModuleTypes.TessellationArea */)
                                        {
                                            movingMarginOrTailWithoutFormModulePositions.Add(new Position<uint>(designState.GetColumnByIndex(xPattern).ColumnId, rowState.RowId));
                                            errorCount++;
                                            if (xPattern - 1 != patternIndexRowStartKe)
                                            {
                                                movingMarginOrTailWithoutFormModuleColumnIds.Add((designState.GetColumnByIndex(xPattern).ColumnId, rowState.RowId, null));
                                            }
                                            patternIndexRowStartKe = xPattern;
                                        }
                                    }

                                    // The design cell has a border color, the raster cell has
                                    // none, and the design cell carries none of the fadeout or
                                    // stitch-length flags. This excludes the border-reference
                                    // check further down, which requires one of those flags.
                                    if (patternFormBorderColors[xPattern].Key != Key16.Empty.Key &&
                                        rasterFormBorderColors[xRaster].Key == KeKey16.Empty.Key &&
                                        (patternFormFlags[xPattern] & FormFlags.Fadeout) == 0 &&
                                        (patternFormFlags[xPattern] & FormFlags.BorderStitchLengthFront) == 0 &&
                                        (patternFormFlags[xPattern] & FormFlags.BorderStitchLengthRear) == 0)
                                    {
                                        borderColorWithoutFormFlagPositions.Add(
                                            new Position<uint>(designState.GetColumnByIndex(xPattern).ColumnId,
                                                rowState.RowId));
                                        errorCount++;

                                        // One ColumnIds entry per distinct border color key across
                                        // the whole call.
                                        if (!borderColorWithoutFormFlagPositionsReferencePositions.Contains(patternFormBorderColors[xPattern].Key))
                                        {
                                            borderColorWithoutFormFlagColumnIds.Add((designState.GetColumnByIndex(xPattern).ColumnId, rowState.RowId, null));
                                            borderColorWithoutFormFlagPositionsReferencePositions
                                                .Add(patternFormBorderColors[xPattern].Key);
                                        }
                                    }

                                    // Opposite inconsistency: fadeout or a stitch-length flag is
                                    // set on a design cell that has no border color. This category
                                    // keeps positions only.
                                    if (patternFormBorderColors[xPattern].Key == Key16.Empty.Key)
                                    {
                                        if ((patternFormFlags[xPattern] & FormFlags.Fadeout) != 0 ||
                                            (patternFormFlags[xPattern] & FormFlags.BorderStitchLengthFront) != 0 ||
                                            (patternFormFlags[xPattern] & FormFlags.BorderStitchLengthRear) != 0)
                                        {
                                            formFlagWithoutBorderColorPositions.Add(
                                                new Position<uint>(designState.GetColumnByIndex(xPattern).ColumnId,
                                                    rowState.RowId));
                                            errorCount++;
                                        }
                                    }

                                    if (false /* other version: ((rasterFormFlags[xRaster] & (FormFlags.IsAlignSymbolLeft | FormFlags.IsAlignSymbolRight)) != 0 &&
                                         (patternFormFlags[xPattern] & (FormFlags.IsAlignSymbolLeft | FormFlags.IsAlignSymbolRight)) == 0) ||
                                        ((rasterFormFlags[xRaster] & FormFlags.IsTwoColorKnittingElement) != 0 &&
                                         (patternFormFlags[xPattern] & FormFlags.IsTwoColorKnittingElement) == 0) ||
                                        (rasterTransparency[xRaster] == NeedleTransparency.ColorTypesNeedleNotExist &&
                                         patternTransparency[xPattern] == default(NeedleTransparency)) */)
                                    {
                                        holesInShapeElementPositions.Add(
                                            new Position<uint>(designState.GetColumnByIndex(xPattern).ColumnId,
                                                rowState.RowId));
                                        errorCount++;
                                    }

                                    if (false /* other version: ((patternFormFlags[xPattern] & FormFlags.IsNecklineOpeningLeft) != 0 &&
                                         (rasterFormFlags[xRaster] & FormFlags.IsNecklineOpeningLeft) == 0) ||
                                        ((patternFormFlags[xPattern] & FormFlags.IsNecklineOpeningRight) != 0 &&
                                         (rasterFormFlags[xRaster] & FormFlags.IsNecklineOpeningRight) == 0) */)
                                    {
                                        necklineSymbolsNotPairwisePositions.Add(
                                            new Position<uint>(designState.GetColumnByIndex(xPattern).ColumnId,
                                                rowState.RowId));
                                        errorCount++;
                                    }

                                    // A design cell with a border color needs its pattern table
                                    // entry to supply what its flags ask for. Each set
                                    // stitch-length flag needs the matching front or rear stitch
                                    // length key. If that holds, a fadeout flag needs at least one
                                    // of the fadeout knitting element or pattern element
                                    // references.
                                    if (patternFormBorderColors[xPattern].Key != Key16.Empty.Key)
                                    {
                                        var borderColor = borderColorDataTablePatternElement[patternFormBorderColors[xPattern]];
                                        if (((patternFormFlags[xPattern] & FormFlags.BorderStitchLengthFront) != 0 && borderColor.StitchLengthKeyFront.Key == Key16.Empty.Key) ||
                                            ((patternFormFlags[xPattern] & FormFlags.BorderStitchLengthRear) != 0 && borderColor.StitchLengthKeyRear.Key == Key16.Empty.Key))
                                        {
                                            stitchLengthSymbolWithoutSlIndexPositions.Add(
                                                new Position<uint>(designState.GetColumnByIndex(xPattern).ColumnId,
                                                    rowState.RowId));
                                            errorCount++;
                                            // The ColumnIds entry is deduplicated by border color
                                            // key, as in the other key-tracked categories.
                                            if (!stitchLengthSymbolWithoutSlIndexReferencePositions.Contains(patternFormBorderColors[xPattern].Key))
                                            {
                                                stitchLengthSymbolWithoutSlIndexColumnIds.Add((designState.GetColumnByIndex(xPattern).ColumnId, rowState.RowId, null));
                                                stitchLengthSymbolWithoutSlIndexReferencePositions.Add(patternFormBorderColors[xPattern].Key);
                                            }
                                        }
                                        else if ((patternFormFlags[xPattern] & FormFlags.Fadeout) != 0)
                                        {
                                            // Reached only when no stitch-length problem was found
                                            // for the cell, so a cell is reported in at most one
                                            // of these two categories.
                                            if (borderColor.FadeoutKnittingElementKeyOrId.IsEmpty && borderColor.FadeoutPatternElementKeyOrId.IsEmpty)
                                            {
                                                fadeOutSymbolWithoutModulePositions.Add(
                                                    new Position<uint>(designState.GetColumnByIndex(xPattern).ColumnId,
                                                        rowState.RowId));
                                                errorCount++;
                                                if (!fadeOutSymbolWithoutModuleReferencePositions.Contains(patternFormBorderColors[xPattern].Key))
                                                {
                                                    fadeOutSymbolWithoutModuleColumnIds.Add((designState.GetColumnByIndex(xPattern).ColumnId, rowState.RowId, null));
                                                    fadeOutSymbolWithoutModuleReferencePositions.Add(patternFormBorderColors[xPattern].Key);
                                                }
                                            }
                                        }
                                    }

                                    if (false /* other version: ((patternFormFlags[xPattern] & FormFlags.IsAlignSymbolLeft) != 0 &&
                                         (rasterFormFlags[xRaster] & FormFlags.IsAlignSymbolLeft) == 0) ||
                                        ((patternFormFlags[xPattern] & FormFlags.IsAlignSymbolRight) != 0 &&
                                         (rasterFormFlags[xRaster] & FormFlags.IsAlignSymbolRight) == 0) */)
                                    {
                                        wrongDirectionAlignSymbolPositions.Add(
                                            new Position<uint>(designState.GetColumnByIndex(xPattern).ColumnId,
                                                rowState.RowId));
                                        errorCount++;
                                    }

                                    // Cells whose design key was reported with a wrong direction
                                    // in this row are left out of the border-reference checks.
                                    if (!foundColorReferences.Contains(patternFormBorderColors[xPattern].Key))
                                    {
                                        // The raster cell has no border color while the design
                                        // cell has one together with fadeout or a stitch-length
                                        // flag, so it is reported as a missing border reference.
                                        // The continue moves to the next column, so the fadeout
                                        // and stitch-length checks below are not applied to the
                                        // same cell.
                                        if (rasterFormBorderColors[xRaster].Key == Key16.Empty.Key &&
                                            patternFormBorderColors[xPattern].Key != Key16.Empty.Key)
                                        {
                                            if ((patternFormFlags[xPattern] & FormFlags.Fadeout) != 0 ||
                                                (patternFormFlags[xPattern] & FormFlags.BorderStitchLengthFront) != 0 ||
                                                (patternFormFlags[xPattern] & FormFlags.BorderStitchLengthRear) != 0)
                                            {
                                                borderColorWithoutBorderReferencePositions.Add(
                                                    new Position<uint>(
                                                        designState.GetColumnByIndex(xPattern).ColumnId,
                                                        rowState.RowId));
                                                errorCount++;

                                                if (!borderColorWithoutBorderReferencePositionsReferencePositions.Contains(patternFormBorderColors[xPattern].Key))
                                                {
                                                    borderColorWithoutBorderReferenceColumnIds.Add((designState.GetColumnByIndex(xPattern).ColumnId, rowState.RowId, null));
                                                    borderColorWithoutBorderReferencePositionsReferencePositions.Add(patternFormBorderColors[xPattern].Key);
                                                }
                                                continue;
                                            }
                                        }

                                        // Any cell reaching this test with design fadeout and a
                                        // design border color has a non-empty raster border color,
                                        // because the empty raster case was handled above. The
                                        // check reports fadeout set in the design but not in the
                                        // raster.
                                        if (((patternFormFlags[xPattern] & FormFlags.Fadeout) != 0) &&
                                            ((rasterFormFlags[xRaster] & FormFlags.Fadeout) == 0) &&
                                            (patternFormBorderColors[xPattern].Key != Key16.Empty.Key))
                                        {
                                            fadeOutSymbolWithoutBorderReferencePositions.Add(
                                                new Position<uint>(designState.GetColumnByIndex(xPattern).ColumnId,
                                                    rowState.RowId));
                                            errorCount++;

                                            if (!fadeOutSymbolWithoutBorderReferencePositionsReferencePositions
                                                .Contains(patternFormBorderColors[xPattern].Key))
                                            {
                                                fadeOutSymbolColumnIds.Add((designState.GetColumnByIndex(xPattern).ColumnId, rowState.RowId, null));
                                                fadeOutSymbolWithoutBorderReferencePositionsReferencePositions
                                                    .Add(patternFormBorderColors[xPattern].Key);
                                            }
                                        }

                                        // Same comparison for stitch length. Front is tested first
                                        // and rear only in the else branch, so a cell missing both
                                        // flags in the raster is reported once; both branches feed
                                        // the same lists.
                                        if ((patternFormFlags[xPattern] &
                                        FormFlags.BorderStitchLengthFront) != 0 &&
                                        (rasterFormFlags[xRaster] &
                                        FormFlags.BorderStitchLengthFront) == 0 &&
                                        (patternFormBorderColors[xPattern].Key != Key16.Empty.Key))
                                        {
                                            stitchLengthSymbolWithoutBorderReferencePositions.Add(
                                                new Position<uint>(designState.GetColumnByIndex(xPattern).ColumnId,
                                                    rowState.RowId));
                                            errorCount++;
                                            if (!stitchLengthSymbolWithoutBorderReferencePositionsReferencePositions.Contains(patternFormBorderColors[xPattern].Key))
                                            {
                                                stitchLengthSymbolColumnIds.Add((designState.GetColumnByIndex(xPattern).ColumnId, rowState.RowId, null));
                                                stitchLengthSymbolWithoutBorderReferencePositionsReferencePositions.Add(patternFormBorderColors[xPattern].Key);
                                            }
                                        }
                                        else if ((patternFormFlags[xPattern] &
                                        FormFlags.BorderStitchLengthRear) != 0 &&
                                            (rasterFormFlags[xRaster] &
                                            FormFlags.BorderStitchLengthRear) == 0 &&
                                            (patternFormBorderColors[xPattern].Key != Key16.Empty.Key))
                                        {

                                            stitchLengthSymbolWithoutBorderReferencePositions.Add(
                                                new Position<uint>(designState.GetColumnByIndex(xPattern).ColumnId,
                                                    rowState.RowId));
                                            errorCount++;
                                            if (!stitchLengthSymbolWithoutBorderReferencePositionsReferencePositions.Contains(patternFormBorderColors[xPattern].Key))
                                            {
                                                stitchLengthSymbolColumnIds.Add((designState.GetColumnByIndex(xPattern).ColumnId, rowState.RowId, null));
                                                stitchLengthSymbolWithoutBorderReferencePositionsReferencePositions.Add(patternFormBorderColors[xPattern].Key);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Evidence messages already on the design state are appended to the field list first.
            // The new messages follow, and the combined list replaces the design state's array at
            // the end.
            foreach (var evidence in designState.EvidenceMessages)
            {
                if (true /* other version: evidence.ShortSign != MessageId.InformationIdsState */)
                {
                    evidenceMessages.Add(evidence);
                }
            }
            // Each recorded position becomes a search-point id string built from its column id and
            // row id. Every category below hands these ids to its message.
            var queryBuilder = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

            // Each block creates a message only for a non-empty category. The order of the blocks
            // fixes the order of the new messages in the published array.
            if (borderColorWrongDirectionPositions.Any())
            {
                var ids = new List<string>();
                foreach (var pos in borderColorWrongDirectionPositions)
                {
                    ids.Add(queryBuilder.SearchPointById(pos.X, pos.Y));
                }

                // Only the message's Data is stored in the evidence list.
                evidenceMessages.Add(new URF_BorderColorWrongDirectionMessage(designState, ids, borderColorWrongDirectionColumnIds).Data);
            }

            if (movingMarginOrTailWithoutFormModulePositions.Any())
            {
                var ids = new List<string>();
                foreach (var pos in movingMarginOrTailWithoutFormModulePositions)
                {
                    ids.Add(queryBuilder.SearchPointById(pos.X, pos.Y));
                }
                evidenceMessages.Add(new URF_ForFormModuleNoFormStepFoundMessage(designState, ids, movingMarginOrTailWithoutFormModuleColumnIds).Data);
            }

            if (movingMarginOrTailWithoutFormStepPositions.Any())
            {
                var ids = new List<string>();
                foreach (var pos in movingMarginOrTailWithoutFormStepPositions)
                {
                    ids.Add(queryBuilder.SearchPointById(pos.X, pos.Y));
                }

                evidenceMessages.Add(new URF_FormStepWithoutFormModuleMessage(designState, ids, movingMarginOrTailWithoutFormStepColumnIds).Data);
            }

            if (formFlagWithoutBorderColorPositions.Any())
            {
                var ids = new List<string>();
                foreach (var pos in formFlagWithoutBorderColorPositions)
                {
                    ids.Add(queryBuilder.SearchPointById(pos.X, pos.Y));
                }

                // This and the other position-only categories give their message the first
                // recorded position instead of a ColumnIds list.
                evidenceMessages.Add(new URF_FormFlagWithoutBorderColorMessage(designState, ids, formFlagWithoutBorderColorPositions.First()).Data);
            }

            if (borderColorWithoutFormFlagPositions.Any())
            {
                var ids = new List<string>();
                foreach (var pos in borderColorWithoutFormFlagPositions)
                {
                    ids.Add(queryBuilder.SearchPointById(pos.X, pos.Y));
                }

                evidenceMessages.Add(new URF_BorderColorWithoutFormFlagMessage(designState, ids, borderColorWithoutFormFlagColumnIds ).Data);
            }

            if (borderColorWithoutBorderReferencePositions.Any())
            {
                var ids = new List<string>();
                foreach (var pos in borderColorWithoutBorderReferencePositions)
                {
                    ids.Add(queryBuilder.SearchPointById(pos.X, pos.Y));
                }

                evidenceMessages.Add(new URF_BorderColorWithoutBorderReferenceMessage(designState, ids, borderColorWithoutBorderReferenceColumnIds).Data);
            }

            if (fadeOutSymbolWithoutBorderReferencePositions.Any())
            {
                var ids = new List<string>();
                foreach (var pos in fadeOutSymbolWithoutBorderReferencePositions)
                {
                    ids.Add(queryBuilder.SearchPointById(pos.X, pos.Y));
                }

                evidenceMessages.Add(new URF_FadeOutSymbolWithoutBorderReferenceMessage(designState, ids, fadeOutSymbolColumnIds).Data);
            }

            if (stitchLengthSymbolWithoutBorderReferencePositions.Any())
            {
                var ids = new List<string>();
                foreach (var pos in stitchLengthSymbolWithoutBorderReferencePositions)
                {
                    ids.Add(queryBuilder.SearchPointById(pos.X, pos.Y));
                }

                evidenceMessages.Add(new URF_StitchLengthSymbolWithoutBorderReferenceMessage(designState, ids, stitchLengthSymbolColumnIds).Data);
            }

            if (holesInShapeElementPositions.Any())
            {
                var ids = new List<string>();
                foreach (var pos in holesInShapeElementPositions)
                {
                    ids.Add(queryBuilder.SearchPointById(pos.X, pos.Y));
                }

                evidenceMessages.Add(new URF_HoleInShapeElementMessage(designState, ids, holesInShapeElementPositions.First()).Data);
            }

            if (necklineSymbolsNotPairwisePositions.Any())
            {
                var ids = new List<string>();
                foreach (var pos in necklineSymbolsNotPairwisePositions)
                {
                    ids.Add(queryBuilder.SearchPointById(pos.X, pos.Y));
                }

                evidenceMessages.Add(new URF_NecklineSymbolsNotPairwiseMessage(designState, ids, necklineSymbolsNotPairwisePositions.First()).Data);
            }

            if (wrongDirectionAlignSymbolPositions.Any())
            {
                var ids = new List<string>();
                foreach (var pos in wrongDirectionAlignSymbolPositions)
                {
                    ids.Add(queryBuilder.SearchPointById(pos.X, pos.Y));
                }

                evidenceMessages.Add(new URF_WrongDirectionOfAlignSymbolMessage(designState, ids, wrongDirectionAlignSymbolPositions.First()).Data);
            }

            if (fadeOutSymbolWithoutModulePositions.Any())
            {
                var ids = new List<string>();
                foreach (var pos in fadeOutSymbolWithoutModulePositions)
                {
                    ids.Add(queryBuilder.SearchPointById(pos.X, pos.Y));
                }
                evidenceMessages.Add(new URF_FadeOutSymbolWithoutModuleMessage(designState, ids, fadeOutSymbolWithoutModuleColumnIds).Data);
            }

            if (stitchLengthSymbolWithoutSlIndexPositions.Any())
            {
                var ids = new List<string>();
                foreach (var pos in stitchLengthSymbolWithoutSlIndexPositions)
                {
                    ids.Add(queryBuilder.SearchPointById(pos.X, pos.Y));
                }


                evidenceMessages.Add(new URF_StitchLengthSymbolWithoutSlIndexMessage(designState, ids, stitchLengthSymbolWithoutSlIndexColumnIds).Data);
            }


            // The design state receives an array holding everything in the field list, and
            // UpdateTransactionClient is called only after that assignment.
            designState.EvidenceMessages = evidenceMessages.ToArray();
            designState.UpdateTransactionClient();

            // Only counted errors decide the result; evidence messages that were already present
            // do not make the check fail.
            return errorCount == 0;
        }

        /// <summary>
        /// Instance-level list of evidence data. CheckRasterform appends to it and publishes its
        /// contents; the shown code never removes entries from it.
        /// </summary>
        private readonly List<IEvidenceMessageData> evidenceMessages = new List<IEvidenceMessageData>();
        /// <summary>
        /// Applies one pattern element's exchange ranges to the design state. For each range it
        /// finds the target design row and the matching raster source row, then runs every update
        /// type in updateParameter, in list order, on that row. The incoming updateSuccessful is
        /// returned as is unless a helper reports a change.
        /// </summary>
        private bool TransferRasterformDataIntoDesignState(
                ISinglePatternDataViewModel singlePatternDataViewModel,
                RasterElementExchangeData sourcePeUpdateData,
                RasterformUpdateFilter filterData,
                RasterformUpdateParameter updateParameter,
                bool updateSuccessful)
        {
            var knittingLayer = sourcePeUpdateData.Mode == RasterFormMode.L0 ? KwLayer.L0 : KwLayer.L1;
            // Same layer mapping as in CheckRasterform: for non-L0 modes, BorderPosition.Y indexes
            // the list of design rows on that layer.
            int[] indices = singlePatternDataViewModel.DesignState.Rows.Where(row => row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer == knittingLayer).Select(row => row.RowIndex).ToArray();
            for (var j = 0; j < sourcePeUpdateData.BorderDataExchangeRangeList.Count; j++)
            {
                var exchangeItem = sourcePeUpdateData.BorderDataExchangeRangeList[j];
                // The source cell in raster coordinates is the border position plus the element
                // offset, matching the subtraction CheckRasterform uses in the other direction.
                // Example: BorderPosition (4, 2) and offset (3, 1) give source (7, 3).
                var sourcePositionPe = new Position<int>(exchangeItem.BorderPosition.X + sourcePeUpdateData.PositionOffset.X, exchangeItem.BorderPosition.Y + sourcePeUpdateData.PositionOffset.Y);
                
                IRowData targetRow;
                if (sourcePeUpdateData.Mode == RasterFormMode.L0)
                {
                    // L0 rows use BorderPosition.Y directly as the design row index.
                    targetRow = singlePatternDataViewModel.DesignState.GetRowByIndex(exchangeItem.BorderPosition.Y);
                }
                else
                {
                    targetRow = singlePatternDataViewModel.DesignState.GetRowByIndex(indices[exchangeItem.BorderPosition.Y]);
                }

                IRowData sourceRow = null;
                // Without a raster element there is no source row, so the cases that need one are
                // skipped and only the option and knitting element cases can run.
                if (sourcePeUpdateData.RasterElement != null)
                {
                    sourceRow = sourcePeUpdateData.RasterElement.StateData.GetRowByIndex(sourcePositionPe.Y);
                }
                // A null target row skips every update type for this range.
                if (targetRow != null)
                {
                    // Each helper receives and returns updateSuccessful, so a true from any
                    // earlier range or update type is carried to the end.
                    foreach (var updateType in updateParameter.RasterformUpdateTypeList)
                    {
                        switch (updateType)
                        {
                            // Each shape-flag case passes the flag to move plus, as an int mask,
                            // the other two border flags. Target cells carrying any masked flag
                            // keep their border color when the moved flag is cleared from them.
                            case RasterformUpdateTypes.FadeOutWidth:
                                if (sourceRow != null)
                                {
                                    updateSuccessful = UpdateTargetRowShapeFlags(targetRow, sourceRow, exchangeItem, sourcePositionPe,
                                        filterData.IsRecognizeSelection, FormFlags.Fadeout, (int)(FormFlags.BorderStitchLengthFront | FormFlags.BorderStitchLengthRear), updateSuccessful);
                                }

                                break;
                            case RasterformUpdateTypes.BorderStitchLengthFrontWidth:
                                if (sourceRow != null)
                                {
                                    updateSuccessful = UpdateTargetRowShapeFlags(targetRow, sourceRow, exchangeItem, sourcePositionPe,
                                        filterData.IsRecognizeSelection, FormFlags.BorderStitchLengthFront, (int)(FormFlags.BorderStitchLengthRear | FormFlags.Fadeout), updateSuccessful);
                                }

                                break;
                            case RasterformUpdateTypes.BorderStitchLengthRearWidth:
                                if (sourceRow != null)
                                {
                                    updateSuccessful = UpdateTargetRowShapeFlags(targetRow, sourceRow, exchangeItem, sourcePositionPe,
                                        filterData.IsRecognizeSelection, FormFlags.BorderStitchLengthRear, (int)(FormFlags.BorderStitchLengthFront | FormFlags.Fadeout), updateSuccessful);
                                }

                                break;
                            // Front and rear are moved by two separate calls over the same range,
                            // front first.
                            case RasterformUpdateTypes.BorderStitchLengthFrontAndRearWidth:
                                if (sourceRow != null)
                                {
                                    updateSuccessful = UpdateTargetRowShapeFlags(targetRow, sourceRow, exchangeItem, sourcePositionPe,
                                        filterData.IsRecognizeSelection, FormFlags.BorderStitchLengthFront, (int)(FormFlags.BorderStitchLengthRear | FormFlags.Fadeout), updateSuccessful);
                                    updateSuccessful = UpdateTargetRowShapeFlags(targetRow, sourceRow, exchangeItem, sourcePositionPe,
                                        filterData.IsRecognizeSelection, FormFlags.BorderStitchLengthRear, (int)(FormFlags.BorderStitchLengthFront | FormFlags.Fadeout), updateSuccessful);
                                }
                                break;
                            // Both width types go to one helper, which uses updateType to choose
                            // between narrowing and widening modules.
                            case RasterformUpdateTypes.NarrowingWidth:
                            case RasterformUpdateTypes.WideningWidth:
                                if (sourceRow != null)
                                {
                                    updateSuccessful = UpdateTargetRowNarrowingOrWideningWidth(targetRow, sourceRow, exchangeItem, sourcePositionPe,
                                        filterData.IsRecognizeSelection, updateType, updateSuccessful);
                                }

                                break;
                            // These types work only on the target row, so they run even without a
                            // source row. The helper walks the whole update type list itself, so
                            // it runs once for each of these types present in the list.
                            case RasterformUpdateTypes.NarrowingKnittingElement:
                            case RasterformUpdateTypes.NarrowingOverlappingWidth:
                            case RasterformUpdateTypes.NarrowingLook:
                            case RasterformUpdateTypes.WideningKnittingElement:
                            case RasterformUpdateTypes.WideningOverlappingWidth:
                            case RasterformUpdateTypes.BindOffKnittingElement:
                            case RasterformUpdateTypes.SteppingDirectionForNarrowingOrWidening:
                                updateSuccessful = UpdateTargetWideningOrNarrowingOptionsOrKe(targetRow, exchangeItem,
                            filterData.IsRecognizeSelection, updateParameter, updateSuccessful);
                                break;
                        }
                    }
                }
            }
            return updateSuccessful;
        }

        /// <summary>
        /// Moves the edge of a border flag in the target row to match the raster source. The target
        /// color at the border position is the neighbour color, the source color at the source
        /// position the new color. The first loop spreads the neighbour color and the flag over
        /// target cells while the source keeps the new color with the flag set. The second loop
        /// takes the flag off the remaining cells of the change width that still carry the
        /// neighbour color, clearing their color unless they are protected.
        /// </summary>
        private bool UpdateTargetRowShapeFlags(IRowData targetRow, IRowData sourceRow,
            BorderDataExchangeRange exchangeItem, Position<int> sourcePositionPe, bool useSelection,
            FormFlags flagToUpdate, int formFlagsToKeep, bool updateSuccessful)
        {
            // Source buffers are only read. Target buffers come from GetWriteable and reach the
            // row only through the Set calls at the end.
            var sourceFlags = sourceRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags);
            var sourceBorderColor = sourceRow.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey);
            var targetFlags = targetRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
            var targetBorderColor = targetRow.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();

            INeedleDataSelection rowSelectionData = null;
            IReadOnlyList<IColumnData> columns = null;
            if (false /* other version: (targetFlags[exchangeItem.BorderPosition.X] & FormFlags.IsStopperFadeoutTwoColorKnittingElement) != 0
                || (targetFlags[exchangeItem.BorderPosition.X] & FormFlags.IsStopperFadeoutGenericShape) != 0 */)
            {
                //update shape fade out width, cannot work with needlaActions
                return updateSuccessful;
            }
            // With selection recognition a target cell counts as selected when its row is
            // selected, the cell has SelectionKind.Selection, or its column is selected.
            if (useSelection)
            {
                rowSelectionData = targetRow.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                columns = targetRow.State.Columns;
            }

            var neighbourColor = targetBorderColor[exchangeItem.BorderPosition.X];
            var newColor = sourceBorderColor[sourcePositionPe.X];

            // An empty color on either side means there is no border to move, and the row is left
            // unchanged.
            if (neighbourColor.Key == Key16.Empty.Key || newColor.Key == Key16.Empty.Key)
            {
                //nothing to do
                return updateSuccessful;
            }

            var updateFormBorderColorData = false;
            var updatedFormFlags = false;
            // In knitting-state rows the second loop also protects the cell next to the border
            // position from having its color cleared.
            bool isKnittingRow = targetRow.State.IsStateKw;
            // ToRight walks source and target rightwards from their start positions; the else
            // branch mirrors this leftwards with k decreasing.
            if (exchangeItem.ToRight)
            {
                //pe on the left side; chang to the right
                var j = sourcePositionPe.X;
                var k = 0;
                // j walks the source and k the target offset; both advance even when j is skipped
                // as out of range, so the two stay aligned. Example: BorderPosition.X 10,
                // ChangeWidth 4, source matching only at its first two columns. Cells 10 and 11
                // get the neighbour color and the flag, and the loop stops with k = 2.
                for (; j < sourcePositionPe.X + exchangeItem.ChangeWidth; j++, k++)
                {
                    if (j < 0 || j >= sourceBorderColor.Length)
                    {
                        //outside of source data; next
                        continue;
                    }

                    //at border position; compare with source, must be the same, otherwise break
                    var sourceIndex = j;

                    // Spreading ends at the first source cell whose color differs from the new
                    // color or that lacks the flag.
                    if (sourceBorderColor[sourceIndex].Key != newColor.Key ||
                        (sourceFlags[sourceIndex] & flagToUpdate) == 0)
                    {
                        break;
                    }

                    // Target cells past the end of the row are skipped; the loop does not stop.
                    var targetColIndex = exchangeItem.BorderPosition.X + k;
                    if (targetColIndex >= targetBorderColor.Length)
                    {
                        continue;
                    }

                    if (useSelection)
                    {
                        if (targetRow.IsRowSelected || rowSelectionData[targetColIndex] == SelectionKind.Selection ||
                            columns[targetColIndex].IsColumnSelected)
                        {
                            //row or column selected, continue
                        }
                        else
                        {
                            // An unselected cell stops the spreading; cells beyond it are left to
                            // the second loop.
                            break;
                        }
                    }

                    if (targetBorderColor[targetColIndex].Key != neighbourColor.Key)
                    {
                        //change border color
                        targetBorderColor[targetColIndex] = neighbourColor;
                        updateFormBorderColorData = true;
                    }

                    if ((targetFlags[targetColIndex] & flagToUpdate) == 0)
                    {
                        //update flag
                        targetFlags[targetColIndex] |= flagToUpdate;
                        updatedFormFlags = true;
                    }
                }

                // The second loop covers the rest of the change width after the last spread cell.
                // Continuing the example, i runs over 12 and 13. A cell there with the neighbour
                // color loses the flag, and also its color if it has none of the keep flags and is
                // not protected.
                for (var i = exchangeItem.BorderPosition.X + k; i < (exchangeItem.BorderPosition.X + exchangeItem.ChangeWidth); i++)
                {
                    if (i >= targetBorderColor.Length)
                    {
                        break;
                    }
                    // An unselected cell ends the clearing, while the bind-off update skips such
                    // cells and goes on.
                    if (useSelection && !targetRow.IsRowSelected && rowSelectionData[i] != SelectionKind.Selection && !columns[i].IsColumnSelected)
                    {
                        //row or column not selected, reset position
                        break;
                    }
                    if (targetBorderColor[i].Key == neighbourColor.Key)
                    {
                        // Protection near the border: a non-knitting row protects only the border
                        // position itself, a knitting row protects the border position and the
                        // next cell to the right. && binds tighter than ||, so isKnittingRow
                        // selects exactly one of the two alternatives.
                        if ((((int)targetFlags[i] & formFlagsToKeep) == 0) && (!isKnittingRow && i != exchangeItem.BorderPosition.X || (isKnittingRow && i > exchangeItem.BorderPosition.X + 1)))
                        {
                            //check if flag is not one of the flags that should be kept
                            if (targetBorderColor[i].Key != Key16.Empty.Key)
                            {
                                targetBorderColor[i] = Key16.Empty;
                                updateFormBorderColorData = true;
                            }
                        }

                        // The flag is removed whether or not the color was cleared.
                        if ((targetFlags[i] & flagToUpdate) != 0)
                        {
                            targetFlags[i] &= ~flagToUpdate;
                            updatedFormFlags = true;
                        }
                    }
                }
            }
            else
            {
                //pe on the right side; chang to the left
                var j = sourcePositionPe.X;
                var k = 0;
                // Mirror of the rightward loop: j and k fall together, so the target index
                // BorderPosition.X + k lies at or left of the border position.
                for (; j > sourcePositionPe.X - exchangeItem.ChangeWidth; j--, k--)
                {
                    if (j < 0 || j >= sourceBorderColor.Length)
                    {
                        //outside of source data; next
                        continue;
                    }

                    //at border position; compare with source, must be the same, otherwise break
                    var sourceIndex = j;
                    if (sourceBorderColor[sourceIndex].Key != newColor.Key ||
                        (sourceFlags[sourceIndex] & flagToUpdate) == 0)
                    {
                        break;
                    }

                    var targetIndex = exchangeItem.BorderPosition.X + k;
                    // Cells left of column 0 are skipped; the loop does not stop.
                    if (targetIndex < 0)
                    {
                        continue;
                    }

                    if (useSelection)
                    {
                        if (targetRow.IsRowSelected || rowSelectionData[targetIndex] == SelectionKind.Selection ||
                            columns[targetIndex].IsColumnSelected)
                        {
                            //row or column selected, continue
                        }
                        else
                        {
                            break;
                        }
                    }

                    if (targetBorderColor[targetIndex].Key != neighbourColor.Key)
                    {
                        //change border color
                        targetBorderColor[targetIndex] = neighbourColor;
                        updateFormBorderColorData = true;
                    }

                    if ((targetFlags[targetIndex] & flagToUpdate) == 0)
                    {
                        //update flag
                        targetFlags[targetIndex] |= flagToUpdate;
                        updatedFormFlags = true;
                    }
                }

                // Leftward clearing from the first cell not spread to, down to BorderPosition.X -
                // ChangeWidth + 1; a negative index ends it.
                for (var i = exchangeItem.BorderPosition.X + k; i > (exchangeItem.BorderPosition.X - exchangeItem.ChangeWidth); i--)
                {
                    if (i < 0)
                    {
                        break;
                    }
                    if (useSelection && !targetRow.IsRowSelected && rowSelectionData[i] != SelectionKind.Selection && !columns[i].IsColumnSelected)
                    {
                        //row or column not selected, reset position
                        break;
                    }
                    if (targetBorderColor[i].Key == neighbourColor.Key)
                    {
                        // A knitting row protects the border position and the cell just left of
                        // it; other rows protect only the border position.
                        if ((((int)targetFlags[i] & formFlagsToKeep) == 0) && (!isKnittingRow && i != exchangeItem.BorderPosition.X || (isKnittingRow && i < exchangeItem.BorderPosition.X - 1)))
                        {
                            //check if flag is not one of the flags that should be kept
                            if (targetBorderColor[i].Key != Key16.Empty.Key)
                            {
                                targetBorderColor[i] = Key16.Empty;
                                updateFormBorderColorData = true;
                            }
                        }

                        if ((targetFlags[i] & flagToUpdate) != 0)
                        {
                            targetFlags[i] &= ~flagToUpdate;
                            updatedFormFlags = true;
                        }
                    }
                }
            }

            // Only changed buffers are written back, and any write sets the result to true; the
            // method never sets it to false.
            if (updateFormBorderColorData)
            {
                targetRow.Set(NeedleDataKind.FormBorderColorKey, targetBorderColor);
                updateSuccessful = true;
            }

            if (updatedFormFlags)
            {
                targetRow.Set(NeedleDataKind.FormFlags, targetFlags);
                updateSuccessful = true;
            }

            return updateSuccessful;
        }

        /// <summary>
        /// Moves a narrowing or widening form module key within the change range of the target row.
        /// It finds the first source cell in the range with a module of the requested type and the
        /// first target cell that already holds one. When both exist at different columns, the key
        /// and its encoded flag values move from the target's current column to the column aligned
        /// with the source.
        /// </summary>
        private bool UpdateTargetRowNarrowingOrWideningWidth(IRowData targetRow, IRowData sourceRow,
            BorderDataExchangeRange exchangeItem, Position<int> sourcePositionPe, bool useSelection,
            RasterformUpdateTypes updateTypeDefinitionToTypes, bool updateSuccessful)
        {
            var sourceKe = sourceRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey);
            var targetFlags = targetRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
            var targetKe = targetRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();

            INeedleDataSelection rowSelectionData = null;
            IReadOnlyList<IColumnData> columns = null;
            if (useSelection)
            {
                rowSelectionData = targetRow.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                columns = targetRow.State.Columns;
            }

            // narrowingColIndex receives the target column that currently holds the module,
            // widningColIndex the target column aligned with the source module. Both serve
            // narrowing and widening alike, and -1 means not found.
            var narrowingColIndex = -1;
            var widningColIndex = -1;
            if (exchangeItem.ToRight)
            {
                var narrowingIndexSource = -1;
                var j = sourcePositionPe.X;
                var k = 0;
                // As in the shape-flag helper, j and k advance together, so target column
                // BorderPosition.X + k stays aligned with source column j. Example:
                // BorderPosition.X 10, source start 13, ChangeWidth 3, a source narrowing module
                // at 14 and a target narrowing module at 10. widningColIndex becomes 11 and
                // narrowingColIndex 10, so the key later moves from 10 to 11.
                for (; j < sourcePositionPe.X + exchangeItem.ChangeWidth; j++, k++)
                {
                    if (j < 0 || j >= sourceKe.Length)
                    {
                        //outside of source data; next
                        continue;
                    }

                    // narrowingIndexSource locks in the first source module of the requested type,
                    // and later source modules are ignored. The type lookup goes through the
                    // target row's project module collection.
                    if (sourceKe[j].Key != KeKey16.Empty.Key && narrowingIndexSource < 0)
                    {
                        var type = targetRow.State.PatternProject.ModuleCollection.GetModuleType(sourceKe[j]);
                        if (updateTypeDefinitionToTypes == RasterformUpdateTypes.NarrowingWidth &&
                            type == ModuleTypes.NarrowingFormModule)
                        {
                            narrowingIndexSource = j;
                            // An aligned column past the end of the target row leaves
                            // widningColIndex unset, while the source match stays locked in.
                            if (exchangeItem.BorderPosition.X + k < targetKe.Length)
                            {
                                widningColIndex = exchangeItem.BorderPosition.X + k;
                            }
                        }
                        else if (updateTypeDefinitionToTypes == RasterformUpdateTypes.WideningWidth &&
                                 type == ModuleTypes.WideningFormModule)
                        {
                            narrowingIndexSource = j;
                            if (exchangeItem.BorderPosition.X + k < targetKe.Length)
                            {
                                widningColIndex = exchangeItem.BorderPosition.X + k;
                            }
                        }
                    }

                    var index = exchangeItem.BorderPosition.X + k;
                    // Only the first target cell with a module of the requested type counts. Empty
                    // keys, columns past the end and everything after a match are skipped.
                    if (index >= targetKe.Length || targetKe[index].Key == KeKey16.Empty.Key || narrowingColIndex >= 0)
                    {
                        continue;
                    }

                    var previousType = targetRow.State.PatternProject.ModuleCollection.GetModuleType(targetKe[index]);
                    if (updateTypeDefinitionToTypes == RasterformUpdateTypes.NarrowingWidth &&
                        previousType == ModuleTypes.NarrowingFormModule)
                    {
                        narrowingColIndex = index;
                    }
                    else
                    {
                        if (updateTypeDefinitionToTypes == RasterformUpdateTypes.WideningWidth &&
                            previousType == ModuleTypes.WideningFormModule)
                        {
                            narrowingColIndex = index;
                        }
                    }
                }
            }
            else
            {
                var narrowingIndexSource = -1;
                var j = sourcePositionPe.X;
                var k = 0;
                for (; j > sourcePositionPe.X - exchangeItem.ChangeWidth; j--, k--)
                {
                    if (j < 0 || j >= sourceKe.Length)
                    {
                        //outside of source data; next
                        continue;
                    }

                    if (sourceKe[j].Key != KeKey16.Empty.Key && narrowingIndexSource < 0)
                    {
                        var type = targetRow.State.PatternProject.ModuleCollection.GetModuleType(sourceKe[j]);
                        if (updateTypeDefinitionToTypes == RasterformUpdateTypes.NarrowingWidth &&
                            type == ModuleTypes.NarrowingFormModule)
                        {
                            narrowingIndexSource = j;
                            // An aligned column left of 0 leaves widningColIndex unset, while the
                            // source match stays locked in.
                            if (exchangeItem.BorderPosition.X + k >= 0)
                            {
                                widningColIndex = exchangeItem.BorderPosition.X + k;
                            }
                        }
                        else
                        {
                            if (updateTypeDefinitionToTypes == RasterformUpdateTypes.WideningWidth &&
                                type == ModuleTypes.WideningFormModule)
                            {
                                narrowingIndexSource = j;
                                if (exchangeItem.BorderPosition.X + k >= 0)
                                {
                                    widningColIndex = exchangeItem.BorderPosition.X + k;
                                }
                            }
                        }
                    }

                    var index = exchangeItem.BorderPosition.X + k;
                    // Columns left of 0 are skipped.
                    if (index < 0 || targetKe[index].Key == KeKey16.Empty.Key || narrowingColIndex >= 0)
                    {
                        continue;
                    }

                    var previousType = targetRow.State.PatternProject.ModuleCollection.GetModuleType(targetKe[index]);
                    if (updateTypeDefinitionToTypes == RasterformUpdateTypes.NarrowingWidth &&
                        previousType == ModuleTypes.NarrowingFormModule)
                    {
                        narrowingColIndex = index;
                    }
                    else
                    {
                        if (updateTypeDefinitionToTypes == RasterformUpdateTypes.WideningWidth &&
                            previousType == ModuleTypes.WideningFormModule)
                        {
                            narrowingColIndex = index;
                        }
                    }
                }
            }

            // A move needs both columns found and different. With selection recognition and an
            // unselected row, it goes ahead only when both cells are selected or both columns are
            // selected; otherwise the row is left unchanged.
            if (narrowingColIndex >= 0 && widningColIndex >= 0 && narrowingColIndex != widningColIndex)
            {
                //swap positions; use selection filter
                if (useSelection && !targetRow.IsRowSelected && (rowSelectionData[narrowingColIndex] != SelectionKind.Selection ||
                                                                 rowSelectionData[widningColIndex] != SelectionKind.Selection) &&
                    (!(columns[narrowingColIndex].IsColumnSelected) || !(columns[widningColIndex].IsColumnSelected))
                    )
                {
                    //outside of selection; do not update symbol position
                    return updateSuccessful;
                }
                // The key moves first. The encoded options are then copied from the old column's
                // flags, which must be read before that column's reserved bits are cleared below.
                targetKe[widningColIndex] = targetKe[narrowingColIndex];
                targetKe[narrowingColIndex] = KeKey16.Empty;

                // Narrowing carries stepping direction, look and overlap width; widening carries
                // stepping direction and overlap width. Each value is read from the old column's
                // flags and written into the new column's flags with the FormFlagsEncoder setters.
                if (updateTypeDefinitionToTypes == RasterformUpdateTypes.NarrowingWidth)
                {
                    //update values of flags
                    var direction = FormFlagsEncoder.GetNarrowingSteppingDirection(targetFlags[narrowingColIndex]);
                    var look = FormFlagsEncoder.GetNarrowingLook(targetFlags[narrowingColIndex]);
                    var overlap = FormFlagsEncoder.GetNarrowingOverlapWidth(targetFlags[narrowingColIndex]);

                    targetFlags[widningColIndex] = FormFlagsEncoder.SetNarrowingSteppingDirection(targetFlags[widningColIndex], direction);
                    targetFlags[widningColIndex] = FormFlagsEncoder.SetNarrowingLook(targetFlags[widningColIndex], look);
                    targetFlags[widningColIndex] = FormFlagsEncoder.SetNarrowingOverlapWidth(targetFlags[widningColIndex], overlap);
                }
                else if (updateTypeDefinitionToTypes == RasterformUpdateTypes.WideningWidth)
                {
                    //update values of flags
                    var direction = FormFlagsEncoder.GetWideningSteppingDirection(targetFlags[narrowingColIndex]);
                    var overlap = FormFlagsEncoder.GetWideningOverlapWidth(targetFlags[narrowingColIndex]);
                    targetFlags[widningColIndex] = FormFlagsEncoder.SetWideningSteppingDirection(targetFlags[widningColIndex], direction);
                    targetFlags[widningColIndex] = FormFlagsEncoder.SetWideningOverlapWidth(targetFlags[widningColIndex], overlap);
                }

                // The old column loses all ReservedForNarrowingAndWidening bits. Key and flag
                // buffers are then written back and the result becomes true.
                targetFlags[narrowingColIndex] &= ~FormFlags.ReservedForNarrowingAndWidening;
                targetRow.Set(NeedleDataKind.FormModuleKey, targetKe);
                targetRow.Set(NeedleDataKind.FormFlags, targetFlags);
                updateSuccessful = true;
            }

            return updateSuccessful;
        }

        /// <summary>
        /// Applies the option and knitting element update types at the border position of the
        /// target row; the bind-off case also covers the change range. The row is left alone if the
        /// border position is outside the flags buffer or, with selection recognition, is not
        /// selected by row, cell or column.
        /// </summary>
        private bool UpdateTargetWideningOrNarrowingOptionsOrKe(IRowData targetRow, BorderDataExchangeRange exchangeItem, bool useSelection, RasterformUpdateParameter updateParameter, bool updateSuccessful)
        {
            var targetFlags = targetRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();

            INeedleDataSelection rowSelectionData = null;
            IReadOnlyList<IColumnData> columns = null;
            if (useSelection)
            {
                rowSelectionData = targetRow.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                columns = targetRow.State.Columns;
            }

            var idx = exchangeItem.BorderPosition.X;
            if (idx < 0 || idx >= targetFlags.Length)
            {
                return updateSuccessful;
            }
            if (useSelection && !targetRow.IsRowSelected && rowSelectionData[idx] != SelectionKind.Selection && !columns[idx].IsColumnSelected)
            {
                //row or column not selected, reset position
                return updateSuccessful;
            }

            var targetKe = targetRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
            var updatedFlags = false;
            var updatedKe = false;
            // The module type at the border position is read once before the loop. A key replaced
            // by an earlier update type therefore does not change which cases apply to later ones.
            var typeOfKeAtPosition = targetRow.State.PatternProject.ModuleCollection.GetModuleType(targetKe[idx]);
            // All update types in the parameter list are handled here, including those the caller
            // did not dispatch on; types without a case are ignored.
            foreach (var updateType in updateParameter.RasterformUpdateTypeList)
            {
                switch (updateType)
                {
                    case RasterformUpdateTypes.NarrowingLook:
                        // An option case writes only when the module has the right type, the
                        // parameter value is set and it differs from the current encoded value.
                        // Repeated calls with the same parameters change nothing.
                        if (typeOfKeAtPosition == ModuleTypes.NarrowingFormModule && updateParameter.NarrowingLook.HasValue &&
                            FormFlagsEncoder.GetNarrowingLook(targetFlags[idx]) != updateParameter.NarrowingLook.Value)
                        {
                            targetFlags[idx] = FormFlagsEncoder.SetNarrowingLook(targetFlags[idx], updateParameter.NarrowingLook.Value);
                            updatedFlags = true;
                        }

                        break;
                    // One stepping direction parameter serves both module types; the module type
                    // at the position selects the narrowing or the widening encoder.
                    case RasterformUpdateTypes.SteppingDirectionForNarrowingOrWidening:
                        if (typeOfKeAtPosition == ModuleTypes.NarrowingFormModule && updateParameter.SteppingDirectionForNarrowingOrWidening.HasValue &&
                            FormFlagsEncoder.GetNarrowingSteppingDirection(targetFlags[idx]) != updateParameter.SteppingDirectionForNarrowingOrWidening.Value)
                        {
                            targetFlags[idx] =
                                FormFlagsEncoder.SetNarrowingSteppingDirection(targetFlags[idx], updateParameter
                                    .SteppingDirectionForNarrowingOrWidening.Value);
                            updatedFlags = true;
                        }
                        else if (typeOfKeAtPosition == ModuleTypes.WideningFormModule &&
                                updateParameter.SteppingDirectionForNarrowingOrWidening.HasValue &&
                                FormFlagsEncoder.GetWideningSteppingDirection(targetFlags[idx]) !=
                                updateParameter.SteppingDirectionForNarrowingOrWidening.Value)
                        {
                            targetFlags[idx] =
                                FormFlagsEncoder.SetWideningSteppingDirection(targetFlags[idx], updateParameter
                                    .SteppingDirectionForNarrowingOrWidening.Value);
                            updatedFlags = true;
                        }

                        break;
                    case RasterformUpdateTypes.NarrowingOverlappingWidth:
                        if (typeOfKeAtPosition == ModuleTypes.NarrowingFormModule &&
                            updateParameter.OverlappingWidthNarrowing.HasValue &&
                            FormFlagsEncoder.GetNarrowingOverlapWidth(targetFlags[idx]) != updateParameter.OverlappingWidthNarrowing.Value)
                        {
                            targetFlags[idx] = FormFlagsEncoder.SetNarrowingOverlapWidth(targetFlags[idx], updateParameter.OverlappingWidthNarrowing.Value);
                            updatedFlags = true;
                        }

                        break;
                    case RasterformUpdateTypes.WideningOverlappingWidth:
                        if (typeOfKeAtPosition == ModuleTypes.WideningFormModule &&
                            updateParameter.OverlappingWidthWidening.HasValue &&
                            FormFlagsEncoder.GetWideningOverlapWidth(targetFlags[idx]) != updateParameter.OverlappingWidthWidening.Value)
                        {
                            targetFlags[idx] =
                                FormFlagsEncoder.SetWideningOverlapWidth(targetFlags[idx], updateParameter.OverlappingWidthWidening.Value);
                            updatedFlags = true;
                        }
                        break;
                    // With no ModuleData the narrowing key is cleared. With ModuleData it is
                    // replaced when its UnFlaggedKey differs from the module key.
                    case RasterformUpdateTypes.NarrowingKnittingElement:

                        if (typeOfKeAtPosition == ModuleTypes.NarrowingFormModule)
                        {
                            if (updateParameter.ModuleData == null && targetKe[idx].Key != KeKey16.Empty.Key)
                            {
                                targetKe[idx] = KeKey16.Empty;
                                updatedKe = true;
                            }

                            if (updateParameter.ModuleData != null)
                            {
                                if (targetKe[idx].UnFlaggedKey.Key != updateParameter.ModuleData.Key.Key)
                                {
                                    // In knitting-state rows the key is rebuilt from the module
                                    // key with layer L0 and MirrorKind.None; other rows take
                                    // ModuleData.Key as it is.
                                    if (targetRow.State.IsStateKw)
                                    {
                                        targetKe[idx] = new KeKey16(updateParameter.ModuleData.Key.Key, KwLayer.L0, MirrorKind.None);
                                    }
                                    else
                                    {
                                        targetKe[idx] = updateParameter.ModuleData.Key;
                                    }
                                    updatedKe = true;
                                }
                            }
                        }
                        break;
                    case RasterformUpdateTypes.WideningKnittingElement:
                        // Same rules as the narrowing case, except that the replacement test
                        // compares targetKe[idx].Key rather than its UnFlaggedKey.
                        if (typeOfKeAtPosition == ModuleTypes.WideningFormModule)
                        {
                            if (updateParameter.ModuleData == null && targetKe[idx].Key != KeKey16.Empty.Key)
                            {
                                targetKe[idx] = KeKey16.Empty;
                                updatedKe = true;
                            }

                            if (updateParameter.ModuleData != null &&
                                targetKe[idx].Key != updateParameter.ModuleData.Key.Key)
                            {
                                if (targetRow.State.IsStateKw)
                                {
                                    targetKe[idx] = new KeKey16(updateParameter.ModuleData.Key.Key, KwLayer.L0, MirrorKind.None);
                                }
                                else
                                {
                                    targetKe[idx] = updateParameter.ModuleData.Key;
                                }
                                updatedKe = true;
                            }
                        }

                        break;
                    // Bind-off covers the whole change width from the border position, but only
                    // when the module at the border position is itself a bind-off module. Each
                    // cell holding a bind-off module is cleared or set to ModuleData.Key, with no
                    // layer rebuild in knitting rows.
                    case RasterformUpdateTypes.BindOffKnittingElement:
                        if (typeOfKeAtPosition == ModuleTypes.BindOffFormModule)
                        {
                            if (exchangeItem.ToRight)
                            {
                                // Walking right, cells out of range or unselected are skipped and
                                // the walk goes on.
                                for (var i = idx; i < idx + exchangeItem.ChangeWidth; i++)
                                {
                                    if (i >= 0 && i < targetFlags.Length)
                                    {
                                        if (useSelection && !targetRow.IsRowSelected &&
                                            rowSelectionData[i] != SelectionKind.Selection &&
                                            !columns[i].IsColumnSelected)
                                        {
                                            //row or column not selected, next one
                                            continue;
                                        }

                                        if (targetRow.State.PatternProject.ModuleCollection.GetModuleType(targetKe[i]) ==
                                            ModuleTypes.BindOffFormModule)
                                        {
                                            if (updateParameter.ModuleData == null &&
                                                targetKe[i].Key != KeKey16.Empty.Key)
                                            {
                                                targetKe[i] = KeKey16.Empty;
                                                updatedKe = true;
                                            }

                                            if (updateParameter.ModuleData != null &&
                                                targetKe[i].Key != updateParameter.ModuleData.Key.Key)
                                            {
                                                targetKe[i] = updateParameter.ModuleData.Key;
                                                updatedKe = true;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Walking left, the first out-of-range cell ends the walk, while
                                // unselected cells are still only skipped.
                                for (var i = idx; i > idx - exchangeItem.ChangeWidth; i--)
                                {
                                    if (i < 0 || i >= targetFlags.Length)
                                    {
                                        //outside; break
                                        break;
                                    }

                                    if (useSelection && !targetRow.IsRowSelected &&
                                        rowSelectionData[i] != SelectionKind.Selection &&
                                        !columns[i].IsColumnSelected)
                                    {
                                        //row or column not selected, next one
                                        continue;
                                    }

                                    if (targetRow.State.PatternProject.ModuleCollection.GetModuleType(targetKe[i]) == ModuleTypes.BindOffFormModule)
                                    {
                                        if (updateParameter.ModuleData == null &&
                                            targetKe[i].Key != KeKey16.Empty.Key)
                                        {
                                            targetKe[i] = KeKey16.Empty;
                                            updatedKe = true;
                                        }

                                        if (updateParameter.ModuleData != null &&
                                            targetKe[i].Key != updateParameter.ModuleData.Key.Key)
                                        {
                                            targetKe[i] = updateParameter.ModuleData.Key;
                                            updatedKe = true;
                                        }
                                    }
                                }
                            }
                        }

                        break;
                }
            }

            // Each buffer is written back only if it changed, and the result turns true if either
            // did.
            if (updatedKe)
            {
                targetRow.Set(NeedleDataKind.FormModuleKey, targetKe);
            }

            if (updatedFlags)
            {
                targetRow.Set(NeedleDataKind.FormFlags, targetFlags);
            }

            if (updatedFlags || updatedKe)
            {
                updateSuccessful = true;
            }
            return updateSuccessful;
        }

        /// <summary>
        /// Returns the incoming updateSuccessful untouched when there is no view model, a form is
        /// pending, no element has border data ranges, or localization fails. filterData and
        /// updateParameter go to GetBorderDataUpdateRanges as given and decide which elements and
        /// ranges come back.
        /// </summary>
        public bool UpdateRasterform(
            ISinglePatternDataViewModel singlePatternDataViewModel,
            RasterformUpdateParameter updateParameter,
            bool updateSuccessful,
            RasterformUpdateFilter filterData = null)
        {
            if (singlePatternDataViewModel == null)
            {
                return updateSuccessful;
            }

            // As in CheckRasterform, the first pending form ends the call; here the incoming
            // result is returned.
            foreach (var pendingForm in singlePatternDataViewModel.SinglePattern.PendingForms)
            {
                //pattern has a pending form. Wait for it to calculate.
                return updateSuccessful;
            }

            var createShapeFromPattern = DependencyInjectionFactory.GetInstance<ICreateShapeFromPattern>();
            createShapeFromPattern.SinglePatternDataViewModel = singlePatternDataViewModel;
            var patternElementsToCheck = createShapeFromPattern.GetBorderDataUpdateRanges(filterData, updateParameter);
            
            if (!patternElementsToCheck.Any())
            {
                return updateSuccessful;
            }
            
            var knittingElementData = updateParameter.ModuleData;
            // A knitting element with a non-empty Id that is not local and attached is localized
            // into the project's module collection before any row is touched. The localized
            // element replaces ModuleData on the caller's parameter object, so every helper writes
            // the localized key.
            if (patternElementsToCheck.Any() && knittingElementData != null && !knittingElementData.Id.Equals(Guid.Empty) && !knittingElementData.IsLocalAndAttached)
            {
                //first: localize
                DependencyInjectionFactory.GetInstance<Localizing.ILocalizer>().LocalizeKnittingElement(knittingElementData, singlePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection, out var localizedElement, true);
                if (localizedElement == null)
                {
                    // Without a localized element no row is changed.
                    return updateSuccessful;
                }

                knittingElementData = localizedElement;
                updateParameter.ModuleData = knittingElementData;
            }

            foreach (var patternElementToCheck in patternElementsToCheck)
            {
                // An element is updated when it has no raster element or its raster element has a
                // FormInfoCenter, and only if it has at least one exchange range. Elements with a
                // raster element but no FormInfoCenter are skipped.
                if (patternElementToCheck.RasterElement == null || patternElementToCheck.RasterElement.FormInfoCenter != null)
                {
                    if (patternElementToCheck.BorderDataExchangeRangeList.Count != 0)
                    {
                        updateSuccessful = TransferRasterformDataIntoDesignState(
                            singlePatternDataViewModel, patternElementToCheck, filterData, updateParameter,
                            updateSuccessful);
                    }
                }
            }
            return updateSuccessful;
        }

        /// <summary>
        /// Returns false for any arguments, without using updateSuccessful.
        /// </summary>
        public bool UpdateRasterform(IPatternElementLocalViewModel patternElementLocalViewModel, RasterformUpdateParameter updateParameter, bool updateSuccessful, RasterformUpdateFilter filterData = null)
        {
            return false;
        }
    }
}
