/*
 * Locates, moves, copies and removes form pieces in knitting pattern state data, with one path for
 * Kw states and another for all other states. For Kw states, piece outlines come from
 * KwShapePositioningToPattern, except the start piece, whose areas come from a per-row scan of
 * form border colour keys; for other states they come from an ISetShapePartData instance resolved
 * through DependencyInjectionFactory. Every move uses CopyDataInsideFormPieceToPatternpartKw
 * twice: first it copies the piece's needle data out of the state into the piece's own StateData
 * and clears the state cells, then it writes that data back into the state at the shifted corner.
 * Overlap and border checks run before a move, and a Yes/No message box lets the user continue or
 * cancel. Removal clears the form cells of each row range, then drops border colour, mark and form
 * piece table entries that are no longer used.
 */
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.Dialogs.Common;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Phx.Components.Business;

/// <summary>
/// Implements IKwFormPiecePatternHanding without any fields; every call works only on the pattern
/// and state passed in, so nothing is kept between calls.
/// </summary>
internal class KwFormPiecePatternHanding : IKwFormPiecePatternHanding
{
    /// <summary>
    /// Gives the position info of one Kw form piece, limited to the given layer and, if asked, to
    /// the selection.
    /// </summary>
    public FormPiecePositionInfo? GetKwFormPiecePositionInfo(ISinglePatternData singlePattern, IStateDataBase state, Key16 formPieceKey,
        KwLayer layerToProcess, bool onlyInsideSelection, bool doIdentifyIfErrorsAreDetected)
    {
        // A non-Kw state or an empty key gives null at once; the lookup itself is done by
        // KwShapePositioningToPattern with checkShapeDataOutSideCurrentFormpiece fixed to true.
        if (!state.IsStateKw || formPieceKey.Key == Key16.Empty.Key) return null;
        return KwShapePositioningToPattern.GetKwformPieceInfoInternal(singlePattern, state, formPieceKey, layerToProcess, onlyInsideSelection, doIdentifyIfErrorsAreDetected, checkShapeDataOutSideCurrentFormpiece: true);
    }

    /// <summary>
    /// Collects the position info of every form piece; MoveFormPiece builds its overlap check on
    /// this list. A null return means the start area could not be split consistently and an
    /// evidence message was added to the state; callers treat null as failure.
    /// </summary>
    public IList<FormPiecePositionInfo>? GetAllFormPiecePositionInfos(ISinglePatternData singlePattern, IStateDataBase state,
        bool doIdentifyIfErrorsAreDetected, bool identifyStartAsFormPiece)
    {
        // The condition is always true, so the pattern's own earlier error messages are removed
        // before any scan below can add new ones, whatever the state kind.
        if (true /* state.StateKind != StateKind.StateSilkischablone: other version */)
        {
            KwShapePositioningToPattern.RemoveOwnExistingErrorMessages(singlePattern);
        }

        if (state.IsStateKw)
        {
            var formPiecesPositionInfos = new List<FormPiecePositionInfo>();
            var doSetPositions = true;
            // Pieces are handled in ascending key order, which fixes which piece comes first and
            // therefore which one gets doSetPositions as true.
            foreach (var tableFormPiece in singlePattern.TableFormPiece.OrderBy(item => item.Key.Key))
            {
                // The start piece is never passed to KwShapePositioningToPattern; it is either
                // split into areas by GetFormpieceInfosForStart or left out entirely when
                // identifyStartAsFormPiece is false.
                if (tableFormPiece.Key.Key == ConstantPlacement.KeyForStart.Key)
                {
                    if (identifyStartAsFormPiece)
                    {
                        var formPiecesPositionInfoStart = GetFormpieceInfosForStart(singlePattern, state, tableFormPiece.Key);
                        // A null from the start scan means an inconsistent start area; the whole
                        // result becomes null instead of a partial list, so callers never work
                        // against an incomplete set.
                        if (formPiecesPositionInfoStart == null)
                        {
                            return null;
                        }
                        foreach (var formPiece in formPiecesPositionInfoStart)
                        {
                            formPiecesPositionInfos.Add(formPiece);
                        }
                    }
                    continue;
                }
                // The last argument fills the checkShapeDataOutSideCurrentFormpiece parameter
                // named in GetKwFormPiecePositionInfo and is true only for the first non-start
                // piece in key order. Example: keys 3, 5 and 9 (none of them the start key) get
                // true, false, false. Pieces for which null comes back are left out of the list.
                var formPiecePositionInfo = KwShapePositioningToPattern.GetKwformPieceInfoInternal(singlePattern, state, tableFormPiece.Key, KwLayer.L0L1, onlyInsideSelection: false, doIdentifyIfErrorsAreDetected, doSetPositions);
                if (formPiecePositionInfo != null)
                {
                    formPiecesPositionInfos.Add(formPiecePositionInfo);
                }
                // Cleared after the first non-start piece, even when that piece's lookup gave
                // null.
                doSetPositions = false;
            }
            return formPiecesPositionInfos;
        }
        else
        {
            // Non-Kw states hold their pieces in shape part data, so the list comes from
            // ISetShapePartData; only entries without row ranges get them computed, existing
            // ranges are kept.
            var formPiecesPositionInfos = DependencyInjectionFactory.GetInstance<ISetShapePartData>().GetAllFormPiecePositionInfos(state);
            foreach (var formPiece in formPiecesPositionInfos)
            {
                if (formPiece.RowRanges == null)
                {
                    CreateRowRangesForFormpieceInfo(formPiece);
                }
            }

            return formPiecesPositionInfos;
        }
    }
    
    /// <summary>
    /// Finds the form piece that covers a needle position. For non-Kw states the shape part area at
    /// the position gives the piece and its corner; for Kw states the lookup goes through the form
    /// border colour keys in GetKwShapepartAreaFromShapepartAtPosition, which may show a message
    /// box on inconsistent data.
    /// </summary>
    public FormPiecePositionInfo? GetFormPiecePositionInfoAtNeedlePosition(ISinglePatternData singlePattern, IStateDataBase state, Position<int> needlePositionInsideFormPiece,
        bool onlyLayerAtPosition, bool onlyInsideSelection)
    {
        var setShapePartData = DependencyInjectionFactory.GetInstance<ISetShapePartData>();
        if (!state.IsStateKw)
        {
            var formPiecePositionInfo = new FormPiecePositionInfo();
            var patternelement = setShapePartData.GetShapepartAreaFromShapepartAtPosition(state, needlePositionInsideFormPiece, out var patternLeftCornerPosition,
                onlyInsideSelection);
            if (patternelement == null)
            {
                return null;
            }
            formPiecePositionInfo.LeftBottomPos = patternLeftCornerPosition;
            // The right-top corner is the left-bottom corner plus the full needle and row counts.
            // Example: corner (4,2) with a 10-needle, 6-row element gives (14,8).
            formPiecePositionInfo.RightTopPos = new Position<int>(patternLeftCornerPosition.X + patternelement.StateData.NrOfNeedles,
                                                                  patternLeftCornerPosition.Y + patternelement.StateData.NrOfRows);
            formPiecePositionInfo.PatternElementData = patternelement;
            // Row ranges are built only after LeftBottomPos and PatternElementData are set,
            // because CreateRowRangesForFormpieceInfo needs both to shift the spans into state
            // coordinates.
            CreateRowRangesForFormpieceInfo(formPiecePositionInfo);
            return formPiecePositionInfo;
        }
        else
        {
            return GetKwShapepartAreaFromShapepartAtPosition(singlePattern, state, needlePositionInsideFormPiece, onlyLayerAtPosition, onlyInsideSelection);
        }
    }

