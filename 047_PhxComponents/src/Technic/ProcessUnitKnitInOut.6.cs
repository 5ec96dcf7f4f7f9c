/*
 * Inserts the knit-in or knit-out rows of a knitting element into the pattern state for one side
 * of one colour field, described by a KnitInsertInfo. SetKnitRow resolves the colour's parameter
 * entry, picks the start row from the configured row placement and offset, looks up the element,
 * and decides whether the rows are extra rows. It then selects one tile of the element and builds
 * insert ranges, optionally through the matcher. Finally it inserts and fills the rows, adds
 * cast-off rows, shifts shiftValue and recalculates allocation. Results and warnings accumulate in
 * instance fields shared across calls, so earlier calls affect later ones.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic;

public partial class ProcessUnitKnitInOut : ProcessUnitTechnicBase, IProcessUnitKnitInOut
{
    /// <summary>
    /// The side parameter, not insertInfo.side, drives the processing-order cycling and the isLeft
    /// flag of kick-back entries. insertInfo.side drives tile filtering and extra-row rules. Every
    /// early return leaves the pattern unchanged, apart from the warning collections and
    /// visualRowRanges.
    /// </summary>
    private void SetKnitRow(KnitInsertInfo insertInfo, AttribSide side)
    {
        // Suppressed insertions stop before any field is touched, so actVRowIndex, actSide and the
        // processing-order cursor keep their values from the previous call.
        if(insertInfo.doSuppressKnitIn) return;

        // Initialize variables for repetition width, row distance, and carriage direction
        byte repetitionWidth = 0;
        // rowDistance is read from the move-row offset and is used only at the end, to place
        // cast-off rows that many visual rows away from the start row.
        byte rowDistance = 0;
        // Local copy of the carriage direction; the insertion loops below flip it per knit row,
        // while insertInfo.direction keeps the requested one.
        CarriageDirection direction = insertInfo.direction;

        // Retrieve the setRow from insertInfo. SetRow is the row that can be used for the first inserted row
        IRowData setRow = insertInfo.refRow;

        // Update visual row ranges
        int actualVisualRow = setRow.VisualRowNumber - 1;

        // Zero-based visual row of the reference row, kept unchanged. It decides whether a
        // previous or next visual row exists for the colour checks further down.
        int originVisualRow = actualVisualRow;

        // Ranges for every visual row of the whole pattern, indexed by zero-based visual row. Each
        // range's From and To are the first and last row indices of that visual row. It is a
        // field, and it is rebuilt again before cast-off rows because insertions shift indices.
        visualRowRanges = State.GetVisualRowRanges(0, State.NrOfRows - 1);

        // Get the row that will be used to Localize the KE, if is is the first row to be inserted 
        // in the pattern.
        IRowData localizeRow = setRow;

        // Assigned in both knit-in and knit-out branches below. Afterwards it drives extra-row
        // decisions, tailing-transfer detection and the final decision to reuse the reference row.
        KnittingRowPlacement rowPlacement;

        // Element to insert, taken from the KnitIn or KnitOut parameters; an empty value ends the
        // call without a message.
        UnionKeKeyOrId keyOrId;

        // Offset actually applied to the start row. It stays 0 for ExtraRow placement and, when
        // positive, marks the rows as tailing transfer rows.
        int rowOffset = 0;

        // Starts as the design colour and is reduced to a single colour key. That key is used for
        // the parameter lookup and stored in knot records as singleDesignColor.
        var tableItemColor = insertInfo.designColor;

        // A plating colour is replaced by the first non-empty key of its plating entry; First
        // throws if the entry holds no non-empty key.
        if (tableItemColor.GetTableColorType() == TableColorTypes.PlatingColor)
        {
            tableItemColor = tablePlatingColors[tableItemColor].ColorKeys.First(x => x.Key != Key16.Empty.Key);
        }

        // Checked after the plating step, so a plating colour whose first key is a multi-system
        // colour is resolved a second time here.
        if (tableItemColor.GetTableColorType() == TableColorTypes.MultiSystemColor)
        {
            tableItemColor = tableMultiSystemColors[tableItemColor].ColorKeys.First(x => x.Key != Key16.Empty.Key);
        }

        var currentItem = tableColorParameter[tableItemColor];

        // A colour without a parameter entry inserts nothing and emits no message.
        if (currentItem == null)
        {
            return;
        }

        // The binding or knot element for the field begin (knit-in) or field end (knit-out). It is
        // looked up only to learn whether it is a finishing module.
        UnionKeKeyOrId ruleKnitInOutElement = insertInfo.isKnitIn
            ? currentItem.KnitIn.GetBindingOrKnotAtColorFieldBeginKnittingElement()
            : currentItem.KnitOut.GetBindingOrKnotAtColorFieldEndKnittingElement();

        var ruleKeInfo = GetKnittingElement(ruleKnitInOutElement);

        // The property pattern is false when keInfo is null, so a missing rule element counts as
        // not a finishing module.
        bool isFinishingModule = ruleKeInfo.keInfo is { ModuleSubType: ModuleSubTypes.FinishingModule };

        if (isFinishingModule)
        {
            // A finishing-module rule switches kick-back off for this insertion and, further down,
            // forces the rows to be extra rows.
            insertInfo.doKickBack = false;
        }

        // Set when the start row has no previous row, that is, it is the first row of the state.
        // The flag is passed to the matcher so it knows the localize row could not be moved above
        // the start.
        bool tailingTransfersAtBeginReached = false;

        if (insertInfo.isKnitIn)
        {
            keyOrId = currentItem.KnitIn.GetKnittingElement();

            if (keyOrId.IsEmpty)
                return;

            repetitionWidth = currentItem.KnitIn.GetRepetitionWidth();

            // The rowDistance specifies the number of rows required to support the stitch length.
            rowDistance = currentItem.KnitIn.GetMoveRowOffset();

            rowPlacement = currentItem.KnitIn.GetRowPlacement();

            // Technical-row placement counts the offset in real rows rather than visual rows.
            // Example: reference row index 10 with offset 3 gives index 7; offset 12 is clamped to
            // 0.
            if (rowPlacement == KnittingRowPlacement.TechnicalRow)
            {
                rowOffset = currentItem.KnitIn.GetTechnicRowOffset();

                int technicalRowIndex = Math.Max(0, setRow.RowIndex - (rowOffset));

                setRow = State.GetRowByIndex(technicalRowIndex);

                // Earlier knit-in insertions for the same reference row pull setRow up to the
                // lowest-index such row. Each match is compared against the current setRow, so
                // rows at 5 and 3 below a start at 7 end at 3 in either order.
                foreach (InsertedKnitInRow row in knitInRowsAlreadyInserted)
                {
                    if (row.refRow == insertInfo.refRow && row.insertedRow.RowIndex < setRow.RowIndex)
                    {
                        setRow = row.insertedRow;
                    }
                }

                // The localize row is the row above setRow. When setRow is the first row there is
                // none, so setRow itself is used and the begin-reached flag is set.
                localizeRow = ((IStateDataBase)State).GetPreviousRow(setRow);

                if (localizeRow == null)
                {
                    localizeRow = setRow;
                    tailingTransfersAtBeginReached = true;
                }

                actualVisualRow = setRow.VisualRowNumber - 1;
            }
            else
            {
                // Pattern placement moves back by whole visual rows. Example: reference visual row
                // 5 (zero-based 4) with offset 2 starts at visual row index 2, at the first real
                // row of that visual row; the result is clamped at 0.
                rowOffset = rowPlacement == KnittingRowPlacement.ExtraRow ? 0 : currentItem.KnitIn.GetVisualRowOffset();

                actualVisualRow = Math.Max(0, actualVisualRow - (rowOffset));

                setRow = State.GetRowByIndex(visualRowRanges[actualVisualRow].From);

                localizeRow = ((IStateDataBase)State).GetPreviousRow(setRow);

                if (localizeRow == null)
                {
                    localizeRow = setRow;
                    tailingTransfersAtBeginReached = true;
                }

                // Moves setRow down past non-knit rows so the element begins on a knit row, with
                // localizeRow trailing one row behind. Rows already inserted by an earlier knit-in
                // stop the walk even when they are not knit rows.
                while(!setRow.IsKnitRow &&
                      knitInRowsAlreadyInserted.All(x => x.insertedRow != setRow))
                {
                    localizeRow = setRow;
                    setRow = ((IStateDataBase)State).GetNextRow(setRow);
                }
            }
        }
        else
        {
            // Knit-out mirrors the knit-in branch but moves forward: offsets are added and clamped
            // to the last row or visual row, and the start is the last real row of the visual row.
            keyOrId = currentItem.KnitOut.GetKnittingElement();

            if (keyOrId.IsEmpty)
            {
                return;
            }

            repetitionWidth = currentItem.KnitOut.GetRepetitionWidth();

            // The rowDistance specifies the number of rows required to support the stitch length.
            rowDistance = currentItem.KnitOut.GetMoveRowOffset();

            rowPlacement = currentItem.KnitOut.GetRowPlacement();

            if (rowPlacement == KnittingRowPlacement.TechnicalRow)
            {
                rowOffset = currentItem.KnitOut.GetTechnicRowOffset();

                // Example: reference row index 20 with offset 3 in a 22-row state gives min(21,
                // 23) = 21, the last row.
                int technicalRowIndex = Math.Min(State.NrOfRows - 1, setRow.RowIndex + (rowOffset));

                setRow = State.GetRowByIndex(technicalRowIndex);

                actualVisualRow = setRow.VisualRowNumber - 1;
            }
            else
            {
                rowOffset = rowPlacement == KnittingRowPlacement.ExtraRow ? 0 : currentItem.KnitOut.GetVisualRowOffset();

                // Example: zero-based visual row 4 with offset 2 uses visual row 6. Past the last
                // visual row the index is clamped to the last one, whose To row becomes setRow.
                actualVisualRow = Math.Min(visualRowRanges.Length - 1, actualVisualRow + (rowOffset));

                setRow = State.GetRowByIndex(visualRowRanges[actualVisualRow].To);
            }

            // Knit-out always localizes at the start row itself, so no begin-reached handling is
            // needed here.
            localizeRow = setRow;
        }

        // Retrieve the KnittingElement and its result, message, and KE check result
        var ret = GetKnittingElement(keyOrId);
        var result = ret.keResult;
        var message = ret.message;
        // regionizedKe is a field; the tile, matching and rule-key steps below all read the
        // element stored here.
        regionizedKe = ret.keInfo;

        // Not-found, failed checks, missing regions and failed localization end the call after a
        // message. WrongFabricType only warns and then continues with the element.
        switch(result)
        {
            case GetKnittingElementResult.NotFound:

                AddMessage(new KIO_KnittingElementNotFoundMessage(null));
                return;

            case GetKnittingElementResult.KeCheckFailed:

                // invalidModules holds the message texts already reported, so each failing module
                // is reported once per list lifetime instead of once per colour field.
                if (!invalidModules.Contains(message))
                {
                    AddMessage(new KIO_IvalidKnittingElementMessage(message, null));

                    invalidModules.Add(message);
                }

                return;

            case GetKnittingElementResult.RegionNotFound:

                AddMessage(new KIO_RegionNotFoundMessage(message, null));
                return;

            case GetKnittingElementResult.WrongFabricType:

                if (!invalidModules.Contains(message))
                {
                    AddMessage(new KIO_WrongFabricTypeMessage(message, null));

                    invalidModules.Add(message);
                }

                break;

            case GetKnittingElementResult.LocalizeFailed:

                AddMessage(new KIO_LocalizeFailedMessage(message, null));
                return;

            case GetKnittingElementResult.Success:
            case GetKnittingElementResult.SuccessAndLocalized:
                break;

            default:
                // Any result value not listed above is treated as a programming error.
                throw new ArgumentOutOfRangeException();
        }

        // Check if the row should be handled as an extra row
        bool isExtraRow = insertInfo.forceExtraRow || isFinishingModule;

        if (insertInfo.isKnitIn)
        {
            // A knit-in on the left side while the carriage moves left to right, or on the right
            // side moving right to left, needs an extra row. Knit-out below uses the opposite
            // pairs.
            isExtraRow |= (insertInfo.side == AttribSide.LeftSide && insertInfo.direction == CarriageDirection.LeftToRight);
            isExtraRow |= (insertInfo.side == AttribSide.RightSide && insertInfo.direction == CarriageDirection.RightToLeft);
        }
        else
        {
            isExtraRow |= (insertInfo.side == AttribSide.LeftSide && insertInfo.direction == CarriageDirection.RightToLeft);
            isExtraRow |= (insertInfo.side == AttribSide.RightSide && insertInfo.direction == CarriageDirection.LeftToRight);
        }

        // Rows placed with ExtraRow are extra rows regardless of the other rules.
        isExtraRow |= rowPlacement == KnittingRowPlacement.ExtraRow;

        // Determine if the row is a tailing transfer row
        bool isTailingTransferRow = (rowPlacement == KnittingRowPlacement.PatternRow && rowOffset > 0) ||
                                    (rowPlacement == KnittingRowPlacement.TechnicalRow && rowOffset > 0) ||
                                    (rowPlacement == KnittingRowPlacement.ExtraRow && rowOffset > 0);

        // Check if overwriting other colors in the same block
        bool isOverwriteOtherColors = IsOverwriteOtherColors(insertInfo);

        // Update is extraRow based on overwriting other colors in the same block
        isExtraRow |= isOverwriteOtherColors;

        // Plating forces extra rows when it is autarkic or when not all plating colours are
        // handled together.
        isExtraRow |= insertInfo.isPlating && insertInfo.isAutarkic;

        isExtraRow |= insertInfo.isPlating && !insertInfo.doAllPlatingColors;

        // Needle action occurrences from the front and rear beds of the reference row are merged,
        // so a speed setup on either bed counts.
        var speedSetupActEnums = insertInfo.refRow.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront).Occurrences
            .Union(insertInfo.refRow.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear).Occurrences).ToList();

        if (speedSetupActEnums.Contains(NeedleActionId.SpeedSetup) ||
            speedSetupActEnums.Contains(NeedleActionId.SpeedSetupNoMyF))
        {
            isExtraRow = true;
        }

        // These YPI instructions in the reference row's control data force extra rows; any other
        // instruction leaves the flag unchanged.
        switch (insertInfo.refRow.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).YpiInstruction)
        {
            case YpiInstructionKind.ChangeOfAmountOfWaste:
            case YpiInstructionKind.ChangeOfAmountOfWasteFront:
            case YpiInstructionKind.ChangeOfAmountOfWasteRear:
            case YpiInstructionKind.StartTailYarnInsertion:
            case YpiInstructionKind.StopTailYarnInsertion:
                isExtraRow = true;
                break;
        }

        var isKnitOut = !insertInfo.isKnitIn;

        // processingOrder lists the order values defined for the element. When it is empty, the
        // cursor is parked at -1 and tiles are not filtered by order.
        sharedMethods.GetProcessingOrderFromKe(regionizedKe.Id, null, out var processingOrder);

        if (!processingOrder.Any())
        {
            actProcessingOrderIndex = -1;
        }

        // Planned insertion index. rowIndexInsertKnitIn is the index rows are actually inserted
        // at; the two can diverge when the colour check below falls back to the reference row.
        rowIndexInsert = setRow.RowIndex;

        var rowIndexInsertKnitIn = rowIndexInsert;

        var knitInOverReferenced = false;

        if (insertInfo.isKnitIn)
        {
            // Knit-in on the first visual row has no earlier row, so the search for a previous
            // occurrence of the same table YC is skipped.
            if(originVisualRow > 0)
            {
                var prevYcInPattern = FindPreviousYcInPattern(State.GetRowByIndex(insertInfo.refRow.RowIndex), insertInfo.tableItemYc.Key);

                if(prevYcInPattern != null)
                {
                    // An earlier occurrence of the same YC at or below the planned insertion index
                    // would be crossed. In that case insertion falls back to the reference row's
                    // index and knitInOverReferenced is set, which also keeps the matcher on the
                    // reference row.
                    if (prevYcInPattern.RowIndex >= rowIndexInsert)
                    {
                        rowIndexInsertKnitIn = insertInfo.refRow.RowIndex;

                        knitInOverReferenced = true;

                        // With the rows now anchored at the reference row, the offset no longer
                        // creates tailing transfers, unless the rows are extra rows anyway.
                        if (!isExtraRow && isTailingTransferRow)
                        {
                            isTailingTransferRow = false;
                        }

                        // To support layout of offset pins within register areas, operations designed for 
                        // KIO 12mm that rely on offset values must trigger a warning. These operations are based 
                        // on the row of the YC definition. If an offset is present, a warning should also be issued 
                        // when the YC rule is out of scope. The processed KIO extra rows and rows at the beginning 
                        // and end of the pattern must remain excluded from this warning.
                        if (rowOffset != 0)
                        {
                            var currentPinPosition = (column: (uint?)State.GetColumnByIndex(insertInfo.span.Start).ColumnId, row: insertInfo.refRow.RowId, kind: (ControlDataKind?)null);

                            // Each column and row pin position is recorded once; the matching
                            // search entry is added only together with a new pin position.
                            if(!this.offsetIgnoredPinPositions.Any(x => x.Item1 == currentPinPosition.column && x.Item2 == currentPinPosition.row))
                            {
                                this.offsetIgnoredPinPositions.Add(currentPinPosition);

                                this.offsetIgnoredList.Add(searchSyntaxGenerator.SearchRowById(insertInfo.refRow.RowId));
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // For knit-out, if the same YC appears again in the following visual row at or before
            // the planned insertion index, the knit-out is skipped entirely. The search starts
            // from the last row of the next visual row.
            if (originVisualRow < visualRowRanges.Length - 1)
            {
                var range = visualRowRanges.ElementAt(originVisualRow + 1);

                var nextYcInPattern = FindNextYcInPattern(State.GetRowByIndex(range.To), insertInfo.tableItemYc.Key);

                if(nextYcInPattern != null)
                {
                    if (nextYcInPattern.RowIndex <= rowIndexInsert)
                    {
                        return;
                    }
                }
            }
        }

        // Tailing transfer rows are always inserted as extra rows.
        isExtraRow |= isTailingTransferRow;

        // The processing-order cursor is shared across calls. It restarts at 0 on a new visual row
        // or side and otherwise advances cyclically. Example: with 3 orders, repeated calls on the
        // same visual row and side use 0, 1, 2, then 0 again.
        if(actualVisualRow != this.actVRowIndex || side != this.actSide)
        {
            this.actVRowIndex = actualVisualRow;
            this.actSide = side;

            if (processingOrder.Any())
            {
                actProcessingOrderIndex = 0;
            }
        }
        else
        {
            if (processingOrder.Any())
            {
                ++actProcessingOrderIndex;

                if (actProcessingOrderIndex >= processingOrder.Count)
                    actProcessingOrderIndex = 0;
            }
        }

        int outsideSpanStart;

        // When GetInsideShapeSpans returns no spans, column 0 is used. Otherwise the value is the
        // smaller of the insert span's last column and the last column of the final span in that
        // list.
        var outsideSpans = insertInfo.refRow.GetInsideShapeSpans();

        if (outsideSpans.Count == 0)
            outsideSpanStart = 0;
        else
        {
            var lastOutsideSpan = outsideSpans.Last();
            // Example: span Start 10, Count 5 ends at 14; a last span Start 8, Count 4 ends at 11,
            // so 11 is used.
            outsideSpanStart = Math.Min(insertInfo.span.Start + (insertInfo.span.Count - 1), lastOutsideSpan.Start + (lastOutsideSpan.Count - 1));
        }

        // Column of the edge used for the pin position of warnings
        uint newColumnId;

        // Pin column for warnings: knit-in left-to-right and knit-out right-to-left use the right
        // edge computed above, and the other two cases use the span start.
        if (insertInfo.isKnitIn)
        {
            if (insertInfo.direction == CarriageDirection.LeftToRight)
            {
                newColumnId = State.GetColumnByIndex(outsideSpanStart).ColumnId;
            }
            else
            {
                newColumnId = State.GetColumnByIndex(insertInfo.span.Start).ColumnId;
            }
        }
        else
        {
            if (insertInfo.direction == CarriageDirection.LeftToRight)
            {
                newColumnId = State.GetColumnByIndex(insertInfo.span.Start).ColumnId;
            }
            else
            {
                newColumnId = State.GetColumnByIndex(outsideSpanStart).ColumnId;
            }
        }

        // All tiles over every row of the element are candidates. Each filter below narrows the
        // list, and an empty result records a warning keyed by element name and ends the call.
        var tilesOfKe = regionizedKe.GetTilesOfKe(0, regionizedKe.StateData.NrOfRows - 1);

        // Tiles without a side or without directions are excluded here; a tile must name both the
        // insert side and the carriage direction.
        var candidateTiles = tilesOfKe.ToList().FindAll(e =>
            e.AttribValues.Side is not null &&
            e.AttribValues.Side == insertInfo.side &&
            e.AttribValues.Directions is not null && 
            e.AttribValues.Directions.Contains(insertInfo.direction));

        if (!candidateTiles.Any())
        {
            var pinPosition = (column: (uint?)newColumnId, row: insertInfo.refRow.RowId, kind: (ControlDataKind?)null);

            // Both dictionaries are created together for a new element name, so they share keys
            // and each pin position list lines up with its search list.
            if (!this.noTileWithDirectionPinPositions.ContainsKey(regionizedKe.MetaData.Name))
            {
                this.noTileWithDirectionPinPositions[regionizedKe.MetaData.Name] = [];

                this.noTileWithDirectionList[regionizedKe.MetaData.Name] = [];
            }

            this.noTileWithDirectionPinPositions[regionizedKe.MetaData.Name].Add(pinPosition);

            this.noTileWithDirectionList[regionizedKe.MetaData.Name].Add(searchSyntaxGenerator.SearchRowById(insertInfo.refRow.RowId));

            return;
        }

        // Because && binds tighter than ||, this keeps tiles with no repetition width and tiles
        // whose width equals the configured one.
        candidateTiles = candidateTiles.FindAll(e => e.AttribValues.RepetitionWidth is not null && 
                                               e.AttribValues.RepetitionWidth == repetitionWidth || 
                                               e.AttribValues.RepetitionWidth is null);

        if (!candidateTiles.Any())
        {
            var pinPosition = (column: (uint?)newColumnId, row: insertInfo.refRow.RowId, kind: (ControlDataKind?)null);

            if (!this.noTileWithRepWidthPinPositions.ContainsKey(regionizedKe.MetaData.Name))
            {
                this.noTileWithRepWidthPinPositions[regionizedKe.MetaData.Name] = [];

                this.noTileWithRepWidthList[regionizedKe.MetaData.Name] = [];
            }

            this.noTileWithRepWidthPinPositions[regionizedKe.MetaData.Name].Add(pinPosition);

            this.noTileWithRepWidthList[regionizedKe.MetaData.Name].Add(searchSyntaxGenerator.SearchRowById(insertInfo.refRow.RowId));

            return;
        }

        if (processingOrder.Any())
        {
            // Only tiles whose order equals the cursor's current entry remain; the cursor was set
            // in range above whenever the list is non-empty.
            candidateTiles = candidateTiles.FindAll(tile => 
                tile.AttribValues.ProcessingOrder is not null && 
                tile.AttribValues.ProcessingOrder == processingOrder[actProcessingOrderIndex]);

            if (!candidateTiles.Any())
            {
                var pinPosition = (column: (uint?)newColumnId, row: insertInfo.refRow.RowId, kind: (ControlDataKind?)null);

                if (!this.noTileProcessingOrderPinPositions.ContainsKey(regionizedKe.MetaData.Name))
                {
                    this.noTileProcessingOrderPinPositions[regionizedKe.MetaData.Name] = [];

                    this.noTileProcessingOrderList[regionizedKe.MetaData.Name] = [];
                }

                this.noTileProcessingOrderPinPositions[regionizedKe.MetaData.Name].Add(pinPosition);

                this.noTileProcessingOrderList[regionizedKe.MetaData.Name].Add(searchSyntaxGenerator.SearchRowById(insertInfo.refRow.RowId));

                return;
            }
        }

        // CheckDoubleTiles section
        if (candidateTiles.Count > 1)
        {
            if (!isExtraRow)
            {
                // mode: need to determine which tile should be used (original or full row)
                // get KE id and check for existence of yarn protection knots
                // if this is the case there are protection knots and extra rows should be used
                // i.e. the decision mode changes from 'on demand' to 'always'
                IRegionizedModuleData knittingElementForRowSearch = null;

                bool doStop;

                // For knit-in, the search runs only when a knit-out end element is configured, but
                // it looks up the knit-in begin element. An element that cannot be fetched cancels
                // the search.
                if (insertInfo.isKnitIn)
                {
                    var outKeyOrId = currentItem.KnitOut.GetBindingOrKnotAtColorFieldEndKnittingElement();

                    doStop = !outKeyOrId.IsEmpty;

                    if (doStop)
                    {
                        var inKeyOrId = currentItem.KnitIn.GetBindingOrKnotAtColorFieldBeginKnittingElement();

                        var ret2 = GetKnittingElement(inKeyOrId);

                        if (ret2.keResult is GetKnittingElementResult.Success or GetKnittingElementResult.SuccessAndLocalized)
                        {
                            knittingElementForRowSearch = ret2.keInfo;
                        }
                        else
                        {
                            // pKe unplaced
                            doStop = false;
                        }
                    }
                }
                else
                {
                    var ruleKeOrId = currentItem.KnitOut.GetBindingOrKnotAtColorFieldEndKnittingElement();

                    doStop = !ruleKeOrId.IsEmpty;

                    if (doStop)
                    {
                        var ret2 = GetKnittingElement(ruleKeOrId);

                        if (ret2.keResult is GetKnittingElementResult.Success or GetKnittingElementResult.SuccessAndLocalized)
                        {
                            knittingElementForRowSearch = ret2.keInfo;
                        }
                        else
                        {
                            // pKe unplaced
                            doStop = false;
                        }
                    }
                }

                List<KeTile> possibleTiles = null;

                if (doStop)
                {
                    if (knittingElementForRowSearch != null)
                    {
                        possibleTiles = knittingElementForRowSearch.GetTilesOfKe(0, knittingElementForRowSearch.StateData.NrOfRows - 1).ToList();

                        // Side and direction filters apply only if at least one tile defines that
                        // attribute, so elements without these attributes keep all their tiles.
                        if (possibleTiles.Any(e => e.AttribValues.Side != null))
                        {
                            possibleTiles = possibleTiles.FindAll(e => e.AttribValues.Side == insertInfo.side);
                        }

                        if (possibleTiles.Any(e => e.AttribValues.Directions != null))
                        {
                            possibleTiles = possibleTiles.FindAll(e => e.AttribValues.Directions != null &&
                                                                       e.AttribValues.Directions.Contains(insertInfo.direction));
                        }
                    }
                }

                if (possibleTiles is not null && possibleTiles.Any())
                {
                    foreach (var tile in possibleTiles)
                    {
                        foreach (KeTile.RowData rowData in tile.RowList)
                        {
                            IRowData row = knittingElementForRowSearch.StateData.GetRowByIndex(rowData.RowIndex);

                            if (row.IsKnitRow)
                            {
                                row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
                                    .TryGetInternalBuffer(out var fnBuf);

                                row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
                                    .TryGetInternalBuffer(out var rnBuf);

                                // Scans both beds over the tile's needle range, inclusive at both
                                // ends. A speed setup on any needle of any knit row forces extra
                                // rows and breaks out of all three loops.
                                for (int needle = tile.FromNeedle; needle <= tile.ToNeedle; needle++)
                                {
                                    if (fnBuf[needle] is NeedleActionId.SpeedSetup or NeedleActionId.SpeedSetupNoMyF ||
                                        rnBuf[needle] is NeedleActionId.SpeedSetup or NeedleActionId.SpeedSetupNoMyF)
                                    {
                                        // there are knots => extraRows needed
                                        isExtraRow = true;
                                        break;
                                    }
                                }

                                if (isExtraRow)
                                    break;
                            }
                        }

                        if (isExtraRow)
                            break;
                    }
                }
            }

            // Find returns null when no candidate has the required IsExtraRow value; that case is
            // reported as a missing tile below.
            currTile = candidateTiles.Find(e => e.AttribValues.IsExtraRow == isExtraRow);
        }
        else
        {
            currTile = candidateTiles.First();
        }

        // Check if the selected tile is null
        if (currTile == null)
        {
            var pinPosition = (column: (uint?)newColumnId, row: insertInfo.refRow.RowId, kind: (ControlDataKind?)null);

            if (!this.noTilePinPositions.ContainsKey(regionizedKe.MetaData.Name))
            {
                this.noTilePinPositions[regionizedKe.MetaData.Name] = [];

                this.noTileList[regionizedKe.MetaData.Name] = [];
            }

            this.noTilePinPositions[regionizedKe.MetaData.Name].Add(pinPosition);

            this.noTileList[regionizedKe.MetaData.Name].Add(searchSyntaxGenerator.SearchRowById(insertInfo.refRow.RowId));

            return;
        }

        // Update isExtraRow based on the selected tile
        isExtraRow |= currTile.AttribValues.IsExtraRow;

        // If the row should not be an extra row and specific conditions are met, update localizeRow and setRow
        if (!isExtraRow && rowPlacement == KnittingRowPlacement.PatternRow && rowOffset == 0 &&
            insertInfo.isKnitOutEqualKnitDirection)
        {
            setRow = insertInfo.refRow;

            localizeRow = setRow;
            rowIndexInsert = setRow.RowIndex;
            rowIndexInsertKnitIn = rowIndexInsert;
        }

        // Knit-out spans are realigned between the inside-shape spans of the reference row and of
        // the start row. Each search takes the first span overlapping the insert span, and the
        // span is adjusted only if both searches succeed.
        if(!insertInfo.isKnitIn)
        {
            // Reposition the span, element is centered at first OutsideShape of the reference row
            var newSpans = insertInfo.refRow.GetInsideShapeSpans().ToList();

            var refSpans = setRow.GetInsideShapeSpans().ToList();

            var newIndex = -1;

            for (int index = 0; index < newSpans.Count; index++)
            {
                if (SpansOverlap(insertInfo.span, newSpans[index], false, out var overlappedSpan))
                {
                    newIndex = index;

                    break;
                }
            }

            var refIndex = -1;

            for (int index = 0; index < refSpans.Count; index++)
            {
                if (SpansOverlap(insertInfo.span, refSpans[index], false, out var overlappedSpan))
                {
                    refIndex = index;

                    break;
                }
            }

            if (newIndex >= 0 && refIndex >= 0)
            {
                if (insertInfo.direction == CarriageDirection.LeftToRight)
                {
                    // Left to right, the difference of span starts widens the span to the left.
                    // Example: starts 12 and 10 give shift 2, so span Start 20, Count 5 becomes
                    // Start 18, Count 7.
                    int shift = newSpans[newIndex].Start - refSpans[refIndex].Start;
                    insertInfo.span.Start = insertInfo.span.Start - shift;
                    insertInfo.span.Count = insertInfo.span.Count + shift;
                }
                else
                {
                    // Right to left, the difference of span ends is removed from the count.
                    // Example: ends 30 and 28 give shift 2, so Count 7 becomes 5.
                    int shift = newSpans[newIndex].Start + newSpans[newIndex].Count - (refSpans[refIndex].Start + refSpans[refIndex].Count);
                    insertInfo.span.Count = insertInfo.span.Count - shift;
                }
            }
        }

        // The visual row is recorded before insert ranges are computed, so it stays in
        // visualRowsWithKnitInOut even if the computation below fails.
        var matchInfo = new InsertedRows();
        matchInfo.visualRowNr = insertInfo.refRow.VisualRowNumber;
        matchInfo.designColor = insertInfo.designColor;
        matchInfo.ycDefinitionColor = insertInfo.ycDefinitionColor;
        visualRowsWithKnitInOut.Add(matchInfo);

        var rowsAndKennIds = new List<RowWithSymbolId>();

        var insertInfos = new InfoForInsert { insertRangesOfKe = new List<InsertInfo>(), rows = new List<RowInfo>() };

        // Failure to compute insert ranges is fatal. It reports a no-segment error, sets the
        // shared abort field and returns before any row is inserted.
        if (!ComputeInsertRanges(insertInfo, insertInfos.insertRangesOfKe, false))
        {
            AddMessage(new KIO_NoSegmentErrorMessage(regionizedKe.MetaData.Name, null));

            abort = true;

            return;
        }

        // A tile row carrying MatchKEPosition switches to matching, where the matcher builds a new
        // element fitted to the pattern instead of using the tile rows directly.
        var isMatchRequired = currTile.RowList.Find(entry => entry.SymbolId is SymbolId.MatchKEPosition) != null;

        if (isMatchRequired)
        {
            matcher.InsertInfo = new List<MatchingInsertInfo>();

            var ranges = new List<MatchingInsertInfo>();

            foreach (var range in insertInfos.insertRangesOfKe)
            {
                var rangesInfo = new MatchingInsertInfo
                {
                    countInsert = range.countInsert,
                    fromPosKe = range.fromPosKe,
                    length = range.length,
                    toPosState = range.toPosState
                };

                ranges.Add(rangesInfo);
            }

            matcher.InsertInfo = ranges;

            var refRowForMatching = insertInfo.refRow;

            // Matching normally starts at the reference row. With an offset or extra rows it uses
            // the localize row, unless the knit-in fell back to the reference row above.
            if (!knitInOverReferenced && (rowOffset > 0 || isExtraRow))
            {
                refRowForMatching = localizeRow;
            }

            bool[] knownColsPattern;

            matchingPe = matcher.MatchRange(refRowForMatching, insertInfo.span, currTile, (IModuleData)regionizedKe, out knownColsPattern, tailingTransfersAtBeginReached, -1, int.MaxValue);

            // After matching, the computed ranges are replaced by one range that copies the whole
            // matched element width, starting at the insert span's first column.
            InsertInfo ranges2 = new InsertInfo()
            {
                countInsert = 1,
                fromPosKe = 0, 
                length = matchingPe.StateData.NrOfNeedles, 
                toPosState = insertInfo.span.Start,
                designColor = insertInfo.designColor,
                ycDefinitionColor = insertInfo.ycDefinitionColor,
            };

            insertInfos.insertRangesOfKe.Clear();

            insertInfos.insertRangesOfKe.Add(ranges2);

            // knownColsPattern marks matched columns. A matched run, a gap, then another match
            // means an incomplete match: [false, true, true, false, true] records a warning,
            // [true, true, false] does not. No matched column at all records a not-matched warning
            // instead.
            if (knownColsPattern.Any(x => x))
            {
                var active = false;

                var rangeReached = false;

                foreach (bool col in knownColsPattern)
                {
                    if (col && !active)
                    {
                        active = true;
                    }

                    if (!col && !rangeReached && active)
                    {
                        rangeReached = true;
                    }

                    if (col && rangeReached)
                    {
                        var currentPinPosition = (column: (uint?)State.GetColumnByIndex(insertInfo.span.Start).ColumnId, row: insertInfo.refRow.RowId, kind: (ControlDataKind?)null);

                        this.incompleteMatchPinPositions.Add(currentPinPosition);

                        this.incompleteMatchList.Add(searchSyntaxGenerator.SearchRowById(insertInfo.refRow.RowId));

                        break;
                    }
                }
            }
            else
            {
                var currentPinPosition = (column: (uint?)State.GetColumnByIndex(insertInfo.span.Start).ColumnId, row: insertInfo.refRow.RowId, kind: (ControlDataKind?)null);

                this.notMatchedPinPositions.Add(currentPinPosition);

                this.noMatchList.Add(searchSyntaxGenerator.SearchRowById(insertInfo.refRow.RowId));
            }

            foreach (var rowOfPe in matchingPe.StateData.Rows)
            {
                // Only rows of the matched element that carry MatchingRowInfo metadata are used. A
                // null metadata value leaves the symbol at its default.
                var matchingRowInfo = rowOfPe.MetaData.GetCustomMetaData("MatchingRowInfo");

                if (matchingRowInfo != null)
                {
                    var item = new RowWithSymbolId();

                    if (matchingRowInfo.Value != null)
                        item.symbolId = (SymbolId)matchingRowInfo.Value;

                    item.row = rowOfPe;

                    rowsAndKennIds.Add(item);
                }
            }
        }
        else
        {
            // Without matching, every tile row with a symbol other than 0 and MatchingKEComplete
            // is taken from the element's state data.
            foreach (var tileRow in currTile.RowList.Where(e => e.SymbolId != 0 && e.SymbolId != SymbolId.MatchingKEComplete))
            {
                var item = new RowWithSymbolId();
                item.symbolId = tileRow.SymbolId;
                item.row = regionizedKe.StateData.GetRowByIndex(tileRow.RowIndex);

                rowsAndKennIds.Add(item);
            }
        }

        // A detached copy of the reference row, taken before any insertion changes the state. It
        // is the source of the control data copied into every row inserted below.
        this.savedRefRow = ((IStateDataBase)State).CreateUnattachedRow(false);

        insertInfo.refRow.CopyTo(this.savedRefRow, true);

        var kickBackAssigned = false;

        var foundTransfer = false;

        foreach (var rowAndKennId in rowsAndKennIds)
        {
            // Only the first SpeedModifyStart row is handled. Its element data is written into the
            // reference row itself, and for knit-in setRow is recorded as inserted for this
            // reference row.
            if (rowAndKennId.symbolId == SymbolId.SpeedModifyStart)
            {
                var tmpRowInfo = new RowInfo();

                tmpRowInfo.rowInPattern = insertInfo.refRow;
                tmpRowInfo.rowInKe = new RowWithSymbolId();
                tmpRowInfo.rowInKe.row = rowAndKennId.row;
                tmpRowInfo.rowInKe.symbolId = rowAndKennId.symbolId;

                insertInfos.rows.Clear();
                insertInfos.rows.Add(tmpRowInfo);

                SetKeDataToPattern(insertInfos, isMatchRequired, insertInfo.isKnitIn, false, insertInfo.isPlating, insertInfo.isAutarkic, false, isOverwriteOtherColors);

                if (insertInfo.isKnitIn)
                {
                    var insertedKnitInRow = new InsertedKnitInRow
                        { insertedRow = setRow, refRow = insertInfo.refRow };

                    knitInRowsAlreadyInserted.Add(insertedKnitInRow);
                }

                CheckStitchLength(insertInfo, insertInfos);

                // Extra rows skip the knot record for the reference row; the insertion loops below
                // create knot records on inserted rows instead.
                if (isExtraRow)
                    break;

                var keyOrIdRotaFront = currentItem.KnitOut.GetBindingOrKnotAtColorFieldEndKnittingElement();

                var keyOrIdRotaBack = currentItem.KnitIn.GetBindingOrKnotAtColorFieldBeginKnittingElement();

                var knotColumnOffset = currentItem.KnitIn.GetKnotColumnOffset();

                var knotColumnOffsetRaus = currentItem.KnitOut.GetKnotColumnOffset();

                refRowsForKnots.Add(new RowForKnot
                {row = insertInfo.refRow, colorFieldRefRow = insertInfo.refRow, isBegin = !insertInfo.isKnitIn, isProtectionRow = false, side = insertInfo.side, designColor = insertInfo.designColor, ycColor = insertInfo.ycDefinitionColor, singleDesignColor = tableItemColor, singleYcColor = insertInfo.tableItemYc.Key, keyOrId = insertInfo.isKnitIn ? keyOrIdRotaBack : keyOrIdRotaFront, horizontalOffset = insertInfo.isKnitIn ? knotColumnOffset : knotColumnOffsetRaus, verticalOffset = 0, isExtraRow = false, refPos = insertInfo.posKickBack });

                break;
            }
        }

        // Attribute rows start at the reference row. Each MainRow takes the current one, and each
        // ContinueRow advances it to the row that row's data was written into.
        var currentRowAttrib = insertInfo.refRow.RowId;

        List<uint> rowsForAttribs = new List<uint>();

        foreach (var rowAndKennId in rowsAndKennIds)
        {
            if (rowAndKennId.symbolId == SymbolId.MainRow)
            {
                rowsForAttribs.Add(currentRowAttrib);

                continue;
            }

            if (rowAndKennId.symbolId == SymbolId.ContinueRow)
            {
                IRowData row;

                // Continue rows are written into existing rows rather than inserted. Each one
                // takes the next row after the previous overwrite row, starting from setRow, and
                // insertInfo.overWriteRow carries the position between them.
                if (insertInfo.overWriteRow == null)
                {
                    row = GetNextOverwriteRow(setRow, insertInfo.ycDefinitionColor);

                    insertInfo.overWriteRow = row;
                }
                else
                {
                    row = GetNextOverwriteRow(insertInfo.overWriteRow, insertInfo.ycDefinitionColor);

                    insertInfo.overWriteRow = row;
                }

                if (row == null)
                {
                    // no more ContinueRows available, do nothing
                    continue;
                }

                currentRowAttrib = row.RowId;

                var tmpRowInfo = new RowInfo()
                {
                    rowInPattern = row,

                    rowInKe = new RowWithSymbolId()
                    { 
                        row = rowAndKennId.row, 
                        symbolId = rowAndKennId.symbolId
                    }
                };

                insertInfos.rows.Clear();
                insertInfos.rows.Add(tmpRowInfo);

                SetKeDataToPattern(insertInfos, isMatchRequired, insertInfo.isKnitIn, false, insertInfo.isPlating, insertInfo.isAutarkic, false, false);
            }
        }

        if (insertInfo.isKnitIn)
        {
            // Knit-in rows are consumed last-first. Reversing rowsForAttribs at the same time
            // keeps its entries aligned with the MainRows in the reversed list.
            rowsAndKennIds.Reverse();

            rowsForAttribs.Reverse();
        }
        else if(insertInfo.doKickBack)
        {
            // Kick-back is cancelled if any following row in the same visual row has a YC colour
            // range overlapping the insert span. The scan stops at the first row of another visual
            // row or at the end of the state.
            var vis = insertInfo.refRow.VisualRowNumber;

            var idx = insertInfo.refRow.RowIndex + 1;

            if (idx < State.NrOfRows)
            {
                IRowData nextRowRef = State.GetRowByIndex(idx);

                var visNextRow = nextRowRef.VisualRowNumber;

                while(visNextRow == vis)
                {
                    var ranges = (List<YcRangeInfo>)nextRowRef.MetaData.GetCustomMetaData("YcColorRanges")?.Value;

                    if (ranges != null)
                    {
                        if (ranges.Any(r => SpansOverlap(r.Span, insertInfo.span, true, out var _)))
                        {
                            insertInfo.doKickBack = false;
                        }
                    }

                    idx++;

                    if (idx >= State.NrOfRows)
                        break;

                    nextRowRef = State.GetRowByIndex(idx);
                    visNextRow = nextRowRef.VisualRowNumber;
                }
            }
        }

        var debugCount = 0;

        // Index of the first SpeedModifyStart entry, after the knit-in reversal, or -1 if there is
        // none. Rows before it and rows after it are placed differently below.
        var placeKnitOutRowsBeforeReferenceRow = rowsAndKennIds.FindIndex(e => e.symbolId == SymbolId.SpeedModifyStart);

        IRowData nextRow = null;

        // For knit-out, the knit MainRows are counted (only those after the SpeedModifyStart entry
        // when it exists). isWasteRow starts true and toggles per counted row, so an even non-zero
        // count flips the start direction. Example: 2 knit rows flip it, 3 do not.
        if (!insertInfo.isKnitIn)
        {
            bool isWasteRow = true;

            int cntKnitRows = 0;

            foreach (var rowAndKennId in rowsAndKennIds)
            {
                if (rowAndKennId.symbolId == SymbolId.MainRow)
                {
                    if (placeKnitOutRowsBeforeReferenceRow != -1)
                    {
                        if (debugCount > placeKnitOutRowsBeforeReferenceRow && rowAndKennId.row.IsKnitRow)
                        {
                            isWasteRow = !isWasteRow;

                            cntKnitRows++;
                        }
                    }
                    else
                    {
                        if (rowAndKennId.row.IsKnitRow)
                        {
                            isWasteRow = !isWasteRow;

                            cntKnitRows++;
                        }
                    }
                }

                debugCount++;
            }

            if (cntKnitRows > 0 && isWasteRow)
            {
                direction = direction != CarriageDirection.RightToLeft ? CarriageDirection.RightToLeft : CarriageDirection.LeftToRight;
            }

            debugCount = 0;
        }

        var knotAssigned = false;

        // debugCount serves as the position in rowsAndKennIds and is reset before each pass.
        if (placeKnitOutRowsBeforeReferenceRow != -1)
        {
            var attribIndex = 0;

            var knitRowsAfterReferenceRow = 0;

            foreach (var rowAndKennId in rowsAndKennIds)
            {
                if (rowAndKennId.symbolId == SymbolId.MainRow && insertInfo.isKnitIn &&
                    debugCount >= placeKnitOutRowsBeforeReferenceRow && rowAndKennId.row.IsKnitRow)
                {
                    knitRowsAfterReferenceRow++;
                }

                debugCount++;
            }

            // For knit-in, an even, non-zero number of knit MainRows at or after the
            // SpeedModifyStart index flips the starting direction.
            if (knitRowsAfterReferenceRow > 0 && knitRowsAfterReferenceRow % 2 == 0)
            {
                direction = direction != CarriageDirection.RightToLeft ? CarriageDirection.RightToLeft : CarriageDirection.LeftToRight;
            }

            debugCount = 0;

            foreach (var rowAndKennId in rowsAndKennIds)
            {
                if (rowAndKennId.symbolId == SymbolId.MainRow)
                {
                    if (insertInfo.isKnitIn)
                    {
                        // Knit-in rows before the SpeedModifyStart entry go at their attribute
                        // row, looked up by id because earlier insertions shift indices. Later
                        // rows go at the fixed knit-in insertion index, and the first of them
                        // becomes nextRow for kick-back.
                        if (debugCount < placeKnitOutRowsBeforeReferenceRow)
                        {
                            currentRowAttrib = rowsForAttribs[attribIndex++];

                            var rowIndexAttrib = State.GetRowByUid(currentRowAttrib).RowIndex;

                            setRow = ((IStateDataBase)State).InsertRows(rowIndexAttrib, 1, true, false, false).First();

                            CopyControlDataFromOrgRowToInsertedRow(this.savedRefRow, setRow);
                        }
                        else
                        {
                            State.GetRowByIndex(rowIndexInsertKnitIn);

                            setRow = ((IStateDataBase)State).InsertRows(rowIndexInsertKnitIn, 1, false, false, false).First();

                            CopyControlDataFromOrgRowToInsertedRow(this.savedRefRow, setRow);

                            if (!foundTransfer)
                            {
                                nextRow = setRow;
                                foundTransfer = true;
                            }
                        }

                        var insertedKnitInRow = new InsertedKnitInRow
                            { insertedRow = setRow, refRow = insertInfo.refRow };

                        knitInRowsAlreadyInserted.Add(insertedKnitInRow);

                        insertedRows.Add(setRow);
                    }
                    else
                    {
                        // Knit-out rows before the SpeedModifyStart entry are inserted at the
                        // reference row's current index. Later rows go at the tracked index, which
                        // then moves to the inserted row so the next one is placed relative to it.
                        if (debugCount < placeKnitOutRowsBeforeReferenceRow)
                        {
                            setRow = ((IStateDataBase)State).InsertRows(insertInfo.refRow.RowIndex, 1, false, false, false).First();

                            CopyControlDataFromOrgRowToInsertedRow(this.savedRefRow, setRow);
                        }
                        else
                        {
                            setRow = ((IStateDataBase)State).InsertRows(rowIndexInsertKnitIn, 1, true, false, false).First();

                            CopyControlDataFromOrgRowToInsertedRow(this.savedRefRow, setRow);

                            // When both indices were equal, rowIndexInsert follows the inserted
                            // row so the two keep pointing at the same row.
                            if (rowIndexInsert == rowIndexInsertKnitIn)
                            {
                                // getting row needs its original reference
                                rowIndexInsert = setRow.RowIndex;
                            }

                            rowIndexInsertKnitIn = setRow.RowIndex;

                            if (!foundTransfer)
                            {
                                nextRow = setRow;
                            }
                        }

                        insertedRows.Add(setRow);

                        var insertedKnitOutRow = new KnitOutRowInfo
                            { rowInserted = setRow, shiftValue = shiftValue };

                        knitOutRowsAlreadyInserted.Add(insertedKnitOutRow);

                        foundTransfer = true;
                    }

                    // The first knit row of this insertion gets a knot record. An existing record
                    // with the same table YC, the same begin flag and the same colour field
                    // reference row that lies below setRow is updated; otherwise a new record is
                    // added.
                    if (!knotAssigned && rowAndKennId.row.IsKnitRow)
                    {
                        var keyOrIdRotaFront = currentItem.KnitOut.GetBindingOrKnotAtColorFieldEndKnittingElement();

                        var keyOrIdRotaBack = currentItem.KnitIn.GetBindingOrKnotAtColorFieldBeginKnittingElement();

                        var knotColumnOffset = currentItem.KnitIn.GetKnotColumnOffset();

                        var knotColumnOffsetRaus = currentItem.KnitOut.GetKnotColumnOffset();

                        var foundRowForKnot = refRowsForKnots.FirstOrDefault(x => x.singleYcColor.Key == insertInfo.tableItemYc.Key.Key && x.isBegin == !insertInfo.isKnitIn && x.colorFieldRefRow == insertInfo.refRow && x.row.RowIndex > setRow.RowIndex);

                        var isNewRow = foundRowForKnot == null;

                        if (foundRowForKnot == null)
                        {
                            foundRowForKnot = new RowForKnot();
                        }

                        foundRowForKnot.row = setRow;
                        foundRowForKnot.colorFieldRefRow = insertInfo.refRow;
                        foundRowForKnot.isBegin = !insertInfo.isKnitIn;
                        foundRowForKnot.isProtectionRow = false;
                        foundRowForKnot.side = insertInfo.side;
                        foundRowForKnot.designColor = insertInfo.designColor;
                        foundRowForKnot.ycColor = insertInfo.ycDefinitionColor;
                        foundRowForKnot.singleDesignColor = tableItemColor;
                        foundRowForKnot.singleYcColor = insertInfo.tableItemYc.Key;
                        foundRowForKnot.keyOrId = insertInfo.isKnitIn ? keyOrIdRotaBack : keyOrIdRotaFront;
                        foundRowForKnot.isExtraRow = isExtraRow;
                        foundRowForKnot.horizontalOffset = insertInfo.isKnitIn ? knotColumnOffset : knotColumnOffsetRaus;
                        foundRowForKnot.verticalOffset = 0;

                        if (isNewRow)
                        {
                            refRowsForKnots.Add(foundRowForKnot);
                        }

                        knotAssigned = true;
                    }

                    // Outside-form information comes from the neighbouring row on the reference
                    // side: the next row for knit-in and the previous row for knit-out.
                    var outsideRow = insertInfo.isKnitIn
                        ? ((IStateDataBase)State).GetNextRow(setRow)
                        : ((IStateDataBase)State).GetPreviousRow(setRow);

                    sharedMethods.CopyOutsideFormInformation(outsideRow, setRow, insertInfo.isFullWidth, insertInfo.fabricPieceNumber);

                    var kickBackAssignedLocal = insertInfo.doKickBack;

                    // Each knit row gets the current direction and then flips it, so consecutive
                    // knit rows alternate. Non-knit rows keep the direction and never carry
                    // kick-back.
                    if (rowAndKennId.row.IsKnitRow)
                    {
                        var carriageDirection = setRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection)
                            .GetWriteable();

                        carriageDirection.SetCarriageDirectionInstruction(direction);

                        setRow.Set(ControlDataKind.CarriageDirection, carriageDirection);

                        direction = direction != CarriageDirection.RightToLeft ? CarriageDirection.RightToLeft : CarriageDirection.LeftToRight;
                    }
                    else
                    {
                        kickBackAssignedLocal = false;
                    }

                    var tmpRowInfo = new RowInfo()
                    {
                        rowInPattern = setRow,

                        rowInKe = new RowWithSymbolId()
                        {
                            row = rowAndKennId.row, 
                            symbolId = rowAndKennId.symbolId
                        },
                    };

                    insertInfos.rows.Clear();
                    insertInfos.rows.Add(tmpRowInfo);

                    SetKeDataToPattern(insertInfos, isMatchRequired, insertInfo.isKnitIn, false, insertInfo.isPlating, insertInfo.isAutarkic, true, false);

                    // At most one kick-back entry per call. It is bound to nextRow, the first
                    // inserted row, and to the visual row of the start row.
                    if (kickBackAssignedLocal && !kickBackAssigned && nextRow != null)
                    {
                        var tmp = new InsertInfoKickBack()
                        {
                            designColor = insertInfo.designColor,
                            ycDefinitionColor = insertInfo.ycDefinitionColor,
                            isKnitIn = insertInfo.isKnitIn,
                            posKickBack = insertInfo.posKickBack,

                            row = nextRow,
                            vRowIndex = actualVisualRow,
                            isPlating = insertInfo.isPlating,
                            isAutarkic = insertInfo.isAutarkic,
                            direction = insertInfo.direction,
                            isLeft = side == AttribSide.LeftSide
                        };

                        rowsWithKickBack.Add(tmp);

                        kickBackAssigned = true;
                    }

                    // Full-width insertions record a pin position for every inserted row that is
                    // not a transfer row.
                    if (insertInfo.isFullWidth && setRow.IsTransferRow is false)
                    {
                        var currentPinPosition = (column: (uint?)State.GetColumnByIndex(insertInfo.span.Start).ColumnId, row: setRow.RowId, kind: (ControlDataKind?)null);

                        this.fullWidthPinPositions.Add(currentPinPosition);

                        this.fullWidthList.Add(searchSyntaxGenerator.SearchRowById(setRow.RowId));
                    }
                }

                debugCount++;
            }
        }
        else
        {
            // Without a SpeedModifyStart entry every MainRow is inserted at the tracked index,
            // with the third InsertRows argument true only for knit-out.
            foreach (var rowAndKennId in rowsAndKennIds)
            {
                if (rowAndKennId.symbolId == SymbolId.MainRow)
                {
                    if (insertInfo.isKnitIn)
                    {
                        State.GetRowByIndex(rowIndexInsertKnitIn);

                        setRow = ((IStateDataBase)State).InsertRows(rowIndexInsertKnitIn, 1, isKnitOut, false, false).First();

                        CopyControlDataFromOrgRowToInsertedRow(this.savedRefRow, setRow);

                        var insertedKnitInRow = new InsertedKnitInRow
                            { insertedRow = setRow, refRow = insertInfo.refRow };

                        knitInRowsAlreadyInserted.Add(insertedKnitInRow);
                    }
                    else
                    {
                        setRow = ((IStateDataBase)State).InsertRows(rowIndexInsertKnitIn, 1, isKnitOut, false, false).First();

                        CopyControlDataFromOrgRowToInsertedRow(this.savedRefRow, setRow);

                        // Same tracking as above: knit-out rows chain after the previously
                        // inserted row, and rowIndexInsert follows while the two indices are
                        // equal.
                        if (rowIndexInsert == rowIndexInsertKnitIn)
                        {
                            // getting row needs its original reference
                            rowIndexInsert = setRow.RowIndex;
                        }

                        rowIndexInsertKnitIn = setRow.RowIndex;

                        var insertedKnitOutRow = new KnitOutRowInfo
                            { rowInserted = setRow, shiftValue = shiftValue };

                        knitOutRowsAlreadyInserted.Add(insertedKnitOutRow);
                    }

                    insertedRows.Add(setRow);

                    if (!foundTransfer)
                    {
                        nextRow = setRow;
                        foundTransfer = true;
                    }

                    var outsideRow = insertInfo.isKnitIn
                        ? ((IStateDataBase)State).GetNextRow(setRow)
                        : ((IStateDataBase)State).GetPreviousRow(setRow);

                    sharedMethods.CopyOutsideFormInformation(outsideRow, setRow, insertInfo.isFullWidth, insertInfo.fabricPieceNumber);

                    var kickBackAssignedLocal = insertInfo.doKickBack;

                    if (rowAndKennId.row.IsKnitRow)
                    {
                        var carriageDirection = setRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection)
                            .GetWriteable();

                        // In this path every knit row gets the requested direction unchanged,
                        // unlike the alternating direction used with a SpeedModifyStart entry.
                        carriageDirection.SetCarriageDirectionInstruction(insertInfo.direction);

                        setRow.Set(ControlDataKind.CarriageDirection, carriageDirection);

                        if (!knotAssigned)
                        {
                            var keyOrIdRotaFront = currentItem.KnitOut.GetBindingOrKnotAtColorFieldEndKnittingElement();

                            var keyOrIdRotaBack = currentItem.KnitIn.GetBindingOrKnotAtColorFieldBeginKnittingElement();

                            var knotColumnOffset = currentItem.KnitIn.GetKnotColumnOffset();

                            var knotColumnOffsetRaus = currentItem.KnitOut.GetKnotColumnOffset();

                            // Unlike the lookup above, this one does not compare the table YC, so
                            // any record with the same begin flag and colour field reference row
                            // below setRow is reused.
                            var foundRowForKnot = refRowsForKnots.FirstOrDefault(x => x.isBegin == !insertInfo.isKnitIn && x.colorFieldRefRow == insertInfo.refRow && x.row.RowIndex > setRow.RowIndex);

                            var isNewRow = foundRowForKnot == null;

                            if (foundRowForKnot == null)
                            {
                                foundRowForKnot = new RowForKnot();
                            }

                            foundRowForKnot.row = setRow;
                            foundRowForKnot.colorFieldRefRow = insertInfo.refRow;
                            foundRowForKnot.isBegin = !insertInfo.isKnitIn;
                            foundRowForKnot.isProtectionRow = false;
                            foundRowForKnot.side = insertInfo.side;
                            foundRowForKnot.designColor = insertInfo.designColor;
                            foundRowForKnot.ycColor = insertInfo.ycDefinitionColor;
                            foundRowForKnot.singleDesignColor = tableItemColor;
                            foundRowForKnot.singleYcColor = insertInfo.tableItemYc.Key;
                            foundRowForKnot.keyOrId = insertInfo.isKnitIn ? keyOrIdRotaBack : keyOrIdRotaFront;
                            foundRowForKnot.isExtraRow = isExtraRow;
                            foundRowForKnot.horizontalOffset = insertInfo.isKnitIn ? knotColumnOffset : knotColumnOffsetRaus;
                            foundRowForKnot.verticalOffset = 0;

                            if (isNewRow)
                            {
                                refRowsForKnots.Add(foundRowForKnot);
                            }

                            knotAssigned = true;
                        }
                    }
                    else
                    {
                        kickBackAssignedLocal = false;
                    }

                    var tmpRowInfo = new RowInfo()
                    {
                        rowInPattern = setRow,

                        rowInKe = new RowWithSymbolId()
                        {
                            row = rowAndKennId.row, 
                            symbolId = rowAndKennId.symbolId
                        },
                    };

                    insertInfos.rows.Clear();
                    insertInfos.rows.Add(tmpRowInfo);

                    SetKeDataToPattern(insertInfos, isMatchRequired, insertInfo.isKnitIn, false, insertInfo.isPlating, insertInfo.isAutarkic, true, false);

                    if (kickBackAssignedLocal && !kickBackAssigned && nextRow != null)
                    {
                        var tmp = new InsertInfoKickBack()
                        {
                            designColor = insertInfo.designColor,
                            ycDefinitionColor = insertInfo.ycDefinitionColor,
                            isKnitIn = insertInfo.isKnitIn,
                            posKickBack = insertInfo.posKickBack,

                            row = nextRow,
                            vRowIndex = actualVisualRow,
                            isPlating = insertInfo.isPlating,
                            isAutarkic = insertInfo.isAutarkic,
                            direction = insertInfo.direction,
                            isLeft = side == AttribSide.LeftSide
                        };

                        rowsWithKickBack.Add(tmp);

                        kickBackAssigned = true;
                    }
                }

                debugCount++;
            }
        }

        foreach (var rowAndKennId in rowsAndKennIds.Where(e => e.symbolId == SymbolId.CastOffRow))
        {
            // Visual row ranges are rebuilt because the insertions above shifted row indices.
            visualRowRanges = State.GetVisualRowRanges(0, State.NrOfRows - 1);

            // Cast-off rows go rowDistance visual rows from the start row, one more for knit-out.
            // Example: visual row 4 with distance 2 gives 6 for knit-in and 7 for knit-out.
            var castOffVisualRow = actualVisualRow + rowDistance;

            if (!insertInfo.isKnitIn)
            {
                castOffVisualRow++;
            }

            int castOffRowIndex;

            // Past the last visual row, the cast-off row is inserted at the last row of the final
            // visual row with the third argument true; otherwise it goes at the first row of the
            // target visual row.
            if (castOffVisualRow >= visualRowRanges.Length)
            {
                castOffRowIndex = visualRowRanges.Last().To;

                setRow = ((IStateDataBase)State).InsertRows(castOffRowIndex, 1, true, false, false).First();

                CopyControlDataFromOrgRowToInsertedRow(this.savedRefRow, setRow);
            }
            else
            {
                castOffRowIndex = visualRowRanges.ElementAt(castOffVisualRow).From;

                State.GetRowByIndex(castOffRowIndex);

                setRow = ((IStateDataBase)State).InsertRows(castOffRowIndex, 1, false, false, false).First();

                CopyControlDataFromOrgRowToInsertedRow(this.savedRefRow, setRow);
            }

            insertedRows.Add(setRow);

            if (insertInfo.isKnitIn)
            {
                var insertedKnitInRow = new InsertedKnitInRow
                    { insertedRow = setRow, refRow = insertInfo.refRow };

                knitInRowsAlreadyInserted.Add(insertedKnitInRow);
            }
            else
            {
                var insertedKnitOutRow = new KnitOutRowInfo
                    { rowInserted = setRow, shiftValue = shiftValue };

                knitOutRowsAlreadyInserted.Add(insertedKnitOutRow);
            }

            var outsideRow = insertInfo.isKnitIn
                ? ((IStateDataBase)State).GetNextRow(setRow)
                : ((IStateDataBase)State).GetPreviousRow(setRow);

            sharedMethods.CopyOutsideFormInformation(outsideRow, setRow, insertInfo.isFullWidth, insertInfo.fabricPieceNumber);

            if (rowAndKennId.row.IsKnitRow)
            {
                var carriageDirection = setRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection)
                    .GetWriteable();

                carriageDirection.SetCarriageDirectionInstruction(insertInfo.direction);

                setRow.Set(ControlDataKind.CarriageDirection, carriageDirection);
            }

            var tmpRowInfo = new RowInfo()
            {
                rowInPattern = setRow,

                rowInKe = new RowWithSymbolId()
                {
                    row = rowAndKennId.row, 
                    symbolId = rowAndKennId.symbolId
                },
            };

            // The rows list is not cleared here, so each SetKeDataToPattern call also receives the
            // row entries added earlier in this call.
            insertInfos.rows.Add(tmpRowInfo);

            SetKeDataToPattern(insertInfos, isMatchRequired, insertInfo.isKnitIn, false, insertInfo.isPlating, insertInfo.isAutarkic, true, false);

            rowsWithCastOff.Add(setRow);
        }

        // shiftValue is shared across calls and copied into each knit-out record. Knit-in lowers
        // it and knit-out raises it, by 2 for interlock and by 1 otherwise.
        if (SinglePattern.KnittingTechnology == KnittingTechnology.Interlock)
        {
            if (insertInfo.isKnitIn)
                shiftValue -= 2;
            else
                shiftValue += 2;
        }
        else
        {
            if (insertInfo.isKnitIn)
                shiftValue -= 1;
            else
                shiftValue += 1;
        }

        var empty = tableColorParameter[Key16.Empty];

        var main = tableColorParameter[(Key16)currentItem.MainIndex];

        // Rule key built from the placed element's unflagged key, keeping the requested element's
        // technology and mirror kind.
        var ruleKey = new UnionKeKeyOrId(regionizedKe.Key.UnFlaggedKey, keyOrId.KnittingTechnology, keyOrId.MirrorKind);

        // adjust actual row (marker editor)
        if (insertInfo.isKnitIn)
        {
            // The key is written to the first entry that has an element set: the colour's own
            // entry, then the main colour's entry, then the empty-colour entry if its element is
            // non-empty.
            if (currentItem.KnitIn.KnittingElement != null)
                currentItem.KnitIn.KnittingElement = ruleKey;
            else if (main.KnitIn.KnittingElement != null)
                main.KnitIn.KnittingElement = ruleKey;
            else if (empty.KnitIn.KnittingElement != null && !empty.KnitIn.KnittingElement.Value.IsEmpty)
                empty.KnitIn.KnittingElement = ruleKey;
        }
        else
        {
            if (currentItem.KnitOut.KnittingElement != null)
                currentItem.KnitOut.KnittingElement = ruleKey;
            else if (main.KnitOut.KnittingElement != null)
                main.KnitOut.KnittingElement = ruleKey;
            else if (empty.KnitOut.KnittingElement != null && !empty.KnitOut.KnittingElement.Value.IsEmpty)
                empty.KnitOut.KnittingElement = ruleKey;
        }

        // Row span for the allocation recalculation: for knit-in from the last inserted start row
        // down to the reference row, for knit-out from the reference row to the last inserted row.
        var col1 = insertInfo.isKnitIn ? setRow.RowIndex : insertInfo.refRow.RowIndex;
        var col2 = insertInfo.isKnitIn ? insertInfo.refRow.RowIndex : setRow.RowIndex;

        // The second argument is true when the machine has more than two needle beds.
        allocCalc.Calculate(State, mcAttrib.NeedleBed.Count > 2, mcAttrib.NeedleBed.IsAdditionalBedDivisible, false, col1, col2, false);
    }
}
