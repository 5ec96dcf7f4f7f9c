/*
 * Turns a narrowing or multi-step narrowing shape line into form data and writes it into one row
 * of the raster form. EvaluateNarrowing resolves the filling knitting element, narrowing look,
 * overlap width, stepping direction and width. It takes each setting first from the line itself,
 * then from its main line, then from the grading defaults. It reports each problem by adding a
 * message to dataReferences.ErrorMessages and returning early. ApplyNarrowing takes a tuple of the
 * same shape, moves the start column by the narrowing width, adjusts it to the needed KW layer,
 * and writes key, flags and line key into that row's form arrays.
 */
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Business;
using Phx.Components.Business.Messages;
using Phx.Components.Technic;

namespace Phx.Components.Business;

internal partial class FormShapeElement
{
    /// <summary>
    /// Evaluate form data of a narrowing in a shape line
    /// </summary>
    /// <param name="lineKey">Key of shape line</param>
    /// <param name="statePosition">Index of narrowing structure element</param>
    /// <param name="stepSize">Size of multiple of narrowing structure element, 1 a single element, greater than a multiple position</param>
    /// <returns>intrinsic key of the narrowing structure element, direction of narrowing, width of narrowing</returns>
    private (KeKey16 key, bool multipleNarrowing, ushort width, FormFlags formFlags) EvaluateNarrowing(
        ushort lineKey, Position<int> statePosition, int stepSize, bool toRight, ref NarrowingPositionsStruct context)
    {
        (KeKey16 key, bool multipleNarrowing, ushort width, FormFlags formFlags) value = default;

        // Each early return below hands back the default tuple. A caller therefore sees default
        // key, width and flags whenever the line cannot be resolved or checked.
        var lineEle = GetLine(lineKey);
        if (lineEle is null)
        {
            dataReferences.ErrorMessages.Add(new RAZ_ReferencedForeignLineMessage((System.Collections.Generic.IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>)null));
            return value;
        }

        ITableItemRefShapeLine tableLine = lineEle.ShapeLine;

        // The main line supplies the middle level of every lookup below, between the line's own
        // value and the grading defaults. Without it that order cannot be kept, so the method
        // stops here.
        var mainLine = dataReferences.CurrentRasterizeSingleShape.TableShapeLine.GetMainLine(tableLine);
        if (mainLine is null)
        {
            dataReferences.ErrorMessages.Add(new RAZ_ReferencedForeignLineMessage((System.Collections.Generic.IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>)null));
            return value;
        }

        // The grading defaults are the last fallback for each setting. They are also a write
        // target when element keys are localized and neither line supplied the element.
        var defaultValues = dataReferences.CurrentSingleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues;

        // Only the two narrowing function types produce data. Any other type returns the default
        // tuple without adding an error message.
        if (tableLine.ShapeLineFunctionType != ShapeLineFunctionType.Narrowing &&
            tableLine.ShapeLineFunctionType != ShapeLineFunctionType.MultiStepNarrowing)
        {
            return value;
        }

        // The function type alone picks the branch. The multi-step branch reads element, look and
        // overlap from MultiStepNarrowing, while the plain branch reads them from Narrowing.
        value.multipleNarrowing = tableLine.ShapeLineFunctionType == ShapeLineFunctionType.MultiStepNarrowing;
        if (value.multipleNarrowing)
        {
            IMultiStepNarrowingRef? tableMultiNarrowing = null;
            UnionKeKeyOrId unionIid;
            // A filling element set on the line wins, then one on the main line, then the default.
            // A stored key of 65535 counts as unset here: a line holding key 65535 while its main
            // line holds key 12 resolves to the main line's element. tableMultiNarrowing remembers
            // which entry supplied the element.
            if (tableLine.MultiStepNarrowing.FillingUnionKeyOrId is not null
                && tableLine.MultiStepNarrowing.FillingUnionKeyOrId.Value.Key.Key != 65535)
            {
                unionIid = tableLine.MultiStepNarrowing.FillingUnionKeyOrId.Value;
                tableMultiNarrowing = tableLine.MultiStepNarrowing;
            }
            else if (mainLine.MultiStepNarrowing.FillingUnionKeyOrId is not null
                     && mainLine.MultiStepNarrowing.FillingUnionKeyOrId.Value.Key.Key != 65535)
            {
                unionIid = mainLine.MultiStepNarrowing.FillingUnionKeyOrId.Value;
                tableMultiNarrowing = mainLine.MultiStepNarrowing;
            }
            else
            {
                // On the default path tableMultiNarrowing stays null, so a localized key is later
                // written into the grading defaults instead of a line.
                unionIid = defaultValues.MultiStepNarrowingFillingUnionKeyOrId;
            }

            // An empty identifier skips every element check and leaves value.key at its default.
            // Look, overlap and width are still filled in below.
            if (!unionIid.IsEmpty)
            {
                // Each failed check below adds one message tied to statePosition and returns the
                // tuple with the multiple flag set but every other field still default.
                var module = dataReferences.CurrentKeAndNaTable.GetModule(unionIid);
                if (module is null)
                {
                    // GetPositionIdsAtIndex takes the element index as X then Y and turns it into
                    // the position ids that the message carries.
                    var positionIds = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(statePosition.X, statePosition.Y);
                    dataReferences.ErrorMessages.Add(new RAZ_NarrowingKnittingElementNotFoundMessage(positionIds));
                    return value;
                }

                // A multi-step line accepts only a valid multi narrowing module. A plain narrowing
                // module is rejected here, although the plain branch accepts both kinds.
                if (!module.IsValid || module.Module.ModuleType != ModuleTypes.MultiNarrowingFormModule)
                {
                    var positionIds = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(statePosition.X, statePosition.Y);
                    dataReferences.ErrorMessages.Add(new RAZ_MultiNarrowingWrongTypeOfKnittingElementMessage(module.Module.MetaData.Name, positionIds));
                    return value;
                }

                // The fabric type must fit the raster mode. L0 rejects Kw modules, and every other
                // mode rejects FullyFashion modules.
                if ((dataReferences.RasterFormMode == RasterFormMode.L0 && module.Module.MetaData.FabricType == FabricType.Kw) ||
                    (dataReferences.RasterFormMode != RasterFormMode.L0 && module.Module.MetaData.FabricType == FabricType.FullyFashion))
                {
                    var positionIds = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(statePosition.X, statePosition.Y);
                    dataReferences.ErrorMessages.Add(new RAZ_InvalidFabricTypeAtNarrowingMessage(module.Module.MetaData.Name, positionIds));
                    return value;
                }

                ModuleRegionKind region;
                IRegionizedModuleData? moduleData;
                // In L0 the region data is chosen by rule from the identifier, the 1x1 technic and
                // whether the line is on the right half. Other modes use the module's first
                // region, and Regions.First() throws if there is none. Both paths set region so
                // the error below can name it.
                if (dataReferences.RasterFormMode == RasterFormMode.L0)
                {
                    moduleData = module.GetRegionizedModuleDataByRule(unionIid, dataReferences.Is1x1Technic, lineEle.IsRightHalf, out region);
                }
                else
                {
                    region = module.Module.StateData.Regions.First().RegionKind;
                    moduleData = module.ModuleRegionHost.GetRegionizedDesignModule(region);
                }
                if (moduleData is null)
                {
                    var positionIds = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(statePosition.X, statePosition.Y);
                    dataReferences.ErrorMessages.Add(new RAZ_MultiNarrowingWrongRegionOfKnittingElementMessage(module.Module.MetaData.Name, ShapeToForm.RegionKindToString(region), positionIds));
                    return value;
                }

                // The result key comes from the chosen region data, not from the module itself.
                value.key = moduleData.Key;

                // Save the new filling KE as a key in this case
                if (dataReferences.IsLocalizeKnittingElementKeys && unionIid.IsId)
                {
                    // The identifier is replaced by the resolved unflagged key, keeping its
                    // knitting technology and mirror kind. It is written into whichever entry
                    // supplied it: the line, the main line or the grading defaults.
                    if (tableMultiNarrowing is not null)
                    {
                        tableMultiNarrowing.FillingUnionKeyOrId = new UnionKeKeyOrId(value.key.UnFlaggedKey, unionIid.KnittingTechnology, unionIid.MirrorKind);
                    }
                    else
                    {
                        defaultValues.MultiStepNarrowingFillingUnionKeyOrId = new UnionKeKeyOrId(value.key.UnFlaggedKey, unionIid.KnittingTechnology, unionIid.MirrorKind);
                    }
                }
            }

            // Look
            if (tableLine.MultiStepNarrowing.ShapeNarrowingLook != null)
            {
                // The look follows the same order of line, main line, then default, testing only
                // for null. No 65535-style check is made, unlike for the element.
                value.formFlags = FormFlagsEncoder.SetNarrowingLook(value.formFlags, tableLine.MultiStepNarrowing.ShapeNarrowingLook.Value);
            }
            else if (mainLine.MultiStepNarrowing.ShapeNarrowingLook != null)
            {
                if (mainLine.MultiStepNarrowing.ShapeNarrowingLook != null)
                {
                    value.formFlags = FormFlagsEncoder.SetNarrowingLook(value.formFlags, mainLine.MultiStepNarrowing.ShapeNarrowingLook.Value);
                }
            }
            else
            {
                value.formFlags = FormFlagsEncoder.SetNarrowingLook(value.formFlags, defaultValues.MultiStepNarrowingShapeNarrowingLook);
            }

            // OverlapWidth
            if (tableLine.MultiStepNarrowing.ShapeOverlapWidthNarrowing is not null)
            {
                // The overlap width uses the same three-level order as the look.
                value.formFlags = FormFlagsEncoder.SetNarrowingOverlapWidth(value.formFlags, tableLine.MultiStepNarrowing.ShapeOverlapWidthNarrowing.Value);
            }
            else if (mainLine.MultiStepNarrowing.ShapeOverlapWidthNarrowing is not null)
            {
                if (mainLine.MultiStepNarrowing.ShapeOverlapWidthNarrowing is not null)
                {
                    value.formFlags = FormFlagsEncoder.SetNarrowingOverlapWidth(value.formFlags, mainLine.MultiStepNarrowing.ShapeOverlapWidthNarrowing.Value);
                }
            }
            else
            {
                value.formFlags = FormFlagsEncoder.SetNarrowingOverlapWidth(value.formFlags, defaultValues.MultiStepNarrowingShapeOverlapWidthNarrowing);
            }
            // An overlap width that resolves to 0 at any level is replaced by One. For example, no
            // line values and a default of 0 end as One, so a multi-step narrowing never keeps 0
            // here.
            if (FormFlagsEncoder.GetNarrowingOverlapWidth(value.formFlags) == 0)
            {
                value.formFlags = FormFlagsEncoder.SetNarrowingOverlapWidth(value.formFlags, ShapeOverlapWidthNarrowing.One);
            }

            // Width
            value.width = tableLine.Narrowing.Width ?? mainLine.Narrowing.Width ?? defaultValues.NarrowingWidth;
        }
        else
        {
            // automaticWidthSetting is cleared only when the resolved module is a multi narrowing
            // module. That switches the stored overlap and direction from Automatic to stepSize
            // and toRight.
            INarrowingRef? tableNarrowing = null;
            UnionKeKeyOrId unionIid;
            bool automaticWidthSetting = true;
            // In this branch only null means unset; no 65535 key check is made, unlike in the
            // multi-step branch.
            if (tableLine.Narrowing.FillingUnionKeyOrId is not null)
            {
                unionIid = tableLine.Narrowing.FillingUnionKeyOrId.Value;
                tableNarrowing = tableLine.Narrowing;
            }
            else if (mainLine.Narrowing.FillingUnionKeyOrId is not null)
            {
                unionIid = mainLine.Narrowing.FillingUnionKeyOrId.Value;
                tableNarrowing = mainLine.Narrowing;
            }
            else
            {
                unionIid = defaultValues.NarrowingFillingUnionKeyOrId;
            }
            if (!unionIid.IsEmpty)
            {
                var module = dataReferences.CurrentKeAndNaTable.GetModule(unionIid);
                if (module is null)
                {
                    Position<uint> positionIds = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(statePosition.X, statePosition.Y);
                    dataReferences.ErrorMessages.Add(new RAZ_NarrowingKnittingElementNotFoundMessage(positionIds));
                    return value;
                }

                // Plain narrowings also accept narrowing elements, while multi-step
                // narrowings accept only multi narrowing elements.
                if (!module.IsValid || module.Module.ModuleType is not (ModuleTypes.NarrowingFormModule or ModuleTypes.MultiNarrowingFormModule /* other version: or ModuleTypes.Panel */))
                {
                    Position<uint> positionIds = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(statePosition.X, statePosition.Y);
                    dataReferences.ErrorMessages.Add(new RAZ_NarrowingWrongTypeOfKnittingElementMessage(module.Module.MetaData.Name, positionIds));
                    return value;
                }

                // Same fabric and raster mode rule as in the multi-step branch: Kw is invalid in
                // L0, and FullyFashion is invalid elsewhere.
                if ((dataReferences.RasterFormMode == RasterFormMode.L0 && module.Module.MetaData.FabricType == FabricType.Kw) ||
                    (dataReferences.RasterFormMode != RasterFormMode.L0 && module.Module.MetaData.FabricType == FabricType.FullyFashion))
                {
                    Position<uint> positionIds = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(statePosition.X, statePosition.Y);
                    dataReferences.ErrorMessages.Add(new RAZ_InvalidFabricTypeAtNarrowingMessage(module.Module.MetaData.Name, positionIds));
                    return value;
                }

                ModuleRegionKind region;
                IRegionizedModuleData? moduleData;
                // The region is picked the same way as in the multi-step branch, by rule in L0 and
                // by the first module region otherwise.
                if (dataReferences.RasterFormMode == RasterFormMode.L0)
                {
                    moduleData = module.GetRegionizedModuleDataByRule(unionIid, dataReferences.Is1x1Technic, lineEle.IsRightHalf, out region);
                }
                else
                {
                    region = module.Module.StateData.Regions.First().RegionKind;
                    moduleData = module.ModuleRegionHost.GetRegionizedDesignModule(region);
                }
                if (moduleData is null)
                {
                    var positionIds = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(statePosition.X, statePosition.Y);
                    dataReferences.ErrorMessages.Add(new RAZ_NarrowingWrongRegionOfKnittingElementMessage(module.Module.MetaData.Name, ShapeToForm.RegionKindToString(region), positionIds));
                    return value;
                }

                // The key is set before the step-size check below, so a missing tile still leaves
                // a usable key in the result.
                value.key = moduleData.Key;

                // The width restriction to the allowed shape is changed if a semi-automatic sizing element is used
                if (module.Module.ModuleType == ModuleTypes.MultiNarrowingFormModule)
                {
                    // A multi narrowing module used on a plain line is sized by stepSize instead
                    // of automatically, so stepSize must be one of the overlaps the element
                    // offers.
                    automaticWidthSetting = false;

                    // Get valid narrowing information for the semi-automatic sizing knitting element
                    DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>().
                        GetNarrowingInfoFromKe(moduleData, out _, out var overlaps);

                    // stepSize is cast straight to the overlap enum, so stepSize 2 is looked up as
                    // the overlap whose value is 2. If the element lacks it, a tile-missing
                    // message is added and stepSize becomes the first listed overlap. Evaluation
                    // then continues instead of returning.
                    var overlap = (ShapeOverlapWidthNarrowing)stepSize;
                    if (!overlaps.Contains(overlap))
                    {
                        Position<uint> positionIds = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(statePosition.X, statePosition.Y);
                        dataReferences.ErrorMessages.Add(new RAZ_MultiStepNarrowingTileMissingMessage(stepSize, positionIds));
                        stepSize = (int)overlaps[0];
                    }
                }

                // Save the new filling KE as a key in this case
                if (dataReferences.IsLocalizeKnittingElementKeys && unionIid.IsId)
                {
                    // Same localization as in the multi-step branch: an identifier becomes the
                    // resolved unflagged key in the entry that supplied it, or in the grading
                    // defaults.
                    if (tableNarrowing is not null)
                    {
                        tableNarrowing.FillingUnionKeyOrId = new UnionKeKeyOrId(value.key.UnFlaggedKey, unionIid.KnittingTechnology, unionIid.MirrorKind);
                    }
                    else
                    {
                        defaultValues.NarrowingFillingUnionKeyOrId = new UnionKeKeyOrId(value.key.UnFlaggedKey, unionIid.KnittingTechnology, unionIid.MirrorKind);
                    }
                }
            }

            // Look
            if (tableLine.Narrowing.ShapeNarrowingLook != null)
            {
                // The look is resolved from the line, then the main line, then
                // NarrowingShapeNarrowingLook, testing only for null.
                value.formFlags = FormFlagsEncoder.SetNarrowingLook(value.formFlags, tableLine.Narrowing.ShapeNarrowingLook.Value);
            }
            else if (mainLine.Narrowing.ShapeNarrowingLook != null)
            {
                if (mainLine.Narrowing.ShapeNarrowingLook != null)
                {
                    value.formFlags = FormFlagsEncoder.SetNarrowingLook(value.formFlags, mainLine.Narrowing.ShapeNarrowingLook.Value);
                }
            }
            else
            {
                value.formFlags = FormFlagsEncoder.SetNarrowingLook(value.formFlags, defaultValues.NarrowingShapeNarrowingLook);
            }

            // OverlapWidth and SteppingDirection
            // We currently do not support multi-step narrowings via backward automation, hence we select a fixed overlap width and step direction
            if (automaticWidthSetting)
            {
                // With automatic sizing, both overlap width and stepping direction are stored as
                // Automatic, and neither stepSize nor toRight affects the flags.
                value.formFlags = FormFlagsEncoder.SetNarrowingOverlapWidth(value.formFlags, ShapeOverlapWidthNarrowing.Automatic);
                value.formFlags = FormFlagsEncoder.SetNarrowingSteppingDirection(value.formFlags, ShapeSteppingDirection.Automatic);
            }
            else
            {
                // stepSize may already be the fallback overlap chosen above, so the stored overlap
                // always comes from the element's list or from the caller's valid value.
                value.formFlags = FormFlagsEncoder.SetNarrowingOverlapWidth(value.formFlags, (ShapeOverlapWidthNarrowing)stepSize);
                if (false /* other version: shapeElement.ShapeElementType == ShapeElementType.StitchTransfer */)
                {
                    value.formFlags = FormFlagsEncoder.SetNarrowingSteppingDirection(value.formFlags, IsDirectionToRightAtDart ? ShapeSteppingDirection.ToRight : ShapeSteppingDirection.ToLeft);
                }
                else
                {
                    value.formFlags = FormFlagsEncoder.SetNarrowingSteppingDirection(value.formFlags, toRight ? ShapeSteppingDirection.ToRight : ShapeSteppingDirection.ToLeft);
                }
            }

            // Width
            value.width = tableLine.Narrowing.Width ?? mainLine.Narrowing.Width ?? defaultValues.NarrowingWidth;
        }

        // Reaching here means every check passed. key stays default only when the filling
        // identifier was empty.
        return value;
    }

