using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.Dialogs.Common;
using Phx.Translation;

namespace Phx.Components.Business
{
    /// <summary>Handling of Shapepositioning in Pattern.</summary>
    class KwShapePositioningToPattern : IKwShapePositioningToPattern
    {
        /// <summary>
        /// Short sign of the evidence messages for formpiece errors.
        /// </summary>
        private const int KwbErrorIdFormpieceError = 536576;

        /// <summary>
        /// Reserved formpiece key with the highest value.
        /// </summary>
        public static Key16 KeyForStart = (Key16)(ushort)0xFFFF;

        /// <summary>Checks the dialog settings of the shapes to position for wrong layer definitions and shows an error if found.</summary>
        /// <param name="singlePattern">Whole Pattern containing the formpieces.</param>
        /// <param name="state">Pattern State Data.</param>
        /// <param name="shapesToPosition">Shapes to position with their layer settings.</param>
        /// <returns>True if the settings are valid.</returns>
        public static bool CheckShapeAndformPiecesDialogSettings(ISinglePatternData singlePattern, IStateDataBase state, ShapePositioningData[,] shapesToPosition)
        {
            //checking shape for wrong settings only:
            int rows = shapesToPosition.GetLength(0);
            // Visits every grid cell and, inside a cell, every elementary cell that holds a shape,
            // tracking which of the two layers L0 and L1 earlier entries of the same cell already
            // took. A fold entry or an undivided L0L1 entry must be the first occupant and claims
            // both layers, while plain L0 and L1 entries may each appear once. For example, L0
            // then L1 passes, but L0 then L0L1 fails, and so do two L1 entries. The first cell
            // that breaks a rule shows an error box and makes the method return false at once.
            int columns = shapesToPosition.GetLength(1);

            for (int rowInput = 0; rowInput < rows; rowInput++)
            {
                for (int columnInput = 0; columnInput < columns; columnInput++)
                {
                    if (shapesToPosition[rowInput, columnInput] != null && shapesToPosition[rowInput, columnInput].ContainsShape())
                    {
                        // Occupancy starts over for each grid cell, so layers can only conflict
                        // between entries of the same cell.
                        bool itemL0Used = false;
                        bool itemL1Used = false;
                        foreach (ShapePositioningData.ShapeInfoElementaryCell info in shapesToPosition[rowInput, columnInput].AllShapeInfoElementaryCell)
                        {
                            if (info.SingleShape != null)
                            {
                                // Any non-null fold flag marks a folded shape, whichever side it
                                // folds to.
                                if (info.FoldForLeftSideSingleShape != null)
                                {
                                    if (itemL0Used || itemL1Used)
                                    {
                                        // Row and column are passed 1-based so the message matches
                                        // what the user sees; every error branch below does the
                                        // same.
                                        string message = new KWB_LayerDefinitionForShapeWrongMessage(rowInput + 1, columnInput + 1, null).TranslatedMessage;
                                        string Caption = TranslationManager.Translation["Error"].ToString();
                                        PhxMessageBox.Show(message, Caption, MessageBoxButton.OK, (MessageBoxImage)MessageBoxIcon.Hand);
                                        return false;
                                    }

                                    // fold should only be possible if there is no other shape
                                    if (info.LayerToPlaceSingleShape != KwLayer.L0L1)
                                    {
                                        string message = new KWB_LayerDefinitionForShapeWrongMessage(rowInput + 1, columnInput + 1, null).TranslatedMessage;
                                        string Caption = TranslationManager.Translation["Error"].ToString();
                                        PhxMessageBox.Show(message, Caption, MessageBoxButton.OK, (MessageBoxImage)MessageBoxIcon.Hand);
                                        return false;
                                    }

                                    // A fold takes both layers, so any later entry in this cell
                                    // fails one of the checks.
                                    itemL0Used = true;
                                    itemL1Used = true;
                                }
                                else
                                {
                                    // Check if on layer undefined only is used
                                    if (info.LayerToPlaceSingleShape == KwLayer.L0L1)
                                    {
                                        // An undivided L0L1 shape must be alone in its cell; it
                                        // fails when an earlier entry already took either layer.
                                        if (itemL0Used || itemL1Used)
                                        {
                                            string message = new KWB_LayerDefinitionForShapeWrongMessage(rowInput + 1, columnInput + 1, null).TranslatedMessage;
                                            string Caption = TranslationManager.Translation["Error"].ToString();
                                            PhxMessageBox.Show(message, Caption, MessageBoxButton.OK, (MessageBoxImage)MessageBoxIcon.Hand);
                                            return false;
                                        }
                                        itemL0Used = true;
                                        itemL1Used = true;
                                    }

                                    // Layer 0
                                    if (info.LayerToPlaceSingleShape == KwLayer.L0)
                                    {
                                        // Rejects a second L0 entry, and also an L0 entry that
                                        // follows a fold or an L0L1 entry, because those set both
                                        // flags.
                                        if (itemL0Used)
                                        {
                                            string message = new KWB_LayerDefinitionForShapeWrongMessage(rowInput + 1, columnInput + 1, null).TranslatedMessage;
                                            string Caption = TranslationManager.Translation["Error"].ToString();
                                            PhxMessageBox.Show(message, Caption, MessageBoxButton.OK, (MessageBoxImage)MessageBoxIcon.Hand);
                                            return false;
                                        }
                                        else
                                        {
                                            itemL0Used = true;
                                        }
                                    }

                                    // Layer 1
                                    if (info.LayerToPlaceSingleShape == KwLayer.L1)
                                    {
                                        // Same rule as for L0: a second L1 entry, or one after a
                                        // fold or L0L1 entry, is rejected.
                                        if (itemL1Used)
                                        {
                                            string message = new KWB_LayerDefinitionForShapeWrongMessage(rowInput + 1, columnInput + 1, null).TranslatedMessage;
                                            string Caption = TranslationManager.Translation["Error"].ToString();
                                            PhxMessageBox.Show(message, Caption, MessageBoxButton.OK, (MessageBoxImage)MessageBoxIcon.Hand);
                                            return false;
                                        }
                                        else
                                        {
                                            itemL1Used = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached only when no cell broke a rule; a grid made only of null cells or cells
            // without shapes also passes.
            return true;
        }

        /// <summary>checks existing pattern for formpieces without error and returns position of the formpieces at grid positioned by left and right top edge.</summary>
        /// <param name="singlePattern">Whole Pattern containing the formpieces.</param>
        /// <param name="state">Pattern State Data.</param>
        /// <returns>Grid Positions of Shapes.</returns>
        public static FormPiecePositionInfo[,]? GetExistingFormPiecePositionInfo(ISinglePatternData singlePattern, IStateDataBase state)
        {
            // Position infos are read from the pattern's design state with both boolean options
            // false. A null list makes the whole result null.
            IList<FormPiecePositionInfo>? formPieces = DependencyInjectionFactory.GetInstance<IKwFormPiecePatternHanding>().GetAllFormPiecePositionInfos(singlePattern, singlePattern.DesignState, false, false);
            if (formPieces == null)
            {
                return null;
            }

            // One formpiece with inconsistent data is enough to give up, so callers receive either
            // a complete grid or null.
            foreach (FormPiecePositionInfo formpiece in formPieces)
            {
                if (!formpiece.IsFormPieceDataWithoutError)
                {
                    return null;
                }
            }

            // Maps each formpiece to the other formpieces whose vertical extents (Y from
            // LeftBottomPos to RightTopPos) intersect its own; pieces without a partner get no
            // entry. The relation is symmetric but not transitive, so each grid row below is
            // seeded by one piece and holds only that piece's direct partners.
            Dictionary<FormPiecePositionInfo, List<FormPiecePositionInfo>> horizontalOverlappingFormPieces = new Dictionary<FormPiecePositionInfo, List<FormPiecePositionInfo>>();

            foreach (FormPiecePositionInfo formPiecePositionInfo in formPieces)
            {
                foreach (FormPiecePositionInfo formPiecePositionInfoOther in formPieces)
                {
                    // Pieces are matched by key, so a piece is never its own partner; the false
                    // argument selects the Y comparison.
                    if (formPiecePositionInfo.FormPieceKey.Key != formPiecePositionInfoOther.FormPieceKey.Key &&
                        IsFormPieceDimensionOverlappingInOneDimension(formPiecePositionInfo, formPiecePositionInfoOther, false))
                    {
                        if (!horizontalOverlappingFormPieces.ContainsKey(formPiecePositionInfo))
                        {
                            // A list is created only when the first partner is found, so
                            // ContainsKey later means the piece has at least one partner.
                            horizontalOverlappingFormPieces.Add(formPiecePositionInfo, new List<FormPiecePositionInfo>());
                        }

                        horizontalOverlappingFormPieces[formPiecePositionInfo].Add(formPiecePositionInfoOther);
                    }
                }
            }

            // This is a deferred LINQ query, so it is sorted again every time it is enumerated,
            // including in the nested loops and in the Count() calls below. OrderBy is stable, so
            // pieces with equal X keep their list order.
            IOrderedEnumerable<FormPiecePositionInfo> orderedFormPieces = formPieces.OrderBy(formpiece => formpiece.LeftBottomPos.X);

            // The first pass only measures. row counts groups and ends up in columnMax; column
            // counts the pieces of the current group, and its peak ends up in rowMax.
            int row = 0;
            int column = 0;
            int columnMax = 0;
            int rowMax = 0;

            List<FormPiecePositionInfo> processedFormPieces = new List<FormPiecePositionInfo>();

            // Get max array size
            foreach (FormPiecePositionInfo formPieceItem in orderedFormPieces)
            {
                bool addBecauseNewLineInHorizontalOrdert = false;

                // count only not yet processed formpieces
                if (!processedFormPieces.Contains(formPieceItem))
                {
                    // A piece that no earlier group has taken opens a new group.
                    processedFormPieces.Add(formPieceItem);
                    column++;
                    rowMax = Math.Max(rowMax, column);
                    addBecauseNewLineInHorizontalOrdert = true;
                }

                // count overlapping formpieces in the same line		
                if (horizontalOverlappingFormPieces.ContainsKey(formPieceItem))
                {
                    // Partners join in X order and only if no earlier group took them, so every
                    // piece lands in exactly one group.
                    foreach (FormPiecePositionInfo formPieceItemOther in orderedFormPieces)
                    {
                        if (horizontalOverlappingFormPieces[formPieceItem].Contains(formPieceItemOther) && !processedFormPieces.Contains(formPieceItemOther))
                        {
                            processedFormPieces.Add(formPieceItemOther);
                            column++;
                            rowMax = Math.Max(rowMax, column);
                            addBecauseNewLineInHorizontalOrdert = true;
                        }
                    }
                }

                // Nothing was added, because this piece already belonged to an earlier group.
                if (!addBecauseNewLineInHorizontalOrdert)
                {
                    // bring remaining items to the back
                    if (processedFormPieces.Count != orderedFormPieces.Count())
                    {
                        continue;
                    }

                    //exit only if sorted by X all items or empty
                    break;
                }

                // Closes the group. columnMax ends as the number of groups, which becomes the
                // array's first dimension.
                row++;
                columnMax = Math.Max(columnMax, row);
                column = 0;

                // Stops as soon as every piece is placed. An empty list never enters the loop and
                // yields a 0 by 0 array rather than null.
                if (processedFormPieces.Count == orderedFormPieces.Count())
                {
                    break;
                }
            }

            // Fill array with found items in proper order
            FormPiecePositionInfo[,] sortedFormPieceItems = new FormPiecePositionInfo[columnMax, rowMax];

            // Example: A at X 0 with Y 0 to 100, C at X 50 with Y 300 to 400, and B at X 200 with
            // Y 0 to 100. The order is A, C, B. A opens group 0 and pulls in its partner B, then C
            // opens group 1 alone. The array is 2 by 2, with [0,0] = A, [0,1] = B, [1,0] = C and
            // [1,1] left null.
            row = 0;
            column = 0;

            // The second pass repeats the first pass's grouping step for step, now storing each
            // piece at [group, position in group]. The array was sized by that same walk, so the
            // indexes stay in range.
            processedFormPieces.Clear();
            foreach (FormPiecePositionInfo formPieceItem in orderedFormPieces)
            {
                bool addBecauseNewLineInHorizontalOrdert = false;

                // set only not yet processed formpieces

                // one formpiece in a column
                if (!processedFormPieces.Contains(formPieceItem))
                {
                    sortedFormPieceItems[row, column] = formPieceItem;
                    processedFormPieces.Add(formPieceItem);
                    column++;
                    addBecauseNewLineInHorizontalOrdert = true;
                }

                // if some formpieces overlapping in a column
                if (horizontalOverlappingFormPieces.ContainsKey(formPieceItem))
                {
                    foreach (FormPiecePositionInfo formPieceItemOther in orderedFormPieces)
                    {
                        if (horizontalOverlappingFormPieces[formPieceItem].Contains(formPieceItemOther) && !processedFormPieces.Contains(formPieceItemOther))
                        {
                            sortedFormPieceItems[row, column] = formPieceItemOther;
                            processedFormPieces.Add(formPieceItemOther);
                            column++;
                            addBecauseNewLineInHorizontalOrdert = true;
                        }
                    }
                }

                // new row begining if one or more items have been added
                if (addBecauseNewLineInHorizontalOrdert)
                {
                    // Only a group that received at least one piece moves on to the next array
                    // row; pieces that were already placed add nothing.
                    row++;
                    column = 0;
                }
            }

            // Cells beyond a group's size stay null, and GetExistingFormPiecePlacements skips
            // them.
            return sortedFormPieceItems;
        }

        /// <summary>
        /// Check if two formpieces items overlapping in horizontal or vertical dimension.
        /// </summary>
        /// <param name="formPieceItem1">Formpiece 1.</param>
        /// <param name="formPieceItem2">Formpiece 2.</param>
        /// <param name="checkHorizontal">Use dimension horizontal or vertical.</param>
        /// <returns>Overlapping in one dimension.</returns>
        private static bool IsFormPieceDimensionOverlappingInOneDimension(FormPiecePositionInfo formPieceItem1, FormPiecePositionInfo formPieceItem2, bool checkHorizontal)
        {
            // Intersects the two closed intervals by taking the larger start and the smaller end,
            // with LeftBottomPos giving each lower bound and RightTopPos each upper bound; the
            // intervals overlap unless the start exceeds the end. Touching counts as overlapping:
            // 0 to 10 and 10 to 20 give start 10 and end 10, an overlap, while 0 to 10 and 11 to
            // 20 give 11 against 10, no overlap.
            if (checkHorizontal)
            {
                int dimensionKey1Min = Math.Max(formPieceItem1.LeftBottomPos.X, formPieceItem2.LeftBottomPos.X);
                int dimensionKey1Max = Math.Min(formPieceItem1.RightTopPos.X, formPieceItem2.RightTopPos.X);

                if (dimensionKey1Min > dimensionKey1Max)
                {
                    return false;
                }
            }
            else
            {
                // The vertical branch is the one GetExistingFormPiecePositionInfo uses to group
                // pieces.
                int dimensionKey1Min = Math.Max(formPieceItem1.LeftBottomPos.Y, formPieceItem2.LeftBottomPos.Y);
                int dimensionKey1Max = Math.Min(formPieceItem1.RightTopPos.Y, formPieceItem2.RightTopPos.Y);

                if (dimensionKey1Min > dimensionKey1Max)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Removes own error messages.
        /// </summary>
        /// <param name="singlePattern">singlePattern.</param>
        public static void RemoveOwnExistingErrorMessages(ISinglePatternData singlePattern)
        {
            IDesignStateData designState = singlePattern.DesignState;

            // remove existing error message own patternCode
            if (designState.EvidenceMessages.Any(a => (int)a.ShortSign == KwbErrorIdFormpieceError))
            {
                // Builds a new array without the matching messages instead of removing them in
                // place, because EvidenceMessages is replaced as a whole array.
                List<IEvidenceMessageData> filteredErrorMessages = new();

                foreach (IEvidenceMessageData evidenceMessageData in designState.EvidenceMessages)
                {
                    if ((int)evidenceMessageData.ShortSign != KwbErrorIdFormpieceError)
                    {
                        filteredErrorMessages.Add(evidenceMessageData);
                    }
                }

                // Replacing the array and calling UpdateTransactionClient happen only when a
                // matching message existed, so calling this on a pattern without such messages
                // changes nothing.
                designState.EvidenceMessages = filteredErrorMessages.ToArray();
                designState.UpdateTransactionClient();
            }
        }

        /// <summary>
        /// Get the overall FormPiece positions and add errors if not consistent.
        /// If rowLayerToProcess equals KwLayer.L0L1 all rows are processed.
        /// </summary>
        /// <param name="singlePattern">singlePattern.</param>
        /// <param name="state">Pattern State Data, target Pattern State, relevant row can be outside of the pattern state.</param>
        /// <param name="currentformPiece">Key of formpiece to check.</param>
        /// <param name="rowLayerToProcess">Use Layer to filter rows of formpieces, (KwLayer.L0L1 processes all rows).</param>
        /// <param name="onlyInsideSelection">Makes function working only for selected items of the pattern.</param>
        /// <param name="doIdentifyIfErrorsAreDetected">If set, processing goes on after errors have been detected and the formpiece data is returned marked with the error.</param>
        /// <param name="checkShapeDataOutSideCurrentFormpiece">Check proper formpiece also at the left and right side.</param>
        /// <returns>Formpiece data with or without error, null if nothing is found or an evidence message blocks the process.</returns>
        public static FormPiecePositionInfo? GetKwformPieceInfoInternal(
            ISinglePatternData singlePattern,
            IStateDataBase state,
            Key16 currentformPiece,
            KwLayer rowLayerToProcess,
            bool onlyInsideSelection,
            bool doIdentifyIfErrorsAreDetected,
            bool checkShapeDataOutSideCurrentFormpiece)
        {
            // Scans every row of the given state for needles whose form border color belongs to
            // this formpiece. For each row it measures the inside-form run around the first such
            // needle and widens a bounding box. Inconsistencies become evidence messages on the
            // state, and unless doIdentifyIfErrorsAreDetected is set they make the result null.
            // The region found is then copied, shifted to the origin, into a new pattern element,
            // which is returned together with its bounds and per-row ranges.
            FormPiecePositionInfo result = new FormPiecePositionInfo();

            // These are sentinel bounds: the first hit replaces them through Min and Max, and
            // overallTop still holding int.MaxValue later means nothing was found.
            int overallLeft = int.MaxValue, overallRight = int.MinValue, overallTop = int.MaxValue, overallBottom = int.MinValue;

            // The start formpiece is exempt from the check further down for shape data outside the
            // current formpiece.
            bool isStart = currentformPiece.Key == ConstantPlacement.KeyForStart.Key;

            // prevent processing empty formpiece
            if (currentformPiece.Key == Key16.Empty.Key || !singlePattern.TableFormPiece.ContainsKey(currentformPiece))
            {
                // An Empty key, or a key missing from TableFormPiece, returns null before any
                // evidence message is added.
                return null;
            }

            string formPieceName = TranslationManager.GetTextByGID.Invoke(singlePattern.TableFormPiece[currentformPiece].Name);

            // EvidenceMessageData strings:
            List<string> evidenceMessageFormpieceData = new List<string>();
            // Position<int>.Empty serves as the marker for no error yet. The first error's
            // position is stored here and later anchors the evidence message.
            Position<int> errorPositionsFormPieceData = Position<int>.Empty;
            // The extremes are inverted so that the first error sets both corners of the error
            // rectangle through Min and Max.
            Position<int> errorLeftPos = new Position<int>(int.MaxValue, int.MaxValue);
            Position<int> errorRightPos = new Position<int>(int.MinValue, int.MinValue);

            // A separate set of the same bookkeeping for shape data found outside the formpiece,
            // reported in a message of its own.
            List<string> evidenceMessageShapeData = new List<string>();
            Position<int> errorPositionsShapeData = Position<int>.Empty;
            Position<int> errorLeftPosShapeData = new Position<int>(int.MaxValue, int.MaxValue);
            Position<int> errorRightPosShapeData = new Position<int>(int.MinValue, int.MinValue);

            // Collect all border colors used in formpiece outline.
            Key16[] innerBorderColorKeys = singlePattern.TableFormBorderColor.Where(item => item.FormPieceKey.Key == currentformPiece.Key).Select(item => item.Key).ToArray();
            // Inner keys are the border colors owned by this formpiece. Outer keys are border
            // colors whose FormPieceKey is Empty, that is, not owned by any formpiece; a needle
            // carrying one of them is flagged as shape data outside the formpiece.
            Key16[] outerBorderColorKeys = singlePattern.TableFormBorderColor.Where(item => item.FormPieceKey.Key == Key16.Empty.Key).Select(item => item.Key).ToArray();

            // Maps a row index to the inclusive needle range kept for that row. A row holds at
            // most one range, because the needle loop stops after the first run it measures, and
            // RemoveFormpieceFromPatternInternal later clears exactly these ranges.
            Dictionary<int, Range<int>> rowRanges = new Dictionary<int, Range<int>>();

            int rows = state.NrOfRows;
            int needles = state.NrOfNeedles;

            for (int iRow = 0; iRow < rows; iRow++)
            {
                IRowData rowState = state.GetRowByIndex(iRow);
                var rowLayer = rowState.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
                // Exclude elements without proper layer information
                if (rowLayer.KnittingLayer == null || false /* rowLayer.KnittingLayer.Value == KwLayer.L0L1: other version */)
                {
                    // The layer check comes before the layer filter. One row without layer
                    // information anywhere in the state therefore aborts the scan with a
                    // KWB_RowLayerMissingMessage, even when doIdentifyIfErrorsAreDetected is set.
                    string message = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>().SearchRowById(rowState.RowId);
                    evidenceMessageFormpieceData.Add(message);

                    EvidenceMessage msg = new Phx.Components.Business.Messages.KWB_RowLayerMissingMessage(state, evidenceMessageFormpieceData, null);
                    state.AddEvidenceMessage(msg.Data);
                    return null;
                }

                // Exclude rows not in the wanted layer if a layer was defined for filtering.
                if (rowLayerToProcess != KwLayer.L0L1)
                {
                    // Rows without a layer never get this far, so this filter only skips rows
                    // whose layer differs from rowLayerToProcess.
                    if (rowLayer.KnittingLayer != null)
                    {
                        if (rowLayer.KnittingLayer.Value != rowLayerToProcess)
                        {
                            continue;
                        }
                    }
                }

                // Border colors used in the row, with Empty removed so that only real keys are
                // tested against the inner set.
                List<Key16> bordercolorsInOneRow = rowState.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).Occurrences.ToList();
                if (bordercolorsInOneRow.Contains(Key16.Empty))
                {
                    bordercolorsInOneRow.Remove(Key16.Empty);
                }

                // A quick row filter: the needle-by-needle search below runs only when the row
                // uses at least one of this formpiece's border colors.
                bool keysFoundInRow = false;

                // Find a row containing the relevant bordercolors
                foreach (Key16 bordercolor in bordercolorsInOneRow)
                {
                    if (innerBorderColorKeys.Contains(bordercolor))
                    {
                        keysFoundInRow = true;
                        break;
                    }
                }

                // Buffers needed in any case here to speed up the process in the loop
                rowState.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out var rowTransparencyBuffer);
                // Both buffers are fetched before the keysFoundInRow test, because the
                // outside-shape check at the end of the row loop reads them even in rows that do
                // not contain this formpiece.
                rowState.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).TryGetInternalBuffer(out var rowFormBorderColorBuffer);

                if (keysFoundInRow)
                {
                    INeedleDataSelection? rowSelectionData = null;

                    // Selection data is loaded only when filtering by selection. Every read of it
                    // is guarded by onlyInsideSelection first, so the null value is never indexed.
                    if (onlyInsideSelection)
                    {
                        rowSelectionData = rowState.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                    }

                    for (int iNeedle = 0; iNeedle < needles; iNeedle++)
                    {
                        // A needle counts when no selection filter is active, or when its row, the
                        // needle itself or its column is selected.
                        if (!onlyInsideSelection || rowState.IsRowSelected || rowSelectionData[iNeedle] == SelectionKind.Selection || rowState.State.Columns[iNeedle].IsColumnSelected)
                        {
                            // The first counted needle with one of this formpiece's border colors
                            // anchors the run for this row.
                            if (rowFormBorderColorBuffer[iNeedle].Key != Key16.Empty.Key && innerBorderColorKeys.Contains(rowFormBorderColorBuffer[iNeedle]))
                            {
                                {
                                    // Found a formpiece data here, continue search to the left and right in this row
                                    int leftPos = iNeedle;
                                    int rightPos = iNeedle;

                                    overallLeft = Math.Min(overallLeft, iNeedle);
                                    overallRight = Math.Max(overallRight, iNeedle);

                                    // Rows are visited in ascending order, so the first hit sets
                                    // the top and every later hit moves the bottom down.
                                    if (overallTop == int.MaxValue)
                                    {
                                        overallTop = iRow;
                                    }

                                    overallBottom = iRow;

                                    {
                                        // Find left Pos to the left in this row

                                        for (int iFindLeft = iNeedle - 1; iFindLeft >= 0; iFindLeft--)
                                        {
                                            // Walks left over InsideForm needles and stops at a
                                            // needle that is not inside the form or that carries a
                                            // border color owned by something else; leftPos ends
                                            // on the last needle accepted.
                                            if (rowTransparencyBuffer[iFindLeft] == NeedleTransparency.InsideForm)
                                            {
                                                if (rowFormBorderColorBuffer[iFindLeft].Key != Key16.Empty.Key && !innerBorderColorKeys.Contains(rowFormBorderColorBuffer[iFindLeft]) ||
                                                    (onlyInsideSelection && !rowState.IsRowSelected && rowSelectionData[iNeedle] != SelectionKind.Selection && !rowState.State.Columns[iNeedle].IsColumnSelected))
                                                {
                                                    break;
                                                }

                                                leftPos--;
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }

                                        overallLeft = Math.Min(overallLeft, leftPos);
                                    }

                                    {
                                        // Find right pos to the right in this row
                                        while (iNeedle < needles && rightPos < needles - 1)
                                        {
                                            // Extends the run to the right while allowing
                                            // transparent holes. Each pass scans the InsideForm
                                            // needles after iNeedle, then moves iNeedle across a
                                            // following stretch of Transparent needles and scans
                                            // again from the next needle. The walk stops at a
                                            // border color owned by something else, at the
                                            // selection limit or at the end of the row.
                                            bool foundOuterBorder = false;

                                            // Example with 9 needles: needles 2 to 4 are
                                            // InsideForm, 5 and 6 are Transparent, 7 and 8 are
                                            // InsideForm, and the owned border is at needle 3. The
                                            // left walk gives leftPos 2. The first scan gives
                                            // rightPos 4, the skip moves iNeedle to 6, and the
                                            // second scan gives rightPos 8, after which the while
                                            // condition ends the walk, so the range is 2 to 8.
                                            for (int iFindRight = iNeedle + 1; iFindRight < needles && rowTransparencyBuffer[iFindRight] == NeedleTransparency.InsideForm; iFindRight++)
                                            {
                                                if (rowFormBorderColorBuffer[iFindRight].Key != Key16.Empty.Key && !innerBorderColorKeys.Contains(rowFormBorderColorBuffer[iFindRight]))
                                                {
                                                    foundOuterBorder = true;
                                                    break;
                                                }

                                                if (onlyInsideSelection && !rowState.IsRowSelected && rowSelectionData[iNeedle] != SelectionKind.Selection && !rowState.State.Columns[iNeedle].IsColumnSelected)
                                                {
                                                    foundOuterBorder = true;
                                                    break;
                                                }

                                                rightPos = iFindRight;
                                            }

                                            if (foundOuterBorder)
                                            {
                                                break;
                                            }

                                            // if there are holes in the formpiece these are accepted and formpiece outline border needles are checked after the hole gap...
                                            for (int iSkip = rightPos + 1; iSkip < needles && rowTransparencyBuffer[iSkip] == NeedleTransparency.Transparent; iSkip++)
                                            {
                                                // iNeedle moves to the last transparent needle so
                                                // that the next scan starts right after the hole.
                                                // This also moves the outer needle loop, which is
                                                // left right after this run anyway.
                                                iNeedle = iSkip;
                                            }

                                            // No needle is left after the hole, so the run ends
                                            // here.
                                            if (iNeedle >= needles - 1)
                                            {
                                                break;
                                            }
                                        }
                                    }

                                    overallRight = Math.Max(overallRight, rightPos);

                                    Range<int> rowRange = new Range<int>(leftPos, rightPos);
                                    // Dictionary.Add throws on a repeated row index. That cannot
                                    // happen here, because the needle loop ends after this run.
                                    rowRanges.Add(iRow, rowRange);

                                    //Find error in row to the left
                                    int errorPosLeft = int.MinValue;

                                    // Outside a selection, another needle with this formpiece's
                                    // border color beyond the measured run is treated as an
                                    // inconsistency in this row. Only the first such needle on
                                    // each side is found, and one on the right replaces one on the
                                    // left.
                                    if (!onlyInsideSelection)
                                    {
                                        for (int iLeft = 0; iLeft < leftPos; iLeft++)
                                        {
                                            if (rowFormBorderColorBuffer[iLeft].Key != Key16.Empty.Key && innerBorderColorKeys.Contains(rowFormBorderColorBuffer[iLeft]))
                                            {
                                                errorPosLeft = iLeft;
                                                break;
                                            }
                                        }

                                        //Find  error in row to the right
                                        for (int iRight = rightPos + 1; iRight < needles; iRight++)
                                        {
                                            if (rowFormBorderColorBuffer[iRight].Key != Key16.Empty.Key && innerBorderColorKeys.Contains(rowFormBorderColorBuffer[iRight]))
                                            {
                                                errorPosLeft = iRight;
                                                break;
                                            }
                                        }
                                    }

                                    // No stray needle was found, so the loop ends: one run per row
                                    // is all that is measured.
                                    if (errorPosLeft == int.MinValue)
                                    {
                                        break;
                                    }

                                    // The first error found in the whole scan fixes the anchor
                                    // position; later errors only widen the error rectangle.
                                    if (errorPositionsFormPieceData == Position<int>.Empty)
                                    {
                                        errorPositionsFormPieceData.X = errorPosLeft;
                                        errorPositionsFormPieceData.Y = iRow;
                                    }

                                    // The error rectangle spans the stray needles of every row, so
                                    // stray needles at (10, 4) and (30, 7) give the corners (10,
                                    // 4) and (30, 7).
                                    errorLeftPos.X = Math.Min(errorLeftPos.X, errorPosLeft);
                                    errorLeftPos.Y = Math.Min(errorLeftPos.Y, iRow);
                                    errorRightPos.X = Math.Max(errorRightPos.X, errorPosLeft);
                                    errorRightPos.Y = Math.Max(errorRightPos.Y, iRow);
                                    break;
                                }
                            }
                        }
                    }

                    // Once any error has been recorded, this runs for every later row that
                    // contains this formpiece, and each such row appends a rectangle query built
                    // from the error box as it stands at that point.
                    if (errorPositionsFormPieceData != Position<int>.Empty)
                    {
                        // find a valid user friendly positions and build message
                        string message = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>().SearchRectangleByIndex(errorLeftPos.X, errorLeftPos.Y, errorRightPos.X, errorRightPos.Y);

                        evidenceMessageFormpieceData.Add(message);
                    }
                }

                // Check that all shapes are out fo the current formpiece in this row
                if (checkShapeDataOutSideCurrentFormpiece && !isStart)
                {
                    // Scans the row for shape data outside formpieces. An InsideForm needle
                    // carrying an unowned border color is an error at that needle. A run of
                    // InsideForm needles that reaches a Transparent needle without having carried
                    // any border color is an error at the run's start. A run still open at the end
                    // of the row is not judged.
                    bool shapeStarted = false;
                    Key16 lastBordercolorKey = Key16.Empty;
                    int shapeStartedAt = int.MinValue;
                    for (int iNeedle = 0; iNeedle < needles; iNeedle++)
                    {
                        if (rowTransparencyBuffer[iNeedle] == NeedleTransparency.InsideForm && rowFormBorderColorBuffer[iNeedle].Key != Key16.Empty.Key)
                        {
                            //check new shape
                            if (outerBorderColorKeys.Contains(rowFormBorderColorBuffer[iNeedle]))
                            {
                                if (errorPositionsShapeData == Position<int>.Empty)
                                {
                                    errorPositionsShapeData.X = iNeedle;
                                    errorPositionsShapeData.Y = iRow;
                                }

                                errorLeftPosShapeData.X = Math.Min(errorLeftPosShapeData.X, iNeedle);
                                errorLeftPosShapeData.Y = Math.Min(errorLeftPosShapeData.Y, iRow);
                                errorRightPosShapeData.X = Math.Max(errorRightPosShapeData.X, iNeedle);
                                errorRightPosShapeData.Y = Math.Max(errorRightPosShapeData.Y, iRow);
                            }

                            lastBordercolorKey = rowFormBorderColorBuffer[iNeedle];
                        }

                        if (!shapeStarted && rowTransparencyBuffer[iNeedle] == NeedleTransparency.InsideForm)
                        {
                            shapeStarted = true;
                            shapeStartedAt = iNeedle;
                        }

                        if (shapeStarted && rowTransparencyBuffer[iNeedle] == NeedleTransparency.Transparent)
                        {
                            // start new shape related to next opacity
                            if (lastBordercolorKey.Key == Key16.Empty.Key)
                            {
                                if (errorPositionsShapeData == Position<int>.Empty)
                                {
                                    errorPositionsShapeData.X = shapeStartedAt;
                                    errorPositionsShapeData.Y = iRow;
                                }

                                errorLeftPosShapeData.X = Math.Min(errorLeftPosShapeData.X, shapeStartedAt);
                                errorLeftPosShapeData.Y = Math.Min(errorLeftPosShapeData.Y, iRow);
                                errorRightPosShapeData.X = Math.Max(errorRightPosShapeData.X, shapeStartedAt);
                                errorRightPosShapeData.Y = Math.Max(errorRightPosShapeData.Y, iRow);
                            }

                            // Resets the run state so the next InsideForm needle starts a new run.
                            shapeStarted = false;
                            shapeStartedAt = int.MinValue;
                            lastBordercolorKey = Key16.Empty;
                        }
                    }
                }
            }

            // Add Evidence Message if no borders are found for current formpiece
            if (errorPositionsFormPieceData != Position<int>.Empty)
            {
                // find a valid user friendly position and build message
                Position<uint> errorMessagaPosition = state.GetPositionIdsAtIndex(errorPositionsFormPieceData.X, errorPositionsFormPieceData.Y);

                // The message is anchored at the first error position, converted from indexes to
                // position ids, and carries the rectangle queries collected row by row.
                EvidenceMessage msg = new Phx.Components.Business.Messages.KWB_FormpieceDataIsNotConsistentMessage(formPieceName, state, evidenceMessageFormpieceData, errorMessagaPosition);

                state.AddEvidenceMessage(msg.Data);

                // Without doIdentifyIfErrorsAreDetected the message stays on the state but the
                // caller gets null. With it, processing continues and the result's
                // IsFormPieceDataWithoutError becomes false.
                if (!doIdentifyIfErrorsAreDetected)
                {
                    return null;
                }
            }

            // Add Evidence Message shape out of formpiece
            if (errorPositionsShapeData != Position<int>.Empty)
            {
                // find a valid user friendly position and build message
                Position<uint> errorMessagaPosition1 = state.GetPositionIdsAtIndex(errorLeftPosShapeData.X, errorLeftPosShapeData.Y);
                // The shape message carries a single rectangle query that spans every flagged
                // needle, converted from indexes to position ids first.
                Position<uint> errorMessagaPosition2 = state.GetPositionIdsAtIndex(errorRightPosShapeData.X, errorRightPosShapeData.Y);

                string message = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>().SearchRectangleById(errorMessagaPosition1.X, errorMessagaPosition1.Y, errorMessagaPosition2.X, errorMessagaPosition2.Y);

                evidenceMessageShapeData.Add(message);

                Position<uint> errorMessagaPosition = state.GetPositionIdsAtIndex(errorPositionsShapeData.X, errorPositionsShapeData.Y);

                EvidenceMessage msg = new Phx.Components.Business.Messages.KWB_FormpieceDataIsNotConsistentMessage(formPieceName, state, evidenceMessageShapeData, errorMessagaPosition);

                state.AddEvidenceMessage(msg.Data);

                // IsFormPieceDataWithoutError below depends only on the formpiece messages, not on
                // this shape message.
                if (!doIdentifyIfErrorsAreDetected)
                {
                    return null;
                }
            }

            // if nothing is found here the formpiece is empty
            if (overallTop == int.MaxValue)
            {
                // Reached when no row held a counted needle of this formpiece, including when
                // every such row was left out by the layer or selection filter.
                return null;
            }

            // build the formpiece element
            IPatternElementData patternElement = state.PatternProject.PatternElementCollection.CreatePatternElement();
            // Undo is switched off on the new element's state before the element is filled.
            patternElement.StateData.IsUndoAbility = false;
            // The size is the inclusive bounding box: left 2, right 8, top 5 and bottom 7 give 7
            // needles by 3 rows.
            patternElement.CreatePatternElement(overallRight - overallLeft + 1, overallBottom - overallTop + 1);

            // The offsets map element coordinates back to the source. With the box above, element
            // row 1 reads source row 6, and source needle 4 lands on element needle 2.
            int rowOffset = overallTop;
            int needleOffset = overallLeft;
            var rowSize = patternElement.StateData.NrOfRows;

            // copy data from formpiece to element pattern
            for (int iRow = 0; iRow < rowSize; iRow++)
            {
                IRowData newPatternRow = patternElement.StateData.GetRowByIndex(iRow);

                // Buffers needed in any case here to speed up the process in the loop
                var newTransparencyBuffer = newPatternRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                // Writable buffers for the element row. Transparency is written for every needle,
                // while the front and rear color data is written only for needles copied as
                // InsideForm.
                var newFormColorFrontBuffer = newPatternRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                var newFormColorRearBuffer = newPatternRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                var newFormFlagsBuffer = newPatternRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();

                //Copy RowInfos
                int oldRow = iRow + rowOffset;
                IRowData oldPatternRow = state.GetRowByIndex(oldRow);

                oldPatternRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out var oldTransparencyBuffer);
                oldPatternRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out var oldFormFlagsBuffer);
                INeedleDataSelection? oldSelectionData = null;

                if (onlyInsideSelection)
                {
                    oldSelectionData = oldPatternRow.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                }

                // clear the whole pattern with selected needles
                int newNeedles = patternElement.StateData.NrOfNeedles;
                // Every needle starts out transparent, so needles outside the recorded ranges stay
                // empty in the element.
                for (int iNeedle = 0; iNeedle < newNeedles; iNeedle++)
                {
                    newTransparencyBuffer[iNeedle] = NeedleTransparency.Transparent;
                }

                bool copyFormpieceFlag = false;
                // Only rows with a recorded range copy data; rows inside the bounding box that
                // lack this formpiece stay transparent.
                if (rowRanges.ContainsKey(oldRow))
                {
                    for (int iNeedle = rowRanges[oldRow].From; iNeedle <= rowRanges[oldRow].To; iNeedle++)
                    {
                        // With the selection filter on, needles inside the range that are not
                        // selected are left transparent.
                        if (onlyInsideSelection && (!oldPatternRow.IsRowSelected && oldSelectionData[iNeedle] != SelectionKind.Selection && !state.Columns[iNeedle].IsColumnSelected))
                        {
                            // Take none just remove Needle not found in new selection
                            newTransparencyBuffer[iNeedle - needleOffset] = NeedleTransparency.Transparent;
                        }
                        else
                        {
                            // Needle found
                            newTransparencyBuffer[iNeedle - needleOffset] = oldTransparencyBuffer[iNeedle];

                            // Set the color index only if the needle transparency is opaque
                            if (oldTransparencyBuffer[iNeedle] == NeedleTransparency.InsideForm)
                            {
                                // InsideForm needles get the same fixed color key on the front and
                                // rear buffers; other needles get no color written.
                                newFormColorFrontBuffer[iNeedle - needleOffset] = (Key16)(ushort)3;
                                newFormColorRearBuffer[iNeedle - needleOffset] = (Key16)(ushort)3;
                            }

                            // Copy the flag for checking the need for alignning colors for the whole row
                            if (false /* (oldFormFlagsBuffer[iNeedle] & FormFlags.Formpiece) != 0: other version */)
                            {
                                // other version: newFormFlagsBuffer[iNeedle - needleOffset] |= FormFlags.Formpiece;
                                copyFormpieceFlag = true;
                            }
                        }
                    }
                }

                newPatternRow.Set(NeedleDataKind.Transparency, newTransparencyBuffer);
                newPatternRow.Set(NeedleDataKind.ColorIndexFront, newFormColorFrontBuffer);
                newPatternRow.Set(NeedleDataKind.ColorIndexRear, newFormColorRearBuffer);

                if (copyFormpieceFlag)
                {
                    newPatternRow.Set(NeedleDataKind.FormFlags, newFormFlagsBuffer);
                }

                // Copy the layer information if the row has one
                var oldRowLayer = oldPatternRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
                // Every source row had a layer, or the scan would have stopped earlier, so each
                // element row receives one. A later scan of the element, such as the one in
                // IsNewFormPieceAfterUpdateOverlappingWithOtherFormpiece, therefore does not stop
                // on a missing layer.
                if (oldRowLayer.KnittingLayer.HasValue)
                {
                    var newRowLayer = newPatternRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).GetWriteable();
                    newRowLayer.SetKnittingLayer(oldRowLayer.KnittingLayer.Value);
                    newPatternRow.Set(ControlDataKind.KwLayer, newRowLayer);
                }
            }

            // Finish
            result.PatternElementData = patternElement;
            // LeftBottomPos holds the smallest needle and row index and RightTopPos the largest;
            // IsFormPieceDimensionOverlappingInOneDimension compares them as inclusive bounds.
            result.LeftBottomPos = new Position<int>(overallLeft, overallTop);
            result.RightTopPos = new Position<int>(overallRight, overallBottom);
            result.FormPieceKey = currentformPiece;
            result.RowRanges = rowRanges;
            result.IsFormPieceDataWithoutError = !evidenceMessageFormpieceData.Any();

            return result;
        }

        /// <summary>Get all the formpiece placements of the pattern.</summary>
        /// <param name="singlePattern">singlePattern.</param>
        /// <returns>Placements or null if pattern has errors and cannot be read.</returns>
        public ICollection<FormPieceSinglePatternPlacement>? GetExistingFormPiecePlacements(ISinglePatternData singlePattern)
        {
            IDesignStateData designState = singlePattern.DesignState;

            // Null means the formpiece list could not be read or one of its pieces has errors. A
            // pattern without formpieces gives a 0 by 0 grid and therefore an empty list.
            FormPiecePositionInfo[,]? formPiecPositioniInfo = GetExistingFormPiecePositionInfo(singlePattern, designState);

            if (formPiecPositioniInfo == null)
            {
                return null;
            }

            int rows = formPiecPositioniInfo.GetLength(0);
            int columns = formPiecPositioniInfo.GetLength(1);

            List<FormPieceSinglePatternPlacement> foundFormPiecePlacement = new List<FormPieceSinglePatternPlacement>();

            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    // Null cells pad groups that are shorter than the widest one, and a cell whose
                    // key is Empty is skipped as well.
                    if (formPiecPositioniInfo[r, c] != null && formPiecPositioniInfo[r, c].FormPieceKey.Key != Key16.Empty.Key)
                    {
                        FormPieceSinglePatternPlacement formPiecePlacement = new();

                        formPiecePlacement.FormPieceKey = formPiecPositioniInfo[r, c].FormPieceKey;
                        // The grid's first index is the group of vertically overlapping pieces and
                        // becomes GridRow; the position within the group, in X order, becomes
                        // GridColumn.
                        formPiecePlacement.GridColumn = c;
                        formPiecePlacement.GridRow = r;
                        // The thumbnail is taken from the pattern element attached to the piece's
                        // position info.
                        formPiecePlacement.Thumbnail = formPiecPositioniInfo[r, c].PatternElementData.MetaData.Thumbnail;
                        foundFormPiecePlacement.Add(formPiecePlacement);
                    }
                }
            }

            return foundFormPiecePlacement;
        }

        /// <summary>Sets the placements of formpieces to pattern (if formpiece was existing it is replaced).</summary>
        /// <param name="singlePattern">singlePattern.</param>
        /// <param name="formPiecePlacements">The placement and/or identification of already existing formpieces.</param>
        /// <returns>True if succeeded.</returns>
        public bool SetFormPiecePlacementsToPattern(ISinglePatternData singlePattern, ICollection<FormPieceSinglePatternPlacement> formPiecePlacements)
        {
            IDesignStateData designState = singlePattern.DesignState;

            // Null or empty input returns false without touching the pattern.
            if (formPiecePlacements == null || formPiecePlacements.Count == 0)
            {
                return false;
            }

            // The grid is sized from the highest indexes plus one: placements at row 0 column 2
            // and at row 1 column 1 give a 2 by 3 grid.
            int row = 0;
            int column = 0;

            foreach (FormPieceSinglePatternPlacement placement in formPiecePlacements)
            {
                column = Math.Max(placement.GridColumn, column);
                row = Math.Max(placement.GridRow, row);
            }

            column++;
            row++;

            ShapePositioningData[,] shapesToPosition = new ShapePositioningData[row, column];

            // Every cell gets a fresh object, so no cell of this grid is null.
            for (int r = 0; r < row; r++)
            {
                for (int c = 0; c < column; c++)
                {
                    shapesToPosition[r, c] = new ShapePositioningData();
                }
            }

            foreach (FormPieceSinglePatternPlacement placement in formPiecePlacements)
            {
                if (placement.SingleShapeData != null)
                {
                    // A cell takes its shape into elementary slot 0, or into slot 1 when slot 0 is
                    // already filled; a third placement in the same cell goes to slot 1 again.
                    int i = 0;

                    if (shapesToPosition[placement.GridRow, placement.GridColumn].AllShapeInfoElementaryCell[i].SingleShape != null)
                    {
                        i++;
                    }

                    shapesToPosition[placement.GridRow, placement.GridColumn].AllShapeInfoElementaryCell[i].SingleShape = placement.SingleShapeData;

                    // Maps the layer info onto the layer and fold flag that
                    // CheckShapeAndformPiecesDialogSettings validates. A fold sets the layer to
                    // L0L1 with the fold flag true for left and false for right, while L0 and L1
                    // leave the fold flag as it is.
                    switch (placement.LayerInfo)
                    {
                        case FormPiecePlacementBase.LayerInfos.L0:
                            {
                                shapesToPosition[placement.GridRow, placement.GridColumn].AllShapeInfoElementaryCell[i].LayerToPlaceSingleShape = KwLayer.L0;
                                break;
                            }

                        case FormPiecePlacementBase.LayerInfos.L1:
                            {
                                shapesToPosition[placement.GridRow, placement.GridColumn].AllShapeInfoElementaryCell[i].LayerToPlaceSingleShape = KwLayer.L1;
                                break;
                            }

                        case FormPiecePlacementBase.LayerInfos.L0L1LeftFold:
                            {
                                shapesToPosition[placement.GridRow, placement.GridColumn].AllShapeInfoElementaryCell[i].LayerToPlaceSingleShape = KwLayer.L0L1;
                                shapesToPosition[placement.GridRow, placement.GridColumn].AllShapeInfoElementaryCell[i].FoldForLeftSideSingleShape = true;

                                break;
                            }

                        case FormPiecePlacementBase.LayerInfos.L0L1RightFold:
                            {
                                shapesToPosition[placement.GridRow, placement.GridColumn].AllShapeInfoElementaryCell[i].LayerToPlaceSingleShape = KwLayer.L0L1;
                                shapesToPosition[placement.GridRow, placement.GridColumn].AllShapeInfoElementaryCell[i].FoldForLeftSideSingleShape = false;
                                break;
                            }
                    }
                }

                // The key is copied even for placements without shape data. A non-Empty key marks
                // the cell as an update of that existing formpiece in SetFormPiecesToPattern.
                shapesToPosition[placement.GridRow, placement.GridColumn].KeyOfAnExistingformPiece.Key = placement.FormPieceKey.Key;
            }

            // The design state of the pattern is always the target.
            bool state = SetFormPiecesToPattern(singlePattern, designState, shapesToPosition);
            return state;
        }

        /// <summary>Gets proposal for shape positions.</summary>
        /// <param name="singlePattern">singlePattern.</param>
        /// <param name="size">Shape to put with all formelements.</param>
        /// <returns>null if no position proposal possible.</returns>
        public ICollection<FormPieceAutoArrangePlacement>? GetProposalForShapePositions(ISinglePatternData singlePattern, IShapeSizeData size)
        {
            IDesignStateData designState = singlePattern.DesignState;

            if (size == null)
            {
                return null;
            }

            // Null means the proposal was refused and an error box was already shown, or that the
            // shapes produced no grid.
            ShapePositioningData[,]? formPiecesMatrix = GetProposalForShapePositionsAtPattern(singlePattern, designState, size);

            if (formPiecesMatrix == null)
            {
                return null;
            }

            int rows = formPiecesMatrix.GetLength(0);
            int columns = formPiecesMatrix.GetLength(1);

            List<FormPieceAutoArrangePlacement> proposalShapePositions = new List<FormPieceAutoArrangePlacement>();
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    if (formPiecesMatrix[r, c] != null && formPiecesMatrix[r, c].ContainsShape())
                    {
                        foreach (ShapePositioningData.ShapeInfoElementaryCell info in formPiecesMatrix[r, c].AllShapeInfoElementaryCell)
                        {
                            if (info.SingleShape != null)
                            {
                                FormPieceAutoArrangePlacement placement = new FormPieceAutoArrangePlacement();

                                placement.SingleShapeData = info.SingleShape;
                                placement.GridColumn = c;
                                placement.GridRow = r;

                                // Without a fold flag, L0 and L1 map directly. Any other layer is
                                // split into two placements for the same cell: one on L1, added to
                                // the list first, and this one set to L0.
                                if (info.FoldForLeftSideSingleShape == null)
                                {
                                    if (info.LayerToPlaceSingleShape == KwLayer.L0)
                                    {
                                        placement.LayerInfo = FormPiecePlacementBase.LayerInfos.L0;
                                    }
                                    else if (info.LayerToPlaceSingleShape == KwLayer.L1)
                                    {
                                        placement.LayerInfo = FormPiecePlacementBase.LayerInfos.L1;
                                    }
                                    else
                                    {
                                        placement.LayerInfo = FormPiecePlacementBase.LayerInfos.L0;

                                        FormPieceAutoArrangePlacement placement2 = new FormPieceAutoArrangePlacement();

                                        placement2.SingleShapeData = info.SingleShape;
                                        placement2.GridColumn = c;
                                        placement2.GridRow = r;
                                        placement2.LayerInfo = FormPiecePlacementBase.LayerInfos.L1;

                                        proposalShapePositions.Add(placement2);
                                    }
                                }
                                else
                                {
                                    // A fold flag of true gives a left fold and false a right
                                    // fold.
                                    if (info.FoldForLeftSideSingleShape == true)
                                    {
                                        placement.LayerInfo = FormPiecePlacementBase.LayerInfos.L0L1LeftFold;
                                    }
                                    else
                                    {
                                        placement.LayerInfo = FormPiecePlacementBase.LayerInfos.L0L1RightFold;
                                    }
                                }

                                proposalShapePositions.Add(placement);
                            }
                        }
                    }
                }
            }

            // Placements are listed cell by cell in row-major order and, within a cell, in
            // elementary slot order.
            return proposalShapePositions;
        }

        /// <summary>Get 2-Dimentional positon list of shapes on Pattern.</summary>
        /// <param name="singlePattern">Pattern to investigate.</param>
        /// <param name="state">Pattern State Data.</param>
        /// <param name="size">Shape to put with all formelements.</param>
        /// <returns>positions with null at posotions without shape.</returns>
        public static ShapePositioningData[,]? GetProposalForShapePositionsAtPattern(ISinglePatternData singlePattern, IStateDataBase state, IShapeSizeData size)
        {
            // Check existing formpiece patter first:
            IList<FormPiecePositionInfo>? formPieces = DependencyInjectionFactory.GetInstance<IKwFormPiecePatternHanding>().GetAllFormPiecePositionInfos(singlePattern, state, false, false);

            // A proposal is offered only for a pattern without formpieces; a list that cannot be
            // read is refused in the same way.
            if (formPieces == null || formPieces.Any())
            {
                string message = new KWB_FormPiecesPositioningProposalNotPossibleMessage(null).TranslatedMessage;
                string Caption = TranslationManager.Translation["Error"].ToString();
                PhxMessageBox.Show(message, Caption, MessageBoxButton.OK, (MessageBoxImage)MessageBoxIcon.Hand);
                return null;
            }

            if (size.SingleShapes.Count == 0)
            {
                string message = new KWB_NoShapeInSizeFoundMessage(null).TranslatedMessage;
                string Caption = TranslationManager.Translation["Error"].ToString();
                PhxMessageBox.Show(message, Caption, MessageBoxButton.OK, (MessageBoxImage)MessageBoxIcon.Hand);
                return null;
            }

            // Holds the shapes by key for building the grid below. Dictionary.Add throws if the
            // size lists two shapes with the same key.
            Dictionary<Key16, ISingleShapeData> shapes = new Dictionary<Key16, ISingleShapeData>();

            // Slot 1 of each kind is the front or left piece, slot 2 the rear or right piece, and
            // slot 3 a piece without a side. When several shapes fall into the same slot, the last
            // one wins.
            Key16 sleeveKey1 = Key16.Empty;
            Key16 sleeveKey2 = Key16.Empty;
            Key16 sleeveKey3 = Key16.Empty;

            Key16 bodyKey1 = Key16.Empty;
            Key16 bodyKey2 = Key16.Empty;
            Key16 bodyKey3 = Key16.Empty;

            Key16 patchesKey1 = Key16.Empty;
            Key16 patchesKey2 = Key16.Empty;
            Key16 patchesKey3 = Key16.Empty;

            bool hasUnknownKey = false;

            foreach (ISingleShapeData shape in size.SingleShapes)
            {
                shapes.Add(shape.Key, shape);

                // Torso shapes are sorted by PositionAtBody: Front goes to bodyKey1, Rear to
                // bodyKey2 and any other value to bodyKey3.
                if (shape.TableItemFabricPiece.ShapeKind == SingleShapeKind.Torso)
                {
                    if (shape.TableItemFabricPiece.PositionAtBody == SingleShapePositionAtBody.Rear)
                    {
                        bodyKey2 = shape.Key;
                    }
                    else if (shape.TableItemFabricPiece.PositionAtBody == SingleShapePositionAtBody.Front)
                    {
                        bodyKey1 = shape.Key;
                    }
                    else
                    {
                        bodyKey3 = shape.Key;
                    }
                }
                else if (false /* shape.TableItemFabricPiece.ShapeKind == SingleShapeKind.Patches: other version */)
                {
                    if (shape.TableItemFabricPiece.PositionAtBody == SingleShapePositionAtBody.Rear)
                    {
                        patchesKey2 = shape.Key;
                    }
                    else if (shape.TableItemFabricPiece.PositionAtBody == SingleShapePositionAtBody.Front)
                    {
                        patchesKey1 = shape.Key;
                    }
                    else
                    {
                        patchesKey3 = shape.Key;
                    }
                }
                else if (shape.TableItemFabricPiece.ShapeKind == SingleShapeKind.Sleeve)
                {
                    // A sleeve without a side fills sleeveKey3 and is later used for both the left
                    // and the right sleeve column.
                    sleeveKey3 = shape.Key;
                }
                else if (shape.TableItemFabricPiece.ShapeKind == SingleShapeKind.SleeveLeft)
                {
                    sleeveKey1 = shape.Key;
                }
                else if (shape.TableItemFabricPiece.ShapeKind == SingleShapeKind.SleeveRight)
                {
                    sleeveKey2 = shape.Key;
                }
                else
                {
                    // A shape kind not handled above blocks the whole proposal with a warning.
                    hasUnknownKey = true;
                }
            }

            if (hasUnknownKey)
            {
                string message = new KWB_NotSupportedShapeTypeMessage(null).TranslatedMessage;
                string Caption = TranslationManager.Translation["Error"].ToString();
                PhxMessageBox.Show(message, Caption, MessageBoxButton.OK, (MessageBoxImage)MessageBoxIcon.Warning);
                return null;
            }

            // The grid gets one row if any sleeve or body exists. It gets one column for the body,
            // one for a left sleeve (left or sideless) and one for a right sleeve (right or
            // sideless). For example, a left sleeve, a right sleeve and a front plus rear torso
            // give a 1 by 3 grid.
            int columns = 0;
            int rows = 0;

            if (patchesKey1.Key != Key16.Empty.Key || patchesKey2.Key != Key16.Empty.Key || patchesKey3.Key != Key16.Empty.Key)
            {
                rows++;
            }

            if (sleeveKey1.Key != Key16.Empty.Key || sleeveKey2.Key != Key16.Empty.Key || sleeveKey3.Key != Key16.Empty.Key ||
                bodyKey1.Key != Key16.Empty.Key || bodyKey2.Key != Key16.Empty.Key || bodyKey3.Key != Key16.Empty.Key)
            {
                rows++;
            }

            if (bodyKey1.Key != Key16.Empty.Key || bodyKey2.Key != Key16.Empty.Key || bodyKey3.Key != Key16.Empty.Key)
            {
                columns++;
            }

            if (sleeveKey1.Key != Key16.Empty.Key || sleeveKey3.Key != Key16.Empty.Key)
            {
                columns++;
            }

            if (sleeveKey2.Key != Key16.Empty.Key || sleeveKey3.Key != Key16.Empty.Key)
            {
                columns++;
            }

            // With neither a body nor a sleeve there is nothing to propose.
            if (rows == 0 || columns == 0)
            {
                return null;
            }

            ShapePositioningData[,]? shapesToPosition = new ShapePositioningData[rows, columns];

            // The left sleeve always takes column 0 as a left fold across both layers, and a left
            // sleeve is preferred over a sideless one.
            if (sleeveKey1.Key != Key16.Empty.Key || sleeveKey3.Key != Key16.Empty.Key)
            {
                ShapePositioningData shapePositioning = new ShapePositioningData();

                shapePositioning.AllShapeInfoElementaryCell[0].SingleShape = sleeveKey1.Key != Key16.Empty.Key ? shapes[sleeveKey1] : shapes[sleeveKey3];
                shapePositioning.AllShapeInfoElementaryCell[0].FoldForLeftSideSingleShape = true;
                shapePositioning.AllShapeInfoElementaryCell[0].LayerToPlaceSingleShape = KwLayer.L0L1;

                shapesToPosition[0, 0] = shapePositioning;
            }

            // A front torso goes to slot 0 on L0 and a rear torso to slot 1 on L1. A sideless
            // torso then overwrites slot 0 as L0L1 and empties slot 1, so it wins over a front and
            // rear pair.
            if (bodyKey1.Key != Key16.Empty.Key || bodyKey2.Key != Key16.Empty.Key || bodyKey3.Key != Key16.Empty.Key)
            {
                ShapePositioningData shapePositioning = new ShapePositioningData();

                if (bodyKey1.Key != Key16.Empty.Key)
                {
                    shapePositioning.AllShapeInfoElementaryCell[0].SingleShape = shapes[bodyKey1];
                    shapePositioning.AllShapeInfoElementaryCell[0].LayerToPlaceSingleShape = KwLayer.L0;
                }

                if (bodyKey2.Key != Key16.Empty.Key)
                {
                    shapePositioning.AllShapeInfoElementaryCell[1].SingleShape = shapes[bodyKey2];
                    shapePositioning.AllShapeInfoElementaryCell[1].LayerToPlaceSingleShape = KwLayer.L1;
                }

                if (bodyKey3.Key != Key16.Empty.Key)
                {
                    shapePositioning.AllShapeInfoElementaryCell[0].SingleShape = shapes[bodyKey3];
                    shapePositioning.AllShapeInfoElementaryCell[0].LayerToPlaceSingleShape = KwLayer.L0L1;
                    shapePositioning.AllShapeInfoElementaryCell[1].SingleShape = null; //remove if only one pice is used
                }

                // The body goes to column 1 only when there is a left sleeve beside it; otherwise it
                // takes column 0.
                if (sleeveKey1.Key != Key16.Empty.Key || sleeveKey3.Key != Key16.Empty.Key)
                {
                    shapesToPosition[0, 1] = shapePositioning;
                }
                else
                {
                    shapesToPosition[0, 0] = shapePositioning;
                }
            }

            // The right sleeve takes the last column as a right fold, and a right sleeve is
            // preferred over a sideless one. With a sideless sleeve and a body this is column 2;
            // with a lone right sleeve it is column 0. When the shape comes from sleeveKey3, the
            // same shape object also fills column 0.
            if (sleeveKey2.Key != Key16.Empty.Key || sleeveKey3.Key != Key16.Empty.Key)
            {
                ShapePositioningData shapePositioning = new ShapePositioningData();

                shapePositioning.AllShapeInfoElementaryCell[0].SingleShape = sleeveKey2.Key != Key16.Empty.Key ? shapes[sleeveKey2] : shapes[sleeveKey3];
                shapePositioning.AllShapeInfoElementaryCell[0].FoldForLeftSideSingleShape = false;
                shapePositioning.AllShapeInfoElementaryCell[0].LayerToPlaceSingleShape = KwLayer.L0L1;

                shapesToPosition[0, columns - 1] = shapePositioning;
            }

            if (patchesKey1.Key != Key16.Empty.Key || patchesKey2.Key != Key16.Empty.Key || patchesKey3.Key != Key16.Empty.Key)
            {
                ShapePositioningData shapePositioning = new ShapePositioningData();

                if (patchesKey1.Key != Key16.Empty.Key)
                {
                    shapePositioning.AllShapeInfoElementaryCell[0].SingleShape = shapes[patchesKey1];
                    shapePositioning.AllShapeInfoElementaryCell[0].LayerToPlaceSingleShape = KwLayer.L0;
                }

                if (patchesKey2.Key != Key16.Empty.Key)
                {
                    shapePositioning.AllShapeInfoElementaryCell[1].SingleShape = shapes[patchesKey2];
                    shapePositioning.AllShapeInfoElementaryCell[1].LayerToPlaceSingleShape = KwLayer.L1;
                }

                if (patchesKey3.Key != Key16.Empty.Key)
                {
                    shapePositioning.AllShapeInfoElementaryCell[0].SingleShape = shapes[patchesKey3];
                    shapePositioning.AllShapeInfoElementaryCell[0].LayerToPlaceSingleShape = KwLayer.L0L1;
                    shapePositioning.AllShapeInfoElementaryCell[1].SingleShape = null; //remove if only one pice is used
                }

                if (columns > 1)
                {
                    shapesToPosition[1, 1] = shapePositioning;
                }
                else
                {
                    shapesToPosition[1, 0] = shapePositioning;
                }
            }

            // Cells without a shape stay null, and callers treat null cells as empty.
            return shapesToPosition;
        }

        /// <summary>Adds or replace formpieces to pattern.</summary>
        /// <param name="singlePattern">singlePattern.</param>
        /// <param name="state">Destination State of Pattern.</param>
        /// <param name="shapesToPosition">The Proposal of shapes.</param>
        /// <returns>True if positioned.</returns>
        public static bool SetFormPiecesToPattern(ISinglePatternData singlePattern, IStateDataBase state, ShapePositioningData[,] shapesToPosition)
        {
            // Validates the grid, then follows one of three routes. It rebuilds existing
            // formpieces in place when the filled cells name existing keys, adds shapes to a
            // pattern without formpieces, or adds them beside formpieces already present. New and
            // updated cells cannot be mixed in one call.
            IList<FormPiecePositionInfo>? formPieces = DependencyInjectionFactory.GetInstance<IKwFormPiecePatternHanding>().GetAllFormPiecePositionInfos(singlePattern, state, false, false);

            if (formPieces == null)
            {
                return false;
            }

            int rows = shapesToPosition.GetLength(0);
            int columns = shapesToPosition.GetLength(1);

            // A grid with no rows or no columns is refused.
            if (rows < 1 || columns < 1)
            {
                return false;
            }

            // Placement is refused while the pattern has pending forms.
            if (singlePattern.PendingForms.Count > 0)
            {
                PhxMessageBox.Show("Funktion is not implemented: Shape placing at pattern with formpieces!", "Missing function", MessageBoxButton.OK, (MessageBoxImage)MessageBoxIcon.Warning);
                return false;
            }

            // The layer rules are checked before anything on the pattern changes.
            if (!CheckShapeAndformPiecesDialogSettings(singlePattern, state, shapesToPosition))
            {
                return false;
            }

            IShapeToRasterform formToRasterForm = DependencyInjectionFactory.GetInstance<IShapeToRasterform>();

            // Rasterform data is initialized on the design state only when
            // CheckSingleShapeCanBeAdded allows it, and placement continues either way.
            if (singlePattern.CheckSingleShapeCanBeAdded())
            {
                formToRasterForm.InitRasterform(singlePattern.DesignState, false, true);
            }

            // Cells with a shape are classified by KeyOfAnExistingformPiece: Empty means a new
            // formpiece, and any other key means an update of that piece.
            bool hasNew = false;
            bool hasUpdates = false;

            // Check for new or updated:
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    if (shapesToPosition[r, c] != null && shapesToPosition[r, c].ContainsShape())
                    {
                        if (shapesToPosition[r, c].KeyOfAnExistingformPiece.Key == Key16.Empty.Key)
                        {
                            hasNew = true;
                        }
                        else
                        {
                            hasUpdates = true;
                        }
                    }
                }
            }

