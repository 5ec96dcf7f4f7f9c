using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Messages;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Translation;
using Dalranix.Cps.DataBasics;

namespace Phx.Components.Business
{
    internal partial class CreateShapeFromPattern : ICreateShapeFromPattern
    {
        #region Private Methods

        /// <summary>
        /// Checks whether the given form-piece has to be mirrored or not.
        /// </summary>
        /// <param name="firstX">First X.</param>
        /// <param name="lastX">Last X</param>
        /// <param name="firstY">First Y.</param>
        /// <param name="fabricPieceNumber">Fabric-peice-number to check.</param>
        /// <returns>KwFormPieceType</returns>
        private KwFormPieceType GetFormPieceType(int firstX, int lastX, int firstY, byte fabricPieceNumber)
        {
            bool left = false;
            bool right = false;

            // Walks down from the row below firstY along column firstX. The piece counts as open
            // to the left when the column left of firstX belongs to it, or when, at the first row
            // where firstX itself leaves the piece, the piece reappears further right.
            for (int y = firstY + 1; y < _enlargedHeight; y++)
            {
                // firstX must be at least 1 so that firstX - 1 stays inside the row. The enlarged
                // array's one-cell border provides that margin.
                if (_fabricPieceArray[y * _enlargedWidth + firstX - 1] == fabricPieceNumber)
                {
                    left = true;
                    break;
                }
                else if (_fabricPieceArray[y * _enlargedWidth + firstX] != fabricPieceNumber)
                {
                    for (int x = firstX + 1; x < _enlargedWidth; x++)
                    {
                        if (_fabricPieceArray[y * _enlargedWidth + x] == fabricPieceNumber)
                        {
                            left = true;
                            break;
                        }
                    }

                    // Only the first row where the left edge leaves the piece is checked, so the
                    // outer loop stops after it whether or not a match was found.
                    break;
                }
            }

            // This mirrors the left scan on lastX. lastX + 1 stays in range because the array is
            // widened by one cell on each side.
            for (int y = firstY + 1; y < _enlargedHeight; y++)
            {
                if (_fabricPieceArray[y * _enlargedWidth + lastX + 1] == fabricPieceNumber)
                {
                    right = true;
                    break;
                }
                else if (_fabricPieceArray[y * _enlargedWidth + lastX] != fabricPieceNumber)
                {
                    // The scan runs leftwards down to x = 1, and column 0 is the border column, so
                    // it is never read.
                    for (int x = lastX - 1; x > 0; x--)
                    {
                        if (_fabricPieceArray[y * _enlargedWidth + x] == fabricPieceNumber)
                        {
                            right = true;
                            break;
                        }
                    }

                    break;
                }
            }

            // A piece that continues only on the left side comes back as FoldedRight, and one that
            // continues only on the right comes back as FoldedLeft. Swapping these would swap the
            // left and right sleeve kinds assigned in CreateKwShape.
            if (left && !right)
            {
                return KwFormPieceType.FoldedRight;
            }
            else if (!left && right)
            {
                return KwFormPieceType.FoldedLeft;
            }

            // Continuing on both sides or on neither side both count as unfolded.
            return KwFormPieceType.Unfolded;
        }

