/*
 * Enlarges a design state's needle and row grid so that a shape placed at an anchor position fits
 * inside it, then fills the new cells with the state's default needle data. Both public Resize
 * overloads work out a fix point, a target size and a count of start rows, and pass them to
 * ResizeInternal. ResizeInternal decides how many rows to add on top and at the bottom and how
 * many needles on each side. It may ask the user first, then runs one transaction that removes the
 * start and picking-up, inserts rows and needles, fills them with FillRowWithData and inserts the
 * start and picking-up again. The anchor is passed by ref and is moved by the needles inserted on
 * the left and the rows inserted at the bottom.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.Dialogs.Common;
using Phx.Translation;

namespace Phx.Components.Business {
    internal class ResizeStateFromShape : IResizeStateFromShape {
        /// <summary>
        /// Resizes to a plain width and height. The anchor is the middle of the current needle
        /// count and the fix point is the middle of the new width, both at row 0, so the width
        /// grows evenly on both sides. For example, with 100 needles and newWidth 120, the anchor X
        /// is 50 and the fix X is 60, so fixNeedlesLeft is -10. That gives 10 needles on the left
        /// and -10 + 120 - 100 = 10 on the right. The call is silent, and its result and the local
        /// anchor are discarded.
        /// </summary>
        public void Resize(IDesignStateData designState, int newWidth, int newHeight) {
            int nrOfNeedles = designState.NrOfNeedles;
            var anchorPosition = new Position<int>(nrOfNeedles / 2, 0);
            ResizeInternal(designState, new Position<int>(newWidth / 2, 0), newWidth, newHeight, 0, ref anchorPosition, true, true, false);
        }

        /// <summary>
        /// Resizes so that a shape placed with its fix point on anchorPosition fits. A shape
        /// without FormInfoCenter uses a fix point of (0,0), and a shape with no rows never resizes
        /// anything. This overload turns on insertSpareSpace, so a growing state also gets a spare
        /// margin.
        /// </summary>
        public ResizeStateFromShapeResult Resize(IDesignStateData designState, IPatternElementData form, ref Position<int> anchorPosition, bool silent, bool insertRowsOfStart = false) {
            var formFixPoint = form.FormInfoCenter?.FixPoint ?? new Position<int>();
            if(form.StateData.Rows.Count == 0)
                return ResizeStateFromShapeResult.NoResizingRequired;
            // Looks through the non-empty KeKey occurrences of the shape's first row. Each one is
            // mapped through the project's module collection by its unflagged key, unresolved keys
            // are dropped, and the first module of type StartElement is taken. The result is null
            // if the shape carries no start.
            IModuleData startModule = form.StateData.Rows.First().GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Where(a => a.Key != Key16.Empty.Key).Select(keKey => designState.PatternProject.ModuleCollection.GetModuleRegionHost(keKey.UnFlaggedKey)?.Module).Where(a => a != null).ToArray().FirstOrDefault(a=> a.ModuleType == ModuleTypes.StartElement);
            bool shapeStartFound = false;
            int nrOfRowsInShapeStart = 0;

            if(startModule != null) {
                shapeStartFound = true;
                var startKeyOfShape = new KeKey16(startModule.Key.Key, designState.SinglePattern.KnittingTechnology, MirrorKind.None);
                // Counts the shape rows whose KeKey occurrences contain the start module's key,
                // built with the pattern's knitting technology and no mirroring.
                nrOfRowsInShapeStart = form.StateData.Rows.Count(row => row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Contains(startKeyOfShape));
            }

            return ResizeInternal(designState, formFixPoint, form.StateData.NrOfNeedles, form.StateData.NrOfRows, nrOfRowsInShapeStart, ref anchorPosition, silent, insertRowsOfStart, shapeStartFound, true);
        }

        /// <summary>
        /// Returns ResizingCanceled when the user declines, NoResizingRequired when neither width
        /// nor height has to grow, and ResizeSucessfull otherwise. It also returns ResizeSucessfull
        /// when the needle limit stopped any widening. anchorPosition is updated in place when
        /// needles are inserted on the left or rows at the bottom.
        /// </summary>
        private ResizeStateFromShapeResult ResizeInternal(IDesignStateData designState, Position<int> formFixPoint, int neededNrOfNeedles, int newHeight, int nrOfRowsInShapeStart, ref Position<int> anchorPosition, bool silent, bool insertRowsOfStart, bool shapeStartFound, bool insertSpareSpace = false) {
            var projectData = designState.SinglePattern.Order.PatternCollection.PatternProject;
            bool isKw = projectData.ProjectKind == PatternProjectKind.PatternKw;

            // Kw projects use even sizes only, so an odd width or height is rounded up, for
            // example 37 becomes 38.
            if(isKw) {
                if(neededNrOfNeedles % 2 != 0)
                    ++neededNrOfNeedles;
                if(newHeight % 2 != 0)
                    ++newHeight;
            }

            // Column of the state where the shape's first column lands. A negative value means the
            // shape reaches past the left edge, for example anchor X 5 and fix X 8 give -3, which
            // calls for 3 needles on the left.
            int fixNeedlesLeft = anchorPosition.X - formFixPoint.X;

            // Keeps the fix point inside the shape width. For example, fix X 12 with width 10
            // grows the width to 13.
            if(formFixPoint.X >= neededNrOfNeedles)
                neededNrOfNeedles += formFixPoint.X - neededNrOfNeedles + 1;

            var replaceStartService = DependencyInjectionFactory.GetInstance<IReplaceStart>();

            // The OneXOne technology counts as plating with plated binding, and the doubling
            // widths are doubled for it further down.
            var isStateUsingPlatingAndPlatedBinding = designState.SinglePattern.KnittingTechnology == KnittingTechnology.OneXOne;

            var startData = designState.SinglePattern.StartData;
            var pickingUpData = designState.SinglePattern.PickingUpElementKeyOrId;

            bool isUseDoubling = false;
            bool isUseInverseDoubling = false;

            ushort doublingWidthLeft = 0;
            ushort doublingWidthRight = 0;
            ushort inverseDoublingWidthLeft = 0;
            ushort inverseDoublingWidthRight = 0;

            var doublingElement = new UnionKeKeyOrId(System.Guid.Empty);
            var inverseDoublingElement = new UnionKeKeyOrId(System.Guid.Empty);
            UnionKeKeyOrId startElement = new UnionKeKeyOrId(System.Guid.Empty);

            IEnumerable<Key16> startRowRangeMarkKeys = null;

            bool startExists = false;

            // The start settings are saved in locals while a start exists. The start is removed
            // inside the transaction and these values are written back before it is inserted
            // again.
            if(!startData.StartElementKeyOrId.IsEmpty) {

                isUseDoubling = startData.UseDoubling;
                isUseInverseDoubling = startData.UseInverseDoubling;

                doublingWidthLeft = startData.DoublingWidthLeft;
                doublingWidthRight = startData.DoublingWidthRight;
                inverseDoublingWidthLeft = startData.InverseDoublingWidthLeft;
                inverseDoublingWidthRight = startData.InverseDoublingWidthRight;

                doublingElement = startData.DoublingElementKeyOrId;
                inverseDoublingElement = startData.InverseDoublingElementKeyOrId;

                startRowRangeMarkKeys = startData.StartRowRangeMarkKeys;

                startElement = startData.StartElementKeyOrId;
                var useStartRepeatAndEndArea = startData.UseStartRepeatAndEndArea;

                startExists = true;
            }

            int insertStartNrOfRows = 0;

            // Row of the state where the shape's bottom row lands. A negative value means rows
            // have to be inserted at the bottom.
            int fixFormRows = anchorPosition.Y - formFixPoint.Y;

            // Only when the shape carries its own start and the state has none are the shape's
            // start rows placed below the anchor. With insertRowsOfStart the fix point Y is also
            // subtracted, for example anchor Y 2, 5 start rows and fix Y 1 give -4, so 4 rows go
            // in at the bottom. In every other case the start row count is zeroed so it has no
            // effect on the height checks.
            if(shapeStartFound && !startExists) {
                if(insertRowsOfStart)
                    fixFormRows = (anchorPosition.Y - nrOfRowsInShapeStart) - formFixPoint.Y;
                else
                    fixFormRows = (anchorPosition.Y - nrOfRowsInShapeStart);
            }
            else
                nrOfRowsInShapeStart = 0;

            // Rows the shape needs above the current top. For example, fixFormRows 3, height 20
            // and 18 existing rows give 5 rows.
            var rowsToAddOnTop = (fixFormRows + newHeight) - designState.NrOfRows;

            if(fixFormRows < 0) {
                insertStartNrOfRows = System.Math.Abs(fixFormRows);
            }

            // True when rows are needed at the bottom but no more than the shape's start rows.
            var topHeightFits = insertStartNrOfRows > 0 && !(insertStartNrOfRows > nrOfRowsInShapeStart);
            // True when rows are needed on top, or when the bottom needs more rows than the
            // shape's start rows. Only this case, together with width, leads to the prompt.
            var bottomHeightFits = rowsToAddOnTop > 0 || insertStartNrOfRows > nrOfRowsInShapeStart;
            var isHeightDoesNotFittin = bottomHeightFits || topHeightFits;

            // With OneXOne the doubling widths count twice in needles, for example a doubling
            // width of 3 takes 6 needles.
            var doublingWidthRight2 = (int)(isStateUsingPlatingAndPlatedBinding ? doublingWidthRight * 2 : doublingWidthRight);
            var doublingWidthLeft2 = (int)(isStateUsingPlatingAndPlatedBinding ? doublingWidthLeft * 2 : doublingWidthLeft);

            // Needles by which the shape's right edge passes the last needle, plus the right
            // doubling width when doubling is used. For example, fixNeedlesLeft 10, width 95 and
            // 100 needles give 5.
            var addNeedlesRight = fixNeedlesLeft + neededNrOfNeedles - designState.NrOfNeedles;
            if(isUseDoubling)
                addNeedlesRight += doublingWidthRight2;

            // Without doubling, a positive fixNeedlesLeft leaves this value at or below zero, so
            // nothing is added on the left. With doubling, enough needles are added to keep
            // doublingWidthLeft2 free columns left of the shape, for example doubling 4 and
            // fixNeedlesLeft 1 give 3.
            var addNeedlesLeft = -fixNeedlesLeft;
            if(isUseDoubling)
            {
                if(fixNeedlesLeft < doublingWidthLeft2)
                    addNeedlesLeft = System.Math.Abs(doublingWidthLeft2 - fixNeedlesLeft);
            }
            else
            {
                if(fixNeedlesLeft < 0)
                    addNeedlesLeft = System.Math.Abs(fixNeedlesLeft);
            }

            // don't insert a needle because of odd and even ... in Kw 14,09,2018
            if((isKw || isStateUsingPlatingAndPlatedBinding) && (addNeedlesLeft % 2 != 0 && addNeedlesRight % 2 != 0)) {
                // When both sides would get an odd count, one needle is added on each side so
                // each side stays even, e.g. left 3 and right 5 become left 4 and right 6. If
                // only one side is odd, nothing changes here.
                ++ addNeedlesLeft;
                ++ addNeedlesRight;
            }

            // A positive count on either side means the state must be widened.
            var isWidthDoesNotFitting = addNeedlesRight > 0 || addNeedlesLeft > 0;

            // Without any growth the method returns before a transaction is opened.
            if(isWidthDoesNotFitting || isHeightDoesNotFittin) {
                // The prompt appears only when the call is not silent and the width or the top or
                // large bottom growth is needed, so small bottom growth inside the start rows goes
                // ahead without asking. Answering No, or closing the box with None, cancels the
                // resize before anything is changed.
                if(!silent && (isWidthDoesNotFitting || bottomHeightFits))
                {
                    MessageBoxResult result = PhxSuppressibleMessageBox.Show(PhxSuppressibleMessageBox.MessageBoxName.ResizeStateFromShape_MessageBoxText_ShapeTooBig, TranslationManager.Translation["ResizeStateFromShape_MessageBoxText_ShapeTooBig"].ToString(),
                                    TranslationManager.Translation["ResizeStateFromShape_MessageBoxTitle_ShapeTooBig"].ToString(), MessageBoxButton.YesNo, MessageBoxImage.Warning);
                    if(result == MessageBoxResult.No || result == MessageBoxResult.None) {
                        return ResizeStateFromShapeResult.ResizingCanceled;
                    }
                }
            }
            else
                return ResizeStateFromShapeResult.NoResizingRequired;

            // All edits below run inside one transaction unit for pattern resizing.
            using(TransactionUnit tu = new TransactionUnit(TransactionId.StateData_ResizePattern)) {

                // The existing start is removed before the grid changes and inserted again at the
                // end. A start given by Id is resolved to the key of the module with a matching
                // Id, and the key built from the stored value is kept if no module matches.
                // Removal is skipped while the pattern has pending forms.
                if(startExists) {
                    if(!startData.StartElementKeyOrId.IsEmpty) {
                        var startKeKey16 = new KeKey16(startData.StartElementKeyOrId.Key, designState.SinglePattern.KnittingTechnology, MirrorKind.None);
                        if(startData.StartElementKeyOrId.IsId) {
                            var moduleRegionHost = projectData.ModuleCollection.ModuleRegionHosts.FirstOrDefault(host => ((IKnittingElementBaseData)host.Module).Id == startData.StartElementKeyOrId.Id);
                            if(moduleRegionHost != null) {
                                var moduleKey = moduleRegionHost.Module.Key;
                                startKeKey16 = new KeKey16(moduleKey.UnFlaggedKey, designState.SinglePattern.KnittingTechnology, MirrorKind.None);
                            }
                        }
                        if(designState.SinglePattern.PendingForms.Count == 0)
                            replaceStartService.RemoveStart(designState, startKeKey16);
                    }
                }

                // A picking-up is removed here and inserted again at the end in the same way, also
                // skipped while pending forms exist.
                if(!pickingUpData.IsEmpty)
                {
                    if(designState.SinglePattern.PendingForms.Count == 0)
                        replaceStartService.RemovePickingUp(designState, pickingUpData);
                }

                List<IRowData> insertStateRows = new List<IRowData>();
                // The knitting layer of the last row is read before any rows are inserted. The
                // inserted rows use the opposite layer first, then alternate.
                KwLayer? kwColumnLayerLeft = designState.LastRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
                bool isKwColumnLayerLeftBack = kwColumnLayerLeft == KwLayer.L1;
                ushort maxNeedles = ValueRanges.Pattern_MaxNeedles;
                var isStateUsingPlatingAndPlatedBinding2 = designState.SinglePattern.KnittingTechnology == KnittingTechnology.OneXOne;
                var holdingMaxNeedles = maxNeedles;

                // Kw states and OneXOne allow twice the pattern's maximum needle count.
                if(designState.IsStateKw || isStateUsingPlatingAndPlatedBinding2)
                {
                    holdingMaxNeedles *= 2;
                }

                if(isHeightDoesNotFittin || isWidthDoesNotFitting)
                {
                    int insertRowOffset = 0;
                    int insertRowOffsetHelper = 0;

                    // Spare space adds 10 rows on top and 10 needles per side, or 20 per side for
                    // OneXOne, but only when some growth is needed anyway.
                    if(insertSpareSpace)
                    {
                        insertRowOffset = 10;
                        insertRowOffsetHelper = 10;

                        if(designState.SinglePattern.KnittingTechnology == KnittingTechnology.OneXOne)
                        {
                            insertRowOffsetHelper *= 2;
                        }

                        var neededNrOfNeedles2 = designState.NrOfNeedles;
                        var neededNrOfNeedles2Original = designState.NrOfNeedles;

                        // The totals with and without the margin count a side only if its count
                        // plus the margin is positive, so a side with enough room can still end at
                        // zero or below and get no needles.
                        if(addNeedlesLeft + insertRowOffsetHelper > 0)
                        {
                            neededNrOfNeedles2 = neededNrOfNeedles2 + addNeedlesLeft + insertRowOffsetHelper;
                            neededNrOfNeedles2Original = neededNrOfNeedles2Original + addNeedlesLeft;
                        }

                        if(addNeedlesRight + insertRowOffsetHelper > 0)
                        {
                            neededNrOfNeedles2 = neededNrOfNeedles2 + addNeedlesRight + insertRowOffsetHelper;
                            neededNrOfNeedles2Original = neededNrOfNeedles2Original + addNeedlesRight;
                        }

                        // When the margin would pass the needle limit but the resize without it
                        // fits, the margin per side becomes half the room left. For example, a
                        // limit of 400 with 390 needed without the margin gives 5 per side.
                        if(neededNrOfNeedles2 > holdingMaxNeedles && neededNrOfNeedles2Original <= holdingMaxNeedles)
                        {
                            insertRowOffsetHelper = (holdingMaxNeedles - neededNrOfNeedles2Original) / 2;
                        }
                    }

                    rowsToAddOnTop += insertRowOffset;

                    addNeedlesLeft += insertRowOffsetHelper;
                    addNeedlesRight += insertRowOffsetHelper;

                    isHeightDoesNotFittin = isHeightDoesNotFittin || (rowsToAddOnTop > 0);
                    // Rows and needles added for the margin turn on insertion even if the shape
                    // itself needed none in that direction.
                    isWidthDoesNotFitting = isWidthDoesNotFitting || (addNeedlesRight > 0) || (addNeedlesLeft > 0);
                }

                if(isHeightDoesNotFittin) {
                    if(rowsToAddOnTop > 0) {
                        // Rows for the top are inserted at the last row index. Rows for the bottom
                        // are inserted at index 0, and the anchor Y moves up by their count. With
                        // insertRowsOfStart the anchor Y then moves down by the shape's start
                        // rows, for example +4 and -5 give a net change of -1.
                        insertStateRows.AddRange(designState.InsertRows(designState.NrOfRows - 1, rowsToAddOnTop, true, false, false).ToArray());
                    }
                    if(insertStartNrOfRows > 0) {
                        insertStateRows.AddRange(designState.InsertRows(0, insertStartNrOfRows, false, false, false).ToArray());
                        anchorPosition.Y += insertStartNrOfRows;
                        if(insertRowsOfStart) {
                            anchorPosition.Y -= nrOfRowsInShapeStart;
                        }
                    }
                }

                if(isWidthDoesNotFitting)
                {
                    // Only positive side counts go into the total. If the total would pass the
                    // limit, no needles are inserted and both counts are zeroed, so the fill loop
                    // below adds no columns while inserted rows still stay. Unless silent, the
                    // error is shown in the first design view found.
                    bool isFillable = true;

                    int addNossss = 0;

                    if(addNeedlesLeft > 0)
                    {
                        addNossss += addNeedlesLeft;
                    }

                    if(addNeedlesRight > 0)
                    {
                        addNossss += addNeedlesRight;
                    }

                    if((int)designState.NrOfNeedles + addNossss > holdingMaxNeedles)
                    {
                        isFillable = false;
                        addNeedlesLeft = 0;
                        addNeedlesRight = 0;
                    }

                    if(isFillable)
                    {
                        // Needles on the left go in at index 0, so the existing columns and the
                        // anchor X move right by the same count. Kw states also get column data
                        // for the new columns.
                        if(addNeedlesLeft > 0) {
                            designState.InsertNeedles(0, addNeedlesLeft, false, false);
                            anchorPosition.X += addNeedlesLeft;

                            if(isKw)
                            {
                                DependencyInjectionFactory.GetInstance<IOrderManagement>().SetKwColumnData(designState, 0, addNeedlesLeft);
                            }
                        }

                        // The last index is read after the left insertion, so the right needles
                        // start at the current end, endNeedleIndex + 1.
                        int endNeedleIndex = designState.NrOfNeedles - 1;

                        if(addNeedlesRight > 0) {
                            designState.InsertNeedles(endNeedleIndex, addNeedlesRight, true, false);
                            if(isKw)
                            {
                                DependencyInjectionFactory.GetInstance<IOrderManagement>().SetKwColumnData(designState, endNeedleIndex + 1, addNeedlesRight);
                            }
                        }

                        // New needle columns are first set to OutsideForm in every row, so that
                        // FillRowWithData, which only overwrites OutsideForm cells outside inserted
                        // rows, fills them.
                        foreach(var row in designState.Rows) {
                            var naDataFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                            var naDataRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                            if(addNeedlesLeft > 0) {
                                naDataFront.Fill(0, addNeedlesLeft, NeedleActionId.OutsideForm);
                                naDataRear.Fill(0, addNeedlesLeft, NeedleActionId.OutsideForm);
                            }
                            if(addNeedlesRight > 0) {
                                naDataFront.Fill(endNeedleIndex + 1, addNeedlesRight, NeedleActionId.OutsideForm);
                                naDataRear.Fill(endNeedleIndex + 1, addNeedlesRight, NeedleActionId.OutsideForm);
                            }
                            // The edited action data is stored back on the row with Set.
                            row.Set(NeedleDataKind.NeedleActionFront, naDataFront);
                            row.Set(NeedleDataKind.NeedleActionRear, naDataRear);
                        }
                    }
                    else if(!silent)
                    {
                        string error = TranslationManager.Translation["ErrorText_Pattern_ChangingPatternSizeNotPossible"].ToString();

                        error += "\n";
                        error += TranslationManager.Translation["ErrorText_Pattern_MaxNeedles"].ToString();

                        IDocumentWindowDesignViewViewModel documentViewModel = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetAllViews().OfType<IDocumentWindowDesignViewViewModel>().FirstOrDefault();

                        if(documentViewModel != null)
                        {
                            documentViewModel.SetErrorMessage(error);
                        }
                    }
                }

                NeedleActionId naIdFront;
                NeedleActionId naIdRear;
                Key16 ciKey;

                // The fill values come from the state's default needle data. The front color index
                // is used for both faces.
                GetFillNeedleData(designState, out naIdFront, out naIdRear, out ciKey);

                var kwFillingData = new KwBasePatternFillingData();

                if(isKw) {
                    if(false /* other version: naIdRear == NeedleActionId.PositionInteriorLiftedOuterDone */) // NOTE: DIRTY HACK TO GET KW NORMAL TO WORK
                        kwFillingData.Init(true);
                    else
                        kwFillingData.Init(false);
                }

                // Every row, including the inserted ones, gets its new left and right columns
                // filled where they still hold OutsideForm. For Kw the layer is read from each
                // row.
                for(int i = 0, endRowIndex = designState.NrOfRows - 1; i <= endRowIndex; ++i)
                {
                    IRowData row = designState.GetRowByIndex(i);
                    if(row != null) {
                        if(isKw)
                            kwColumnLayerLeft = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
                        if(addNeedlesLeft > 0) {
                            // The new cells are marked OutsideForm in transparency only when the
                            // pattern cannot take another single shape.
                            FillRowWithData(row,
                                ciKey,
                                naIdFront,
                                naIdRear,
                                false,
                                designState.SinglePattern.KnittingTechnology == KnittingTechnology.OneXOne,
                                0,
                                addNeedlesLeft - 1,
                                isKw,
                                kwFillingData,
                                designState != null && !designState.SinglePattern.CheckSingleShapeCanBeAdded(),
                                kwColumnLayerLeft);
                        }
                        // The right range is the last addNeedlesRight columns of the now wider
                        // row.
                        if(addNeedlesRight > 0) {
                            FillRowWithData(row,
                                ciKey,
                                naIdFront,
                                naIdRear,
                                false,
                                designState.SinglePattern.KnittingTechnology == KnittingTechnology.OneXOne,
                                designState.NrOfNeedles - addNeedlesRight,
                                designState.NrOfNeedles - 1,
                                isKw,
                                kwFillingData,
                                designState != null && !designState.SinglePattern.CheckSingleShapeCanBeAdded(),
                                kwColumnLayerLeft);
                        }
                    }
                }

                // Inserted rows are filled over the full width whatever they hold. For Kw the
                // layer starts opposite to the last row's layer and then alternates, for example
                // L1 leads to L0, L1, L0 and so on.
                if(insertStateRows != null && insertStateRows.Any())
                {
                    if(isKw)
                        kwColumnLayerLeft = isKwColumnLayerLeftBack ? KwLayer.L0 : KwLayer.L1;

                    foreach(var row in insertStateRows)
                    {
                        FillRowWithData(row,
                            ciKey,
                            naIdFront,
                            naIdRear,
                            true,
                            designState.SinglePattern.KnittingTechnology == KnittingTechnology.OneXOne,
                            0,
                            designState.NrOfNeedles - 1,
                            isKw,
                            kwFillingData,
                            designState != null && !designState.SinglePattern.CheckSingleShapeCanBeAdded(),
                            kwColumnLayerLeft);

                        if(isKw)
                            kwColumnLayerLeft = kwColumnLayerLeft == KwLayer.L1 ? KwLayer.L0 : KwLayer.L1;
                    }
                }

                // The saved start settings are written back. The doubling and inverse doubling
                // values are restored only where that option is on.
                if(startExists) {
                    startData.StartElementKeyOrId = startElement;
                    startData.StartRowRangeMarkKeys = startRowRangeMarkKeys?.ToArray();
                    startData.UseDoubling = isUseDoubling;
                    startData.UseInverseDoubling = isUseInverseDoubling;

                    if(isUseDoubling) {
                        startData.DoublingWidthRight = doublingWidthRight;
                        startData.DoublingWidthLeft = doublingWidthLeft;
                        startData.DoublingElementKeyOrId = doublingElement;
                    }
                    if(isUseInverseDoubling) {
                        startData.InverseDoublingWidthRight = inverseDoublingWidthRight;
                        startData.InverseDoublingWidthLeft = inverseDoublingWidthLeft;
                        startData.InverseDoublingElementKeyOrId = inverseDoublingElement;
                    }

                    // The replace-start service's removal of OutsideForm columns is switched off
                    // before the start is inserted again, still only without pending forms.
                    replaceStartService.IsRemoveOutsideFormColumnsActive = false;

                    if(designState.SinglePattern.PendingForms.Count == 0)
                        replaceStartService.InsertStart(designState, startData);
                }

                if(!pickingUpData.IsEmpty)
                {
                    if(designState.SinglePattern.PendingForms.Count == 0)
                        replaceStartService.InsertPickingUp(designState, pickingUpData);
                }

                // The transaction client is updated once after all edits, while the transaction is
                // still open.
                designState.UpdateTransactionClient();
            }

            return ResizeStateFromShapeResult.ResizeSucessfull;
        }

        /// <summary>
        /// Fills columns startColumn to endColumn inclusive. Unless ignoreOutside is set, only
        /// cells whose needle action is OutsideForm are written, so existing stitches stay.
        /// </summary>
        private static void FillRowWithData(IRowData row, Key16 ciKey, NeedleActionId naIdFront, NeedleActionId naIdRear, bool ignoreOutside, bool is1X1, int startColumn, int endColumn, bool isKw, KwBasePatternFillingData kwFillingData, bool insertOutsideFormTransparency, KwLayer? kwLayer = null) {
            var ciFront = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
            var ciRear = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
            var naFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            var naRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            // Transparency is loaded only when requested. A cell is marked when either face of it
            // is written.
            var transparencyData = insertOutsideFormTransparency ? row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable() : null;
            // Outside Kw, OneXOne writes needle actions only on even columns, for example columns
            // 0 to 3 get actions at 0 and 2. Odd columns get only the color index and the
            // transparency mark.
            if(!isKw) {
                if(is1X1) {
                    for(int x = startColumn; x <= endColumn; ++x) {
                        if(naFront[x] == NeedleActionId.OutsideForm || ignoreOutside) {
                            if(x % 2 == 0)
                                naFront[x] = naIdFront;
                            // other version: else naFront[x] = NeedleActionId.PositionInteriorLowered;
                            ciFront[x] = ciKey;
                            if(transparencyData != null)
                                transparencyData[x] = NeedleTransparency.OutsideForm;
                        }
                        if(naRear[x] == NeedleActionId.OutsideForm || ignoreOutside) {
                            if(x % 2 == 0)
                                naRear[x] = naIdRear;
                            // other version: else naRear[x] = NeedleActionId.FrontStitch;
                            ciRear[x] = ciKey;
                            if(transparencyData != null)
                                transparencyData[x] = NeedleTransparency.OutsideForm;
                        }
                    }
                }
                else {
                    for(int x = startColumn; x <= endColumn; ++x) {
                        if(naFront[x] == NeedleActionId.OutsideForm || ignoreOutside) {
                            naFront[x] = naIdFront;
                            ciFront[x] = ciKey;
                            if(transparencyData != null)
                                transparencyData[x] = NeedleTransparency.OutsideForm;
                        }
                        if(naRear[x] == NeedleActionId.OutsideForm || ignoreOutside) {
                            naRear[x] = naIdRear;
                            ciRear[x] = ciKey;
                            if(transparencyData != null)
                                transparencyData[x] = NeedleTransparency.OutsideForm;
                        }
                    }
                }
            }
            else {
                // For Kw only color indices and transparency are written here, and the OutsideForm
                // test sees the actions before SetKwNeedleData. That call then sets the needle
                // data for endColumn - startColumn + 1 columns, for example 5 for columns 0 to 4,
                // on the given layer.
                for(int x = startColumn; x <= endColumn; ++x) {
                    if(naFront[x] == NeedleActionId.OutsideForm || ignoreOutside) {
                        ciFront[x] = ciKey;
                        if(transparencyData != null)
                            transparencyData[x] = NeedleTransparency.OutsideForm;
                    }
                    if(naRear[x] == NeedleActionId.OutsideForm || ignoreOutside) {
                        ciRear[x] = ciKey;
                        if(transparencyData != null)
                            transparencyData[x] = NeedleTransparency.OutsideForm;
                    }
                }
                DependencyInjectionFactory.GetInstance<IOrderManagement>().SetKwNeedleData(row, startColumn, endColumn - startColumn + 1, kwFillingData, kwLayer);
            }
            // Needle actions are stored back only outside Kw. Each data kind is set on the row
            // only if it was modified.
            if(!isKw && naFront.IsModified)
                row.Set(NeedleDataKind.NeedleActionFront, naFront);
            if(!isKw && naRear.IsModified)
                row.Set(NeedleDataKind.NeedleActionRear, naRear);
            if(ciFront.IsModified)
                row.Set(NeedleDataKind.ColorIndexFront, ciFront);
            if(ciRear.IsModified)
                row.Set(NeedleDataKind.ColorIndexRear, ciRear);
            if(transparencyData != null && transparencyData.IsModified)
                row.Set(NeedleDataKind.Transparency, transparencyData);
        }

        /// <summary>
        /// Reads the fill values from the state's default needle data. The front color index is
        /// also used as the single color key.
        /// </summary>
        private static void GetFillNeedleData(IStateDataBase stateData, out NeedleActionId naIdFront, out NeedleActionId naIdRear, out Key16 ciKey) {
            naIdFront = stateData.DefaultNeedleData.DefaultNeedleActionFrontValue;
            naIdRear = stateData.DefaultNeedleData.DefaultNeedleActionRearValue;
            ciKey = stateData.DefaultNeedleData.DefaultColorIndexFrontValue;
        }
    }
}
