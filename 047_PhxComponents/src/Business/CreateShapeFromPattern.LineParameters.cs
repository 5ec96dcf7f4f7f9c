/*
 * Fills the border values (fade-out and stitch-length) and the shaping values (narrowing and
 * widening) of an inserted shape line, for the part of the class that creates shapes from a
 * pattern. SetBorderData reads a step's border data. When the step names a row of the form border
 * table, it copies that row's values onto the line, but writes a value only where it differs from
 * the grading's default shape-line values. Without a row key it either hands over to
 * SetDefaultBorderDataParameter or zeroes the widths. SetDefaultFormModuleParameter decides from
 * the shape element's direction and the sign of the step whether the line narrows or widens,
 * copies the non-default parameters and picks the line function type, building multi-step items
 * through _calculateMultiSteppings where needed. Both methods share the class fields
 * _creationType, _parameter and the _isNotDefault flags. In raster-form updates they also collect
 * found keys in _usedPatternElementKeys and _usedKnittingElementKeys.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;

namespace Phx.Components.Business;

/// <summary>class with functions for creating shapes</summary>
internal partial class CreateShapeFromPattern : ICreateShapeFromPattern
{
    /// <summary>
    /// Copies a step's border settings onto insertedLine and writes each value only when it differs
    /// from defaultShapeLineValues, so a line that matches the defaults stays untouched.
    /// dummyStitchLengthKey is used only in UpdateRasterForm runs, for a positive stitch-length
    /// width whose table row has no key. shapeElement is only passed on to
    /// SetDefaultBorderDataParameter.
    /// </summary>
    private void SetBorderData(StepWithFormData step, ITableItemRefShapeLine insertedLine, IDefaultShapeLineValueData defaultShapeLineValues, Key16 dummyStitchLengthKey, IShapeElementData shapeElement)
    {
        // The module collection turns keys into ids for the comparisons below. Without it the
        // method returns before writing anything, and the line keeps every value it had.
        var moduleCollection = SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection;
        if (moduleCollection == null)
        {
            return;
        }
            

        // An empty border key means the step names no row of the form border table.
        if (step.BorderData.BorderKey.Key == Key16.Empty.Key)
        {
            // When missing shape symbols are added, the creator's own parameters are applied
            // instead of the zeroing below, and the rest of this method does not run.
            if (_creationType == CreationType.AddMissingShapeSymbols)
            {
                SetDefaultBorderDataParameter(shapeElement, insertedLine);
                return;
            }

            // A width of 0 is written only where the default is not 0; where the default is
            // already 0 the line is left as it is. Example: a default fade-out width of 4 gives
            // FadeOut.Width 0, while a default of 0 writes nothing.
            if (defaultShapeLineValues.FadeOutWidth != 0)
            {
                insertedLine.FadeOut.Width = 0;
            }

            if (defaultShapeLineValues.StitchLengthBorderWidthFront != 0)
            {
                insertedLine.StitchLengthBorderWidthFront = 0;
            }

            if (defaultShapeLineValues.StitchLengthBorderWidthRear != 0)
            {
                insertedLine.StitchLengthBorderWidthRear = 0;
            }
        }
        else
        {
            // Row-Key Gefunden: Setze Default-Wert
            var foundItem = _formBorderTable.Items.FirstOrDefault(itm => itm.Key.Key == step.BorderData.BorderKey.Key);
            // If no table row has the step's key, the line is left unchanged, including its color.
            if (foundItem != null)
            {
                // Einstellungen Jacquard Grundstruktur Stutzenverstärkung 
                insertedLine.ItemColor = foundItem.ItemColor;

                // The row's knitting-action identifier selects one of three cases. Empty clears
                // the knitting-element filling, a pattern element fills from
                // FadeoutPatternElementKeyOrId, and anything else fills from
                // FadeoutKnittingElementKeyOrId. Only the filling for the chosen case is written.
                if (foundItem.FadeoutKeKnittingActionIdentifierViewModel.IsEmpty)
                {
                    insertedLine.FadeOut.FillingKnittingElementKeyOrId = KeKey16.Empty;
                }
                else if (foundItem.FadeoutKeKnittingActionIdentifierViewModel.IsPatternElement)
                {
                    // Muster-Grundstruktur aktiv
                    if (defaultShapeLineValues.FadeOutFillingPatternElementKeyOrId.IsEmpty)
                    {
                        // Immer Wert setzten wenn noch kein Default-Wert eingetragen ist 
                        insertedLine.FadeOut.FillingPatternElementKeyOrId = foundItem.FadeoutPatternElementKeyOrId;
                    }
                    else
                    {
                        // Both sides are turned into ids before they are compared, so a key and an
                        // id that point to the same module region host count as equal. A key
                        // resolves through GetModuleRegionHost and gives null when no host is
                        // found. Example: a row key resolving to id 12 against a default id 12
                        // writes nothing.
                        var insertedPeOrId = foundItem.FadeoutPatternElementKeyOrId.IsKey
                            ? moduleCollection.GetModuleRegionHost(foundItem.FadeoutPatternElementKeyOrId.Key)?.Id
                            : foundItem.FadeoutPatternElementKeyOrId.Id;

                        var defaultPeOrId = defaultShapeLineValues.FadeOutFillingPatternElementKeyOrId.IsKey
                            ? moduleCollection.GetModuleRegionHost(defaultShapeLineValues.FadeOutFillingPatternElementKeyOrId.Key)?.Id
                            : defaultShapeLineValues.FadeOutFillingPatternElementKeyOrId.Id;

                        // Two values that both fail to resolve compare as null against null and so
                        // also produce no write.
                        if (insertedPeOrId != defaultPeOrId)
                        {
                            // erstelle Key nur, wenn Default-Wert und gefundener Key unterschiedlich sind 
                            insertedLine.FadeOut.FillingPatternElementKeyOrId = foundItem.FadeoutPatternElementKeyOrId;
                        }
                    }

                    // In raster-form updates the row's pattern-element key is recorded in
                    // _usedPatternElementKeys, whether or not it was written to the line.
                    if (_creationType == CreationType.UpdateRasterForm)
                    {
                        _usedPatternElementKeys.Add(foundItem.FadeoutPatternElementKeyOrId.Key.Key);
                    }
                }
                else
                {
                    // Gestrickte Stutzenverstärkung
                    if (defaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId.IsEmpty)
                    {
                        // Immer Wert setzten wenn noch kein Default-Wert vorhanden 
                        insertedLine.FadeOut.FillingKnittingElementKeyOrId = foundItem.FadeoutKnittingElementKeyOrId;
                    }
                    else
                    {
                        // The knitting-element filling is resolved the same way as the pattern
                        // element: keys become host ids before the comparison with the default.
                        var insertedKeOrId = foundItem.FadeoutKnittingElementKeyOrId.IsKey
                            ? moduleCollection.GetModuleRegionHost(foundItem.FadeoutKnittingElementKeyOrId.Key)?.Id
                            : foundItem.FadeoutKnittingElementKeyOrId.Id;
                        
                        var defaultKeOrId = defaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId.IsKey
                            ? moduleCollection.GetModuleRegionHost(defaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId.Key)?.Id
                            : defaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId.Id;

                        if (insertedKeOrId != defaultKeOrId)
                        {
                            insertedLine.FadeOut.FillingKnittingElementKeyOrId = foundItem.FadeoutKnittingElementKeyOrId;
                        }
                    }

                    // Only a knitting element given as a key is recorded; one given as an id adds
                    // nothing to _usedKnittingElementKeys.
                    if (_creationType == CreationType.UpdateRasterForm)
                    {
                        //merke gefundenen KeKey
                        if (foundItem.FadeoutKnittingElementKeyOrId.IsKey)
                        {
                            _usedKnittingElementKeys.Add(foundItem.FadeoutKnittingElementKeyOrId.Key.Key);
                        }
                    }
                }

                // The fade-out width comes from the step's border data, not from the table row,
                // while the jacquard width further down comes from the row.
                if (step.BorderData.FadeOutWidth != defaultShapeLineValues.FadeOutWidth)
                {
                    insertedLine.FadeOut.Width = step.BorderData.FadeOutWidth;
                }

                // The jacquard filling does not depend on the knitting-action case above. An empty
                // row value clears it; otherwise it follows the same default comparison and key
                // recording as the knitting element.
                if (foundItem.FadeoutJacquardKnittingElementKeyOrId.IsEmpty)
                {
                    insertedLine.FadeOut.JacquardFillingKnittingElementKeyOrId = KeKey16.Empty;
                }
                else
                {
                    if (defaultShapeLineValues.FadeOutJacquardFillingKnittingElementKeyOrId.IsEmpty)
                    {
                        // Immer Wert setzten wenn noch kein Default-Wert vorhanden 
                        insertedLine.FadeOut.JacquardFillingKnittingElementKeyOrId = foundItem.FadeoutJacquardKnittingElementKeyOrId;
                    }
                    else
                    {
                        // Row and default jacquard values are resolved to ids, so a key and an id
                        // for the same host are not treated as different.
                        var insertedKeOrId = foundItem.FadeoutJacquardKnittingElementKeyOrId.IsKey
                            ? moduleCollection.GetModuleRegionHost(foundItem.FadeoutJacquardKnittingElementKeyOrId.Key)?.Id
                            : foundItem.FadeoutJacquardKnittingElementKeyOrId.Id;
                        
                        var defaultKeOrId = defaultShapeLineValues.FadeOutJacquardFillingKnittingElementKeyOrId.IsKey
                            ? moduleCollection.GetModuleRegionHost(defaultShapeLineValues.FadeOutJacquardFillingKnittingElementKeyOrId.Key)?.Id
                            : defaultShapeLineValues.FadeOutJacquardFillingKnittingElementKeyOrId.Id;

                        if (insertedKeOrId != defaultKeOrId)
                        {
                            insertedLine.FadeOut.JacquardFillingKnittingElementKeyOrId = foundItem.FadeoutJacquardKnittingElementKeyOrId;
                        }
                    }

                    if (_creationType == CreationType.UpdateRasterForm)
                    {
                        //merke gefundenen KeKey
                        if (foundItem.FadeoutJacquardKnittingElementKeyOrId.IsKey)
                        {
                            _usedKnittingElementKeys.Add(foundItem.FadeoutJacquardKnittingElementKeyOrId.Key.Key);
                        }
                    }
                }

                // The jacquard width is taken from the row and written only when it differs from
                // the default jacquard width.
                if (foundItem.FadeoutJacquardWidth != defaultShapeLineValues.FadeOutJacquardWidth)
                {
                    insertedLine.FadeOut.JacquardWidth = foundItem.FadeoutJacquardWidth;
                }

                // Like the fade-out width, the front stitch-length width is taken from the step
                // and written only when it differs from the default.
                if (step.BorderData.FrontStitchLengthWidth != defaultShapeLineValues.StitchLengthBorderWidthFront)
                {
                    insertedLine.StitchLengthBorderWidthFront = step.BorderData.FrontStitchLengthWidth;
                }

                // In a raster form update, a positive front width with no key in the row gets the
                // dummy key, so the width is not left without a key.
                if (_creationType == CreationType.UpdateRasterForm)
                {
                    if (step.BorderData.FrontStitchLengthWidth > 0 && foundItem.StitchLengthKeyFront.Key == Key16.Empty.Key)
                    {
                        insertedLine.StitchLengthBorderKeyFront = dummyStitchLengthKey;
                    }
                }

                // An empty front key in the table row never overwrites anything. This keeps either
                // the dummy key set just above or the default.
                if (foundItem.StitchLengthKeyFront.Key != Key16.Empty.Key)
                {
                    // A non-empty row key is written only when it differs from the default front
                    // key; a key equal to the default leaves the line as it is.
                    if (foundItem.StitchLengthKeyFront.Key != defaultShapeLineValues.StitchLengthBorderKeyFront.Key)
                    {
                        insertedLine.StitchLengthBorderKeyFront = foundItem.StitchLengthKeyFront;
                    }
                }


                // The rear stitch-length width follows the front rule: it comes from the step and
                // is written only when it differs from the default.
                if (step.BorderData.RearStitchLengthWidth != defaultShapeLineValues.StitchLengthBorderWidthRear)
                {
                    insertedLine.StitchLengthBorderWidthRear = step.BorderData.RearStitchLengthWidth;
                }

                // This mirrors the front side: in raster-form updates, a positive rear width whose
                // row has no rear key gets dummyStitchLengthKey.
                if (_creationType == CreationType.UpdateRasterForm)
                {
                    if (step.BorderData.RearStitchLengthWidth > 0 && foundItem.StitchLengthKeyRear.Key == Key16.Empty.Key)
                    {
                         insertedLine.StitchLengthBorderKeyRear = dummyStitchLengthKey;
                    }
                }

                // As on the front side, an empty rear key in the table row never overwrites
                // anything. This keeps either the dummy key set just above or the default.
                if (foundItem.StitchLengthKeyRear.Key != Key16.Empty.Key)
                {
                    if (foundItem.StitchLengthKeyRear.Key != defaultShapeLineValues.StitchLengthBorderKeyRear.Key)
                    {
                        insertedLine.StitchLengthBorderKeyRear = foundItem.StitchLengthKeyRear;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies the creator's _parameter values to a line whose step names no border row;
    /// SetBorderData calls it only for CreationType.AddMissingShapeSymbols. Each value is written
    /// only when its _isNotDefault flag is set, so parameters equal to the defaults are not put on
    /// the line.
    /// </summary>
    private void SetDefaultBorderDataParameter(IShapeElementData shapeElement, ITableItemRefShapeLine insertedLine)
    {
        // Widths below are scaled by this factor. It is 1 when the design state is Kw and 2
        // otherwise, because the conditional operator applies to the whole or-expression.
        var multiplicator = SinglePatternDataViewModel.DesignState.IsStateKw || false /* other version: SinglePatternDataViewModel.KnittingTechnology == Data.PatternData.KnittingTechnology.Flat */ ? 1 : 2;
        if (false /* other version: shapeElement.ShapeElementType == ShapeElementType.Overlap */)
        {
            insertedLine.FadeOut.Width = 0;
        }
        else
        {
            // The scaled width is cast to ushort. Example: a FadeOutWidth parameter of 3 gives 3
            // in the Kw state and 6 otherwise.
            if (_isNotDefaultFadeOutWidth)
            {
                insertedLine.FadeOut.Width = (ushort)(_parameter.FadeOutWidth * multiplicator);
            }
        }

        // The fade-out fillings are built as new union instances from the parameter values and are
        // never scaled.
        if (_isNotDefaultFadeOutKe)
        {
            insertedLine.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId(_parameter.FadeOutUnionKeKeyOrId);
        }

        if (_isNotDefaultFadeOutPe)
        {
            insertedLine.FadeOut.FillingPatternElementKeyOrId = new UnionKeyOrId(_parameter.FadeOutPatternElementUnionKeKeyOrId);
        }

        // The front and rear stitch-length widths use the same factor as the fade-out width; the
        // stitch-length keys below are copied without scaling.
        if (_isNotDefaultStitchLengthBorderWidthFront)
        {
            insertedLine.StitchLengthBorderWidthFront = (ushort)(_parameter.StitchLengthBorderWidthFront * multiplicator);
        }

        if (_isNotDefaultStitchLengthBorderWidthRear)
        {
            insertedLine.StitchLengthBorderWidthRear = (ushort)(_parameter.StitchLengthBorderWidthRear * multiplicator);
        }

        if (_isNotDefaultStitchLengthBorderKeyFront)
        {
            insertedLine.StitchLengthBorderKeyFront = _parameter.StitchLengthBorderKeyFront;
        }

        if (_isNotDefaultStitchLengthBorderKeyRear)
        {
            insertedLine.StitchLengthBorderKeyRear = _parameter.StitchLengthBorderKeyRear;
        }
    }

    /// <summary>Erstelle Formteil-Module</summary>
    /// <param name="shapeElement">Shape Element, aus welchem Parameter entnommen werden.</param>
    /// <param name="insertedLine">Aktuelle Line zum Setzen der Daten.</param>
    /// <param name="mainLineSteps">MainLineSteps.</param>
    /// <param name="firstLineOfSide">True if first row of side.</param>
    private void SetDefaultFormModuleParameter(IShapeElementData shapeElement, ITableItemRefShapeLine insertedLine, MainLineSteps mainLineSteps, bool firstLineOfSide)
    {
        // Applies the creator's narrowing or widening parameters to a line, choosing between them
        // by the shape element's direction and the sign of the step's StepX. It then sets the line
        // function type by comparing the step size against the parameter limit counts.
        // mainLineSteps supplies the step sizes and sub-lines. firstLineOfSide is read only in the
        // widening branch.
        var isRaschelTechnic = false /* other version: SinglePatternDataViewModel.KnittingTechnology == Data.PatternData.KnittingTechnology.Tubular */ && !SinglePatternDataViewModel.DesignState.IsStateKw;
        // When isRaschelTechnic is set, this factor doubles the limit counts that the step size is
        // compared with.
        var multiplicator = isRaschelTechnic ? 2 : 1;

        if (true /* other version: shapeElement.ShapeElementType != ShapeElementType.Bottom */)
        {
            // stepwidth ist die stepx 
            if (shapeElement.IsIncreasing && mainLineSteps.StepWithFormData.StepX < 0 
                || !shapeElement.IsIncreasing && mainLineSteps.StepWithFormData.StepX > 0)
            {
                // This branch handles a step that runs against the element's direction: an
                // increasing element with StepX below 0, or a decreasing one with StepX above 0. A
                // StepX of 0 enters neither this branch nor the widening branch.
                if (_isNotDefaultNarrowingWidth)
                {
                    if (isRaschelTechnic)
                    {
                        if (shapeElement.IsIncreasing && insertedLine.LineLocationForMainLine == LineLocation.LeftHalf || 
                            !shapeElement.IsIncreasing && insertedLine.LineLocationForMainLine == LineLocation.RightHalf)
                        {
                            // With isRaschelTechnic the width is doubled, and reduced by one on
                            // the left half of an increasing element or the right half of a
                            // decreasing one. Example: a NarrowingWidth of 3 gives 5 on that half
                            // and 6 on the other.
                            insertedLine.Narrowing.Width = (ushort)(_parameter.NarrowingWidth * 2 - 1);
                        }
                        else
                        {
                            insertedLine.Narrowing.Width = (ushort)(_parameter.NarrowingWidth * 2);
                        }
                    }
                    else
                    {
                        insertedLine.Narrowing.Width = _parameter.NarrowingWidth;
                    }
                }

                if (_isNotDefaultNarrowingKe | isRaschelTechnic)
                {
                    if (isRaschelTechnic)
                    {
                        // other version: insertedLine.Narrowing.FillingUnionKeyOrId = _parameter.NarrowingUnionKeKeyOrId.IsId
                                                                         // other version: ? new UnionKeKeyOrId(_parameter.NarrowingUnionKeKeyOrId.Id, KnittingTechnology.Tubular)
                                                                         // other version: : new UnionKeKeyOrId(_parameter.NarrowingUnionKeKeyOrId.Key, KnittingTechnology.Tubular);
                    }
                    else
                    {
                        // Outside the raschel case, the narrowing filling is copied from the
                        // parameter into a new union instance.
                        insertedLine.Narrowing.FillingUnionKeyOrId = new UnionKeKeyOrId(_parameter.NarrowingUnionKeKeyOrId);
                    }
                }

                if (_isNotDefaultNarrowingLook)
                {
                    insertedLine.Narrowing.ShapeNarrowingLook = _parameter.NarrowingLook;
                }

                // multi
                if (_isNotDefaultMultiStepNarrowingOverlapWidth)
                {
                    // The multi-step overlap width and look are copied as they are, without any
                    // factor.
                    insertedLine.MultiStepNarrowing.ShapeOverlapWidthNarrowing = _parameter.MultiStepNarrowingOverlapWidth;
                }

                if (_isNotDefaultMultiStepNarrowingKe | isRaschelTechnic)
                {
                    if (isRaschelTechnic)
                    {
                        // other version: insertedLine.MultiStepNarrowing.FillingUnionKeyOrId = _parameter.MultiStepNarrowingUnionKeKeyOrId.IsId
                                                                                  // other version: ? new UnionKeKeyOrId(_parameter.MultiStepNarrowingUnionKeKeyOrId.Id, KnittingTechnology.Tubular)
                                                                                  // other version: : new UnionKeKeyOrId(_parameter.MultiStepNarrowingUnionKeKeyOrId.Key, KnittingTechnology.Tubular);
                    }
                    else
                    {
                        insertedLine.MultiStepNarrowing.FillingUnionKeyOrId = new UnionKeKeyOrId(_parameter.MultiStepNarrowingUnionKeKeyOrId);
                    }
                }

                if (_isNotDefaultMultiStepNarrowingLook)
                {
                    insertedLine.MultiStepNarrowing.ShapeNarrowingLook = _parameter.MultiStepNarrowingLook;
                }

                if (_isNotDefaultBindOffKe | isRaschelTechnic)
                {
                    if (isRaschelTechnic)
                    {
                        // other version: insertedLine.BindOffKnittingElement = _parameter.BindOffUnionKeKeyOrId.IsId
                                                                  // other version: ? new UnionKeKeyOrId(_parameter.BindOffUnionKeKeyOrId.Id, KnittingTechnology.Tubular)
                                                                  // other version: : new UnionKeKeyOrId(_parameter.BindOffUnionKeKeyOrId.Key, KnittingTechnology.Tubular);
                    }
                    else
                    {
                        // The bind-off element is set only for narrowing steps; the widening
                        // branch never touches it.
                        insertedLine.BindOffKnittingElement = new UnionKeKeyOrId(_parameter.BindOffUnionKeKeyOrId);
                    }
                }

                // The step size is the absolute StepWidth for auto-type main lines and the
                // absolute StepX otherwise, so the step's direction plays no part from here on.
                var stepXannly = mainLineSteps.IsAutoType ? Math.Abs(mainLineSteps.StepWidth) : Math.Abs(mainLineSteps.StepWithFormData.StepX);
                // Only steps larger than NarrowingLimitCount times the factor get the limit
                // function type; smaller ones go to the else branch. Example: a limit count of 2
                // with factor 1 sends a step of 3 here and a step of 2 to the else branch.
                if (stepXannly > _parameter.NarrowingLimitCount * multiplicator)
                {
                    // create narrowing ShapeFormula above parameter narrowink limit count 
                    if (stepXannly < SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.DefaultShapeLineValues.BindingOffFromStepWidth)
                    {
                        // Dynamic Function nur mit Wert 1 möglich
                        insertedLine.IsDynamicLineFunction = false;
                    }

                    // Together with the checks just above and below, IsDynamicLineFunction can
                    // stay set only when the step reaches BindingOffFromStepWidth, the line
                    // already has NarrowingLimitType, and that type is BindOff. A change of type
                    // always clears it.
                    if (insertedLine.ShapeLineFunctionType != _parameter.NarrowingLimitType)
                    {
                        insertedLine.IsDynamicLineFunction = false;
                        insertedLine.ShapeLineFunctionType = _parameter.NarrowingLimitType;
                    }

                    if (_parameter.NarrowingLimitType != ShapeLineFunctionType.BindOff)
                    {
                        insertedLine.IsDynamicLineFunction = false;
                    }

                    // Multi-step items are built only for a MultiStepNarrowing line with a
                    // non-zero MultiStepWidth. IsAutomatic is cleared in that case even when no
                    // item is built.
                    if (insertedLine.ShapeLineFunctionType == ShapeLineFunctionType.MultiStepNarrowing && mainLineSteps.StepWithFormData.MultiStepWidth != 0)
                    {
                        insertedLine.MultiStepNarrowing.IsAutomatic = false;
                        // Items are computed only when the main line has no sub-lines; with
                        // sub-lines nothing is added here.
                        if (mainLineSteps.SubLines.Count == 0)
                        {
                            if (insertedLine.LineLocationForMainLine == LineLocation.LeftHalf)
                            {
                                // The left half passes MultiStepWidth as the first width argument
                                // and 1 as the second, and the right half swaps them. The step
                                // count is half of the absolute StepX with integer division, so a
                                // StepX of -7 gives 3.
                                var result = _calculateMultiSteppings.CalculateLeftSide(
                                    mainLineSteps.StepWithFormData.MultiStepWidth,
                                    1,
                                    Math.Abs(mainLineSteps.StepWithFormData.StepX) / 2,
                                    null,
                                    1,
                                    1);

                                // If the calculation reports no success, no items are added and
                                // the line keeps IsAutomatic cleared.
                                if (result.Success)
                                {
                                    for (ushort i = 0; i < result.StepItems.Length; i++)
                                    {
                                        var newStepItem = insertedLine.MultiStepNarrowing.CreateMultiStepNarrowingItem();
                                        // Each computed distance d is stored as (d + 1) * 2 - 1,
                                        // so d = 0 gives 1 and d = 2 gives 5.
                                        newStepItem.Distance                    = (short)((result.StepItems[i].Distance + 1) * 2 - 1);
                                        newStepItem.Side                        = MultiStepSide.Left;
                                        newStepItem.Index                       = i;
                                        newStepItem.SteppingRowIndex            = 1;
                                        newStepItem.ShapeOverlapWidthNarrowing  = ShapeOverlapWidthNarrowing.One;
                                        newStepItem.ShapeNarrowingLook          = ShapeNarrowingLook.Underlying;
                                        insertedLine.MultiStepNarrowing.AddMultiStepNarrowingItem(newStepItem, false);
                                    }
                                }
                            }
                            else
                            {
                                var result = _calculateMultiSteppings.CalculateRightSide(
                                    1,
                                    mainLineSteps.StepWithFormData.MultiStepWidth,
                                    Math.Abs(mainLineSteps.StepWithFormData.StepX) / 2,
                                    null, 
                                    1,
                                    1);


                                if (result.Success)
                                {
                                    // firstNotUsedDistance subtracts one from the first right-side
                                    // item only and is then reset to 0. Example: computed
                                    // distances 2 and 2 become 4 and 5.
                                    var firstNotUsedDistance = 1;
                                    for (ushort i = 0; i < result.StepItems.Length; i++)
                                    {
                                        var newStepItem = insertedLine.MultiStepNarrowing.CreateMultiStepNarrowingItem();
                                        newStepItem.Distance                    = (short)((result.StepItems[i].Distance + 1) * 2 - 1 - firstNotUsedDistance);
                                        newStepItem.Side                        = MultiStepSide.Right;
                                        newStepItem.Index                       = i;
                                        newStepItem.SteppingRowIndex            = 1;
                                        newStepItem.ShapeOverlapWidthNarrowing  = ShapeOverlapWidthNarrowing.One;
                                        newStepItem.ShapeNarrowingLook          = ShapeNarrowingLook.Underlying;
                                        insertedLine.MultiStepNarrowing.AddMultiStepNarrowingItem(newStepItem, false);
                                        firstNotUsedDistance = 0;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    //Wichtig : Narrowing oder Narrowing_CarryLoose wird vom Layouter verwendet. Fehlen die Werte oder gilt nicht der Unternen-Fall gilt Stricken
                    if (isRaschelTechnic)
                    {
                        insertedLine.IsDynamicLineFunction = false;
                        insertedLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    }

                    // In CheckRasterForm runs, a narrowing step at or below the limit is always
                    // marked Narrowing, whatever the knitting technique.
                    if (_creationType == CreationType.CheckRasterForm)
                    {
                        insertedLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    }
                }
            }

            // This is the widening case: an increasing element with StepX above 0, or a decreasing
            // one with StepX below 0. It excludes the narrowing case, so one line gets either
            // narrowing or widening parameters, never both.
            if (shapeElement.IsIncreasing && mainLineSteps.StepWithFormData.StepX > 0 
                || !shapeElement.IsIncreasing && mainLineSteps.StepWithFormData.StepX < 0)
            {
                if (_isNotDefaultWideningWidth)
                {
                    if (isRaschelTechnic)
                    {
                        // With isRaschelTechnic the widening width is doubled and reduced by one
                        // on the left half whatever the direction, whereas the narrowing width
                        // also depends on IsIncreasing. Example: a WideningWidth of 4 gives 7 on
                        // the left half and 8 on the right.
                        if (insertedLine.LineLocationForMainLine == LineLocation.LeftHalf)
                        {
                            insertedLine.Widening.Width = (ushort)(_parameter.WideningWidth * 2 - 1);
                        }
                        else
                        {
                            insertedLine.Widening.Width = (ushort)(_parameter.WideningWidth * 2);
                        }
                    }
                    else
                    {
                        insertedLine.Widening.Width = _parameter.WideningWidth;
                    }
                }

                if (_isNotDefaultWideningKe | isRaschelTechnic)
                {
                    if (isRaschelTechnic)
                    {
                        // other version: insertedLine.Widening.FillingUnionKeyOrId = _parameter.WideningUnionKeKeyOrId.IsId
                                                                        // other version: ? new UnionKeKeyOrId(_parameter.WideningUnionKeKeyOrId.Id, KnittingTechnology.Tubular)
                                                                        // other version: : new UnionKeKeyOrId(_parameter.WideningUnionKeKeyOrId.Key, KnittingTechnology.Tubular);
                    }
                    else
                    {
                        insertedLine.Widening.FillingUnionKeyOrId = new UnionKeKeyOrId(_parameter.WideningUnionKeKeyOrId);
                    }
                }


                if (_isNotDefaultMultiStepWideningKe | isRaschelTechnic)
                {
                    if (isRaschelTechnic)
                    {
                        // other version: insertedLine.MultiStepWidening.FillingUnionKeyOrId = _parameter.MultiStepWideningUnionKeKeyOrId.IsId
                                                                                 // other version: ? new UnionKeKeyOrId(_parameter.MultiStepWideningUnionKeKeyOrId.Id, KnittingTechnology.Tubular)
                                                                                 // other version: : new UnionKeKeyOrId(_parameter.MultiStepWideningUnionKeKeyOrId.Key, KnittingTechnology.Tubular);
                    }
                    else
                    {
                        // Only the multi-step widening filling is copied here; the items built
                        // below get a fixed overlap width of One.
                        insertedLine.MultiStepWidening.FillingUnionKeyOrId = new UnionKeKeyOrId(_parameter.MultiStepWideningUnionKeKeyOrId);
                    }
                }

                if (false /* other version: shapeElement.ShapeElementType == ShapeElementType.Increasing */ && firstLineOfSide)
                {
                    // Zeile ist die Erste : Ignoriere Aufschlag
                    return;
                }

                // The step size is measured the same way as in the narrowing branch.
                var stepXannly = mainLineSteps.IsAutoType ? Math.Abs(mainLineSteps.StepWidth) : Math.Abs(mainLineSteps.StepWithFormData.StepX);
                // Above the widening limit, IsDynamicLineFunction is always cleared, unlike the
                // narrowing branch where it can stay set for BindOff. Example: a limit count of 1
                // with factor 1 sends a step of 2 here and gives the line WideningLimitType.
                if (stepXannly > _parameter.WideningLimitCount * multiplicator)
                {
                    // create Widening ShapeFormula above parameter Widening limit count 
                    insertedLine.IsDynamicLineFunction = false;

                    if (insertedLine.ShapeLineFunctionType != _parameter.WideningLimitType)
                    {
                        insertedLine.ShapeLineFunctionType = _parameter.WideningLimitType;
                    }

                    // Built the same way as multi-step narrowing, except that widening items get
                    // no look value.
                    if (insertedLine.ShapeLineFunctionType == ShapeLineFunctionType.MultiStepWidening && mainLineSteps.StepWithFormData.MultiStepWidth != 0)
                    {
                        insertedLine.MultiStepWidening.IsAutomatic = false;
                        if (mainLineSteps.SubLines.Count == 0)
                        {
                            if (insertedLine.LineLocationForMainLine == LineLocation.LeftHalf)
                            {
                                var result = _calculateMultiSteppings.CalculateLeftSide(
                                    mainLineSteps.StepWithFormData.MultiStepWidth,
                                    1,
                                    Math.Abs(mainLineSteps.StepWithFormData.StepX) / 2,
                                    null,
                                    1,
                                    1);

                                if (result.Success)
                                {
                                    for (ushort i = 0; i < result.StepItems.Length; i++)
                                    {
                                        var newStepItem = insertedLine.MultiStepWidening.CreateMultiStepWideningItem();
                                        // The same distance mapping as for narrowing applies: d
                                        // becomes (d + 1) * 2 - 1.
                                        newStepItem.Distance                = (short)((result.StepItems[i].Distance + 1) * 2 - 1);
                                        newStepItem.Side                    = MultiStepSide.Left;
                                        newStepItem.Index                   = i;
                                        newStepItem.SteppingRowIndex        = 1;
                                        newStepItem.ShapeOverlapWidthWidening = ShapeOverlapWidthWidening.One;
                                        insertedLine.MultiStepWidening.AddMultiStepWideningItem(newStepItem);
                                    }

                                    return;
                                }
                            }
                            else
                            {
                                var result = _calculateMultiSteppings.CalculateRightSide(
                                    1,
                                    mainLineSteps.StepWithFormData.MultiStepWidth,
                                    Math.Abs(mainLineSteps.StepWithFormData.StepX) / 2,
                                    null,
                                    1,
                                    1);

                                if (result.Success)
                                {
                                    var firstNotUsedDistance = 1;
                                    for (ushort i = 0; i < result.StepItems.Length; i++)
                                    {
                                        var newStepItem = insertedLine.MultiStepWidening.CreateMultiStepWideningItem();
                                        // As for narrowing, the first right-side item is one
                                        // shorter than the mapped distance and every later item is
                                        // not.
                                        newStepItem.Distance                    = (short)((result.StepItems[i].Distance + 1) * 2 - 1 - firstNotUsedDistance);
                                        newStepItem.Side                        = MultiStepSide.Right;
                                        newStepItem.Index                       = i;
                                        newStepItem.SteppingRowIndex            = 1;
                                        newStepItem.ShapeOverlapWidthWidening   = ShapeOverlapWidthWidening.One;
                                        insertedLine.MultiStepWidening.AddMultiStepWideningItem(newStepItem);
                                        firstNotUsedDistance = 0;
                                    }

                                    return;
                                }
                            }
                        }
                    }
                }
                else
                {
                    //Wichtig : Widening wird vom Layouter verwendet. Fehlen die Werte oder gilt nicht der Unternen-Fall gilt Stricken
                    insertedLine.IsDynamicLineFunction = false;
                    // At or below the limit the line becomes a plain Widening with the dynamic
                    // function off, in every creation type. The narrowing counterpart changes the
                    // type only for raschel or CheckRasterForm.
                    insertedLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                }
            }
        }
    }
}
