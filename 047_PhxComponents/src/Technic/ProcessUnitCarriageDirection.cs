/*
 * Works out a carriage direction for every knitting row of the pattern state and, for rows whose
 * direction is automatic, writes it back into the row's carriage-direction control data. Start and
 * Run walk the rows in ascending order. For each row they build a SrcAndDestDataRow from the row's
 * "YcColorRanges" metadata and inside-shape spans and hand it to DoCalculation. DoCalculation
 * either derives per-yarn-carrier directions through CalculateCarDir and reduces them with
 * TryToGetUniqueCarDir, or imposes the row's fixed direction. Multi-system yarn-carrier colors use
 * records built once by GetInfoAboutMultiSystemColorFields and advanced row by row by
 * GetFdfAndCarDirOfMultisystemColor. All of this shares carriageDirectionState, so each row
 * depends on the rows before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Extensions;
using static Phx.Components.Data.PatternData.State.NeedleDataKind;
using NdKeOffsetY = Phx.Components.Data.PatternData.State.INeedleDataKeOffsetY;
using NdKeKey = Phx.Components.Data.PatternData.State.INeedleDataKeKey;

namespace Phx.Components.Technic
{
    public class ProcessUnitCarriageDirection : ProcessUnitTechnicBase, IProcessUnitCarriageDirection
    {
        #region Variables

        /// <summary>
        /// Running state carried from row to row: the last known use of each yarn carrier
        /// (YcInfos), which single design colors have already been given a direction
        /// (ColorsSearched), the multi-system color records (MsInfos) and per-fabric-piece
        /// direction data. The field is readonly, so Initialize and RestoreCarDirState change this
        /// one instance in place and every member keeps seeing the same object.
        /// </summary>
        private readonly CarriageDirectionState carriageDirectionState = new CarriageDirectionState();

        /// <summary>
        /// Snapshots of carriageDirectionState for SaveCarDirState and RestoreCarDirState, keyed by
        /// a caller-chosen index.
        /// </summary>
        private readonly Dictionary<int, CarriageDirectionState> storedStates = new Dictionary<int, CarriageDirectionState>();

        /// <summary>
        /// Builds the location strings attached to messages, so a reported problem can be found by
        /// row or by a rectangle of needles within a row.
        /// </summary>
        private readonly ISearchQueryBuilder searchSyntaxGenerator =
            DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

        /// <summary>
        /// Order and pattern-project tables captured on the first Initialize call.
        /// GetInfoAboutMultiSystemColorFields uses them to resolve technic colors to their assigned
        /// yarn carriers and multi-system entries to their color items.
        /// </summary>
        private ITableRefYc tableYc;
        private ITableRefMultiSystemColor tableMultiSystem;
        private ITableRefMultiSystemYarnCarrier tableMultiSystemYc;

        /// <summary>
        /// First-row uid per fabric piece, indexed by the piece number carried in the shape spans,
        /// so piece numbers 0 to 8 fit. uint.MaxValue marks a piece not yet looked up;
        /// IsFirstRowInCurrentFabricPiece fills a slot on first need and keeps it for the rest of
        /// the run.
        /// </summary>
        public uint[] FirstRowUidOfFabricPieces = new uint[9];

        private readonly Dictionary<int, IEnumerable<PhxSpan<int>>> shapeSpansOfRow = new Dictionary<int, IEnumerable<PhxSpan<int>>>();

        /// <summary>
        /// Row id from which fabric-piece first rows are searched: the
        /// "UidOfFirstRowForTechnicalProcessing" metadata value when present, otherwise the id of
        /// the state's first row.
        /// </summary>
        private uint uidOfFirstTechnicRow;

        /// <summary>
        /// Guards the one-time part of Initialize; once it is set, later Initialize calls only
        /// clear messages and redo the optional steps.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// True only when the state is not a Kw state and the configuration asks for standard
        /// separation of pattern areas. In that mode a fabric piece whose row has exactly two
        /// inside-shape spans keeps them as two separate spans and starts V-neck tracking, instead
        /// of merging them into one.
        /// </summary>
        private bool useStandardMethod;
        /// <summary>
        /// Whether the current row starts a new visual row, compared with the last row that was
        /// calculated. TryToGetUniqueCarDir uses it to roll the actual directions of each fabric
        /// piece into the previous ones.
        /// </summary>
        private bool isNewVisRow;
        /// <summary>
        /// Visual row number of the last calculated row. Initialize sets it to -1 so that the first
        /// row is treated as a new visual row.
        /// </summary>
        private int lastCalculatedVisRow;

        /// <summary>
        /// Shared helpers for yarn-carrier ranges, start directions and direction tests. They are
        /// created and given the state in Initialize, so nothing that uses them may run before
        /// Initialize.
        /// </summary>
        private IProcessUnitSharedMethods sharedMethods;
        #endregion Variables

        #region CurrentState

        /// <summary>
        /// Working copy of the row being processed. Run replaces it for every knitting row before
        /// calling DoCalculation, and nearly every private method reads it, so an external caller
        /// of DoCalculation must set it and CurrentRowIndex first.
        /// </summary>
        public SrcAndDestDataRow CurrentSrcDataRow { get; set; }

        /// <summary>
        /// Index of the row being processed; it is used for messages, for history look-ups and as
        /// the row stored with each yarn carrier's last use.
        /// </summary>
        public int CurrentRowIndex { get; set; }

        #endregion CurrentState

        /// <summary>
        /// Abbreviation identifying this unit, taken from the CAD message kind.
        /// </summary>
        public override string UnitAbbreviation => EvidenceMessageKind.CAD.ToString();

        /// <summary>
        /// Processes every row of the state, from index 0 to NrOfRows - 1.
        /// </summary>
        public override void Start()
        {
            this.Start(0, this.State.NrOfRows - 1);
        }

        /// <summary>
        /// Processes rows fromRowIndex to toRowIndex, first bringing the carried state up to
        /// fromRowIndex - 1, because each row's result depends on the rows before it. Example: with
        /// LastRowIndexProcessed 9 and fromRowIndex 15, rows 10 to 14 run first, then 15 onward.
        /// With LastRowIndexProcessed 20 and fromRowIndex 15, the state is reset and rows 0 to 14
        /// are replayed. With fromRowIndex 0 no catch-up or reset happens here.
        /// </summary>
        public void Start(int fromRowIndex, int toRowIndex)
        {
            if (!isInitialized)
            {
                // On the first call, the one-time setup, the knit-in/knit-out marking and the
                // state reset all run together.
                this.Initialize(true, true);
            }

            if (fromRowIndex > 0)
            {
                if (carriageDirectionState.LastRowIndexProcessed != fromRowIndex - 1)
                {
                    // The state is already past the requested start and cannot be rewound row by
                    // row. It is reset without redoing the knit-in/knit-out marking, and every row
                    // before fromRowIndex is replayed.
                    if (carriageDirectionState.LastRowIndexProcessed >= fromRowIndex)
                    {
                        this.Initialize(false, true);
                        Run(0, fromRowIndex - 1);
                    }
                    else
                    {
                        // The state lags behind, so only the rows between the last processed row
                        // and fromRowIndex are run.
                        Run(carriageDirectionState.LastRowIndexProcessed + 1, fromRowIndex - 1);
                    }
                }
            }

            this.Run(fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// Stores a snapshot of the current carried state under index, made by copying into a new
        /// CarriageDirectionState with CopyTo. An existing snapshot under the same index is
        /// replaced.
        /// </summary>
        public void SaveCarDirState(int index)
        {
            CarriageDirectionState copy = new CarriageDirectionState();
            carriageDirectionState.CopyTo(copy);
            storedStates[index] = copy;
        }

        /// <summary>
        /// Copies the snapshot stored under index back into the live state and returns true; the
        /// live instance stays the same object. Returns false and changes nothing when no snapshot
        /// exists for index.
        /// </summary>
        public bool RestoreCarDirState(int index)
        {
            if (!storedStates.TryGetValue(index, out CarriageDirectionState copy)) return false;
            copy.CopyTo(carriageDirectionState);
            return true;
        }

        /// <summary>
        /// Prepares the unit in up to three steps: one-time setup on the first call, optional
        /// knit-in/knit-out marking, and an optional reset of the carried state followed by
        /// rebuilding the multi-system color records. Messages are cleared first, so Run's check
        /// for messages only sees problems from the rows that follow.
        /// </summary>
        public void Initialize(bool doCalculationOfKnitInKnitOut, bool doInitCarriageDirectionStateData)
        {
            this.ClearMessages();

            if (!isInitialized)
            {
                IConfigurationData config = this.Configuration;

                useStandardMethod = !this.State.IsStateKw && config.SeparatePatternAreasInstruction == SeparatePatternAreasInstruction.Standard;

                this.lastCalculatedVisRow = -1;
                this.tableYc = this.Order.TableYc;
                this.tableMultiSystem = this.PatternProject.TableMultiSystemColor;
                this.tableMultiSystemYc = this.Order.TableMultiSystemYarnCarrier;
                this.sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
                sharedMethods.State = State;

                // The metadata value is cast directly to uint, so when present it must hold that
                // type.
                CustomMetaDataItem uidMetaData = this.State.MetaData.GetCustomMetaData("UidOfFirstRowForTechnicalProcessing");
                this.uidOfFirstTechnicRow = uidMetaData == null ? this.State.FirstRow.RowId : (uint)uidMetaData.Value;

                // Every fabric piece's first row starts as not yet looked up.
                for (int i = 0; i < this.FirstRowUidOfFabricPieces.Length; i++)
                {
                    this.FirstRowUidOfFabricPieces[i] = uint.MaxValue;
                }

                this.isInitialized = true;
            }

            if (doCalculationOfKnitInKnitOut)
            {
                // Runs the knit-in/knit-out marking unit over this state and single pattern before
                // any direction is calculated here.
                IMarkKnitInAndKnitOut markKioProcessUnit = DependencyInjectionFactory.GetInstance<IMarkKnitInAndKnitOut>();
                markKioProcessUnit.SetStateData(this.State, this.SinglePattern);
                markKioProcessUnit.Run();
            }

            if (doInitCarriageDirectionStateData)
            {
                // The carried state is reset before the multi-system color records are rebuilt
                // from all knitting rows, so the records are added to the fresh state.
                carriageDirectionState.Initialize();
                GetInfoAboutMultiSystemColorFields();
            }
        }

        #region Do Calculation

        /// <summary>
        /// Calculates the direction of the current row and sets Direction, IsForcedDirection and
        /// LastHorizontalDirection on each of its yarn-carrier ranges. It first refreshes the
        /// supported inside-shape spans of every fabric piece. It then either derives directions
        /// for an automatic row through CalculateCarDir, or imposes the row's fixed direction.
        /// Returns the row direction, or null when none can be found or a multi-system color cannot
        /// be resolved.
        /// </summary>
        public CarriageDirection? DoCalculation()
        {
            // Groups the row's inside-shape spans by fabric piece number, the second tuple item,
            // so each piece is handled on its own.
            List<IGrouping<byte, ShapeSpanData>> shapeSpansOfSameSize = CurrentSrcDataRow.ShapeSpans.GroupBy(a => a.ShapeSpan.Item2).ToList();
            for (int i = 0; i < carriageDirectionState.DataPerFabricPieces.Length; i++)
            {
                // Cleared for every piece on each row, so a piece with no spans in this row ends
                // up with none and TryToGetUniqueCarDir skips it.
                carriageDirectionState.DataPerFabricPieces[i].supportedInsideShapeSpans.Clear();
                IGrouping<byte, ShapeSpanData> shapeSpansFabricPieceI = shapeSpansOfSameSize.FirstOrDefault(a => a.Key == i);
                if (shapeSpansFabricPieceI != null)
                {
                    // In standard mode, one piece with exactly two separate spans keeps both, so
                    // each side gets its own direction. The V-neck start is recorded only on the
                    // first of a run of such rows.
                    if (useStandardMethod && shapeSpansFabricPieceI.Count() == 2)
                    {
                        if (carriageDirectionState.DataPerFabricPieces[i].FirstRowIndexOfCurrentVNeck == int.MaxValue)
                        {
                            carriageDirectionState.DataPerFabricPieces[i].FirstRowIndexOfCurrentVNeck = CurrentRowIndex;
                        }

                        // The two spans are kept as they are, in group order.
                        List<PhxSpan<int>> spans = shapeSpansFabricPieceI.Select(a => a.ShapeSpan.Item1).ToList();
                        carriageDirectionState.DataPerFabricPieces[i].supportedInsideShapeSpans.AddRange(spans);
                    }
                    else
                    {
                        // Any other case ends V-neck tracking for the piece and merges its spans
                        // into one, from the start of the first listed span to the end of the
                        // last. Example: spans Start 10 Count 5 and Start 40 Count 10 give Start
                        // 10 and end 50, so Count 40.
                        carriageDirectionState.DataPerFabricPieces[i].FirstRowIndexOfCurrentVNeck = int.MaxValue;
                        int startOfSpan = shapeSpansFabricPieceI.First().ShapeSpan.Item1.Start;
                        int endOfSpan = shapeSpansFabricPieceI.Last().ShapeSpan.Item1.Start + shapeSpansFabricPieceI.Last().ShapeSpan.Item1.Count;
                        PhxSpan<int> supportedShapeSpanOfThisPiece = new PhxSpan<int>(startOfSpan, endOfSpan - startOfSpan);
                        carriageDirectionState.DataPerFabricPieces[i].supportedInsideShapeSpans.Add(supportedShapeSpanOfThisPiece);
                    }
                }
            }

            // Compared before lastCalculatedVisRow is updated below, so it reflects the previous
            // calculated row.
            this.isNewVisRow = !(lastCalculatedVisRow == CurrentSrcDataRow.OriginalVisRowNumber);

            // With no explicit instruction, the direction is derived from the yarn-carrier ranges
            // and their history.
            if (CurrentSrcDataRow.OriginalCarriageDirection == null || false /* other version: CurrentSrcDataRow.OriginalCarriageDirection == CarriageDirection.Automatic */)
            {
                bool oppositeYarnDirectionInPattern =
                    false /* other version: CurrentSrcDataRow.OriginalCarriageDirection == CarriageDirection.Automatic */;

                CarriageDirection? calculatedCarDir = CalculateCarDir(oppositeYarnDirectionInPattern);
                // Recorded after the calculation, so the next row's isNewVisRow compares with this
                // row.
                lastCalculatedVisRow = CurrentSrcDataRow.OriginalVisRowNumber;
                return calculatedCarDir;
            }

            // With a fixed direction, both span slots of every fabric piece take it as their
            // actual direction, so the next new visual row starts from it in TryToGetUniqueCarDir.
            foreach (CarriageDirectionState.DataPerFabricPiece fabricPiece in carriageDirectionState.DataPerFabricPieces)
            {
                fabricPiece.actDirections[0] = new ValueTuple<CarriageDirection?, CarriageDirection?>(
                    CurrentSrcDataRow.OriginalCarriageDirection, CurrentSrcDataRow.OriginalCarriageDirection);
                fabricPiece.actDirections[1] = new ValueTuple<CarriageDirection?, CarriageDirection?>(
                    CurrentSrcDataRow.OriginalCarriageDirection, CurrentSrcDataRow.OriginalCarriageDirection);
            }

            CurrentSrcDataRow.CalculatedCarriageDirection = CurrentSrcDataRow.OriginalCarriageDirection;
            CarriageDirection? resultCarDir = CurrentSrcDataRow.OriginalCarriageDirection;

            // For a vertical fixed direction, the ranges' last horizontal direction is taken from
            // history rather than from the fixed direction.
            bool hasVerticalYc = sharedMethods.IsVerticalDirection(resultCarDir);

            // Multi-system yarn-carrier colors used in this row, one entry per definition color as
            // keyed by the selector.
            HashSet<YcRangeInfo.UsedColorInfo> multiSystemColors = CurrentSrcDataRow.YcRangesOfRow.SelectMany(ycr => ycr.UsedColors)
                .Where(uc => ((Key16)uc.YcDefinitionColor).GetTableColorType() == TableColorTypes.MultiSystemYcColor)
                .ToHashSet(uc2 => uc2.YcDefinitionColor);

            foreach (YcRangeInfo.UsedColorInfo uci in multiSystemColors)
            {
                // resultCarDir goes in by ref as the direction the chosen color item should match.
                // It comes back as that item's direction, which then also applies to the ranges
                // handled below, so a second multi-system color has to match the first one's
                // result.
                List<ushort> actUsedSingleMainYcColors = new List<ushort>();
                bool isForcedDirection = true;
                bool oppositeYarnDirectionInModule = false;
                if (GetFdfAndCarDirOfMultisystemColor(
                        uci.YcDefinitionColor, uci.Span, ref actUsedSingleMainYcColors,
                        ref resultCarDir, ref isForcedDirection, ref oppositeYarnDirectionInModule))
                {
                    // Every carrier of the chosen color item must have a range in this row; a
                    // missing one is reported and the row gets no direction.
                    foreach (ushort actUsedMainColor in actUsedSingleMainYcColors)
                    {
                        YcRangeInfo ycRange =
                            CurrentSrcDataRow.YcRangesOfRow.FirstOrDefault(ycr =>
                                ycr.SingleMainYcColor == actUsedMainColor);
                        if (ycRange != null)
                        {
                            ycRange.Direction = resultCarDir;
                            ycRange.IsForcedDirection = true;
                            ycRange.LastHorizontalDirection = hasVerticalYc
                                ? FindPreviousHorizontalDirection(CurrentSrcDataRow.OriginalRowIndex, ycRange)
                                : resultCarDir;
                        }
                        else
                        {
                            // The message covers the needles of the multi-system color's pattern
                            // span in the current row.
                            Position<uint> ids = State.GetPositionIdsAtIndex(uci.Span.Start, CurrentRowIndex);
                            string location = searchSyntaxGenerator.SearchRectangleByIndex(
                                uci.Span.Start, CurrentRowIndex, uci.Span.Start + uci.Span.Count - 1,
                                CurrentRowIndex);
                            AddMessage(new CAD_YarnCarrierNotFoundInternalMessage(uci.DesignColor, State, location,
                                ids));
                            return null;
                        }
                    }

                    // Ranges that use this multi-system color but belong to a color item not
                    // chosen for this row are released: no direction, not forced, and their last
                    // horizontal direction taken from history.
                    foreach (YcRangeInfo ycRange in CurrentSrcDataRow.YcRangesOfRow.Where(
                                 ycr => ycr.UsedColors.Any(
                                            uc => uc.YcDefinitionColor == uci.YcDefinitionColor) &&
                                        !actUsedSingleMainYcColors.Contains(ycr.SingleMainYcColor)))
                    {
                        ycRange.Direction = null;
                        ycRange.IsForcedDirection = false;
                        ycRange.LastHorizontalDirection = FindPreviousHorizontalDirection(CurrentSrcDataRow.OriginalRowIndex, ycRange);
                    }
                }
                else
                {
                    // The multi-system color could not be resolved. Only the no-matching-carrier
                    // case adds a message, so otherwise Run moves on to the next row.
                    return null;
                }
            }

            // Ranges without any multi-system color follow the row direction. Every range,
            // multi-system ones included, is then recorded as the last use of its carrier and
            // checked for knit-out.
            foreach (YcRangeInfo ycRange in CurrentSrcDataRow.YcRangesOfRow)
            {
                if (ycRange.UsedColors.All(uc => ((Key16)uc.YcDefinitionColor).GetTableColorType() !=
                                                 TableColorTypes.MultiSystemYcColor))
                {
                    ycRange.Direction = resultCarDir;
                    ycRange.IsForcedDirection = true;
                    ycRange.LastHorizontalDirection = hasVerticalYc
                        ? FindPreviousHorizontalDirection(CurrentSrcDataRow.OriginalRowIndex, ycRange)
                        : resultCarDir;
                }
                SaveCarriageDirectionToYc(ycRange);
            }

            lastCalculatedVisRow = CurrentSrcDataRow.OriginalVisRowNumber;

            // Run does not write this value back, because the row already carries an explicit
            // instruction.
            return resultCarDir;
        }

        /// <summary>
        /// Processes the knitting rows between the two indexes in order and skips other rows. For
        /// each row it refreshes the yarn-carrier ranges, builds CurrentSrcDataRow and runs
        /// DoCalculation. For automatic rows with a result, it stores the direction in the row's
        /// control data. The first message stops the whole run, and LastRowIndexProcessed is then
        /// left unchanged.
        /// </summary>
        private void Run(int fromRowIndex, int toRowIndex)
        {
            // Alle unbearbeiteten Maschenreihen
            foreach (IRowData row in this.State.GetRowRange(fromRowIndex, toRowIndex).Where(row => row.IsKnitRow))
            {
                IControlDataCarriageDirection ctrlCarriageDirection = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                CurrentRowIndex = row.RowIndex;
                // Computes the yarn-carrier ranges of just this row before its "YcColorRanges"
                // metadata is read.
                sharedMethods.ComputeYcRangesOfRows(CurrentRowIndex, CurrentRowIndex);

                // Hole Info, mit welchen verschiedenen Farben wir diese Maschenreihe stricken
                //      (wie viele Yarn-Carrier Spuren haben wir in dieser Reihe zu beachten)
                CustomMetaDataItem ycColorRanges = row.MetaData.GetCustomMetaData("YcColorRanges");
                // A knitting row without yarn-carrier color ranges cannot be given a direction, so
                // it is reported and processing stops at this row.
                if (ycColorRanges == null)
                {
                    Position<uint> ids = State.GetPositionIdsAtIndex(0, CurrentRowIndex);
                    string location = searchSyntaxGenerator.SearchRowByIndex(CurrentRowIndex);
                    CAD_KnittingRowWithoutYarnCarrierColorMessage message =
                        new CAD_KnittingRowWithoutYarnCarrierColorMessage(State, location, ids);
                    AddMessage(message);
                    return;
                }

                // The list stored in the metadata is the same object that becomes YcRangesOfRow,
                // so later changes to its ranges stay in the row's metadata. DoKnitOut is reset so
                // SaveKnitInOut decides it afresh.
                foreach (YcRangeInfo ycRange in (List<YcRangeInfo>)ycColorRanges.Value)
                {
                    ycRange.DoKnitOut = false;
                }
                // Working copy of the row. An auto instruction becomes a null
                // OriginalCarriageDirection, and knit-out infos are copied into a set. Knit-in
                // suppression is flagged by the mere presence of the "DoSuppressKnitIn" item. The
                // KeKey and KeOffsetY data are cloned with PhxClone rather than taken as the row's
                // own objects.
                CurrentSrcDataRow = new SrcAndDestDataRow(row.RowIndex)
                {
                    OriginalVisRowNumber = row.VisualRowNumber,
                    YcRangesOfRow = (List<YcRangeInfo>)ycColorRanges.Value,
                    MetaDataKnitOutInfo = row.KnitOutInfos == null ? null : new HashSet<KnitInAndOutInfo>(row.KnitOutInfos),
                    DoSuppressKnitIn = row.MetaData.GetCustomMetaData("DoSuppressKnitIn") !=
                                       null,
                    OriginalCarriageDirection = ctrlCarriageDirection.IsAuto
                        ? null
                        : ctrlCarriageDirection.CarriageDirectionInstruction,
                    NdKeKey = (NdKeKey)row.GetOrDefault<NdKeKey>(KeKey).PhxClone(),
                    NdKeOffsetY = (NdKeOffsetY)row.GetOrDefault<NdKeOffsetY>(KeOffsetY).PhxClone(),
                    IsCaSet = !row.GetOrDefault<IControlDataCA>(ControlDataKind.CA).IsAuto
                };

                // Each inside-shape span, with its fabric piece number, becomes a ShapeSpanData
                // marked as master on both sides.
                foreach ((PhxSpan<int>, byte, byte) shapeSpan in row.GetInsideShapeSpansWithPieceNumbers())
                {
                    ShapeSpanData pieceData = new ShapeSpanData()
                    {
                        ShapeSpan = shapeSpan,
                        IsMasterLeft = true,
                        IsMasterRight = true,
                    };
                    CurrentSrcDataRow.ShapeSpans.Add(pieceData);
                }
                CarriageDirection? calculatedYarnDirection = DoCalculation();

                // Any message from this row, including those from nested helpers, ends the run
                // before the direction is written.
                if (Messages.Any()) return;


                // Only automatic rows are written back. A row whose ranges give no single
                // direction keeps its control data as it is.
                if (CurrentSrcDataRow.OriginalCarriageDirection == null ||
                    false /* other version: CurrentSrcDataRow.OriginalCarriageDirection == CarriageDirection.Automatic */)
                {
                    if (!calculatedYarnDirection.HasValue)
                    {
                        continue;
                    }

                    CurrentSrcDataRow.CalculatedCarriageDirection = calculatedYarnDirection;
                    // Control data is changed through a writeable copy that is then set back on
                    // the row.
                    IControlDataCarriageDirectionRw writeableCtrl = ctrlCarriageDirection.GetWriteable();
                    writeableCtrl.SetCarriageDirectionInstruction(calculatedYarnDirection.Value);
                    row.Set(ControlDataKind.CarriageDirection, writeableCtrl);
                }
            }

            // Recorded only when the loop completes, so Start can tell which rows the carried
            // state already reflects.
            this.carriageDirectionState.LastRowIndexProcessed = toRowIndex;
        }
        #endregion Do Calculation

        #region Carriage Direction Strategies

        /// <summary>
        /// Derives the direction of an automatic row. Multi-system colors are resolved first, with
        /// no direction to match. Every other range then gets a direction from
        /// CalculateCarDirOfYarnCarrier, and each range is recorded as the last use of its carrier.
        /// When at least one range got a direction, TryToGetUniqueCarDir may turn some ranges round
        /// so they agree and returns the common direction, and the changes are pushed into the
        /// carrier history.
        /// </summary>
        private CarriageDirection? CalculateCarDir(bool oppositeYarnDirectionInPattern)
        {
            CarriageDirection? resultCarDir = null;
            bool changedSomeDirection = false;
            CarriageDirection? previousDir = null;
            bool firstRow = true;
            HashSet<YcRangeInfo.UsedColorInfo> multiSystemColors = CurrentSrcDataRow.YcRangesOfRow.SelectMany(ycr => ycr.UsedColors)
                .Where(uc => ((Key16)uc.YcDefinitionColor).GetTableColorType() == TableColorTypes.MultiSystemYcColor)
                .ToHashSet(uc2 => uc2.YcDefinitionColor);
            foreach (YcRangeInfo.UsedColorInfo uci in multiSystemColors)
            {
                List<ushort> actUsedSingleMainYcColors = new List<ushort>();
                bool oppositeYarnDirectionInModule = false;
                // Each multi-system color gets no previous direction, so its color item is chosen
                // by the record's own state rather than by matching another color.
                previousDir = null;
                if (GetFdfAndCarDirOfMultisystemColor(uci.YcDefinitionColor, uci.Span, ref actUsedSingleMainYcColors, ref previousDir, ref firstRow, ref oppositeYarnDirectionInModule))
                {
                    foreach (ushort actUsedMainColor in actUsedSingleMainYcColors)
                    {
                        YcRangeInfo ycRange = CurrentSrcDataRow.YcRangesOfRow.FirstOrDefault(ycr => ycr.SingleMainYcColor == actUsedMainColor);
                        if (ycRange != null)
                        {
                            bool doInvert = oppositeYarnDirectionInPattern || oppositeYarnDirectionInModule;
                            ycRange.Direction =
                                doInvert ? GetOppositeYarnDirection(previousDir) : previousDir;
                            ycRange.IsForcedDirection = true;
                            ycRange.LastHorizontalDirection =
                                sharedMethods.IsVerticalDirection(ycRange.Direction)
                                    ? FindPreviousHorizontalDirection(CurrentSrcDataRow.OriginalRowIndex, ycRange)
                                    : ycRange.Direction;

                            changedSomeDirection = true;
                        }
                        else
                        {
                            // A carrier of the chosen item has no range in this row; unlike
                            // DoCalculation, no message is added here.
                            return null;
                        }
                    }

                    foreach (YcRangeInfo ycRange in CurrentSrcDataRow.YcRangesOfRow.Where(ycr => ycr.UsedColors.Any(uc => uc.YcDefinitionColor == uci.YcDefinitionColor) &&
                                                                                                !actUsedSingleMainYcColors.Contains(ycr.SingleMainYcColor)))
                    {
                        ycRange.Direction = null;
                        ycRange.IsForcedDirection = false;
                        ycRange.LastHorizontalDirection = FindPreviousHorizontalDirection(CurrentSrcDataRow.OriginalRowIndex, ycRange);
                    }
                }
                else
                {
                    return null;
                }
            }

            // Ranges with no multi-system color are calculated one by one; a null result leaves
            // the range's direction as it was.
            foreach (YcRangeInfo ycRange in CurrentSrcDataRow.YcRangesOfRow)
            {
                if (ycRange.UsedColors.All(uc => ((Key16)uc.YcDefinitionColor).GetTableColorType() !=
                                                 TableColorTypes.MultiSystemYcColor))
                {
                    // The matching flag is only needed by the multi-system selection, not here.
                    resultCarDir = CalculateCarDirOfYarnCarrier(ycRange, out bool isForcedDirection, out bool doInvert, out bool isMatchingWithPrevDirection);
                    if (resultCarDir.HasValue)
                    {
                        bool oppositeYarnDirectionInModule = doInvert;
                        bool resultDoInvert = oppositeYarnDirectionInPattern || oppositeYarnDirectionInModule;

                        ycRange.Direction =
                            resultDoInvert ? GetOppositeYarnDirection(resultCarDir) : resultCarDir;
                        ycRange.IsForcedDirection = isForcedDirection;
                        ycRange.LastHorizontalDirection =
                            sharedMethods.IsVerticalDirection(ycRange.Direction)
                                ? FindPreviousHorizontalDirection(CurrentSrcDataRow.OriginalRowIndex, ycRange)
                                : ycRange.Direction;
                        changedSomeDirection = true;
                    }
                }
                SaveCarriageDirectionToYc(ycRange);
            }

            // changedSomeDirection stays false only when every calculation above returned null, so
            // resultCarDir is then null as well.
            if (changedSomeDirection)
            {
                List<(PhxSpan<int>, byte, byte)> indexesOfPieces = CurrentSrcDataRow.ShapeSpans.Select(shapeData => shapeData.ShapeSpan).ToList();
                bool isDirChanged;
                resultCarDir =
                    TryToGetUniqueCarDir(CurrentSrcDataRow.YcRangesOfRow, isNewVisRow, carriageDirectionState.DataPerFabricPieces, out isDirChanged);
                if (isDirChanged)
                {
                    // Directions changed by TryToGetUniqueCarDir are copied into the stored last
                    // use of each carrier, and carriers not yet known get an entry.
                    ChangeCarriageDirectionInternal(CurrentRowIndex, CurrentSrcDataRow.OriginalVisRowNumber, CurrentSrcDataRow.YcRangesOfRow);
                }
            }

            return resultCarDir;
        }

        /// <summary>
        /// Chooses a direction for one yarn-carrier range, trying in order: a direction already
        /// forced on the range; for a carrier last used with IsCpSameDirection,
        /// GetKnitDirectionByModules or else the previous direction; another range in this row
        /// sharing a plating color; the same carrier earlier in this visual row; and the shared
        /// start direction. A null result for a known carrier falls back to the contrary of its
        /// last horizontal direction.
        /// </summary>
        private CarriageDirection? CalculateCarDirOfYarnCarrier(YcRangeInfo ycRange, out bool isForcedDirection,
                                                                out bool isOppositeYarnDirectionInModule, out bool isMatchingWithPrevDirection, bool isYcUsedFirstTimeInMSColor = false)
        {
            // Last recorded use of this carrier, matched by main yarn-carrier color; null for a
            // carrier not yet used.
            var usedYcInfo = carriageDirectionState.YcInfos.FirstOrDefault(entry => entry.YcRange.SingleMainYcColor == ycRange.SingleMainYcColor);
            HashSet<SingleColorSpan> spans = new HashSet<SingleColorSpan>();
            // One span per distinct single design color. A color seen for the first time is
            // entered as not yet searched, so isFirstTimeUsed stays true until
            // SaveCarriageDirectionToYc marks it. Exploratory calls from GetNextSingleItem and
            // AllYcSameSide add these entries too.
            foreach (YcRangeInfo.UsedColorInfo usedColor in ycRange.UsedColors.ToHashSet(uci => uci.SingleDesignColor))
            {
                SingleColorSpan span = new SingleColorSpan
                {
                    singleColor = usedColor.SingleDesignColor,
                    span = usedColor.Span,
                    isFirstTimeUsed = false
                };
                if (!carriageDirectionState.ColorsSearched.ContainsKey(usedColor.SingleDesignColor))
                {
                    carriageDirectionState.ColorsSearched.Add(usedColor.SingleDesignColor, false);
                }
                span.isFirstTimeUsed = !carriageDirectionState.ColorsSearched[usedColor.SingleDesignColor];

                spans.Add(span);
            }

            CarriageDirection? resultCarDir;
            isForcedDirection = false;

            // A forced direction set earlier for this row, for example by a multi-system color, is
            // kept unchanged.
            if (ycRange.Direction.HasValue && ycRange.IsForcedDirection)
            {
                resultCarDir = ycRange.Direction;
                isForcedDirection = true;
                isOppositeYarnDirectionInModule = false;
            }
            else if (usedYcInfo is {YcRange.IsCpSameDirection: true})
            {
                PhxSpan<int>[] patternSpans = {ycRange.Span};
                CurrentSrcDataRow.NdKeKey.TryGetInternalBuffer(out KeKey16[] keKeys);
                CurrentSrcDataRow.NdKeOffsetY.TryGetInternalBuffer(out ushort[] keOffys);
                CarriageDirection? startDir = sharedMethods.GetKnitDirectionByModules(keKeys, keOffys, patternSpans, out isOppositeYarnDirectionInModule);
                // Without a module direction the carrier keeps its previous way: left to right if
                // the previous direction counts as left to right, otherwise right to left, which
                // includes a missing previous direction.
                resultCarDir = startDir.HasValue ? startDir : sharedMethods.IsDirectionLeftToRight(usedYcInfo.YcRange.Direction) ? CarriageDirection.LeftToRight : CarriageDirection.RightToLeft;
                isForcedDirection = true;
            }
            else
            {
                YcRangeInfo alreadyCalculatedYc = null;
                foreach (YcRangeInfo.UsedColorInfo usedColor in ycRange.UsedColors)
                {
                    // A plating color shared with another carrier that already has a direction in
                    // this row ties both carriers together. The first such range found is copied,
                    // forced flag included.
                    if (((Key16)usedColor.YcDefinitionColor).GetTableColorType() == TableColorTypes.PlatingYcColor)
                    {
                        alreadyCalculatedYc = CurrentSrcDataRow.YcRangesOfRow.FirstOrDefault(tmpYcRange =>
                            tmpYcRange.SingleMainYcColor != ycRange.SingleMainYcColor && tmpYcRange.Direction.HasValue &&
                            tmpYcRange.UsedColors.Any(uc => uc.YcDefinitionColor == usedColor.YcDefinitionColor));
                        if (alreadyCalculatedYc != null)
                            break;
                    }
                }

                if (alreadyCalculatedYc != null)
                {
                    resultCarDir = alreadyCalculatedYc.Direction;
                    isForcedDirection = alreadyCalculatedYc.IsForcedDirection;
                    isOppositeYarnDirectionInModule = false;
                }
                else
                {
                    // Walks back through earlier rows of the same visual row, passing over rows
                    // that lack this carrier. The walk stops at a row of another visual row, at a
                    // knitting row without ranges, at a shared definition color or at overlapping
                    // spans. Otherwise the earlier range's direction is reused as forced.
                    for (int i = CurrentRowIndex - 1; i >= 0; i--)
                    {
                        IRowData prevRow = State.GetRowByIndex(i);
                        // A missing row also ends the walk.
                        if (prevRow == null || prevRow.VisualRowNumber != CurrentSrcDataRow.OriginalVisRowNumber)
                            break;
                        if (!prevRow.IsKnitRow)
                            continue;
                        CustomMetaDataItem ycColorRanges = prevRow.MetaData.GetCustomMetaData("YcColorRanges");
                        if (ycColorRanges == null)
                            break;
                        List<YcRangeInfo> tmpRanges = (List<YcRangeInfo>)ycColorRanges.Value;
                        YcRangeInfo tmpYcRange =
                            tmpRanges.FirstOrDefault(tmpRanges => tmpRanges.SingleMainYcColor == ycRange.SingleMainYcColor);

                        if (tmpYcRange == null)
                            continue;
                        // A definition color shared with the earlier range stops the walk, so the
                        // later strategies decide.
                        if (ycRange.UsedColors.Any(uc => tmpYcRange.UsedColors.Select(tmpUc => tmpUc.YcDefinitionColor).Contains(uc.YcDefinitionColor)))
                            break;
                        List<PhxSpan<int>>
                            tmpPatternSpans = ycRange.UsedColors.Select(uc => uc.Span)
                                .ToList(); // from: getting spans of actual yc range
                        List<PhxSpan<int>> alreadyUsedPatternSpans =
                            tmpYcRange.UsedColors.Select(uc => uc.Span)
                                .ToList();

                        bool overlap = false;
                        foreach (PhxSpan<int> currentSpan in tmpPatternSpans)
                        {
                            // Half-open overlap test. Example: an earlier span Start 10 Count 5
                            // covers 10 to 14. A current span Start 14 Count 3 overlaps, since 10
                            // < 17 and 15 > 14; Start 15 does not, since 15 > 15 fails.
                            if (alreadyUsedPatternSpans.Any(tmpSpan =>
                                    tmpSpan.Start < (currentSpan.Start + currentSpan.Count) &&
                                    ((tmpSpan.Start + tmpSpan.Count) > currentSpan.Start)))
                                overlap = true;
                        }
                        if (overlap)
                            break;

                        resultCarDir = tmpYcRange.Direction;
                        isForcedDirection = true;
                        // Set here because this path returns before the shared tail below.
                        isMatchingWithPrevDirection = true;
                        isOppositeYarnDirectionInModule = false;
                        return resultCarDir;
                    }

                    bool workStartInNeck = false;
                    bool shouldFdfStartWorkAtLeftOrRightMargin = false;

                    // In a multi-piece state, a carrier with no history that knits in the first
                    // row of its fabric piece starts at the left or right margin; otherwise the
                    // neck rule decides.
                    if (usedYcInfo?.YcRange == null && IsFirstRowInCurrentFabricPiece(spans.Select(a => a.span).ToList()))
                    {
                        shouldFdfStartWorkAtLeftOrRightMargin = true;
                    }
                    else
                    {
                        workStartInNeck = IsFdfStartWorkInNeck(ycRange.SingleMainYcColor);
                    }
                    CurrentSrcDataRow.NdKeKey.TryGetInternalBuffer(out KeKey16[] keKeys);
                    CurrentSrcDataRow.NdKeOffsetY.TryGetInternalBuffer(out ushort[] keOffys);
                    // The shared start-direction logic receives the KeKey and offset buffers, all
                    // shape spans, the per-color spans and the carrier's previous range. It also
                    // receives whether this is a first use within a multi-system color, the two
                    // start flags, whether both neighbours are borders, and the Jacquard flag.
                    resultCarDir = sharedMethods.GetStartKnitDirection(CurrentRowIndex, keKeys, keOffys,
                        CurrentSrcDataRow.ShapeSpans.Select(shapeData => shapeData.ShapeSpan).ToList(), spans.ToArray(),
                        out isForcedDirection, out isOppositeYarnDirectionInModule, ycRange.SingleMainYcColor, usedYcInfo?.YcRange,
                        isYcUsedFirstTimeInMSColor, workStartInNeck, shouldFdfStartWorkAtLeftOrRightMargin, ycRange.LeftNeighbor.isBorder && ycRange.RightNeighbor.isBorder, ycRange.IsJacquard);
                }
            }

            isMatchingWithPrevDirection = true;
            // A known carrier with no result falls back to the contrary of its last horizontal
            // direction, as forced.
            if (!resultCarDir.HasValue && usedYcInfo != null)
            {
                // Falls das zu schreibende Fadenlaufrichtung von der alten Fadenlaufrichtung des Fadens(-trees) abweicht, wird diese alte FLR genommen
                resultCarDir = sharedMethods.GetContrareDirection(usedYcInfo.YcRange.LastHorizontalDirection);
                isForcedDirection = true;
            }
            else
            {
                // Flags a carrier that would run in the same direction as its last use, unless
                // that use had IsCpSameDirection; multi-system selection uses the flag to skip
                // such items.
                if (usedYcInfo != null && (usedYcInfo.YcRange.Direction != null &&
                                           sharedMethods.IsSameYarnDirection(resultCarDir, usedYcInfo.YcRange.Direction) && !usedYcInfo.YcRange.IsCpSameDirection))
                    isMatchingWithPrevDirection = false;
            }


            return resultCarDir;
        }
        #endregion Carriage Direction Strategies

        #region Save / Change

        /// <summary>
        /// Records a range that has a direction as the latest use of its carrier, creating the
        /// entry on first use, and marks all its single design colors as searched. Knit-in and
        /// knit-out are evaluated for every range, with or without a direction.
        /// </summary>
        private void SaveCarriageDirectionToYc(YcRangeInfo ycRange)
        {
            if (ycRange.Direction.HasValue)
            {
                var usedYcInfo = carriageDirectionState.YcInfos.FirstOrDefault(entry => entry.YcRange.SingleMainYcColor == ycRange.SingleMainYcColor);
                if (usedYcInfo == null)
                {
                    carriageDirectionState.YcInfos.Add(new UsedYcInfo(CurrentRowIndex, CurrentSrcDataRow.OriginalVisRowNumber, ycRange));
                }
                else
                {
                    // Later uses overwrite row, visual row and range, so the history keeps only
                    // the latest use.
                    usedYcInfo.LastUsedRowIndex = CurrentRowIndex;
                    usedYcInfo.LastUsedVisualRowNr = CurrentSrcDataRow.OriginalVisRowNumber;
                    usedYcInfo.YcRange = ycRange;
                }
                foreach (YcRangeInfo.UsedColorInfo usedColor in ycRange.UsedColors)
                {
                    carriageDirectionState.ColorsSearched[usedColor.SingleDesignColor] = true;
                }
            }
            SaveKnitInOut(ycRange);
        }

        /// <summary>
        /// Propagates knit-in suppression and decides knit-out for a range, using the first
        /// knit-out info whose color main number equals the range's main color or one of its single
        /// yarn-carrier definition colors. Left to right pairs with
        /// ValidWhenCarriageDirectionIsRight and right to left with
        /// ValidWhenCarriageDirectionIsLeft. An info valid for neither prohibits knit-out; one
        /// valid only for the other direction leaves the range unchanged.
        /// </summary>
        private void SaveKnitInOut(YcRangeInfo ycRange)
        {
            if (CurrentSrcDataRow.DoSuppressKnitIn)
            {
                ycRange.DoSuppressKnitIn = true;
            }
            ushort mainColor = ycRange.SingleMainYcColor;
            // A carrier that has never had a direction gets no knit-out, and neither does a row
            // without knit-out infos.
            if (carriageDirectionState.YcInfos.All(entry => entry.YcRange.SingleMainYcColor != mainColor)) return;
            if (CurrentSrcDataRow.MetaDataKnitOutInfo == null)
                return;

            if (CurrentSrcDataRow.MetaDataKnitOutInfo.Any(koi => (koi.ColorKey.GetColorKeyMainNumber() == mainColor || ycRange.UsedColors.Any(a => a.SingleYcDefinitionColor == koi.ColorKey.GetColorKeyMainNumber()))))
            {
                KnitInAndOutInfo knitOutInfo =
                    CurrentSrcDataRow.MetaDataKnitOutInfo.First(koi =>
                        (koi.ColorKey.GetColorKeyMainNumber() == mainColor || ycRange.UsedColors.Any(a => a.SingleYcDefinitionColor == koi.ColorKey.GetColorKeyMainNumber())));

                if (sharedMethods.IsDirectionLeftToRight(ycRange.Direction) &&
                    knitOutInfo.ValidWhenCarriageDirectionIsRight)
                {
                    ycRange.DoKnitOut = true;
                    ycRange.CPTableEntry = knitOutInfo.CPTableEntry;
                    // EvaluateKnitOutDirection writes the knit-out direction and target position
                    // directly into the range's fields through out arguments.
                    sharedMethods.EvaluateKnitOutDirection(ycRange.CPTableEntry, ycRange.SingleMainYcColor,
                        ycRange.Span,
                        ycRange.Direction,
                        knitOutInfo, out ycRange.DirectionForKnitOut, out ycRange.KnitOutToPosition);
                }
                else if (sharedMethods.IsDirectionRightToLeft(ycRange.Direction) &&
                         knitOutInfo.ValidWhenCarriageDirectionIsLeft)
                {
                    ycRange.DoKnitOut = true;
                    ycRange.CPTableEntry = knitOutInfo.CPTableEntry;
                    sharedMethods.EvaluateKnitOutDirection(ycRange.CPTableEntry, ycRange.SingleMainYcColor, ycRange.Span,
                        ycRange.Direction,
                        knitOutInfo, out ycRange.DirectionForKnitOut, out ycRange.KnitOutToPosition);
                }
                else if (!knitOutInfo.ValidWhenCarriageDirectionIsRight &&
                         !knitOutInfo.ValidWhenCarriageDirectionIsLeft)
                {
                    ycRange.IsKnitOutProhibited = true;
                }
            }
        }
        #endregion Save / Change

        #region Helper

        /// <summary>
        /// Tells whether the current row is the first row of the fabric piece the carrier's spans
        /// fall into; with a single fabric piece it is always false. Pieces lying entirely right of
        /// the end of the carrier's last span, or entirely left of its first span, are passed over,
        /// and the first remaining piece decides. Example: a carrier span Start 20 Count 10 covers
        /// 20 to 29; a piece starting at 35 or ending at 15 is passed over, and a piece Start 10
        /// Count 30 decides.
        /// </summary>
        private bool IsFirstRowInCurrentFabricPiece(IReadOnlyList<PhxSpan<int>> spansOfYc)
        {
            if (State.MultiFabricPieceCount <= 1)
                return false;

            foreach (var groupedByPiece in CurrentSrcDataRow.ShapeSpans.GroupBy(a => a.ShapeSpan.Item2).ToList())
            {
                if (!groupedByPiece.All(a => a.ShapeSpan.Item1.Start >= spansOfYc.LastOrDefault().Start + spansOfYc.LastOrDefault().Count))
                {
                    if (groupedByPiece.All(a =>
                            a.ShapeSpan.Item1.Start + a.ShapeSpan.Item1.Count <=
                            spansOfYc.FirstOrDefault().Start))
                        continue;

                    if (FirstRowUidOfFabricPieces[groupedByPiece.Key] == uint.MaxValue)
                    {
                        // The first-row uid of the piece is looked up once, starting from
                        // uidOfFirstTechnicRow, and cached.
                        FirstRowUidOfFabricPieces[groupedByPiece.Key] = sharedMethods.
                        FirstRowUidOfFabricPieceWithData(uidOfFirstTechnicRow, groupedByPiece.Key, null);
                    }

                    // Row ids, not indexes, are compared with the cached uid.
                    return State.GetRowByIndex(CurrentSrcDataRow.OriginalRowIndex).RowId ==
                           FirstRowUidOfFabricPieces[groupedByPiece.Key];
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false when no fabric piece is in a V-neck, or when the carrier's own piece is in
        /// one and the carrier was last used at or after the row where that neck began; otherwise
        /// true. Example: piece 1 is in a V-neck since row 40; a carrier of piece 1 last used at
        /// row 38 gives true, one last used at row 41 gives false. A carrier with no history gives
        /// true whenever any piece is in a V-neck.
        /// </summary>
        private bool IsFdfStartWorkInNeck(ushort colorMain)
        {
            if (carriageDirectionState.DataPerFabricPieces.Any(a => a.FirstRowIndexOfCurrentVNeck != int.MaxValue))
            {
                var actUsedYcInfo = carriageDirectionState.YcInfos.FirstOrDefault(entry => entry.YcRange.SingleMainYcColor == colorMain);
                if (actUsedYcInfo != null && (carriageDirectionState.DataPerFabricPieces[actUsedYcInfo.YcRange.MultiPieceNumber]
                        .FirstRowIndexOfCurrentVNeck !=
                    int.MaxValue && actUsedYcInfo.LastUsedRowIndex >= carriageDirectionState.DataPerFabricPieces[actUsedYcInfo.YcRange.MultiPieceNumber]
                        .FirstRowIndexOfCurrentVNeck))
                    return false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the directions of the given ranges into the carriers' stored last use, adding an
        /// entry for a carrier not yet recorded.
        /// </summary>
        private void ChangeCarriageDirectionInternal(int rowIndex, int visualRowNr,
                                                     IEnumerable<YcRangeInfo> ycRangesChangeDirection)
        {
            foreach (YcRangeInfo ycRange in ycRangesChangeDirection)
            {
                var usedYcInfo = carriageDirectionState.YcInfos.FirstOrDefault(entry => entry.YcRange.SingleMainYcColor == ycRange.SingleMainYcColor);
                if (usedYcInfo == null)
                {
                    carriageDirectionState.YcInfos.Add(new UsedYcInfo(rowIndex, visualRowNr, ycRange));
                }
                else
                {
                    usedYcInfo.YcRange.Direction = ycRange.Direction;
                }
            }
        }

        /// <summary>
        /// Picks which color item of a multi-system color works this row and fills
        /// actUsedMainYcColors with its carriers' main colors; carDir enters as the direction to
        /// match and leaves as the chosen one. Returns false without a message when no record
        /// covers this row, none remain, or no single inside-shape span holds the pattern span;
        /// returns false with a message when no carrier was chosen. On success it records whether
        /// the row ended at the shape edge.
        /// </summary>
        private bool GetFdfAndCarDirOfMultisystemColor(ushort ycDefinitionColor, PhxSpan<int> patternSpan,
                                                       ref List<ushort> actUsedMainYcColors, ref CarriageDirection? carDir,
                                                       ref bool isForcedDirection, ref bool isOppositeYarnDirectionInModule)
        {
            if (!carriageDirectionState.MsInfos.ContainsKey(ycDefinitionColor))
                return false;


            // A color can have several records over separate row ranges; the one covering this row
            // is used.
            MultiSystemColorInfo msColorInfo = carriageDirectionState.MsInfos[ycDefinitionColor].FirstOrDefault(msi =>
                msi.FirstRowIndex <= CurrentSrcDataRow.OriginalRowIndex &&
                msi.LastRowIndex >= CurrentSrcDataRow.OriginalRowIndex);
            if (msColorInfo == null)
                return false;
            // RemainingRowCnt is greater than zero past this point, so the decrement at the end
            // cannot wrap.
            if (msColorInfo.RemainingRowCnt == 0)
                return false;

            // The pattern span must lie wholly inside one inside-shape span. isStartInPattern and
            // isEndInPattern then say whether it touches that shape's left or right edge.
            ShapeSpanData shapeSpanData = CurrentSrcDataRow.ShapeSpans.FirstOrDefault(shapeSpan =>
                shapeSpan.ShapeSpan.Item1.Start <= patternSpan.Start &&
                shapeSpan.ShapeSpan.Item1.Start + shapeSpan.ShapeSpan.Item1.Count >=
                patternSpan.Start + patternSpan.Count);
            if (shapeSpanData == null)
                return false;

            bool isStartInPattern = shapeSpanData.ShapeSpan.Item1.Start == patternSpan.Start;
            bool isEndInPattern = shapeSpanData.ShapeSpan.Item1.Start + shapeSpanData.ShapeSpan.Item1.Count ==
                                  patternSpan.Start + patternSpan.Count;

            // The incoming direction is kept as prevDirection and the outputs are reset, so a path
            // that picks nothing leaves carDir null.
            CarriageDirection? prevDirection = carDir;
            carDir = null;
            isForcedDirection = false;
            isOppositeYarnDirectionInModule = false;
            bool msColorSet = false;

            // Ranges of this color that already have a direction: if their carriers form exactly
            // one color item, that item is taken as it stands.
            IList<YcRangeInfo> ycRangesUsingThisMultiColor = CurrentSrcDataRow.YcRangesOfRow
                .Where(ycr => ycr.Direction.HasValue && ycr.UsedColors.Any(uc => uc.YcDefinitionColor == ycDefinitionColor)).ToList();
            if (ycRangesUsingThisMultiColor.Any())
            {
                for (ushort item = 0; item < msColorInfo.ColorItems.Length; item++)
                {
                    List<ushort> mainColorKeysOfItem = msColorInfo.ColorItems[item].SingleColors
                        .Select(c => c.YcMainColorKey).ToList();
                    // A match requires the same number of carriers and every range's main color
                    // among the item's carriers.
                    if (mainColorKeysOfItem.Count == ycRangesUsingThisMultiColor.Count)
                    {
                        if (ycRangesUsingThisMultiColor.Select(yc => yc.SingleMainYcColor)
                            .All(mainColor => mainColorKeysOfItem.Contains(mainColor)))
                        {
                            // ueberpruefen, ob es in dieser Row die gleiche FLR wie in PrevRow ergibt
                            YcRangeInfo actYcRange = ycRangesUsingThisMultiColor.First();
                            // A direction that differs from the one to match releases the first
                            // range and moves on to the next item.
                            if (prevDirection.HasValue)
                                if (prevDirection != actYcRange.Direction)
                                {
                                    actYcRange.Direction = null;
                                    actYcRange.IsForcedDirection = false;
                                    actYcRange.LastHorizontalDirection =
                                        FindPreviousHorizontalDirection(CurrentSrcDataRow.OriginalRowIndex, actYcRange);
                                    continue;
                                }

                            msColorSet = true;
                            carDir = actYcRange.Direction;
                            isForcedDirection = actYcRange.IsForcedDirection;
                            msColorInfo.ColorItems[item].IsUsed = true;
                            actUsedMainYcColors.AddRange(
                                msColorInfo.ColorItems[item].SingleColors.Select(c => c.YcMainColorKey));
                            // LastSingleColorItemWorked lets the next row continue from this item.
                            msColorInfo.LastSingleColorItemWorked = item;

                            break;
                        }
                    }
                }
            }

            if (!msColorSet)
            {
                // The previous row stopped inside the shape, so by default the same item carries
                // on. The next item is taken instead when the previous direction heads into the
                // span from the edge it touches and the span does not overlap the last span
                // worked. Items are then tried in cyclic order until one moves the way to match
                // and is either unused or flagged matching; after a full cycle nothing is chosen.
                if (msColorInfo.IsLastStopInsideShape)
                {
                    ushort tmpColorItem = msColorInfo.LastSingleColorItemWorked;
                    ushort firstColorItem = tmpColorItem;

                    if ((isStartInPattern && sharedMethods.IsDirectionLeftToRight(prevDirection)) ||
                        (isEndInPattern && sharedMethods.IsDirectionRightToLeft(prevDirection)))
                        if (patternSpan.Start >= (msColorInfo.LastPatternSpanWorked.Start +
                                                  msColorInfo.LastPatternSpanWorked.Count) ||
                            (patternSpan.Start + patternSpan.Count) <= msColorInfo.LastPatternSpanWorked.Start)
                        {
                            tmpColorItem = GetNextSingleItem(tmpColorItem, msColorInfo.ColorItems);
                        }

                    bool goneThroughEverySingleStep = false;
                    while (!goneThroughEverySingleStep)
                    {
                        YcRangeInfo actYcRange =
                            CurrentSrcDataRow.YcRangesOfRow.FirstOrDefault(ycr =>
                                ycr.SingleMainYcColor == msColorInfo.ColorItems[tmpColorItem].SingleColors.First().YcMainColorKey);
                        // An unused item is evaluated as a first use within the multi-system
                        // color.
                        bool isOldYcFdf = !msColorInfo.ColorItems[tmpColorItem].IsUsed;
                        carDir =
                            CalculateCarDirOfYarnCarrier(actYcRange, out isForcedDirection, out isOppositeYarnDirectionInModule, out bool matching, isOldYcFdf);
                        if (prevDirection.HasValue && prevDirection != carDir)
                        {
                            tmpColorItem = GetNextSingleItem(tmpColorItem, msColorInfo.ColorItems);
                            if (tmpColorItem == firstColorItem)
                                goneThroughEverySingleStep = true;
                            continue;
                        }

                        if (isOldYcFdf || matching)
                        {
                            msColorInfo.ColorItems[tmpColorItem].IsUsed = true;
                            actUsedMainYcColors.AddRange(
                                msColorInfo.ColorItems[tmpColorItem].SingleColors.Select(c =>
                                    c.YcMainColorKey));
                            msColorInfo.LastSingleColorItemWorked = tmpColorItem;
                            break;
                        }

                        tmpColorItem = GetNextSingleItem(tmpColorItem, msColorInfo.ColorItems);
                        if (tmpColorItem == firstColorItem)
                            goneThroughEverySingleStep = true;
                    }
                }
                else if (msColorInfo.LastSingleColorItemWorked != ushort.MaxValue &&
                         msColorInfo.RemainingRowCnt <= msColorInfo.ColorItems.Length)
                {
                    // The previous row ended at an edge, an item has been worked, and no more rows
                    // remain than there are items. Items after the last one worked are tried in
                    // cyclic order. An item flagged matching is taken when it fits the expected
                    // direction and either has no defined last direction and passes the side rule,
                    // or has a defined last direction equal to the result.
                    ushort tmpColorItem = msColorInfo.LastSingleColorItemWorked;
                    bool isSet = false;
                    // The expected direction is the previous direction, or else comes from the
                    // edges touched: only the left edge gives left to right, only the right edge
                    // gives right to left, and both or neither give none. Example: shape Start 0
                    // Count 100 and span Start 0 Count 30 touch only the left edge, so left to
                    // right.
                    CarriageDirection? expectedDir = prevDirection ?? (isStartInPattern == isEndInPattern
                        ? (CarriageDirection?)null
                        : isStartInPattern ? CarriageDirection.LeftToRight : CarriageDirection.RightToLeft);

                    while (!isSet)
                    {
                        tmpColorItem = GetNextSingleItem(tmpColorItem, msColorInfo.ColorItems);
                        YcRangeInfo actYcRange =
                            CurrentSrcDataRow.YcRangesOfRow.FirstOrDefault(ycr =>
                                ycr.SingleMainYcColor == msColorInfo.ColorItems[tmpColorItem].SingleColors.First().YcMainColorKey);
                        bool calcDirOfFdf = !msColorInfo.ColorItems[tmpColorItem].IsUsed;
                        carDir = CalculateCarDirOfYarnCarrier(actYcRange, out isForcedDirection, out isOppositeYarnDirectionInModule, out bool matching, calcDirOfFdf);
                        if (matching)
                        {
                            if (!expectedDir.HasValue || expectedDir == carDir)
                            {
                                if (msColorInfo.ColorItems[tmpColorItem].DefinedLastDirection == null)
                                {
                                    // Without an expected direction the item's track side decides.
                                    // Positions 5 to 8 come from the right-hand base positions and
                                    // 1 to 4 from the left-hand ones, so left to right needs all
                                    // carriers on the right and right to left all on the left.
                                    if (expectedDir == carDir ||
                                        sharedMethods.IsDirectionLeftToRight(carDir) &&
                                        msColorInfo.ColorItems[tmpColorItem].SingleColors.All(
                                            a => a.PosOnTrack >= 5) ||
                                        sharedMethods.IsDirectionRightToLeft(carDir) &&
                                        msColorInfo.ColorItems[tmpColorItem].SingleColors.All(
                                            a => a.PosOnTrack <= 4))
                                    {
                                        msColorInfo.ColorItems[tmpColorItem].IsUsed = true;
                                        actUsedMainYcColors.AddRange(
                                            msColorInfo.ColorItems[tmpColorItem].SingleColors.Select(c =>
                                                c.YcMainColorKey));
                                        msColorInfo.LastSingleColorItemWorked = tmpColorItem;
                                        isSet = true;
                                    }
                                }
                                else if (msColorInfo.ColorItems[tmpColorItem].DefinedLastDirection == CarriageDirection.LeftToRight &&
                                         carDir == CarriageDirection.LeftToRight ||
                                         msColorInfo.ColorItems[tmpColorItem].DefinedLastDirection == CarriageDirection.RightToLeft &&
                                         carDir == CarriageDirection.RightToLeft)
                                {
                                    msColorInfo.ColorItems[tmpColorItem].IsUsed = true;
                                    actUsedMainYcColors.AddRange(
                                        msColorInfo.ColorItems[tmpColorItem].SingleColors.Select(c =>
                                            c.YcMainColorKey));
                                    msColorInfo.LastSingleColorItemWorked = tmpColorItem;
                                    isSet = true;
                                }
                            }
                        }

                        // The loop runs until an item is set or the cycle is back at the last item
                        // worked; then the item after it is taken unconditionally, whatever
                        // direction its carriers get.
                        if (isSet || (tmpColorItem != msColorInfo.LastSingleColorItemWorked))
                            continue;
                        tmpColorItem = GetNextSingleItem(tmpColorItem, msColorInfo.ColorItems);
                        actUsedMainYcColors.AddRange(
                            msColorInfo.ColorItems[tmpColorItem].SingleColors.Select(c =>
                                c.YcMainColorKey));
                        ushort actUsedMainColor = msColorInfo.ColorItems[tmpColorItem].SingleColors.First()
                            .YcMainColorKey;
                        actYcRange = CurrentSrcDataRow.YcRangesOfRow.FirstOrDefault(ycr =>
                            ycr.SingleMainYcColor == actUsedMainColor);
                        calcDirOfFdf = !msColorInfo.ColorItems[tmpColorItem].IsUsed;
                        carDir = CalculateCarDirOfYarnCarrier(actYcRange, out isForcedDirection, out isOppositeYarnDirectionInModule, out matching, calcDirOfFdf);
                        msColorInfo.ColorItems[tmpColorItem].IsUsed = true;
                        msColorInfo.LastSingleColorItemWorked = tmpColorItem;
                        isSet = true;
                    }
                }
                else
                {
                    // Not yet a rhythm, some items unused, and the items would not all move the
                    // same way: look for an unused item whose carrier moves in tmpDir.
                    if (msColorInfo.IsRhythm == false && msColorInfo.ColorItems.Any(singleColor => !singleColor.IsUsed) &&
                        !AllYcSameSide(msColorInfo.ColorItems))
                    {
                        bool tmpYcSet = false;
                        // tmpDir is the previous direction or, without one, left to right when the
                        // span touches only the left shape edge and right to left otherwise.
                        CarriageDirection? tmpDir =
                            prevDirection ?? (isStartInPattern && !isEndInPattern
                                ? CarriageDirection.LeftToRight
                                : CarriageDirection.RightToLeft);
                        CarriageDirection? initialDir = tmpDir;
                        // With no item worked yet, the search starts from the last index so its
                        // first step lands on item 0.
                        ushort tmpColorItem = (msColorInfo.LastSingleColorItemWorked == ushort.MaxValue
                            ? (ushort)(msColorInfo.ColorItems.Length - 1)
                            : msColorInfo.LastSingleColorItemWorked);
                        ushort firstTmpColorItemToCheck = tmpColorItem;
                        while (!tmpYcSet)
                        {
                            tmpColorItem = GetNextSingleItem(tmpColorItem, msColorInfo.ColorItems);
                            // Used items are skipped. When the cycle returns to its start, tmpDir
                            // is flipped to its contrary once if it did not come from the previous
                            // direction. A second return, or a direction that came from the
                            // previous direction, ends the search without a choice, which then
                            // leads to the no-match message.
                            if (msColorInfo.ColorItems[tmpColorItem].IsUsed)
                            {
                                if (tmpColorItem == firstTmpColorItemToCheck)
                                {
                                    if (initialDir != tmpDir || prevDirection == tmpDir)
                                        break;
                                    tmpDir = sharedMethods.GetContrareDirection(tmpDir);
                                }
                                continue;
                            }
                            YcRangeInfo actYcRange =
                                CurrentSrcDataRow.YcRangesOfRow.FirstOrDefault(ycr =>
                                    ycr.SingleMainYcColor == msColorInfo.ColorItems[tmpColorItem].SingleColors.First().YcMainColorKey);
                            if (tmpDir == CalculateCarDirOfYarnCarrier(actYcRange, out isForcedDirection, out isOppositeYarnDirectionInModule, out bool matching, true))
                            {
                                msColorInfo.ColorItems[tmpColorItem].IsUsed = true;
                                actUsedMainYcColors.AddRange(
                                    msColorInfo.ColorItems[tmpColorItem].SingleColors.Select(c =>
                                        c.YcMainColorKey));
                                carDir = tmpDir;
                                msColorInfo.LastSingleColorItemWorked = tmpColorItem;
                                tmpYcSet = true;
                            }
                        }
                    }
                    else
                    {
                        bool yarnCarrierFound = false;

                        // From here on the record stays in rhythm mode, so later rows skip the
                        // search for unused items above.
                        if (!msColorInfo.IsRhythm)
                            msColorInfo.IsRhythm = true;
                        ushort tmpColorItem = (msColorInfo.LastSingleColorItemWorked == ushort.MaxValue
                            ? (ushort)(msColorInfo.ColorItems.Length - 1)
                            : msColorInfo.LastSingleColorItemWorked);
                        ushort firstColorItem = tmpColorItem;
                        CarriageDirection? expectedDir = prevDirection ?? (isStartInPattern == isEndInPattern
                            ? (CarriageDirection?)null
                            : isStartInPattern ? CarriageDirection.LeftToRight : CarriageDirection.RightToLeft);

                        // Cyclic search for an item that is unused or flagged matching and moves
                        // the expected way, over one full cycle at most.
                        while (!yarnCarrierFound)
                        {
                            tmpColorItem = GetNextSingleItem(tmpColorItem, msColorInfo.ColorItems);

                            YcRangeInfo actYcRange =
                                CurrentSrcDataRow.YcRangesOfRow.FirstOrDefault(ycr =>
                                    ycr.SingleMainYcColor == msColorInfo.ColorItems[tmpColorItem].SingleColors.First().YcMainColorKey);

                            bool isFdfOfYarnCarrier = !msColorInfo.ColorItems[tmpColorItem].IsUsed;
                            carDir = CalculateCarDirOfYarnCarrier(actYcRange, out isForcedDirection,
                                out isOppositeYarnDirectionInModule, out bool matching, isFdfOfYarnCarrier);

                            if ((isFdfOfYarnCarrier || matching) && (!expectedDir.HasValue || expectedDir == carDir))
                            {
                                msColorInfo.ColorItems[tmpColorItem].IsUsed = true;
                                actUsedMainYcColors.AddRange(msColorInfo.ColorItems[tmpColorItem].SingleColors.Select(c =>
                                        c.YcMainColorKey));
                                msColorInfo.LastSingleColorItemWorked = tmpColorItem;
                                yarnCarrierFound = true;
                            }
                            if (tmpColorItem == firstColorItem)
                                break; // has gone through the whole list
                        }
                        // With no such item but an expected direction, the row takes that
                        // direction. The item whose carrier is leftmost is chosen for left to
                        // right, rightmost for right to left. A carrier's position is its last
                        // range's right end if it last went left to right, otherwise its left end.
                        // Example: expecting left to right, item A last went left to right over
                        // Start 10 Count 20, giving 29; item B last went right to left from Start
                        // 50, giving 50; so A is chosen.
                        if (!yarnCarrierFound && expectedDir.HasValue) //is the case when the whole list has been gone through
                        {
                            carDir = expectedDir;
                            tmpColorItem = firstColorItem;
                            ushort bestItem = ushort.MaxValue;
                            int cmpValue = sharedMethods.IsDirectionLeftToRight(expectedDir)
                                ? int.MaxValue
                                : int.MinValue; // start of next yarn carrier (right-most for R to L or left-most for L to R)
                            while (!yarnCarrierFound)
                            {
                                tmpColorItem = GetNextSingleItem(tmpColorItem, msColorInfo.ColorItems);
                                YcRangeInfo tmpYcRange =
                                    CurrentSrcDataRow.YcRangesOfRow.FirstOrDefault(ycr =>
                                        ycr.SingleMainYcColor == msColorInfo.ColorItems[tmpColorItem].SingleColors.First().YcMainColorKey);

                                UsedYcInfo prevYcRangeInfo =
                                    carriageDirectionState.YcInfos.FirstOrDefault(entry => entry.YcRange.SingleMainYcColor == tmpYcRange.SingleMainYcColor);
                                int startOfCurrentYarnCarrier = prevYcRangeInfo == null ? sharedMethods.IsDirectionLeftToRight(expectedDir) ? int.MaxValue : int.MinValue
                                    : sharedMethods.IsDirectionLeftToRight(prevYcRangeInfo.YcRange.Direction)
                                        ? prevYcRangeInfo.YcRange.Span.Start + prevYcRangeInfo.YcRange.Span.Count - 1
                                        : prevYcRangeInfo.YcRange.Span.Start;

                                if (sharedMethods.IsDirectionLeftToRight(expectedDir))
                                {
                                    if (bestItem == ushort.MaxValue)
                                    {
                                        bestItem = tmpColorItem;
                                        cmpValue = startOfCurrentYarnCarrier;
                                    }
                                    else if (startOfCurrentYarnCarrier < cmpValue)
                                    {
                                        bestItem = tmpColorItem;
                                        cmpValue = startOfCurrentYarnCarrier;
                                    }
                                }
                                else
                                {
                                    if (bestItem == ushort.MaxValue)
                                    {
                                        bestItem = tmpColorItem;
                                        cmpValue = startOfCurrentYarnCarrier;
                                    }
                                    else if (startOfCurrentYarnCarrier > cmpValue)
                                    {
                                        bestItem = tmpColorItem;
                                        cmpValue = startOfCurrentYarnCarrier;
                                    }
                                }

                                if (tmpColorItem == firstColorItem)
                                {
                                    msColorInfo.ColorItems[bestItem].IsUsed = true;
                                    actUsedMainYcColors.AddRange(msColorInfo.ColorItems[bestItem].SingleColors.Select(c =>
                                        c.YcMainColorKey));
                                    msColorInfo.LastSingleColorItemWorked = bestItem;
                                    yarnCarrierFound = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // No path chose a carrier, so the problem is reported over the needle range of the
            // pattern span.
            if (actUsedMainYcColors.Count == 0)
            {
                Position<uint> ids = State.GetPositionIdsAtIndex(patternSpan.Start, CurrentRowIndex);
                // The rectangle ends at the column id of the span's last needle.
                uint end = State.GetColumnByIndex(patternSpan.Start + patternSpan.Count - 1).ColumnId;
                string location = searchSyntaxGenerator.SearchRectangleById(ids.X, ids.Y, end, ids.Y);
                CAD_NoMatchingYarnCarrierFoundMessage message = new CAD_NoMatchingYarnCarrierFoundMessage(State, location, ids);
                AddMessage(message);
                return false;
            }

            // A row that ends at the shape edge, left to right reaching the right edge or right to
            // left reaching the left edge, uses up one remaining row. Any other end leaves the
            // carrier inside the shape for the next row. Example: with shape Start 0 Count 100 and
            // span Start 60 Count 40, a left-to-right row counts and a right-to-left row stops
            // inside.
            if (carDir == CarriageDirection.LeftToRight && isEndInPattern ||
                carDir == CarriageDirection.RightToLeft && isStartInPattern)
            {
                msColorInfo.IsLastStopInsideShape = false;
                msColorInfo.RemainingRowCnt--;
            }
            else
                msColorInfo.IsLastStopInsideShape = true;

            // Remembered for the overlap test at the next stop inside the shape.
            msColorInfo.LastPatternSpanWorked = patternSpan;

            return carDir.HasValue;
        }
        /// <summary>
        /// Builds the multi-system color records from all knitting rows. Consecutive uses of one
        /// multi-system yarn-carrier color share a record until a knit-out of one of its carriers
        /// ends it, or until another color uses one of its carriers in between. The first record of
        /// a color takes its color items from the multi-system tables; later records copy them from
        /// the previous record. RemainingRowCnt comes from the docking total added by each use.
        /// </summary>
        private void GetInfoAboutMultiSystemColorFields()
        {
            foreach (IRowData row in this.State.Rows.Where(r => r.IsKnitRow))
            {
                row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(YcDefinitionColorKeyFront).TryGetInternalBuffer(out Key16[] ycKeys);
                // Only rows that contain at least one multi-system yarn-carrier key are examined
                // further.
                if (!ycKeys.All(color => color.GetTableColorType() != TableColorTypes.MultiSystemYcColor))
                {
                    PhxSpan<int>[] insideShapeSpans = row.GetInsideShapeSpans().ToArray();
                    // The row's raw needle buffers are handed to ComputeYcRangesOfRowByDataOnly to
                    // get this row's yarn-carrier ranges.
                    row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] idBuf);
                    row.GetOrDefault<INeedleDataColorIndexFront>(ColorIndexFront).TryGetInternalBuffer(out Key16[] keyBuf);
                    row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out FormFlags[] formBuf);
                    row.GetOrDefault<INeedleDataExpandFlag>(NeedleDataKind.ExpandFlags).TryGetInternalBuffer(out ExpandFlags[] expBuf);
                    row.GetOrDefault<INeedleDataKeKey>(KeKey).TryGetInternalBuffer(out KeKey16[] kekeBuf);
                    row.GetOrDefault<INeedleDataJacquardKey>(JacquardKey).TryGetInternalBuffer(out JKey16[] jackBuf);
                    row.GetOrDefault<INeedleDataKeOffsetX>(KeOffsetX).TryGetInternalBuffer(out ushort[] offBuf);
                    row.GetOrDefault<INeedleDataKeOffsetY>(KeOffsetY).TryGetInternalBuffer(out ushort[] keoffBuf);
                    row.GetOrDefault<INeedleDataCaOffsetX>(CaOffsetX).TryGetInternalBuffer(out ushort[] cutBuf);
                    row.GetOrDefault<INeedleDataCaOffsetY>(CaOffsetY).TryGetInternalBuffer(out ushort[] ycOffBuf);
                    row.GetOrDefault<INeedleDataSourceRow>(SourceRow).TryGetInternalBuffer(out uint[] rhythIdBuf);
                    row.GetOrDefault<INeedleDataSourceNeedle>(SourceNeedle).TryGetInternalBuffer(out ushort[] partMaskBuf);

                    bool isCaSet = !row.GetOrDefault<IControlDataCA>(ControlDataKind.CA).IsAuto;

                    IReadOnlyList<(PhxSpan<int>, byte, byte)> insideShapeSpansWithPieceNumbers =
                        row.GetInsideShapeSpansWithPieceNumbers();

                    // One entry per multi-system definition color used in the row.
                    foreach (YcRangeInfo.UsedColorInfo usedColorInfo in
                             new HashSet<YcRangeInfo.UsedColorInfo>(this.sharedMethods
                                 .ComputeYcRangesOfRowByDataOnly(
                                     idBuf, keyBuf, ycKeys, formBuf, expBuf, kekeBuf, jackBuf, offBuf, keoffBuf,
                                     cutBuf, ycOffBuf, rhythIdBuf, partMaskBuf, isCaSet, insideShapeSpansWithPieceNumbers,
                                     row.RowIndex, true)
                                 .SelectMany(ycr => ycr.UsedColors)
                                 .Where(uc => ((Key16)uc.YcDefinitionColor).GetTableColorType() ==
                                              TableColorTypes.MultiSystemYcColor)
                                 .ToHashSet(uc2 => uc2.YcDefinitionColor)))
                    {
                        // First inside-shape span that contains the used color's span; the edge
                        // tests below use it.
                        PhxSpan<int> shapeSpan = insideShapeSpans.FirstOrDefault(shapeSpan =>
                            shapeSpan.Start <= usedColorInfo.Span.Start &&
                            !(shapeSpan.Start + shapeSpan.Count < usedColorInfo.Span.Start + usedColorInfo.Span.Count));

                        MultiSystemColorInfo msColorInfo = null;
                        bool addNewColorInfo = false;
                        // The first use of this definition color creates its list of records.
                        if (!carriageDirectionState.MsInfos.ContainsKey(usedColorInfo.YcDefinitionColor))
                        {
                            carriageDirectionState.MsInfos.Add(usedColorInfo.YcDefinitionColor,
                                new List<MultiSystemColorInfo>());

                            addNewColorInfo = true;
                        }
                        else
                        {
                            // Main colors of the carriers in the color's latest record.
                            List<ItemInMultiSystemColor.SingleColor> ycColorInfo = carriageDirectionState.MsInfos[
                                    usedColorInfo.YcDefinitionColor].LastOrDefault()?.ColorItems
                                .SelectMany(a => a.SingleColors).ToList()!;

                            msColorInfo = carriageDirectionState.MsInfos[usedColorInfo.YcDefinitionColor]
                                .LastOrDefault();
                            // A new record starts when the color has none yet or its latest one
                            // was ended by a knit-out.
                            if (msColorInfo == null)
                            {
                                addNewColorInfo = true;
                            }
                            else if (msColorInfo.IsEndDefinedByKnitOut)
                            {
                                addNewColorInfo = true;
                            }
                            else
                            {
                                IReadOnlyList<ushort> singleYcColors =
                                    ycColorInfo.Select(a => a.YcMainColorKey).ToList();

                                // The rows between the end of the latest record and this row are
                                // searched. A carrier of the record used there under a plain
                                // yarn-carrier, plating, technic (through its assigned carrier) or
                                // other multi-system color starts a new record. Example: a record
                                // ends at row 10 with carrier 3 and the color returns at row 14;
                                // if row 12 uses carrier 3 as a plain yarn-carrier color, a new
                                // record begins at row 14.
                                for (int i = msColorInfo.LastRowIndex + 1; i < row.RowIndex && !addNewColorInfo; i++)
                                {
                                    IRowData pastRow = this.State.GetRowByIndex(i);
                                    if (!pastRow.IsKnitRow)
                                        continue;
                                    pastRow.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(YcDefinitionColorKeyFront).TryGetInternalBuffer(out Key16[] ycKeysPast);
                                    foreach (Key16 key in ycKeysPast.ToHashSet())
                                    {
                                        switch (key.GetTableColorType())
                                        {
                                            case TableColorTypes.YarnCarrierColor:
                                                if (singleYcColors.Contains(key.Key))
                                                {
                                                    addNewColorInfo = true;
                                                }

                                                break;
                                            case TableColorTypes.PlatingYcColor:
                                                if (Order.TablePlatingYarnCarrier[key].NonZeroYcColorKeys.Any(
                                                        a => singleYcColors.Contains(a.Key)))
                                                {
                                                    addNewColorInfo = true;
                                                }

                                                break;
                                            case TableColorTypes.TechnicColor:
                                                Key16 possibleYc =
                                                    tableYc.TableTechnicColor[key].AssignedYarnCarrierKey;
                                                if (possibleYc.Key != 0)
                                                {
                                                    if (singleYcColors.Contains(possibleYc.Key))
                                                    {
                                                        addNewColorInfo = true;
                                                    }
                                                }

                                                break;
                                            case TableColorTypes.MultiSystemYcColor:
                                                // Relies on the other multi-system color already
                                                // having a record from an earlier row.
                                                if (carriageDirectionState.MsInfos[key.Key]
                                                    .LastOrDefault()!.ColorItems.SelectMany(a => a.SingleColors)
                                                    .ToList().Select(a => a.YcMainColorKey).ToList().Any(a =>
                                                        singleYcColors.Contains(a)))
                                                {
                                                    addNewColorInfo = true;
                                                }

                                                break;
                                            // A table color type not listed makes the scan throw;
                                            // the listed remaining types are ignored.
                                            default:
                                                throw new ArgumentOutOfRangeException();
                                            case TableColorTypes.None:
                                                break;
                                            case TableColorTypes.YarnColor:
                                                break;
                                            case TableColorTypes.MagazinColor:
                                                break;
                                            case TableColorTypes.PlatingColor:
                                                break;
                                            case TableColorTypes.MultiSystemColor:
                                                break;
                                            case TableColorTypes.SpecialColor:
                                                break;
                                            case TableColorTypes.JacquardColor:
                                                break;
                                            case TableColorTypes.DefinitionColor:
                                                break;
                                            case TableColorTypes.PlaceHolderColor:
                                                break;
                                        }

                                        if (addNewColorInfo)
                                            break;
                                    }
                                }

                                // With no conflict, the latest record is extended to this row,
                                // even across rows that do not use the color.
                                if (!addNewColorInfo)
                                    msColorInfo.LastRowIndex = row.RowIndex;
                            }
                        }

                        if (addNewColorInfo)
                        {
                            ITableItemRefMultiSystemYarnCarrier table =
                                this.tableMultiSystemYc[(Key16)usedColorInfo.YcDefinitionColor];
                            ITableItemRefMultiSystemColor table2 = this.tableMultiSystem[table.MultiSystemColorKey];

                            // ColorItems gets one slot per non-zero yarn-carrier or plating key of
                            // the multi-system yarn-carrier entry.
                            msColorInfo = new MultiSystemColorInfo
                            {
                                FirstRowIndex = row.RowIndex,
                                LastRowIndex = row.RowIndex,
                                ColorItems =
                                    new ItemInMultiSystemColor[
                                        (ushort)table.NonZeroYcOrPlatingYcColorKeys.Count()],
                            };
                            if (carriageDirectionState.MsInfos[usedColorInfo.YcDefinitionColor].Count == 0)
                            {
                                // j walks the six slots of the multi-system color entry and m
                                // those of the multi-system yarn-carrier entry; each non-zero
                                // color slot pairs with the next non-zero yarn-carrier slot as
                                // item k. Example: color slots 0 and 2 and carrier slots 1 and 3
                                // non-zero give item 0 from slots 0 and 1 and item 1 from slots 2
                                // and 3. Reaching slot 5 with a zero carrier key throws.
                                int m = 0, k = -1;
                                for (int j = 0; j < 6; j++)
                                {
                                    if (table2.GetColorKey(j).Key == 0)
                                        continue;
                                    while (m < 6 && table.GetYcOrPlatingColorKey(m).Key == 0)
                                    {
                                        if (m == 5)
                                            throw new Exception(
                                                "Amount of Items in MultiSystem- and MultiSystemYc-Entry not conform!");
                                        m++;
                                    }

                                    k++;
                                    msColorInfo.ColorItems[k] = new ItemInMultiSystemColor
                                    {
                                        ItemDesignColorKey = table2.GetColorKey(j).Key,
                                        ItemYcDefinitionColorKey = (ushort)table.GetYcOrPlatingColorKey(m).Key,
                                        IsUsed = false,
                                        DefinedLastDirection = null,
                                        SingleColors = new List<ItemInMultiSystemColor.SingleColor>()
                                    };

                                    // Each item can stand for several carrier keys, and each one
                                    // becomes a SingleColor with its track and position.
                                    foreach (Key16 key16 in sharedMethods
                                                 .GetYcColorKeysForTableItemRefMultiSystemYarnCarrier(
                                                     this.Order, table, m).ToList())
                                    {
                                        // A technic color is replaced by its assigned yarn carrier
                                        // when one is set.
                                        Key16 mainColor = (Key16)key16.GetColorKeyMainNumber();
                                        ushort posOnTrack = 0;
                                        if (key16.GetTableColorType() == TableColorTypes.TechnicColor)
                                        {
                                            Key16 possibleTrueYc = tableYc.TableTechnicColor[key16]
                                                .AssignedYarnCarrierKey;
                                            if (possibleTrueYc.Key != 0)
                                                mainColor = possibleTrueYc;
                                        }

                                        ITableItemRefYc tableForYc = tableYc[mainColor];
                                        // Base positions map to a position on the track: L to LLLL
                                        // give 4 down to 1, and R to RRRR give 5 up to 8.
                                        // Undefined, Left and Right throw.
                                        switch (tableForYc.BasePosition)
                                        {
                                            case BasePosition.L:
                                                posOnTrack = 4;
                                                break;
                                            case BasePosition.LL:
                                                posOnTrack = 3;
                                                break;
                                            case BasePosition.LLL:
                                                posOnTrack = 2;
                                                break;
                                            case BasePosition.LLLL:
                                                posOnTrack = 1;
                                                break;
                                            case BasePosition.R:
                                                posOnTrack = 5;
                                                break;
                                            case BasePosition.RR:
                                                posOnTrack = 6;
                                                break;
                                            case BasePosition.RRR:
                                                posOnTrack = 7;
                                                break;
                                            case BasePosition.RRRR:
                                                posOnTrack = 8;
                                                break;
                                            case BasePosition.Undefined:
                                            case BasePosition.Left:
                                            case BasePosition.Right:
                                                throw new Exception(
                                                    "Yarn carrier with unsupported base position found!");
                                        }

                                        ItemInMultiSystemColor.SingleColor tmpSingleYcInfo =
                                            new ItemInMultiSystemColor.SingleColor()
                                            {
                                                YcMainColorKey = mainColor.Key,
                                                Track = tableForYc.Track,
                                                PosOnTrack = posOnTrack
                                            };
                                        msColorInfo.ColorItems[k].SingleColors.Add(tmpSingleYcInfo);
                                    }

                                    m++;
                                }
                            }
                            else
                            {
                                // Later records of the same color copy the item layout and
                                // carriers of the previous record. IsUsed and DefinedLastDirection
                                // are not copied.
                                MultiSystemColorInfo lastMSColorInfo = carriageDirectionState
                                    .MsInfos[usedColorInfo.YcDefinitionColor].LastOrDefault();
                                for (long i = 0; i < lastMSColorInfo.ColorItems.Length; i++)
                                {
                                    msColorInfo.ColorItems[i] = new ItemInMultiSystemColor()
                                    {
                                        ItemDesignColorKey = lastMSColorInfo.ColorItems[i].ItemDesignColorKey,
                                        ItemYcDefinitionColorKey =
                                            lastMSColorInfo.ColorItems[i].ItemYcDefinitionColorKey,
                                        SingleColors = new List<ItemInMultiSystemColor.SingleColor>()
                                    };
                                    for (int j = 0; j < lastMSColorInfo.ColorItems[i].SingleColors.Count; j++)
                                    {
                                        ItemInMultiSystemColor.SingleColor tmpSingleYcInfo =
                                            new ItemInMultiSystemColor.SingleColor()
                                            {
                                                PosOnTrack = lastMSColorInfo.ColorItems[i].SingleColors[j]
                                                    .PosOnTrack,
                                                Track = lastMSColorInfo.ColorItems[i].SingleColors[j].Track,
                                                YcMainColorKey = lastMSColorInfo.ColorItems[i].SingleColors[j]
                                                    .YcMainColorKey
                                            };
                                        msColorInfo.ColorItems[i].SingleColors.Add(tmpSingleYcInfo);
                                    }
                                }
                            }

                            carriageDirectionState.MsInfos[usedColorInfo.YcDefinitionColor].Add(msColorInfo);
                        }

                        // Edges are tested against the containing inside-shape span found above.
                        bool isStartInPattern = shapeSpan.Start == usedColorInfo.Span.Start;
                        bool isEndInPattern = shapeSpan.Start + shapeSpan.Count ==
                                              usedColorInfo.Span.Start + usedColorInfo.Span.Count;

                        // Each use adds 0.5 for touching the left shape edge and 0.5 for the
                        // right. Example: five rows each touching one edge give 2.5, floored later
                        // to 2 remaining rows.
                        msColorInfo.DockingAmount += isStartInPattern ? 0.5 : 0;
                        msColorInfo.DockingAmount += isEndInPattern ? 0.5 : 0;

                        IReadOnlyList<ushort> usedYcKeys = msColorInfo.ColorItems
                            .SelectMany(a => a.SingleColors).Select(a => a.YcMainColorKey).ToList();
                        // A knit-out of any of the record's carriers in this row closes the
                        // record, so the next use starts a new one.
                        if (row.KnitOutInfos != null && row.KnitOutInfos.Any(koi =>
                                usedYcKeys.Any(ycKey => ycKey == koi.ColorKey.Key)))
                        {
                            msColorInfo.IsEndDefinedByKnitOut = true;
                        }
                    }
                }
            }

            // Remaining row counts are set only after all rows have been scanned.
            foreach (KeyValuePair<ushort, List<MultiSystemColorInfo>> pair in carriageDirectionState.MsInfos)
            {
                foreach (MultiSystemColorInfo msColorInfo in pair.Value)
                {
                    msColorInfo.RemainingRowCnt = (ushort)Math.Floor(msColorInfo.DockingAmount);
                }
            }
        }

        /// <summary>
        /// Returns the index after actItemIndex, wrapping from the last item, or from
        /// ushort.MaxValue, to 0. When every carrier of that item sits on a track above 0, it may
        /// reorder colorInfo. Another item sharing a track, moving the same way and flagged
        /// matching, is swapped into the returned index if its carrier has a lower position for
        /// right to left, or a higher one for left to right. The swap stays in the record.
        /// </summary>
        private ushort GetNextSingleItem(ushort actItemIndex, ItemInMultiSystemColor[] colorInfo)
        {
            ushort nextItemIndex;
            if (actItemIndex == ushort.MaxValue || actItemIndex == colorInfo.Length - 1)
            {
                nextItemIndex = 0;
            }
            else
            {
                nextItemIndex = (ushort)(actItemIndex + 1);
            }

            if(colorInfo[nextItemIndex].SingleColors.All(s => s.Track > 0))
            {
                YcRangeInfo singleYc =
                    CurrentSrcDataRow.YcRangesOfRow.FirstOrDefault(
                        ycr => ycr.SingleMainYcColor ==
                               colorInfo[nextItemIndex].SingleColors.First().YcMainColorKey);
                bool isContFdf = !colorInfo[nextItemIndex].IsUsed;
                var nextItemCarDir = CalculateCarDirOfYarnCarrier(singleYc, out _,
                    out _, out _, isContFdf);

                for (int i = 0; i < colorInfo.Length; i++)
                {
                    if (i == nextItemIndex)
                        continue;
                    if (colorInfo[i].SingleColors.Any(s1 =>
                            colorInfo[nextItemIndex].SingleColors.Any(s2 => s2.Track == s1.Track)))
                    {
                        singleYc = CurrentSrcDataRow.YcRangesOfRow.FirstOrDefault(
                            ycr => ycr.SingleMainYcColor ==
                                   colorInfo[i].SingleColors.First().YcMainColorKey);
                        isContFdf = !colorInfo[i].IsUsed;
                        var actItemCarDir = CalculateCarDirOfYarnCarrier(singleYc, out _, out _, out bool swap, isContFdf);

                        if (nextItemCarDir == actItemCarDir)
                        {
                            if (swap)
                            {
                                if (!(nextItemCarDir == CarriageDirection.RightToLeft &&
                                      colorInfo[nextItemIndex].SingleColors.Any(yc1 =>
                                          colorInfo[i].SingleColors.Any(yc2 =>
                                              yc1.Track == yc2.Track && yc1.PosOnTrack > yc2.PosOnTrack)) ||
                                      nextItemCarDir == CarriageDirection.LeftToRight &&
                                      colorInfo[nextItemIndex].SingleColors.Any(yc1 =>
                                          colorInfo[i].SingleColors.Any(yc2 =>
                                              yc1.Track == yc2.Track && yc1.PosOnTrack < yc2.PosOnTrack))))
                                {
                                    continue;
                                }

                                ItemInMultiSystemColor actPattern = colorInfo[nextItemIndex];
                                colorInfo[nextItemIndex] = colorInfo[i];
                                colorInfo[i] = actPattern;
                            }
                        }
                    }
                }
            }

            return nextItemIndex;
        }

        /// <summary>
        /// True when the first carrier of every color item would get the same direction from
        /// CalculateCarDirOfYarnCarrier, null results included; a single item always gives true.
        /// </summary>
        private bool AllYcSameSide(ItemInMultiSystemColor[] colorInfosOfMsColor)
        {
            YcRangeInfo singleYc =
                CurrentSrcDataRow.YcRangesOfRow.FirstOrDefault(
                    ycr => ycr.SingleMainYcColor ==
                           colorInfosOfMsColor[0].SingleColors.First().YcMainColorKey);
            bool isbWithoutData = !colorInfosOfMsColor[0].IsUsed;
            var firstDir = CalculateCarDirOfYarnCarrier(singleYc, out _,
                out _, out _, isbWithoutData);

            for (int i = 1; i < colorInfosOfMsColor.Length; i++)
            {
                singleYc = CurrentSrcDataRow.YcRangesOfRow.FirstOrDefault(
                    ycr => ycr.SingleMainYcColor ==
                           colorInfosOfMsColor[i].SingleColors.First().YcMainColorKey);
                isbWithoutData = !colorInfosOfMsColor[i].IsUsed;
                var tmpCarDir = CalculateCarDirOfYarnCarrier(singleYc, out _, out _, out _, isbWithoutData);

                if (firstDir != tmpCarDir)
                    return false;
            }

            return true;
        }

        private static CarriageDirection? GetOppositeYarnDirection(CarriageDirection? actCarDirection)
        {
            if (actCarDirection != null)
                switch (actCarDirection)
                {
                    // other version: case CarriageDirection.LeftToRight:
                    // other version:     return CarriageDirection.LeftIdleRightToLeft;
                    // other version: case CarriageDirection.RightToLeft:
                    // other version:     return CarriageDirection.RightIdleLeftToRight;
                }

            return actCarDirection;
        }

        /// <summary>
        /// Last horizontal direction of the carrier: from its stored last use when there is one,
        /// otherwise from the nearest earlier knitting row whose ranges include it, otherwise null.
        /// A knitting row without ranges met on the way is reported at the current row and ends the
        /// search with null.
        /// </summary>
        private CarriageDirection? FindPreviousHorizontalDirection(int actRowIndex, YcRangeInfo actYcRange)
        {
            UsedYcInfo prevYcUsed = carriageDirectionState.YcInfos.FirstOrDefault(entry => entry.YcRange.SingleMainYcColor == actYcRange.SingleMainYcColor);
            if (prevYcUsed != null)
                return prevYcUsed.YcRange.LastHorizontalDirection;

            // Scans backwards from the row before actRowIndex, skipping non-knitting rows.
            for (int i = actRowIndex - 1; i >= 0; i--)
            {
                IRowData prevRow = State.GetRowByIndex(i);
                if (!prevRow.IsKnitRow)
                    continue;

                CustomMetaDataItem ycColorRanges = prevRow.MetaData.GetCustomMetaData("YcColorRanges");
                if (ycColorRanges == null)
                {
                    Position<uint> ids = State.GetPositionIdsAtIndex(0, CurrentRowIndex);
                    string location = searchSyntaxGenerator.SearchRowByIndex(CurrentRowIndex);
                    CAD_KnittingRowWithoutYarnCarrierColorMessage message =
                        new CAD_KnittingRowWithoutYarnCarrierColorMessage(State, location, ids);
                    AddMessage(message);
                    return null;
                }

                YcRangeInfo actYcInfoOfPrevRow =
                    ((List<YcRangeInfo>)ycColorRanges.Value)
                    .FirstOrDefault(ycr => ycr.SingleMainYcColor == actYcRange.SingleMainYcColor);
                if (actYcInfoOfPrevRow != null)
                    return actYcInfoOfPrevRow.LastHorizontalDirection;
            }

            return null;
        }

        /// <summary>
        /// Same as the overload below; the row argument is not used.
        /// </summary>
        public CarriageDirection? TryToGetUniqueCarDir(IRowData row, IList<YcRangeInfo> ycRangesOfRow,
                                                       bool isNewVisualRow,
                                                       CarriageDirectionState.DataPerFabricPiece[] dataPerFabricPieces, out bool isDirChanged)
        {
            return this.TryToGetUniqueCarDir(ycRangesOfRow, isNewVisualRow, dataPerFabricPieces, out isDirChanged);
        }

        /// <summary>
        /// Makes the ranges inside each fabric piece's supported spans agree on one direction.
        /// Returns that direction when the whole row ends up with a single one, else null. On a new
        /// visual row each piece's actual directions become its previous ones, cleared for a piece
        /// in a V-neck. For each of at most two spans per piece, a target direction is chosen and
        /// unforced ranges moving the other way are turned round.
        /// </summary>
        public CarriageDirection? TryToGetUniqueCarDir(IList<YcRangeInfo> ycRangesOfRow, bool isNewVisualRow,
                                                       CarriageDirectionState.DataPerFabricPiece[] dataPerFabricPieces, out bool isDirChanged)
        {
            isDirChanged = false;
            HashSet<CarriageDirection?> carDirections = new HashSet<CarriageDirection?>();

            if (isNewVisualRow)
            {
                foreach (CarriageDirectionState.DataPerFabricPiece fabricPiece in dataPerFabricPieces)
                {
                    if (fabricPiece.FirstRowIndexOfCurrentVNeck == int.MaxValue)
                    {
                        fabricPiece.prevDirections[0] = fabricPiece.actDirections[0];
                        fabricPiece.prevDirections[1] = fabricPiece.actDirections[1];
                    }
                    else
                    {
                        fabricPiece.prevDirections[0] = new ValueTuple<CarriageDirection?, CarriageDirection?>(null, null);
                        fabricPiece.prevDirections[1] = new ValueTuple<CarriageDirection?, CarriageDirection?>(null, null);
                    }
                    fabricPiece.actDirections[0] = new ValueTuple<CarriageDirection?, CarriageDirection?>(null, null);
                    fabricPiece.actDirections[1] = new ValueTuple<CarriageDirection?, CarriageDirection?>(null, null);
                }
            }

            foreach (CarriageDirectionState.DataPerFabricPiece dataPerFabricPiece in dataPerFabricPieces)
            {
                for (int i = 0; i < dataPerFabricPiece.supportedInsideShapeSpans.Count && i < 2; i++)
                {
                    // Ranges lying wholly within the span. Example: span Start 10 Count 50 takes a
                    // range Start 20 Count 40, which ends at 60, but not one Start 20 Count 41.
                    var ycRangesOfWork =
                        ycRangesOfRow.Where(
                                ycr => ycr.Span.Start >= dataPerFabricPiece.supportedInsideShapeSpans[i].Start &&
                                       !(ycr.Span.Start + ycr.Span.Count >
                                         dataPerFabricPiece.supportedInsideShapeSpans[i].Start +
                                         dataPerFabricPiece.supportedInsideShapeSpans[i].Count))
                            .ToList();
                    IEnumerable<YcRangeInfo> ycRangesOfWorkLeftToRight =
                        ycRangesOfWork.Where(ycr => !ycr.IsForcedDirection &&
                                                    ycr.Direction == CarriageDirection.LeftToRight);
                    IEnumerable<YcRangeInfo> ycRangesOfWorkRightToLeft =
                        ycRangesOfWork.Where(ycr => !ycr.IsForcedDirection &&
                                                    ycr.Direction == CarriageDirection.RightToLeft);
                    IEnumerable<YcRangeInfo> ycRangesOfIdleLeftToRight =
                        ycRangesOfWork.Where(ycr => !ycr.IsForcedDirection &&
                                                    false /* other version: ycr.Direction == CarriageDirection.LeftIdleRightToLeft */);
                    IEnumerable<YcRangeInfo> ycRangesOfIdleRightToLeft =
                        ycRangesOfWork.Where(ycr => !ycr.IsForcedDirection &&
                                                    false /* other version: ycr.Direction == CarriageDirection.RightIdleLeftToRight */);


                    HashSet<CarriageDirection?> forcedDirections = ycRangesOfWork.Where(ycr => ycr.IsForcedDirection)
                        .Select(yc => yc.Direction).ToHashSet();

                    HashSet<CarriageDirection?> possibleDirections =
                        ycRangesOfWork.Where(ycr => !ycr.IsForcedDirection && ycr.Direction.HasValue)
                            .Select(yc => yc.Direction).ToHashSet();

                    // Item2 of the direction tuples tracks the direction when any range is flagged
                    // IsJacquard, and Item1 otherwise.
                    bool isMsColor = ycRangesOfWork.Any(a => a.IsJacquard);
                    bool isCpColor = ycRangesOfWork.Any(a => a.IsConnectionPoint);

                    // With no forced range, the target within the same visual row is the stored
                    // Item2 for Jacquard ranges, otherwise the first unforced direction. On a new
                    // visual row the contrary of the previous direction is taken only for Jacquard
                    // ranges or mixed directions, so a single unforced direction is left alone.
                    if (!forcedDirections.Any())
                    {
                        if (possibleDirections.Any())
                        {
                            CarriageDirection? possibleCarDir = null;
                            if (!isNewVisualRow)
                            {
                                possibleCarDir =
                                    isMsColor ? dataPerFabricPiece.actDirections[i].Item2 : possibleDirections.First();
                            }
                            else if (isMsColor || possibleDirections.Count > 1)
                            {
                                possibleCarDir =
                                    isMsColor ? sharedMethods.GetContrareDirection(
                                                    dataPerFabricPiece.prevDirections[i].Item2)
                                                : sharedMethods.GetContrareDirection(dataPerFabricPiece.prevDirections[i].Item1);
                            }

                            switch (possibleCarDir)
                            {
                                case CarriageDirection.LeftToRight:
                                    isDirChanged |= ChangeCarriageDirection(ycRangesOfWorkRightToLeft, CarriageDirection.LeftToRight);
                                    // other version: isDirChanged |= ChangeCarriageDirection(ycRangesOfIdleRightToLeft, CarriageDirection.LeftIdleRightToLeft);
                                    break;

                                case CarriageDirection.RightToLeft:
                                    isDirChanged |= ChangeCarriageDirection(ycRangesOfWorkLeftToRight, CarriageDirection.RightToLeft);
                                    // other version: isDirChanged |= ChangeCarriageDirection(ycRangesOfIdleLeftToRight, CarriageDirection.RightIdleLeftToRight);
                                    break;
                            }
                        }
                    }
                    else if (!isCpColor)
                    {
                        // Forced ranges are present and none is a connection point. A single
                        // forced direction wins. Several forced directions defer to the contrary
                        // of the previous direction on a new visual row, or to the actual
                        // direction within the same visual row. Only unforced ranges are turned
                        // round.
                        CarriageDirection? tmpCarDir;
                        if (forcedDirections.Count == 1)
                        {
                            tmpCarDir = forcedDirections.First();
                        }
                        else if (isNewVisualRow)
                        {
                            tmpCarDir = isMsColor
                                ? sharedMethods.GetContrareDirection(
                                    dataPerFabricPiece.prevDirections[i].Item2)
                                : sharedMethods.GetContrareDirection(
                                    dataPerFabricPiece.prevDirections[i].Item1);
                        }
                        else
                        {
                            tmpCarDir = isMsColor ? dataPerFabricPiece.actDirections[i].Item2 : dataPerFabricPiece.actDirections[i].Item1;
                        }

                        switch (tmpCarDir)
                        {
                            // other version: case CarriageDirection.LeftIdleRightToLeft:
                            case CarriageDirection.LeftToRight:
                                isDirChanged |= ChangeCarriageDirection(ycRangesOfWorkRightToLeft,
                                    CarriageDirection.LeftToRight);
                                // other version: isDirChanged |= ChangeCarriageDirection(ycRangesOfIdleRightToLeft,
                                // other version:     CarriageDirection.LeftIdleRightToLeft);
                                break;
                            case CarriageDirection.RightToLeft:
                            // other version: case CarriageDirection.RightIdleLeftToRight:
                                isDirChanged |= ChangeCarriageDirection(ycRangesOfWorkLeftToRight,
                                    CarriageDirection.RightToLeft);
                                // other version: isDirChanged |= ChangeCarriageDirection(ycRangesOfIdleLeftToRight,
                                // other version:     CarriageDirection.RightIdleLeftToRight);
                                break;
                        }
                    }

                    // Every range direction in this span is gathered; the row direction is unique
                    // only if all spans of all pieces together hold one value.
                    List<CarriageDirection?> possibilities = ycRangesOfWork.Where(ycr => ycr.Direction.HasValue)
                        .Select(yc => yc.Direction).Where(dir => dir.HasValue).ToList();
                    foreach (CarriageDirection? dir in possibilities)
                        carDirections.Add(dir.Value);

                    // On a new visual row the span's actual direction becomes the single direction
                    // when exactly one range has a direction; otherwise it alternates from the
                    // previous row. Example: with previous Item1 left to right and two ranges with
                    // directions, the actual Item1 becomes the contrary of left to right.
                    if (isNewVisualRow)
                    {
                        if (possibilities.Count == 1)
                        {
                            if (isMsColor)
                            {
                                dataPerFabricPiece.actDirections[i].Item2 = possibilities.First();
                            }

                            dataPerFabricPiece.actDirections[i].Item1 = possibilities.First();
                        }
                        else
                        {
                            if (isMsColor)
                            {
                                dataPerFabricPiece.actDirections[i].Item2 =
                                    sharedMethods.GetContrareDirection(
                                        dataPerFabricPiece.prevDirections[i].Item2);
                            }

                            dataPerFabricPiece.actDirections[i].Item1 =
                                sharedMethods.GetContrareDirection(dataPerFabricPiece.prevDirections[i].Item1);
                        }
                    }

                    // A piece with one supported span copies its first slot into the second, so
                    // both stay in step.
                    if (dataPerFabricPiece.supportedInsideShapeSpans.Count > 0 &&
                        dataPerFabricPiece.supportedInsideShapeSpans.Count == 1)
                    {
                        dataPerFabricPiece.actDirections[1] = dataPerFabricPiece.actDirections[0];
                    }
                }
            }
            return carDirections.Count == 1 ? carDirections.First() : null;
        }

        /// <summary>
        /// Sets the new direction, as both current and last horizontal direction, on each given
        /// range. Returns true when there was at least one range.
        /// </summary>
        private bool ChangeCarriageDirection(IEnumerable<YcRangeInfo> ycRangesChangeDirection,
                                             CarriageDirection newCarDir)
        {
            bool isChanged = false;
            foreach (YcRangeInfo ycRange in ycRangesChangeDirection)
            {
                ycRange.Direction = newCarDir;
                ycRange.LastHorizontalDirection = newCarDir;
                isChanged = true;
            }
            return isChanged;
        }
        #endregion Helper

        #region DebugMethod

        private void DebugMethod(int fromRowIndex, int toRowIndex)
        {
            // Alle unbearbeiteten Maschenreihen
            foreach (IRowData row in this.State.GetRowRange(fromRowIndex, toRowIndex).Where(row => row.IsKnitRow))
            {
                // Hole Info, mit welchen verschiedenen Farben wir diese Maschenreihe stricken
                //      (wie viele Yarn-Carrier Spuren haben wir in dieser Reihe zu beachten)
                CustomMetaDataItem colorRanges = row.MetaData.GetCustomMetaData("IntarsiaColorRanges");
                if (colorRanges == null)
                {
                    sharedMethods.ComputeColorRangesOfRows(row.RowIndex, row.RowIndex);
                    colorRanges = row.MetaData.GetCustomMetaData("IntarsiaColorRanges");
                }

                foreach (ColorRangeInfo colorRange in (List<ColorRangeInfo>)colorRanges.Value)
                {
                    colorRange.UsedColorInfo.FirstOrDefault();
                }
                CustomMetaDataItem ycColorRanges = row.MetaData.GetCustomMetaData("YcColorRanges");
                if (ycColorRanges == null)
                {
                    sharedMethods.ComputeYcRangesOfRows(row.RowIndex, row.RowIndex);
                    ycColorRanges = row.MetaData.GetCustomMetaData("YcColorRanges");
                }

                foreach (YcRangeInfo ycRange in (List<YcRangeInfo>)ycColorRanges.Value)
                {
                }
            }
        }

        #endregion DebugMethod

        /// <summary>
        /// Flag values; Position equals Left and Right combined.
        /// </summary>
        [Flags]
        public enum YcPosition
        {
            Undefined = 0,
            Left = 1,
            Right = 2,
            Position = 3,
        }
    }
}
