/*
 * Analyses a pattern's design-state grid into numbered fabric pieces and builds single shapes from
 * them, with lines, extra shape elements and marks. AddMissingShapeSymbols prepares the parameters
 * and a temporary shape size, runs the Kw or normal creation path, then removes that size's pieces
 * and the size itself. CreateShape first calls GetCommonData, which gathers evidence messages and
 * calls GetCommonFfData to frame the grid, flood-fill the outside area, number the pieces and
 * build the stepping list. The steps share their state through fields such as _fabricPieceArray,
 * _enlargedWidth, _formMarkKeyList and _fabricPieceSteppingList, so GetCommonFfData must succeed
 * before CreateShape reads them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Translation;
using System;

namespace Phx.Components.Business {
    internal partial class CreateShapeFromPattern : ICreateShapeFromPattern {

        public void AddMissingShapeSymbols(ICreateShapeFromPatternParameter createShapeFromPatternParameter) {
            // Each call resets the parameter and the overlap flag, so nothing carries over from an
            // earlier run.
            _parameter = createShapeFromPatternParameter;
            _overlappingKwFabricPieces = false;

            // The two flags are kept opposite: deleting symbols in the search range means existing
            // symbols are not respected, and keeping them means they are.
            if (_parameter.IsDeleteShapeSymbolInSearchRange) {
                _parameter.IsRespectExistingShapeSymbols = false;
            } else {
                _parameter.IsRespectExistingShapeSymbols = true;
            }

            _parameter.ShapeInputType = ShapeInputType.Steps;

            // A fresh list per call; CreateShape adds one entry per created piece unless the
            // creation type is CreateSingleShapePart.
            _singleShapeList = new List<SingleShapeCreationData>();

            // Shape-Size an der das Erfassungsteil an der Naht hängt anlegen.
            IShapeCollectionViewModel shapeCollectionVm = SinglePatternDataViewModel
                                                                                .OrderDataViewModel
                                                                                .PatternCollectionViewModel
                                                                                .PatternProjectDataViewModel
                                                                                .ShapeCollectionViewModel;

            // The temporary size is found by name. If it is missing, it is created and its view
            // model is found by reference to the new data. If it exists, pieces left from an
            // earlier run are removed over a ToList copy, so the loop does not enumerate the
            // collection that removal works on.
            _shapeSizeVm = shapeCollectionVm.ShapeSizeCollection.FirstOrDefault(size => size.Name.Equals(TempSizeName));

            if (_shapeSizeVm == null) {
                IShapeSizeData shapeSizeData = shapeCollectionVm.ShapeCollection.CreateShapeSize(TempSizeName);

                // If no view model matches the new data, _shapeSizeVm stays null, and the cleanup
                // at the end is skipped through its null check.
                _shapeSizeVm = shapeCollectionVm
                    .ShapeSizeCollection
                    .FirstOrDefault(size => size.ShapeSize == shapeSizeData);
            } else {
                foreach (ISingleShapeDataViewModel se in _shapeSizeVm.SingleShapeCollection.ToList()) {
                    _shapingBusiness.FabricPieceBusiness.RemoveFabricPiece(se.FabricPieceViewModel);
                }
            }

            // CreateShape reads this value to decide whether to record SingleShapeCreationData,
            // whether to handle union start marks and whether to show the too-many-lines warning.
            _creationType = CreationType.AddMissingShapeSymbols;

            if (SinglePatternDataViewModel.DesignState.IsStateKw) {
                //Erst für Kw erstellen. Da die nachher an den Naehten anzusetzen sind dafür die größte Domain besser ist
                CreateKwShape();
                AddMissingKwShapeSymbols();
            } else {
                // The normal path builds the shapes first and then calls the parameterless
                // AddMissingShapeSymbols overload, which works on the shapes just created.
                CreateShape();
                AddMissingShapeSymbols();
            }

            // The temporary size serves only as working space, so its pieces are removed first and
            // then the size itself.
            if (_shapeSizeVm != null) {
                foreach (ISingleShapeDataViewModel se in _shapeSizeVm.SingleShapeCollection.ToList())
                {
                    _shapingBusiness.FabricPieceBusiness.RemoveFabricPiece(se.FabricPieceViewModel);
                }

                _shapingBusiness.ShapeSizeBusiness.RemoveShapeSize(_shapeSizeVm);
            }
        }

        private void CreateShape() {
            // GetCommonData fails when there is no pattern or state, no inside area, 255 or more
            // pieces, or an empty stepping list; in each case no shape is created.
            if (!GetCommonData()) {
                return;
            }

            IDefaultShapeLineValueData defaultShapeLineValues = SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.DefaultShapeLineValues;
            GetIsDefaultParameter(defaultShapeLineValues);

            // Each form mark gets the piece number at its grid position, shifted by one because
            // the enlarged array has a one-cell frame. Example: position (3,0) with _enlargedWidth
            // 12 gives index (0+1)*12+3+1 = 16. The item is written back to the list, because
            // changes to the local copy would otherwise be lost if it is a value type.
            for (int i = 0; i < _formMarkKeyList.Count; i++) {
                FormMarkKeyData data = _formMarkKeyList[i];
                data.FabricPieceNumber = _fabricPieceArray[((data.PatternPosition.Y + 1) * _enlargedWidth) + data.PatternPosition.X + 1];
                _formMarkKeyList[i] = data;
            }

            // The name suffix lags one piece behind. Pieces 1, 2 and 3 are named "P", "P1" and
            // "P2" for pattern name "P". Skipped pieces do not advance it.
            string num = string.Empty;

            foreach (FabricPieceStepping fabricPieceData in _fabricPieceSteppingList) {
                // SetIgnore stays true while lines and marks are added and is reset before
                // UpdateSingeShapeForLineShape, so the shape is updated once with everything in
                // place.
                _shapingBusiness.SingleShapeBusiness.SetIgnore(true);
                ISingleShapeDataViewModel single = _shapingBusiness.FabricPieceBusiness.CreateNewSingleShapeForLineShape(
                    _parameter.ShapeInputType,
                    ShapeInputUnit.cm,
                    _shapeSizeVm,
                    false);

                // A shape without a base element cannot take lines or marks, so this piece is
                // skipped; SetIgnore is reset before moving on.
                if (single.BaseShapeElementDataViewModel == null) {
                    _shapingBusiness.SingleShapeBusiness.SetIgnore(false);
                    continue;
                }

                ITableItemFabricPieceViewModel fabricPiece = single.FabricPieceViewModel;
                fabricPiece.Name = SinglePatternDataViewModel.Name + num;
                num = fabricPieceData.FabricPieceNumber.ToString();

                if (_creationType == CreationType.CreateSingleShapePart) {
                    // other version: SetStartData(single, fabricPieceData, fabricPiece);
                } else {
                    // X is stored as the stepping anchor, while both Y anchors are stored one less
                    // than their stepping values.
                    _singleShapeList.Add(
                        new SingleShapeCreationData {
                            SingleShape = single.SingleShape,
                            PositionX = fabricPieceData.AnchorPositionX,
                            PositionY = fabricPieceData.AnchorPositionY - 1,
                            PositionYL1 = fabricPieceData.AnchorPositionYL1 - 1,
                            BorderDateExchangeRanges = fabricPieceData.BorderDataExchangeRangeList,
                            FormPieceKey = fabricPieceData.FormPieceKey,
                            RasterFormMode = RasterFormMode.FF
                        });
                }

                // The base element and every extra element below get the same settings: no
                // mirroring, left lines turning clockwise and right lines not.
                single.BaseShapeElementDataViewModel.GeometryMirrorType = MirrorKind.None;
                single.BaseShapeElementDataViewModel.IsClockwiseTurningForLeftLines = true;
                single.BaseShapeElementDataViewModel.IsClockwiseTurningForRightLines = false;

                // linesInserted holds the last insert result, and the warning check after the
                // marks reads it again.
                bool linesInserted = InsertLinesInShapeElement(single.BaseShapeElementDataViewModel, fabricPieceData.LeftFormDataSteps, fabricPieceData.RightFormDataSteps);

                if (linesInserted) {
                    // Each extra element is created without lines and moved by its anchor's offset
                    // from the piece anchor before its lines are inserted. Example: element anchor
                    // (15,20) with piece anchor (10,5) gives a shift of (5,15). The loop stops at
                    // the first element that cannot be created or whose lines fail, and the rest
                    // are not added.
                    foreach (ShapeElementSteps element in fabricPieceData.ShapeElementStepList) {
                        ShapeElementSteps localelement = element;

                        IShapeElementDataViewModel shapeElement =
                            _shapingBusiness.FabricPieceBusiness.CreateShapeElementWithoutLines(fabricPiece, localelement.ShapeElementType);

                        if (shapeElement == null) {
                            break;
                        }

                        shapeElement.GeometryMirrorType = MirrorKind.None;

                        Position<int> shiftPosition = new Position<int>(
                            localelement.AnchorPosition.X - fabricPieceData.AnchorPositionX,
                            localelement.AnchorPosition.Y - fabricPieceData.AnchorPositionY);

                        shapeElement.IsClockwiseTurningForLeftLines = true;
                        shapeElement.IsClockwiseTurningForRightLines = false;

                        _shapingBusiness.FabricPieceBusiness.MoveShapeElement(shapeElement, shiftPosition);

                        linesInserted = InsertLinesInShapeElement(shapeElement, localelement.LeftElementFormDataSteps, localelement.RightElementFormDataSteps);

                        if (!linesInserted) {
                            break;
                        }
                    }
                }

                // Only form marks whose piece number matches this piece are placed, and a mark
                // whose key has no entry in the form-marks table is skipped.
                foreach (FormMarkKeyData formMarkKeyData in _formMarkKeyList) {
                    if (formMarkKeyData.FabricPieceNumber != fabricPieceData.FabricPieceNumber) {
                        continue;
                    }

                    ITableItemFormMarksViewModel formMarksRef = SinglePatternDataViewModel.TableFormMarksViewModel
                                                                                  .Items.FirstOrDefault(fM => fM.Key.Key == formMarkKeyData.FormMarkKey.Key);

                    if (formMarksRef == null) {
                        continue;
                    }

                    // Mark positions are relative to the piece anchor, with Y raised by one.
                    // Example: mark (12,8) with anchor (10,5) gives (2,4).
                    int patternX = formMarkKeyData.PatternPosition.X - fabricPieceData.AnchorPositionX;
                    int patternY = (formMarkKeyData.PatternPosition.Y - fabricPieceData.AnchorPositionY) + 1;
                    MarkContentKind oriSymbIsPpattern = MarkContentKind.PatternElement;

                    // The content kind defaults to pattern element and becomes knitting element
                    // only when the identifier says it is not a pattern element.
                    if (!formMarksRef.KnittingElementKnittingActionIdentifierViewModel.IsPatternElement) {
                        oriSymbIsPpattern = MarkContentKind.KnittingElement;
                    }

                    ITableItemGradingPointViewModel shapeMarkGradingPoint = _shapingBusiness.SingleShapeBusiness
                                     .CreateGradingPointForShapeMarkForLineShape(single, patternX, patternY, false,
                                                                                 oriSymbIsPpattern);

                    // The created mark is located through the key of the grading point that was
                    // just created for it.
                    ITableItemShapeMarkViewModel shapeMark = single.TableShapeMarkViewModel.Items.FirstOrDefault(
                                                                   sm => sm.TableItemGradingPointViewModel.Key.Key == shapeMarkGradingPoint.Key.Key);

                    shapeMark.Alignment = formMarksRef.Anchor;

                    // Only non-empty elements are copied, so an empty table field leaves the
                    // mark's value unchanged.
                    if (!formMarksRef.KnittingElement.IsEmpty) {
                        shapeMark.KnittingElement = formMarksRef.KnittingElement;
                    }

                    if (!formMarksRef.PatternElement.IsEmpty) {
                        shapeMark.PatternElement = formMarksRef.PatternElement;
                    }
                }
                _shapingBusiness.SingleShapeBusiness.SetIgnore(false);
                _shapingBusiness.SingleShapeBusiness.UpdateSingeShapeForLineShape(single);

                // These steps run after the update, on the updated shape, in this order:
                // form-module marks, bind-off at the end, then the neck anchor.
                AddFormModuleShapeMarks(fabricPieceData, single);

                SetBindOffAtTheEnd(single.BaseShapeElementDataViewModel);
                SetNeckAnchor(single);

                if (_creationType == CreationType.AddMissingShapeSymbols) {
                    // With this condition the horizontal offset is 1 stitch, and it is applied as
                    // a negative X offset on origin marks.
                    int shapeMarkX = false /* other version: SinglePatternDataViewModel.KnittingTechnology == KnittingTechnology.Fpp */ ? 2 : 1;

                    //Anlegen des Startschnittpunkts
                    if (!_parameter.VStartUnionKeKeyOrId.IsEmpty)
                    {
						foreach (var v in single.ShapeElementCollection.Where(se => false /* other version: se.ShapeElementType == ShapeElementType.V */)) {
                            //V_Startpunkt der Naht (V_Anfang, V_Abschluss) anlegen
                            if (v.OriginShapeMarkPointViewModel.KnittingElement.IsEmpty)
                            {
                                v.OriginShapeMarkPointViewModel.KnittingElement = _parameter.VStartUnionKeKeyOrId;
                                v.OriginShapeMarkPointViewModel.Alignment = ShapeSideAnchor.LeftTop;
                                v.OriginShapeMarkPointViewModel.OffsetInStitchesAtShapeLine = new Point(-1 * shapeMarkX, 0);
                            }
                        }
                    }
                    else if (!_parameter.VStartPatternElementUnionKeKeyOrId.IsEmpty)
					{
						foreach (var v in single.ShapeElementCollection.Where(se => false /* other version: se.ShapeElementType == ShapeElementType.V */)) {
                            //V_Startpunkt der Naht (V_Anfang, V_Abschluss) anlegen
                            if (v.OriginShapeMarkPointViewModel.PatternElement.IsEmpty)
                            {
                                v.OriginShapeMarkPointViewModel.PatternElement = _parameter.VStartPatternElementUnionKeKeyOrId;
                                v.OriginShapeMarkPointViewModel.Alignment = ShapeSideAnchor.LeftTop;
                                v.OriginShapeMarkPointViewModel.OffsetInStitchesAtShapeLine = new Point(-1 * shapeMarkX, 0);
                                v.OriginShapeMarkPointViewModel.OffsetInStitchesAtShapeLine = new Point(-1 * shapeMarkX, 0);
                            }
                        }
                    }

                }

                // In AddMissingShapeSymbols mode a failed line insert produces no message. The
                // warning appears only when a single shape part is being created.
                if (!linesInserted && _creationType == CreationType.CreateSingleShapePart) {
                    string mrText = TranslationManager.Translation["MainWindowPatternView_MessageBoxCaption_CreateShapeFromPattern"].ToString();
                    PhxMessageBox.Show(TranslationManager.Translation["MainWindowPatternView_MessageBoxContent_TooManyLinesError"].ToString(), mrText, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        private bool GetCommonData() {
            // Messages of kind SFP are not copied, so the SFP messages found by this run replace
            // the earlier ones instead of being added twice.
            foreach (IEvidenceMessageData sEvidenceMessage in SinglePatternDataViewModel.DesignStateViewModel.EvidenceMessages) {
                // 557056 sind alle 530
                if (sEvidenceMessage.ShortSign != Infrastructure.EvidenceMessageKind.SFP) {
                    _evidenceMessages.Add(sEvidenceMessage);
                }
            }

            // Messages are written back to the design state even when the analysis fails, so a
            // no-inside-area result is still reported.
            bool success = GetCommonFfData();

            if (_insideFormNotFound > 0) {
                uint rowId = SinglePatternDataViewModel.DesignState.GetRowByIndex(0).RowId;
                // The message is placed at the first row and the middle needle by integer
                // division. Example: 101 needles gives column index 50.
                uint colId = SinglePatternDataViewModel.DesignState.GetColumnByIndex(SinglePatternDataViewModel.DesignState.NrOfNeedles/2).ColumnId;
                _evidenceMessages.Add(new SFP_NoInsideShapeAreaFoundMessage(new Position<uint>(colId, rowId)).Data);
            }

            SinglePatternDataViewModel.DesignState.EvidenceMessages = _evidenceMessages.ToArray();
            SinglePatternDataViewModel.DesignState.UpdateTransactionClient();

            return success;
        }

        private bool GetCommonFfData() {
            if (SinglePatternDataViewModel == null) {
                return false;
            }

            _formBorderTable = SinglePatternDataViewModel.TableFormBorderColorViewModel;

            _stateData = SinglePatternDataViewModel.DesignState;

            if (_stateData == null) {
                return false;
            }

            // The per-row arrays have one slot per design row and are filled by the later analysis
            // steps.
            _formSymbols = new List<FormSymbolData>[_stateData.NrOfRows];
            _insideShapeSpanArray = new List<PhxSpan<int>>[_stateData.NrOfRows];
            _borderDataArray = new List<BorderData>[_stateData.NrOfRows];
            _formMarkKeyList = new List<FormMarkKeyData>();

            ushort maxKe = 0;

            if (_stateData.PatternProject.ModuleCollection.ModuleKeys.Length > 0) {
                maxKe = _stateData.PatternProject.ModuleCollection.ModuleKeys.Max(k => ((Key16)k).Key);
            }

            // _startKe is sized to the largest module key plus one, so every key is a valid index.
            // With no modules it has a single entry. Each host then records whether its unflagged
            // key belongs to a start element.
            _startKe = new bool[maxKe + 1];

            foreach (IModuleRegionHost module in _stateData.PatternProject.ModuleCollection.ModuleRegionHosts) {
                _startKe[((Key16)module.Module.Key.UnFlaggedKey).Key] = module.Module.ModuleType == ModuleTypes.StartElement;
            }

            // The grid is framed by one cell on each side, so the outside fill can pass around the
            // whole form. Example: 100 needles by 50 rows gives 102 by 52, which is 5304 cells.
            _enlargedWidth = _stateData.NrOfNeedles + 2;
            _enlargedHeight = _stateData.NrOfRows + 2;
            _shapeInfoArray = new ShapeInfoType[_enlargedWidth * _enlargedHeight];

            // Fills _shapeInfoArray and returns the shape-info types that occur, which later
            // become _usedShapeElementTypes.
            HashSet<ShapeInfoType> usedTypes = GetShapeInfoArray(true);

            // Außerhalb von Fomr identifizieren
            int startValue = MinimizeFillArea();

            // Cells still marked None that are reachable from the start value become OutsideForm.
            FillOutsideForm(startValue, 0, ShapeInfoType.None, ShapeInfoType.OutsideForm);

            // Merklisten für Stückchen anlegen
            _fabricPieceArray = new byte[_enlargedWidth * _enlargedHeight];
            _fabricPieceSteppingList = new List<FabricPieceStepping>();

            // Erst mal alles was keine normales Stücck ist (Form, NV, Nadel,...) als Stückgrenze interpretieren.  
            for (int i = 0; i < _shapeInfoArray.Length; i++) {
                if (_shapeInfoArray[i] == ShapeInfoType.OutsideForm) {
                    continue;
                }

                // Löchern nachträglich mit Erfassungsteilen füllen
                if (_shapeInfoArray[i] == 0) {
                    usedTypes.Add(ShapeInfoType.Hole);
                    _shapeInfoArray[i] = ShapeInfoType.Hole;
                }

                _fabricPieceArray[i] = 0xFF;
            }

            // Jetzt noch alle Ch_F und NV rings herum als Stückgrenze definieren
            byte fabricPieceNumber = 0;

            List<int> positionList = new List<int>();

            // Each cell still at 0xFF starts a new piece, which is flood-filled with its number,
            // and its index is kept as the piece start. Numbers run from 1 to 254, because 255
            // would equal the unassigned marker, so the analysis fails instead. The index is split
            // as x = i % width and y = i / width; for example, i = 16 with width 12 gives (4,1).
            for (int i = 0; i < _fabricPieceArray.Length; i++) {
                if (_fabricPieceArray[i] < 0xFF) {
                    continue;
                }

                fabricPieceNumber++;
                positionList.Add(i);

                if (fabricPieceNumber == 0xFF) {
                    return false;
                }

                Fill4Stack(i % _enlargedWidth, i / _enlargedWidth, _fabricPieceArray, 0xFF, fabricPieceNumber);
            }

            // No pieces means no inside area, and GetCommonData reports this through the counter.
            if (fabricPieceNumber == 0) {
                _insideFormNotFound++;
                return false;
            }

            // V-neck and start-hole handling can add their types to the set of types in use.
            if (HandleVNeck(fabricPieceNumber)) {
                usedTypes.Add(ShapeInfoType.VNeck);
            }

            if (HandleStartHole(fabricPieceNumber)) {
                usedTypes.Add(ShapeInfoType.Hole);
            }

            _usedShapeElementTypes = usedTypes.ToArray();

            // The separation set is reset before the stepping list is built from the piece start
            // positions, and an empty result counts as failure.
            _shapeElementDependentSeparationHashSet = new HashSet<int>();
            CreateFabricPieceSteppingList(positionList);

            if (_fabricPieceSteppingList.Count == 0) {
                return false;
            }

            return true;
        }
    }
}
