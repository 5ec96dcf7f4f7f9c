/*
 * Draws an inside border along the edges of a rasterized shape element into the current form's
 * per-row buffers. DrawBorderInside first resolves the configured border element from the KE/NA
 * table, either as a knitting-element module or as a needle action, and reports any problem to the
 * error messages list. It then scans the shape's matrix row by row and collects, for each row, the
 * columns that lie within the left/right widths and bottom/top heights of the shape's edges. Last,
 * it writes a color, a needle action or a knitting element into each collected cell, but only
 * where the shape's z-index is at least the one already stored there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Business.Extensions;

namespace Phx.Components.Business
{
    internal partial class FormShapeElement
    {
        #region Methods

        /// <summary>
        /// Does nothing unless BorderBehaviour is BorderInside. It may overwrite
        /// fillOptions.BorderElement with a module key. It writes into dataReferences.CurrentForm
        /// and into ErrorMessages.
        /// </summary>
        void DrawBorderInside(IShapeElementFillOptionsRef fillOptions)
        {
            if (fillOptions.BorderBehaviour != BorderBehaviour.BorderInside)
                return;

            var form = dataReferences.CurrentForm;
            int z = shapeElement.ZIndex;
            // A z-index of 0 is raised to 1, so the border competes as layer 1 in the "z >= stored
            // z-index" checks made by SetColor, SetNeedleAction and SetKnittingElement.
            if (z == 0) z = 1;
            // In 1x1 technique the horizontal widths are doubled, so a width of 3 covers 6
            // columns. This matches the even/odd column pairing used when the elements are
            // written. Vertical heights are used unchanged.
            int borderWidthLeft = dataReferences.Is1x1Technic ? fillOptions.BorderWidthLeft * 2 : fillOptions.BorderWidthLeft;
            int borderWidthRight = dataReferences.Is1x1Technic ? fillOptions.BorderWidthRight * 2 : fillOptions.BorderWidthRight;
            // A color key of 0 means no color is drawn; see the early return and the draw loop
            // below.
            var fillColorKey = fillOptions.BorderColorKey;

            // At most one of fillModule and fillNeedleAction gets a value. used is true when
            // either was resolved.
            IRegionizedModuleData fillModule = null;
            NeedleActionIds fillNeedleAction = null;
            bool used = false;

            if (!fillOptions.BorderElement.IsEmpty)
            {
                // GetModule returns null when the border element is not a module. The same element
                // is then looked up as a needle action by its Id.
                var element = dataReferences.CurrentKeAndNaTable.GetModule(fillOptions.BorderElement);
                if (element != null)
                {
                    // Check version of border element
                    if (dataReferences.IsKW && (element.Module.MetaData.FabricType != FabricType.Kw) || (!dataReferences.IsKW && (element.Module.MetaData.FabricType == FabricType.Kw)))
                    {
                        // The message carries the position ids at the element's start point.
                        // Nothing is assigned, so used stays false and only the color, if any, is
                        // drawn.
                        var tuple = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(StartPoint.X, StartPoint.Y);
                        dataReferences.ErrorMessages.Add(new Messages.RAZ_InvalidFabricTypeAtBorderMessage(element.Module.MetaData.Name, tuple));
                    }
                    else if (element.Module.MetaData.ValidOfVersion <= 0)
                    {
                        // A ValidOfVersion of 0 or less is reported as an unverified border
                        // element.
                        var tuple = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(StartPoint.X, StartPoint.Y);
                        dataReferences.ErrorMessages.Add(new Messages.RAZ_InvalidBorderElementVerifiedMessage(element.Module.MetaData.Name, tuple));
                    }
                    else
                    {
                        IRegionizedModuleData regionizedModuleData;
                        ModuleRegionKind moduleRegionKind;
                        // Non-KW fabrics pick the module region by the 1x1 flag; KW fabrics pick
                        // it by the raster form mode.
                        if (!dataReferences.IsKW)
                        {
                            regionizedModuleData = element.GetRegionizedModuleDataByRule(fillOptions.BorderElement, dataReferences.Is1x1Technic, false, out moduleRegionKind);
                        }
                        else
                        {
                            regionizedModuleData = element.GetRegionizedKwModuleDataByRule(dataReferences.RasterFormMode, false, out moduleRegionKind);
                        }

                        // Check size of border
                        if ((regionizedModuleData.StateData.NrOfDesignRows == 1) && (regionizedModuleData.StateData.NrOfNeedles == 1) || ((regionizedModuleData.StateData.NrOfNeedles == 2) && dataReferences.Is1x1Technic))
                        {
                            // The module is accepted when it has one design row and one needle,
                            // or, in 1x1 technique, two needles. Because of how the condition is
                            // grouped, the two-needle case does not check the row count.
                            fillModule = regionizedModuleData;
                            used = true;
                            if (dataReferences.IsLocalizeKnittingElementKeys)
                            {
                                // When knitting element keys are localized, an id reference is
                                // replaced by the module's own key. This changes the caller's fill
                                // options.
                                if (fillOptions.BorderElement.IsId)
                                {
                                    fillOptions.BorderElement = regionizedModuleData.Key;
                                }
                            }
                        }
                        else
                        {
                            var tuple = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(StartPoint.X, StartPoint.Y);
                            dataReferences.ErrorMessages.Add(new Messages.RAZ_InvalidBorderElementSizeMessage(regionizedModuleData.MetaData.Name, tuple));
                        }
                    }
                }
                else
                {
                    // The front and rear actions are copied into a NeedleActionIds value, which is
                    // written to both beds by SetNeedleAction.
                    var ra = dataReferences.CurrentKeAndNaTable.GetNeedleAction(fillOptions.BorderElement.Id);
                    if (ra != null)
                    {
                        fillNeedleAction = new NeedleActionIds(ra.Front, ra.Rear);
                        used = true;
                    }
                    else
                    {
                        // The element is neither a module nor a needle action. The error is
                        // reported and drawing continues with color only.
                        var tuple = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(StartPoint.X, StartPoint.Y);
                        dataReferences.ErrorMessages.Add(new Messages.RAZ_WrongBorderElementMessage(tuple));
                    }
                }
            }

            // Nothing to draw: no element was resolved and the color key is 0.
            if (!used && (fillColorKey.Key == 0))
                return;

            // Maps a row to the columns it has to paint. The HashSet merges cells that fall under
            // both a horizontal and a vertical border.
            var positions = new Dictionary<int, HashSet<int>>();

            // The scan runs one column past LastValidColumn so that a shape touching its last
            // column still shows an inside-to-outside transition. It is capped at the target's
            // last column: with LastValidColumn 9, a TargetWidth of 20 gives 10, and a TargetWidth
            // of 10 gives 9.
            int lastValidColumn = Math.Min(rasterFormShapeElementInfo.LastValidColumn + 1, dataReferences.TargetWidth - 1);

            for (int row = rasterFormShapeElementInfo.FirstValidRow; row <= rasterFormShapeElementInfo.LastValidRow; row++)
            {
                // The state is reset per row, so each row's first inside cell counts as an entry
                // into the shape.
                bool wasInside = false;

                for (int column = rasterFormShapeElementInfo.FirstValidColumn; column <= lastValidColumn; column++)
                {
                    var ln = rasterFormShapeElementInfo.Matrix[row, column];
                    if (borderWidthLeft > 0 || borderWidthRight > 0)
                    {
                        // A change of isInside between neighbouring columns marks a left edge
                        // (entering) or a right edge (leaving).
                        if (ln.isInside != wasInside)
                        {
                            wasInside = ln.isInside;
                            // Entering at column 5 with width 2 marks columns 5 and 6. Marking
                            // stops early at an outside cell or past LastValidColumn.
                            if (wasInside)
                            {
                                // Set border
                                for (int nextColumn = column; nextColumn < column + borderWidthLeft; nextColumn++)
                                {
                                    if (nextColumn <= rasterFormShapeElementInfo.LastValidColumn)
                                    {
                                        if (!rasterFormShapeElementInfo.Matrix[row, nextColumn].isInside)
                                            break;
                                        if (!positions.TryGetValue(row, out var set))
                                        {
                                            set = new HashSet<int>();
                                            positions[row] = set;
                                        }
                                        set.Add(nextColumn);
                                    }
                                }
                            }
                            else
                            {
                                // Set border
                                for (int nextColumn = column - 1; nextColumn > column - 1 - borderWidthRight; nextColumn--)
                                {
                                    if (nextColumn >= rasterFormShapeElementInfo.FirstValidColumn)
                                    {
                                        if (!rasterFormShapeElementInfo.Matrix[row, nextColumn].isInside)
                                            break;
                                        if (!positions.TryGetValue(row, out var set))
                                        {
                                            set = new HashSet<int>();
                                            positions[row] = set;
                                        }
                                        set.Add(nextColumn);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // If the scan ended on the last column without a transition, because
                            // the cap kept the extra column out of reach, a right border is drawn
                            // ending at that column. This happens only if the cell has a left or
                            // right key. At column 19 with width 2 it marks 19 and 18.
                            if (column == lastValidColumn)
                            {
                                if (ln.leftKey != 0 || ln.rightKey != 0)
                                {
                                    // Set border
                                    for (int nextColumn = column; nextColumn > column - borderWidthRight; nextColumn--)
                                    {
                                        if (nextColumn >= rasterFormShapeElementInfo.FirstValidColumn)
                                        {
                                            if (!rasterFormShapeElementInfo.Matrix[row, nextColumn].isInside)
                                                break;
                                            if (!positions.TryGetValue(row, out var set))
                                            {
                                                set = new HashSet<int>();
                                                positions[row] = set;
                                            }
                                            set.Add(nextColumn);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Vertical borders are checked per inside cell, independent of the horizontal
                    // transitions above.
                    if (fillOptions.BorderHeightBottom > 0 || fillOptions.BorderHeightTop > 0)
                    {
                        if (ln.isInside)
                        {
                            if (fillOptions.BorderHeightBottom > 0)
                            {
                                // A cell is on the bottom edge when the row before it is outside
                                // the shape or before FirstValidRow. From there,
                                // BorderHeightBottom rows are marked toward higher row numbers, so
                                // height 2 at row 4 marks rows 4 and 5.
                                if (row - 1 < rasterFormShapeElementInfo.FirstValidRow || !rasterFormShapeElementInfo.Matrix[row - 1, column].isInside)
                                {
                                    // Set border
                                    for (int nextRow = row; nextRow < row + fillOptions.BorderHeightBottom && nextRow <= rasterFormShapeElementInfo.LastValidRow; nextRow++)
                                    {
                                        if (!rasterFormShapeElementInfo.Matrix[nextRow, column].isInside)
                                            break;
                                        if (!positions.TryGetValue(nextRow, out var set))
                                        {
                                            set = new HashSet<int>();
                                            positions[nextRow] = set;
                                        }
                                        set.Add(column);
                                    }
                                }
                            }
                            if (fillOptions.BorderHeightTop > 0)
                            {
                                // A cell is on the top edge when the row after it is outside the
                                // shape or past LastValidRow. Marking goes toward lower row
                                // numbers, so height 3 at row 10 marks rows 10, 9 and 8, stopping
                                // at the first outside cell.
                                if (row + 1 > rasterFormShapeElementInfo.LastValidRow || !rasterFormShapeElementInfo.Matrix[row + 1, column].isInside)
                                {
                                    // Set border
                                    for (int nextRow = row; nextRow > row - fillOptions.BorderHeightTop && nextRow >= rasterFormShapeElementInfo.FirstValidRow; nextRow--)
                                    {
                                        if (!rasterFormShapeElementInfo.Matrix[nextRow, column].isInside)
                                            break;
                                        if (!positions.TryGetValue(nextRow, out var set))
                                        {
                                            set = new HashSet<int>();
                                            positions[nextRow] = set;
                                        }
                                        set.Add(column);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The form's buffers are fetched once per row. They are indexed by column and written
            // in place by the local functions below.
            foreach (var position in positions)
            {
                var needleColorZIndex = form.ColorZIndex(position.Key);
                var needleColorFront = form.ColorIndexFront(position.Key);
                var needleColorRear = form.ColorIndexRear(position.Key);
                var needleActionZIndex = form.NeedleActionZIndex(position.Key);
                var needleActionFront = form.NeedleActionFront(position.Key);
                var needleActionRear = form.NeedleActionRear(position.Key);
                var systemModificationFront = form.SystemModificationFront(position.Key);
                var systemModificationRear = form.SystemModificationRear(position.Key);
                var needleSymbolId = form.NeedleSymbolId(position.Key);
                var needleKeKey = form.NeedleKeKey(position.Key);
                var needleOffsetX = form.NeedleKeOffsetX(position.Key);
                var needleOffsetY = form.NeedleKeOffsetY(position.Key);
                var jacquard = form.JacquardKey(position.Key);
                var needleFadeOutRaster = form.RasterFadeoutKey(position.Key);
                var layerOfRow = form.GetRowKwLayer(position.Key);

                // Front and rear get the same color key, and the stored color z-index is raised to
                // z. Cells owned by a higher layer are left untouched.
                void SetColor(int colIndex)
                {
                    if (z >= needleColorZIndex[colIndex])
                    {
                        needleColorFront[colIndex] = needleColorRear[colIndex] = (fillColorKey);
                        needleColorZIndex[colIndex] = z;
                    }
                }

                // Needle actions share needleActionZIndex with SetKnittingElement, so the last
                // writer with an equal or higher z wins.
                void SetNeedleAction(int colIndex)
                {
                    if (z >= needleActionZIndex[colIndex])
                    {

                        // Outside KW raster-form mode, 1x1 technique writes the action only on
                        // even columns and writes Not on odd ones. For example, column 4 gets the
                        // action and column 5 gets Not. Without 1x1, every column gets the action.
                        if (dataReferences.CurrentWorkingMode != FormCreationWorkingMode.ForRasterForm || !dataReferences.IsKW)
                        {
                            if (!dataReferences.Is1x1Technic || colIndex % 2 == 0)
                            {
                                needleActionFront[colIndex] = (fillNeedleAction.Front);
                                needleActionRear[colIndex] = (fillNeedleAction.Rear);
                                jacquard[colIndex] = (JKey16.SpecialDontInsertFadeOutJacquardKey);
                            }
                            else
                            {
                                needleActionFront[colIndex] = (NeedleActionId.Not);
                                needleActionRear[colIndex] = (NeedleActionId.Not);
                                jacquard[colIndex] = (JKey16.SpecialDontInsertFadeOutJacquardKey);
                            }
                        }
                        else
                        {
                            // In KW raster-form mode, needle actions change only in rows whose
                            // layer has the same name as the raster form mode. The symbol, key and
                            // offset resets below still apply to every row reached here.
                            if (layerOfRow.ToString() == dataReferences.RasterFormMode.ToString())
                            {
                                if (layerOfRow == KwLayer.L1)
                                {
                                    // On L1 rows, L1 columns get the action with front and rear
                                    // swapped. Other columns get Not on the front bed only.
                                    if (form.GetColumnKwLayer(colIndex) != KwLayer.L1)
                                    {
                                        needleActionFront[colIndex] = (NeedleActionId.Not);
                                        // other version: needleActionRear[colIndex] = (NeedleActionId.KwHookedOut);
                                    }
                                    else
                                    {
                                        needleActionFront[colIndex] = (fillNeedleAction.Rear);
                                        needleActionRear[colIndex] = (fillNeedleAction.Front);
                                    }
                                }
                                else
                                {
                                    // On L0 rows, L0 columns get the action as it is. Other
                                    // columns get Not on the rear bed only.
                                    if (form.GetColumnKwLayer(colIndex) != KwLayer.L0)
                                    {
                                        // other version: needleActionFront[colIndex] = (NeedleActionId.KwDisplaced);
                                        needleActionRear[colIndex] = (NeedleActionId.Not);
                                    }
                                    else
                                    {
                                        needleActionFront[colIndex] = (fillNeedleAction.Front);
                                        needleActionRear[colIndex] = (fillNeedleAction.Rear);
                                    }
                                }
                            }
                        }
                        // A needle-action border shows as a covered stitch and clears any knitting
                        // element key. Its offsets are set to ushort.MaxValue, unlike the 1/2
                        // offsets written for modules.
                        needleSymbolId[colIndex] = (SymbolId.CoveredStitch);
                        needleKeKey[colIndex] = (KeKey16.Empty);

                        systemModificationFront[colIndex] = (SystemModificationKind.None);
                        systemModificationRear[colIndex] = (SystemModificationKind.None);
                        needleFadeOutRaster[colIndex] = (Key16.Empty);
                        needleOffsetX[colIndex] = needleOffsetY[colIndex] = ushort.MaxValue;
                        needleActionZIndex[colIndex] = z;
                    }
                }

                // Writes a reference to the one-row module instead of a direct needle action. Its
                // z-index check uses the same buffer as SetNeedleAction.
                void SetKnittingElement(int colIndex)
                {
                    if (z >= needleActionZIndex[colIndex])
                    {
                        // Set needle action
                        needleActionFront[colIndex] = (NeedleActionId.Undefined);
                        needleActionRear[colIndex] = (NeedleActionId.Undefined);
                        needleKeKey[colIndex] = (fillModule.Key);
                        needleActionZIndex[colIndex] = z;
                        needleFadeOutRaster[colIndex] = (Key16.Empty);
                        systemModificationFront[colIndex] = (SystemModificationKind.None);
                        systemModificationRear[colIndex] = (SystemModificationKind.None);
                        jacquard[colIndex] = (JKey16.SpecialDontInsertFadeOutJacquardKey);

                        // Symbol ids are read from the module's first row. Index 0 is its first
                        // needle and index 1 its second, which is used for two-needle 1x1 modules.
                        fillModule.StateData.Rows[0].GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] needbuffer);
                        if (!dataReferences.IsKW)
                        {
                            // For non-KW fabrics, even columns, or any column without 1x1, use
                            // needle 0 with offsets 1/1. In 1x1 technique an odd column such as 7
                            // uses needle 1 with offset X 2.
                            if (!dataReferences.Is1x1Technic || colIndex % 2 == 0)
                            {
                                needleSymbolId[colIndex] = needbuffer[0];
                                needleOffsetX[colIndex] = needleOffsetY[colIndex] = 1;

                            }
                            else
                            {
                                needleSymbolId[colIndex] = needbuffer[1];
                                needleOffsetX[colIndex] = 2;
                                needleOffsetY[colIndex] = 1;
                            }
                        }
                        else
                        {
                            // For KW fabrics, the module's first-column layer is compared with the
                            // form column's layer. Matching layers use needle 0 with offsets 1/1;
                            // otherwise needle 1 with offset X 2 is used.
                            var syid = fillModule.StateData.Columns[0].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.KwLayer);

                            if (form.GetColumnKwLayer(colIndex) == KwLayer.L0)
                            {
                                if (syid.KnittingLayer == KwLayer.L0)
                                {
                                    needleSymbolId[colIndex] = needbuffer[0];
                                    needleOffsetX[colIndex] = needleOffsetY[colIndex] = 1;
                                }
                                else
                                {
                                    needleSymbolId[colIndex] = needbuffer[1];
                                    needleOffsetX[colIndex] = 2;
                                    needleOffsetY[colIndex] = 1;
                                }
                            }
                            else
                            {
                                if (syid.KnittingLayer == KwLayer.L1)
                                {
                                    needleSymbolId[colIndex] = needbuffer[0];
                                    needleOffsetX[colIndex] = needleOffsetY[colIndex] = 1;
                                }
                                else
                                {
                                    needleSymbolId[colIndex] = needbuffer[1];
                                    needleOffsetX[colIndex] = 2;
                                    needleOffsetY[colIndex] = 1;
                                }

                            }
                        }
                    }
                }

                // Each collected column is handled on its own, so the HashSet's order does not
                // affect the result.
                foreach (var colIndex in position.Value)
                {
                    if (false /* other version: needleActionFront[colIndex] == NeedleActionId.KnittNotAvailable */) continue;

                    // Color is in draw mode
                    if (fillColorKey.Key != 0)
                    {
                        // Color is drawn independently of the element, so a cell can receive both
                        // a color and an element.
                        SetColor(colIndex);
                    }

                    // Element is in draw mode
                    if (used)
                    {
                        // A resolved needle action takes the SetNeedleAction path. Otherwise the
                        // accepted module is written through SetKnittingElement.
                        if (fillNeedleAction != null)
                        {
                            SetNeedleAction(colIndex);
                        }
                        else
                        {
                            SetKnittingElement(colIndex);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