            // A grid that mixes new shapes with updates is refused before any change is made.
            if (hasNew && hasUpdates)
            {
                string message = new KWB_FormPiecesAddAndUpdateOfShapesNotPossibleMessage(null).TranslatedMessage;
                string Caption = TranslationManager.Translation["Error"].ToString();
                PhxMessageBox.Show(message, Caption, MessageBoxButton.OK, (MessageBoxImage)MessageBoxIcon.Hand);
                return false;
            }

            // No cell holds a shape, so there is nothing to place and the call counts as a
            // success.
            if (!hasNew && !hasUpdates)
            {
                return true;
            }

            // Update Logic: Existing formpieces are removed and newly positioned at their old position
            if (hasUpdates)
            {
                // The loop counters are bytes because GetCaFormPiecesNo takes byte indexes.
                for (byte rowInput = 0; rowInput < rows; rowInput++)
                {
                    for (byte columnInput = 0; columnInput < columns; columnInput++)
                    {
                        if (shapesToPosition[rowInput, columnInput] != null && shapesToPosition[rowInput, columnInput].ContainsShape())
                        {
                            if (shapesToPosition[rowInput, columnInput].KeyOfAnExistingformPiece.Key != Key16.Empty.Key)
                            {
                                // A key without a matching existing formpiece is skipped without a
                                // message.
                                FormPiecePositionInfo? end = formPieces.FirstOrDefault(fp => fp.FormPieceKey.Key == shapesToPosition[rowInput, columnInput].KeyOfAnExistingformPiece.Key);

                                // Cells are processed one after another, so cells updated before a
                                // failing cell keep their new formpiece. For each cell, the trial
                                // conversion at position 0,0 with the boolean argument true only
                                // feeds the overlap test, and the old piece is removed only after
                                // that test passes.
                                if (end != null)
                                {
                                    // Derived from the cell's place among the filled cells of its
                                    // grid row; see GetCaFormPiecesNo.
                                    byte caFormpiecesNo = GetCaFormPiecesNo(shapesToPosition, columnInput, rowInput);

                                    // For the update we have to build completely before any changes are done...so convert the shape to formpiece...
                                    IList<IPatternElementData> newPatternPartList = KwShapeToRasterform.PositionShapeOnPattern(singlePattern, state, shapesToPosition[rowInput, columnInput],
                                        new Position<int>(0, 0), true, caFormpiecesNo);

                                    // ...and prevent overlapping of different shapes...
                                    if (IsNewFormPieceAfterUpdateOverlappingWithOtherFormpiece(singlePattern, state, newPatternPartList, formPieces, shapesToPosition[rowInput, columnInput]))
                                    {
                                        string message = new KWB_FormPiecesUpdateNotPossibleBecauseOverlappingMessage(null).TranslatedMessage;
                                        string Caption = TranslationManager.Translation["Error"].ToString();
                                        PhxMessageBox.Show(message, Caption, MessageBoxButton.OK, (MessageBoxImage)MessageBoxIcon.Hand);
                                        return false;
                                    }

                                    // ...and for the update remove and add...
                                    RemoveFormpieceFromPattern(singlePattern, state, shapesToPosition[rowInput, columnInput], end);
                                    // The rebuilt shape is positioned at the old piece's
                                    // LeftBottomPos, so an update keeps the formpiece where it
                                    // was.
                                    KwShapeToRasterform.PositionShapeOnPattern(singlePattern, state, shapesToPosition[rowInput, columnInput], end.LeftBottomPos, false, caFormpiecesNo);
                                }
                            }
                        }
                    }
                }

                return true;
            }

