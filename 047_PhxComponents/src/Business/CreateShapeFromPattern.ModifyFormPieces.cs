using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business;

partial class CreateShapeFromPattern
{
    /// <summary>
    /// Clean up folded sleeves due to improved section information.
    /// Damaged pattern versions may exhibit steps that were split in a specific manner.
    /// This can lead to situations where a folded part fills the empty space in the vertical direction and forms a segment.
    /// The improved section information of the folded parts separates this segment partially.
    /// The method removes the filling parts of the folded area that form their own segment.
    ///
    /// The <see cref="FoldSleeves"/> method scans all sections of the folded section list. If the folded section does not contain a filling but a base form part of the underlay, the folded section has at least one doubled part (see details also in comment in <see cref="CreateShapeFromPattern.FindStartPointsFoldedSections"/>
    /// - Doubled base form part: does filling fold of the fabric piece exist (with same start key and form piece type KwFormPieceType.Filling and knitting layer 1).
    /// - Doubled fillings part: does doubled base form part on knitting layer 2 exist.
    /// - Delete doubled filling part
    /// </summary>
    private void FoldSleeves()
    {
        var shapeElementStepList = new List<FabricPieceStepping>();
        var addedFoldedPartFabricPieceSteppingIndexList = new List<int>();

        for (int fpsIndex = 0; fpsIndex < _fabricPieceSteppingList.Count; ++fpsIndex)
        {
            // Skip already added parts of the folded area
            if (addedFoldedPartFabricPieceSteppingIndexList.Contains(fpsIndex))
            {
                continue;
            }

            var currentFabricPieceStepping = _fabricPieceSteppingList[fpsIndex];

            // Consider only the base form folded area (and not filling folded areas)
            if (currentFabricPieceStepping.FormPieceType == KwFormPieceType.BaseForm)
            {
                // Uses the larger of the two anchor rows, so the start is taken on whichever layer
                // begins lower.
                var anchorPosY = Math.Max(currentFabricPieceStepping.AnchorPositionY, currentFabricPieceStepping.AnchorPositionYL1);
                // An earlier base form counts as complete only if it ends above this part's
                // anchor. Example: earlier anchors 10 and 12 with height 5 end at 17; a current
                // anchor of 20 gives 17 < 20, so the current part becomes a DoubledPart.
                if (shapeElementStepList.Any(sl => sl.KwLayer == currentFabricPieceStepping.KwLayer && sl.FormPieceType is KwFormPieceType.BaseForm && Math.Max(sl.AnchorPositionY, sl.AnchorPositionYL1) + sl.FabricPieceHeight < anchorPosY))
                {
                    // Already a complete folded part (base form & filling element) exists, therefore extend this part to a doubled element
                    shapeElementStepList.Add(new FabricPieceStepping
                    {
                        LeftFormDataSteps = currentFabricPieceStepping.LeftFormDataSteps,
                        RightFormDataSteps = currentFabricPieceStepping.RightFormDataSteps,
                        ShapeElementStepList = currentFabricPieceStepping.ShapeElementStepList,
                        FormPieceKey = currentFabricPieceStepping.FormPieceKey,
                        AnchorPositionX = currentFabricPieceStepping.AnchorPositionX,
                        AnchorPositionY = currentFabricPieceStepping.AnchorPositionY,
                        AnchorPositionYL1 = currentFabricPieceStepping.AnchorPositionYL1,
                        FabricPieceHeight = currentFabricPieceStepping.FabricPieceHeight,
                        FabricPieceNumber = currentFabricPieceStepping.FabricPieceNumber,
                        StartKeKey = currentFabricPieceStepping.StartKeKey,
                        StartRectangle = currentFabricPieceStepping.StartRectangle,
                        KwLayer = currentFabricPieceStepping.KwLayer,
                        FormPieceType = KwFormPieceType.DoubledPart
                    });
                }
                else
                {
                    shapeElementStepList.Add(currentFabricPieceStepping);
                }
            }
            else
            {
                // Consider only the filling folded areas
                if (currentFabricPieceStepping.KwLayer == KwLayer.L1)
                {
                    // Filling part on knitting layer 2 (overlay) - always add this part because the folded area will always have a doubled filling part on layer 2
                    shapeElementStepList.Add(new FabricPieceStepping
                    {
                        LeftFormDataSteps = currentFabricPieceStepping.LeftFormDataSteps,
                        RightFormDataSteps = currentFabricPieceStepping.RightFormDataSteps,
                        ShapeElementStepList = currentFabricPieceStepping.ShapeElementStepList,
                        FormPieceKey = currentFabricPieceStepping.FormPieceKey,
                        AnchorPositionX = currentFabricPieceStepping.AnchorPositionX,
                        AnchorPositionY = currentFabricPieceStepping.AnchorPositionY,
                        AnchorPositionYL1 = currentFabricPieceStepping.AnchorPositionYL1,
                        FabricPieceHeight = currentFabricPieceStepping.FabricPieceHeight,
                        FabricPieceNumber = currentFabricPieceStepping.FabricPieceNumber,
                        StartKeKey = currentFabricPieceStepping.StartKeKey,
                        StartRectangle = currentFabricPieceStepping.StartRectangle,
                        KwLayer = currentFabricPieceStepping.KwLayer,
                        FormPieceType = currentFabricPieceStepping.FormPieceType == KwFormPieceType.FoldedLeft ? KwFormPieceType.FoldedLeftSecond : KwFormPieceType.FoldedRightSecond
                    });
                }
                else if (currentFabricPieceStepping.FormPieceType == KwFormPieceType.FoldedLeft &&
                         currentFabricPieceStepping.LeftFormDataSteps.Count == 1 &&
                         currentFabricPieceStepping.LeftFormDataSteps.First().StepWithFormData.BorderData.BorderKey.Key == Key16.Empty.Key)
                {
                    //
                    // Find corresponding filling folded area for filling folded area with single step
                    // The folded area does not input a corresponding filling part on knitting layer 1.
                    // Therefore, the folded area is extended to an area with detection of filling part.
                    //

                    for (var nextFpsIndex = fpsIndex + 1; nextFpsIndex < _fabricPieceSteppingList.Count; ++nextFpsIndex)
                    {
                        var nextFabricPieceStepping = _fabricPieceSteppingList[nextFpsIndex];

                        if (nextFabricPieceStepping.FormPieceType == KwFormPieceType.FoldedLeft && nextFabricPieceStepping.FormPieceKey.Key == currentFabricPieceStepping.FormPieceKey.Key &&
                            nextFabricPieceStepping.KwLayer == KwLayer.L1 && nextFabricPieceStepping.LeftFormDataSteps.Count == 1 && nextFabricPieceStepping.ShapeElementStepList.Count <= 0 &&
                            nextFabricPieceStepping.LeftFormDataSteps.First().StepWithFormData.BorderData.BorderKey.Key <= 0)
                        {
                            // Records the partner's index so the outer loop skips it later. The
                            // inner loop starts at fpsIndex + 1, so only partners after the
                            // current part can be taken.
                            addedFoldedPartFabricPieceSteppingIndexList.Add(nextFpsIndex);

                            // stepping directions of current filling folded part needs to be inverted for correct rendering of the complete sleeve
                            var invertedLeftFormDataSteps = InvertBorderDirection(nextFabricPieceStepping.RightFormDataSteps); // invert directions for current stepping data

                            // The current part and its layer 2 partner are merged into one Overlay
                            // entry. The right border and the anchors come from the current part,
                            // while AnchorPositionYL1 and the inverted left border come from the
                            // partner.
                            shapeElementStepList.Add(new FabricPieceStepping
                            {
                                LeftFormDataSteps = invertedLeftFormDataSteps,
                                RightFormDataSteps = currentFabricPieceStepping.RightFormDataSteps,
                                ShapeElementStepList = currentFabricPieceStepping.ShapeElementStepList,
                                FormPieceKey = currentFabricPieceStepping.FormPieceKey,
                                AnchorPositionX = currentFabricPieceStepping.AnchorPositionX,
                                AnchorPositionY = currentFabricPieceStepping.AnchorPositionY,
                                AnchorPositionYL1 = nextFabricPieceStepping.AnchorPositionYL1,
                                FabricPieceHeight = currentFabricPieceStepping.FabricPieceHeight,
                                FabricPieceNumber = currentFabricPieceStepping.FabricPieceNumber,
                                StartKeKey = currentFabricPieceStepping.StartKeKey,
                                StartRectangle = currentFabricPieceStepping.StartRectangle,
                                KwLayer = KwLayer.L0L1,
                                FormPieceType = currentFabricPieceStepping.FormPieceType
                            });
                            // Only the first matching partner is merged. If no partner matches,
                            // nothing is added for the current part in this branch.
                            break;
                        }
                    }
                }
                else if (currentFabricPieceStepping.FormPieceType == KwFormPieceType.FoldedRight &&
                         currentFabricPieceStepping.RightFormDataSteps.Count == 1 &&
                         currentFabricPieceStepping.RightFormDataSteps.First().StepWithFormData.BorderData.BorderKey.Key == Key16.Empty.Key)
                {
                    //
                    // Find corresponding filling folded area for filling folded area with single step
                    // The folded area does not input a corresponding filling part on knitting layer 1.
                    // Therefore, the folded area is extended to an area with detection of filling part.
                    //

                    for (var nextFpsIndex = fpsIndex + 1; nextFpsIndex < _fabricPieceSteppingList.Count; ++nextFpsIndex)
                    {
                        var nextFabricPieceStepping = _fabricPieceSteppingList[nextFpsIndex];

                        if (nextFabricPieceStepping.FormPieceKey.Key == currentFabricPieceStepping.FormPieceKey.Key && nextFabricPieceStepping.KwLayer == KwLayer.L1 &&
                            nextFabricPieceStepping.RightFormDataSteps.Count == 1 &&
                            nextFabricPieceStepping.ShapeElementStepList.Count <= 0 && nextFabricPieceStepping.RightFormDataSteps.First().StepWithFormData.BorderData.BorderKey.Key <= 0)
                        {
                            // Records the partner's index so the outer loop does not add it again
                            // as a layer 2 filling.
                            addedFoldedPartFabricPieceSteppingIndexList.Add(nextFpsIndex);

                            // stepping directions of current filling folded part needs to be inverted for correct rendering of the complete sleeve
                            var invertedRightFormDataSteps = InvertBorderDirection(nextFabricPieceStepping.LeftFormDataSteps); // invert directions for current stepping data

                            // This mirrors the FoldedLeft case with the sides swapped. The
                            // partner's left border is inverted and used as the right border of
                            // the merged Overlay entry.
                            shapeElementStepList.Add(new FabricPieceStepping
                            {
                                LeftFormDataSteps = currentFabricPieceStepping.LeftFormDataSteps,
                                RightFormDataSteps = invertedRightFormDataSteps,
                                ShapeElementStepList = currentFabricPieceStepping.ShapeElementStepList,
                                FormPieceKey = currentFabricPieceStepping.FormPieceKey,
                                AnchorPositionX = currentFabricPieceStepping.AnchorPositionX,
                                AnchorPositionY = currentFabricPieceStepping.AnchorPositionY,
                                AnchorPositionYL1 = nextFabricPieceStepping.AnchorPositionYL1,
                                FabricPieceHeight = currentFabricPieceStepping.FabricPieceHeight,
                                FabricPieceNumber = currentFabricPieceStepping.FabricPieceNumber,
                                StartKeKey = currentFabricPieceStepping.StartKeKey,
                                StartRectangle = currentFabricPieceStepping.StartRectangle,
                                KwLayer = KwLayer.L0L1,
                                FormPieceType = currentFabricPieceStepping.FormPieceType
                            });
                            break;
                        }
                    }
                }
                else
                {
                    // Any other filling on a layer other than Layer2 is relabelled as a second
                    // fold part. Every type except FoldedLeft maps to FoldedRightSecond.
                    shapeElementStepList.Add(new FabricPieceStepping
                    {
                        LeftFormDataSteps = currentFabricPieceStepping.LeftFormDataSteps,
                        RightFormDataSteps = currentFabricPieceStepping.RightFormDataSteps,
                        ShapeElementStepList = currentFabricPieceStepping.ShapeElementStepList,
                        FormPieceKey = currentFabricPieceStepping.FormPieceKey,
                        AnchorPositionX = currentFabricPieceStepping.AnchorPositionX,
                        AnchorPositionY = currentFabricPieceStepping.AnchorPositionY,
                        AnchorPositionYL1 = currentFabricPieceStepping.AnchorPositionYL1,
                        FabricPieceHeight = currentFabricPieceStepping.FabricPieceHeight,
                        FabricPieceNumber = currentFabricPieceStepping.FabricPieceNumber,
                        StartKeKey = currentFabricPieceStepping.StartKeKey,
                        StartRectangle = currentFabricPieceStepping.StartRectangle,
                        KwLayer = currentFabricPieceStepping.KwLayer,
                        FormPieceType = currentFabricPieceStepping.FormPieceType == KwFormPieceType.FoldedLeft ? KwFormPieceType.FoldedLeftSecond : KwFormPieceType.FoldedRightSecond
                    });
                }
            }
        }

        // The rebuilt list replaces the old one. New entries still share their step lists with the
        // original entries, because those lists are assigned as they are.
        _fabricPieceSteppingList = shapeElementStepList;
    }

