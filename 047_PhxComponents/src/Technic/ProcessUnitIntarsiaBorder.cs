/*
 * Inserts intarsia border and binding knitting elements into the pattern state, then reports what
 * could not be placed. Start runs a fixed sequence. It prepares tables and helper services and
 * computes needle allocation, then builds border ranges and inserts feed elements for them in row
 * order. Next it runs automatic transfer and recomputes allocation over all rows, and for
 * multigauge ranges it re-sorts the pattern and applies coarse-to-fine transitions. After that it
 * inserts binding elements, checks cycles, recomputes carriage direction for inserted rows, turns
 * the collected query lists into messages and finally removes rows. CalculateBindingLeft decides
 * whether the left edge of a yarn carrier range gets a binding, and GetInsertRangesOfBindingKe
 * turns a border range into the span and insert entry for its binding element.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using BindingDirection = Phx.Components.Data.PatternData.Tables.BindingDirection;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Unit to create intarsia borders.
    /// </summary>
    public partial class ProcessUnitIntarsiaBorder : ProcessUnitTechnicBase, IProcessUnitIntarsiaBorder
    {
        /// <summary>
        /// Fetched anew at each Start and indexed by Key16 colour keys, for example the single
        /// design colour of a yarn carrier range in CalculateBindingLeft.
        /// </summary>
        private Phx.Components.Data.PatternData.Tables.ITableRefColorParameter tableCp; // Table ClourParameter from patternProject.
        private Phx.Components.Data.PatternData.Tables.ITableRefPlatingYarnCarrier tablePlatingYc;
        private IKEInsert keInsert;
        private ISortRowsCommonFunctions sortRowsMethods;

        /// <summary>
        /// Reset to Int32.MaxValue at each Start, so a value from an earlier run does not carry
        /// over.
        /// </summary>
        private int startRowIndexForNeedleAllocation = Int32.MaxValue;
        private bool isKw;

        private Phx.Components.Data.PatternData.State.IControlDataIntarsiaBinding defaultControlDataIntarsiaBinding;

        /// <summary>
        /// Per-row sorted pattern data indexed by row index. It is rebuilt after each successful
        /// Initialize, because inserted rows change the indices.
        /// </summary>
        private SortRowsPatternData[] patternDataByRowIndex;

        /// <summary>
        /// Together with lastRowWithBinding this marks a row range whose yarn carrier ranges must
        /// be recomputed. Start only acts when both are set, then resets both to null.
        /// </summary>
        private Phx.Components.Data.PatternData.State.IRowData firstRowWithBinding; // default value  = null
        private Phx.Components.Data.PatternData.State.IRowData lastRowWithBinding; // default value  = null

        private IProcessUnitSharedMethods sharedMethods;

        private Phx.Components.Data.PatternData.Tables.ITableItemRefColorParameter actColorParameterItemDefaultRow;

        private Phx.Components.Data.PatternData.Tables.ITableRefJacquard tableJacquard;

        private IKEMatching matcher;

        private INeedleAllocationCalculator allocCalc;

        private Phx.Components.Data.PatternData.KnittingElements.IModuleRegionHost keTransitionFineToCoarse;

        private bool isStitchLengthSecondAvailable;
        /// <summary>
        /// When set, Start adds a single IBO_KeNotInDbMessage at the end, however many elements
        /// were missing.
        /// </summary>
        private bool keNotFound;

        /// <summary>
        /// Returns the enum member name of EvidenceMessageKind.IBO as the unit's abbreviation.
        /// </summary>
        public override string UnitAbbreviation { get { return EvidenceMessageKind.IBO.ToString(); } }

        public override void Start()
        {
            // Covers every row. With zero rows the range becomes 0..-1.
            Start(0, State.NrOfRows - 1);
        }

        public void Start(int fromRowIndex, int toRowIndex)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            tableCp = this.PatternProject.TableColorParameter;
            // Item stored under key ushort.MaxValue of the colour parameter table, kept as the
            // default-row colour parameter.
            this.actColorParameterItemDefaultRow = this.tableCp[(Key16)ushort.MaxValue];
            // Table PlatingYarnCarrier from order.
            this.tablePlatingYc = this.tablePlatingYc = this.Order.TablePlatingYarnCarrier;

            this.sortRowsMethods = DependencyInjectionFactory.GetInstance<ISortRowsCommonFunctions>();

            sortRowsMethods.StateData = this.State;
            // Both span splits are turned off before Initialize, so the sorted data is not split
            // by stitch-length extra rows or by connection-point modules.
            sortRowsMethods.DoPatternSpansByStitchLengthExtraRow = false;
            sortRowsMethods.DoPatternSpansByConnectionPointModules = false;

            this.defaultControlDataIntarsiaBinding = this.State.DefaultControlData.Get<Phx.Components.Data.PatternData.State.IControlDataIntarsiaBinding>(ControlDataKind.IntarsiaBinding);

            // If sorting cannot be initialised, Start returns before anything is changed and
            // before old messages are cleared.
            if (!sortRowsMethods.Initialize(true))
            {
                return;
            }

            this.patternDataByRowIndex = sortRowsMethods.GetPatternDataByRowIndex();

            this.sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
            this.sharedMethods.State = this.State;

            this.isKw = this.PatternProject.ProjectKind == PatternProjectKind.PatternKw;

            // Stays null when no module region host has the multigauge fine-to-coarse id.
            keTransitionFineToCoarse = this.PatternProject.ModuleCollection.ModuleRegionHosts.FirstOrDefault(region => region.Id == ConstantId.MultiGaugeTransferFineToCoarseId);

            this.isStitchLengthSecondAvailable = this.MachineData.IsControlDataAvailable(ControlDataKind.StitchLength2);

            matcher = DependencyInjectionFactory.GetInstance<IKEMatching>();

            startRowIndexForNeedleAllocation = Int32.MaxValue;

            allocCalc = DependencyInjectionFactory.GetInstance<INeedleAllocationCalculator>();
            // The first allocation is limited to fromRowIndex..toRowIndex. The flags pass whether
            // the machine has more than two needle beds and whether the additional bed is
            // divisible.
            allocCalc.Calculate(State, MachineData.Attrib.NeedleBed.Count > 2, MachineData.Attrib.NeedleBed.IsAdditionalBedDivisible, false, fromRowIndex, toRowIndex, false);

            // delete existing info
            ClearMessages();
            // Old messages are cleared first, so only problems from this run are reported. This
            // call fills borderRanges, which the loops below consume.
            ComputeBorderInformation(fromRowIndex, toRowIndex);
            keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
            keInsert.IsTechnicMode = true;
            keInsert.IsRelativeRacking = true;

            tableJacquard = PatternProject.TableJacquard;

            // Ascending by insertRowIndex through a subtraction comparer. For example, ranges at
            // rows 5 and 12 give -7, so row 5 is processed first.
            borderRanges.Sort((a, b) => { return a.insertRowIndex - b.insertRowIndex; });

            // Only ranges that shorten, have a non-empty feed span or carry a binding element take
            // part in the feed pass.
            foreach (BorderRangeInfo actBorderRange in borderRanges.Where(borderRange => borderRange.isShortening || borderRange.FeedSpan != PhxSpan<int>.Empty || borderRange.bindingKeyOrId.HasValue))
            {
                // Both insert lists are per range, so entries from the previous range must not
                // leak into this one.
                insertRangesOfFeedKe.Clear();
                insertRangesOfBindingKe.Clear();

                if (actBorderRange.isShortening)
                {
                    // Positions are deleted before insert ranges are computed, so the feed ranges
                    // see the shortened layout.
                    DeletePositions(actBorderRange);
                }

                // calculate all pattern insert spans for one insert element (enough to match one (!) )
                CalculateFeedInsertRanges(actBorderRange);
                // one for each border range if needed ( binding may arrise in none binding spans )
                CalculateBindingInsertRanges(actBorderRange);

                // May be null. It is still passed to SetKeDataToPattern below.
                InfoForRowInsert infoFeedKe = CalculateRowsToInsertFromFeedKe(actBorderRange);
                if (infoFeedKe != null)
                {
                    // Only inserted rows with a non-zero yarn carrier definition colour are
                    // remembered, for the carriage direction pass at the end.
                    insertedKnitRows.AddRange(infoFeedKe.rows.Where(rowInfo => rowInfo.isInsertedRow && rowInfo.ycDefinitionColor.Key != 0).ToList());
                }

                SetKeDataToPattern(infoFeedKe);
            }

            if (firstRowWithBinding != null && lastRowWithBinding != null)
            {
                // Yarn carrier ranges between the first and last row touched by a binding are
                // recomputed, then the markers are cleared so the next check starts fresh.
                sharedMethods.ComputeYcRangesOfRows(firstRowWithBinding.RowIndex, lastRowWithBinding.RowIndex, true);
                firstRowWithBinding = null;
                lastRowWithBinding = null;
            }

            // The transfer unit runs on the whole state after the feed elements are in place. The
            // cast gives access to Init and Start.
            IProcessUnitBase unitAutomaticTransfer = (IProcessUnitBase)DependencyInjectionFactory.GetInstance<IProcessUnitAutomaticTransferCalculation>();
            unitAutomaticTransfer.Init(State);
            unitAutomaticTransfer.Start();

            // Allocation is recomputed over all rows, not just the requested range, because the
            // inserts above change rows.
            allocCalc.Calculate(State, MachineData.Attrib.NeedleBed.Count > 2, MachineData.Attrib.NeedleBed.IsAdditionalBedDivisible, false, 0, State.NrOfRows - 1, false);

            // multigauge needed to pattern sorted
            if (borderRanges.Any(borderRange => borderRange.isMultigauge))
            {
                // The pattern is re-sorted because rows changed. A failure here returns before the
                // binding pass and before any messages are added.
                if (!sortRowsMethods.Initialize(true))
                {
                    return;
                }
                this.patternDataByRowIndex = sortRowsMethods.GetPatternDataByRowIndex();

                CalculateTransitionsCoarseToFine();

                DoTransitionsCoarseToFine();
            }

            if (firstRowWithBinding != null && lastRowWithBinding != null)
            {
                sharedMethods.ComputeYcRangesOfRows(firstRowWithBinding.RowIndex, lastRowWithBinding.RowIndex, true);
                firstRowWithBinding = null;
                lastRowWithBinding = null;
            }

            // Second pass: binding elements are inserted only after transfers and multigauge
            // transitions, and only for ranges with a binding element.
            foreach (BorderRangeInfo actBorderRange in borderRanges.Where(borderRange => borderRange.bindingKeyOrId.HasValue))
            {
                // Only the binding list is cleared here, because the feed list is not used in this
                // pass.
                insertRangesOfBindingKe.Clear();

                // one for each border range if needed ( binding may arrise in none binding spans )
                CalculateBindingInsertRanges(actBorderRange);

                InfoForRowInsert infoBindingKe = CalculateRowsToInsertFromBindingKe(actBorderRange);
                if (infoBindingKe != null)
                {
                    insertedKnitRows.AddRange(infoBindingKe.rows.Where(rowInfo => rowInfo.isInsertedRow && rowInfo.ycDefinitionColor.Key != 0).ToList());
                }

                // The binding data is written only when CheckBindingInsert accepts the computed
                // rows.
                if (CheckBindingInsert(actBorderRange, infoBindingKe))
                {
                    SetKeDataToPattern(infoBindingKe);
                }
            }

            // Cycles are checked after both insert passes and before the last yarn carrier
            // recomputation.
            CheckCycles();

            if (firstRowWithBinding != null && lastRowWithBinding != null)
            {
                sharedMethods.ComputeYcRangesOfRows(firstRowWithBinding.RowIndex, lastRowWithBinding.RowIndex, true);
                firstRowWithBinding = null;
                lastRowWithBinding = null;
            }

            if (insertedKnitRows.Any())
            {
                // Sorted by row index, so carriage direction is recomputed from bottom to top.
                insertedKnitRows.Sort((a, b) => { return a.rowInPattern.RowIndex - b.rowInPattern.RowIndex; });

                IProcessUnitCarriageDirection unitCarriageDirection = DependencyInjectionFactory.GetInstance<IProcessUnitCarriageDirection>();
                unitCarriageDirection.Init(State);

                foreach (RowInfo actRowInfo in insertedKnitRows)
                {
                    ((IProcessUnitTechnicBase)unitCarriageDirection).Start(actRowInfo.rowInPattern.RowIndex, actRowInfo.rowInPattern.RowIndex);
                }
            }

            // messages
            if (queryListNotEnoughPositionsForBorderTreatmentEntry.Count > 0)
            {
                // Each entry holds the position ids of one reported rectangle, with no break
                // reason.
                var listOfPositions = new List<(uint? id, uint y, ControlDataKind? breakReason)>();
                var listWithQueriesForTranslations = new List<string>();
                foreach (var rectangle in queryListNotEnoughPositionsForBorderTreatmentEntry)
                {
                    var rectCoord = rectangle.Key;
                    Position<uint> bottomLeftPos = State.GetPositionIdsAtIndex(rectCoord.columnIndexLeft, rectCoord.rowIndexBottom);
                    Position<uint> topRightPos = State.GetPositionIdsAtIndex(rectCoord.columnIndexRight, rectCoord.rowIndexTop);

                    // not existing positions
                    var positionOfError = rectangle.Value ? (bottomLeftPos.X, bottomLeftPos.Y, (ControlDataKind?)null) : (topRightPos.X, topRightPos.Y, (ControlDataKind?)null);

                    listOfPositions.Add(positionOfError);
                    // The search query spans the whole rectangle by position ids, from bottom-left
                    // to top-right.
                    listWithQueriesForTranslations.Add(this.searchSyntaxGenerator.SearchRectangleById(bottomLeftPos.X, bottomLeftPos.Y, topRightPos.X, topRightPos.Y));
                }
                // One message collects every rectangle of this kind.
                AddMessage(new IBO_NotEnoughPositionsForBorderTreatmentEntryMessage(State, listWithQueriesForTranslations, listOfPositions));
            }

            if (queryListNotEnoughPositionsForIntarsiaBindingEntry.Count > 0)
            {
                // Same handling as for border entries, but for rectangles without enough positions
                // for an intarsia binding entry.
                var listOfPositions = new List<(uint? id, uint y, ControlDataKind? breakReason)>();
                var listWithQueriesForTranslations = new List<string>();
                foreach (var rectangle in queryListNotEnoughPositionsForIntarsiaBindingEntry)
                {
                    var rectCoord = rectangle.Key;
                    Position<uint> bottomLeftPos = State.GetPositionIdsAtIndex(rectCoord.columnIndexLeft, rectCoord.rowIndexBottom);
                    Position<uint> topRightPos = State.GetPositionIdsAtIndex(rectCoord.columnIndexRight, rectCoord.rowIndexTop);

                    // not existing positions
                    var positionOfError = rectangle.Value ? (bottomLeftPos.X, bottomLeftPos.Y, (ControlDataKind?)null) : (topRightPos.X, topRightPos.Y, (ControlDataKind?)null);

                    listOfPositions.Add(positionOfError);
                    listWithQueriesForTranslations.Add(this.searchSyntaxGenerator.SearchRectangleById(bottomLeftPos.X, bottomLeftPos.Y, topRightPos.X, topRightPos.Y));
                }
                AddMessage(new IBO_NotEnoughPositionsForIntarsiaBindingEntryMessage(State, listWithQueriesForTranslations, listOfPositions));
            }

            if (queryListCreatePatternElementFailed.Count > 0)
            {
                foreach (var element in queryListCreatePatternElementFailed)
                {
                    // The query spans one row by index. For example, errorspan Start 10 and Count
                    // 4 give columns 10 to 13 on errorRowIndex.
                    var listWithQueriesForTranslations = new List<string> { this.searchSyntaxGenerator.SearchRectangleByIndex(element.errorspan.Start, element.errorRowIndex, element.errorspan.Start + element.errorspan.Count - 1, element.errorRowIndex) };
                    var posFirstNeedle = State.GetPositionIdsAtIndex(element.errorspan.Start, element.errorRowIndex);
                    // Unlike the rectangle lists, each failed element gets its own message, with
                    // its element name and search attributes.
                    AddMessage(new IBO_CreatePatternElementFailedMessage(element.keName, element.searchAttribs, State, listWithQueriesForTranslations, posFirstNeedle));
                }
            }

            if (queryListNotAllPositionsMatched.Count > 0)
            {
                foreach (var element in queryListNotAllPositionsMatched)
                {
                    var listWithQueriesForTranslations = new List<string> { this.searchSyntaxGenerator.SearchRectangleByIndex(element.errorspan.Start, element.errorRowIndex, element.errorspan.Start + element.errorspan.Count - 1, element.errorRowIndex) };
                    var posFirstNeedle = State.GetPositionIdsAtIndex(element.errorspan.Start, element.errorRowIndex);
                    // One message per entry where not all positions matched.
                    AddMessage(new IBO_NotAllPositionsMatchedMessage(element.keName, element.searchAttribs, State, listWithQueriesForTranslations, posFirstNeedle));
                }
            }

            if (queryListWeftYarnAndWeftFixRowsProblem.Count > 0)
            {
                foreach (var element in queryListWeftYarnAndWeftFixRowsProblem)
                {
                    var listWithQueriesForTranslations = new List<string> { this.searchSyntaxGenerator.SearchRectangleByIndex(element.errorspan.Start, element.errorRowIndex, element.errorspan.Start + element.errorspan.Count - 1, element.errorRowIndex) };
                    var posFirstNeedle = State.GetPositionIdsAtIndex(element.errorspan.Start, element.errorRowIndex);
                    // One message per weft yarn and weft fix rows problem. No search attributes
                    // are passed.
                    AddMessage(new IBO_WeftYarnAndWeftFixRowsProblemMessage(element.keName, State, listWithQueriesForTranslations, posFirstNeedle));
                }
            }

            if (this.keNotFound)
            {
                AddMessage(new IBO_KeNotInDbMessage(null));
            }

            foreach (var ke in keRegionNotFound)
            {
                // One message per element whose region was not found. The same applies to the
                // three loops below.
                AddMessage(new IBO_KeRegionNotFoundMessage(ke, null));
            }

            foreach (var ke in keCheckFailed)
            {
                AddMessage(new IBO_KeCheckFailedMessage(ke, null));
            }

            foreach (var ke in keWrongFabricType)
            {
                AddMessage(new IBO_KeWrongFabricTypeMessage(ke, null));
            }

            foreach (var ke in keLocalizeFailed)
            {
                AddMessage(new IBO_KeLocalizeFailedMessage(ke, null));
            }

            // Rows are removed last, after all the index-based position lookups used for the
            // messages above.
            State.RemoveRows(rowsToDelete);

            stopwatch.Stop();
        }

        /// <summary>
        /// Computes the needle span the binding element occupies next to the border and adds
        /// exactly one insert entry for it.
        /// </summary>
        private void GetInsertRangesOfBindingKe(BorderRangeInfo actBorderRange)
        {
            // insert step in element, because inside of one knitting element sub element  (database)
            int firstPositionOfBindingKe = actBorderRange.FirstLastPositionAfterFeedCorrection;
            if (actBorderRange.isStepInKeAvailable)
            {
                firstPositionOfBindingKe = actBorderRange.isLeft ? actBorderRange.feedRange.Start : actBorderRange.feedRange.Start + actBorderRange.feedRange.Count - 1;
            }

            // NeedleCount  set to element length. nr of positions or Nr of needlepositions used in pattern
            int sizeKeElement = actBorderRange.bindingKe.StateData.NrOfNeedles;
            if (actBorderRange.bindingKeTile.RepeatRowRanges != null)
            {
                // Offsets used in Row -> Nr of Needles used.
                sizeKeElement = actBorderRange.bindingKeTile.ToNeedle - actBorderRange.bindingKeTile.FromNeedle + 1;
            }
            // A left binding ends just before the first position and a right binding starts just
            // after it. For example, with position 20 and width 6, left gives 14..19 and right
            // gives 21..26.
            actBorderRange.bindingSpan = new PhxSpan<int>(actBorderRange.isLeft ? firstPositionOfBindingKe - sizeKeElement : firstPositionOfBindingKe + 1, sizeKeElement);

            // insert one InsertInfo for each border range without more riestrictions ( ko selection )
            InsertInfo bindingRangeInsert = new InsertInfo { length = sizeKeElement, toPosState = actBorderRange.bindingSpan.Start, countInsert = 1, fromPosKe = actBorderRange.bindingKeTile.RepeatRowRanges == null ? 0 : actBorderRange.bindingKeTile.RepeatRowRanges.First().Span.Start, typeRange = InsertTypeOfRange.Undefined };
            insertRangesOfBindingKe.Add(bindingRangeInsert);
        }

        /// <summary>
        /// Decides whether the left edge of one yarn carrier range gets an intarsia binding. It
        /// either sets the binding element on a border range, creating and registering one if
        /// needed, or records a jacquard candidate in jacRangesLeft.
        /// </summary>
        private void CalculateBindingLeft(YcRangeInfo ycRangeAct, int actRowIndex, uint actRowId, BorderRangeInfo borderRangeLeft, bool isMultigauge)
        {
            // No binding against the outside or against another border.
            if (ycRangeAct.LeftNeighbor.isOutside || ycRangeAct.LeftNeighbor.isBorder)
            {
                return;
            }

            SortRowsPatternData actPatternData = patternDataByRowIndex[actRowIndex];

            bool intarsiaBindingInUse = false;

            // determine intarsia binding.
            if (((IControlDataIntarsiaBinding)actPatternData.CdControlData[(int)ControlDataKind.IntarsiaBinding])?.IsIntarsiaBinding.HasValue == true)
            {
                if (((IControlDataIntarsiaBinding)actPatternData.CdControlData[(int)ControlDataKind.IntarsiaBinding])?.IsIntarsiaBinding == false)
                {
                    return;
                }
                intarsiaBindingInUse = true;
            }
            else
            {
                if (defaultControlDataIntarsiaBinding.IsIntarsiaBinding == false)
                {
                    return;
                }
                else if (defaultControlDataIntarsiaBinding.IsIntarsiaBinding == true)
                {
                    intarsiaBindingInUse = true;
                }
            }

            bool? addBindingRange = false;

            // Colour parameter of the first used colour's single design colour. Its left binding
            // settings drive the rest of the decision.
            Phx.Components.Data.PatternData.Tables.ITableItemRefColorParameter colorParamForActDesignearrayLeft = tableCp[(Key16)ycRangeAct.UsedColors.First().SingleDesignColor];

            // A binding exists only when the carriage direction matches the configured left
            // binding direction: right-to-left with KnitBack, or left-to-right with KnitOut.
            if ((ycRangeAct.Direction == Phx.Components.Data.PatternData.State.CarriageDirection.RightToLeft && colorParamForActDesignearrayLeft.IntarsiaBinding.GetLeftBindingDirection() == BindingDirection.KnitBack) ||
                    (ycRangeAct.Direction == Phx.Components.Data.PatternData.State.CarriageDirection.LeftToRight && colorParamForActDesignearrayLeft.IntarsiaBinding.GetLeftBindingDirection() == BindingDirection.KnitOut))
            {
                if (intarsiaBindingInUse)
                {
                    // colorParam active
                    addBindingRange = true;
                }
                else
                {
                    // Without an active binding setting, a left suppression on the range ends the
                    // check.
                    if (ycRangeAct.IntarsiaBindingSuppressedLeft)
                    {
                        return;
                    }
                    if (colorParamForActDesignearrayLeft.IntarsiaBinding.GetLeftBindingType() == BindingType.On)
                    {
                        addBindingRange = true;
                    }
                    else if (colorParamForActDesignearrayLeft.IntarsiaBinding.GetLeftBindingType() == BindingType.Automatic)
                    {
                        if (actPatternData.ndJacKey[ycRangeAct.Span.Start].Key > 0)
                        {
                            // Jacquard case: it needs a left neighbour whose yarn carrier
                            // definition colour differs from the range's own.
                            if (colorParamForActDesignearrayLeft.IntarsiaBinding.GetLeftBindingType() != BindingType.Off &&
                                ycRangeAct.LeftNeighbor != null &&
                                ycRangeAct.UsedColors.First().YcDefinitionColor != ycRangeAct.LeftNeighbor.ycDefinitionColor)
                            {
                                // Jacquard needle
                                Key16 nrdJactKey = actPatternData.ndKeKey[ycRangeAct.Span.Start].UnFlaggedKey;
                                // Results are cached per unflagged key, so GetKnittingElement is
                                // looked up once per element. An element of subtype
                                // SpecialFunctionSetNeedles counts as a fancy stitch.
                                if (!jacElementIsFancyStitch.ContainsKey(nrdJactKey))
                                {
                                    IRegionizedModuleData jacElement = GetKnittingElement(actPatternData.ndKeKey[ycRangeAct.Span.Start]).Item3;
                                    if (jacElement != null && jacElement.ModuleSubType == ModuleSubTypes.SpecialFunctionSetNeedles)
                                    {
                                        jacElementIsFancyStitch.Add(nrdJactKey, true);
                                    }
                                    else
                                    {
                                        jacElementIsFancyStitch.Add(nrdJactKey, false);
                                    }
                                }

                                // Non-fancy jacquard ranges are only recorded with their original
                                // row data. addBindingRange stays false, so no binding is set for
                                // them here.
                                if (!jacElementIsFancyStitch[nrdJactKey])
                                {
                                    JacquardRangeInfoBinding jacRange = new JacquardRangeInfoBinding()
                                    {
                                        YcRangeInfo = ycRangeAct,
                                        originalRowIndex = actRowIndex,
                                        originalVisRowNr = actPatternData.visualRowNumber,
                                        originalRowId = actPatternData.rowId,
                                        borderRange = borderRangeLeft
                                    };
                                    jacRangesLeft.Add(jacRange);
                                }
                            }
                        }
                        else
                        {
                            // A multigauge range next to a neighbour that is neither multigauge
                            // nor a spickel gets no binding.
                            if (isMultigauge && !ycRangeAct.LeftNeighbor.isMultigauge && !ycRangeAct.LeftNeighbor.isSpickel)
                            {
                                return;
                            }

                            if (ycRangeAct.IsConnectionPoint)
                            {
                                // At a connection point, no binding is made when the neighbour has
                                // the same main yarn carrier colour or has colour 0.
                                if (ycRangeAct.SingleMainYcColor == ycRangeAct.LeftNeighbor.ycDefinitionColor || ycRangeAct.LeftNeighbor.ycDefinitionColor == 0)
                                {
                                    return;
                                }
                            }

                            addBindingRange = true;

                            // Extra rules apply only to a plain neighbour. If both colours share a
                            // yarn feeder there is no binding; an empty neighbour colour allows
                            // one only when a colour change key is set in this row.
                            if (ycRangeAct.LeftNeighbor.isSpickel == false && ycRangeAct.LeftNeighbor.isMultigauge == false)
                            {
                                if (ycRangeAct.LeftNeighbor.ycDefinitionColor != Key16.Empty.Key)
                                {
                                    if (sortRowsMethods.IsAnySameYarnfeederUsed((Key16)ycRangeAct.LeftNeighbor.ycDefinitionColor, (Key16)ycRangeAct.UsedColors.First().YcDefinitionColor, out _, out _))
                                    {
                                        // no binding if same unflagged Yc is used in neigbors
                                        addBindingRange = false;
                                    }
                                }
                                else
                                {
                                    // left neighbor color is empty: binding only if color change is used.
                                    addBindingRange = actPatternData.CdControlData[ControlDataKind.ColorChange]?.Key != null;
                                }
                            }
                        }
                    }
                }

                // there exists a binding range if a valid left neighbor exists  ( enough empty positions )
                if (addBindingRange == true)
                {
                    // Without a border range from the caller, a new one is built from this yarn
                    // carrier range and its first used colour and added to borderRanges.
                    if (borderRangeLeft == null)
                    {
                        borderRangeLeft = new BorderRangeInfo(ycRangeAct.Span, actRowIndex, actRowId, true) { originalVisRow = actPatternData.visualRowNumber, isMultigauge = ycRangeAct.IsMultigauge, isNeighborMultigauge = ycRangeAct.LeftNeighbor.isMultigauge, isJac = actPatternData.ndJacKey[ycRangeAct.Span.Start].Key > 0, designColor = (Key16)ycRangeAct.UsedColors.First().DesignColor, singleDesignColor = (Key16)ycRangeAct.UsedColors.First().SingleDesignColor, ycDefinitionColor = (Key16)ycRangeAct.UsedColors.First().YcDefinitionColor };
                        borderRanges.Add(borderRangeLeft);
                    }
                    // The binding element key comes from the colour parameter's left binding
                    // setting. Its presence later admits the range to both insert passes in Start.
                    borderRangeLeft.bindingKeyOrId = colorParamForActDesignearrayLeft.IntarsiaBinding.GetLeftBindingKnittingElement();
                }
            }
        }
    }
}
