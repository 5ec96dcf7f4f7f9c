/*
 * Turns knitting shapes into raster form pattern elements and places them into a target pattern
 * state. PositionShapeOnPattern is the main path. It picks or creates a form piece and rasterizes
 * each of two shape cells into a new element. It then remaps that element's evidence messages into
 * target coordinates and folds the element around its centre column, or doubles its rows. Finally
 * it tags every row with a knitting layer and either returns the element or copies it into a
 * target that is enlarged first, with the user's consent. The fold axis lastPositionLeftHalf links
 * FoldShape, FoldRowData and the message X/Y helpers. Separate scans find the first empty or
 * inside-form column or row of a state, filtered by layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Translation;
using Phx.Components.UI.AI.Util.MessageBox;
using System.Windows;
using Phx.Components.UI.Dialogs.Common;

namespace Phx.Components.Business
{
    #region IKwShapeToRasterform

    /// <inheritdoc />
    internal class KwShapeToRasterform : IKwShapeToRasterform
    {
        /// <inheritdoc />
        public AddSingleShapeToSinglePatternResult ConvertShapeToFormAndPlaceOnPattern(ISingleShapeData singleShape, ISinglePatternData singlePattern, bool is1X1, KwLayer? layerToPlaceForm, bool? foldForLeftSide)
        {          
            return AddSingleShapeToSinglePatternResult.Success;
        }

        /// <inheritdoc/>
        /// <param name="positionleftBottom"> All rasterforms in 1x1 are always placed relative to this position.
        /// Higher rasterforms will take in consideration that the pattern maybe ended with few L0 rows and that there some empty space</param>
        public static IList<IPatternElementData> PositionShapeOnPattern(ISinglePatternData singlePattern, IStateDataBase targetState, ShapePositioningData shapePosData, Position<int> positionleftBottom, bool doNotInsertPatternPartToTargetState, byte caFormPiece)
        {
            // Elements are added here only when doNotInsertPatternPartToTargetState is true. On
            // the inserting path a successful call returns this list empty. Both paths return null
            // when form piece creation fails or the user declines to enlarge the target.
            IList<IPatternElementData> patternElementsToReturn = new List<IPatternElementData>();

            // The project is shared by every cell: new elements are created in its collection and
            // it is handed to CreateRasterform and UnFoldJag.
            IPatternProjectData patternProject = singlePattern.PatternProject;

            // Decides which cells are skipped. It is true when the base element has no main line
            // in the left half, or none in the right half, so only shapes with lines on both
            // halves are rasterized. A shape without a base element gives false and is therefore
            // not skipped.
            bool CheckShapeIsUnFold(ISingleShapeData? singleShape) 
            {
                if (singleShape?.BaseShapeElement == null)
                {
                    return false;
                }

                return singleShape?.BaseShapeElement?.ShapeLinesRef.FirstOrDefault(a => a.LineLocationForMainLine == LineLocation.LeftHalf) == null
                    || singleShape?.BaseShapeElement?.ShapeLinesRef.FirstOrDefault(a => a.LineLocationForMainLine == LineLocation.RightHalf) == null;
            }

            // Holds the caller's key unless that key is empty. In that case it is replaced by a
            // newly created piece, and the rasterforms of both cells share that piece.
            var keyOfFormPiece = shapePosData.KeyOfAnExistingformPiece;
            #region Create new formPiece if necessary
            // An empty key means no form piece was chosen. A name is then built from the shape
            // names, made unique against the pattern, and a new piece is created with it.
            if (shapePosData.KeyOfAnExistingformPiece.Key == Key16.Empty.Key)
            {
                IKwFormPieceManager formPieceManager = DependencyInjectionFactory.GetInstance<IKwFormPieceManager>();

                string newFormPieceName = "";

                // Both branches, and the loop further down, read AllShapeInfoElementaryCell at
                // index 0 and 1, so it must hold at least two cells. With only one cell filled,
                // the name is that shape's fabric piece name as stored. With both filled, the
                // names are first passed through GetTextByGID and then joined.
                if (shapePosData.AllShapeInfoElementaryCell[0].SingleShape == null || shapePosData.AllShapeInfoElementaryCell[1].SingleShape == null)
                {
                    foreach (ShapePositioningData.ShapeInfoElementaryCell item in shapePosData.AllShapeInfoElementaryCell)
                    {
                        //take name of the existing shape
                        if (item.SingleShape != null)
                        {
                            // Only one cell can contribute here, so there is never a separator in
                            // this branch.
                            newFormPieceName += item.SingleShape.TableItemFabricPiece.Name;
                        }
                    }
                }
                else
                {
                    foreach (ShapePositioningData.ShapeInfoElementaryCell item in shapePosData.AllShapeInfoElementaryCell)
                    {
                        //take name of the existing shape
                        if (item.SingleShape != null)
                        {
                            if (newFormPieceName != "")
                            {                                
                                // A '+' and the second name are added only when that translated
                                // name differs from the name built so far. Two cells cut from
                                // 'Front' give 'Front', while 'Front' and 'Back' give
                                // 'Front+Back'.
                                if (newFormPieceName != TranslationManager.GetTextByGID(item.SingleShape.TableItemFabricPiece.Name))
                                {
                                    newFormPieceName += "+";
                                    newFormPieceName += TranslationManager.GetTextByGID(item.SingleShape.TableItemFabricPiece.Name);
                                }
                            }
                            else
                            {
                                // The first filled cell starts the name with no separator.
                                newFormPieceName += TranslationManager.GetTextByGID(item.SingleShape.TableItemFabricPiece.Name);
                            }
                        }
                    }
                }

                // Loops until the form piece manager accepts the name. Each pass looks at the last
                // character: a digit below '9' is raised by one, and anything else, '9' included,
                // gets ' 1' appended. Example: 'Front' becomes 'Front 1', then 'Front 2' and so on
                // up to 'Front 9', then 'Front 9 1'.
                if (!formPieceManager.IsNameValidAndUnused(singlePattern, newFormPieceName))
                {
                    do
                    {
                        //he use name off shape with an incremental number
                        if (newFormPieceName.Length == 0)
                        {
                            // An empty name cannot be indexed, so it becomes '0'. The digit rule
                            // in the same pass turns it into '1', which is the first candidate
                            // checked.
                            newFormPieceName = "0";
                        }

                        char lastChar = newFormPieceName[newFormPieceName.Length - 1];
                        // 57 is the character code of '9'. Raising '9' would leave the digit
                        // range, so that case goes to the append branch instead.
                        if (char.IsDigit(lastChar) && lastChar != 57)
                        {
                            lastChar++;
                            // The range expression drops the last character, and the raised digit
                            // takes its place, so the name length stays the same.
                            newFormPieceName = newFormPieceName[..^1] + lastChar;
                        }
                        else
                        {
                            newFormPieceName += " 1";
                        }
                    }
                    while (!formPieceManager.IsNameValidAndUnused(singlePattern, newFormPieceName));
                }

                // caFormPiece is passed on unchanged. It is used only here, when a new piece is
                // created, and not for an existing key.
                keyOfFormPiece = formPieceManager.CreateNewFormPiece(
                singlePattern,
                newFormPieceName,
                caFormPiece);

                // Creation failure ends the method with null before any cell is rasterized or
                // inserted. Callers must test for null, not for an empty list.
                if (keyOfFormPiece.Key == Key16.Empty.Key)
                {
                    return null!;
                }
            }
            #endregion

            // Makes sure the form piece table holds the start entry under
            // ConstantPlacement.KeyForStart, with a translated name and CaFormPiece 31. It is
            // created only once, and later calls leave an existing entry as it is.
            if (!singlePattern.TableFormPiece.ContainsKey(ConstantPlacement.KeyForStart))
            {
                ITableItemRefFormPiece refFormPiece = singlePattern.TableFormPiece.CreateItem(ConstantPlacement.KeyForStart);
                refFormPiece.Name = TranslationManager.Translation["PatternProperties_Start"].ToString()!;
                refFormPiece.CaFormPiece = 31;
            }

            // Exactly two cells are handled, index 0 and then 1. Each filled cell yields its own
            // pattern element, and all of them use the same form piece key.
            for (int i = 0; i <= 1; i++)
            {
                if (shapePosData.AllShapeInfoElementaryCell[i].SingleShape != null)
                {
                    var singleShape = shapePosData.AllShapeInfoElementaryCell[i].SingleShape;
                    //Only Rasterize Shapes which are NOT unfold
                    if (CheckShapeIsUnFold(singleShape!))
                    {
                        // A skipped cell produces no pattern element, no message transfer and no
                        // insertion, and the loop goes on with the next cell.
                        continue;
                    }

                    // A new element is created in the project collection for every processed cell.
                    // It is marked as coming from a raster form, and undo is switched off for its
                    // state before any data is written into it.
                    var newPatternElement = patternProject.PatternElementCollection.CreatePatternElement();
                    newPatternElement.MetaData.Source = PatternElementSource.RasterForm;
                    newPatternElement.StateData.IsUndoAbility = false;
                    IShapeToForm shapeToForm = DependencyInjectionFactory.GetInstance<IShapeToForm>();

                    // Layer and fold side are read per cell, so the two cells can be rasterized in
                    // different modes and folded to different sides.
                    KwLayer layerToPlaceSingleShape = shapePosData.AllShapeInfoElementaryCell[i].LayerToPlaceSingleShape;
                    bool? foldForLeftSideSingleShape = shapePosData.AllShapeInfoElementaryCell[i].FoldForLeftSideSingleShape;

                    // The layer picks the RasterFormMode. L0 and L1 map directly. L0L1 becomes
                    // mode L0L1 only when the fold side is true; false or null give L1L0. Any
                    // other layer value calls CreateRasterform not at all and leaves the element
                    // empty.
                    if (layerToPlaceSingleShape == KwLayer.L0)
                    {
                        shapeToForm.CreateRasterform(singleShape!, newPatternElement, patternProject, singlePattern.TableFormBorderColor, singlePattern.TableFormMarks, keyOfFormPiece, true, RasterFormMode.L0);
                    }

                    if (layerToPlaceSingleShape == KwLayer.L1)
                    {
                        shapeToForm.CreateRasterform(singleShape!, newPatternElement, patternProject, singlePattern.TableFormBorderColor, singlePattern.TableFormMarks, keyOfFormPiece, true, RasterFormMode.L1);
                    }

                    if (layerToPlaceSingleShape == KwLayer.L0L1)
                    {
                        if (foldForLeftSideSingleShape != null && foldForLeftSideSingleShape.Value)
                        {
                            shapeToForm.CreateRasterform(singleShape!, newPatternElement, patternProject, singlePattern.TableFormBorderColor, singlePattern.TableFormMarks, keyOfFormPiece, true, RasterFormMode.L0L1);
                        }
                        else
                        {
                            shapeToForm.CreateRasterform(singleShape!, newPatternElement, patternProject, singlePattern.TableFormBorderColor, singlePattern.TableFormMarks, keyOfFormPiece, true, RasterFormMode.L1L0);
                        }
                    }

                    // The fold axis is the last column of the left half, one left of the form
                    // centre's origin. With an origin X of 4 the axis is 3, so columns 0..3 are
                    // the left half. The value stays 0 without centre info, but then nothing after
                    // the message transfer runs.
                    int lastPositionLeftHalf = 0;

                    if (newPatternElement.FormInfoCenter != null)
                    {
                        lastPositionLeftHalf = newPatternElement.FormInfoCenter.OriginPoint.X - 1;
                    }

                    // Messages are remapped while the element still has its unfolded columns and
                    // rows. The X/Y helpers apply the fold by calculation, and the id lookups in
                    // the transfer read pre-fold indices. Calling this after FoldShape would
                    // mirror positions that are already folded.
                    TransferMessagesFromPatternElementToPattern(targetState, newPatternElement, positionleftBottom, foldForLeftSideSingleShape, layerToPlaceSingleShape, lastPositionLeftHalf);

                    // Without centre info the element stays as rasterized and is neither returned
                    // nor inserted. Its messages were already added to the target by the transfer
                    // above.
                    if (newPatternElement.FormInfoCenter != null)
                    {
                        // Bind-off module keys are cleared before the fold, so FoldRowData copies
                        // only the module keys that remain.
                        RemoveBindOff(newPatternElement.StateData);

                        // A non-null fold side folds the element onto that half, which halves its
                        // width and doubles its rows. A null side with L0L1 only doubles the rows.
                        // A null side with L0 or L1 keeps the geometry unchanged.
                        if (foldForLeftSideSingleShape != null)
                        {
                            FoldShape(newPatternElement.StateData, foldForLeftSideSingleShape.Value, lastPositionLeftHalf, keyOfFormPiece, singlePattern.TableFormBorderColor, singlePattern.TableFormMarks);
                        }
                        else if (layerToPlaceSingleShape == KwLayer.L0L1)
                        {
                            // Only duplicates when providing an L0/L1 form because in that single-row form, each kh becomes part of both row pairs of the output pattern
                            DuplicateHeightOfPatternPart(newPatternElement.StateData);
                        }
                        // This runs after folding or duplicating, so that the L1/L0 alternation
                        // covers the final row count. Row 0 of an L0L1 element is L1.
                        SetLayerDataToPatternpart(newPatternElement.StateData, layerToPlaceSingleShape);

                        // Looks for a main, non-sub-item shape line with curve type FairIsle whose
                        // multi-step narrowing uses saw teeth or trapeze jags. The first match
                        // ends the search.
                        var shapeLineSawOrTrapeze = false;
                        if(singleShape!=null) 
                        {
                            foreach (ITableItemRefShapeLine shapeLine in singleShape.TableShapeLine)
                            {
                                ShapeCurveType shapeType = shapeLine.ShapeCurveTypeForMainLine;

                                if ((!shapeLine.IsSubItem) && shapeType == ShapeCurveType.FairIsle)
                                {
                                    if (shapeLine.MultiStepNarrowing.JagType == ShapeMultiStepJagType.SawTeeth || shapeLine.MultiStepNarrowing.JagType == ShapeMultiStepJagType.Trapeze)
                                    {
                                        shapeLineSawOrTrapeze = true;
                                        break;
                                    }
                                }
                            }
                        }                     

                        // The jag step works on the state after the fold, layer tagging and
                        // bind-off removal, and just before the element is returned or copied.
                        if (shapeLineSawOrTrapeze)
                        {
                            //we change here in RemoveDoubleLines from false to true, because for patterns which need the jag, it will never be loaded again, so there are also not 1x1 when saving that file
                            DependencyInjectionFactory.GetInstance<IKwUnFoldJag>().UnFoldJag(patternProject, newPatternElement.StateData, false, false, true, false, singleShape!);
                        }

                        // Insert the pattern part if needed
                        if (doNotInsertPatternPartToTargetState)
                        {
                            // The element is handed back without being copied, and the caller then
                            // decides where it goes in the target.
                            patternElementsToReturn.Add(newPatternElement);
                        }
                        else 
                        {
                            // Insert the foldedPattern
                            if (!CheckSizeOfPatternForPlacingShapeAndEnlargePattern(targetState, newPatternElement.StateData, positionleftBottom, layerToPlaceSingleShape != KwLayer.L0L1))
                            {
                                // The size check doubles the element's row count for L0 or L1
                                // placement and uses the rows as they are for L0L1. Null here
                                // means the user cancelled the enlarge prompt. A cell handled
                                // earlier in this loop may already have been copied into the
                                // target, and this element's messages are already in it.
                                return null!;
                            }

                            // Copies the whole element rectangle, from (0,0) to its last needle
                            // and row, into the target at positionleftBottom on the cell's layer.
                            // The target was grown first so that this rectangle fits.
                            KwFormPiecePatternHanding.CopyDataInsideFormPieceToPatternpartKw(
                            targetState,
                            newPatternElement.StateData,
                            positionleftBottom,
                            new Position<int>(0, 0),
                            new Position<int>(newPatternElement.StateData.NrOfNeedles - 1, newPatternElement.StateData.NrOfRows - 1),                           
                            layerToPlaceSingleShape,
                            moveBasePattern: false,
                            doInitSourceStateInsideformPiece: false,
                            recognizeRowLayerData: true /* other version: kwformPieceCopyOption: true, doNotChangeUndoStack: false, pasteIntoRasterElement: true */);
                        }
                    }
                }
            }            

            return patternElementsToReturn;
        }

        /// <inheritdoc/>
        public void FoldPatterElement(IStateDataBase sourceState, bool createLeftKwShapePart, int lastColumnLeftSide, ITableRefFormBorderColor tableFormBorderColor, ITableRefFormMarks tableShapeMarks, Key16 newFormPiece)
        {
            // Public entry point to FoldShape for an existing state. It only reorders the
            // arguments so that the form piece key comes before the two tables.
            FoldShape(sourceState, createLeftKwShapePart, lastColumnLeftSide, newFormPiece, tableFormBorderColor, tableShapeMarks);
        }

        /// <summary>
        /// Fold the Shape
        /// </summary>
        /// <param name="sourceState"></param>
        /// <param name="createLeftKwShapepart"></param>
        /// <param name="lastColumnLeftSide"></param>
        /// <param name="newformPiece"></param>
        /// <param name="tableFormBorderColor"></param>
        /// <param name="tableShapemarks"></param>
        private static void FoldShape(IStateDataBase sourceState, bool createLeftKwShapepart, int lastColumnLeftSide, Key16 newformPiece, ITableRefFormBorderColor tableFormBorderColor, ITableRefFormMarks tableShapemarks)
        {
            // Change only for the relevant FormPiece because in some cases the same FormPiece can be in border color and not in border.
            foreach (ITableItemRefFormBorderColor item in tableFormBorderColor)
            {
                // Only border colour entries of this form piece are changed. Folding to the left
                // part turns Right into Left, and folding to the right part turns Left into Right.
                // Other directions and other pieces are kept.
                if (item.FormPieceKey.Key == newformPiece.Key)
                {
                    if (createLeftKwShapepart)
                    {
                        if (item.Direction == DirectionType.Right)
                        {
                            item.Direction = DirectionType.Left;
                        }
                    }
                    else
                    {
                        if (item.Direction == DirectionType.Left)
                        {
                            item.Direction = DirectionType.Right;
                        }
                    }
                }
            }

            // Width and height are read before any insertion. FoldRowData mirrors against
            // originalWidth, and the needle count only changes after the row loop.
            int originalWidth = sourceState.NrOfNeedles;
            int originalHight = sourceState.NrOfRows;

            // Row-number updates stay disabled across all inserts and the needle removal, and they
            // are enabled again as the last step.
            sourceState.DisableUpdateRowNumbers();

            // Collects the distinct form mark keys met in the folded half across all rows, so that
            // each mark's anchor is flipped once after the loop.
            IList<Key16> lastMarkList = new List<Key16>();
            // Each pass inserts one row, so stepping by 2 up to twice the original height visits
            // every original row once. Each pass works on the pair at originalRow and originalRow
            // + 1, one of which is the row just inserted. With height 3 the passes run at 0, 2 and
            // 4, ending with 6 rows.
            for (int originalRow = 0; originalRow < originalHight * 2; originalRow = originalRow + 2)
            {
                sourceState.InsertRows(originalRow, 1, true, false, false);
                FoldRowData(
                    sourceState.GetRowByIndex(originalRow), 
                    sourceState.GetRowByIndex(originalRow + 1), 
                    lastColumnLeftSide, 
                    createLeftKwShapepart, 
                    originalWidth,
                    lastMarkList);
            }
            // Removes needles starting at the first column of the half that was mirrored away.
            // FoldRowData has made that half transparent in both rows of every pair.
            if (createLeftKwShapepart)
            {
                sourceState.RemoveNeedles(0, lastColumnLeftSide + 1, false);
            }
            else
            {
                sourceState.RemoveNeedles(lastColumnLeftSide + 1, lastColumnLeftSide + 1, false);
            }

            // Every collected mark now lies on the opposite side. Its anchor swaps left and right
            // while bottom and top are kept, and its X offset changes sign, so 5 becomes -5. An
            // anchor outside the four listed cases only gets the sign change.
            foreach (Key16 mark in lastMarkList)
            {
                switch (tableShapemarks[mark].Anchor)
                {
                    case ShapeSideAnchor.LeftBottom:
                        tableShapemarks[mark].Anchor = ShapeSideAnchor.RightBottom;
                        break;

                    case ShapeSideAnchor.LeftTop:
                        tableShapemarks[mark].Anchor = ShapeSideAnchor.RightTop;
                        break;

                    case ShapeSideAnchor.RightBottom:
                        tableShapemarks[mark].Anchor = ShapeSideAnchor.LeftBottom;
                        break;

                    case ShapeSideAnchor.RightTop:
                        tableShapemarks[mark].Anchor = ShapeSideAnchor.LeftTop;
                        break;
                }

                // The negation is done in int and cast back to short, to match the type of
                // OffsetX.
                tableShapemarks[mark].OffsetX = (short)(tableShapemarks[mark].OffsetX * -1);
            }

            // The pair is complete only when both the row inserts and the needle removal have run.
            sourceState.EnableUpdateRowNumbers();
        }

        /// <summary>
        /// Duplicate the height of the Shape
        /// </summary>
        /// <param name="state"></param>
        private static void DuplicateHeightOfPatternPart(IStateDataBase state)
        {
            // Uses the same stepping as FoldShape: inserting one row per original row doubles the
            // height, so 4 rows become 8. It passes true for all three InsertRows flags, whereas
            // FoldShape passes false for the last two.
            int originalHight = state.NrOfRows;

            state.DisableUpdateRowNumbers();
            for (int originalRow = 0; originalRow < originalHight * 2; originalRow = originalRow + 2)
            {
                state.InsertRows(originalRow, 1, true, true, true);
            }

            state.EnableUpdateRowNumbers();
        }

        /// <summary>
        /// Fold the two passted rows into a single row. 
        /// </summary>
        /// <param name="originalRow"> Left part of the row.</param>
        /// <param name="newRow"> Right part of the row.</param>
        /// <param name="lastColumnLeftSide"> KoordinatenLeftRight.HorzRepCentre.</param>
        /// <param name="createLeftKwShapepart"> Indicates whether left is used or right row part.</param>
        private static void FoldRowData(IRowData originalRow, IRowData newRow, int lastColumnLeftSide, bool createLeftKwShapepart, int originalWidth, IList<Key16> marksOfL0)
        {
            // Writeable copies of all fourteen needle data kinds are taken from both rows, and
            // every kind is written back at the end. A kind added here must also be copied in the
            // loop and set on both rows.
            var originalTransparency = originalRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
            var originalModuleKey = originalRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
            var originalFormFlags = originalRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
            var originalFormBorderColorKey = originalRow.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
            var originalFormMark = originalRow.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).GetWriteable();
            var originalCIFront = originalRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
            var originalCIRear = originalRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
            var originalNeedleActionFront = originalRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            var originalNeedleActionRear = originalRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            var originalSymbol = originalRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
            var originalKey = originalRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
            var originalKeOffsetX = originalRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
            var originalKeOffsetY = originalRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
            var originalJacquardKey = originalRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();

            var newTransparency = newRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
            var newModuleKey = newRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
            var newFormFlags = newRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
            var newFormBorderColorKey = newRow.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
            var newFormMark = newRow.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).GetWriteable();
            var newCIFront = newRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
            var newCIRear = newRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
            var newNeedleActionFront = newRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            var newNeedleActionRear = newRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            var newSymbol = newRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
            var newKey = newRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
            var newKeOffsetX = newRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
            var newKeOffsetY = newRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
            var newJacquardKey = newRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();

            // The mirror uses the row's full width, not the axis column. Column i goes to
            // lastColumn - i, and is then moved by one to swap each pair of neighbouring columns.
            int lastColumn = originalWidth - 1;

            int farLeftColumn;
            int farRightColumn;
            // Copy the proper half of information over to the left half.
            if (createLeftKwShapepart)
            {
                // Left part: columns 0 up to and including the axis are the source.
                farLeftColumn = 0;
                farRightColumn = lastColumnLeftSide;
            }
            else
            {
                // Right part: columns from the one after the axis up to the last one are the
                // source.
                farLeftColumn = lastColumnLeftSide + 1;
                farRightColumn = lastColumn;
            }
            // Fold around the shape and copy the selected half of the data from the row containing the odd column indices
            for (int i = farLeftColumn; i <= farRightColumn; i++)
            {
                int rightColumnOffset;
                // Even columns move one further left and odd columns one further right. Width 8,
                // axis 3, left part: 0→6, 1→7, 2→4, 3→5. Right part: 4→2, 5→3, 6→0, 7→1. Pairs
                // (0,1), (2,3) and so on keep their left-right order after mirroring.
                if (i % 2 == 0)
                {
                    rightColumnOffset = -1;
                }
                else
                {
                    rightColumnOffset = 1;
                }

                // Values go only from originalRow into newRow at mirrored columns. Apart from
                // transparency, originalRow's own arrays stay as they are.
                newTransparency[lastColumn - i + rightColumnOffset] = originalTransparency[i];
                newModuleKey[lastColumn - i + rightColumnOffset] = originalModuleKey[i];
                newFormFlags[lastColumn - i + rightColumnOffset] = originalFormFlags[i];
                newFormBorderColorKey[lastColumn - i + rightColumnOffset] = originalFormBorderColorKey[i];
                newFormMark[lastColumn - i + rightColumnOffset] = originalFormMark[i];
                newCIFront[lastColumn - i + rightColumnOffset] = originalCIFront[i];
                newCIRear[lastColumn - i + rightColumnOffset] = originalCIRear[i];
                newNeedleActionFront[lastColumn - i + rightColumnOffset] = originalNeedleActionFront[i];
                newNeedleActionRear[lastColumn - i + rightColumnOffset] = originalNeedleActionRear[i];
                newSymbol[lastColumn - i + rightColumnOffset] = originalSymbol[i];
                newKey[lastColumn - i + rightColumnOffset] = originalKey[i];
                newKeOffsetX[lastColumn - i + rightColumnOffset] = originalKeOffsetX[i];
                newKeOffsetY[lastColumn - i + rightColumnOffset] = originalKeOffsetY[i];
                newJacquardKey[lastColumn - i + rightColumnOffset] = originalJacquardKey[i];

                //mark markList, as at this point these markes will get the position on Form - as usualy it is for L0 rows the other way round.
                if (originalFormMark[i] != Key16.Empty && !marksOfL0.Contains(originalFormMark[i]))
                {
                    // Marks are gathered from the source columns of originalRow only, and each key
                    // is added once across all rows.
                    marksOfL0.Add(originalFormMark[i]);
                }

                // Remove what was original half of the form
                originalTransparency[i] = NeedleTransparency.Transparent;
                // After the loop both rows are transparent over the whole source half, which is
                // the range the needle removal in FoldShape takes out.
                newTransparency[i] = NeedleTransparency.Transparent; // set the newRow transparency to clear
            }

            // Every array is written back to its row, whether it changed or not.
            originalRow.Set(NeedleDataKind.Transparency, originalTransparency);
            originalRow.Set(NeedleDataKind.FormModuleKey, originalModuleKey);
            originalRow.Set(NeedleDataKind.FormFlags, originalFormFlags);
            originalRow.Set(NeedleDataKind.FormBorderColorKey, originalFormBorderColorKey);
            originalRow.Set(NeedleDataKind.FormMarkKey, originalFormMark);
            originalRow.Set(NeedleDataKind.NeedleActionFront, originalNeedleActionFront);
            originalRow.Set(NeedleDataKind.NeedleActionRear, originalNeedleActionRear);
            originalRow.Set(NeedleDataKind.SymbolId, originalSymbol);
            originalRow.Set(NeedleDataKind.KeKey, originalKey);
            originalRow.Set(NeedleDataKind.KeOffsetX, originalKeOffsetX);
            originalRow.Set(NeedleDataKind.KeOffsetY, originalKeOffsetY);
            originalRow.Set(NeedleDataKind.JacquardKey, originalJacquardKey);
            originalRow.Set(NeedleDataKind.ColorIndexFront, originalCIFront);
            originalRow.Set(NeedleDataKind.ColorIndexRear, originalCIRear);

            newRow.Set(NeedleDataKind.Transparency, newTransparency);
            newRow.Set(NeedleDataKind.FormModuleKey, newModuleKey);
            newRow.Set(NeedleDataKind.FormFlags, newFormFlags);
            newRow.Set(NeedleDataKind.FormBorderColorKey, newFormBorderColorKey);
            newRow.Set(NeedleDataKind.FormMarkKey, newFormMark);
            newRow.Set(NeedleDataKind.NeedleActionFront, newNeedleActionFront);
            newRow.Set(NeedleDataKind.NeedleActionRear, newNeedleActionRear);
            newRow.Set(NeedleDataKind.SymbolId, newSymbol);
            newRow.Set(NeedleDataKind.KeKey, newKey);
            newRow.Set(NeedleDataKind.KeOffsetX, newKeOffsetX);
            newRow.Set(NeedleDataKind.KeOffsetY, newKeOffsetY);
            newRow.Set(NeedleDataKind.JacquardKey, newJacquardKey);
            newRow.Set(NeedleDataKind.ColorIndexFront, newCIFront);
            newRow.Set(NeedleDataKind.ColorIndexRear, newCIRear);
        }

        /// <inheritdoc/>
        public static int GetFirstColumnOutSideShapeFromRight(IStateDataBase sourceState, KwLayer layersToSearch, int startRowIndexToSearch)
        {
            // Finds the column just right of the rightmost non-transparent needle among the
            // searched rows. Each row's trailing transparent run is measured, and the largest
            // start wins. Width 10: a row with content up to column 4 gives 5, a row filled at 9
            // gives 10, and the result is 10.
            int nrOfNeedles = sourceState.NrOfNeedles;

            int nrOfRows = sourceState.NrOfRows;

            // Stays 0 when no row is searched or when every searched row is fully transparent.
            int lastEmptyColumn = 0;

            // Go through all rows of the whole pattern and check for the existing Rasterform
            for (int rowIndex = startRowIndexToSearch; rowIndex < nrOfRows; rowIndex++)
            {
                // Get the next Row
                IRowData originalRow = sourceState.GetRowByIndex(rowIndex);
                if (originalRow != null)
                {
                    NeedleTransparency[] rowTransparency;
                    originalRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out rowTransparency);

                    // check if rows have to be searched
                    if (layersToSearch != KwLayer.L0L1)
                    {
                        // With L0L1 every row counts. Otherwise a row whose layer is set to a
                        // different layer is skipped. Rows with no layer set are still searched.
                        IControlDataKwLayer kwControl = originalRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
                        if (kwControl.KnittingLayer != null)
                        {
                            if (kwControl.KnittingLayer != layersToSearch)
                            {
                                continue;
                            }
                        }
                    }

                    // Starts at the width, so a row whose last needle is filled yields
                    // nrOfNeedles. Each transparent needle from the right lowers the value, until
                    // the first non-transparent needle stops the scan.
                    int firstNeeldeEmpty = nrOfNeedles;
                    for (int targetIndex = nrOfNeedles - 1; targetIndex >= 0; targetIndex--)
                    {
                        if (rowTransparency[targetIndex] != NeedleTransparency.Transparent)
                        {                      
                            break;
                        }

                        firstNeeldeEmpty = targetIndex;
                    }

                    lastEmptyColumn = Math.Max(lastEmptyColumn, firstNeeldeEmpty);
                }
            }

            return lastEmptyColumn;
        }

        /// <inheritdoc/>
        public static int GetFirstColumnInSideShapeFromLeft(IStateDataBase sourceState, KwLayer layersToSearch, int startRowIndexToSearch)
        {
            // Returns the smallest column whose transparency is exactly InsideForm across the
            // searched rows. Each row is scanned from the left and stops at its first match. Other
            // non-transparent values do not count.
            int nrOfNeedles = sourceState.NrOfNeedles;

            int nrOfRows = sourceState.NrOfRows;

            int firstNonEmptyColumn = int.MaxValue;

            // Go through all rows of the whole pattern and check for the existing Rastform
            for (int rowIndex = startRowIndexToSearch; rowIndex < nrOfRows; rowIndex++)
            {
                // Get the next Row
                IRowData originalRow = sourceState.GetRowByIndex(rowIndex);
                if (originalRow != null)
                {
                    NeedleTransparency[] rowTransparency;
                    originalRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out rowTransparency);

                    // check if rows have to be searched
                    if (layersToSearch != KwLayer.L0L1)
                    {
                        // Same layer filter as the right-side scan: L0L1 searches every row, and
                        // rows without a layer are never skipped.
                        IControlDataKwLayer kwControl = originalRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
                        if (kwControl.KnittingLayer != null)
                        {
                            if (kwControl.KnittingLayer != layersToSearch)
                            {
                                continue;
                            }
                        }
                    }

                    for (int targetIndex = 0; targetIndex < nrOfNeedles; targetIndex++)
                    {
                        if (rowTransparency[targetIndex] == NeedleTransparency.InsideForm)
                        {
                            firstNonEmptyColumn = Math.Min(firstNonEmptyColumn, targetIndex);
                            break;
                        }
                    }
                }
            }

            // int.MaxValue means no InsideForm needle was found. The result is then the last
            // column index, NrOfNeedles - 1, and not a sentinel.
            if (firstNonEmptyColumn == int.MaxValue)
            {
                return sourceState.NrOfNeedles - 1;
            }
            else
            {
                return firstNonEmptyColumn;
            }
        }

        /// <inheritdoc/>
        public static int GetFirstRowOutSideShape(IStateDataBase sourceState, KwLayer layersToSearch, int startNeedleIndexToSearch)
        {
            // Walks rows from the top index down and returns the lowest row of the empty run at
            // the top of the state. Only needles from startNeedleIndexToSearch to the right are
            // checked. With ten rows and content up to row 6, rows 9, 8 and 7 are empty, and the
            // scan returns 7 when it reaches row 6.
            int nrOfNeedles = sourceState.NrOfNeedles;

            int nrOfRows = sourceState.NrOfRows;

            // If the topmost searched row already has content, the result is NrOfRows - 1. If no
            // searched row has content, the result is the lowest searched empty row, which is 0
            // when row 0 is searched.
            int lastEmptyRow = sourceState.NrOfRows - 1;

            // Go through all rows of the whole pattern and check for the existing Rastform
            for (int rowIndex = nrOfRows - 1; rowIndex >= 0; rowIndex--)
            {
                // Get the next Row
                IRowData originalRow = sourceState.GetRowByIndex(rowIndex);
                if (originalRow != null)
                {
                    NeedleTransparency[] rowTransparency;
                    originalRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out rowTransparency);

                    // check if rows have to be searched
                    if (layersToSearch != KwLayer.L0L1)
                    {
                        IControlDataKwLayer kwControl = originalRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
                        if (kwControl.KnittingLayer != null)
                        {
                            if (kwControl.KnittingLayer != layersToSearch)
                            {
                                continue;
                            }
                        }
                    }

                    // Needles left of startNeedleIndexToSearch are ignored, so content there does
                    // not end the empty run.
                    for (int targetIndex = startNeedleIndexToSearch; targetIndex < nrOfNeedles; targetIndex++)
                    {
                        if (rowTransparency[targetIndex] != NeedleTransparency.Transparent)
                        {                       
                            return lastEmptyRow;
                        }
                    }

                    // Rows skipped by the layer filter do not change this value.
                    lastEmptyRow = rowIndex;
                }
            }

            return lastEmptyRow;
        }

        /// <inheritdoc/>
        public static void RemoveBindOff(IStateDataBase sourceState)
        {
            // Clears every form module key that refers to a bind-off form module, in every row of
            // the state. Other module keys are kept.
            int nrOfNeedles = sourceState.NrOfNeedles;

            // Caches the module type answer per key across all rows, so each distinct key is
            // looked up in the module collection only once.
            Dictionary<KeKey16, bool> bindOffKeysForBinderKeys = new Dictionary<KeKey16, bool>();

            foreach (IRowData row in sourceState.Rows)
            {
                // Get the anchor module for every row
                var moduleKey = row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();

                bool rowHasBinderKeys = false;
                for (int needle = 0; needle < nrOfNeedles; needle++)
                {
                    bool isBindOffKey = false;
                    // Empty keys are never looked up and never cleared.
                    if (moduleKey[needle] != KeKey16.Empty)
                    {
                        if (!bindOffKeysForBinderKeys.ContainsKey(moduleKey[needle]))
                        {
                            isBindOffKey = sourceState.PatternProject.ModuleCollection.GetModuleType(moduleKey[needle]) == ModuleTypes.BindOffFormModule;
                            bindOffKeysForBinderKeys.Add(moduleKey[needle], isBindOffKey);
                        }
                        else
                        {
                            isBindOffKey = bindOffKeysForBinderKeys[moduleKey[needle]];
                        }
                    }

                    if (isBindOffKey)
                    {
                        moduleKey[needle] = KeKey16.Empty;
                        rowHasBinderKeys = true;
                    }
                }

                // Rows without bind-off keys are not written back.
                if (rowHasBinderKeys)
                {
                    row.Set(NeedleDataKind.FormModuleKey, moduleKey);
                }
            }
        }

        /// <summary>
        /// Check the size of the Pattern to place a Shape and enlarge the Pattern if needed
        /// </summary>
        /// <param name="targetState"></param>
        /// <param name="stateToInsert"></param>
        /// <param name="leftBottonPointToSetShape"></param>
        /// <param name="doubleTheRowCount"></param>
        private static bool CheckSizeOfPatternForPlacingShapeAndEnlargePattern(IStateDataBase targetState, IStateDataBase stateToInsert, Position<int> leftBottonPointToSetShape, bool doubleTheRowCount)
        {
            // Works out how far the element would overshoot the target when placed at
            // leftBottonPointToSetShape, and asks CheckSizeOfPatternAndEnlarge for the enlarged
            // size.
            int addedColumns = 0;
            int addedRows = 0;

            // When doubleTheRowCount is set, the element takes two target rows per row of its own.
            // Example: 8 element rows doubled at Y 90 need 106 rows, so a 100-row target gives
            // addedRows 6.
            int stateToInsertRows = doubleTheRowCount ? stateToInsert.NrOfRows * 2 : stateToInsert.NrOfRows;

            if (targetState.NrOfRows < (leftBottonPointToSetShape.Y + stateToInsertRows))
            {
                addedRows = (leftBottonPointToSetShape.Y + stateToInsertRows) - targetState.NrOfRows;
            }

            // Width is never doubled. It is compared as X plus the element's needle count.
            if (targetState.NrOfNeedles < leftBottonPointToSetShape.X + stateToInsert.NrOfNeedles)
            {
                addedColumns = (leftBottonPointToSetShape.X + stateToInsert.NrOfNeedles) - targetState.NrOfNeedles;
            }

            // The result is the user's answer, and it is also true when no growth is needed.
            if (!CheckSizeOfPatternAndEnlarge(targetState, targetState.NrOfNeedles + addedColumns, targetState.NrOfRows + addedRows))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check the size of a KwState and enlarge it with defaults state if needed.
        /// </summary>
        /// <param name="targetState"> The targetState.</param>
        /// <param name="requiredWidth"> Required width of the targetState.</param>
        /// <param name="requiredHeight"> Required height of the targetState.</param>
        /// <returns> True, if sucessfull. False, if the user don't want to enlarge this Pattern.</returns>
        public static bool CheckSizeOfPatternAndEnlarge(IStateDataBase targetState, int requiredWidth, int requiredHeight)
        {
            // A shortfall of zero or less means that dimension is already big enough.
            int missingCols = requiredWidth - targetState.NrOfNeedles;
            int missingRows = requiredHeight - targetState.NrOfRows;

            // Check if we have to ask the user
            if (missingRows > 0 || missingCols > 0)
            {
                // One suppressible prompt with OK and Cancel covers growth in either dimension or
                // both.
                MessageBoxResult result = PhxSuppressibleMessageBox.Show(
                    PhxSuppressibleMessageBox.MessageBoxName.ResizeStateFromShape_MessageBoxText_ShapeTooBig,
                    TranslationManager.Translation["ResizeStateFromShape_MessageBoxText_ShapeTooBig"].ToString()!,
                    TranslationManager.Translation["ResizeStateFromShape_MessageBoxTitle_ShapeTooBig"].ToString()!,
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Warning);

                // Cancel and None both refuse, and the target is then left unchanged.
                if (result == MessageBoxResult.Cancel || result == MessageBoxResult.None)
                {
                    return false;
                }
            }
            else
            {
                // Returns early without prompting when both sizes already suffice.
                return true;
            }

            if (missingCols > 0)
            {
                // The old width is saved first, so that InitRasterformData clears exactly the
                // appended columns, from the old width to the new last column. The repeat count is
                // half the shortfall, rounded down (5 gives 2).
                int widthOriginalRasterAssist = targetState.NrOfNeedles;

                // Now we have to enlarge the targetState.
                // append at the end of the needles to get the right mirror position inside the rows
                targetState.DuplicateNeedles(targetState.NrOfNeedles - 2, 2, targetState.NrOfNeedles, missingCols / 2, true, false);

                // Reinitalize the new appended rows, they had only copies of the data
                InitRasterformData(targetState, false, widthOriginalRasterAssist, targetState.NrOfNeedles - 1);
            }

            if (missingRows > 0)
            {
                // The old height is saved the same way, so that only the appended rows have their
                // form data reset. The duplication arguments are taken from the last row index
                // before growth.
                int heigthOriginalRasterAssist = targetState.NrOfRows;

                // Now we have to enlarge the targetState.
                // always insert at the bottom, to get a centered structure of the stored 1X1
                targetState.DuplicateRows(targetState.NrOfRows - 1 - 2, 2, targetState.NrOfRows - 1, missingRows / 2, true, true);

                // Reinitalize the new appended rows, they had only copies of the data
                InitRasterformData(targetState, true, heigthOriginalRasterAssist, targetState.NrOfRows - 1);
            }

            // Reached after any enlargement the user accepted.
            return true;
        }

        /// <summary>
        /// Sets the Layer to the PatternPart.
        /// </summary>
        /// <param name="state"> State to set the Layer.</param>
        ///  <param name="layerInfoForState"> Indicates the Layer for the ele. Is the PL0L1 value used, even and odd rows get an different value.</param>
        private static void SetLayerDataToPatternpart(IStateDataBase state, KwLayer layerInfoForState)
        {
            int nrOfRows = state.NrOfRows;
            for (int rowIndex = 0; rowIndex < nrOfRows; rowIndex++)
            {
                // L1 marks every row L1. L0L1 alternates, starting with L1 on row 0, so rows 0..3
                // get L1, L0, L1, L0. L0 and any other value mark every row L0.
                KwLayer layerInfo = KwLayer.L0;

                if (layerInfoForState == KwLayer.L1)
                {
                    layerInfo = KwLayer.L1;
                }
                else if (layerInfoForState == KwLayer.L0L1)
                {
                    if (rowIndex % 2 == 1)
                    {
                        layerInfo = KwLayer.L0;
                    }
                    else
                    {
                        layerInfo = KwLayer.L1;
                    }
                }

                IRowData row = state.GetRowByIndex(rowIndex);
                // The layer control data is taken as a writeable copy, set, and stored back on the
                // row.
                IControlDataKwLayerRw controlLayer = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).GetWriteable();
                controlLayer.SetKnittingLayer(layerInfo);

                row.Set(ControlDataKind.KwLayer, controlLayer);
            }
        }

        /// <summary>
        /// Init the RasterformData.
        /// </summary>
        /// <param name="targetState"> targetState to remove its Data.</param>
        /// <param name="removeRowContent"> Indicates where the passed <c>startIndex</c> is a column(false) or a row (true).</param>
        /// <param name="startIndex">Initial index for removing datas (Row or Column).</param>
        /// <param name="endIndex">Last index for removing datas (Row or Column).</param>
        public static void InitRasterformData(IStateDataBase targetState, bool removeRowContent, int startIndex, int endIndex)
        {
            // Resets only the five form kinds: transparency, border colour key, mark key, module
            // key and flags. Knitting data such as colours and needle actions stays in place. Both
            // bounds are inclusive, and null rows are skipped.
            int nrOfColmns = targetState.NrOfNeedles;
            // true clears whole rows startIndex..endIndex across every column. false clears
            // columns startIndex..endIndex in every row.
            if (removeRowContent)
            {
                for (int rowIndex = startIndex; rowIndex <= endIndex; rowIndex++)
                {
                    var row = targetState.GetRowByIndex(rowIndex);
                    if (row != null)
                    {
                        var formtransparency = row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                        var formBorder = row.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
                        var formMark = row.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).GetWriteable();
                        var formModuleKey = row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                        var formFlags = row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();

                        for (int col = 0; col < nrOfColmns; col++)
                        {
                            formtransparency[col] = NeedleTransparency.Transparent;
                            formBorder[col] = Key16.Empty;
                            formMark[col] = Key16.Empty;
                            formModuleKey[col] = KeKey16.Empty;
                            formFlags[col] = FormFlags.None /* BlockStart_No | BlockStop_No: other version, no bits */;
                        }

                        row.Set(NeedleDataKind.Transparency, formtransparency);
                        row.Set(NeedleDataKind.FormBorderColorKey, formBorder);
                        row.Set(NeedleDataKind.FormMarkKey, formMark);
                        row.Set(NeedleDataKind.FormModuleKey, formModuleKey);
                        row.Set(NeedleDataKind.FormFlags, formFlags);
                    }
                }
            }
            else
            {
                int nrOfRows = targetState.NrOfRows;

                for (int rowIndex = 0; rowIndex < nrOfRows; rowIndex++)
                {
                    var row = targetState.GetRowByIndex(rowIndex);
                    if (row != null)
                    {
                        var formtransparency = row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                        var formBorder = row.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
                        var formMark = row.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).GetWriteable();
                        var formModuleKey = row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                        var formFlags = row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();

                        for (int col = startIndex; col <= endIndex; col++)
                        {
                            formtransparency[col] = NeedleTransparency.Transparent;
                            formBorder[col] = Key16.Empty;
                            formMark[col] = Key16.Empty;
                            formModuleKey[col] = KeKey16.Empty;
                            formFlags[col] = FormFlags.None /* BlockStart_No | BlockStop_No: other version, no bits */;
                        }

                        row.Set(NeedleDataKind.Transparency, formtransparency);
                        row.Set(NeedleDataKind.FormBorderColorKey, formBorder);
                        row.Set(NeedleDataKind.FormMarkKey, formMark);
                        row.Set(NeedleDataKind.FormModuleKey, formModuleKey);
                        row.Set(NeedleDataKind.FormFlags, formFlags);
                    }
                }
            }
        }

        /// <summary>
        /// Transfers the EvidentMessages from only created patternElement to the pattern. The Origin of the PatternElement will be taken into account when calculating the new Points for messages.
        /// </summary>
        /// <param name="targetState"> The targetstate.</param>
        /// <param name="rasterElement"> Newly created patternElement.</param>
        /// <param name="positionleftBottom"> Position to place the PatternPart.</param>
        /// <param name="foldForLeftSide"> Indicates the side of the underlying KwShape part.</param>
        /// <param name="layerToPlaceShape"> The layer to place the Source.</param>
        private static void TransferMessagesFromPatternElementToPattern(IStateDataBase targetState, IPatternElementData rasterElement, Position<int> positionleftBottom, bool? foldForLeftSide, KwLayer layerToPlaceShape, int lastPositionLeftHalf)
        {
            // Collects this element's messages rewritten to target coordinates, followed by the
            // messages already in the target.
            List<IEvidenceMessageData> newEvidenceMessages = new List<IEvidenceMessageData>();

            foreach (var messageData in rasterElement.StateData.EvidenceMessages)
            {
                // change not only the origin point in messageData but also the "GetBackReferencePinOffsets"
                IEvidenceMessageDataBackReferencePins messageBackReferencePin = messageData.BackReferencePins;
                // Pin offsets are value tuples, so reading one from the list gives a copy. The
                // edited copies go to this list, which then replaces the list contents.
                IList<(int? x, int y, ControlDataKind? parameter)> tempMessageBackPinOffSets = new List<(int? x, int y, ControlDataKind? parameter)>();
                for (int i = 0; i < messageBackReferencePin.PinOffsets.Count; i++)
                {
                    // Y is remapped first, while the pin's x is still the unfolded element column,
                    // because the row offset depends on which half that column lies in. x is
                    // remapped afterwards.
                    var messageBackPin = messageBackReferencePin.PinOffsets[i];

                    // zero based Index
                    messageBackPin.Item2 = GetNewYValueForMessage(messageBackPin.y, positionleftBottom, messageBackPin.x, foldForLeftSide, lastPositionLeftHalf, layerToPlaceShape);

                    // A null x stays null. Such a pin only gets the Y change and no half-dependent
                    // row offset.
                    if (messageBackPin.x != null)
                    {
                        messageBackPin.x = GetNewXValueForMessage(messageBackPin.x.Value, foldForLeftSide, lastPositionLeftHalf, positionleftBottom);
                    }

                    tempMessageBackPinOffSets.Add(messageBackPin);
                }
                messageBackReferencePin.PinOffsets.Clear();

                foreach (var item in tempMessageBackPinOffSets)
                {
                    messageBackReferencePin.PinOffsets.Add(item);
                }

                // Pin positions hold column and row ids, not indices. Each id is resolved to its
                // index in the element, the index is remapped, and the id of the target column or
                // row at the new index is stored.
                var tempMessageBackPinPosition = new List<(uint? columnID, uint rowID, ControlDataKind? parameter)>();
                for (int i = 0; i < messageBackReferencePin.PinPositions.Count; i++)
                {
                    var messageBackPin = messageBackReferencePin.PinPositions[i];

                    //change columnId - only for Backreferences
                    int? currentColumIndex = null;
                    if (messageBackPin.x != null)
                    {
                        // currentColumIndex keeps the unmapped element column, and the row
                        // remapping below uses it for its offset.
                        var currentColumn = rasterElement.StateData.GetColumnByUid(messageBackPin.x.Value);
                        currentColumIndex = currentColumn.ColumnIndex;
                        int newXValue = GetNewXValueForMessage(currentColumIndex.Value, foldForLeftSide, lastPositionLeftHalf, positionleftBottom);
                        IColumnData newColumn = targetState.GetColumnByIndex(newXValue);
                        messageBackPin.x = newColumn.ColumnId;
                    }

                    //change rowId
                    int newRowIndex = GetNewYValueForMessage(rasterElement.StateData.GetRowByUid(messageBackPin.y).RowIndex, positionleftBottom, currentColumIndex, foldForLeftSide, lastPositionLeftHalf, layerToPlaceShape);
                    var newRow = targetState.GetRowByIndex(newRowIndex);
                    // When the remapped row index is outside the target, the pin keeps its element
                    // row id.
                    if (newRow != null)
                    {
                        messageBackPin.y = newRow.RowId;
                    }

                    tempMessageBackPinPosition.Add(messageBackPin);
                }

                messageBackReferencePin.PinPositions.Clear();

                foreach (var item in tempMessageBackPinPosition)
                {
                    messageBackReferencePin.PinPositions.Add(item);
                }

                // The same message object, now with rewritten pins, goes into the target list.
                newEvidenceMessages.Add(messageData);
            }

            foreach (var currentEvidenceMessage in targetState.EvidenceMessages)
            {
                newEvidenceMessages.Add(currentEvidenceMessage);
            }

            // Element messages come first and the target's earlier messages after them. The result
            // replaces the target's collection as a new collection.
            targetState.EvidenceMessages = [.. newEvidenceMessages];
        }

        /// <summary>
        /// Gets a new XValue
        /// </summary>
        /// <param name="raElementXValue"></param>
        /// <param name="foldForLeftSide"></param>
        /// <param name="lastPositionLeftHalf"></param>
        /// <param name="positionleftBottom"></param>
        /// <returns></returns>
        private static int GetNewXValueForMessage(int raElementXValue, bool? foldForLeftSide, int lastPositionLeftHalf, Position<int> positionleftBottom)
        {
            // Maps an element column into target space around the same fold axis as FoldShape,
            // then shifts it by positionleftBottom.X.
            int firstNewColumIndex;
            if (foldForLeftSide != null)
            {
                if (foldForLeftSide.Value)
                {
                    // Left fold with axis 3: columns 0..3 map to 3..0, so 1 gives 2. Columns right
                    // of the axis map to x - 3, so 5 gives 2.
                    if (raElementXValue <= lastPositionLeftHalf)
                    {
                        firstNewColumIndex = lastPositionLeftHalf - raElementXValue;
                    }
                    else
                    {
                        firstNewColumIndex = raElementXValue - lastPositionLeftHalf;
                    }
                }
                else
                {
                    // Right fold with axis 3: columns right of the axis mirror back, so 5 gives 1.
                    // Columns up to the axis keep their index.
                    if (raElementXValue > lastPositionLeftHalf)
                    {
                        firstNewColumIndex = lastPositionLeftHalf - (raElementXValue - lastPositionLeftHalf);
                    }
                    else
                    {
                        firstNewColumIndex = raElementXValue;
                    }
                }
            }
            else
            {
                // Without a fold side the index only gets the shift.
                firstNewColumIndex = raElementXValue;
            }

            firstNewColumIndex = firstNewColumIndex + positionleftBottom.X;
            return firstNewColumIndex;
        }

        /// <summary>
        /// Gets a new YValue
        /// </summary>
        /// <param name="raElementYValue"></param>
        /// <param name="positionleftBottom"></param>
        /// <param name="columnIndex"></param>
        /// <param name="foldForLeftSide"></param>
        /// <param name="lastPositionLeftHalf"></param>
        /// <returns></returns>
        private static int GetNewYValueForMessage(int raElementYValue, Position<int> positionleftBottom, int? columnIndex, bool? foldForLeftSide, int lastPositionLeftHalf, KwLayer layerToPlaceShape)
        {
            // Each element row becomes two target rows, so the result is 2·y + (Y - 2) + offset.
            // The offset gains 1 when the column lies on the half folded away (left fold: at or
            // left of the axis; right fold: right of it), and 1 more for L0 placement.
            int rowOffset = 0;
            if (foldForLeftSide != null && columnIndex != null)
            {
                if (foldForLeftSide.Value)
                {
                    if (columnIndex.Value <= lastPositionLeftHalf)
                    {
                        rowOffset++;
                    }
                }
                else
                {
                    if (columnIndex.Value > lastPositionLeftHalf)
                    {
                        rowOffset++;
                    }
                }
            }

            if (layerToPlaceShape == KwLayer.L0)
            {
                rowOffset++;
            }

            // Example: y 4, positionleftBottom.Y 10, left fold, column 2 with axis 3, layer L0
            // gives 8 + 8 + 1 + 1 = 18. With a null column only the layer part of the offset
            // applies.
            return raElementYValue * 2 + (positionleftBottom.Y - 2) + rowOffset;
        }
    }
    #endregion
}
