/*
 * Updates form modules along pattern borders and builds shapes from the border steppings of fabric
 * pieces. UpdateFormModuleBorderData checks a border's single form symbol against the update
 * filter. For the requested update type, it returns a changed copy of that symbol and appends a
 * BorderDataExchangeRange that marks the area to rewrite. CreateShapeForUpdate turns the collected
 * fabric piece steppings into _singleShapeList entries, then localizes the knitting and pattern
 * elements in use. It either passes on only the exchange ranges or builds a new shape collection
 * with shapes, elements, grading points and marks. State is shared through fields such as
 * _rasterFormUpdateFilter, _rasterFormUpdateParameter, _borderColorDataToUpdate,
 * _fabricPieceSteppingList and _singleShapeList, so these must be filled before the methods run.
 */
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business;

internal partial class CreateShapeFromPattern : ICreateShapeFromPattern
{
    #region Private methods

    #region Form update
    /// <summary>
    /// Returns either the untouched input list or a new one-element list holding a changed copy of
    /// its single symbol. An exchange range is appended to borderDataExchangeRanges only when a new
    /// list is returned, so callers can compare references to see whether anything changed. Only
    /// the first matching update type is handled, because every branch returns.
    /// </summary>
    private List<FormSymbolData> UpdateFormModuleBorderData(List<FormSymbolData> originFormSymbolList,
       BorderData originBorderData,
       Position<int> borderPosition,
       List<BorderDataExchangeRange> borderDataExchangeRanges,
       int stepWidth,
       ShapeElementType shapeElementType,
       bool searchDirectionToRight)
    {
        if (false /* other version: shapeElementType == ShapeElementType.DesignArea */)
        {
            return originFormSymbolList;
        }

        // Each filter value that is set must match this border or its symbol, otherwise nothing
        // changes. Filter values that are not set let every border through.
        if (_rasterFormUpdateFilter.BorderColorKey.HasValue &&
            _rasterFormUpdateFilter.BorderColorKey.Value.Key != originBorderData.BorderKey.Key)
        {
            return originFormSymbolList;
        }

        // This reads as (filter is Right) != ToRight. A Right filter keeps only right-going
        // borders, and any other direction keeps only left-going ones.
        if (_rasterFormUpdateFilter.BorderColorDirection.HasValue &&
            _rasterFormUpdateFilter.BorderColorDirection.Value == DirectionType.Right != originBorderData.ToRight)
        {
            return originFormSymbolList;
        }

        // The form piece of the border is looked up in the form border color table through the
        // border key, then compared with the filtered piece.
        if (_rasterFormUpdateFilter.CurrentFormPieceKey.HasValue &&
            _rasterFormUpdateFilter.CurrentFormPieceKey.Value.Key !=SinglePatternDataViewModel.TableFormBorderColorViewModel.DataTable[originBorderData.BorderKey].FormPieceKey.Key)
        {
            return originFormSymbolList;
        }

        // Empty lists and lists with several symbols are never changed, because every branch below
        // rewrites exactly one symbol.
        if (originFormSymbolList.Count != 1)
        {
            return originFormSymbolList;
        }

        // Every replacement below is built from this single symbol, copying all its fields except
        // the one being updated.
        FormSymbolData mustBeInriBorders = originFormSymbolList[0];
        // Function width units per stitch. Stitch-based filters and width requests are converted
        // with this divisor or multiplier.
        ushort functionWidthPerStitch = (ushort)((_rasterFormMode == RasterFormMode.L0 &&
             false /* other version: SinglePatternDataViewModel.KnittingTechnology == KnittingTechnology.Overtuck */) ? 2 : 1);
        // Exchange positions and widths are scaled by this factor: XPosition 5 gives 5 in L0 mode
        // and 10 in the other modes.
        int multiplyX = _rasterFormMode == RasterFormMode.L0 ? 1 : 2;
        // In L0 mode, symbol-based exchange positions are shifted one to the right. XPosition 5
        // gives 6 in L0 and 10 otherwise.
        int extraPositionX = _rasterFormMode == RasterFormMode.L0 ? 1 : 0;
        // Only left-going borders outside L0 mode get one extra column in the width-change
        // position. A border at X 4 then gives 4 * 2 + 1 = 9.
        int extraBorderPositionX1 = (!originBorderData.ToRight && _rasterFormMode != RasterFormMode.L0) ? 1 : 0;
        // The current width is compared in stitches, rounded up. With a divisor of 2, a function
        // width of 3 counts as 2 stitches.
        if (_rasterFormUpdateFilter.CurrentFunctionWidth.HasValue &&
            _rasterFormUpdateFilter.CurrentFunctionWidth.Value != (int)Math.Ceiling((double)mustBeInriBorders.FunctionWidth / functionWidthPerStitch))
        {
            return originFormSymbolList;
        }

        if (_rasterFormUpdateFilter.CurrentKeKey.HasValue &&
            _rasterFormUpdateFilter.CurrentKeKey.Value.Key != mustBeInriBorders.KeKey.UnFlaggedKey.Key)
        {
            return originFormSymbolList;
        }

        // Width updates are checked first. If either width type is requested but the symbol is not
        // the matching module, the method returns here and later update types are not tried.
        if (_borderColorDataToUpdate.Contains(RasterformUpdateTypes.NarrowingWidth) ||
            _borderColorDataToUpdate.Contains(RasterformUpdateTypes.WideningWidth))
        {
            if (_borderColorDataToUpdate.Contains(RasterformUpdateTypes.NarrowingWidth) &&
                mustBeInriBorders.KeType != ModuleTypes.NarrowingFormModule)
            {
                return originFormSymbolList;
            }

            if (_borderColorDataToUpdate.Contains(RasterformUpdateTypes.WideningWidth) &&
                mustBeInriBorders.KeType != ModuleTypes.WideningFormModule)
            {
                return originFormSymbolList;
            }
            // A width change needs an absolute new width or a delta. Without either, the symbol
            // stays as it is.
            if (!_rasterFormUpdateParameter.NewFunctionWidth.HasValue &&
                !_rasterFormUpdateParameter.DeltaWidth.HasValue)
            {
                return originFormSymbolList;
            }

            ushort newFunctionWidth;
            // If the requested width in stitches already equals the current one (rounded
            // up), nothing changes and no exchange range is recorded.
            if (_rasterFormUpdateParameter.NewFunctionWidth.HasValue && (int)Math.Ceiling((double)mustBeInriBorders.FunctionWidth / functionWidthPerStitch) ==  _rasterFormUpdateParameter.NewFunctionWidth ) 
            {
                return originFormSymbolList;
            }

            // An absolute width takes precedence over a delta when both are set.
            if (_rasterFormUpdateParameter.NewFunctionWidth.HasValue)
            {
                newFunctionWidth = (ushort)(_rasterFormUpdateParameter.NewFunctionWidth.Value * functionWidthPerStitch);
              
                // With 2 units per stitch, right-going borders lose one unit. A request for 3
                // stitches gives 6, which becomes 5.
                if (originBorderData.ToRight && functionWidthPerStitch == 2)
                {
                    newFunctionWidth--;
                }
            }
            else
            {
                // The delta is applied in units and clamped to a minimum before the ushort cast,
                // so negative results never wrap. A width of 3 with delta -5 gives max(1, -2) = 1.
                int deltaWidth = _rasterFormUpdateParameter.DeltaWidth.GetValueOrDefault();
                newFunctionWidth = (ushort)Math.Max((false /* other version: SinglePatternDataViewModel.KnittingTechnology == KnittingTechnology.Overtuck */ && !originBorderData.ToRight) ? 2 : 1,
                                                     mustBeInriBorders.FunctionWidth + (deltaWidth * functionWidthPerStitch));
            }
            // The range covers the larger of the old and new width, so both the removed and the
            // added part get rewritten. An old width of 4 and a new width of 6 outside L0 mode
            // give 12.
            borderDataExchangeRanges.Add(new BorderDataExchangeRange
            {
                BorderPosition = new Position<int>(borderPosition.X * multiplyX + extraBorderPositionX1, borderPosition.Y),
                ChangeWidth = Math.Max(mustBeInriBorders.FunctionWidth, newFunctionWidth) * multiplyX,
                ToRight = searchDirectionToRight
            });
            // The replacement keeps key, direction, underlying flag, type, overlap and position,
            // and changes only the function width.
            return new List<FormSymbolData> { new FormSymbolData(
                    mustBeInriBorders.KeKey,
                    mustBeInriBorders.SteppingDirection,
                    newFunctionWidth,
                    mustBeInriBorders.IsUnderlying,
                    mustBeInriBorders.KeType,
                    mustBeInriBorders.OverlapWidth,
                    mustBeInriBorders.XPosition) };
        }

        // Exchanges the knitting element of bind-off modules. Other module types are left alone.
        if (_borderColorDataToUpdate.Contains(RasterformUpdateTypes.BindOffKnittingElement))
        {
            if (mustBeInriBorders.KeType != ModuleTypes.BindOffFormModule)
            {
                return originFormSymbolList;
            }

            // When no module data is given, the symbol gets the empty key. Otherwise the key comes
            // from the module through IRegionizedModuleData.
            KeKey16 newKey = KeKey16.Empty;
            if (_rasterFormUpdateParameter.ModuleData != null)
            {
                newKey = ((IRegionizedModuleData)_rasterFormUpdateParameter.ModuleData).Key;
            }

            // The range uses the border's own position and the absolute step width. A step of -3
            // outside L0 mode covers 6.
            borderDataExchangeRanges.Add(new BorderDataExchangeRange
            {
                BorderPosition = new Position<int>(borderPosition.X * multiplyX, borderPosition.Y),
                ChangeWidth = Math.Abs(stepWidth) * multiplyX,
                ToRight = searchDirectionToRight
            });

            return new List<FormSymbolData> { new()
            {
                KeKey = newKey,
                SteppingDirection = mustBeInriBorders.SteppingDirection,
                FunctionWidth = mustBeInriBorders.FunctionWidth,
                IsUnderlying = mustBeInriBorders.IsUnderlying,
                KeType = mustBeInriBorders.KeType,
                OverlapWidth = mustBeInriBorders.OverlapWidth,
                XPosition =mustBeInriBorders.XPosition,
            } };
        }

        // Swaps the knitting element of narrowing or widening modules. When both types are
        // requested, the symbol would have to be both kinds, so it always stays unchanged.
        if (_borderColorDataToUpdate.Contains(RasterformUpdateTypes.NarrowingKnittingElement) ||
            _borderColorDataToUpdate.Contains(RasterformUpdateTypes.WideningKnittingElement))
        {
            if (_borderColorDataToUpdate.Contains(RasterformUpdateTypes.NarrowingKnittingElement) && mustBeInriBorders.KeType != ModuleTypes.NarrowingFormModule)
            {
                return originFormSymbolList;
            }

            if (_borderColorDataToUpdate.Contains(RasterformUpdateTypes.WideningKnittingElement) && mustBeInriBorders.KeType != ModuleTypes.WideningFormModule)
            {
                return originFormSymbolList;
            }

            // As with bind-off, a missing module leaves the empty key.
            KeKey16 newKey = KeKey16.Empty;
            if (_rasterFormUpdateParameter.ModuleData != null)
            {
                newKey = ((IRegionizedModuleData)_rasterFormUpdateParameter.ModuleData).Key;
            }

            // Only the single position of the module symbol is marked, not the whole step.
            // XPosition 7 in L0 mode gives 8 with width 1.
            borderDataExchangeRanges.Add(new BorderDataExchangeRange
            {
                BorderPosition = new Position<int>(mustBeInriBorders.XPosition * multiplyX + extraPositionX, borderPosition.Y),
                ChangeWidth = 1,
                ToRight = searchDirectionToRight
            });

            return new List<FormSymbolData> { new()
            {
                KeKey = newKey,
                SteppingDirection = mustBeInriBorders.SteppingDirection,
                FunctionWidth = mustBeInriBorders.FunctionWidth,
                IsUnderlying = mustBeInriBorders.IsUnderlying,
                KeType = mustBeInriBorders.KeType,
                OverlapWidth = mustBeInriBorders.OverlapWidth,
                XPosition =mustBeInriBorders.XPosition,
            } };
        }

        // Changes only whether the narrowing lies underneath. This needs a narrowing module and a
        // given look.
        if (_borderColorDataToUpdate.Contains(RasterformUpdateTypes.NarrowingLook))
        {
            if (mustBeInriBorders.KeType != ModuleTypes.NarrowingFormModule)
            {
                return originFormSymbolList;
            }

            if (!_rasterFormUpdateParameter.NarrowingLook.HasValue)
            {
                return originFormSymbolList;
            }

            // Like the other per-symbol updates, this marks one position at the symbol's scaled X.
            borderDataExchangeRanges.Add(new BorderDataExchangeRange
            {
                BorderPosition = new Position<int>(mustBeInriBorders.XPosition * multiplyX + extraPositionX, borderPosition.Y),
                ChangeWidth = 1,
                ToRight = searchDirectionToRight
            });
            // Any look other than Underlying clears the underlying flag.
            return new List<FormSymbolData> { new()
            {
                KeKey = mustBeInriBorders.KeKey,
                SteppingDirection = mustBeInriBorders.SteppingDirection,
                FunctionWidth = mustBeInriBorders.FunctionWidth,
                IsUnderlying = _rasterFormUpdateParameter.NarrowingLook.Value == ShapeNarrowingLook.Underlying,
                KeType = mustBeInriBorders.KeType,
                OverlapWidth = mustBeInriBorders.OverlapWidth,
                XPosition = mustBeInriBorders.XPosition,
            } };
        }

        // Applies to both narrowing and widening modules. It needs a requested direction that
        // differs from the current one.
        if (_borderColorDataToUpdate.Contains(RasterformUpdateTypes.SteppingDirectionForNarrowingOrWidening))
        {
            if (mustBeInriBorders.KeType != ModuleTypes.NarrowingFormModule && mustBeInriBorders.KeType != ModuleTypes.WideningFormModule)
            {
                return originFormSymbolList;
            }

            if (!_rasterFormUpdateParameter.SteppingDirectionForNarrowingOrWidening.HasValue)
            {
                return originFormSymbolList;
            }

            // An unchanged direction adds no exchange range, so the border is not rewritten
            // needlessly.
            if (_rasterFormUpdateParameter.SteppingDirectionForNarrowingOrWidening.Value == mustBeInriBorders.SteppingDirection)
            {
                return originFormSymbolList;
            }

            borderDataExchangeRanges.Add(new BorderDataExchangeRange
            {
                BorderPosition = new Position<int>(mustBeInriBorders.XPosition * multiplyX + extraPositionX, borderPosition.Y),
                ChangeWidth = 1,
                ToRight = searchDirectionToRight
            });

            return new List<FormSymbolData> { new()
            {
                KeKey = mustBeInriBorders.KeKey,
                SteppingDirection = _rasterFormUpdateParameter.SteppingDirectionForNarrowingOrWidening.Value,
                FunctionWidth = mustBeInriBorders.FunctionWidth,
                IsUnderlying = mustBeInriBorders.IsUnderlying,
                KeType = mustBeInriBorders.KeType,
                OverlapWidth = mustBeInriBorders.OverlapWidth,
                XPosition = mustBeInriBorders.XPosition,
            } };
        }

        if (_borderColorDataToUpdate.Contains(RasterformUpdateTypes.NarrowingOverlappingWidth) ||
            _borderColorDataToUpdate.Contains(RasterformUpdateTypes.WideningOverlappingWidth))
        {
            // When both overlap types are requested, both checks must pass and the widening value
            // wins, because it is assigned last.
            byte newOverlapWidth = 0;
            if (_borderColorDataToUpdate.Contains(RasterformUpdateTypes.NarrowingOverlappingWidth))
            {
                if (mustBeInriBorders.KeType != ModuleTypes.NarrowingFormModule)
                {
                    return originFormSymbolList;
                }
                if (!_rasterFormUpdateParameter.OverlappingWidthNarrowing.HasValue)
                {
                    return originFormSymbolList;
                }
                // The byte cast keeps only the low 8 bits, so a value of 256 becomes 0.
                newOverlapWidth = (byte)_rasterFormUpdateParameter.OverlappingWidthNarrowing.Value;
            }
            if (_borderColorDataToUpdate.Contains(RasterformUpdateTypes.WideningOverlappingWidth))
            {
                if (mustBeInriBorders.KeType != ModuleTypes.WideningFormModule)
                {
                    return originFormSymbolList;
                }
                if (!_rasterFormUpdateParameter.OverlappingWidthWidening.HasValue)
                {
                    return originFormSymbolList;
                }
                newOverlapWidth = (byte)_rasterFormUpdateParameter.OverlappingWidthWidening.Value;
            }
            borderDataExchangeRanges.Add(new BorderDataExchangeRange
            {
                BorderPosition = new Position<int>(mustBeInriBorders.XPosition * multiplyX + extraPositionX, borderPosition.Y),
                ChangeWidth = 1,
                ToRight = searchDirectionToRight
            });
            return new List<FormSymbolData> { new()
            {
                KeKey = mustBeInriBorders.KeKey,
                SteppingDirection = mustBeInriBorders.SteppingDirection,
                FunctionWidth = mustBeInriBorders.FunctionWidth,
                IsUnderlying = mustBeInriBorders.IsUnderlying,
                KeType = mustBeInriBorders.KeType,
                OverlapWidth = newOverlapWidth,
                XPosition = mustBeInriBorders.XPosition,
            } };
        }
        // Update types that none of the branches handle leave the symbol list unchanged.
        return originFormSymbolList;
    }