            // Add New Logic: pattern without formpieces
            if (!formPieces.Any())
            {
                // calculate the needed width and height of all shapes
                int widthRelation = 0;
                // The width needed is the widest row, summing the shape widths plus
                // KwDistanceSleeveBody between neighbours, and the height needed is the sum of
                // each row's tallest shape. Widths 80, 200 and 80 with a distance of 10 give 80 +
                // 200 + 10 + 80 + 10 = 380.
                int firstRowOutSideShape = 0;
                for (int r = 0; r < rows; r++)
                {
                    int heightAtRow = 0;
                    int widthAtRow = 0;
                    bool hasFreeElement = true;

                    for (byte c = 0; c < columns; c++)
                    {
                        if (shapesToPosition[r, c] != null && shapesToPosition[r, c].ContainsShape())
                        {
                            heightAtRow = Math.Max(heightAtRow, shapesToPosition[r, c].GetHeightInStitches());
                            widthAtRow += shapesToPosition[r, c].GetWidthInStitches();

                            if (!hasFreeElement)
                            {
                                // The distance is added only from a row's second shape on, because
                                // hasFreeElement is true only until the first shape is counted.
                                widthAtRow += singlePattern.Configuration.KwDistanceSleeveBody;
                            }

                            hasFreeElement = false;
                        }
                    }

                    firstRowOutSideShape += heightAtRow;
                    widthRelation = Math.Max(widthAtRow, widthRelation);
                }

                // Increase pattern size by duplicating border rows for new positions in rasterform:
                if (!KwShapeToRasterform.CheckSizeOfPatternAndEnlarge(state, widthRelation, firstRowOutSideShape))
                {
                    return false;
                }

                // Value for centering if there is one row only
                int startAt = 0;
                // This offset centres the whole block and is rounded down to an even needle: 501
                // needles with a width of 380 give 60, and 503 needles give 61, which becomes 60.
                if (state.NrOfNeedles > widthRelation)
                {
                    startAt = (state.NrOfNeedles - widthRelation) / 2;

                    // Ensure Even Number
                    if (startAt % 2 != 0)
                    {
                        startAt--;
                    }
                }

                for (byte rowInput = 0; rowInput < rows; rowInput++)
                {
                    // Queried again for every grid row, after the shapes of the previous rows were
                    // placed, so each row starts at the row
                    // KwShapeToRasterform.GetFirstRowOutSideShape reports for the pattern as it is
                    // now.
                    int firstRowOutSideShapeAtColumn = KwShapeToRasterform.GetFirstRowOutSideShape(state, KwLayer.L0L1, 0);
                    // Counting the shapes first decides between centring a single shape and
                    // placing several side by side.
                    int shapesInRow = 0;
                    for (int columnInput = 0; columnInput < columns; columnInput++)
                    {
                        if (shapesToPosition[rowInput, columnInput] != null && shapesToPosition[rowInput, columnInput].ContainsShape())
                        {
                            shapesInRow++;
                        }
                    }

                    for (byte columnInput = 0; columnInput < columns; columnInput++)
                    {
                        // Centering if one row only:
                        if (shapesInRow == 1)
                        {
                            if (shapesToPosition[rowInput, columnInput] != null && shapesToPosition[rowInput, columnInput].ContainsShape() &&
                                shapesToPosition[rowInput, columnInput].KeyOfAnExistingformPiece.Key == Key16.Empty.Key)
                            {
                                // A lone shape is centred inside the block: a width of 380, a
                                // shape of 200 and startAt 60 give 190 - 100 + 60 = 150.
                                int startAtFinal = (widthRelation / 2) - (shapesToPosition[rowInput, columnInput].GetWidthInStitches() / 2) + startAt;
                                byte caFormpiecesNo = GetCaFormPiecesNo(shapesToPosition, columnInput, rowInput);
                                KwShapeToRasterform.PositionShapeOnPattern(singlePattern, state, shapesToPosition[rowInput, columnInput], new Position<int>(startAtFinal, firstRowOutSideShapeAtColumn), false, caFormpiecesNo);
                            }
                        }
                        else
                        {
                            // at right alignment
                            if (shapesToPosition[rowInput, columnInput] != null && shapesToPosition[rowInput, columnInput].ContainsShape() &&
                                shapesToPosition[rowInput, columnInput].KeyOfAnExistingformPiece.Key == Key16.Empty.Key)
                            {
                                // first tells whether any earlier column of this row already holds
                                // a shape.
                                bool first = true;
                                for (int find = 0; find < columnInput; find++)
                                {
                                    if (shapesToPosition[rowInput, find].ContainsShape())
                                    {
                                        first = false;
                                    }
                                }

                                // Each shape goes to the column that
                                // KwShapeToRasterform.GetFirstColumnOutSideShapeFromRight reports,
                                // queried after the previous shape was placed. The first shape
                                // adds the centring offset, and later shapes add
                                // KwDistanceSleeveBody as a gap.
                                int startAtFinal = KwShapeToRasterform.GetFirstColumnOutSideShapeFromRight(state, KwLayer.L0L1, firstRowOutSideShapeAtColumn);

                                // Special treatment for axes position means two sleeves are next to each other so at a fixed distance defined in the configuration
                                if (!first)
                                {
                                    startAtFinal += singlePattern.Configuration.KwDistanceSleeveBody;
                                }
                                else
                                {
                                    startAtFinal += startAt;
                                }

                                byte caFormpiecesNo = GetCaFormPiecesNo(shapesToPosition, columnInput, rowInput);
                                KwShapeToRasterform.PositionShapeOnPattern(singlePattern, state, shapesToPosition[rowInput, columnInput], new Position<int>(startAtFinal, firstRowOutSideShapeAtColumn), false, caFormpiecesNo);
                            }
                        }
                    }
                }

                return true;
            }