    /// <summary>
    /// method to change border direction for pattern shape building in order to use them with changed border direction in the opposite sleeve part
    /// </summary>
    /// <param name="sourceMainLineStepList">list with stepping steps with form data</param>
    /// <returns>stepping list with changed direction of the borders</returns>
    private List<MainLineSteps> InvertBorderDirection(List<MainLineSteps> sourceMainLineStepList)
    {
        // A new BorderData is created for every step, so the source steps keep their direction.
        // Only ToRight is flipped, and every other value, including nested lists, is assigned as
        // it is.
        var invertedSteppingFormDataSteps = new List<MainLineSteps>();
        foreach (var sourceMainLineStep in sourceMainLineStepList)
        {
            var x = sourceMainLineStep;
            invertedSteppingFormDataSteps.Add(new MainLineSteps
            {
                CurveType = x.CurveType,
                StepWithFormData = new StepWithFormData
                {
                    BorderData = new BorderData
                    {
                        BorderKey = x.StepWithFormData.BorderData.BorderKey,
                        FadeOutWidth = x.StepWithFormData.BorderData.FadeOutWidth,
                        FrontStitchLengthWidth = x.StepWithFormData.BorderData.FrontStitchLengthWidth,
                        RearStitchLengthWidth = x.StepWithFormData.BorderData.RearStitchLengthWidth,
                        ToRight = !x.StepWithFormData.BorderData.ToRight,
                        XPosition = x.StepWithFormData.BorderData.XPosition
                    },
                    FormSymbolDataList = x.StepWithFormData.FormSymbolDataList,
                    StepX = x.StepWithFormData.StepX,
                    StepY = x.StepWithFormData.StepY,
                    MultiStepWidth = x.StepWithFormData.MultiStepWidth,
                    SteppingFactor = x.StepWithFormData.SteppingFactor
                },
                IsAutoType = x.IsAutoType,
                MinStepHeight = x.MinStepHeight,
                MinStepHeightEnd = x.MinStepHeightEnd,
                StepWidth = x.StepWidth,
                SteppingHeightKind = x.SteppingHeightKind,
                SubLines = x.SubLines
            });
        }

        return invertedSteppingFormDataSteps;
    }

