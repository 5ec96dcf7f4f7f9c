/*
 * Turns the left and right stepping lists found in a pattern into shape lines of a shape element,
 * one line per step, walking each half outward from a common anchor. Each line is created by
 * InsertMainLine, which takes a fresh shape line key and a fresh grading point key; when no key is
 * left, generation stops and false is returned. The line's end position is the running sum of its
 * step times its stepping factor, mirrored in X on the left half. Form symbols attached to a step
 * choose the line function (narrowing, widening, multi-step variants), and values are written only
 * where they differ from the grading defaults. Every knitting element key used this way is
 * collected in _usedKnittingElementKeys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.Business
{
    internal partial class CreateShapeFromPattern : ICreateShapeFromPattern
    {
        /// <summary>
        /// Builds the lines for both halves of shapeElement and returns false as soon as
        /// InsertMainLine cannot supply keys; lines inserted before that point stay in the tables.
        /// The final Y of a half can be compared with fabricPieceHeight, so a step ending on that
        /// height is treated as the top edge.
        /// </summary>
        private bool InsertLinesInShapeElement(IShapeElementData shapeElement,
            List<MainLineSteps> leftSteps, List<MainLineSteps> rightSteps, Position<int> anchorPosition, 
            int fabricPieceHeight)
        {
            // Grading defaults are the baseline; most of the settings below are written to a line
            // only when the pattern value differs from them, so the line keeps following the
            // default otherwise.
            IDefaultShapeLineValueData defaultShapeLineValues =
                shapeElement.SingleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues;
            // Steps whose absolute X reaches this width turn off the dynamic line function on
            // narrowing and widening lines.
            ushort bindOffFromStepWidth = defaultShapeLineValues.BindingOffFromStepWidth;

            // Needed only to resolve the module region host of a knitting element key when a
            // default filling is stored as an id instead of a key.
            IModuleCollection moduleCollection = SinglePatternDataViewModel.OrderDataViewModel
                .PatternCollectionViewModel.PatternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection;
            var tableStitchLengthViewModel =
                SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel
                    .TableStitchLengthViewModel;

            // One stitch length key is shared by every line created in this call and handed to
            // SetBorderData.
            Key16 tableStitchLengthKey;

            // The first existing table item is reused; only an empty table gets a new item, so
            // repeated calls do not keep adding items.
            if (tableStitchLengthViewModel.Items.Any())
            {
                tableStitchLengthKey = tableStitchLengthViewModel.Items.First().Key;
            }
            else
            {
                var newTableItem = tableStitchLengthViewModel.CreateItem();
                tableStitchLengthViewModel.AddItem(newTableItem);
                tableStitchLengthKey = newTableItem.Key;
            }

            // Iterates every LineLocation value; LeftHalf takes leftSteps and every other value
            // takes rightSteps.
            foreach (LineLocation lineLocation in Enum.GetValues(typeof(LineLocation)))
            {
                List<MainLineSteps> steppingData = lineLocation == LineLocation.LeftHalf ? leftSteps : rightSteps;
                // Position restarts at the anchor for each half, so both halves grow outward from
                // the same point.
                Position<int> absoluteShapeLinePosition = anchorPosition;
                int xMultiplicator = lineLocation == LineLocation.LeftHalf ? -1 : 1;

                for (int i = 0; i < steppingData.Count; i++)
                {
                    MainLineSteps mainLineSteps = steppingData[i];
                    // The line is created and registered before its data is known, so a null
                    // result means the key tables are full.
                    ITableItemRefShapeLine? shapeLine = InsertMainLine(shapeElement, lineLocation);

                    if (shapeLine == null)
                    {
                        return false;
                    }

                    // The position advanced here is the end of the current line and becomes the
                    // start of the next one. Example on the right half from anchor (0,0): step
                    // (2,1) with factor 3 ends at (6,3); a following step (1,2) with factor 2 ends
                    // at (8,7). On the left half the first end point would be (-6,3).
                    absoluteShapeLinePosition = new Position<int>(
                        absoluteShapeLinePosition.X + mainLineSteps.StepWithFormData.StepX * mainLineSteps.StepWithFormData.SteppingFactor * xMultiplicator,
                        absoluteShapeLinePosition.Y + mainLineSteps.StepWithFormData.StepY * mainLineSteps.StepWithFormData.SteppingFactor);

                    // Only the last step of a half can be a completion line, and only if it is
                    // horizontal (StepY 0).
                    if ((i + 1 == steppingData.Count) && (mainLineSteps.StepWithFormData.StepY == 0))
                    {
                        shapeLine.IsCompletionLine = true;
                    }

                    // Border data is set before the function type so the function settings below
                    // are applied on top of it.
                    SetBorderData(mainLineSteps.StepWithFormData, shapeLine, defaultShapeLineValues, tableStitchLengthKey, shapeElement);

                    // A step without form symbols keeps the dynamic line function that
                    // InsertMainLine switched on.
                    if (mainLineSteps.StepWithFormData.FormSymbolDataList.Count == 0)
                    {
                        if (false /* other version: shapeElement.ShapeElementType == ShapeElementType.Head */ && mainLineSteps.StepWithFormData.StepY == 0 && shapeLine.LineSizeXInStitches < 0)
                        {
                            shapeLine.IsDynamicLineFunction = false;
                            shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                        }

                        //Check formmodule raster forms
                        if (_creationType == CreationType.CheckRasterForm && mainLineSteps.StepWithFormData.StepX != 0 && absoluteShapeLinePosition.Y != fabricPieceHeight)
                        {
                            // In raster form checking mode, only steps that move horizontally and
                            // do not end on the fabric piece height get default form module
                            // parameters; the last argument marks the first line of the half.
                            SetDefaultFormModuleParameter(shapeElement, shapeLine, mainLineSteps, i == 0);
                        }
                    }
                    else
                    {
                        // Only the first form symbol of a step chooses the module type and
                        // knitting element key; the full list matters only for the multi-step
                        // cases.
                        FormSymbolData formSymbolData = mainLineSteps.StepWithFormData.FormSymbolDataList.First();
                        KeKey16 keKey = formSymbolData.KeKey;
                        ModuleTypes keType = formSymbolData.KeType;

                        switch (keType)
                        {
                            // A single narrowing symbol gives a plain narrowing line.
                            case ModuleTypes.NarrowingFormModule:
                                shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;

                                // A default stored as a key is compared key against key; a default
                                // stored as an id is compared against the id of the region host
                                // that the module collection finds for the symbol's key. In both
                                // cases the filling is overridden only on a mismatch.
                                if (defaultShapeLineValues.NarrowingFillingUnionKeyOrId.IsKey)
                                {
                                    if (defaultShapeLineValues.NarrowingFillingUnionKeyOrId.Key.Key !=
                                        keKey.UnFlaggedKey.Key)
                                    {
                                        shapeLine.Narrowing.FillingUnionKeyOrId =
                                            new UnionKeKeyOrId(keKey.UnFlaggedKey);
                                    }
                                }
                                else if (defaultShapeLineValues.NarrowingFillingUnionKeyOrId.Id != moduleCollection
                                             .GetModuleRegionHost(keKey.UnFlaggedKey)?.Id)
                                {
                                    shapeLine.Narrowing.FillingUnionKeyOrId =
                                        new UnionKeKeyOrId(keKey.UnFlaggedKey);
                                }

                                // The key is recorded whether or not it differs from the default,
                                // so the used set lists every element the pattern references.
                                _usedKnittingElementKeys.Add(keKey.UnFlaggedKey.Key);

                                if (defaultShapeLineValues.NarrowingWidth != (ushort)formSymbolData.FunctionWidth)
                                {
                                    shapeLine.Narrowing.Width = (ushort)formSymbolData.FunctionWidth;
                                }

                                // Compares whether the default is underlying with whether the
                                // symbol is underlying. Example: default Overlying and an
                                // underlying symbol give false != true, so the line is set to
                                // Underlying; equal looks leave the default.
                                if (defaultShapeLineValues.NarrowingShapeNarrowingLook == ShapeNarrowingLook.Underlying !=
                                    formSymbolData.IsUnderlying)
                                {
                                    shapeLine.Narrowing.ShapeNarrowingLook = formSymbolData.IsUnderlying
                                        ? ShapeNarrowingLook.Underlying
                                        : ShapeNarrowingLook.Overlying;
                                }

                                // Example: with a threshold of 4, a step of -5 stitches has
                                // absolute value 5 and turns the dynamic line function off; a step
                                // of 3 leaves it on.
                                if (Math.Abs(mainLineSteps.StepWithFormData.StepX) >= bindOffFromStepWidth)
                                {
                                    shapeLine.IsDynamicLineFunction = false;
                                }

                                break;
                            // Widening mirrors the narrowing case for filling and width, but sets
                            // no look and no dynamic threshold.
                            case ModuleTypes.WideningFormModule:
                                shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;

                                if (defaultShapeLineValues.WideningFillingUnionKeyOrId.IsKey)
                                {
                                    if (defaultShapeLineValues.WideningFillingUnionKeyOrId.Key.Key !=
                                        keKey.UnFlaggedKey.Key)
                                    {
                                        shapeLine.Widening.FillingUnionKeyOrId =
                                            new UnionKeKeyOrId(keKey.UnFlaggedKey);
                                    }
                                }
                                else if (defaultShapeLineValues.WideningFillingUnionKeyOrId.Id != moduleCollection
                                             .GetModuleRegionHost(keKey.UnFlaggedKey)?.Id)
                                {
                                    shapeLine.Widening.FillingUnionKeyOrId =
                                        new UnionKeKeyOrId(keKey.UnFlaggedKey);
                                }

                                _usedKnittingElementKeys.Add(keKey.UnFlaggedKey.Key);

                                if (defaultShapeLineValues.WideningWidth != (ushort)formSymbolData.FunctionWidth)
                                {
                                    shapeLine.Widening.Width = (ushort)formSymbolData.FunctionWidth;
                                }

                                break;
                            case ModuleTypes.BindOffFormModule:
                                if (false /* other version: shapeElement.ShapeElementType is ShapeElementType.Head or ShapeElementType.Right or ShapeElementType.Collar */)
                                {
                                    shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;

                                    if (defaultShapeLineValues.BindOffKnittingElement.IsKey)
                                    {
                                        if (defaultShapeLineValues.BindOffKnittingElement.Key.Key !=
                                            keKey.UnFlaggedKey.Key)
                                        {
                                            shapeLine.BindOffKnittingElement =
                                                new UnionKeKeyOrId(keKey.UnFlaggedKey);
                                        }
                                    }
                                    else if (defaultShapeLineValues.BindOffKnittingElement.Id != moduleCollection
                                                 .GetModuleRegionHost(keKey.UnFlaggedKey)?.Id)
                                    {
                                        shapeLine.BindOffKnittingElement =
                                            new UnionKeKeyOrId(keKey.UnFlaggedKey);
                                    }
                                }

                                // The bind-off symbol's knitting element key is recorded in the
                                // used set.
                                _usedKnittingElementKeys.Add(keKey.UnFlaggedKey.Key);

                                break;
                            // Several symbols on one step give an explicit multi-step narrowing; a
                            // single symbol falls back to a plain narrowing in the else branch.
                            case ModuleTypes.MultiNarrowingFormModule:
                                if (mainLineSteps.StepWithFormData.FormSymbolDataList.Count > 1)
                                {
                                    // Multi-step lines are static and non-automatic, so their
                                    // items come from the pattern instead of being computed.
                                    shapeLine.IsDynamicLineFunction = false;
                                    shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.MultiStepNarrowing;
                                    shapeLine.MultiStepNarrowing.IsAutomatic = false;

                                    if (defaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId.IsKey)
                                    {
                                        if (defaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId.Key.Key !=
                                            keKey.UnFlaggedKey.Key)
                                        {
                                            shapeLine.MultiStepNarrowing.FillingUnionKeyOrId =
                                                new UnionKeKeyOrId(keKey.UnFlaggedKey);
                                        }
                                    }
                                    else if (defaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId.Id !=
                                             moduleCollection.GetModuleRegionHost(keKey.UnFlaggedKey)?.Id)
                                    {
                                        shapeLine.MultiStepNarrowing.FillingUnionKeyOrId =
                                            new UnionKeKeyOrId(keKey.UnFlaggedKey);
                                    }

                                    _usedKnittingElementKeys.Add(keKey.UnFlaggedKey.Key);

                                    // The look of the whole multi-step narrowing is taken from the
                                    // first symbol, with no comparison against the default.
                                    shapeLine.MultiStepNarrowing.ShapeNarrowingLook = formSymbolData.IsUnderlying
                                        ? ShapeNarrowingLook.Underlying
                                        : ShapeNarrowingLook.Overlying;

                                    // Items are built only when the step width equals the sum of
                                    // the symbols' overlap widths. Example: overlaps 2 and 3 with
                                    // StepX -5 give 5 == 5, so two items are created; with StepX
                                    // -4 no item is added and the line keeps its manual multi-step
                                    // setting without items.
                                    if (Math.Abs(mainLineSteps.StepWithFormData.StepX) ==
                                        mainLineSteps.StepWithFormData.FormSymbolDataList.Sum(fs => fs.OverlapWidth))
                                    {
                                        for (ushort j = 0;
                                             j < mainLineSteps.StepWithFormData.FormSymbolDataList.Count;
                                             j++)
                                        {
                                            FormSymbolData multiStepFormSymbolData =
                                                mainLineSteps.StepWithFormData.FormSymbolDataList[j];
                                            IMultiStepNarrowingItemRef item =
                                                shapeLine.MultiStepNarrowing.CreateMultiStepNarrowingItem();

                                            // Each item's distance is the symbol's function width
                                            // and its side follows the half the line belongs to.
                                            item.Distance = (short)multiStepFormSymbolData.FunctionWidth;

                                            item.ShapeNarrowingLook = multiStepFormSymbolData.IsUnderlying
                                                ? ShapeNarrowingLook.Underlying
                                                : ShapeNarrowingLook.Overlying;

                                            item.Side = shapeLine.LineLocationForMainLine == LineLocation.LeftHalf
                                                ? MultiStepSide.Left
                                                : MultiStepSide.Right;

                                            // Item index is the symbol's position in the list;
                                            // every item sits on the first stepping row.
                                            item.Index = j;
                                            item.SteppingRowIndex = 1;
                                            switch (multiStepFormSymbolData.OverlapWidth)
                                            {
                                                case 0:
                                                    item.ShapeOverlapWidthNarrowing =
                                                        ShapeOverlapWidthNarrowing.Automatic;
                                                    break;
                                                case 1:
                                                case 2:
                                                case 3:
                                                case 4:
                                                case 5:
                                                case 6:
                                                    item.ShapeOverlapWidthNarrowing =
                                                        (ShapeOverlapWidthNarrowing)multiStepFormSymbolData
                                                            .OverlapWidth;
                                                    break;
                                            }

                                            item.ShapeOverlapWidthNarrowing =
                                                (ShapeOverlapWidthNarrowing)multiStepFormSymbolData.OverlapWidth;
                                            shapeLine.MultiStepNarrowing.AddMultiStepNarrowingItem(item, false);
                                        }
                                    }
                                }
                                else
                                {
                                    // Single-symbol case: the filling is set from the symbol's key
                                    // in every case, without comparing with the default.
                                    shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                                    shapeLine.Narrowing.FillingUnionKeyOrId = (UnionKeKeyOrId)formSymbolData.KeKey;
                                    _usedKnittingElementKeys.Add(keKey.UnFlaggedKey.Key);
                                    shapeLine.Narrowing.ShapeNarrowingLook = formSymbolData.IsUnderlying
                                        ? ShapeNarrowingLook.Underlying
                                        : ShapeNarrowingLook.Overlying;

                                    if (defaultShapeLineValues.NarrowingWidth != (ushort)formSymbolData.FunctionWidth)
                                    {
                                        shapeLine.Narrowing.Width = (ushort)formSymbolData.FunctionWidth;
                                    }

                                    if (defaultShapeLineValues.NarrowingShapeNarrowingLook ==
                                        ShapeNarrowingLook.Underlying != formSymbolData.IsUnderlying)
                                    {
                                        shapeLine.Narrowing.ShapeNarrowingLook = formSymbolData.IsUnderlying
                                            ? ShapeNarrowingLook.Underlying
                                            : ShapeNarrowingLook.Overlying;
                                    }

                                    // Unlike the plain narrowing case, the dynamic flag is written
                                    // in both directions here: static at or above the threshold,
                                    // dynamic below it.
                                    if (Math.Abs(mainLineSteps.StepWithFormData.StepX) >= bindOffFromStepWidth)
                                    {
                                        shapeLine.IsDynamicLineFunction = false;
                                    }
                                    else
                                    {
                                        shapeLine.IsDynamicLineFunction = true;
                                    }
                                }

                                break;
                            // Same structure as multi-step narrowing: several symbols give
                            // explicit items, a single symbol gives a plain widening.
                            case ModuleTypes.MultiWideningFormModule:
                                if (mainLineSteps.StepWithFormData.FormSymbolDataList.Count > 1)
                                {
                                    shapeLine.IsDynamicLineFunction = false;
                                    shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.MultiStepWidening;
                                    shapeLine.MultiStepWidening.IsAutomatic = false;

                                    if (defaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId.IsKey)
                                    {
                                        if (defaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId.Key.Key !=
                                            keKey.UnFlaggedKey.Key)
                                        {
                                            shapeLine.MultiStepWidening.FillingUnionKeyOrId =
                                                new UnionKeKeyOrId(keKey.UnFlaggedKey);
                                        }
                                    }
                                    else if (defaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId.Id !=
                                             moduleCollection.GetModuleRegionHost(keKey.UnFlaggedKey)?.Id)
                                    {
                                        shapeLine.MultiStepWidening.FillingUnionKeyOrId =
                                            new UnionKeKeyOrId(keKey.UnFlaggedKey);
                                    }

                                    _usedKnittingElementKeys.Add(keKey.UnFlaggedKey.Key);

                                    // Same width check as for narrowing: items exist only when the
                                    // absolute step width matches the summed overlap widths.
                                    if (Math.Abs(mainLineSteps.StepWithFormData.StepX) ==
                                        mainLineSteps.StepWithFormData.FormSymbolDataList.Sum(fs => fs.OverlapWidth))
                                    {
                                        for (ushort j = 0;
                                             j < mainLineSteps.StepWithFormData.FormSymbolDataList.Count;
                                             j++)
                                        {
                                            FormSymbolData multiStepFormSymbolData =
                                                mainLineSteps.StepWithFormData.FormSymbolDataList[j];
                                            IMultiStepWideningItemRef item =
                                                shapeLine.MultiStepWidening.CreateMultiStepWideningItem();

                                            // Widening items get distance, side, index and
                                            // stepping row; no look is set on them.
                                            item.Distance = (short)multiStepFormSymbolData.FunctionWidth;

                                            item.Side = shapeLine.LineLocationForMainLine == LineLocation.LeftHalf
                                                ? MultiStepSide.Left
                                                : MultiStepSide.Right;

                                            item.Index = j;
                                            item.SteppingRowIndex = 1;
                                            shapeLine.MultiStepWidening.AddMultiStepWideningItem(item);
                                        }
                                    }
                                }
                                else
                                {
                                    // The single-symbol widening always takes the symbol's key as
                                    // filling and decides the dynamic flag by the bind-off
                                    // threshold.
                                    shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                                    shapeLine.Widening.FillingUnionKeyOrId = (UnionKeKeyOrId)formSymbolData.KeKey;
                                    _usedKnittingElementKeys.Add(keKey.UnFlaggedKey.Key);

                                    if (defaultShapeLineValues.WideningWidth != (ushort)formSymbolData.FunctionWidth)
                                    {
                                        shapeLine.Widening.Width = (ushort)formSymbolData.FunctionWidth;
                                    }

                                    if (Math.Abs(mainLineSteps.StepWithFormData.StepX) >= bindOffFromStepWidth)
                                    {
                                        shapeLine.IsDynamicLineFunction = false;
                                    }
                                    else
                                    {
                                        shapeLine.IsDynamicLineFunction = true;
                                    }
                                }

                                break;
                        }
                    }

                    // Stored stepping follows the element's direction and not the half: for a
                    // decreasing element a step of +2 is stored as -2 on both halves, while the
                    // position above is mirrored by half.
                    shapeLine.LineSteppingXInStitches = shapeElement.IsIncreasing
                        ? mainLineSteps.StepWithFormData.StepX
                        : -mainLineSteps.StepWithFormData.StepX;
                    shapeLine.LineSteppingYInStitches = mainLineSteps.StepWithFormData.StepY;
                    shapeLine.SteppingFactor = mainLineSteps.StepWithFormData.SteppingFactor;
                    // Sizes are the stored stepping times the factor. Example: stored stepping -2
                    // with factor 3 gives a line size of -6 stitches; StepY 1 gives a size of 3.
                    shapeLine.LineSizeXInStitches =
                        shapeLine.LineSteppingXInStitches * mainLineSteps.StepWithFormData.SteppingFactor;
                    shapeLine.LineSizeYInStitches =
                        shapeLine.LineSteppingYInStitches * mainLineSteps.StepWithFormData.SteppingFactor;
                    // Each line stores its end point, the cumulative position computed at the top
                    // of the loop.
                    shapeLine.AbsolutePositionInStitches = absoluteShapeLinePosition;
                }
            }

            // Reached only when every step of every half received a line.
            return true;
        }
        
        private static void SetNeckAnchor(ISingleShapeDataViewModel singleShape)
        {
            IEnumerable<IShapeElementDataViewModel> shapeElementDataViewModels =
                singleShape.ShapeElementCollection.Where(se => false /* other version: se.ShapeElementType == ShapeElementType.Right */);

            foreach (IShapeElementDataViewModel shapeElementDataViewModel in shapeElementDataViewModels)
            {
                ITableItemShapeLineViewModel? baseShapeLine = singleShape.BaseShapeElementDataViewModel
                    .TableItemShapeLineCollection.FirstOrDefault(sl =>
                        sl.LineLocationForMainLine == LineLocation.LeftHalf && sl.IsCompletionLine);
                ITableItemShapeLineViewModel? shapeLine = shapeElementDataViewModel.TableItemShapeLineCollection
                    .FirstOrDefault(sl =>
                        sl.LineLocationForMainLine == LineLocation.LeftHalf && sl.IsCompletionLine);

                if (baseShapeLine != null && shapeLine != null)
                {
                    shapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalGradingPointKey =
                        shapeLine.TableItemGradingPointViewModel.Key;

                    shapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalGradingPointKeyOfBaseElement =
                        baseShapeLine.TableItemGradingPointViewModel.Key;

                    shapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalGradingPointKey =
                        shapeLine.TableItemGradingPointViewModel.Key;

                    shapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalGradingPointKeyOfBaseElement =
                        baseShapeLine.TableItemGradingPointViewModel.Key;

                    shapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalOffsetInStitches = 0;
                }
            }
        }

        /// <summary>
        /// Walks the rows of _formSymbols in order, where the row index is the pattern row, and
        /// visits each form symbol of a row in list order.
        /// </summary>
        private void AddFormModuleShapeMarks(FabricPieceStepping fabricPieceStepping, ISingleShapeDataViewModel singleShape)
        {
            for (int i = 0; i < _formSymbols.Length; i++)
            {
                List<FormSymbolData> formSymbolsDataLine = _formSymbols[i];

                // Rows without symbols are skipped before the inner loop.
                if (formSymbolsDataLine.Count == 0)
                {
                    continue;
                }

                for (int j = 0; j < formSymbolsDataLine.Count; j++)
                {
                    FormSymbolData formSymbolData = formSymbolsDataLine[j];

                    if (true /* other version: formSymbolData.KeType != ModuleTypes.Formteil */)
                    {
                        continue;
                    }

                    int positionXShape = formSymbolData.XPosition - fabricPieceStepping.AnchorPositionX;
                    // Lines with no stepping must be added to the value because this line is source for the shape
                    int positionYShape = i - fabricPieceStepping.AnchorPositionY + 1;

                    IShapeElementDataViewModel? anchorShapeMarkAlreadyExists =
                        singleShape.ShapeElementCollection.FirstOrDefault(se =>
                            Math.Abs(se.OriginShapeMarkPointViewModel.AbsolutePositionInStitches.X - positionXShape) < 3 &&
                            Math.Abs(se.OriginShapeMarkPointViewModel.AbsolutePositionInStitches.Y - positionYShape) < 3);

                    if (anchorShapeMarkAlreadyExists != null)
                    {
                        anchorShapeMarkAlreadyExists.OriginShapeMarkPointViewModel.MarkContentKind =
                            MarkContentKind.KnittingElement;
                        anchorShapeMarkAlreadyExists.OriginShapeMarkPointViewModel.Alignment =
                            ShapeSideAnchor.LeftBottom;
                        anchorShapeMarkAlreadyExists.OriginShapeMarkPointViewModel.KnittingElement =
                            (UnionKeKeyOrId)formSymbolData.KeKey;
                        anchorShapeMarkAlreadyExists.OriginShapeMarkPointViewModel.OffsetXInStitchesAtShapeLine =
                            positionXShape -
                            anchorShapeMarkAlreadyExists.OriginShapeMarkPointViewModel
                                .AbsolutePositionXInStitches;
                        anchorShapeMarkAlreadyExists.OriginShapeMarkPointViewModel.OffsetYInStitchesAtShapeLine =
                            positionYShape -
                            anchorShapeMarkAlreadyExists.OriginShapeMarkPointViewModel
                                .AbsolutePositionYInStitches;
                    }
                    else
                    {
                        ITableItemShapeLineViewModel? markShapeLine = singleShape.TableShapeLineViewModel.Items
                            .FirstOrDefault(sl => Math.Abs(sl.AbsolutePositionXInStitches - positionXShape) < 3 &&
                                                  Math.Abs(sl.AbsolutePositionYInStitches - positionYShape) < 3);

                        if (markShapeLine != null)
                        {
                            ITableItemRefShapeMark? shapeMark = singleShape.TableShapeMarkViewModel.CreateItem();

                            shapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
                            shapeMark.PositionAtShapeLine = ShapeMarkLinePos.AtEndPosition;
                            shapeMark.KnittingElement = (UnionKeKeyOrId)formSymbolData.KeKey;
                            shapeMark.Alignment = ShapeSideAnchor.LeftBottom;
                            shapeMark.OffsetInStitchesAtShapeLine = new Position<int>(
                                positionXShape - markShapeLine.AbsolutePositionXInStitches,
                                positionYShape - markShapeLine.AbsolutePositionYInStitches + 1);

                            markShapeLine.AddLineDependentTableItemShapeMark(shapeMark);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates one shape line together with its own grading point and registers both, or
        /// returns null without creating anything when either key table has no free key.
        /// </summary>
        private ITableItemRefShapeLine? InsertMainLine(IShapeElementData shapeElementData, LineLocation lineLocation)
        {
            ISingleShapeData singleShape = shapeElementData.SingleShape;
            ITableRefGradingPoint tableGradingPoint = singleShape.ShapeCollection.Grading.TableGradingPoint;
            ITableRefShapeLine tableShapeLine = singleShape.TableShapeLine;

            // Grading point keys come from the grading's table and shape line keys from the single
            // shape's table, so the two are allocated independently.
            Key16 gradingPointKey = tableGradingPoint.GetNextFreeMainKey();
            Key16 shapeLineKey = shapeElementData.SingleShape.TableShapeLine.GetFreeMainKey();

            // No valid keys found --> no further generation possible
            if (shapeLineKey.Key == Key16.Empty.Key || gradingPointKey.Key == Key16.Empty.Key)
            {
                return null;
            }

            ITableItemRefShapeLine shapeLine = tableShapeLine.CreateItem();
            shapeLine.Key = shapeLineKey;
            // Defaults are applied first; the dynamic flag and location set after them are
            // therefore not overwritten.
            shapeLine.SetDefaultValues();
            shapeLine.IsDynamicLineFunction = true;
            shapeLine.LineLocationForMainLine = lineLocation;

            ITableItemRefGradingPoint gradingPoint = tableGradingPoint.CreateItem();
            gradingPoint.Key = gradingPointKey;
            // The grading point is bound to the fabric piece of the single shape the line belongs
            // to.
            gradingPoint.FabricPieceKey = singleShape.FabricPieceKey;
            tableGradingPoint.Add(gradingPoint);

            // The line is linked to its grading point, added to the shape line table and its key
            // is registered on the element, so the element lists the line before the caller fills
            // in its data.
            shapeLine.GradingPointKey = gradingPoint.Key;
            tableShapeLine.Add(shapeLine);
            shapeElementData.AddShapeLineKey(shapeLineKey);

            return shapeLine;
        }
    }
}