            // Add Logic: pattern already contains formpieces
            {
                // Columns form the outer loop and rows the inner one. Until a cell naming an
                // existing formpiece is met, new shapes go to the left edge; after that,
                // hasFreeElement stays true and every further new shape is added to the right of
                // the occupied area.
                bool hasFreeElement = false;
                for (byte columnInput = 0; columnInput < columns; columnInput++)
                {
                    for (byte rowInput = 0; rowInput < rows; rowInput++)
                    {
                        // first items are pasted at left and top of pattern
                        if (shapesToPosition[rowInput, columnInput].KeyOfAnExistingformPiece.Key != Key16.Empty.Key)
                        {
                            hasFreeElement = true;
                        }

                        // Cells naming an existing formpiece are not placed here, because this
                        // route only adds new shapes.
                        if (shapesToPosition[rowInput, columnInput] != null && shapesToPosition[rowInput, columnInput].ContainsShape() &&
                            shapesToPosition[rowInput, columnInput].KeyOfAnExistingformPiece.Key == Key16.Empty.Key)
                        {
                            if (!hasFreeElement)
                            {
                                // Needles needed on the left are the shape width plus
                                // KwDistanceSleeveBody minus the first occupied column from the
                                // left. A width of 80, a distance of 10 and a first column of 120
                                // give -30, so there is no widening and the shape starts at needle
                                // 30; a value of -31 would also start at 30 after rounding down to
                                // even.
                                int firstColumnInSideShape = KwShapeToRasterform.GetFirstColumnInSideShapeFromLeft(state, KwLayer.L0L1, 0);
                                int widthNeeded = shapesToPosition[rowInput, columnInput].GetWidthInStitches() + singlePattern.Configuration.KwDistanceSleeveBody - firstColumnInSideShape;
                                int startAtInternal = 0;

                                // Increase pattern size
                                if (widthNeeded > 0)
                                {
                                    // A positive need widens the pattern at needle 0 by calling
                                    // DuplicateNeedles with widthNeeded / 2, then reinitializes
                                    // rasterform data for needles 0 to widthNeeded - 1.
                                    state.DuplicateNeedles(0, 2, 0, widthNeeded / 2, true, false);
                                    KwShapeToRasterform.InitRasterformData(state, false, 0, widthNeeded - 1);
                                }
                                else if (widthNeeded < 0)
                                {
                                    // for the first new shape add a little space before (axes...)
                                    startAtInternal = Math.Abs(widthNeeded);

                                    if (startAtInternal % 2 != 0)
                                    {
                                        startAtInternal--;
                                    }
                                }

                                // A shape taller than the pattern adds rows near the bottom
                                // through DuplicateRows, and rasterform data is reinitialized from
                                // the old row count to the new last row.
                                int heightNeeded = shapesToPosition[rowInput, columnInput].GetHeightInStitches() - state.NrOfRows;

                                if (heightNeeded > 0)
                                {
                                    int oldRows = state.NrOfRows;
                                    state.DuplicateRows(state.NrOfRows - 1 - 2, 2, state.NrOfRows - 1, heightNeeded / 2, true, true);
                                    KwShapeToRasterform.InitRasterformData(state, true, oldRows, state.NrOfRows - 1);
                                }

                                byte caFormpiecesNo = GetCaFormPiecesNo(shapesToPosition, columnInput, rowInput);
                                // New shapes on this route start at row 0.
                                KwShapeToRasterform.PositionShapeOnPattern(singlePattern, state, shapesToPosition[rowInput, columnInput], new Position<int>(startAtInternal, 0), false, caFormpiecesNo);
                            }
                            else
                            {
                                // Add from right bottom position
                                int lastColumnWhereNoInnerShapeInAddingAtBottom = KwShapeToRasterform.GetFirstColumnOutSideShapeFromRight(state, KwLayer.L0L1, 0);
                                // The free needles on the right are those after the column
                                // reported from the right: 500 needles and column 399 leave 100. A
                                // shape 80 wide with a distance of 10 needs 90, so the result is
                                // -10 and the pattern is not widened.
                                int widthNeeded = shapesToPosition[rowInput, columnInput].GetWidthInStitches() + singlePattern.Configuration.KwDistanceSleeveBody - (state.NrOfNeedles - lastColumnWhereNoInnerShapeInAddingAtBottom - 1);

                                if (widthNeeded > 0)
                                {
                                    int oldStateNrOfNeedles = state.NrOfNeedles;
                                    // Widening on the right calls DuplicateNeedles near the last
                                    // needles and reinitializes rasterform data from the old
                                    // needle count to the new last needle.
                                    state.DuplicateNeedles(state.NrOfNeedles - 2, 2, state.NrOfNeedles, widthNeeded / 2, true, false);
                                    KwShapeToRasterform.InitRasterformData(state, false, oldStateNrOfNeedles, state.NrOfNeedles - 1);
                                }

                                int heightNeeded = shapesToPosition[rowInput, columnInput].GetHeightInStitches() - state.NrOfRows;

                                if (heightNeeded > 0)
                                {
                                    int oldRows = state.NrOfRows;
                                    state.DuplicateRows(state.NrOfRows - 1 - 2, 2, state.NrOfRows - 1, heightNeeded / 2, true, true);
                                    KwShapeToRasterform.InitRasterformData(state, true, oldRows, state.NrOfRows - 1);
                                }

                                // check if equal layer is not another start reference
                                lastColumnWhereNoInnerShapeInAddingAtBottom = KwShapeToRasterform.GetFirstColumnOutSideShapeFromRight(state, KwLayer.L0L1, 0);
                                // The column is queried again because widening may have changed
                                // it, and then the KwDistanceSleeveBody gap is added.
                                lastColumnWhereNoInnerShapeInAddingAtBottom += singlePattern.Configuration.KwDistanceSleeveBody;
                                byte caFormpiecesNo = GetCaFormPiecesNo(shapesToPosition, columnInput , rowInput);
                                // Shapes added on the right also start at row 0.
                                KwShapeToRasterform.PositionShapeOnPattern(singlePattern, state, shapesToPosition[rowInput, columnInput], new Position<int>(lastColumnWhereNoInnerShapeInAddingAtBottom, 0), false, caFormpiecesNo);
                            }
                        }
                    }
                }

                return true;
            }
        }