    /// <summary>
    /// Moves one Kw form piece by a relative offset. Returns false for an empty key, when the full
    /// piece list cannot be built, or when the user declines after an overlap warning; a zero
    /// offset returns true without touching any data. currentLayer and onlyInsideSelection only
    /// affect the overlap check, because both copy passes use KwLayer.L0L1 over the whole bounding
    /// rectangle.
    /// </summary>
    public bool MoveFormPiece(ISinglePatternData singlePattern, IStateDataBase state, FormPiecePositionInfo toMoveFormPiecePositionInfo, Position<int> relativeMovement,
        KwLayer currentLayer, bool onlyInsideSelection, bool moveBasePattern)
    {
        if (toMoveFormPiecePositionInfo.FormPieceKey.Key == Key16.Empty.Key)
            return false;

        if (relativeMovement.X == 0 && relativeMovement.Y == 0)
            return true;

        // The list is rebuilt on every call, which also clears the pattern's own error messages.
        // Errors are not identified here and the start piece is not split into areas, so the start
        // never takes part in the overlap test.
        var allOtherFormpieces = GetAllFormPiecePositionInfos(singlePattern, state,
            doIdentifyIfErrorsAreDetected: false, false);
        if (allOtherFormpieces == null)
        {
            return false;
        }
        // An overlap does not block the move: a Yes/No box asks the user, and only No cancels.
        if (IsKwformPieceOverlappingWithMovement(state, toMoveFormPiecePositionInfo, relativeMovement, currentLayer, onlyInsideSelection, allOtherFormpieces))
        {
            string message = new KWB_FormPiecesAreOverlappingThroughMovementMessage(null).TranslatedMessage;
            string caption = TranslationManager.Translation["Warning"]!.ToString()!;
            var result = PhxMessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.No)
                return false;
        }


        var sourceFormpiece = toMoveFormPiecePositionInfo.PatternElementData;

        var sourceLeftBottomPosition = toMoveFormPiecePositionInfo.LeftBottomPos;
        var sourceRightTopPosition = toMoveFormPiecePositionInfo.RightTopPos;

        // First pass: the piece's rectangle is copied from the state into the piece's own
        // StateData at origin (0,0). Because doInitSourceStateInsideformPiece is true, the copied
        // form cells in the state are cleared, so the piece no longer shows at its old place. Rows
        // are matched by knitting layer.
        CopyDataInsideFormPieceToPatternpartKw(sourceFormpiece.StateData, state,
                                            insertOriginAtTarget: new Position<int>(0, 0),
                                            sourceLeftBottomPosition,
                                            sourceRightTopPosition, KwLayer.L0L1, moveBasePattern, doInitSourceStateInsideformPiece: true, recognizeRowLayerData: true); 


        // Example: a piece with left-bottom (10,5) moved by (3,-2) lands with its left-bottom at
        // (13,3).
        var targetLeftBottomPosition = new Position<int>(sourceLeftBottomPosition.X + relativeMovement.X, sourceLeftBottomPosition.Y + relativeMovement.Y);

        // Second pass: the piece's whole StateData, from (0,0) to its last needle and row, is
        // written into the state at the new corner, and the piece's own data is not cleared. The
        // order matters, because clearing after writing would erase the parts of the piece where
        // the old and new areas overlap.
        CopyDataInsideFormPieceToPatternpartKw(state, sourceFormpiece.StateData, 
                                            insertOriginAtTarget: targetLeftBottomPosition,
                                            leftBottomSource: new Position<int>(0, 0),
                                            rightTopSource: new Position<int>(sourceFormpiece.StateData.NrOfNeedles - 1, sourceFormpiece.StateData.NrOfRows - 1), 
                                            KwLayer.L0L1, moveBasePattern, doInitSourceStateInsideformPiece: false, recognizeRowLayerData: true);