        /// <summary>
        /// Creates a Kw-Shape.
        /// </summary>
        private void CreateKwShape()
        {
            // Nothing is created when no fabric-piece stepping was found for either layer.
            if (!GetCommonKwData())
            {
                return;
            }

            var shapeKw = SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.DefaultShapeLineValues;
            //Read the default-parameters from the grading-properties.
            GetIsDefaultParameter(shapeKw);
            //First fold the sleeves so that there are no form-parts outside the KwBody which would lead to errors in Fabric-Piece-Steppings.
            FoldSleeves();

            //The fabric-pieces may have been changed in the meantime. Determine the new piece-numbers and set them in the keys.
            for (int i = 0; i < _formMarkKeyList.Count; i++)
            {
                // FormMarkKeyData is reassigned through the index, which suggests a value type.
                // The modified copy has to be written back, or the list keeps the old piece
                // number.
                FormMarkKeyData keyData = _formMarkKeyList[i];
                // Pattern coordinates shift by +1 in x and y into the enlarged array. For example,
                // pattern (3, 5) with a pattern width of 10 (enlarged width 12) reads index 6 * 12
                // + 4 = 76.
                keyData.FabricPieceNumber = _fabricPieceArray[((keyData.PatternPosition.Y + 1) * _enlargedWidth) + keyData.PatternPosition.X + 1];
                _formMarkKeyList[i] = keyData;
            }

            foreach (var fpStep in _fabricPieceSteppingList)
            {
                //#1107: Die Umsetzung der Formmarken dauert viel zu lange. Die Ignore-Flags gesondert setzen kostet dann zu viel Zeit.
                //Also vor das erstellen der neuen Form das ignore-flag setzen, und nach dem umsetzen wieder zurücksetzen ...
                _shapingBusiness.SingleShapeBusiness.SetIgnore(true);

                // Each stepping yields exactly one new single shape. When it has no base element,
                // the stepping is skipped and SetIgnore is reset.
                var singleShapeViewModel = _shapingBusiness.FabricPieceBusiness.CreateNewSingleShapeForLineShape(_parameter.ShapeInputType, Data.PatternData.Shape.ShapeInputUnit.cm, _shapeSizeVm, false);
                if (singleShapeViewModel.BaseShapeElementDataViewModel != null)
                {
                    //Get new name and set Fabricpiece-Type
                    var singleShapeHandleViewModel = singleShapeViewModel.FabricPieceViewModel;
                    switch (fpStep.FormPieceType)
                    {
                        case KwFormPieceType.FoldedLeft:
                            singleShapeHandleViewModel.ShapeKind = Data.PatternData.Tables.SingleShapeKind.SleeveLeft;
                            singleShapeHandleViewModel.PositionAtBody = SingleShapePositionAtBody.FrontAndRear;
                            break;

                        case KwFormPieceType.FoldedRight:
                            singleShapeHandleViewModel.ShapeKind = Data.PatternData.Tables.SingleShapeKind.SleeveRight;
                            singleShapeHandleViewModel.PositionAtBody = SingleShapePositionAtBody.FrontAndRear;
                            break;

                        case KwFormPieceType.FoldedLeftSingleLayer:
                            singleShapeHandleViewModel.ShapeKind = Data.PatternData.Tables.SingleShapeKind.SleeveLeft;
                            // Layer0 pieces lie outside the body and Layer1 pieces lie inside it.
                            // Both-sides placement applies only to the double-layer folded
                            // sleeves.
                            singleShapeHandleViewModel.PositionAtBody = (byte)fpStep.KwLayer == 0 ? SingleShapePositionAtBody.Front : SingleShapePositionAtBody.Rear;
                            break;

                        case KwFormPieceType.FoldedRightSingleLayer:
                            singleShapeHandleViewModel.ShapeKind = Data.PatternData.Tables.SingleShapeKind.SleeveRight;
                            singleShapeHandleViewModel.PositionAtBody = (byte)fpStep.KwLayer == 0 ? SingleShapePositionAtBody.Front : SingleShapePositionAtBody.Rear;
                            break;

                        case KwFormPieceType.Unfolded:
                            // other version: singleShapeHandleViewModel.ShapeKind = Data.PatternData.Tables.SingleShapeKind.Unfolded;
                            singleShapeHandleViewModel.PositionAtBody = (byte)fpStep.KwLayer == 0 ? SingleShapePositionAtBody.Front : SingleShapePositionAtBody.Rear;
                            break;

                        case KwFormPieceType.Collar:
                            singleShapeHandleViewModel.ShapeKind = Data.PatternData.Tables.SingleShapeKind.Collar;
                            singleShapeHandleViewModel.PositionAtBody = (byte)fpStep.KwLayer == 0 ? SingleShapePositionAtBody.Front : SingleShapePositionAtBody.Rear;
                            break;
                        default:
                            break;
                    }
                    StringBuilder pieceName = new StringBuilder();
                    // A piece with a global form-piece key takes that piece's table name followed
                    // by the layer. Otherwise a translated kind name is used.
                    if (fpStep.FormPieceKey.Key != 0)
                    {
                        pieceName.Append(SinglePatternDataViewModel.TableFormPieceViewModel.DataTable[fpStep.FormPieceKey].Name);
                        pieceName.Append("-".ToCharArray());
                        pieceName.Append(fpStep.KwLayer.ToString());
                    }
                    else
                    {
                        switch (fpStep.FormPieceType)
                        {
                            case KwFormPieceType.FoldedLeft:
                                pieceName.Append(TranslationManager.Translation["SingleShapeTypeViewModel_Item_ShapeKindLeftSleeve"].ToString());
                                break;
                            case KwFormPieceType.FoldedRight:
                                pieceName.Append(TranslationManager.Translation["SingleShapeTypeViewModel_Item_ShapeKindRightSleeve"].ToString());
                                break;
                            case KwFormPieceType.FoldedLeftSingleLayer:
                                pieceName.Append(TranslationManager.Translation["SingleShapeTypeViewModel_Item_ShapeKindLeftSleeve"].ToString());
                                pieceName.Append("-".ToCharArray());
                                pieceName.Append(fpStep.KwLayer.ToString());
                                break;
                            case KwFormPieceType.FoldedRightSingleLayer:
                                pieceName.Append(TranslationManager.Translation["SingleShapeTypeViewModel_Item_ShapeKindRightSleeve"].ToString());
                                pieceName.Append("-".ToCharArray());
                                pieceName.Append(fpStep.KwLayer.ToString());
                                break;
                            case KwFormPieceType.Collar:
                                pieceName.Append(TranslationManager.Translation["SingleShapeTypeViewModel_Item_ShapeKindCollar"].ToString());
                                pieceName.Append("-".ToCharArray());
                                pieceName.Append(fpStep.KwLayer.ToString());
                                break;
                            case KwFormPieceType.Unfolded:
                                pieceName.Append(TranslationManager.Translation["SingleShapeTypeViewModel_Item_ShapeKindBody"].ToString());
                                pieceName.Append("-".ToCharArray());
                                pieceName.Append(fpStep.KwLayer.ToString());
                                break;
                            default:
                                break;
                        }
                    }
                    string suffix = string.Empty;
                    // If the name is already taken, "0", "1", … is appended until it is free. When
                    // all 255 tries are taken, the shape keeps its default name.
                    for (int i = 0; i < 255; i++)
                    {
                        // The first collision sets the suffix to "0", so the second candidate
                        // tried is the plain name plus "0".
                        if (_shapeSizeVm.SingleShapeCollection.Any(sh => sh.FabricPieceViewModel.Name == pieceName.ToString() + suffix))
                        {
                            suffix = i.ToString();
                        }
                        else
                        {
                            singleShapeHandleViewModel.Name = pieceName.ToString() + suffix;
                            break;
                        }
                    }

                    singleShapeViewModel.BaseShapeElementDataViewModel.GeometryMirrorType = Data.PatternData.MirrorKind.NotMirrored;
                    singleShapeViewModel.BaseShapeElementDataViewModel.IsClockwiseTurningForLeftLines = true;
                    singleShapeViewModel.BaseShapeElementDataViewModel.IsClockwiseTurningForRightLines = false;

                    // The sub-elements are built only when the base outline accepted its lines.
                    // success is reused afterwards for the too-many-lines warning.
                    bool success = InsertLinesInShapeElement(singleShapeViewModel.BaseShapeElementDataViewModel, fpStep.LeftFormDataSteps, fpStep.RightFormDataSteps);
                    if (success)
                    {
                        //This splits a single shape into different shape elements which are then added as new elements to the shape.
                        //Each shape-element holds the part of the steps in between the left and right shape-element's corners.

                        foreach (var fm in fpStep.ShapeElementStepList)
                        {
                            var shapeElementStep = fm;

                            var sublineBaseShapeElementModel = _shapingBusiness.FabricPieceBusiness.CreateShapeElementWithoutLines(singleShapeHandleViewModel, shapeElementStep.ShapeElementType);

                            if (sublineBaseShapeElementModel == null)
                            {
                                // The remaining sub-elements are dropped without changing success.
                                break;
                            }

                            sublineBaseShapeElementModel.GeometryMirrorType = Data.PatternData.MirrorKind.NotMirrored;
                            // Layer1 pieces are anchored at their own Layer1 Y origin, so the
                            // offset of a sub-element has to be taken from the matching layer's
                            // anchor.
                            var positionKeZero = fpStep.KwLayer == KwLayer.L1 ? fpStep.AnchorPositionYL1 : fpStep.AnchorPositionY;

                            // Sub-elements are moved relative to the piece anchor. For example,
                            // anchor x 10 with element anchor x 14 moves the element by 4
                            // stitches.
                            Position<int> positionDiff = new(shapeElementStep.AnchorPosition.X - fpStep.AnchorPositionX, shapeElementStep.AnchorPosition.Y - positionKeZero);

                            sublineBaseShapeElementModel.IsClockwiseTurningForLeftLines = true;
                            sublineBaseShapeElementModel.IsClockwiseTurningForRightLines = false;

                            _shapingBusiness.FabricPieceBusiness.MoveShapeElement(sublineBaseShapeElementModel, positionDiff);

                            success = InsertLinesInShapeElement(sublineBaseShapeElementModel, shapeElementStep.LeftElementFormDataSteps, shapeElementStep.RightElementFormDataSteps);

                            if (!success)
                            {
                                break;
                            }
                        }
                    }

                    // Marks are matched by the piece numbers that were refreshed after
                    // FoldSleeves, not by table keys.
                    foreach (var formMarkKeyData in _formMarkKeyList)
                    {
                        //Formmarks are added in Formmark-Table and Shapemark-Table.

                        //Die Formmarken werden per FormmarkKey ermittelt.
                        //die bisherige Variante, per Tabellen-Key zu prüfen, welche Formmarken zu einem KW von Körper getrennten Form-Teil gehört, ist komplett unbrauchbar.
                        //Formmarken-Keys werden geändert, wenn sich das FormTeil ändert. Die Ermittlung eines Formteils enthält immer die SubTeile, also Körper
                        //und Ärmel. Die Formmarken der SubTeile müssten durchgegangen werden, um zu prüfen, ob eine enthaltene Formmarke zum gesuchten gehört.
                        //Ärmel und Körper können jedoch in unterschiedlicher Reihenfolge angegeben werden KK1: {Körper, Ärmel}, KK2: {Ärmel, Körper}; eine Prüfung ist dann kaum möglich!
                        if (formMarkKeyData.FabricPieceNumber == fpStep.FabricPieceNumber)
                        {
                            var formMarkHandleVm = SinglePatternDataViewModel.TableFormMarksViewModel.Items.FirstOrDefault(sm => sm.Key.Key == formMarkKeyData.FormMarkKey.Key);
                            if (formMarkHandleVm != null)
                            {
                                //Anlage einer FormMarke in der PatternArea
                                var patternXPosition = formMarkKeyData.PatternPosition.X - fpStep.AnchorPositionX;
                                //+1 wegen Alignment
                                var patternYPosition = formMarkKeyData.PatternPosition.Y - fpStep.AnchorPositionY + 1;
                                // The mark content follows the kind of the source form mark,
                                // pattern element or knitting element.
                                var markContentKind = formMarkHandleVm.KnittingElementKnittingActionIdentifierViewModel.IsPatternElement ? MarkContentKind.PatternElement : MarkContentKind.KnittingElement;
                                var shapeMarkGradingPoint = _shapingBusiness.SingleShapeBusiness.CreateGradingPointForShapeMarkForLineShape(singleShapeViewModel, patternXPosition, patternYPosition, false, markContentKind);

                                // This looks up the shape mark that was just created for the new
                                // grading point, so that its alignment and contents can be copied.
                                var shapeMarkVm = singleShapeViewModel.TableShapeMarkViewModel.Items.FirstOrDefault(sm => sm.TableItemGradingPointViewModel.Key.Key == shapeMarkGradingPoint.Key.Key);

                                shapeMarkVm.Alignment = formMarkHandleVm.Anchor;
                                if (!formMarkHandleVm.KnittingElement.IsEmpty)
                                {
                                    shapeMarkVm.KnittingElement = formMarkHandleVm.KnittingElement;
                                }
                                if (!formMarkHandleVm.PatternElement.IsEmpty)
                                {
                                    shapeMarkVm.PatternElement = formMarkHandleVm.PatternElement;
                                }
                            }
                        }
                    }

                    // The ignore flag is cleared before the update call, so that
                    // UpdateSingeShapeForLineShape processes the shape.
                    _shapingBusiness.SingleShapeBusiness.SetIgnore(false);
                    _shapingBusiness.SingleShapeBusiness.UpdateSingeShapeForLineShape(singleShapeViewModel);

                    //Until now. all existing formmarks in the current fp step were set to e shapemark within the singleshape.
                    //But there may also be form-symbols located within the step's area that haven't been a formmark i.e. arent't attached to any formmark-key. Those now have to be added as formmarks.
                    AddFormModuleShapeMarks(fpStep, singleShapeViewModel);

                    //Set an bind-off-comment at the very end of the ArmLine if the shapeline ends with a rib.
                    SetBindOffAtTheEnd(singleShapeViewModel.BaseShapeElementDataViewModel);
                    // Marks created afterwards in the steps below are added after this update.
                    SetNeckAnchor(singleShapeViewModel);

                    if (_creationType == CreationType.AddMissingShapeSymbols && !_parameter.VStartUnionKeKeyOrId.IsEmpty)
                    {
                        //Set the reference-value of the desired start-ke as an anchor-point to one the curved upper shape-line's horizontal line's points.
                        //The reference value is used to specify a basic cast-off value for the NT.
                        var dividedByTwo = false /* other version: SinglePatternDataViewModel.KnittingTechnology == Data.PatternData.KnittingTechnology.Rls */ ? 2 : 1;

                        //#1149 Keine Anlage des Anstrickpunktes für Ausschnitt-Linien
                        foreach (var curveAndLineElementDataViewModel in singleShapeViewModel.ShapeElementCollection.Where(se => false /* other version: se.ShapeElementType == ShapeElementType.ShapeLine */))
                        {
                            // Only origins that have no knitting element get the start value, so
                            // existing marks are kept.
                            if (curveAndLineElementDataViewModel.OriginShapeMarkPointViewModel.KnittingElement.IsEmpty)
                            {
                                curveAndLineElementDataViewModel.OriginShapeMarkPointViewModel.KnittingElement = _parameter.VStartUnionKeKeyOrId;

                                //#1179 Das Alignment nun auf linkes-top, damit die korrekte Anzahl Maschen anzeigt
                                curveAndLineElementDataViewModel.OriginShapeMarkPointViewModel.Alignment = ShapeSideAnchor.LeftTop;

                                //Für eine Ke-Formmarkierung ist 1 Masche Verschiebung nach links notwendig
                                curveAndLineElementDataViewModel.OriginShapeMarkPointViewModel.OffsetInStitchesAtShapeLine = new System.Windows.Point(-1 * dividedByTwo, 0);
                            }
                        }
                    }
                    else if (_creationType == CreationType.AddMissingShapeSymbols && !_parameter.VStartPatternElementUnionKeKeyOrId.IsEmpty)
                    {
                        //Set the reference-value of the desired start-ke as an anchor-point to one the curved upper shape-line's horizontal line's points.
                        //The reference value is used to specify a basic cast-off value for the NT.
                        var dividedByTwo = false /* other version: SinglePatternDataViewModel.KnittingTechnology == Data.PatternData.KnittingTechnology.Rls */ ? 2 : 1;

                        foreach (var curveAndLineElementDataViewModel in
                            singleShapeViewModel.ShapeElementCollection.Where(sh => false /* other version: sh.ShapeElementType == ShapeElementType.ShapeLine */))
                        {
                            // This branch runs only when no start KE key is given, and it fills
                            // the pattern element in the same way.
                            if (curveAndLineElementDataViewModel.OriginShapeMarkPointViewModel.PatternElement.IsEmpty)
                            {
                                curveAndLineElementDataViewModel.OriginShapeMarkPointViewModel.PatternElement = _parameter.VStartPatternElementUnionKeKeyOrId;

                                //#1179 Das Alignment nun auf linkes-top, damit die korrekte Anzahl Maschen anzeigt
                                curveAndLineElementDataViewModel.OriginShapeMarkPointViewModel.Alignment = ShapeSideAnchor.LeftTop;

                                curveAndLineElementDataViewModel.OriginShapeMarkPointViewModel.OffsetInStitchesAtShapeLine = new System.Windows.Point(-1 * dividedByTwo, 0);

                                //Für eine Ke-Formmarkierung ist 1 Masche Verschiebung nach links notwendig
                                curveAndLineElementDataViewModel.OriginShapeMarkPointViewModel.OffsetInStitchesAtShapeLine = new System.Windows.Point(-1 * dividedByTwo, 0);
                            }
                        }
                    }

                    //Output message if one of the form-piece's shape-lines has too much lines.
                    if (!success && _creationType == CreationType.SubmitOnlyShapeGeometry)
                    {
                        string caption = TranslationManager.Translation["MainWindowPatternView_MessageBoxCaption_CreateShapeFromPattern"].ToString();
                        PhxMessageBox.Show(TranslationManager.Translation["MainWindowPatternView_MessageBoxContent_TooManyLinesError"].ToString(), caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    if (_creationType == CreationType.AddMissingShapeSymbols)
                    {
                        // FF remains only for kinds that the switch does not list.
                        RasterFormMode rasterFormMode = RasterFormMode.FF;
                        switch (fpStep.FormPieceType)
                        {
                            case KwFormPieceType.Unfolded:
                            case KwFormPieceType.FoldedLeftSingleLayer:
                            case KwFormPieceType.FoldedRightSingleLayer:
                            case KwFormPieceType.Collar:
                                // Single-layer pieces use F1 for Layer0 and F2 for Layer1.
                                // Double-layer folded sleeves take the combined L0L1 or L1L0 mode,
                                // matching their fold side.
                                rasterFormMode = fpStep.KwLayer == KwLayer.L0 ? RasterFormMode.F1 : RasterFormMode.F2;
                                break;

                            case KwFormPieceType.FoldedLeft:
                                rasterFormMode = RasterFormMode.L0L1;
                                break;

                            case KwFormPieceType.FoldedRight:
                                rasterFormMode = RasterFormMode.L1L0;
                                break;
                        }

                        // The Y anchors are reduced by 1 to undo the +1 row offset of the enlarged
                        // array.
                        var singleShapeCreationData = new SingleShapeCreationData()
                        {
                            SingleShape = singleShapeViewModel.SingleShape,
                            PositionX = fpStep.AnchorPositionX,
                            PositionY = fpStep.AnchorPositionY - 1,
                            PositionYL1 = fpStep.AnchorPositionYL1 - 1,
                            BorderDateExchangeRanges = fpStep.BorderDataExchangeRangeList,
                            FormPieceKey = fpStep.FormPieceKey,
                            RasterFormMode = rasterFormMode
                        };

                        _singleShapeList.Add(singleShapeCreationData);
                    }
                }
                else
                {
                    _shapingBusiness.SingleShapeBusiness.SetIgnore(false);
                }
            }
        }

        /// <summary>
        /// Create thefabric-stpping-list for KW_Shape.
        /// </summary>
        private bool GetCommonKwData()
        {
            _formBorderTable = SinglePatternDataViewModel.TableFormBorderColorViewModel;
            _stateData = SinglePatternDataViewModel.DesignState;

            //Remember the most recent evidence-messages that are not od the type 'EmptyDataGrid'.
            foreach (IEvidenceMessageData evidenceMessageData in SinglePatternDataViewModel.DesignStateViewModel.EvidenceMessages)
            {
                // Empty-data-grid messages are dropped, and all other messages are kept for
                // re-publishing.
                if (true /* other version: evidenceMessageData.ShortSign != KnittingDocumentationSignes.EmptyDataGridConstraintReached */)
                {
                    _evidenceMessages.Add(evidenceMessageData);
                }
            }

            //Perform steps twice for each part of a KW-Model (Layer0 and Layer1).
            GetCommonKwData(KwLayer.L0);
            // Both layers add to the same stepping list and the same counters, so Layer1 results
            // follow Layer0 results.
            GetCommonKwData(KwLayer.L1);

            // The counter is raised once per layer with no inside area, so 2 means neither layer
            // had one. The message is placed at row 0, middle needle.
            if (_insideFormNotFound == 2)
            {
                uint rowIndex = SinglePatternDataViewModel.DesignState.GetRowByIndex(0).RowId;
                uint needleIndex = SinglePatternDataViewModel.DesignState.GetColumnByIndex(SinglePatternDataViewModel.DesignState.NrOfNeedles / 2).ColumnId;
                var newEvidenceMessage = new SFP_NoInsideShapeAreaFoundMessage(new Position<uint>(needleIndex, rowIndex));
                _evidenceMessages.Add(newEvidenceMessage.Data);
            }

            // The collected messages replace the state's messages, and the transaction client is
            // then updated so that the change reaches it.
            SinglePatternDataViewModel.DesignState.EvidenceMessages = _evidenceMessages.ToArray();
            // 2024-12-04 #13906 Messages are not updated in transactioncient
            SinglePatternDataViewModel.DesignState.UpdateTransactionClient();
            // True only when at least one stepping was produced across both layers.
            return _fabricPieceSteppingList.Count > 0;
        }

        /// <summary>
        /// Transformes the data of the state and other document attributes into new document attributes that are needed for the further steps .
        /// </summary>
        /// <param name="kwLayer"></param>
        private void GetCommonKwData(KwLayer kwLayer)
        {
            if (SinglePatternDataViewModel == null)
            {
                return;
            }

            _rasterFormMode = kwLayer == KwLayer.L0 ? RasterFormMode.F1 : RasterFormMode.F2;

            //Create a clone of the current model and show the selected layer on it.
            var kwFoldSleeve = DependencyInjectionFactory.GetInstance<IKwFoldSleeve>();
            // The work runs on an unattached clone with undo turned off, so folding and layer
            // selection leave the user's state unchanged.
            var clone = SinglePatternDataViewModel.DesignState.CreateUnattachedDesignFilterState();
            SinglePatternDataViewModel.DesignState.CopyContent(clone, true);
            clone.IsUndoAbility = false;
            kwFoldSleeve.SetStateData(clone);

            if (kwLayer == KwLayer.L1)
            {
                kwFoldSleeve.ShowColumnLayerL1();
                if (_creationType == CreationType.SubmitOnlyShapeGeometry)
                {
                    //In the case the new shape is based on a scheme even the sheeves are isolated in the first place.
                    // If the new shape should be based on the current KW-pattern the sleeves may be fold after the creation of the shape.
                    kwFoldSleeve.CollapsSleeveAndBody();
                }
            }
            else
            {
                kwFoldSleeve.ShowColumnLayerL0();
                if (_creationType == CreationType.SubmitOnlyShapeGeometry)
                {
                    //In the case the new shape is based on a scheme even the sheeves are isolated in the first place.
                    // If the new shape should be based on the current KW-pattern the sleeves may be fold after the creation of the shape.
                    kwFoldSleeve.CollapsSleeveAndBody();
                }
            }

            // From here on _stateData refers to the folded clone, not to the document state.
            _stateData = kwFoldSleeve.State;
            if (_stateData == null)
            {
                return;
            }

            _formSymbols = new List<FormSymbolData>[_stateData.NrOfRows];
            _insideShapeSpanArray = new List<PhxSpan<int>>[_stateData.NrOfRows];
            _borderDataArray = new List<BorderData>[_stateData.NrOfRows];
            _formMarkKeyList = new List<FormMarkKeyData>();
            //Dimensions of the array equal to the pattern-dimensions widened around eac side by 1.
            _enlargedWidth = _stateData.NrOfNeedles + 2;
            _enlargedHeight = _stateData.NrOfRows + 2;

            var maxModuleKey = (ushort)0;
            if (_stateData.PatternProject.ModuleCollection.ModuleKeys.Length > 0)
            {
                maxModuleKey = _stateData.PatternProject.ModuleCollection.ModuleKeys.Max().Key;
            }
            // Sized by the highest module key, so the unflagged key can index it directly. With no
            // modules it has a single entry.
            _startKe = new bool[maxModuleKey + 1];
            foreach (var module in _stateData.PatternProject.ModuleCollection.ModuleRegionHosts)
            {
                _startKe[module.Module.Key.UnFlaggedKey.Key] = module.Module.ModuleType == ModuleTypes.StartElement;
            }

            HashSet<ShapeInfoType> shapeInfoTypeHashSet;

            //Contains types of const-calc-terms.
            _shapeInfoArray = new ShapeInfoType[_enlargedWidth * _enlargedHeight];

            shapeInfoTypeHashSet = GetShapeInfoArray(false);
            if (kwLayer == KwLayer.L1)
            {
                // Layer1 needs extra separations before the fill, to mark where it splits from
                // Layer0.
                GetL1Separations();
            }

            //Get the maximum area where all fabric-pieces can be.
            //It's simply the pattern-size's area minus all outer conture.
            var areaNotFilled = MinimizeFillArea();

            //Go over the area of the pattern and mark the outside of the form.
            //This prevents all other values on tehse points from being scanned again.
            FillOutsideForm(areaNotFilled, (byte)0, ShapeInfoType.None, ShapeInfoType.OutsideForm);

            //Array for the form-steppings.
            _fabricPieceArray = new byte[_enlargedWidth * _enlargedHeight];
            if (_fabricPieceSteppingList == null)
            {
                _fabricPieceSteppingList = new List<FabricPieceStepping>();
            }

            for (int i = 0; i < _shapeInfoArray.Length; i++)
            {
                if (_shapeInfoArray[i] != ShapeInfoType.OutsideForm)
                {
                    // A cell that is inside the outline but carries no shape info counts as a
                    // hole.
                    if ((ushort)_shapeInfoArray[i] == 0)
                    {
                        //If there is a hole within the form it's marked with 'ShapeInfoType.Hole' and a corresponding element has to be set later.
                        shapeInfoTypeHashSet.Add(ShapeInfoType.Hole);
                        _shapeInfoArray[i] = ShapeInfoType.Hole;
                    }

                    //Mark all areas inside the form with 255.
                    _fabricPieceArray[i] = 255;
                }
            }

            //First unused index.
            byte piecesIndex = 255;

            Dictionary<byte, Key16> fabricPieceFormPieceDictionary = new();
            byte highestPieceArrayEntry = 0;
            var startKeArr = new List<int>();
            for (int i = 0; i < _fabricPieceArray.Length; i++)
            {
                if (_fabricPieceArray[i] >= piecesIndex)
                {
                    //Scan array from left to right from bottom to top
                    startKeArr.Add(i);
                    ++highestPieceArrayEntry;
                    // Piece numbers must stay below the 255 marker, so a 255th piece aborts this
                    // layer without producing steppings.
                    if (highestPieceArrayEntry == 255)
                    {
                        return; //Shape is too complicated.
                    }

                    // The start cells are collected in scan order. Each flood fill relabels one
                    // connected area, so later cells of that area are no longer 255.
                    Fill4StackKw(i % _enlargedWidth, i / _enlargedWidth, _fabricPieceArray, _fabricPieceArray[i], highestPieceArrayEntry);
                }
            }

            if (highestPieceArrayEntry == 0)
            {
                // If no inside area exists in this layer, the overlap scan and stepping creation
                // are skipped.
                _insideFormNotFound++;
                return;
            }

            //Handle vNeck.
            if (HandleVNeck(highestPieceArrayEntry))
            {
                shapeInfoTypeHashSet.Add(ShapeInfoType.VNeck);
            }

            //Handle start-hole.
            if (HandleStartHole(highestPieceArrayEntry))
            {
                //A start-hole has to be added to the shape as even type.
                shapeInfoTypeHashSet.Add(ShapeInfoType.Hole);
            }

            //Now the FormBorterFormPieceKeysPositionArray has to be scaned from left to right.
            //At a previously unused key, the surrounding form of the form piece has to be taken from the state-table.
            for (int y = 0; y < _stateData.NrOfRows; y++)
            {
                int realY = y + 1;
                var keysXArray = _borderDataArray[y];
                foreach (var borderData in keysXArray)
                {
                    // Border keys are resolved to their form-piece key. Borders without a global
                    // form piece are not used for splitting.
                    Key16 borderKey = _formBorderTable.DataTable[borderData.BorderKey].FormPieceKey;

                    //Only fabric-pieces with a global formpiece assigned.
                    if (borderKey.Key != Key16.Empty.Key)
                    {
                        var realX = borderData.XPosition + 1;
                        var fabricPieceNumber = _fabricPieceArray[realY * _enlargedWidth + realX];

                        if (fabricPieceNumber != 0)
                        {
                            Key16 formPieceKey;
                            if (fabricPieceFormPieceDictionary.TryGetValue(fabricPieceNumber, out formPieceKey))
                            {
                                // When one connected area carries borders of two different form
                                // pieces, it is split. The part above this border is refilled with
                                // a new number.
                                if (formPieceKey.Key != borderKey.Key)
                                {
                                    ++highestPieceArrayEntry;
                                    FillToTop(realX, realY, fabricPieceNumber, highestPieceArrayEntry);
                                    int x = realX;
                                    // This finds the leftmost cell of the new number in this row,
                                    // which serves as the start point of the split piece.
                                    for (int i = 1; i < realX; i++)
                                    {
                                        if (_fabricPieceArray[realY * _enlargedWidth + i] == highestPieceArrayEntry)
                                        {
                                            x = i;
                                            break;
                                        }
                                    }
                                    // A start point that already exists means two pieces share a
                                    // seed, so they overlap. That is reported once per run, and
                                    // the layer is abandoned.
                                    if (startKeArr.Contains(realY * _enlargedWidth + x))
                                    {
                                        // 2024-09-11 #11448 The error was thrown multiple times to often. With different ke keys. 
                                        // Currently it should be thrown a only once. But this should be critically reviewed after SFP (not in the scope of Ticket 11448)
                                        if (!_overlappingKwFabricPieces)
                                        {
                                            _overlappingKwFabricPieces = true;
                                            var row = _stateData.GetRowByIndex(realY - 1);
                                            var rowIndex = row.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetAt(x - 1);
                                            var needleIndex = row.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).GetAt(x - 1);
                                            var newEvidenceMessage = new SFP_OverlappingShapePartsFoundMessage(new Position<uint>(needleIndex, rowIndex));
                                            _evidenceMessages.Add(newEvidenceMessage.Data);
                                        }
                                        return;
                                    }
                                    startKeArr.Add(realY * _enlargedWidth + x);

                                    fabricPieceFormPieceDictionary.Add(highestPieceArrayEntry, borderKey);
                                }
                            }
                            else
                            {
                                fabricPieceFormPieceDictionary.Add(fabricPieceNumber, borderKey);
                            }
                        }
                    }
                }
            }

            // Every piece number must have an entry, and pieces without a global form piece get
            // Key16.Empty.
            for (byte i = 1; i <= highestPieceArrayEntry; i++)
            {
                if (!fabricPieceFormPieceDictionary.ContainsKey(i))
                {
                    fabricPieceFormPieceDictionary.Add(i, Key16.Empty);
                }
            }

            _usedShapeElementTypes = shapeInfoTypeHashSet.ToArray();
            _shapeElementDependentSeparationHashSet = [];
            if (_fabricPieceSteppingList == null)
            {
                _fabricPieceSteppingList = new List<FabricPieceStepping>();
            }

            //Use the fabric-piece-array and the funcion 'Fill4Stack' to get the fabric pices as pixel and step-patterns.
            CreateKwFabricPieceSteppingList(startKeArr, fabricPieceFormPieceDictionary, kwLayer);
        }
        #endregion Private Methods
    }
}