    #endregion

    #region Creation & Form update (create shapes) methods

    /// <summary>
    /// Fills _singleShapeList from _fabricPieceSteppingList. Symbol-only updates just forward the
    /// exchange ranges per fabric piece. Every other update builds a new shape collection with one
    /// single shape per fabric piece, after which the used knitting and pattern elements are
    /// localized into that collection.
    /// </summary>
    private void CreateShapeForUpdate()
    {
        // Shapes built here are always described as steps, matching the step lists in the fabric
        // piece steppings.
        _parameter.ShapeInputType = ShapeInputType.Steps;
        // Kw designs gather their data with the Kw variant. If gathering fails, nothing is added
        // and localization is skipped.
        if (SinglePatternDataViewModel.DesignState.IsStateKw)
        {
            if (!GetCommonKwData())
            {
                return;
            }
        }
        else if (!GetCommonData())
        {
            return;
        }

        IShapeCollection shapeCollection;

        // These update types change only module symbols, not the outline. Entries therefore carry
        // a null shape and zero positions, and the method returns before localization.
        if (_borderColorDataToUpdate.Contains(RasterformUpdateTypes.NarrowingKnittingElement) ||
            _borderColorDataToUpdate.Contains(RasterformUpdateTypes.WideningKnittingElement) ||
            _borderColorDataToUpdate.Contains(RasterformUpdateTypes.BindOffKnittingElement) ||
            _borderColorDataToUpdate.Contains(RasterformUpdateTypes.NarrowingLook) ||
            _borderColorDataToUpdate.Contains(RasterformUpdateTypes.NarrowingOverlappingWidth) ||
            _borderColorDataToUpdate.Contains(RasterformUpdateTypes.WideningOverlappingWidth) ||
            _borderColorDataToUpdate.Contains(RasterformUpdateTypes.SteppingDirectionForNarrowingOrWidening))
        {
            #region Only update formDataset
            foreach (FabricPieceStepping fabricPieceSteppingData in _fabricPieceSteppingList)
            {
                // Kw designs map the piece's layer to L0Kw or L1Kw. All other designs use L0.
                RasterFormMode rasterFormMode = SinglePatternDataViewModel.DesignState.IsStateKw ? (fabricPieceSteppingData.KwLayer == KwLayer.L0 ? RasterFormMode.L0Kw : RasterFormMode.L1Kw) : RasterFormMode.L0;

                _singleShapeList.Add(
                    new SingleShapeCreationData
                    {
                        SingleShape = null,
                        PositionX = 0,
                        PositionY = 0,
                        PositionYL1 = 0,
                        BorderDateExchangeRanges = fabricPieceSteppingData.BorderDataExchangeRangeList,
                        FormPieceKey = fabricPieceSteppingData.FormPieceKey,
                        RasterFormMode = rasterFormMode
                    });
            }
            return;
            #endregion
        }
        else
        {

            #region Create shape
            // A fresh collection of the Kw or plain kind receives the new shapes, separate from
            // the project's own shape collection.
            if (SinglePatternDataViewModel.DesignState.IsStateKw)
            {
                shapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollectionKw>();
                shapeCollection.CreateShapeKw();
            }
            else
            {
                shapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollection>();
                shapeCollection.CreateShape();
            }

            // Fabric pieces, grading points and shape marks created below are all added to tables
            // of this new collection.
            ITableRefFabricPiece tableFabricPiece = shapeCollection.Grading.TableFabricPiece;

            IShapeSizeData shape = shapeCollection.CreateShapeSize("dummy");

            // Without a project shape collection there are no default line values to copy, so
            // nothing is added to _singleShapeList.
            if (SinglePatternDataViewModel.SinglePattern.PatternProject.ShapeCollection == null)
            {
                return;
            }

            // The default line values and templates must be in place before single shapes and
            // lines are created.
            SinglePatternDataViewModel.SinglePattern.PatternProject.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues.CopyTo(shapeCollection.Grading.GradingProperties.DefaultShapeLineValues);
            DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(shapeCollection);

            foreach (FabricPieceStepping fabricPieceSteppingData in _fabricPieceSteppingList)
            {
                FabricPieceStepping fabricPieceStepping = fabricPieceSteppingData;
                // Pieces without exchange ranges have nothing to rewrite and are skipped, except
                // when checking the raster form, where every piece gets a shape.
                if (fabricPieceStepping.BorderDataExchangeRangeList.Count == 0 && _creationType != CreationType.CheckRasterForm)
                {
                    continue;
                }

                RasterFormMode rasterFormMode = SinglePatternDataViewModel.DesignState.IsStateKw ? (fabricPieceStepping.KwLayer == KwLayer.L0 ? RasterFormMode.L0Kw : RasterFormMode.L1Kw) : RasterFormMode.L0;
                // Kw pieces are named with number and layer, for example "3, L1". Others use the
                // number alone.
                string fabricPieceName = rasterFormMode != RasterFormMode.L0 ? fabricPieceStepping.FabricPieceNumber + ", " + fabricPieceStepping.KwLayer : fabricPieceStepping.FabricPieceNumber.ToString();
                ITableItemRefFabricPiece item = tableFabricPiece.CreateItem();
                // Each piece takes the next free key, so keys stay unique within the new table.
                item.Key = tableFabricPiece.GetNextFreeMainKey();
                item.Name = fabricPieceName;
                item.StitchDensityPatternKey = new Key16(1);
                item.StitchDensityStartKey = new Key16(1);
                tableFabricPiece.Add(item);

                // A failed creation ends the whole method. Pieces already added stay in
                // _singleShapeList, and localization does not run.
                ISingleShapeData singleShapeData = shapeCollection.CreateNewSingleShape(shape);
                if (singleShapeData == null)
                {
                    return;
                }
                singleShapeData.FabricPieceKey = item.Key;
                singleShapeData.ShapeInputType = ShapeInputType.Steps;
                shape.AddSingleShape(singleShapeData);

                // The base element is anchored to its own grading point and free shape mark.
                // Additional elements refer to that grading point as their base.
                IShapeElementData shapeElement = singleShapeData.CreateBaseShapeElement();
                shapeElement.ShapeElementType = ShapeElementType.Base;
                shapeElement.GeometryMirrorType = MirrorKind.NoMirror;
                shapeElement.IsClockwiseTurningForLeftLines = true;
                shapeElement.IsClockwiseTurningForRightLines = false;

                ITableItemRefGradingPoint gradingPoint = shapeCollection.Grading.TableGradingPoint.CreateItem();
                gradingPoint.Key = shapeCollection.Grading.TableGradingPoint.GetNextFreeMainKey();
                // other version: gradingPoint.OriginKind = OriginKind.AllSizes;
                gradingPoint.FabricPieceKey = item.Key;
                shapeCollection.Grading.TableGradingPoint.Add(gradingPoint);

                ITableRefShapeMark tableShapeMark = singleShapeData.TableShapeMark;

                ITableItemRefShapeMark shapeMark = tableShapeMark.CreateItem();
                shapeMark.Key = tableShapeMark.GetNextFreeKey();
                // other version: shapeMark.OriginPointAllSizes = OriginKind.AllSizes;
                shapeMark.GradingPointKey = gradingPoint.Key;
                shapeMark.ShapeMarkKind = ShapeMarkKind.Free;
                tableShapeMark.Add(shapeMark);

                shapeElement.OriginGradingPointKey = gradingPoint.Key;

                // The base outline is placed at the origin. Additional elements are added only
                // when its lines could be inserted.
                if (InsertLinesInShapeElement(shapeElement,
                                              fabricPieceStepping.LeftFormDataSteps,
                                              fabricPieceStepping.RightFormDataSteps,
                                              new Position<int>(),
                                              fabricPieceStepping.FabricPieceHeight))
                {
                    foreach (ShapeElementSteps shapeElementSteps in fabricPieceStepping.ShapeElementStepList)
                    {
                        ShapeElementSteps shapeElementStep = shapeElementSteps;

                        // L1-layer pieces measure element anchors from the L1 anchor height.
                        int yPositionOpen = fabricPieceStepping.KwLayer == KwLayer.L1 ? fabricPieceStepping.AnchorPositionYL1 : fabricPieceStepping.AnchorPositionY;
                        // The element anchor is made relative to the piece anchor. An anchor of
                        // (12, 30) with a piece anchor of (10, 20) gives (2, 10).
                        Position<int> anchorPosition = new Position<int>(shapeElementStep.AnchorPosition.X - fabricPieceStepping.AnchorPositionX, shapeElementStep.AnchorPosition.Y - yPositionOpen);

                        // Each additional element gets its own grading point and free shape mark,
                        // placed at the relative anchor.
                        IShapeElementData shapeElementNew = singleShapeData.CreateAdditionalShapeElement(shapeElementStep.ShapeElementType);
                        shapeElementNew.GeometryMirrorType = MirrorKind.NoMirror;
                        shapeElementNew.IsClockwiseTurningForLeftLines = true;
                        shapeElementNew.IsClockwiseTurningForRightLines = false;

                        ITableItemRefGradingPoint gradingData = shapeCollection.Grading.TableGradingPoint.CreateItem();
                        gradingData.Key = shapeCollection.Grading.TableGradingPoint.GetNextFreeMainKey();
                        // other version: gradingData.OriginKind = OriginKind.AllSizes;
                        gradingData.FabricPieceKey = item.Key;
                        shapeCollection.Grading.TableGradingPoint.Add(gradingData);

                        ITableItemRefShapeMark shapeMarkNew = tableShapeMark.CreateItem();
                        shapeMarkNew.Key = tableShapeMark.GetNextFreeKey();
                        // other version: shapeMarkNew.OriginPointAllSizes = OriginKind.SourcePoint;
                        shapeMarkNew.GradingPointKey = gradingData.Key;
                        shapeMarkNew.ShapeMarkKind = ShapeMarkKind.Free;
                        shapeMarkNew.AbsolutePositionInStitches = anchorPosition;
                        tableShapeMark.Add(shapeMarkNew);

                        shapeElementNew.OriginGradingPointKey = gradingData.Key;
                        shapeElementNew.GeometryMirrorType = MirrorKind.NoMirror;
                        shapeElementNew.IsClockwiseTurningForLeftLines = true;
                        shapeElementNew.IsClockwiseTurningForRightLines = false;
                        // The element's anchor points to its own grading point and to the base
                        // element's grading point. The offset in stitches is the relative anchor.
                        shapeElementNew.ElementAnchorRef.HorizontalGradingPointKey = shapeElementNew.OriginGradingPointKey;
                        shapeElementNew.ElementAnchorRef.VerticalGradingPointKey = shapeElementNew.OriginGradingPointKey;
                        shapeElementNew.ElementAnchorRef.HorizontalGradingPointKeyOfBaseElement = shapeElement.OriginGradingPointKey;
                        shapeElementNew.ElementAnchorRef.VerticalGradingPointKeyOfBaseElement = shapeElement.OriginGradingPointKey;
                        shapeElementNew.ElementAnchorRef.HorizontalOffsetInStitches = anchorPosition.X;
                        shapeElementNew.ElementAnchorRef.VerticalOffsetInStitches = anchorPosition.Y;
                        shapeElementNew.ElementAnchorRef.PositionElementAbsolutStitches = anchorPosition;

                        // The first element whose lines fail to insert stops the remaining
                        // elements of this piece. The piece is still added below.
                        if (!InsertLinesInShapeElement(shapeElementNew, shapeElementStep.LeftElementFormDataSteps, shapeElementStep.RightElementFormDataSteps, anchorPosition, fabricPieceStepping.FabricPieceHeight))
                        {
                            break;
                        }
                    }
                }

                // The stored Y positions are the piece anchors minus one, and X is the piece
                // anchor unchanged.
                _singleShapeList.Add(new SingleShapeCreationData
                {
                    SingleShape = singleShapeData,
                    PositionY = fabricPieceStepping.AnchorPositionY - 1,
                    PositionYL1 = fabricPieceStepping.AnchorPositionYL1 - 1,
                    PositionX = fabricPieceStepping.AnchorPositionX,
                    BorderDateExchangeRanges = fabricPieceStepping.BorderDataExchangeRangeList,
                    FormPieceKey = fabricPieceStepping.FormPieceKey,
                    RasterFormMode = rasterFormMode
                });
            }
            #endregion
        }


        #region Localize
        // Only when at least one piece was produced are the knitting and pattern elements recorded
        // as used copied into the new collection's project.
        if (_singleShapeList.Count > 0)
        {
            ILocalizer localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();
            // Knitting elements are matched through the module key of each region host against
            // _usedKnittingElementKeys.
            foreach (IModuleRegionHost moduleRegionHost in SinglePatternDataViewModel.SinglePattern.PatternProject.ModuleCollection.ModuleRegionHosts)
            {
                if (_usedKnittingElementKeys.Contains(moduleRegionHost.Module.Key.Key))
                {
                    localizer.LocalizeKnittingElement(moduleRegionHost.Module, shapeCollection.PatternProject.ModuleCollection, out IModuleRegionHost _);
                }
            }

            // Pattern elements are matched by key against _usedPatternElementKeys.
            foreach (IPatternElementData patternElement in SinglePatternDataViewModel.SinglePattern.PatternProject.PatternElementCollection.PatternElements)
            {
                if (_usedPatternElementKeys.Contains(patternElement.Key.Key))
                {
                    localizer.LocalizePatternElement(patternElement, shapeCollection.PatternProject.PatternElementCollection, out IPatternElementData _, true);
                }
            }
        }
        #endregion
    }
    #endregion