    private void GetL1Separations()
    {
        var designState = SinglePatternDataViewModel.DesignState;
        // Counts only rows whose knitting layer is not Layer1. The counter is incremented before
        // use, so the first such row maps to shape row 1.
        var rowIndex = 0;
        for (var row = 0; row < designState.NrOfRows; row++)
        {
            var rowData = designState.Rows[row];
            if (rowData.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer != KwLayer.L1)
            {
                rowIndex++;
                if (rowData.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).Occurrences.Any(fFlag => (fFlag & FormFlags.BasicSeparation) != 0))
                {
                    // Counts only Layer2 columns. A separation flag on any other column is written
                    // at the current Layer2 count. Example: with columns Layer2, Layer2, other,
                    // the flag of the third column lands at colIndex 2.
                    var colIndex = 0;
                    rowData.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out var formFlags);
                    // Iterates over the length of the flag buffer, not over the number of design
                    // columns.
                    for (var col = 0; col < formFlags.Length; col++)
                    {
                        var columnData = designState.GetColumnByIndex(col);
                        if (columnData.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer == KwLayer.L1)
                        {
                            colIndex++;
                        }
                        else
                        {
                            if ((formFlags[col] & FormFlags.BasicSeparation) != 0)
                            {
                                // The flag is ORed in, so the shape information already stored at
                                // this cell is kept.
                                _shapeInfoArray[rowIndex * _enlargedWidth + colIndex] |= ShapeInfoType.Separation;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// flood fill of the shape information, replacing all connected entries of the source type by the target type
    /// </summary>
    private void FillOutsideForm(int x, int y, ShapeInfoType sourceIndex, ShapeInfoType targetIndex)
    {
        // An explicit stack is used instead of recursion, so large areas do not deepen the call
        // stack. Neighbours are pushed without a bounds check and filtered when they are popped.
        var pointStack = new Stack<Tuple<int, int>>();
        pointStack.Push(new Tuple<int, int>(x, y));
        while (pointStack.Count > 0)
        {
            var point = pointStack.Pop();
            // Positions outside the array report OutsideForm, which is compared against
            // sourceIndex like any other value.
            if (GetIndex(point.Item1, point.Item2, _shapeInfoArray, _enlargedWidth, _enlargedHeight) == sourceIndex)
            {
                var posX = point.Item1;
                var posY = point.Item2;
                // Overwriting the cell with the target means it no longer matches the source,
                // which ends the fill there as long as the source and target differ.
                _shapeInfoArray[posY * _enlargedWidth + posX] = targetIndex;
                pointStack.Push(new Tuple<int, int>(posX, posY + 1));
                pointStack.Push(new Tuple<int, int>(posX, posY - 1));
                pointStack.Push(new Tuple<int, int>(posX + 1, posY));
                pointStack.Push(new Tuple<int, int>(posX - 1, posY));
            }
        }
    }

    /// <summary>
    /// flood fill (4-neighbourhood) of the pixel array, replacing all connected source values by the target value
    /// </summary>
    private void Fill4Stack(int x, int y, byte[] pixels, byte sourceIndex, byte targetIndex)
    {
        // If the source and target are equal, filled cells would keep matching the source and the
        // fill would never end.
        if (sourceIndex == targetIndex)
        {
            return;
        }

        var pointStack = new Stack<Tuple<int, int>>();
        pointStack.Push(new Tuple<int, int>(x, y));
        while (pointStack.Count > 0)
        {
            var point = pointStack.Pop();
            // The byte overload returns -1 outside the array, which never equals a byte, so
            // positions off the edge are dropped.
            if (GetIndex(point.Item1, point.Item2, pixels, _enlargedWidth, _enlargedHeight) == sourceIndex)
            {
                var posX = point.Item1;
                var posY = point.Item2;
                pixels[posY * _enlargedWidth + posX] = targetIndex;
                pointStack.Push(new Tuple<int, int>(posX, posY + 1));
                pointStack.Push(new Tuple<int, int>(posX, posY - 1));
                pointStack.Push(new Tuple<int, int>(posX + 1, posY));
                pointStack.Push(new Tuple<int, int>(posX - 1, posY));
            }
        }
    }

    /// <summary>
    /// flood fill (4-neighbourhood) of the pixel array that does not cross form piece divisions in horizontal direction
    /// </summary>
    private void Fill4StackKw(int x, int y, byte[] pixels, byte sourceIndex, byte targetIndex)
    {
        var pointStack = new Stack<Tuple<int, int>>();
        pointStack.Push(new Tuple<int, int>(x, y));
        while (pointStack.Count > 0)
        {
            var point = pointStack.Pop();
            if (GetIndex(point.Item1, point.Item2, pixels, _enlargedWidth, _enlargedHeight) == sourceIndex)
            {
                var posX = point.Item1;
                var posY = point.Item2;
                pixels[posY * _enlargedWidth + posX] = targetIndex;
                // Vertical moves ignore divisions, so a fill may still pass up or down alongside a
                // division column.
                pointStack.Push(new Tuple<int, int>(posX, posY + 1));
                pointStack.Push(new Tuple<int, int>(posX, posY - 1));
                // A cell carrying FormPieceDivision is filled but never left towards the right.
                if ((_shapeInfoArray[posY * _enlargedWidth + posX] & ShapeInfoType.FormPieceDivision) == 0)
                {
                    pointStack.Push(new Tuple<int, int>(posX + 1, posY));
                }

                // Moving left is blocked when the left neighbour carries the division flag. A
                // division therefore bounds a piece on its right side in both directions.
                if ((_shapeInfoArray[posY * _enlargedWidth + posX - 1] & ShapeInfoType.FormPieceDivision) == 0)
                {
                    pointStack.Push(new Tuple<int, int>(posX - 1, posY));
                }
            }
        }
    }

    /// <summary>
    /// fills the neck area of the fabric piece, not going below the start row
    /// </summary>
    private void FillNeck(int x, int y, byte fabricPiece)
    {
        var pointStack = new Stack<Tuple<int, int>>();
        pointStack.Push(new Tuple<int, int>(x, y));
        // Neck cells are marked as both inside the shape and neck.
        var neckShapeInfo = ShapeInfoType.None;
        neckShapeInfo |= ShapeInfoType.InsideShape;
        neckShapeInfo |= ShapeInfoType.Neck;
        while (pointStack.Count > 0)
        {
            var point = pointStack.Pop();
            // Only cells with fabric piece 0 are taken. Writing fabricPiece marks each cell as
            // visited.
            if (GetIndex(point.Item1, point.Item2, _fabricPieceArray, _enlargedWidth, _enlargedHeight) == 0)
            {
                var posX = point.Item1;
                var posY = point.Item2;
                _fabricPieceArray[posY * _enlargedWidth + posX] = fabricPiece;
                // The shape information is replaced outright, not ORed, so earlier flags on these
                // cells are lost.
                _shapeInfoArray[posY * _enlargedWidth + posX] = neckShapeInfo;
                // Rows greater than the start row y are never entered, so the neck grows only
                // upward from its start.
                if (posY + 1 <= y)
                {
                    pointStack.Push(new Tuple<int, int>(posX, posY + 1));
                }

                pointStack.Push(new Tuple<int, int>(posX, posY - 1));
                pointStack.Push(new Tuple<int, int>(posX + 1, posY));
                pointStack.Push(new Tuple<int, int>(posX - 1, posY));
            }
        }
    }

    /// <summary>
    /// fills the start hole of the fabric piece, not going above the start row
    /// </summary>
    private void FillStartHole(int x, int y, byte fabricPiece)
    {
        var pointStack = new Stack<Tuple<int, int>>();
        pointStack.Push(new Tuple<int, int>(x, y));
        // Hole cells are marked as both inside the shape and hole.
        var holeShapeInfo = ShapeInfoType.None;
        holeShapeInfo |= ShapeInfoType.InsideShape;
        holeShapeInfo |= ShapeInfoType.Hole;
        while (pointStack.Count > 0)
        {
            var point = pointStack.Pop();
            if (GetIndex(point.Item1, point.Item2, _fabricPieceArray, _enlargedWidth, _enlargedHeight) == 0)
            {
                var posX = point.Item1;
                var posY = point.Item2;
                _fabricPieceArray[posY * _enlargedWidth + posX] = fabricPiece;
                // As in FillNeck, the shape information is replaced rather than combined.
                _shapeInfoArray[posY * _enlargedWidth + posX] = holeShapeInfo;
                pointStack.Push(new Tuple<int, int>(posX, posY + 1));
                // Rows less than the start row y are never entered, so the hole grows only from
                // its start row downward.
                if (posY - 1 >= y)
                {
                    pointStack.Push(new Tuple<int, int>(posX, posY - 1));
                }

                pointStack.Push(new Tuple<int, int>(posX + 1, posY));
                pointStack.Push(new Tuple<int, int>(posX - 1, posY));
            }
        }
    }

    /// <summary>
    /// replaces the connected source fabric piece by the given fabric piece, not going above the start row
    /// </summary>
    private void FillToTop(int x, int y, byte sourceIndex, byte fabricPiece)
    {
        var pointStack = new Stack<Tuple<int, int>>();
        pointStack.Push(new Tuple<int, int>(x, y));
        while (pointStack.Count > 0)
        {
            var point = pointStack.Pop();
            // Only cells holding sourceIndex are replaced. The shape information array is left
            // untouched.
            if (GetIndex(point.Item1, point.Item2, _fabricPieceArray, _enlargedWidth, _enlargedHeight) == sourceIndex)
            {
                var posX = point.Item1;
                var posY = point.Item2;
                _fabricPieceArray[posY * _enlargedWidth + posX] = fabricPiece;
                pointStack.Push(new Tuple<int, int>(posX, posY + 1));
                // Rows above y are skipped, so the piece number is changed only from the start row
                // downward in the array.
                if (posY - 1 >= y)
                {
                    pointStack.Push(new Tuple<int, int>(posX, posY - 1));
                }

                pointStack.Push(new Tuple<int, int>(posX + 1, posY));
                pointStack.Push(new Tuple<int, int>(posX - 1, posY));
            }
        }
    }

    /// <summary>
    /// returns the shape information at the given position or <see cref="ShapeInfoType.OutsideForm"/> outside the array
    /// </summary>
    private static ShapeInfoType GetIndex(int x, int y, ShapeInfoType[] pixels, int width, int height)
    {
        // Any coordinate outside the width and height is reported as OutsideForm, so fills treat
        // the border as outside area.
        if (x < 0 || x >= width || y < 0 || y >= height)
        {
            return ShapeInfoType.OutsideForm;
        }

        return pixels[y * width + x];
    }

    /// <summary>
    /// returns the pixel value at the given position or -1 outside the array
    /// </summary>
    private static int GetIndex(int x, int y, byte[] pixels, int width, int height)
    {
        // -1 lies outside the byte range, so no byte comparison can match a position outside the
        // array.
        if (x < 0 || x >= width || y < 0 || y >= height)
        {
            return -1;
        }

        return pixels[y * width + x];
    }
}