        return true;
    }

    /// <summary>
    /// Returns the outline points of the piece covering a position, in state coordinates, from
    /// ICreateShapeFromPattern using the piece's StateData and its left-bottom corner. When no
    /// piece is found, the empty list is returned, never null.
    /// </summary>
    public List<Position<int>> GetFormPieceGeometryPointList(ISinglePatternData singlePattern, IStateDataBase state, Position<int> positionInsideFormPiece,
        bool onlyLayerAtPosition, bool onlyInsideSelection)
    {
        var retPoints = new List<Position<int>>();
        if (state.IsStateKw)
        {
            var formPiecePositionInfo = GetKwShapepartAreaFromShapepartAtPosition(singlePattern, state, positionInsideFormPiece, onlyLayerAtPosition, onlyInsideSelection);
            if (formPiecePositionInfo == null || formPiecePositionInfo.PatternElementData == null)
                return retPoints;

            var result = DependencyInjectionFactory.GetInstance<ICreateShapeFromPattern>()
                                                .GetRasterElementGeometryPointList(formPiecePositionInfo.PatternElementData.StateData, formPiecePositionInfo.LeftBottomPos);

            return result;
        }
        else
        {
            var patternelement = DependencyInjectionFactory.GetInstance<ISetShapePartData>().GetShapepartAreaFromShapepartAtPosition(state, positionInsideFormPiece,
                out var patternLeftCornerPosition, onlyInsideSelection);
           
            if (patternelement == null)
                return retPoints;

            var result = DependencyInjectionFactory.GetInstance<ICreateShapeFromPattern>()
                                                .GetRasterElementGeometryPointList(patternelement.StateData, patternLeftCornerPosition);
            
            return result;
        }
    }

    /// <summary>
    /// Returns the outline points for an already known position info. The return type allows null,
    /// but this code only returns the computed list or an empty sequence. PatternElementData must
    /// be set, because it is used without a null check.
    /// </summary>
    public IEnumerable<Position<int>>? GetFormPieceGeometryPoints(FormPiecePositionInfo formPiecePositionInfo)
    {
        var geometryList = DependencyInjectionFactory.GetInstance<ICreateShapeFromPattern>()
                                                     .GetRasterElementGeometryPointList(formPiecePositionInfo.PatternElementData.StateData, formPiecePositionInfo.LeftBottomPos);
        if (geometryList.Any())
        {
            return geometryList;
        }

        return Enumerable.Empty<Position<int>>();
    }

    /// <summary>
    /// Moves several pieces by the same offset. A key that was already moved is skipped, so a piece
    /// listed twice moves once. Each piece is first checked against the pattern borders with a
    /// Yes/No box; No cancels with false and leaves the pieces moved so far at their new place.
    /// </summary>
    public bool MoveFormPieces(ISinglePatternData singlePattern, IStateDataBase state, IList<FormPiecePositionInfo> formPiecesPositionInfos, Position<int> relativeMovement, KwLayer layer,
        bool onlyInsideSelection, bool moveBasePattern)
    {
        if (relativeMovement.X == 0 && relativeMovement.Y == 0)
            return true;

        IList<Key16> usedFormPieceKeys = new List<Key16>();
        foreach (var formPiecePositionInfo in formPiecesPositionInfos)
        {
            if (formPiecePositionInfo != null && !usedFormPieceKeys.Contains(formPiecePositionInfo.FormPieceKey))
            {
                if (IsFormPieceAfterMovementOutsidePatternBorders(state, formPiecePositionInfo, relativeMovement))
                {
                    string message = new KWB_FormPieceOutsidePatternThroughMovementMessage(null).TranslatedMessage;
                    string caption = TranslationManager.Translation["Warning"]!.ToString()!;
                    var result = PhxMessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.No)
                        return false;
                }

                // Non-Kw pieces are moved right here with the same two copy passes as
                // MoveFormPiece, but without an overlap check and without matching rows by layer.
                // Kw pieces go through MoveFormPiece, and a false result from it stops the loop.
                if (!state.IsStateKw)
                {

                    var sourceFormpiece = formPiecePositionInfo.PatternElementData;
                    var sourceCornerPosition = formPiecePositionInfo.LeftBottomPos;


                    // The rectangle spans NrOfNeedles by NrOfRows from the corner, both ends
                    // inclusive. Example: corner (4,2) with 10 needles and 6 rows covers (4,2) to
                    // (13,7).
                    CopyDataInsideFormPieceToPatternpartKw(sourceFormpiece.StateData, state,
                                                        insertOriginAtTarget: new Position<int>(0, 0),
                                                        new Position<int>(sourceCornerPosition.X, sourceCornerPosition.Y),
                                                        new Position<int>(sourceCornerPosition.X + sourceFormpiece.StateData.NrOfNeedles - 1, sourceCornerPosition.Y + sourceFormpiece.StateData.NrOfRows - 1), KwLayer.L0L1, moveBasePattern, doInitSourceStateInsideformPiece: true, recognizeRowLayerData: false);


                    var targetCornerPosition = new Position<int>(sourceCornerPosition.X + relativeMovement.X, sourceCornerPosition.Y + relativeMovement.Y);

                    CopyDataInsideFormPieceToPatternpartKw(state, sourceFormpiece.StateData,
                                                        insertOriginAtTarget: targetCornerPosition,
                                                        new Position<int>(0, 0),
                                                        new Position<int>(sourceFormpiece.StateData.NrOfNeedles - 1, sourceFormpiece.StateData.NrOfRows - 1), KwLayer.L0L1, moveBasePattern, doInitSourceStateInsideformPiece: false, recognizeRowLayerData: false);

                }
                else
                {
                    if (!MoveFormPiece(singlePattern, state, formPiecePositionInfo, relativeMovement, layer, onlyInsideSelection, moveBasePattern))
                    {
                        return false;
                    }
                }

                // On the Kw path, MoveFormPiece returns false for an empty key, which ends the
                // loop with false before this point; on the non-Kw path, empty keys are never
                // recorded and so are not deduplicated.
                if (formPiecePositionInfo.FormPieceKey.Key != Key16.Empty.Key)
                {
                    usedFormPieceKeys.Add(formPiecePositionInfo.FormPieceKey);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Removes a form piece from the state by clearing its form data row by row, then deletes
    /// border colour, mark and form piece table entries that nothing uses any more. Returns false
    /// only when the info or its row ranges are null; rows missing from the state are skipped
    /// without notice.
    /// </summary>
    public bool RemoveFormPieceKw(ISinglePatternData singlePattern, IStateDataBase state, FormPiecePositionInfo formPiecesPositionInfo, KwLayer layer)
    {   
        if(formPiecesPositionInfo == null || formPiecesPositionInfo.RowRanges == null)
        return false;

        var usedFormBorderColorkeys = new List<Key16>();
        var usedFormMarkkeys = new List<Key16>();

        foreach (var rowRange in formPiecesPositionInfo.RowRanges)
        {
            var row = state.GetRowByIndex(rowRange.Key);

            if (row != null)
            {
                // When a specific layer is given, rows of another layer are left alone; rows
                // without layer data are still cleared.
                if (layer != KwLayer.L0L1)
                {
                    var rowLayerData = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
                    if (rowLayerData.KnittingLayer != null)
                    {
                        var rowLayer = rowLayerData.KnittingLayer.Value;
                        if (rowLayer != layer)
                            continue;
                    }
                }

                // Each buffer is fetched as a writable copy, changed in place below and stored
                // back with Set at the end of the row, so all five kinds change together.
                var transparency = row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();

                var formmodulekey = row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                var formflags = row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
                var formbordercolorkey = row.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
                var formmarkkey = row.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).GetWriteable();
                // RowRanges map a row index to a needle range; the loop variable walks the needles
                // of that range, and needles outside 0 to NrOfNeedles - 1 are skipped. Example:
                // range 12..18 clears needles 12 through 18.
                for (int rowIndex = rowRange.Value.From; rowIndex <= rowRange.Value.To; rowIndex++)
                {
                    if (rowIndex >= 0 && rowIndex < state.NrOfNeedles)
                    {
                        transparency[rowIndex] = NeedleTransparency.OutsideForm;
                        formmodulekey[rowIndex] = KeKey16.Empty;

                        formflags[rowIndex] = FormFlags.Empty;
                        // The removed border colour and mark keys are each remembered once, so
                        // their table entries can be checked after all rows are cleared.
                        if (formbordercolorkey[rowIndex].Key != Key16.Empty.Key)
                        {
                            if (!usedFormBorderColorkeys.Contains(formbordercolorkey[rowIndex]))
                            {
                                usedFormBorderColorkeys.Add(formbordercolorkey[rowIndex]);
                            }

                            formbordercolorkey[rowIndex] = Key16.Empty;
                        }

                        if (formmarkkey[rowIndex].Key != Key16.Empty.Key)
                        {
                            if (!usedFormMarkkeys.Contains(formmarkkey[rowIndex]))
                            {
                                usedFormMarkkeys.Add(formmarkkey[rowIndex]);
                            }

                            formmarkkey[rowIndex] = Key16.Empty;
                        }
                    }
                }
                row.Set(NeedleDataKind.Transparency, transparency);
                row.Set(NeedleDataKind.FormModuleKey, formmodulekey);
                row.Set(NeedleDataKind.FormFlags, formflags);
                row.Set(NeedleDataKind.FormBorderColorKey, formbordercolorkey);
                row.Set(NeedleDataKind.FormMarkKey, formmarkkey);
            }
        }

        // Used information is refreshed only after every row has been written back, so a key
        // counts as unused only if no cell anywhere still refers to it; keys shared with other
        // pieces therefore stay in their tables.
        singlePattern.DesignState.UpdateUsedInformation();
        foreach(var usedFormBorderColorKey in usedFormBorderColorkeys)
        {
            if (!singlePattern.DesignState.UsedInformation.IsTableKeyUsed(TableKind.FormBorderColor, usedFormBorderColorKey))
            {
                singlePattern.TableFormBorderColor.Remove(usedFormBorderColorKey);
            }
        }
        foreach(var usedFormMarkKey in usedFormMarkkeys)
        {
            if (!singlePattern.DesignState.UsedInformation.IsTableKeyUsed(TableKind.FormMarks, usedFormMarkKey))
            {
                singlePattern.TableFormMarks.Remove(usedFormMarkKey);
            }
        }
        // The form piece entry is removed only if it exists and no cell refers to it any more, so
        // a removal limited to one layer keeps the entry while other layers still use the piece.
        if(singlePattern.TableFormPiece.ContainsKey(formPiecesPositionInfo.FormPieceKey) && !singlePattern.DesignState.UsedInformation.IsTableKeyUsed(TableKind.FormPiece, formPiecesPositionInfo.FormPieceKey))
        {
            singlePattern.TableFormPiece.Remove(formPiecesPositionInfo.FormPieceKey);
        }

        return true;
    }


    /// <summary>
    /// Kwformpiece wird aus dem Source-Bereich im Target-Bereich abgelegt. Wenn moveBasePattern = true, werden auch die Maschendaten angepasst.
    /// </summary>
    public static void CopyDataInsideFormPieceToPatternpartKw(IStateDataBase targetState, IStateDataBase sourceState, Position<int> insertOriginAtTarget,
        Position<int> leftBottomSource, Position<int> rightTopSource, KwLayer layerFromSourceToInsert, bool moveBasePattern, bool doInitSourceStateInsideformPiece, bool recognizeRowLayerData) 
    {
        // Copies the rectangle from leftBottomSource to rightTopSource, both corners inclusive,
        // from sourceState into targetState, with its left-bottom corner at insertOriginAtTarget.
        // Form data (transparency, module key, flags, border colour key and mark key) is always
        // copied; base pattern data is copied only when moveBasePattern is true and a cell
        // qualifies.
        var targetWidth = targetState.NrOfNeedles;

        // Source and target rows advance together, one row each per step, unless layer matching
        // below pushes the target further. Example: source rows 5..7 inserted at origin Y 2 go to
        // target rows 2, 3 and 4.
        var sourceIndex = leftBottomSource.Y;
        var targetIndex = insertOriginAtTarget.Y;
        for (; sourceIndex <= rightTopSource.Y; sourceIndex++, targetIndex++)
        {
            var sourceRow = sourceState.GetRowByIndex(sourceIndex);
            if (sourceRow != null)
            {
                // A row of another layer is skipped, but the for-loop still advances targetIndex,
                // so the target keeps a gap for it. Rows without layer data always pass.
                if (layerFromSourceToInsert != KwLayer.L0L1)
                {
                    var rowLayerData = sourceRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
                    if (rowLayerData.KnittingLayer != null)
                    {
                        var rowLayer = rowLayerData.KnittingLayer.Value;
                        if (rowLayer != layerFromSourceToInsert)
                            continue;
                    }
                }
                IRowData targetRow;
                // With layer matching, target rows are stepped over until one has the same
                // knitting layer as the source row; two missing layers also count as equal.
                // targetIndex stays on the matched row, so later source rows continue after it.
                // Running past the last target row drops this source row.
                if (recognizeRowLayerData)
                {
                    var rowLayerData = sourceRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
                    while (true)
                    {
                        targetRow = targetState.GetRowByIndex(targetIndex);
                        if (targetRow == null)
                        {
                            break;
                        }

                        var startlayer = targetRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);

                        if (startlayer.KnittingLayer == rowLayerData.KnittingLayer)
                        {
                            break;
                        }
                        else
                        {
                            targetIndex++;
                        }
                    }

                    if (targetRow == null)
                    {
                        continue;
                    }
                }
                else
                {
                    // Without layer matching, a missing target row, for example one above the last
                    // row, just drops that source row.
                    targetRow = targetState.GetRowByIndex(targetIndex);
                    if (targetRow == null)
                    {
                        //Ausserhalb
                        continue;  

                    }
                }

                // Target buffers are taken writable for every kind, but the base pattern kinds are
                // stored back only if something that qualifies was copied.
                var targetTransparency = targetRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                var targetModulekey = targetRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                var targetFormflags = targetRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
                var targetBorderColorKey = targetRow.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
                var targetMarkKey = targetRow.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).GetWriteable();
                var targetColorIdxF = targetRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                var targetColorIdxR = targetRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                var targetActionKeyF = targetRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                var targetActionKeyR = targetRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                var targetSymbolId = targetRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                var targetKeKey = targetRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
                var targetKeOffsetX = targetRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
                var targetKeOffsetY = targetRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
                var targetJacquardKey = targetRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();


                // Source form buffers are writable so they can be cleared when
                // doInitSourceStateInsideformPiece is true; base pattern data is only read through
                // its buffers and never written back to the source.
                var sourceTransparency = sourceRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                var sourceModulekey = sourceRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                var sourceFormflags = sourceRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
                var sourceBorderColorKey = sourceRow.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
                var sourceMarkKey = sourceRow.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).GetWriteable();

                sourceRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var sourceColorIdxF);
                sourceRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out var sourceColorIdxR);
                sourceRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var sourceActionKeyF);
                sourceRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var sourceActionKeyR);
                sourceRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out var sourceSymbolId);
                sourceRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out var sourceKeKey);
                sourceRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out var sourceKeOffsetX);
                sourceRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out var sourceKeOffsetY);
                sourceRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).TryGetInternalBuffer(out var sourceJacquardKey);

                bool isSomeMachineDataChanged = false;
                bool isSomeMaterialChanged = false;
                
                // Columns advance together, and the loop ends once the target passes its width.
                // Target columns left of 0 are skipped while the source still advances, so a piece
                // moved partly past the left edge loses its left part. Example: with
                // leftBottomSource.X 0 and insert X -2, source columns 0 and 1 are not copied.
                for (int sourceCol = leftBottomSource.X, targetCol = insertOriginAtTarget.X;
                     sourceCol <= rightTopSource.X && targetCol < targetWidth;
                     sourceCol++, targetCol++)
                {
                    if (targetCol >= 0 && targetCol < targetWidth)
                    {
                        targetModulekey[targetCol] = sourceModulekey[sourceCol];
                        // Flags are combined with OR, so flags already set in the target cell
                        // survive the copy.
                        targetFormflags[targetCol] |= sourceFormflags[sourceCol];
                        targetBorderColorKey[targetCol] = sourceBorderColorKey[sourceCol];
                        targetMarkKey[targetCol] = sourceMarkKey[sourceCol];
                        targetTransparency[targetCol] = sourceTransparency[sourceCol];

                        // Source cells are cleared only for columns actually copied, so source
                        // cells whose target column lies left of 0 or beyond the width stay as
                        // they were.
                        if (doInitSourceStateInsideformPiece)
                        {
                         
                            sourceTransparency[sourceCol] = NeedleTransparency.OutsideForm;
                            sourceModulekey[sourceCol] = KeKey16.Empty;
                            sourceFormflags[sourceCol] = FormFlags.Empty;
                            sourceBorderColorKey[sourceCol] = Key16.Empty;
                            sourceMarkKey[sourceCol] = Key16.Empty;
                        }

                        if (moveBasePattern)
                        {
                            // Colours are copied when either side holds a key that is neither
                            // empty nor ReservedForDelete (&& binds tighter than ||). Each side is
                            // then copied unless it is ReservedForDelete, so an empty side does
                            // overwrite the target. Example: front empty and rear a real key gives
                            // an empty target front and the rear key in the target rear.
                            if (sourceColorIdxF[sourceCol].Key != Key16.Empty.Key && sourceColorIdxF[sourceCol].Key != ColorKeys.ReservedForDelete.Key ||
                                sourceColorIdxR[sourceCol].Key != Key16.Empty.Key && sourceColorIdxR[sourceCol].Key != ColorKeys.ReservedForDelete.Key)
                            {
                                isSomeMaterialChanged = true;

                                if (sourceColorIdxF[sourceCol].Key != ColorKeys.ReservedForDelete.Key)
                                {
                                    targetColorIdxF[targetCol] = sourceColorIdxF[sourceCol];
                                }

                                if (sourceColorIdxR[sourceCol].Key != ColorKeys.ReservedForDelete.Key)
                                {
                                    targetColorIdxR[targetCol] = sourceColorIdxR[sourceCol];
                                }
                            }

                            // Adapt machine global data in row including targetKehKey
                            if ((sourceActionKeyF[sourceCol] != NeedleActionId.Stitch) && (byte)sourceActionKeyF[sourceCol] != 0 && (sourceActionKeyF[sourceCol] != NeedleActionId.Float))
                            {
                                targetActionKeyF[targetCol] = sourceActionKeyF[sourceCol];
                                isSomeMachineDataChanged = true;
                            }

                            if ((sourceActionKeyR[sourceCol] != NeedleActionId.Stitch) && (byte)sourceActionKeyR[sourceCol] != 0 && (sourceActionKeyR[sourceCol] != NeedleActionId.Float))
                            {
                                targetActionKeyR[targetCol] = sourceActionKeyR[sourceCol];
                                isSomeMachineDataChanged = true;
                            }

                            // A non-empty KeKey brings its symbol id and both offsets along, so
                            // these four kinds stay consistent in each cell.
                            if (sourceKeKey[sourceCol].Key != KeKey16.Empty.Key)
                            {
                                targetKeKey[targetCol] = sourceKeKey[sourceCol];
                                targetSymbolId[targetCol] = sourceSymbolId[sourceCol];
                                targetKeOffsetX[targetCol] = sourceKeOffsetX[sourceCol];
                                targetKeOffsetY[targetCol] = sourceKeOffsetY[sourceCol];
                                isSomeMachineDataChanged = true;
                            }

                            // Adapt machine jacquard data
                            if ((sourceActionKeyF[sourceCol] != NeedleActionId.Float && (byte)sourceActionKeyF[sourceCol] != 0) ||
                                (sourceActionKeyR[sourceCol] != NeedleActionId.Float && (byte)sourceActionKeyR[sourceCol] != 0) ||
                                 sourceKeKey[sourceCol].Key != 0)
                            {
                                targetJacquardKey[targetCol] = sourceJacquardKey[sourceCol];
                                isSomeMachineDataChanged = true;
                            }
                        }
                    }
                }

                // Set the row with changes
                targetRow.Set(NeedleDataKind.Transparency, targetTransparency);
                targetRow.Set(NeedleDataKind.FormModuleKey, targetModulekey);
                targetRow.Set(NeedleDataKind.FormFlags, targetFormflags);
                targetRow.Set(NeedleDataKind.FormBorderColorKey, targetBorderColorKey);
                targetRow.Set(NeedleDataKind.FormMarkKey, targetMarkKey);

                // Source form buffers are stored back only when they were cleared, so a copy with
                // doInitSourceStateInsideformPiece false leaves the source rows unchanged.
                if (doInitSourceStateInsideformPiece)
                {
                    sourceRow.Set(NeedleDataKind.Transparency, sourceTransparency);
                    sourceRow.Set(NeedleDataKind.FormModuleKey, sourceModulekey);
                    sourceRow.Set(NeedleDataKind.FormFlags, sourceFormflags);
                    sourceRow.Set(NeedleDataKind.FormBorderColorKey, sourceBorderColorKey);
                    sourceRow.Set(NeedleDataKind.FormMarkKey, sourceMarkKey);
                }


                // Base pattern buffers are stored only when at least one cell in this row
                // qualified. The flags are per row, so one qualifying cell stores the whole row's
                // buffers, which keep the target's old values in the other cells.
                if (moveBasePattern)
                {
                    if (isSomeMachineDataChanged)
                    {
                        targetRow.Set(NeedleDataKind.NeedleActionFront, targetActionKeyF);
                        targetRow.Set(NeedleDataKind.NeedleActionRear, targetActionKeyR);
                        targetRow.Set(NeedleDataKind.SymbolId, targetSymbolId);
                        targetRow.Set(NeedleDataKind.KeKey, targetKeKey);
                        targetRow.Set(NeedleDataKind.KeOffsetX, targetKeOffsetX);
                        targetRow.Set(NeedleDataKind.KeOffsetY, targetKeOffsetY);
                        targetRow.Set(NeedleDataKind.JacquardKey, targetJacquardKey);
                    }

                    if (isSomeMaterialChanged)
                    {
                        targetRow.Set(NeedleDataKind.ColorIndexFront, targetColorIdxF);
                        targetRow.Set(NeedleDataKind.ColorIndexRear, targetColorIdxR);
                    }
                }
            }
        }
    }




    /// <summary>
    /// Tells whether moving a piece by the offset would make it share needles with another piece.
    /// With fewer than two pieces there is nothing to hit. A bounding-rectangle test comes first,
    /// and row ranges are compared only when the shifted rectangle meets another piece's rectangle.
    /// </summary>
    public static bool IsKwformPieceOverlappingWithMovement(IStateDataBase state, FormPiecePositionInfo toMoveFormPiecePositionInfo, Position<int> relativeMovement,
        KwLayer currentLayer, bool onlyInsideSelection, IList<FormPiecePositionInfo> allFormPieces)
    {
        if (toMoveFormPiecePositionInfo == null || allFormPieces.Count < 2)
            return false;


        // Example: a piece at (10,5) moved by (3,-2) is tested with its left-bottom at (13,3).
        var movedRectanglePosition = new Position<int>(toMoveFormPiecePositionInfo.LeftBottomPos.X + relativeMovement.X, 
                                            toMoveFormPiecePositionInfo.LeftBottomPos.Y + relativeMovement.Y);


        foreach (var formPiece in allFormPieces)
        {
            // Two rectangles meet when, on both axes, each one starts before the other ends; the
            // moved piece itself is excluded by key.
            if (toMoveFormPiecePositionInfo.FormPieceKey.Key != formPiece.FormPieceKey.Key &&
                    movedRectanglePosition.X < formPiece.LeftBottomPos.X + formPiece.GetWidthSurroundingRect() && movedRectanglePosition.Y < formPiece.LeftBottomPos.Y + formPiece.GetHeightSurroundingRect() &&
                    movedRectanglePosition.X + toMoveFormPiecePositionInfo.GetWidthSurroundingRect() > formPiece.LeftBottomPos.X && movedRectanglePosition.Y + toMoveFormPiecePositionInfo.GetHeightSurroundingRect() > formPiece.LeftBottomPos.Y)
            {
                foreach (var rowRange in toMoveFormPiecePositionInfo.RowRanges)
                {
                    // Each row range is shifted by the offset: row 5 with range 12..18 moved by
                    // (3,-2) becomes row 3 with range 15..21.
                    var rowIndexMoving = rowRange.Key + relativeMovement.Y;
                    var movedRange = new Range<int>(rowRange.Value.From + relativeMovement.X, rowRange.Value.To + relativeMovement.X);
                    var rowMoving = state.GetRowByIndex(rowIndexMoving);
                    if (rowMoving != null)
                    {
                        var row = state.GetRowByIndex(rowRange.Key);

                        if (row != null)
                        {

                            // When a specific layer is given, target rows of another layer are
                            // ignored; rows without layer data are still checked.
                            if (currentLayer != KwLayer.L0L1)
                            {
                                // Work only in the current layer
                                var rowLayerData = rowMoving.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
                                if (rowLayerData.KnittingLayer != null)
                                {
                                    var rowLayer = rowLayerData.KnittingLayer.Value;
                                    if (rowLayer != currentLayer)
                                        continue;
                                }
                            }

                            if (formPiece.RowRanges.ContainsKey(rowIndexMoving))
                            {
                                var rangeFromBasicRow = formPiece.RowRanges[rowIndexMoving];

                                
                                // Without a selection limit, or in a selected row, whole ranges
                                // are intersected: 15..21 against 20..25 gives max From 20 and min
                                // To 21, so they overlap, while against 22..25 they do not. The
                                // continue ends this row either way.
                                if (!onlyInsideSelection || (onlyInsideSelection && row.IsRowSelected))
                                {
                                    var maxFrom = Math.Max(movedRange.From, rangeFromBasicRow.From);
                                    var minTo = Math.Min(movedRange.To, rangeFromBasicRow.To);
                                    if (maxFrom <= minTo)
                                    {
                                        return true;
                                    }
                                    continue;
                                }

                                // In an unselected row, only columns selected by needle selection
                                // or by column selection are checked. colBasic is the column
                                // before the move, so the selection is read at the piece's old
                                // place while col is compared with the other piece's range.
                                var selection = row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                                var columnSelection = rowMoving.State.Columns;

                                var maxNeedles = state.NrOfNeedles;
                                // The walk stops at the first column outside 0 to NrOfNeedles - 1,
                                // either before or after the shift.
                                for (int col = movedRange.From, colBasic = rowRange.Value.From; 
                                    (col <= movedRange.To) && (col < maxNeedles) && (colBasic < maxNeedles) && (col >= 0) && (colBasic >= 0); 
                                    col++, colBasic++)
                                {
                                    if ((selection[colBasic] == SelectionKind.Selection) || columnSelection[colBasic].IsColumnSelected)
                                    {
                                        if (col >= rangeFromBasicRow.From && col <= rangeFromBasicRow.To)
                                        {
                                            return true;
                                        }
                                    }
                                }
                                
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Tells whether placing newPatternpart into the piece with the given key would hit another
    /// piece. The piece's left-bottom corner from allFormPieces sets the placement, and an unknown
    /// key gives false. For each row of the new part, the state row that receives it is found by
    /// matching knitting layers, then the shifted range is intersected with the other piece's range
    /// in that row.
    /// </summary>
    public static bool IsKwformPieceOverlappingWithUpdate(IStateDataBase state, Key16 formPiece, IPatternElementData newPatternpart, IList<FormPiecePositionInfo> allFormPieces, FormPiecePositionInfo pieceInfoForNewPatternpart)
    {
        var rectanglePosition = allFormPieces.FirstOrDefault(item => item.FormPieceKey.Key == formPiece.Key);
        if (rectanglePosition == null)
            return false;

        var pos = rectanglePosition.LeftBottomPos;

        foreach (var formPieceItem in allFormPieces)
        {
            // Only control formpiece without those one to overwrite
            if (rectanglePosition.FormPieceKey.Key != formPieceItem.FormPieceKey.Key)
            {
                // rowStart begins one row below the piece so that the first increment lands on its
                // bottom row; it is reset for each other piece.
                var rowStart = rectanglePosition.LeftBottomPos.Y - 1;
                
                // This is to control only the rows, where the singlepattern will placed.
                foreach (var newPatternpartRowrange in pieceInfoForNewPatternpart.RowRanges)
                {
                    var newPatternpartRow = newPatternpart.StateData.GetRowByIndex(newPatternpartRowrange.Key);
                    if (newPatternpartRow == null)
                        continue;

                    // rowStart only moves upward, so each row of the new part is placed above the
                    // row used for the previous one.
                    rowStart++;
                    var row = state.GetRowByIndex(rowStart);
                    // State rows are stepped over until one has the same layer as the new part's
                    // row; if either row has no layer data, the current row is taken. When the
                    // state runs out, row is null and this row of the new part is not checked.
                    while (true)
                    {
                        row = state.GetRowByIndex(rowStart);
                        if (row == null)
                            break;
                        var rowLayerData = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
                        var inputLayerData = newPatternpartRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
                        if (rowLayerData.KnittingLayer == null || inputLayerData.KnittingLayer == null)
                            break;
                        
                        if (rowLayerData.KnittingLayer.Value == inputLayerData.KnittingLayer.Value)
                        {
                            break;
                        }
                        rowStart++;
                    }

                    if (row != null)
                    {

                        // The new part's range is shifted by the piece's X only. Example: range
                        // 2..5 in a piece at X 10 covers needles 12..15.
                        var fromFromPatternPart = newPatternpartRowrange.Value.From + pos.X;
                        var toFromPatternPart = newPatternpartRowrange.Value.To + pos.X;

                        if (formPieceItem.RowRanges.ContainsKey(rowStart))
                        {
                            var rangeFromBasicRow = formPieceItem.RowRanges[rowStart];
                            var maxFrom = Math.Max(fromFromPatternPart, rangeFromBasicRow.From);
                            var minTo = Math.Min(toFromPatternPart, rangeFromBasicRow.To);
                            if (maxFrom <= minTo)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Moves the piece covering a given needle position. In non-Kw states the shape part at the
    /// position is moved right here by the two copy passes and true is returned. In Kw states the
    /// piece is looked up and MoveFormPiece does the work, using the layer of the clicked row when
    /// onlyLayerAtPosition is set.
    /// </summary>
    public bool MoveFormPiece(ISinglePatternData singlePattern, IStateDataBase state, Position<int> needlePositionInsideFormPiece, Position<int> relativeMovement, bool onlyLayerAtPosition, bool onlyInsideSelection, bool moveBasePattern)
    {  
        if (!state.IsStateKw)
        {
            var sourceFormpiece = DependencyInjectionFactory.GetInstance<ISetShapePartData>()
                                    .GetShapepartAreaFromShapepartAtPosition(state, needlePositionInsideFormPiece, out var sourceCornerPosition, onlyInsideSelection);
            if (sourceFormpiece == null)
            {
                return false;
            }
            // The first pass clears the piece out of the state into its own data, without layer
            // matching; the second pass below writes it back at the corner shifted by the offset.
            CopyDataInsideFormPieceToPatternpartKw(   sourceFormpiece.StateData, state, 
                                                    insertOriginAtTarget: new Position<int>(0, 0),
                                                    new Position<int>(sourceCornerPosition.X, sourceCornerPosition.Y),
                                                    new Position<int>(sourceCornerPosition.X + sourceFormpiece.StateData.NrOfNeedles - 1, sourceCornerPosition.Y + sourceFormpiece.StateData.NrOfRows - 1), KwLayer.L0L1, moveBasePattern, doInitSourceStateInsideformPiece: true, recognizeRowLayerData: false); 
            
            
            var targetCornerPosition = new Position<int>(sourceCornerPosition.X + relativeMovement.X, sourceCornerPosition.Y + relativeMovement.Y);

            CopyDataInsideFormPieceToPatternpartKw(state, sourceFormpiece.StateData, 
                                                    insertOriginAtTarget: targetCornerPosition,
                                                    new Position<int>(0, 0),
                                                    new Position<int>(sourceFormpiece.StateData.NrOfNeedles - 1, sourceFormpiece.StateData.NrOfRows - 1), KwLayer.L0L1, moveBasePattern, doInitSourceStateInsideformPiece: false, recognizeRowLayerData: false);

            
        }
        else
        {
            var fpInfo = GetFormPiecePositionInfoAtNeedlePosition(singlePattern, state, needlePositionInsideFormPiece, onlyLayerAtPosition, onlyInsideSelection);
            if (fpInfo != null)
            {
                // Without onlyLayerAtPosition, or when the clicked row has no layer data, all
                // layers are handled.
                var currentLayer = KwLayer.L0L1;
                if (onlyLayerAtPosition)
                {
                    var row = state.GetRowByIndex(needlePositionInsideFormPiece.Y);
                    if (row != null)
                    {
                        var rowLayerData = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
                        if (rowLayerData.KnittingLayer != null)
                        {
                            currentLayer = rowLayerData.KnittingLayer.Value;
                        }
                    }
                }

                return MoveFormPiece(singlePattern, state, fpInfo, relativeMovement, currentLayer, onlyInsideSelection, moveBasePattern);
            }
            else
            {
                return false;
            }
        }
        
        return true;
    }

    /// <summary>
    /// Builds RowRanges in state coordinates from the inside-shape spans of each row of the piece's
    /// own data, and does nothing when ranges already exist or no element data is set. Each row
    /// gets one range from the leftmost span start to the rightmost span end, so gaps between spans
    /// are covered too; rows without spans get no entry.
    /// </summary>
    private static void CreateRowRangesForFormpieceInfo(FormPiecePositionInfo formPieceInfo)
    {
        if (formPieceInfo.RowRanges != null || formPieceInfo.PatternElementData == null)
            return;

        formPieceInfo.RowRanges = new Dictionary<int, Range<int>>();

        var height = formPieceInfo.PatternElementData.StateData.NrOfRows;
        for (int rowIndex = 0; rowIndex < height; rowIndex++)
        {
            var spanList = formPieceInfo.PatternElementData.StateData.GetRowByIndex(rowIndex).GetInsideShapeSpans();
            if (spanList.Any())
            {
                var start = int.MaxValue;

                var end = int.MinValue;
                foreach (var span in spanList)
                {
                    start = Math.Min(start, span.Start);
                    // A span's end is inclusive. Example: spans (Start 2, Count 4) and (Start 8,
                    // Count 1) give 2..8; with LeftBottomPos (10,5), row 0 is stored as row 5 with
                    // range 12..18.
                    end = Math.Max(end, span.Start + span.Count - 1);
                }

                var newRange = new Range<int>(start + formPieceInfo.LeftBottomPos.X, end + formPieceInfo.LeftBottomPos.X);
                formPieceInfo.RowRanges.Add(rowIndex + formPieceInfo.LeftBottomPos.Y, newRange);
            }
        }
    }

    /// <summary>
    /// Splits the start form piece into separate areas by scanning the form border colour keys of
    /// every row. Returns null for an empty or unknown key, and also when a row shows an
    /// inconsistent layout, after adding an evidence message with the position to the state.
    /// Otherwise the result may be empty and holds at most five areas, all carrying the start key.
    /// </summary>
    private static IList<FormPiecePositionInfo>? GetFormpieceInfosForStart(ISinglePatternData singlePattern, IStateDataBase state, Key16 formPiece)
    {
        if (formPiece.Key == Key16.Empty.Key || !singlePattern.TableFormPiece.ContainsKey(formPiece))
        {
            return null;
        }

        // Border colour keys are split into those of the start piece and those of any other piece;
        // keys linked to no form piece belong to neither group.
        var formborderColorStartArray = singlePattern.TableFormBorderColor.Where(item => item.FormPieceKey.Key == formPiece.Key).Select(item => item.Key).ToArray();
        var formborderColorOtherArray = singlePattern.TableFormBorderColor.Where(item => item.FormPieceKey.Key != Key16.Empty.Key && item.FormPieceKey.Key != formPiece.Key).Select(item => item.Key).ToArray();

        var rows = state.NrOfRows;
        var cols = state.NrOfNeedles;

        //Feststellen, welche Zeilen von der Start Formular besetzt sind
        var firstRowStartPlace = int.MaxValue;
        // firstRowStartPlace ends as the last row holding a start colour before any other piece's
        // colour was seen, in row order and, within a row, in key order. The flag is never reset,
        // so once another colour has been seen, later rows no longer move it.
        var isFormborderColorOtherFound = false;
        var tempFormPiecePositionInfo = new Dictionary<int, List<Range<int>>>();
        for (var rowIndex = 0; rowIndex < rows; rowIndex++)
        {
            var row = state.GetRowByIndex(rowIndex);
            var keys = row.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).Occurrences.ToList();
            
            // Empty keys are dropped so that only real border colours are compared below.
            if (keys.Contains(Key16.Empty))
                keys.Remove(Key16.Empty);

            var isColorOccurence = false;
            foreach (var key in keys)
            {
                if (formborderColorOtherArray.Contains(key))
                    isFormborderColorOtherFound = true;
                if (formborderColorStartArray.Contains(key))
                {
                    isColorOccurence = true;
                    if (isFormborderColorOtherFound)
                    {
                        break;
                    }
                    firstRowStartPlace = rowIndex;
                    break;
                }

            }
            var firstPlace = int.MaxValue;
            if (isColorOccurence)
            {
                var transparencies = row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency);
                transparencies.TryGetInternalBuffer(out var transparenciesArr);
                var formBorderColors = row.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey);
                formBorderColors.TryGetInternalBuffer(out var formBorderColorsArr);
                // A start segment opens at a start-coloured needle that is needle 0 or whose left
                // neighbour is outside the form, and it closes at one that is the last needle or
                // whose right neighbour is outside; a single needle can do both.
                for (var colIndex = 0; colIndex < cols; colIndex++)
                {
                    if (formBorderColorsArr[colIndex].Key != Key16.Empty.Key && formborderColorStartArray.Contains(formBorderColorsArr[colIndex]))
                    {
                        if (colIndex == 0 || transparenciesArr[colIndex - 1] == NeedleTransparency.OutsideForm)
                        {
                            // Opening again while a segment is still open means the previous one
                            // never closed; the state gets an evidence message and the whole scan
                            // gives null.
                            if (firstPlace != int.MaxValue)
                            {
                                // Overlapping because another color is between
                                var errorPos = state.GetPositionIdsAtIndex(colIndex, rowIndex);
                                var searchQuery = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>().SearchPointByIndex(colIndex, rowIndex);
                                var message = new KWB_AreasOfStartInconsistentMessage(state, searchQuery, errorPos).Data;

                                state.AddEvidenceMessage(message);
                                return null;
                            }
                            firstPlace = colIndex;
                        }
                        
                        if (colIndex == cols - 1 || transparenciesArr[colIndex + 1] == NeedleTransparency.OutsideForm)
                        {
                            
                            if (firstPlace != int.MaxValue)
                            {
                                // only start, no overlapping
                                var lastPlace = colIndex;
                                // Closed segments are kept per row, and a row may hold several.
                                // Example: start colour on needles 3 and 9, form cells between
                                // them and outside cells at 2 and 10 give the range 3..9.
                                var newRange = new Range<int>(firstPlace, lastPlace);
                                if (!tempFormPiecePositionInfo.ContainsKey(rowIndex))
                                {
                                    var newRowList = new List<Range<int>>();
                                    tempFormPiecePositionInfo.Add(rowIndex, newRowList);
                                }
                                tempFormPiecePositionInfo[rowIndex].Add(newRange);
                                firstPlace = int.MaxValue;
                            }
                            else
                            {
                                //Ein Start; else  kann nicht sein wegen zB 0X0XXXXX0
                                var errorPos = state.GetPositionIdsAtIndex(colIndex, rowIndex);
                                var searchQuery = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>().SearchPointByIndex(colIndex, rowIndex);
                                var message = new KWB_AreasOfStartInconsistentMessage(state, searchQuery, errorPos).Data;

                                state.AddEvidenceMessage(message);
                                return null;
                            }
                        }
                    }

                    // A colour of another piece inside an open start segment is also inconsistent
                    // and ends the scan with null.
                    if (firstPlace != int.MaxValue && (!formBorderColorsArr[colIndex].Key.Equals(Key16.Empty.Key) && formborderColorOtherArray.Contains(formBorderColorsArr[colIndex])))
                    {
                        // Overlapping because another color is between
                        var errorPos = state.GetPositionIdsAtIndex(colIndex, rowIndex);
                        var searchQuery = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>().SearchPointByIndex(colIndex, rowIndex);
                        var message = new KWB_AreasOfStartInconsistentMessage(state, searchQuery, errorPos).Data;

                        state.AddEvidenceMessage(message);
                        return null;
                    }
                }
            }
        }

        var formPieces = new List<FormPiecePositionInfo>();
        if (tempFormPiecePositionInfo.Any())
        {
            // All segments at or below firstRowStartPlace form the first area; their rows are
            // removed from the working set, so the grouping below only sees the rest.
            if (firstRowStartPlace != int.MaxValue)
            {
                var formPiecePositionInfo = new FormPiecePositionInfo();
                formPiecePositionInfo.RowRanges = new Dictionary<int, Range<int>>();
                var minX = int.MaxValue;
                var maxX = int.MinValue;
                var minY = int.MaxValue;
                var maxY = int.MinValue;


                foreach (var row in tempFormPiecePositionInfo.ToArray())
                {
                    if (row.Key <= firstRowStartPlace)
                    {
                        foreach (var range in row.Value)
                        {
                            minX = Math.Min(minX, range.From);
                            maxX = Math.Max(maxX, range.To);
                        }

                        minY = Math.Min(minY, row.Key);
                        maxY = Math.Max(maxY, row.Key);

                        var rangeTemp = new Range<int>(minX, maxX);
                        formPiecePositionInfo.RowRanges.Add(row.Key, rangeTemp);
                        tempFormPiecePositionInfo.Remove(row.Key);
                    }
                }
                
                // The first area is added only if at least one row was merged into it.
                if (minX != int.MaxValue)
                {
                    formPiecePositionInfo.LeftBottomPos = new Position<int>(minX, minY);
                    formPiecePositionInfo.RightTopPos = new Position<int>(maxX, maxY);
                    formPiecePositionInfo.FormPieceKey = formPiece;
                    formPieces.Add(formPiecePositionInfo);
                }
            }
            
            if (tempFormPiecePositionInfo.Any())
            {
                // Each pass starts a new area from the first segment left in the working set and,
                // in each row, claims the first segment that overlaps the seed's columns; claimed
                // segments do not widen the seed's column span.
                while (tempFormPiecePositionInfo.Any() && (formPieces.Count <= 4)) // Maximal 5 Bereiche, alles darüber hinaus wird ignoriert | gehen nicht mehr Bereiche.
                {
                    var nextFormpiecePositionInfo = new FormPiecePositionInfo();
                    nextFormpiecePositionInfo.RowRanges = new Dictionary<int, Range<int>>();
                    var startInDebugLine0 = tempFormPiecePositionInfo.First().Value.First();
                    var fromCol = startInDebugLine0.From;
                    var toCol = startInDebugLine0.To;
                    var minX = fromCol;
                    var maxX = toCol;
                    var minY = int.MaxValue;
                    var maxY = int.MinValue;

                    foreach (var row in tempFormPiecePositionInfo.ToArray())
                    {
                        foreach (var range in row.Value.ToArray())
                        {
                            var maxFrom = Math.Max(range.From, fromCol);
                            var minTo = Math.Min(range.To, toCol);
                            if (maxFrom <= minTo)
                            {
                                var rangeTemp = new Range<int>(range.From, range.To);
                                nextFormpiecePositionInfo.RowRanges.Add(row.Key, rangeTemp);
                                minX = Math.Min(minX, range.From);
                                maxX = Math.Max(maxX, range.To);
                                minY = Math.Min(minY, row.Key);
                                maxY = Math.Max(maxY, row.Key);
                                row.Value.Remove(rangeTemp);

                                // Rows with no segments left are dropped, so the outer while ends
                                // once every segment has been claimed.
                                if (tempFormPiecePositionInfo[row.Key].Count == 0)
                                    tempFormPiecePositionInfo.Remove(row.Key);

                                break;
                            }
                        }
                    }

                    
                    nextFormpiecePositionInfo.LeftBottomPos = new Position<int>(minX, minY);
                    nextFormpiecePositionInfo.RightTopPos = new Position<int>(maxX, maxY);
                    nextFormpiecePositionInfo.FormPieceKey = formPiece;
                    formPieces.Add(nextFormpiecePositionInfo);
                }
            }
        }

        return formPieces;
    }

    /// <summary>
    /// Finds the Kw form piece under a position through the border colour key of the clicked
    /// needle, or of the nearest needle in the same run to the left, then to the right. Shows an
    /// error box and returns null when the needle is outside the form or no colour is found;
    /// returns null without a box when the colour belongs to no piece or to the start.
    /// </summary>
    private FormPiecePositionInfo? GetKwShapepartAreaFromShapepartAtPosition(ISinglePatternData singlePattern, IStateDataBase state, Position<int> position,
        bool onlyRowLayerAtPosition, bool onlyInsideSelection)
    {
        var row = state.GetRowByIndex(position.Y);
        if (row == null)
        {
            return null;
        }
        row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out var transparency);
        row.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).TryGetInternalBuffer(out var formBorderColors);
        
        if (transparency[position.X] == NeedleTransparency.OutsideForm)
        {
            var errorMesssage = new KWB_OutOfFormpieceDataIsNotConsistentMessage(null).TranslatedMessage;
            string errorCaption = TranslationManager.Translation["Error"]!.ToString()!;
            PhxMessageBox.Show(errorMesssage, errorCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
            return null;
        }

        var foundClickedTable = Key16.Empty;

        if (formBorderColors[position.X].Key != Key16.Empty.Key)
        {
            foundClickedTable = formBorderColors[position.X];
        }
        else
        {
            // The search walks left, then right, only while the transparency value casts to zero,
            // so it stays within the run of needles around the position.
            for (var i = position.X - 1; i >= 0 && (byte)transparency[i] == 0; i--)
            {
                if (formBorderColors[i].Key != Key16.Empty.Key)
                {
                    foundClickedTable = formBorderColors[i];
                    break;
                }
            }
            if (foundClickedTable.Key == Key16.Empty.Key)
            {
                var maxNeedles = state.NrOfNeedles;
                for (var i = position.X + 1; i < maxNeedles && (byte)transparency[i] == 0; i++)
                {
                    if (formBorderColors[i].Key != Key16.Empty.Key)
                    {
                        foundClickedTable = formBorderColors[i];
                        break;
                    }
                }
            }
        }

        if(foundClickedTable.Key == Key16.Empty.Key)
        {
            var errorMesssage = new KWB_OutOfFormpieceDataIsNotConsistentMessage(null).TranslatedMessage;
            string errorCaption = TranslationManager.Translation["Error"]!.ToString()!;
            PhxMessageBox.Show(errorMesssage, errorCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
            return null;
        }


        // The colour key's table entry names the piece. The indexer is used directly, so the key
        // must be present in TableFormBorderColor.
        var formpieceFromFormBorderColorTable = singlePattern.TableFormBorderColor[foundClickedTable].FormPieceKey;
        if (formpieceFromFormBorderColorTable.Key == Key16.Empty.Key || formpieceFromFormBorderColorTable.Key == ConstantPlacement.KeyForStart.Key)
        {
            return null;
        }

        var currentRowLayer = KwLayer.L0L1;
        if (onlyRowLayerAtPosition)
        {
            var rowLayerData = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
            if (rowLayerData.KnittingLayer != null)
            {
                currentRowLayer = rowLayerData.KnittingLayer.Value;
            }
        }

        // Errors are not identified here, and the last argument is true, as in
        // GetKwFormPiecePositionInfo.
        var kwformPieceInfo = KwShapePositioningToPattern.GetKwformPieceInfoInternal(singlePattern, state, formpieceFromFormBorderColorTable, currentRowLayer, onlyInsideSelection, false, true);

        return kwformPieceInfo;
    }

    /// <summary>
    /// Tells whether shifting the piece would move a corner past the pattern edges, using the
    /// right-top and left-top X and the right-top and left-bottom Y. Example: with 100 needles,
    /// right-top X 95 moved by 6 gives 101, which counts as outside; moved by 5 it gives 100, which
    /// still passes.
    /// </summary>
    private bool IsFormPieceAfterMovementOutsidePatternBorders(IStateDataBase state, FormPiecePositionInfo positionInfo, Position<int> relativeMovement)
    {
        if (positionInfo.RightTopPos.X + relativeMovement.X > state.NrOfNeedles) return true;
        if (positionInfo.LeftTopPos.X + relativeMovement.X < 0) return true;
        if (positionInfo.RightTopPos.Y + relativeMovement.Y > state.NrOfRows) return true;
        if (positionInfo.LeftBottomPos.Y + relativeMovement.Y < 0) return true;
        return false;
    }
}