    /// <summary>
    /// Apply narrowing data exactly to stp direction
    /// </summary>
    private void ApplyNarrowing(int rowIndex, int colIndex, bool toRight, ushort lineKey, int stepsize, (KeKey16 key, bool multipleNarrowing, ushort width, FormFlags formFlags) value, ref NarrowingPositionsStruct context)
    {
        // Check narrowing boundaries
        var width = value.width - 1;
        // The target column lies width minus one columns from colIndex, and that offset is doubled
        // with the 1x1 technic. For example, width 4 to the left from column 10 gives offset 3 and
        // column 7, or offset 6 and column 4 with 1x1. Width 0 gives offset -1, one column the
        // opposite way.
        if (dataReferences.Is1x1Technic)
        {
            width *= 2;
        }
        var newColIndex = toRight ? colIndex + width : colIndex - width;
        // A target outside 0 to TargetWidth minus 1 is reported at the original column and nothing
        // is written to the form.
        if (newColIndex < 0 || newColIndex >= dataReferences.TargetWidth)
        {
            Position<uint> positionIds = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(colIndex, rowIndex);
            dataReferences.ErrorMessages.Add(new RAZ_InvalidNarrowPositionMessage(positionIds));
            return;
        }

        // KW0 only
        if (dataReferences.CurrentWorkingMode == FormCreationWorkingMode.ForRasterForm && dataReferences.IsKW)
        {
            // Only in raster form mode on KW fabric, the target is moved one column toward the
            // layer this position needs. It moves right when an L0 target falls on an L1 column,
            // and left when an L1 target falls on an L0 column.
            var targetMode = GetTargetKwLayerForPosition(newColIndex);

            if (targetMode == RasterFormMode.L0)
            {
                if (context.form.GetColumnKwLayer(newColIndex) == KwLayer.L1)
                {
                    newColIndex++;
                }
            }
            else if (targetMode == RasterFormMode.L1)
            {
                if (context.form.GetColumnKwLayer(newColIndex) == KwLayer.L0)
                {
                    newColIndex--;
                }
            }

            // The one-column move can step past either edge, so the bounds are checked again
            // before any write.
            if (newColIndex < 0 || newColIndex >= dataReferences.TargetWidth)
            {
                Position<uint> positionIds = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(colIndex, rowIndex);
                dataReferences.ErrorMessages.Add(new RAZ_InvalidNarrowPositionMessage(positionIds));
                return;
            }
        }

        NeedleActionId[] frontNeedleAction = context.form.NeedleActionFront(rowIndex);

        var correctedIndex = false;
        var t = newColIndex;

        // ReSharper disable once ComplexConditionExpression
        if (toRight)
        {
            while (t + stepsize < frontNeedleAction.Length && t + stepsize >= 0 && false /* other version: frontNeedleAction[t + stepsize] == NeedleActionId.Tack */)
            {
                if (GetCalculatedGoreSymbolsAtRow(rowIndex)[t + stepsize]) break;

                correctedIndex = true;
                t -= stepsize;
            }

            // The loop only stops on a bound or a non-tack cell. A negative position means the
            // shift ran off the left edge, so no narrowing is placed.
            if (t < 0)
            {
                Position<uint> positionIds = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(t, rowIndex);
                dataReferences.ErrorMessages.Add(new RAZ_InvalidNarrowPositionMessage(positionIds));
                return;
            }

            if (correctedIndex)
            {
                newColIndex = t;
                Position<uint> positionIds = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(newColIndex, rowIndex);
                dataReferences.ErrorMessages.Add(new RAZ_NarrowPositionCorrectedMessage(positionIds));
            }
        }
        else
        {
            while (t - stepsize >= 0 && t - stepsize < frontNeedleAction.Length && false /* other version: frontNeedleAction[t - stepsize] == NeedleActionId.Tack */)
            {
                if (GetCalculatedGoreSymbolsAtRow(rowIndex)[t - stepsize]) break;

                correctedIndex = true;
                t += stepsize;
            }

            if (t >= frontNeedleAction.Length)
            {
                Position<uint> positionIds = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(t, rowIndex);
                dataReferences.ErrorMessages.Add(new RAZ_InvalidNarrowPositionMessage(positionIds));
                return;
            }

            if (correctedIndex)
            {
                newColIndex = t;
                Position<uint> positionIds = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(newColIndex, rowIndex);
                dataReferences.ErrorMessages.Add(new RAZ_NarrowPositionCorrectedMessage(positionIds));
            }
        }

        if (true /* other version: frontNeedleAction[newColIndex] != NeedleActionId.Tack */)
        {
            // The form row is changed only through writes into the arrays these three calls
            // return, all indexed by the same target column.
            KeKey16[] tableKe = context.form.FormModuleKey(rowIndex);
            FormFlags[] shapeElement = context.form.ShapeFlags(rowIndex);
            FKey32[] foreignKey = context.form.RasterFormKey(rowIndex);

            // The evaluated key is stored even when it is default, which happens when the line's
            // filling identifier was empty.
            tableKe[newColIndex] = value.key;
            // Stepping direction, look and overlap width are each copied from the evaluated flags
            // through their own setter onto the cell's current flags, rather than replacing the
            // whole flags value.
            shapeElement[newColIndex] = FormFlagsEncoder.SetNarrowingSteppingDirection(shapeElement[newColIndex], FormFlagsEncoder.GetNarrowingSteppingDirection(value.formFlags));
            shapeElement[newColIndex] = FormFlagsEncoder.SetNarrowingLook(shapeElement[newColIndex], FormFlagsEncoder.GetNarrowingLook(value.formFlags));
            shapeElement[newColIndex] = FormFlagsEncoder.SetNarrowingOverlapWidth(shapeElement[newColIndex], FormFlagsEncoder.GetNarrowingOverlapWidth(value.formFlags));
            // The shape line key is stored as the cell's foreign key, tying the placed narrowing
            // back to the line it came from.
            foreignKey[newColIndex] = new FKey32(lineKey);
        }
        else
        {
            // Raise a warning since we don't place the narrow tack
            Position<uint> positionIds = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(colIndex, rowIndex);
            dataReferences.ErrorMessages.Add(new RAZ_InvalidNarrowPositionMessage(positionIds));
        }
    }
}
