using System.Linq;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    partial class FormShapeElement
    {
        /// <summary>
        /// Reads action.rowIndex as the target row and action.startNeedle to action.endNeedle as an
        /// inclusive needle range that must lie within the row arrays; in the 1x1 branch the needle
        /// after each visited odd needle is written as well. Nothing is returned: the results are
        /// writes into the arrays the form returns for the row, into the target pattern element's
        /// row and into the error list.
        /// </summary>
        private void ApplyAction(ActionRange action)
        {
            Form form = dataReferences.CurrentForm;
            // A layer of 0 is raised to 1 so that, for example, an unset action still passes the
            // strict test actionZIndex < 1 on cells whose z-index is 0, instead of never writing
            // anything.
            int index = action.rangeItem.ZIndex;
            if (index == 0)  // default value if not specified in UI data
                index = 1;

            // These row arrays are fetched once and shared by the colour, needle-action, module
            // and pattern-element branches below; all of them are indexed by absolute needle
            // number.
            NeedleActionId[] fronts = form.NeedleActionFront(action.rowIndex);
            NeedleActionId[] rears = form.NeedleActionRear(action.rowIndex);
            SystemModificationKind[] systemModFronts = form.SystemModificationFront(action.rowIndex);
            SystemModificationKind[] systemModRears = form.SystemModificationRear(action.rowIndex);
            JKey16[] jacquardKeys = form.JacquardKey(action.rowIndex);

            var item = action.rangeItem;

            // A colour key of 0 means no colour is set. Otherwise the same key goes to front and
            // rear, on needles whose front action is not Undefined and whose colour z-index is at
            // most the layer; ties overwrite, so with index 2 a cell at colour z-index 2 is
            // replaced while one at 3 is kept.
            if (item.ColorKey.Key != 0)
            {
                Key16[] colorFronts = form.ColorIndexFront(action.rowIndex);
                Key16[] colorRears = form.ColorIndexRear(action.rowIndex);
                int[] colorIndexZIndex = form.ColorZIndex(action.rowIndex);

                for (int needle = action.startNeedle; needle <= action.endNeedle; needle++)
                {
                    if (fronts[needle] != NeedleActionId.Undefined && colorIndexZIndex[needle] <= index)
                    {
                        colorFronts[needle] = item.ColorKey;
                        colorRears[needle] = item.ColorKey;
                        colorIndexZIndex[needle] = index;
                    }
                }
            }

            // An empty FillElement skips both the needle-action and the module fill. A non-empty
            // one is first looked up as a needle action, and only when it is not one is it treated
            // as a module.
            if (!item.FillElement.IsEmpty)
            {
                if (dataReferences.CurrentKeAndNaTable.IsNeedleAction(item.FillElement.Id))
                {
                    var nap = dataReferences.CurrentKeAndNaTable.GetNeedleAction(item.FillElement.Id);
                    // The needle-action fills compare with a strict <, unlike the colour fill
                    // above, so a cell already written at the same layer keeps its action: with
                    // index 1, a cell at z-index 1 is skipped and one at 0 is replaced.
                    int[] actionZIndex = form.NeedleActionZIndex(action.rowIndex);
                    if (!this.dataReferences.IsKW)
                    {
                        if (!dataReferences.Is1x1Technic)
                        {
                            // Each needle in the range that passes the test gets the needle
                            // action's front and rear, loses any system modification and is marked
                            // with the special jacquard key; needles whose front is Undefined are
                            // left alone.
                            for (int needle = action.startNeedle; needle <= action.endNeedle; needle++)
                            {
                                if (fronts[needle] != NeedleActionId.Undefined && actionZIndex[needle] < index)
                                {
                                    fronts[needle] = nap.Front;
                                    rears[needle] = nap.Rear;
                                    systemModFronts[needle] = SystemModificationKind.None;
                                    systemModRears[needle] = SystemModificationKind.None;
                                    actionZIndex[needle] = index;
                                    jacquardKeys[needle] = JKey16.SpecialDontInsertFadeOutJacquardKey;
                                }
                            }
                        }
                        else
                        {
                            // In the 1x1 technic the action lands only on odd needles and the even
                            // needle after each one is set to Not. An even start is moved up by
                            // one: startNeedle 4 and endNeedle 8 visit 5 and 7, writing the action
                            // on 5 and 7 and Not on 6 and 8, while needle 4 is untouched.
                            int needleStart = action.startNeedle;
                            if (needleStart % 2 == 0)
                                needleStart++;
                            for (int needle = needleStart; needle <= action.endNeedle; needle += 2)
                            {
                                if (fronts[needle] != NeedleActionId.Undefined && actionZIndex[needle] < index)
                                {
                                    fronts[needle] = nap.Front;
                                    rears[needle] = nap.Rear;
                                    systemModFronts[needle] = SystemModificationKind.None;
                                    systemModRears[needle] = SystemModificationKind.None;
                                    actionZIndex[needle] = index;
                                    jacquardKeys[needle] = JKey16.SpecialDontInsertFadeOutJacquardKey;
                                    // The partner needle is written whenever the odd needle passes
                                    // its test; its own front action and z-index are not checked
                                    // first.
                                    fronts[needle+1] = NeedleActionId.Not;
                                    rears[needle+1] = NeedleActionId.Not;
                                    systemModFronts[needle+1] = SystemModificationKind.None;
                                    systemModRears[needle+1] = SystemModificationKind.None;
                                    actionZIndex[needle+1] = index;
                                    jacquardKeys[needle+1] = JKey16.SpecialDontInsertFadeOutJacquardKey;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The row's layer and RasterFormMode are different types, so they are
                        // compared by their names; a row of the other layer, or one whose layer
                        // name matches no raster mode, is left unchanged by this fill.
                        var kwLayer = form.GetRowKwLayer(action.rowIndex);
                        if (kwLayer.ToString() == dataReferences.RasterFormMode.ToString())
                        {

                            // Only L1 and L0 rows are handled, and any other layer value falls
                            // through without writing. Unlike the non-KW fills, no jacquard key is
                            // set in this branch.
                            if (kwLayer == KwLayer.L1)
                            {
                                for (int needle = action.startNeedle; needle <= action.endNeedle; needle++)
                                {
                                    if (fronts[needle] != NeedleActionId.Undefined && actionZIndex[needle] < index)
                                    {
                                        // On an L1 row, needles whose column is not in L1 get Not
                                        // on the front (the rear action is another version's). Needles in L1 columns get the configured
                                        // action with front and rear swapped.
                                        if (form.GetColumnKwLayer(needle) != KwLayer.L1)
                                        {
                                            fronts[needle] = NeedleActionId.Not;
                                            // other version: rears[needle] = NeedleActionId.U;
                                            systemModFronts[needle] = SystemModificationKind.None;
                                            systemModRears[needle] = SystemModificationKind.None;
                                            actionZIndex[needle] = index;
                                        }
                                        else
                                        {
                                            fronts[needle] = nap.Rear;
                                            rears[needle] = nap.Front;
                                            systemModFronts[needle] = SystemModificationKind.None;
                                            systemModRears[needle] = SystemModificationKind.None;
                                            actionZIndex[needle] = index;
                                        }

                                    }
                                }
                            }
                            else if (kwLayer == KwLayer.L0)
                            {
                                for (int needle = action.startNeedle; needle <= action.endNeedle; needle++)
                                {
                                    if (fronts[needle] != NeedleActionId.Undefined && actionZIndex[needle] < index)
                                    {
                                        // On an L0 row, needles outside L0 columns get Not on the
                                        // rear (the front action is another version's). L0 columns take the configured action
                                        // unswapped.
                                        if (form.GetColumnKwLayer(needle) != KwLayer.L0)
                                        {
                                            // other version: fronts[needle] = NeedleActionId.U;
                                            rears[needle] = NeedleActionId.Not;
                                            // Here only the rear changes; the front keeps its
                                            // previous action while system modifications are
                                            // cleared and the z-index raised.
                                            systemModFronts[needle] = SystemModificationKind.None;
                                            systemModRears[needle] = SystemModificationKind.None;
                                            actionZIndex[needle] = index;
                                        }
                                        else
                                        {
                                            fronts[needle] = nap.Front;
                                            rears[needle] = nap.Rear;
                                            systemModFronts[needle] = SystemModificationKind.None;
                                            systemModRears[needle] = SystemModificationKind.None;
                                            actionZIndex[needle] = index;
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A null module adds a missing-element message and execution continues with
                    // the pattern-element fill and the control data. The module errors below
                    // instead add a message and return, which also skips those later steps.
                    var module = dataReferences.CurrentKeAndNaTable.GetModule(item.FillElement);
                    if (module != null)
                    {
                        // A module without a region host is not placed; the message records the
                        // knitting range description and the target position at startNeedle.
                        if (module.ModuleRegionHost==null)
                        {
                            var elementPosition = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(action.startNeedle, action.rowIndex);
                            var elementDescription = dataReferences.CurrentSingleShape.ShapeCollection.Grading.TableKnittingRange[item.KnittingRangeTypeKey].Description;
                            dataReferences.ErrorMessages.Add(new RAZ_KnittingElementorNeedleActionMissingRangeMessage(elementDescription, elementPosition));
                            return;
                        }
                        // A module whose metadata version is 0 or negative is rejected, with its
                        // name included in the message.
                        if (module.Module.MetaData.ValidOfVersion <= 0)
                        {
                            var elementPosition = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(action.startNeedle, action.rowIndex);
                            var elementDescription = dataReferences.CurrentSingleShape.ShapeCollection.Grading.TableKnittingRange[item.KnittingRangeTypeKey].Description??string.Empty;
                            dataReferences.ErrorMessages.Add(new RAZ_InvalidKnittingElementRangeMessage(elementDescription, module.Module.MetaData.Name, elementPosition));
                            return;
                        }

                        if (!dataReferences.IsKW)
                        {
                            // The regionized variant is chosen by the fill element and the 1x1
                            // technic flag; the third argument is passed as false and the out
                            // value is discarded. No matching variant is reported with the same
                            // message as a missing region host.
                            var regionizedModuleByRule = module.GetRegionizedModuleDataByRule(item.FillElement, this.dataReferences.Is1x1Technic, false, out _);
                            if (regionizedModuleByRule == null)
                            {
                                var elementPosition = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(action.startNeedle, action.rowIndex);
                                var elementDescription = dataReferences.CurrentSingleShape.ShapeCollection.Grading.TableKnittingRange[item.KnittingRangeTypeKey].Description;
                                dataReferences.ErrorMessages.Add(new RAZ_KnittingElementorNeedleActionMissingRangeMessage(elementDescription, elementPosition));
                                return;
                            }
                            // With localized keys on, a fill element given as an id is replaced by
                            // the resolved variant's key, so the item then names the concrete
                            // variant that was drawn.
                            if (this.dataReferences.IsLocalizeKnittingElementKeys)
                            {
                                if (item.FillElement.IsId)
                                {
                                    item.FillElement = regionizedModuleByRule.Key;
                                }
                            }

                            // The module row is chosen by the shared elementRowIndex, which must
                            // be below the variant's row count; after drawing it advances and
                            // wraps, so with a 3-row module successive calls use rows 0, 1, 2, 0
                            // and so on.
                            var keyRows = regionizedModuleByRule.StateData.DesignRows.ToArray();
                            var row = keyRows[elementRowIndex];

                            // The column anchor is set from the action that finds it at -1 and
                            // kept by later actions, so module columns line up across rows even
                            // when ranges start at different needles.
                            if (elementColumnIndex == -1)
                                elementColumnIndex = action.startNeedle;
                            // The offset is the distance from the anchor to startNeedle modulo the
                            // module width. C# % keeps the dividend's sign, so a start left of the
                            // anchor needs the second formula: width 4, anchor 10, start 7 gives
                            // -3, then 4 - (3 % 4) = 1; start 13 gives 3 % 4 = 3 directly. A start
                            // an exact multiple of the width away gives 0 and skips the
                            // correction.
                            int needle = (action.startNeedle - (elementColumnIndex)) % regionizedModuleByRule.StateData.NrOfNeedles;
                            if (needle < 0)
                                needle = regionizedModuleByRule.StateData.NrOfNeedles - (elementColumnIndex - action.startNeedle) % regionizedModuleByRule.StateData.NrOfNeedles;
                            // The chosen row, its index, the starting column offset, the target
                            // row and range and the layer index are handed to DrawModuleRowInForm,
                            // which performs the writes for this branch.
                            ModuleInsertInForm.DrawModuleRowInForm(row, regionizedModuleByRule.Key, elementRowIndex, needle,
                                form, action.rowIndex, action.startNeedle, action.endNeedle, index);

                            elementRowIndex++;
                            if (elementRowIndex >= keyRows.Length)
                            {
                                elementRowIndex = 0;
                            }
                        }
                        else
                        {
                            // In KW mode the variant is chosen by the raster form mode instead of
                            // the fill element and technic, and the writes are done inline below
                            // rather than by DrawModuleRowInForm.
                            var regionizedModuleByRule = module.GetRegionizedKwModuleDataByRule(dataReferences.RasterFormMode, false, out _);
                            if (regionizedModuleByRule == null)
                            {
                                var elementPosition = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(action.startNeedle, action.rowIndex);
                                var elementDescription = dataReferences.CurrentSingleShape.ShapeCollection.Grading.TableKnittingRange[item.KnittingRangeTypeKey].Description ?? string.Empty;
                                dataReferences.ErrorMessages.Add(new RAZ_KnittingElementorNeedleActionMissingRangeMessage(elementDescription, elementPosition));
                                return;
                            }
                            if (this.dataReferences.IsLocalizeKnittingElementKeys)
                            {
                                if (item.FillElement.IsId)
                                {
                                    item.FillElement = regionizedModuleByRule.Key; 
                                }
                            }

                            // Target arrays for symbols, module key references and offsets,
                            // colours and stitch lengths are fetched for the row, together with
                            // the z-index arrays that guard them.
                            var zIndexArray = form.NeedleActionZIndex(action.rowIndex);
                            SymbolId[] sourceSymbols = form.NeedleSymbolId(action.rowIndex);
                            KeKey16[] sourceKeys = form.NeedleKeKey(action.rowIndex);
                            ushort[] sourceOffsetsX = form.NeedleKeOffsetX(action.rowIndex);
                            ushort[] sourceOffsetsY = form.NeedleKeOffsetY(action.rowIndex);

                            var colorIndexZIndexSource = form.ColorZIndex(action.rowIndex);
                            Key16[] colorFrontsSource = form.ColorIndexFront(action.rowIndex);
                            Key16[] colorRearsSource = form.ColorIndexRear(action.rowIndex);

                            var stitchIndexFrontZIndexSource = form.StitchLengthFrontZIndex(action.rowIndex);
                            var stitchIndexRearZIndexSource = form.StitchLengthRearZIndex(action.rowIndex);
                            Key16[] stitchLengthIndexFrontSource = form.StitchLengthIndexFront(action.rowIndex);
                            Key16[] stitchLengthIndexRearSource = form.StitchLengthIndexRear(action.rowIndex);

                            var colSource = regionizedModuleByRule.StateData.NrOfNeedles;
                            var keyRows = regionizedModuleByRule.StateData.DesignRows.ToArray();
                            // Here the row is taken and elementRowIndex advanced before the row
                            // data is read; the wrap rule is the same as in the non-KW branch.
                            var rowSource = keyRows[elementRowIndex];
                            elementRowIndex++;
                            if (elementRowIndex >= keyRows.Length)
                            {
                                elementRowIndex = 0;
                            }

                            // Per-needle buffers of the chosen module row. Colour and stitch
                            // length buffers are used only when the row does not report that kind
                            // as default, while the symbol and system modification buffers are
                            // read for every needle that passes its test.
                            rowSource.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out var symbolsSource);
                            rowSource.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var ciFrontsSource);
                            rowSource.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out var ciRearsSource);
                            rowSource.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).TryGetInternalBuffer(out var stitchLengthFrontsSource);
                            rowSource.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).TryGetInternalBuffer(out var stitchLengthRearsSource);
                            rowSource.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).TryGetInternalBuffer(out var sysModFrontsSource);
                            rowSource.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).TryGetInternalBuffer(out var sysModRearsSource);

                            var sourceModuleKey = regionizedModuleByRule.Key;
                            // The wrapped row index is narrowed to ushort to fit the Y offset
                            // array.
                            var rowElementIndex = (ushort)elementRowIndex;

                            // Same anchor and offset rule as the non-KW branch, using the module
                            // width colSource.
                            if (elementColumnIndex == -1) 
                                elementColumnIndex = action.startNeedle;
                            int needle = (action.startNeedle - (elementColumnIndex)) % colSource;
                            if (needle < 0)
                                needle = colSource - (elementColumnIndex - action.startNeedle) % colSource;
                            // Each target needle consumes one source column and the offset returns
                            // to 0 on reaching the width, so the module repeats across the range:
                            // width 4, offset 2, six needles read columns 2, 3, 0, 1, 2, 3.
                            for (int k = action.startNeedle; k <= action.endNeedle; k++)
                            {
                                if (needle >= colSource)
                                    needle = 0;
                                // Needle data uses <=, so an equal layer overwrites. The needle
                                // actions become Not and the cell records the symbol, the module
                                // key and the source column and row as X and Y offsets, with
                                // system modifications copied from the module.
                                if (zIndexArray[k] <= index)
                                {
                                    {
                                        sourceSymbols[k] = symbolsSource[needle];
                                        fronts[k] = NeedleActionId.Not;
                                        rears[k] = NeedleActionId.Not;
                                        systemModFronts[k] = sysModFrontsSource[needle];
                                        systemModRears[k] = sysModRearsSource[needle];
                                        zIndexArray[k] = index;
                                        sourceKeys[k] = sourceModuleKey;
                                        sourceOffsetsX[k] = (ushort)needle;
                                        sourceOffsetsY[k] = rowElementIndex;
                                        zIndexArray[k] = index;
                                    }
                                }

                                // Colour uses a strict < and writes each side only when its source
                                // key is above 0; the shared colour z-index is raised if either
                                // side was written, so a later module fill at the same layer
                                // cannot add the other side.
                                if (colorIndexZIndexSource[k] < index)
                                {
                                    if (!rowSource.IsDefault(NeedleDataKind.ColorIndexFront) && ciFrontsSource[needle].Key > 0)
                                    {
                                        colorFrontsSource[k] = ciFrontsSource[needle];
                                        colorIndexZIndexSource[k] = index;
                                    }

                                    if (!rowSource.IsDefault(NeedleDataKind.ColorIndexRear) && ciRearsSource[needle].Key > 0)
                                    {
                                        colorRearsSource[k] = ciRearsSource[needle];
                                        colorIndexZIndexSource[k] = index;
                                    }
                                }

                                // Stitch lengths use <= and copy only non-zero source keys, front
                                // and rear each under its own z-index.
                                if (!rowSource.IsDefault(NeedleDataKind.StitchLengthIndexFront) && stitchIndexFrontZIndexSource[k] <= index)
                                {
                                    if(stitchLengthFrontsSource[needle].Key != 0)
                                    {
                                        stitchLengthIndexFrontSource[k] = stitchLengthFrontsSource[needle];
                                        stitchIndexFrontZIndexSource[k] = index;
                                    }
                                }

                                if (!rowSource.IsDefault(NeedleDataKind.StitchLengthIndexRear) && stitchIndexRearZIndexSource[k] <= index)
                                {
                                    if (stitchLengthRearsSource[needle].Key != 0)
                                    {
                                        stitchLengthIndexRearSource[k] = stitchLengthRearsSource[needle];
                                        stitchIndexRearZIndexSource[k] = index;
                                    }
                                }

                                // The source column advances with the target needle; the wrap is
                                // applied at the top of the next iteration.
                                needle++;
                            }
                        }
                    }
                    else
                    {
                        // Reached when no module exists for the fill element; the message holds
                        // the fill element id and the position at startNeedle, and the method goes
                        // on.
                        var elementPosition = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(action.startNeedle, action.rowIndex);
                        dataReferences.ErrorMessages.Add(new RAZ_KeMissingMessage(item.FillElement.Id, elementPosition));
                    }
                }
            }

            // The pattern-element fill runs after the fill element, so where its z-index tests
            // pass it overwrites what the needle-action or module fill wrote for this range.
            if (!item.FillPatternElement.IsEmpty)
            {
                // A null lookup result is reported as a missing pattern element in the final else
                // branch, without stopping the method.
                FormPatternElement pe = dataReferences.CurrentKeAndNaTable.GetPatternElement(item.FillPatternElement);
                if (pe != null)
                {
                    // As for modules, an id reference is replaced by the found pattern element's
                    // key when localized keys are on.
                    if (this.dataReferences.IsLocalizeKnittingElementKeys)
                    {
                        if (item.FillPatternElement.IsId)
                        {
                            item.FillPatternElement = pe.PatternElement.Key;
                        }
                    }

                    if (!this.dataReferences.IsKW)
                    {
                        int[] actionZIndex = form.NeedleActionZIndex(action.rowIndex);
                        SymbolId[] symbols = form.NeedleSymbolId(action.rowIndex);
                        KeKey16[] keys = form.NeedleKeKey(action.rowIndex);
                        ushort[] offsetsX = form.NeedleKeOffsetX(action.rowIndex);
                        ushort[] offsetsY = form.NeedleKeOffsetY(action.rowIndex);
                        Key16[] colorFronts = form.ColorIndexFront(action.rowIndex);
                        Key16[] colorRears = form.ColorIndexRear(action.rowIndex);
                        int[] colorIndexZIndex = form.ColorZIndex(action.rowIndex);
                        var stitchIndexFrontZIndex = form.StitchLengthFrontZIndex(action.rowIndex);
                        var stitchIndexRearZIndex = form.StitchLengthRearZIndex(action.rowIndex);
                        Key16[] stitchLengthIndexFronts = form.StitchLengthIndexFront(action.rowIndex);
                        Key16[] stitchLengthIndexRears = form.StitchLengthIndexRear(action.rowIndex);
                        JKey16[] jacquardKeyArray = form.JacquardKey(action.rowIndex);

                        // The source row is chosen by elementRowIndex, which advances and wraps at
                        // the element's row count, so successive calls step through the element's
                        // rows in turn.
                        int col = pe.PatternElement.StateData.NrOfNeedles;
                        var rowSource = pe.PatternElement.StateData.GetRowByIndex(elementRowIndex);
                        elementRowIndex++;
                        if (elementRowIndex >= pe.PatternElement.StateData.NrOfRows)
                        {
                            elementRowIndex = 0;
                        }

                        // Every per-needle layer of the source row is taken as a buffer; the
                        // transparency buffer then decides per needle whether the element's cell
                        // is copied, cleared into the target, or skipped.
                        rowSource.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out var symbolsSource);
                        rowSource.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var actionFrontsSource);
                        rowSource.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var actionRearsSource);
                        rowSource.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var ciFrontsSource);
                        rowSource.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out var ciRearsSource);
                        rowSource.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).TryGetInternalBuffer(out var sysModFrontsSource);
                        rowSource.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).TryGetInternalBuffer(out var sysModRearsSource);
                        rowSource.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out var keysSource);
                        rowSource.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out var offsetsXSource);
                        rowSource.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out var offsetsYSource);
                        rowSource.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).TryGetInternalBuffer(out var stitchLengthFrontsSource);
                        rowSource.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).TryGetInternalBuffer(out var stitchLengthRearsSource);
                        rowSource.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).TryGetInternalBuffer(out var jKeysSource);
                        rowSource.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out var transparency);

                        // Anchor and offset as for modules: with width 6, anchor 2 and start 11,
                        // (11 - 2) % 6 = 3; with start 0, -2 % 6 = -2, so the offset becomes 6 - 2
                        // = 4.
                        if (elementColumnIndex == -1) 
                            elementColumnIndex = action.startNeedle;
                        int needle = (action.startNeedle - (elementColumnIndex)) % col;
                        if (needle < 0)
                            needle = col - (elementColumnIndex - action.startNeedle) % col;
                        for (int k = action.startNeedle; k <= action.endNeedle; k++)
                        {
                            // Testing == is enough because the offset always starts between 0 and
                            // col - 1 and grows by one per iteration.
                            if (needle == col)
                            {
                                needle = 0;
                            }

                            // InsideForm cells copy the element. Transparent cells clear the target.
                            // Cells with any other transparency value leave the form unchanged.
                            if (transparency[needle] == NeedleTransparency.InsideForm)
                            {
                                // Needle data uses <=, so this element replaces cells at its own
                                // layer, including ones that earlier fills of this call just wrote
                                // at the same index.
                                if (actionZIndex[k] <= index)
                                {
                                    symbols[k] = symbolsSource[needle];
                                    fronts[k] = actionFrontsSource[needle];
                                    rears[k] = actionRearsSource[needle];
                                    systemModFronts[k] = sysModFrontsSource[needle];
                                    systemModRears[k] = sysModRearsSource[needle];
                                    actionZIndex[k] = index;
                                    keys[k] = keysSource[needle];
                                    offsetsX[k] = offsetsXSource[needle];
                                    offsetsY[k] = offsetsYSource[needle];
                                    // With the true operands the whole condition reduces to
                                    // jKeysSource[needle].Key == 0: cells without a jacquard key
                                    // get the special marker and cells with one take the source
                                    // key.
                                    if (jKeysSource[needle].Key == 0 && (true /* other version: actionFrontsSource[needle] != NeedleActionId.Needle */ || true /* other version: actionRearsSource[needle] != NeedleActionId.Needle */
                                        || keysSource[needle].Key != 0)) 
                                        // insert fadeout jacquardKey only on Needle and Empty KeKey (not on PartialNeedle and KeKey)
                                    {
                                        jacquardKeyArray[k] = JKey16.SpecialDontInsertFadeOutJacquardKey;
                                    }
                                    else
                                    {
                                        jacquardKeyArray[k] = jKeysSource[needle];
                                    }
                                    actionZIndex[k] = index; 
                                }
                                // Colour uses <= here; front and rear share one z-index and each
                                // side is copied only when its source key is non-zero, so an empty
                                // source side keeps the target's colour.
                                if (colorIndexZIndex[k] <= index)
                                {
                                    if (ciFrontsSource[needle].Key != 0)
                                    {
                                        colorFronts[k] = ciFrontsSource[needle];
                                        colorIndexZIndex[k] = index;
                                    }
                                    if (ciRearsSource[needle].Key != 0)
                                    {
                                        colorRears[k] = ciRearsSource[needle];
                                        colorIndexZIndex[k] = index;
                                    }
                                }
                                // Stitch lengths follow the same rule, front and rear each under
                                // its own z-index.
                                if (stitchIndexFrontZIndex[k] <= index && stitchLengthFrontsSource[needle].Key != 0)
                                {
                                    stitchLengthIndexFronts[k] = stitchLengthFrontsSource[needle];
                                    stitchIndexFrontZIndex[k] = index;
                                }
                                if (stitchIndexRearZIndex[k] <= index && stitchLengthRearsSource[needle].Key != 0)
                                {
                                    stitchLengthIndexRears[k] = stitchLengthRearsSource[needle];
                                    stitchIndexRearZIndex[k] = index;
                                }

                            }
                            else if (transparency[needle] == NeedleTransparency.Transparent)
                            {
                                // Transparent cells clear all needle data at or below the layer:
                                // empty symbol, Undefined actions, no modification, empty keys and
                                // both offsets set to 0xffff. A cleared Undefined front is then
                                // skipped by later colour and needle-action fills on that row.
                                if (actionZIndex[k] <= index)
                                {
                                    symbols[k] = SymbolId.Empty;
                                    fronts[k] = NeedleActionId.Undefined;
                                    rears[k] = NeedleActionId.Undefined;
                                    systemModFronts[k] = SystemModificationKind.None;
                                    systemModRears[k] = SystemModificationKind.None;
                                    actionZIndex[k] = index;
                                    keys[k] = KeKey16.Empty;
                                    offsetsX[k] = 0xffff;
                                    offsetsY[k] = 0xffff;
                                    jacquardKeyArray[k] = JKey16.Empty;
                                    actionZIndex[k] = index;
                                }
                                // Colour and stitch lengths are cleared regardless of the source
                                // values, each under its own z-index test.
                                if (colorIndexZIndex[k] <= index)
                                {
                                    colorFronts[k] = Key16.Empty;
                                    colorRears[k] = Key16.Empty;
                                    colorIndexZIndex[k] = index;
                                }
                                if (stitchIndexFrontZIndex[k] <= index)
                                {
                                    stitchLengthIndexFronts[k] = Key16.Empty;
                                    stitchIndexFrontZIndex[k] = index;
                                }
                                if (stitchIndexRearZIndex[k] <= index)
                                {
                                    stitchLengthIndexRears[k] = Key16.Empty;
                                    stitchIndexRearZIndex[k] = index;
                                }
                            }
                            // Cells with any other transparency value still advance the source
                            // column.
                            needle++;
                        }
                    }

                    //KW
                    else
                    {
                        // KW mode reads from a copy of the pattern element filtered by layer: L0
                        // for raster mode L0, L1 for every other mode. The copy is made before the
                        // row's layer is checked.
                        var form1 = DependencyInjectionFactory.GetInstance<IKwFoldSleeve>().GetCopyOfPatternElement(pe.PatternElement,
                            dataReferences.RasterFormMode == RasterFormMode.L0 ? KwLayerFilterType.L0 : KwLayerFilterType.L1);
                        var kwLayer = form.GetRowKwLayer(action.rowIndex);
                        // Rows whose layer name differs from the raster mode are left unchanged,
                        // although the filtered copy has already been built.
                        if (kwLayer.ToString() == dataReferences.RasterFormMode.ToString())
                        {

                            int[] actionZIndex = form.NeedleActionZIndex(action.rowIndex);
                            SymbolId[] symbols = form.NeedleSymbolId(action.rowIndex);
                            KeKey16[] keys = form.NeedleKeKey(action.rowIndex);
                            ushort[] offsetsX = form.NeedleKeOffsetX(action.rowIndex);
                            ushort[] offsetsY = form.NeedleKeOffsetY(action.rowIndex);
                            Key16[] colorFronts = form.ColorIndexFront(action.rowIndex);
                            Key16[] colorRears = form.ColorIndexRear(action.rowIndex);
                            int[] colorIndexZIndex = form.ColorZIndex(action.rowIndex);
                            Key16[] stitchLengthIndexFronts = form.StitchLengthIndexFront(action.rowIndex);
                            int[] stitchIndexFrontZIndex = form.StitchLengthFrontZIndex(action.rowIndex);
                            Key16[] stitchLengthIndexRears = form.StitchLengthIndexRear(action.rowIndex);
                            int[] stitchIndexRearZIndex = form.StitchLengthRearZIndex(action.rowIndex);
                            JKey16[] jacquardKeyArray = form.JacquardKey(action.rowIndex);



                            // Width and source row come from the filtered copy rather than from
                            // the element itself.
                            int col = form1.StateData.NrOfNeedles;
                            var rowSource =
                                form1.StateData.GetRowByIndex(elementRowIndex);
                            elementRowIndex++;
                            if (elementRowIndex >= pe.PatternElement.StateData.NrOfRows)
                            {
                                elementRowIndex = 0;
                            }

                            rowSource.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out var symbolsSource);
                            rowSource.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var actionFrontsSource);
                            rowSource.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var actionRearsSource);
                            rowSource.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var ciFrontsSource);
                            rowSource.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out var ciRearsSource);
                            rowSource.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).TryGetInternalBuffer(out var sysModFrontsSource);
                            rowSource.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).TryGetInternalBuffer(out var sysModRearsSource);
                            rowSource.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out var keysSource);
                            rowSource.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out var offsetsXSource);
                            rowSource.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out var offsetsYSource);
                            rowSource.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).TryGetInternalBuffer(out var stitchLengthFrontsSource);
                            rowSource.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).TryGetInternalBuffer(out var stitchLengthRearsSource);
                            rowSource.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).TryGetInternalBuffer(out var jKeysSource);
                            rowSource.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out var transparency);

                            if (elementColumnIndex == -1) 
                                elementColumnIndex = action.startNeedle;
                            int needle = (action.startNeedle - (elementColumnIndex)) % col;
                            if (needle < 0)
                                needle = col - (elementColumnIndex - action.startNeedle) % col;
                            // The starting offset moves right until it reaches a column of the
                            // copy whose KW layer name matches the raster mode; with offset 0 and
                            // column 0 in the other layer, reading starts at column 1 if that one
                            // matches.
                            while (form1.StateData.GetColumnByIndex(needle).GetOrDefault<IControlDataColumnKwLayer>(
                                ControlDataKind.KwLayer).KnittingLayer.ToString() != dataReferences.RasterFormMode.ToString())
                            {
                                needle++;
                            }
                            for (int k = action.startNeedle; k <= action.endNeedle; k++)
                            {
                                // On wrap the offset restarts at 0 and again moves to the first
                                // matching column; between wraps each following column is used in
                                // turn, whatever its layer.
                                if (needle == col)
                                {
                                    needle = 0;
                                    while (form1.StateData.GetColumnByIndex(needle).GetOrDefault<IControlDataColumnKwLayer>(
                                        ControlDataKind.KwLayer).KnittingLayer.ToString() != dataReferences.RasterFormMode.ToString())
                                    {
                                        needle++;
                                    }
                                }

                                if (transparency[needle] == NeedleTransparency.InsideForm)
                                {
                                    if (actionZIndex[k] <= index)
                                    {
                                        symbols[k] = symbolsSource[needle];
                                        fronts[k] = actionFrontsSource[needle];
                                        rears[k] = actionRearsSource[needle];
                                        systemModFronts[k] = sysModFrontsSource[needle];
                                        systemModRears[k] = sysModRearsSource[needle];
                                        actionZIndex[k] = index;
                                        keys[k] = keysSource[needle];
                                        offsetsX[k] = offsetsXSource[needle];
                                        offsetsY[k] = offsetsYSource[needle];
                                        // In KW mode the source jacquard key is copied as is, with
                                        // no special marker for empty keys.
                                        jacquardKeyArray[k] = jKeysSource[needle];
                                        actionZIndex[k] = index;
                                    }
                                    if (colorIndexZIndex[k] <= index)
                                    {
                                        if (ciFrontsSource[needle].Key != 0)
                                        {
                                            colorFronts[k] = ciFrontsSource[needle];
                                            colorIndexZIndex[k] = index;
                                        }
                                        if (ciRearsSource[needle].Key != 0)
                                        {
                                            colorRears[k] = ciRearsSource[needle];
                                            colorIndexZIndex[k] = index;
                                        }
                                    }
                                    if (stitchIndexFrontZIndex[k] <= index && stitchLengthFrontsSource[needle].Key != 0)
                                    {
                                        stitchLengthIndexFronts[k] = stitchLengthFrontsSource[needle];
                                        stitchIndexFrontZIndex[k] = index;
                                    }
                                    if (stitchIndexRearZIndex[k] <= index && stitchLengthRearsSource[needle].Key != 0)
                                    {
                                        stitchLengthIndexRears[k] = stitchLengthRearsSource[needle];
                                        stitchIndexRearZIndex[k] = index;
                                    }

                                }
                                else if (transparency[needle] == NeedleTransparency.Transparent)
                                {
                                    // Transparent cells are cleared in the same way as in the
                                    // non-KW branch.
                                    if (actionZIndex[k] <= index)
                                    {
                                        symbols[k] = SymbolId.Empty;
                                        fronts[k] = NeedleActionId.Undefined;
                                        rears[k] = NeedleActionId.Undefined;
                                        systemModFronts[k] = SystemModificationKind.None;
                                        systemModRears[k] = SystemModificationKind.None;
                                        actionZIndex[k] = index;
                                        keys[k] = KeKey16.Empty;
                                        offsetsX[k] = 0xffff;
                                        offsetsY[k] = 0xffff;
                                        jacquardKeyArray[k] = JKey16.Empty;
                                        actionZIndex[k] = index;
                                    }
                                    if (colorIndexZIndex[k] <= index)
                                    {
                                        colorFronts[k] = Key16.Empty;
                                        colorRears[k] = Key16.Empty;
                                        colorIndexZIndex[k] = index;
                                    }
                                    if (stitchIndexFrontZIndex[k] <= index)
                                    {
                                        stitchLengthIndexFronts[k] = Key16.Empty;
                                        stitchIndexFrontZIndex[k] = index;
                                    }
                                    if (stitchIndexRearZIndex[k] <= index)
                                    {
                                        stitchLengthIndexRears[k] = Key16.Empty;
                                        stitchIndexRearZIndex[k] = index;
                                    }
                                }
                                // The source column advances for every target needle, whatever its
                                // transparency.
                                needle++;
                            }
                        }
                    }
                }
                else
                {
                    // Reached when the pattern element is not found; a null range description
                    // becomes an empty string and processing continues with the control data.
                    var position = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(action.startNeedle, action.rowIndex);
                    var elementDescription = dataReferences.CurrentSingleShape.ShapeCollection.Grading.TableKnittingRange[item.KnittingRangeTypeKey].Description ?? string.Empty;
                    dataReferences.ErrorMessages.Add(new RAZ_PatternElementNotFoundRangeMessage(elementDescription, position));
                }
            }

            // Control data values are applied last, also when the fill element or pattern element
            // was missing, but not after a module error returned early. Each value is set via
            // PhxClone on the row of CurrentTargetPatternElement at action.rowIndex.
            foreach (var control1 in item.ControlDataValues)
            {
                dataReferences.CurrentTargetPatternElement.StateData.GetRowByIndex(action.rowIndex).Set(control1.Kind, control1.PhxClone());
                // A second stitch length on the front marks every needle of the range as Valid (it uses the row's second length).
                // Needles outside the range keep their value.
                if (control1.Kind == ControlDataKind.StitchLengthSecondFront)
                {
                    // The per-needle flags are written into the form's row array, not into the
                    // target pattern element's row that received the control value.
                    var stitchLengthSecondFrontArray = form.StitchLengthSecondFront(action.rowIndex);
                    for (int tempStitchIndex = action.startNeedle; tempStitchIndex <= action.endNeedle; tempStitchIndex++)
                    {
                        stitchLengthSecondFrontArray[tempStitchIndex] = StitchLengthSecondKind.Valid;
                    }
                }
                // The same applies to the rear: only needles inside the range are set to Valid.
                if (control1.Kind == ControlDataKind.StitchLengthSecondRear)
                {
                    var stitchLengthSecondRearArray = form.StitchLengthSecondRear(action.rowIndex);
                    for (int tempStitchIndex = action.startNeedle; tempStitchIndex <= action.endNeedle; tempStitchIndex++)
                    {
                        stitchLengthSecondRearArray[tempStitchIndex] = StitchLengthSecondKind.Valid;
                    }
                }
            }
        }
    }
}