        /// <summary>Remove a formpiece from a pattern.</summary>
        /// <param name="singlePattern">singlePattern.</param>
        /// <param name="state">The State.</param>
        /// <param name="shapesToPosition">The shape with eithe just the formpiece key or to be used to set new via other method.</param>
        /// <param name="existingformPiece">Position of the formpiece to remove.</param>
        /// <returns>Always true.</returns>
        public static bool RemoveFormpieceFromPattern(ISinglePatternData singlePattern, IStateDataBase state, ShapePositioningData shapesToPosition, FormPiecePositionInfo existingformPiece)
        {
            // Clears the piece once for each elementary slot that holds a shape, each time limited
            // to that slot's layer. After each clearing it asks IKwFormPieceManager to remove the
            // formpiece entry, so a cell with two shapes calls RemoveFormPiece twice for the same
            // key.
            foreach (ShapePositioningData.ShapeInfoElementaryCell info in shapesToPosition.AllShapeInfoElementaryCell)
            {
                if (info.SingleShape != null)
                {
                    // remove outline/formpiece
                    RemoveFormpieceFromPatternInternal(singlePattern, state, info.LayerToPlaceSingleShape, existingformPiece);

                    // remove FormpieceInfo:
                    DependencyInjectionFactory.GetInstance<IKwFormPieceManager>().RemoveFormPiece(singlePattern, shapesToPosition.KeyOfAnExistingformPiece, true);
                }
            }

            return true;
        }