    #endregion

    #region Public properties

    /// <summary>
    /// Must be set before any method runs, since every path reads the pattern, design state and
    /// project through it.
    /// </summary>
    public ISinglePatternDataViewModel SinglePatternDataViewModel { get; set; }

    #endregion

    #region Public methods

    /// <summary>
    /// Stores the parameter and marks the run as plain shape creation. It makes sure a shape size
    /// view model exists, then chooses the Kw or plain creation path by project kind.
    /// </summary>
    public void CreateShape(ICreateShapeFromPatternParameter createShapeFromPatternParameter)
    {
        _parameter = createShapeFromPatternParameter;
        _creationType = CreationType.CreateShape;
        // The first shape size is used. If there is none, a size named "M" is created and the
        // first entry is read again.
        _shapeSizeVm = SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel.ShapeSizeCollection.FirstOrDefault();
        if (_shapeSizeVm == null)
        { 
            SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel.ShapeCollection.CreateShapeSize("M");
            _shapeSizeVm = SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel.ShapeSizeCollection.FirstOrDefault();
        }
        
        // Only PatternKw projects take the Kw path. All other project kinds use the plain one.
        if (SinglePatternDataViewModel.SinglePattern.PatternProject.ProjectKind == PatternProjectKind.PatternKw)
        {
            CreateKwShape();
        }
        else
        {
            CreateShape();
        }   
    }

    #endregion
}