        /// <summary>Remove a formpiece from a pattern.</summary>
        /// <param name="singlePattern">singlePattern.</param>
        /// <param name="targetState">targetState.</param>
        /// <param name="layer">Layer of formpiece.</param>
        /// <param name="existingformPiece">Position of the formpiece to remove.</param>
        private static void RemoveFormpieceFromPatternInternal(ISinglePatternData singlePattern, IStateDataBase targetState, KwLayer layer, FormPiecePositionInfo existingformPiece)
        {
            // Collects the form mark keys met in the cleared needles; they become candidates for
            // removal from the mark table once nothing references them.
            IList<Key16> FormMarksToCheckToRemove = new List<Key16>();

            // Only the piece's recorded RowRanges are cleared, so needles of the same rows outside
            // those ranges keep their data.
            foreach (KeyValuePair<int, Range<int>> rowRange in existingformPiece.RowRanges)
            {
                IRowData rowState = targetState.GetRowByIndex(rowRange.Key);
                if (rowState != null)
                {
                    // Exclude rows not in the wanted layer if a layer was defined for filtering.
                    if (layer != KwLayer.L0L1)
                    {
                        // Rows without layer information are cleared for any layer, while rows
                        // whose layer differs from the requested one are skipped.
                        var rowLayer = rowState.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer);
                        if (rowLayer.KnittingLayer != null)
                        {
                            if (rowLayer.KnittingLayer.Value != layer)
                            {
                                continue;
                            }
                        }
                    }

                    // Buffers needed to speedup the process
                    var rowTransparencyBuffer = rowState.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                    var rowFormBorderColorBuffer = rowState.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
                    var rowFormMarkKeyBuffer = rowState.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).GetWriteable();
                    var rowFormModuleBuffer = rowState.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                    var rowFormFlagsBuffer = rowState.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();

                    for (int iNeedle = rowRange.Value.From; iNeedle <= rowRange.Value.To; iNeedle++)
                    {
                        // clear needle
                        rowTransparencyBuffer[iNeedle] = NeedleTransparency.Transparent;
                        rowFormBorderColorBuffer[iNeedle] = Key16.Empty;
                        rowFormModuleBuffer[iNeedle] = KeKey16.Empty;
                        rowFormFlagsBuffer[iNeedle] = FormFlags.None;

                        // delete Marks:
                        if (rowFormMarkKeyBuffer[iNeedle].Key != Key16.Empty.Key && !FormMarksToCheckToRemove.Contains(rowFormMarkKeyBuffer[iNeedle]))
                        {
                            FormMarksToCheckToRemove.Add(rowFormMarkKeyBuffer[iNeedle]);
                        }

                        rowFormMarkKeyBuffer[iNeedle] = Key16.Empty;
                    }

                    // The writable copies must be set back on the row for the clearing to take
                    // effect.
                    rowState.Set(NeedleDataKind.Transparency, rowTransparencyBuffer);
                    rowState.Set(NeedleDataKind.FormBorderColorKey, rowFormBorderColorBuffer);
                    rowState.Set(NeedleDataKind.FormMarkKey, rowFormMarkKeyBuffer);
                    rowState.Set(NeedleDataKind.FormModuleKey, rowFormModuleBuffer);
                    rowState.Set(NeedleDataKind.FormFlags, rowFormFlagsBuffer);
                }
            }

            // Remove mark tables:
            singlePattern.DesignState.UpdateUsedInformation();

            // Usage information is refreshed first, so a mark still referenced elsewhere in the
            // design state stays in TableFormMarks. ToArray takes a snapshot so that entries can
            // be removed while iterating.
            foreach (ITableItemRefFormMarks markElement in singlePattern.TableFormMarks.ToArray())
            {
                if (FormMarksToCheckToRemove.Contains(markElement.Key) && !singlePattern.DesignState.UsedInformation.IsTableKeyUsed(TableKind.FormMarks, markElement.Key))
                {
                    singlePattern.TableFormMarks.Remove(markElement.Key);
                }
            }
        }


        /// <summary>Checks for overlapping in a second step because pasting item could have scaled as part of fit to size.</summary>
        /// <param name="singlePattern">For formPiecePatternHanding.</param>
        /// <param name="state">Pattern stateData.</param>
        /// <param name="newPatternPartList">Shape as rasterform.</param>
        /// <param name="allFormPieces">All existing formpieces.</param>
        /// <param name="shapePosData">Positioning data of formpiece to check.</param>
        /// <returns>Returns bool if overlapps.</returns>
        private static bool IsNewFormPieceAfterUpdateOverlappingWithOtherFormpiece(ISinglePatternData singlePattern, IStateDataBase state, IList<IPatternElementData> newPatternPartList, IList<FormPiecePositionInfo> allFormPieces, ShapePositioningData shapePosData)
        {
            foreach (IPatternElementData patternElement in newPatternPartList)
            {
                // Each element from the trial conversion is scanned for the formpiece key across
                // all layers, with no selection filter, no error tolerance and no outside-shape
                // check, which gives the piece's bounds inside that element.
                FormPiecePositionInfo? resultFormPieceInPattern = GetKwformPieceInfoInternal(singlePattern, patternElement.StateData, shapePosData.KeyOfAnExistingformPiece, KwLayer.L0L1, false, false, false);

                // An element where the piece is not found, or where the scan reported an error,
                // ends the check as not overlapping, and the remaining elements are not tested.
                if (resultFormPieceInPattern == null)
                {
                    return false;
                }

                // The overlap test itself is done by
                // KwFormPiecePatternHanding.IsKwformPieceOverlappingWithUpdate, which receives the
                // target state, all existing pieces and the bounds just found.
                if (KwFormPiecePatternHanding.IsKwformPieceOverlappingWithUpdate(state, shapePosData.KeyOfAnExistingformPiece, patternElement, allFormPieces, resultFormPieceInPattern))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Get information if the left or right position is the last one used at one of the underlayers and up to 3 formpieces are possible per row.
        /// </summary>
        /// <param name="shapesToPosition">full state with all.</param>
        /// <param name="column">shape column.</param>
        /// <param name="row">shape row.</param>
        /// <returns>0 if not found and 3 is max value at this time.</returns>
        private static byte GetCaFormPiecesNo(ShapePositioningData[,] shapesToPosition, byte column, byte row)
        {
            int columns = shapesToPosition.GetLength(1);

            // found counts the filled cells in the row. lastIsAtIndex counts those up to and
            // including column, which is the cell's 1-based position among them when the cell
            // itself is filled.
            byte found = 0;
            byte lastIsAtIndex = 0;

            for (int c = 0; c < columns; c++)
            {
                if (shapesToPosition[row, c] != null && shapesToPosition[row, c].ContainsShape())
                {
                    found++;

                    if (c <= column)
                    {
                        lastIsAtIndex++;
                    }
                }
            }

            // A single shape gives 1. Of two shapes, the first gives 2 and the second 3. Of three,
            // the first gives 2, the middle 1 and the last 3, so a left sleeve, a body and a right
            // sleeve get 2, 1 and 3. Any other count, including more than three, gives 0.
            if (found == 1)
            {
                return 1;
            }

            if (found == 2)
            {
                if (lastIsAtIndex < found)
                {
                    return 2;
                }

                return 3;
            }

            if (found == 3)
            {
                if (lastIsAtIndex == 1)
                {
                    return 2;
                }
                else if (lastIsAtIndex == 2)
                {
                    return 1;
                }

                return 3;
            }

            return 0;
        }
    }
}
