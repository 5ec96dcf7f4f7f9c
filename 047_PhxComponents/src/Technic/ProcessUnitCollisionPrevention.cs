using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitCollisionPrevention : ProcessUnitTechnicBase, IProcessUnitCollisionPrevention
    {
        #region Fields

        /// <summary>
        /// Maps the uid of each row inserted to move a carrier back to that carrier. Run looks up
        /// the row just above the current one: if the carrier now blocking was moved back there and
        /// would be forced outside again, an infinite loop is reported instead of kicking it once
        /// more.
        /// </summary>
        private readonly Dictionary<uint, Key16> movedBackYc = new Dictionary<uint, Key16>();
        /// <summary>
        /// Maps a plating color key to the uid of the last row InsertRowAndMoveYc wrote a carrier
        /// with that key into. A later move of another carrier sharing the key can reuse that row
        /// instead of inserting a new one, provided it is adjacent, has the same fixed carriage
        /// direction and matching float ends.
        /// </summary>
        private readonly Dictionary<Key16, uint> platingYcMoved = new Dictionary<Key16, uint>();
        private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
        /// <summary>
        /// Writes float-module content into rows (InsertTo) and clears needle actions
        /// (ClearContent). Its Color, YCColor and mode flags are set again before every insert
        /// because one instance serves all calls.
        /// </summary>
        private readonly IKEInsert keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
        /// <summary>
        /// Rows newly created by InsertRowAndMoveYc. At the end of a repair run they are joined
        /// with rowsInsertedByMoveBack and handed to InsertAutarkicMovements and
        /// CheckPlatingColors; the set is not cleared between runs.
        /// </summary>
        private readonly HashSet<IRowData> rowsInserted = new HashSet<IRowData>();
        /// <summary>
        /// Row and carrier pairs for which SplitRowAtBindingPosition found the binding needle
        /// inside an aux transfer and only reported it. The not-moved scan in Run skips these pairs
        /// so the same case is not picked up again on every rescan; rows are compared by reference.
        /// </summary>
        private readonly List<(IRowData, Key16)> ignoreList = new List<(IRowData, Key16)>();
        /// <summary>
        /// Passed by ref to MoveBackYarnCarriers, which appends the rows it inserts; Run detects
        /// new insertions by comparing the count before and after the call.
        /// </summary>
        private List<IRowData> rowsInsertedByMoveBack = new List<IRowData>();
        /// <summary>
        /// Empty kick data used as the previous row's dictionary for row 0, so the code that
        /// follows can read prevRowKickMetaDict without a null check.
        /// </summary>
        private readonly Dictionary<Key16, YcKickData> emptyRowKickMetaDict = new Dictionary<Key16, YcKickData>();
        /// <summary>
        /// Width per carrier, in Nic32 units, that widens a carrier position into its needle
        /// collision range on each side; taken from the overrun calculator in Initialize.
        /// </summary>
        private Dictionary<Key16, int> needleCollisionRangesNic32;
        /// <summary>
        /// Track assignment per carrier, re-read from the 'YcTrackAssignment' metadata on each Run.
        /// IndexOnTrack decides which of two same-direction carriers is forced outside, and Track
        /// selects the presser-foot track group.
        /// </summary>
        private Dictionary<Key16, TrackAssignmentMetaData> basePosDict;
        /// <summary>
        /// Default overrun values per carrier. Their widths set float lengths, minimum distances
        /// and the correction values written into inserted rows.
        /// </summary>
        private Dictionary<Key16, DefaultOverrunValues> defOvDict;
        /// <summary>
        /// Replays carrier states row by row, saves and restores per-row snapshots, and answers
        /// collision and presser-foot queries; almost every check and repair here goes through it.
        /// </summary>
        private IProcessUnitOverrunCalculator overrunCalculator;
        /// <summary>
        /// Scratch list of at most 32 candidate carriers. A slot is in use only while entryValid is
        /// true. AddToYcToCheckArr fills the first free slot and drops the item when all 32 are
        /// taken, and SortYarnCarriers compacts valid entries to the front.
        /// </summary>
        private SortableYarnCarriers[] ycToCheckArr = new SortableYarnCarriers[32];
        private IYarnCarrierCommonFunctions common;
        private IProcessUnitSharedMethods shared;
        private IProcessUnitSharedData sharedData;
        private IProcessUnitInsertYarnCarrier puInsertYarnCarrier;
        private ITableRefYc tableYc;
        private ITableRefRowSintralFunctionCall sinFuncTable;
        private ITableRefSintralPrint tableSinPrint;
        private IMachineData machineData;
        private IModuleData keFloatKick;
        private NeedlePositionConverter converter;
        /// <summary>
        /// Current and previous state per carrier, fetched from the overrun calculator at the start
        /// of Run. The repair helpers write into these entries and then call
        /// CalculateVirtualPosition; RestoreYcState is used afterwards to get back to replayed
        /// values.
        /// </summary>
        private Dictionary<Key16, YcStateContainer> stateDict;
        /// <summary>
        /// Set by Initialize. Run initializes lazily on first use, so a second Run reuses the same
        /// calculator and helpers.
        /// </summary>
        private bool initialized;
        private uint lastSplittetRowUid1;
        private uint lastSplittetRowUid2;
        private int lastSplitPosition;
        /// <summary>
        /// Row index of the most recent calculator snapshot saved or restored; updated by the
        /// per-row save in Run and by RestoreYcState.
        /// </summary>
        private int lastSavedRowIndex;
        private bool lastRightPartUp;
        /// <summary>
        /// True while the collision handled in the current row is an aux move back collision;
        /// IsMovementPossible then does not rewind the calculator before testing a movement. Reset
        /// at the start of each row.
        /// </summary>
        private bool isAfdMoveBackCollision;
        private Phx.Components.Data.PatternData.Machine.PresserFootType presserFootType;
        /// <summary>
        /// In check mode Run edits nothing: the first conflict makes it return false, most messages
        /// are suppressed, and the scan starts at the requested row instead of row 0.
        /// </summary>
        private bool checkOnly;
        /// <summary>
        /// Makes Run save a calculator snapshot for each row even in check mode.
        /// </summary>
        private bool forceSaveState;
        private bool failed;
        /// <summary>
        /// Set when the float-kick knitting element fails its validity check; Run returns false at
        /// the start of the next row it processes.
        /// </summary>
        private bool invalidModule;
        /// <summary>
        /// Only used to make Initialize throw when the machine's gauge id has no definition.
        /// </summary>
        private GaugeElement gauge;
        #endregion

        #region Properties
        public override string UnitAbbreviation => EvidenceMessageKind.COP.ToString();

        /// <summary>
        /// Must be set before Initialize, because Initialize copies its negation into the
        /// calculator's IsUpdatePattern flag; changing it later does not reconfigure the
        /// calculator.
        /// </summary>
        public bool CheckOnly
        {
            get
            {
                return checkOnly;
            }
            set
            {
                checkOnly = value;
            }
        }

        /// <summary>
        /// Lets check mode still store one calculator snapshot per row, so LastSavedRowIndex
        /// advances as it does in repair mode.
        /// </summary>
        public bool ForceSaveState
        {
            get
            {
                return forceSaveState;
            }
            set
            {
                forceSaveState = value;
            }
        }

        /// <summary>
        /// Result of the last Start call: true when Run returned false.
        /// </summary>
        public bool Failed
        {
            get
            {
                return failed;
            }
        }

        public int LastSavedRowIndex
        {
            get { return lastSavedRowIndex; }
        }

        /// <summary>
        /// Row index last replayed by the overrun calculator, or -1 before Initialize has created
        /// the calculator.
        /// </summary>
        public int LastProcessedRowIndex
        {
            get { return overrunCalculator?.LastProcessedRowIndex ?? -1; }
        }

        /// <summary>
        /// Lazy iterator over carriers that stand in a knit area: carriers outside the knit border,
        /// in the clamp or over the collection clamp bed are left out. Empty until Run has fetched
        /// stateDict; it reads the state when enumerated, not when called.
        /// </summary>
        public IEnumerable<Key16> GetCurrentlyActiveYc()
        {
            if (stateDict == null)
                yield break;
            foreach (var ycKey in stateDict.Keys)
            {
                if (!stateDict[ycKey].current.OutsideKnitBorder && !stateDict[ycKey].current.InClamp && !stateDict[ycKey].current.IsOverCollectionClampBed)
                    yield return ycKey;
            }
        }
        #endregion

        #region internal types
        /// <summary>
        /// Entry of ycToCheckArr; a default value has entryValid false, so a new array counts as
        /// empty. For the not-moved check, kicked entries sort by orderCriterion1 holding the row
        /// number of the row the carrier stayed in, others by stop needle (orderCriterion1) then
        /// binding needle (orderCriterion2). In the moving-carrier scan orderCriterion1 holds a
        /// distance instead.
        /// </summary>
        public struct SortableYarnCarriers
        {
            public Key16 colorId;
            /// <summary>
            /// Uid of the row the carrier last moved in, from the row's not-moved list.
            /// </summary>
            public uint rowUid;
            public int orderCriterion1;
            public int orderCriterion2;
            public bool isKicked;
            /// <summary>
            /// Binding and collision needles found by CheckNeedleRaise for entries that survive the
            /// raise check; int.MinValue there means nothing was found on that side.
            /// </summary>
            public int bindingPos;
            public int needleCollisionPos;
            /// <summary>
            /// Distance reported by the presser-foot range check; a negative value makes Run kick
            /// the carrier in the opposite direction.
            /// </summary>
            public int additionalDistance;
            public bool isInsidePresserFootRange;
            public bool entryValid;
        }

        /// <summary>
        /// Restrictions read from a row's CheckAreaYcOffset control column. dontKick disables the
        /// binding-range check. The needle offsets shrink the binding range and are chosen by row
        /// type and by whether the carrier returns to its original direction.
        /// </summary>
        public struct ControlColumnData
        {
            public bool dontKick;
            public int knitOverRange;
            public int knitOverRangeKickedBack;
            public int transferRange;
            public int transferRangeKickedBack;
        }
        #endregion

        #region methods

        /// <summary>
        /// Wires the helpers to State and configures the overrun calculator. Order matters:
        /// IsCalculateBindings and IsUpdatePattern are set before the calculator's Initialize, and
        /// Converter and NeedleCollisionRangesNic32 are read only after it. Throws when the
        /// machine's gauge id has no definition.
        /// </summary>
        public void Initialize()
        {
            tableYc = Order.TableYc;
            sinFuncTable = PatternProject.TableRowSintralFunctionCall;
            tableSinPrint = PatternProject.TableSintralPrint;

            overrunCalculator = DependencyInjectionFactory.GetInstance<IProcessUnitOverrunCalculator>();
            overrunCalculator.Init(State);
            overrunCalculator.IsCalculateBindings = true;
            // In check mode the calculator must not write into the pattern.
            overrunCalculator.IsUpdatePattern = !checkOnly;
            overrunCalculator.Initialize();

            puInsertYarnCarrier = DependencyInjectionFactory.GetInstance<IProcessUnitInsertYarnCarrier>();
            puInsertYarnCarrier.Init(State);

            shared = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
            sharedData = DependencyInjectionFactory.GetInstance<IProcessUnitSharedData>();
            common = DependencyInjectionFactory.GetInstance<IYarnCarrierCommonFunctions>();
            // Both helpers need State set before any of their calls below and in Run.
            common.StateData = State;
            shared.State = State;
            machineData = State.FindMachineData();
            presserFootType = machineData.Attrib.System.PresserFootType;
            gauge = GaugeDefinition.Find(machineData.Attrib.Gauges.GaugeId);
            if (gauge == null)
                throw new Exception("Invalid gauge id found!");

            // Taken from the calculator after its Initialize, so both use the same needle and
            // Nic32 conversions.
            converter = overrunCalculator.Converter;
            needleCollisionRangesNic32 = overrunCalculator.NeedleCollisionRangesNic32; 

            initialized = true;
        }

        /// <summary>
        /// Runs over all rows; Failed records the negated result.
        /// </summary>
        public override void Start()
        {
            failed = !Run(0, State.NrOfRows - 1);
        }

        public void Start(int fromRowIndex, int toRowIndex)
        {
            failed = !Run(fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// Main scan: each row is replayed, checked and, in repair mode, patched. A repair sets
        /// rowIndex to one before the first changed row and restores the calculator there, so the
        /// for loop's increment resumes at that row. Returns false on an unsolvable case, on an
        /// invalid module, or in check mode on the first conflict. Returns true otherwise,
        /// including for a pattern without any knit row.
        /// </summary>
        public bool Run(int fromRowIndex, int toRowIndex)
        {
            // Without a knit row nothing can collide; Initialize is not even called.
            if (!State.Rows.Any(a => a.IsKnitRow))
                return true;

            if (!initialized)
                Initialize();

            stateDict = overrunCalculator.GetCurrentYcState();
            // Both dictionaries must exist in the pattern metadata; the casts assume these types.
            basePosDict = (Dictionary<Key16, TrackAssignmentMetaData>)State.MetaData.GetCustomMetaData("YcTrackAssignment").Value;
            defOvDict = (Dictionary<Key16, DefaultOverrunValues>)State.MetaData.GetCustomMetaData("DefaultOverrunValues").Value;
            // Rows whose presser-foot ranges overlap; collected during the scan and reported as
            // one message after it.
            List<string> overlappingPresserFootRangesSearchSyntax = new List<string>();
            List<(uint?, uint, ControlDataKind?)> overlappingPresserFootRanges = new List<(uint?, uint, ControlDataKind?)>();

            // Repair mode rescans from row 0 whatever the caller asked; only check mode honours
            // fromRowIndex.
            if (!checkOnly)
                fromRowIndex = 0;

            fromRowIndex = Math.Max(0, fromRowIndex);
            toRowIndex = Math.Min(toRowIndex, State.NrOfRows - 1);
            // The end is kept as the uid of the row after toRowIndex rather than as an index,
            // because inserted rows shift indices. Example: with 10 rows and toRowIndex 4 this is
            // row 5's uid; after two inserted rows the loop still stops at that row, now index 7.
            // For the last row uint.MaxValue is used, so the loop runs to the end.
            uint uidLastRowOfRange = toRowIndex < State.NrOfRows - 1 ? State.GetRowByIndex(toRowIndex + 1).RowId : uint.MaxValue;

            // Carries over from row to row; updated by fixed carriage directions and, in rows with
            // auto direction, by SortYarnCarriers.
            var carriageLeftToRight = true;
            var rowsYc = new List<IControlDataYcRw>();
            // NrOfRows is read on every iteration, so rows inserted by repairs are scanned as
            // well.
            for (int rowIndex = fromRowIndex; rowIndex < State.NrOfRows; rowIndex++)
            {
                var row = State.GetRowByIndex(rowIndex);
                if (row.RowId == uidLastRowOfRange)
                    break;

                // Writable copy of the row's carrier list; the warp-free, direction-ordered rowsYc
                // is built from it below.
                var ycs = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                var carriageDir = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                var cycles = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                sbyte rackingValue = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
                CollisionRanges ranges;
                YcKickData kickData;
                bool forceMovingOutside;
                bool splitRowResult;
                int bindingPos;
                int needleCollisionPos;

                // Checked per row because LoadAndLocalizeKe can mark the module invalid during a
                // repair in an earlier iteration.
                if (invalidModule)
                    return false;

                // alreadyChangedRow signals to all checks below that the pattern changed and
                // rowIndex was rewound; each later block is skipped once it is set.
                var alreadyChangedRow = false;
                isAfdMoveBackCollision = false;
                rowsYc.Clear();
                // For an auto carriage direction rowsYc stays empty, so only the checks of
                // not-moved carriers run for this row.
                if (!carriageDir.IsAuto)
                {
                    switch (carriageDir.CarriageDirectionInstruction)
                    {
                        case CarriageDirection.LeftToRight:
                        // other version: case CarriageDirection.Round:
                        // other version: case CarriageDirection.Idle:
                        // other version: case CarriageDirection.IdleRoundingAllowed:
                        // other version: case CarriageDirection.IdleRoundingPreferred:
                            // Warp carriers are never part of the collision checks. For
                            // right-to-left directions the list is reversed, so index order always
                            // follows the carriage.
                            rowsYc = ycs.Where(x => !IsWarpYarnCarrier(x.YcColorKey)).ToList();
                            carriageLeftToRight = true;
                            break;
                        case CarriageDirection.RightToLeft:
                        // other version: case CarriageDirection.Counter:
                            rowsYc = ycs.Where(x => !IsWarpYarnCarrier(x.YcColorKey)).Reverse().ToList();
                            carriageLeftToRight = false;
                            break;
                        default:
                            throw new Exception("Invalid carriage direction found!");
                    }
                }

                // load row colors kick data
                var prevRowKickMetaDict = emptyRowKickMetaDict;
                // Rows after 0 expect the row above to carry a 'YcKickDataDict' entry; in a scan
                // from row 0 each row gets one in the block below.
                if (rowIndex > 0)
                    prevRowKickMetaDict = (Dictionary<Key16, YcKickData>)State.GetRowByIndex(rowIndex - 1).MetaData.GetCustomMetaData("YcKickDataDict").Value;
                var rowKickMetaItem = row.MetaData.GetCustomMetaData("YcKickDataDict");
                Dictionary<Key16, YcKickData> rowKickMetaDict;
                // First visit of this row: it inherits all kicks of the row above, so a kicked
                // carrier stays marked row by row until it moves again. The entries are shared
                // YcKickData objects, see DuplicateKickedMetaData.
                if (rowKickMetaItem == null)
                {
                    rowKickMetaDict = new Dictionary<Key16, YcKickData>();
                    if (rowIndex > 0)
                        this.DuplicateKickedMetaData(prevRowKickMetaDict, rowKickMetaDict);
                    row.MetaData.SetCustomMetaData("YcKickDataDict", new CustomMetaDataItem() { Value = rowKickMetaDict });
                }
                else
                {
                    rowKickMetaDict = (Dictionary<Key16, YcKickData>)((CustomMetaDataItem)rowKickMetaItem).Value;
                }

                // check kick meta data if kicked yc is still moved in row -> delete if not
                foreach (var yc in rowsYc)
                {
                    var ycKey = yc.YcColorKey;
                    // A carrier that moves again here, in a row other than the one its kick was
                    // recorded for, is no longer kicked; its entry is removed from this row down
                    // to where the run of entries ends.
                    if (rowKickMetaDict.TryGetValue(ycKey, out kickData) && kickData.rowUidKicked != row.RowId)
                        RemoveFromKickedMetaData(row.RowIndex, ycKey);
                }

                // Replays carrier states for this one row; every check below reads the result from
                // stateDict.
                overrunCalculator.Start(rowIndex, rowIndex);
                // The snapshot lets RestoreYcState return to this row after a repair without
                // replaying from row 0.
                if (!checkOnly || forceSaveState)
                {
                    overrunCalculator.SaveState(rowIndex);
                    lastSavedRowIndex = rowIndex;
                }

                // Rows with a vertical carriage direction, and empty or not-a-row rows, are not
                // checked at all.
                if (!shared.IsVerticalDirection(carriageDir.CarriageDirectionInstruction) && !row.IsEmptyOrNANotRow)
                {
                    var dictBindingData = (Dictionary<Key16, YcBindingMetaData>)row.MetaData.GetCustomMetaData("BindingDict").Value;
                    if (row.RowIndex > 0)
                    {
                        var prevBindingDict = (Dictionary<Key16, YcBindingMetaData>)State.GetRowByIndex(row.RowIndex - 1).MetaData.GetCustomMetaData("BindingDict").Value;
                    }

                    // Shape edges per fabric piece, used by the presser-foot parking checks.
                    var shapeBorderData = (ShapeBorderMetaData)row.MetaData.GetCustomMetaData("ShapeBorderMetaData").Value;

                    // In repair mode rows with overlapping presser-foot ranges are only collected
                    // here; the message is added after the scan.
                    if (!checkOnly && overrunCalculator.OverlappingPresserFootRangesInRow)
                    {
                        (uint?, uint, ControlDataKind?) t = (null, row.RowId, ControlDataKind.PresserFootCorrection);
                        overlappingPresserFootRanges.Add(t);
                        overlappingPresserFootRangesSearchSyntax.Add(searchSyntaxGenerator.SearchRowById(row.RowId));
                    }

                    // Parking checks apply only to presser-foot types W and WK, and only where the
                    // row sets the W or E column explicitly instead of auto.
                    var parkingOfW = false;
                    var parkingOfE = false;
                    if (presserFootType == Phx.Components.Data.PatternData.Machine.PresserFootType.TypeW || presserFootType == Phx.Components.Data.PatternData.Machine.PresserFootType.TypeWK)
                    {
                        parkingOfW = !row.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW).IsAuto;
                        parkingOfE = !row.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE).IsAuto;
                    }

                    // First check: does a raised needle lie in the path each moving carrier
                    // travels in this row, given its stop needle, its width and its swivel state?
                    foreach (var yc in rowsYc)
                    {
                        var ycKey = yc.YcColorKey;
                        var ycState = stateDict[ycKey].current;
                        // ranges is a struct reused for every check, so its fields are reset each
                        // time; int.MinValue makes CheckNeedleRaise skip that range.
                        ranges.bindingRangeBegin = int.MinValue;
                        ranges.bindingRangeEnd = int.MinValue;
                        ranges.additionalKawRangeBegin = int.MinValue;
                        ranges.additionalKawRangeEnd = int.MinValue;

                        double sideOfBed;
                        int requiredDistance;
                        // Left to right: the collision range runs from the carrier position minus
                        // its width to the position plus its width (no width ahead of a swiveled
                        // carrier). It starts no earlier than one needle past the stop needle,
                        // which a positive racking pushes further right. Example: MoveTo 100 and
                        // racking 2 give requiredDistance 102, so a converted begin of 98 becomes
                        // 103; the binding range also runs from 103 to the collision end.
                        if (ycState.LeftToRight)
                        {
                            requiredDistance = rackingValue > 0 ? ycState.MoveTo + rackingValue : ycState.MoveTo;
                            sideOfBed = ycState.MaxAbsolutePosNic32 - needleCollisionRangesNic32[ycKey]; 
                            ranges.needleCollisionRangeBegin = Math.Max(converter.Nic32PositionToNeedle(sideOfBed, RoundingType.RoundDown), requiredDistance + 1);

                            sideOfBed = ycState.MaxAbsolutePosNic32 + (ycState.Swiveled ? 0 : needleCollisionRangesNic32[ycKey]);
                            ranges.needleCollisionRangeEnd = converter.Nic32PositionToNeedle(sideOfBed, RoundingType.RoundUp);

                            ranges.bindingRangeBegin = requiredDistance + 1;
                            ranges.bindingRangeEnd = ranges.needleCollisionRangeEnd;
                        }
                        else
                        {
                            // Right to left mirrors this with a negative racking.
                            // bindingRangeBegin is taken from additionalKawRangeBegin, which is
                            // int.MinValue here, so CheckNeedleRaise checks only the collision
                            // range in this direction.
                            requiredDistance = rackingValue < 0 ? ycState.MoveTo + rackingValue : ycState.MoveTo;
                            sideOfBed = ycState.MaxAbsolutePosNic32 - (ycState.Swiveled ? 0 : needleCollisionRangesNic32[ycKey]);
                            ranges.needleCollisionRangeBegin = converter.Nic32PositionToNeedle(sideOfBed, RoundingType.RoundDown);

                            sideOfBed = ycState.MaxAbsolutePosNic32 + needleCollisionRangesNic32[ycKey];
                            ranges.needleCollisionRangeEnd = Math.Min(converter.Nic32PositionToNeedle(sideOfBed, RoundingType.RoundUp), requiredDistance - 1);

                            ranges.bindingRangeEnd = requiredDistance - 1;
                            ranges.bindingRangeBegin = ranges.additionalKawRangeBegin;
                        }

                        // A raise in the path. A carrier shifted by a correction value or parked
                        // outside the knit border cannot be handled by a float module; it ends the
                        // run with a message.
                        if (CheckNeedleRaise(row, ranges, out bindingPos, out needleCollisionPos))
                        {
                            // is current current yc moved by transfer into front?
                            // these cannot be removed by insertion of a float module
                            if (((ycState.LeftToRight && ycState.CorrectionValueRightDeziNic != 0) || (!ycState.LeftToRight && ycState.CorrectionValueLeftDeziNic != 0)))
                            {
                                // The limit is five times the carrier's collision width. A
                                // correction at or below it is reported as a collision caused by
                                // the correction value; larger ones fall through to the checks
                                // below.
                                var maxCorrection = needleCollisionRangesNic32[ycKey] * 5;
                                var ycTableItem = tableYc[ycKey];

                                if ((ycState.LeftToRight && ycState.CorrectionValueRightDeziNic <= maxCorrection) ||
                                    (!ycState.LeftToRight && ycState.CorrectionValueLeftDeziNic <= maxCorrection))
                                {
                                    // Messages are only added in repair mode; check mode returns
                                    // false silently.
                                    if (!checkOnly)
                                    {
                                        var rowSearchSyntax = searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                                        var range = State.GetPositionIdsAtIndex(needleCollisionPos, row.RowIndex);
                                        AddMessage(new COP_CollisionCausedByCorrectionMessage($"{ycTableItem.Track}{ycTableItem.BasePosition}", State, rowSearchSyntax, range));
                                    }
                                    return false;
                                }
                            }

                            //is moved yarn carrier inside of outside knit border?
                            if (ycState.OutsideKnitBorder)
                            {
                                // Reports a collision caused by a carrier outside the knit border,
                                // naming the carrier by track and base position and pointing at
                                // the found needle.
                                if (!checkOnly)
                                {
                                    ITableItemRefYc colYcItem = tableYc[ycKey];
                                    var rowSearchSyntax = searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                                    var range = State.GetPositionIdsAtIndex(needleCollisionPos, row.RowIndex);
                                    AddMessage(new COP_CollisionCausedByYDMessage($"{colYcItem.Track}{colYcItem.BasePosition}", State, rowSearchSyntax, range));
                                }
                                return false;
                            }

                            // In check mode any other raise in the path ends the scan here.
                            if (checkOnly)
                                return false;

                            if (stateDict[yc.YcColorKey].current.LeftToRight)
                                splitRowResult = false /* declared nowhere: SplitRow(row, yc.ColorPosRightNeedle, false, yc.YcColorKey) */;
                            else
                                splitRowResult = false /* declared nowhere: SplitRow(row, yc.ColorPosLeftNeedle, true, yc.YcColorKey) */;

                            if (!splitRowResult)
                                return false;

                            alreadyChangedRow = true;
                            rowIndex--;
                            break;
                        }
                    }

                    // check if a moving yc path overlaps another without crossing them
                    if (alreadyChangedRow)
                    {
                        // The calculator is put back to the snapshot of rowIndex, which the repair
                        // lowered, so the states match when the loop's increment resumes the scan.
                        RestoreYcState(rowIndex);
                    }
                    else
                    {
                        // Second check, on each pair of neighbours in carriage order: the later
                        // carrier parked where it started this row, and a raised needle in a range
                        // around that spot means a collision.
                        for (int index = 0; index < rowsYc.Count - 1; index++)
                        {
                            var ycLeftOrPrior = rowsYc[index];
                            var ycRightOrSubsequent = rowsYc[index + 1];
                            var stateSubsequentYc = stateDict[ycRightOrSubsequent.YcColorKey];
                            var ycKeySubsequent = ycRightOrSubsequent.YcColorKey;

                            // A carrier without a previous move has no parking position to check.
                            if (stateSubsequentYc.prev.RowMoved == null)
                                continue;

                            // Two carriers plating with the same non-empty plating key move as a
                            // pair and are not checked against each other.
                            if ((ycLeftOrPrior.UsedYcPlatingColorKey.Key == Key16.Empty.Key) ||
                                (ycRightOrSubsequent.UsedYcPlatingColorKey.Key == Key16.Empty.Key) ||
                                (ycLeftOrPrior.UsedYcPlatingColorKey.Key != ycRightOrSubsequent.UsedYcPlatingColorKey.Key))
                            {
                                // A swing carrier whose current move was recorded in an earlier
                                // row is not moving here.
                                if (ycRightOrSubsequent.IsSwing && stateSubsequentYc.current.RowMoved.RowIndex != rowIndex)
                                    continue;

                                ranges.bindingRangeBegin = int.MinValue;
                                ranges.bindingRangeEnd = int.MinValue;
                                ranges.additionalKawRangeBegin = int.MinValue;
                                ranges.additionalKawRangeEnd = int.MinValue;

                                // The range covers the start position plus and minus the width,
                                // leaving out the part behind a previously swiveled carrier. It is
                                // then trimmed so it does not overlap the carrier's own path from
                                // MoveFrom to MoveTo. Example: start at needle 50 gives range
                                // 46..54, and path 50..80 contains the end, which becomes 49, so
                                // the range is 46..49. An emptied range is skipped.
                                bool subsqMovedWasSwiveled = stateSubsequentYc.prev.Swiveled;
                                if (stateSubsequentYc.current.LeftToRight)
                                {
                                    var parkingPos = stateSubsequentYc.current.AbsoluteStartPosNic32 - (subsqMovedWasSwiveled ? 0 : needleCollisionRangesNic32[ycKeySubsequent]);
                                    var parkingPos2 = stateSubsequentYc.current.AbsoluteStartPosNic32 + needleCollisionRangesNic32[ycKeySubsequent];
                                    ranges.needleCollisionRangeBegin = converter.Nic32PositionToNeedle(parkingPos, RoundingType.RoundDown);
                                    ranges.needleCollisionRangeEnd = converter.Nic32PositionToNeedle(parkingPos2, RoundingType.RoundUp);

                                    //adjust range for case of a presserfoot reparking additionally to the moving path collision range
                                    if (ranges.needleCollisionRangeBegin >= stateSubsequentYc.current.MoveFrom && ranges.needleCollisionRangeBegin <= stateSubsequentYc.current.MoveTo)
                                    {
                                        ranges.needleCollisionRangeBegin = Math.Max(stateSubsequentYc.current.MoveTo + 1, ranges.needleCollisionRangeBegin);
                                    }
                                    if (ranges.needleCollisionRangeEnd >= stateSubsequentYc.current.MoveFrom && ranges.needleCollisionRangeEnd <= stateSubsequentYc.current.MoveTo)
                                    {
                                        ranges.needleCollisionRangeEnd = Math.Min(stateSubsequentYc.current.MoveFrom - 1, ranges.needleCollisionRangeEnd);
                                    }

                                    if (ranges.needleCollisionRangeEnd < ranges.needleCollisionRangeBegin)
                                        continue;
                                }
                                else
                                {
                                    // Right to left mirrors the trimming, with MoveTo and MoveFrom
                                    // swapped.
                                    var parkingPos = stateSubsequentYc.current.AbsoluteStartPosNic32 - needleCollisionRangesNic32[ycKeySubsequent];
                                    var parkingPos2 = stateSubsequentYc.current.AbsoluteStartPosNic32 + (subsqMovedWasSwiveled ? 0 : needleCollisionRangesNic32[ycKeySubsequent]);
                                    ranges.needleCollisionRangeBegin = converter.Nic32PositionToNeedle(parkingPos, RoundingType.RoundDown);
                                    ranges.needleCollisionRangeEnd = converter.Nic32PositionToNeedle(parkingPos2, RoundingType.RoundUp);

                                    //adjust range for case of a presserfoot reparking additionally to the moving path collision range
                                    if (ranges.needleCollisionRangeBegin >= stateSubsequentYc.current.MoveTo && ranges.needleCollisionRangeBegin <= stateSubsequentYc.current.MoveFrom)
                                    {
                                        ranges.needleCollisionRangeBegin = Math.Max(stateSubsequentYc.current.MoveFrom + 1, ranges.needleCollisionRangeBegin);
                                    }
                                    if (ranges.needleCollisionRangeEnd >= stateSubsequentYc.current.MoveTo && ranges.needleCollisionRangeEnd <= stateSubsequentYc.current.MoveFrom)
                                    {
                                        ranges.needleCollisionRangeEnd = Math.Min(stateSubsequentYc.current.MoveTo - 1, ranges.needleCollisionRangeEnd);
                                    }

                                    if (ranges.needleCollisionRangeEnd < ranges.needleCollisionRangeBegin)
                                        continue;
                                }

                                // A raise in the parking range: check mode stops here.
                                if (CheckNeedleRaise(row, ranges,
                                                                         out bindingPos, out needleCollisionPos))
                                {
                                    if (checkOnly)
                                        return false;

                                    if (stateDict[ycLeftOrPrior.YcColorKey].current.LeftToRight)
                                        splitRowResult = false /* declared nowhere: SplitRow(row, ycLeftOrPrior.ColorPosRightNeedle + 1, false, ycLeftOrPrior.YcColorKey) */;
                                    else
                                        splitRowResult = false /* declared nowhere: SplitRow(row, ycLeftOrPrior.ColorPosLeftNeedle - 1, true, ycLeftOrPrior.YcColorKey) */;

                                    if (!splitRowResult)
                                        return false;

                                    alreadyChangedRow = true;
                                    rowIndex--;
                                    break;
                                }
                            }
                        }
                    }

                    //for rows without raise actions, check if float module has to be removed
                    if (alreadyChangedRow)
                    {
                        RestoreYcState(rowIndex);
                    }
                    else
                    {
                        //lookup carrier movements up in pattern if multiple carriers are moving and no collision was found in current line, but maybe in previous ones
                        IRowData prevRow = null;
                        // Cycles present in the row above but not in this one are the cycles that
                        // end here.
                        var cyclesToSearch = new List<Key16>();
                        if (rowIndex > 0)
                        {
                            prevRow = State.GetRowByIndex(rowIndex - 1);
                            cyclesToSearch = prevRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys.Except(cycles.Keys).ToList();
                        }

                        // Ended cycles may leave a kick from an earlier row in the wrong place;
                        // EvaluateCycleEnding may replace it and rewind rowIndex.
                        if (prevRow != null && cyclesToSearch.Any())
                        {
                            alreadyChangedRow = EvaluateCycleEnding(row, prevRow, prevRowKickMetaDict, cyclesToSearch, ref rowIndex);
                        }

                        if (alreadyChangedRow)
                        {
                            RestoreYcState(rowIndex);
                        }
                        else
                        {
                            //search if a movement of a yarn carrier is affected by an aux transfer down move back
                            if (!checkOnly)
                            {
                                // Once any carrier of the row uses a plating key, the move-back
                                // helper gets Key16.Empty instead of the single carrier key for
                                // every carrier.
                                var anyPlatingYc = rowsYc.Any(x => x.UsedYcPlatingColorKey.Key != Key16.Empty.Key);
                                foreach (var yc in rowsYc)
                                {
                                    var ycKey = yc.YcColorKey;
                                    var state = stateDict[ycKey];
                                    // Only carriers that moved before and keep their direction can
                                    // be affected by an aux transfer down move back.
                                    if (state.prev.RowMoved != null && state.current.LeftToRight == state.prev.LeftToRight)
                                    {
                                        // Autarkic carriers with an aux move back collision are
                                        // left to the carrier collision check further down, which
                                        // handles that case through isAfdMoveBackCollision.
                                        if (IsAutarkicYarnCarrier(ycKey) && overrunCalculator.CheckYcCollision(ycKey, out var info, false) && info.adfMoveBackCollision)
                                            continue;

                                        // MoveBackYarnCarriers appends the rows it inserts; a
                                        // non-negative error index names a row where a carrier
                                        // could not be moved back.
                                        var rowsInsertedByMoveBackCountBefore = rowsInsertedByMoveBack.Count;
                                        var result = common.MoveBackYarnCarriers(MoveBackYcMode.processAll, rowIndex, rowIndex, true, anyPlatingYc ? Key16.Empty : ycKey, ref rowsInsertedByMoveBack, out var errorRowIndex, out var errorYcKey, overrunCalculator);
                                        if (!result && errorRowIndex >= 0)
                                        {
                                            state = stateDict[errorYcKey];
                                            if (!false /* declared nowhere: SplitRow(row, state.current.MoveFrom, state.current.LeftToRight, errorYcKey) */)
                                                return false;
                                            rowIndex--;
                                            alreadyChangedRow = true;
                                            break;
                                        }
                                        // Rows were inserted, so the scan resumes at the last
                                        // inserted row: the loop increment turns its RowIndex - 1
                                        // back into that row.
                                        if (rowsInsertedByMoveBackCountBefore < rowsInsertedByMoveBack.Count)
                                        {
                                            rowIndex = rowsInsertedByMoveBack.Last().RowIndex - 1;
                                            alreadyChangedRow = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (alreadyChangedRow)
                                RestoreYcState(rowIndex);
                            else
                            {   // proves regarding movement in combination with presser foot
                                // Third check, for carriers that did not move this row. Candidates
                                // are built in ycToCheckArr, tested for presser-foot parking and
                                // then for raises in their binding range, and the first candidate
                                // in sort order is repaired.
                                ClearYcToCheckArr();

                                // NotMovedYCs maps each carrier to the uid of the row it last
                                // moved in. Raised and warp carriers, carriers without state, and
                                // entries whose value is int.MaxValue are left out.
                                foreach (var yc in ycs.NotMovedYCs)
                                {
                                    if (stateDict.ContainsKey(yc.Key) && !stateDict[yc.Key].current.Raised && !IsWarpYarnCarrier(yc.Key) && yc.Value != int.MaxValue)
                                    {
                                        var item = new SortableYarnCarriers();
                                        item.colorId = yc.Key;
                                        item.rowUid = yc.Value;
                                        item.isKicked = false;
                                        item.needleCollisionPos = -1;
                                        item.bindingPos = -1;
                                        item.additionalDistance = 0;
                                        item.entryValid = true;
                                        item.isInsidePresserFootRange = false;
                                        // A carrier with kick data in this row sorts by the row
                                        // number of the row it stayed in; others by stop needle,
                                        // then by binding needle (0 when unknown).
                                        if (rowKickMetaDict.ContainsKey(yc.Key))
                                        {
                                            item.isKicked = true;
                                            item.orderCriterion1 = State.GetRowByUid(item.rowUid).RowNumber;
                                            item.orderCriterion2 = 0;
                                        }
                                        else
                                        {
                                            item.orderCriterion1 = stateDict[yc.Key].current.MoveTo;
                                            item.orderCriterion2 = dictBindingData.TryGetValue(yc.Key, out var data) ? data.needlePos : 0;
                                        }

                                        // Pairs already reported as unsolvable by
                                        // SplitRowAtBindingPosition are not retried.
                                        var ignoreCollision = false;
                                        foreach (var ignoreItem in ignoreList)
                                        {
                                            if (ignoreItem.Item1 == row && ignoreItem.Item2.Key == yc.Key.Key)
                                            {
                                                ignoreCollision = true;
                                                break;
                                            }
                                        }

                                        if (!ignoreCollision)
                                            AddToYcToCheckArr(item);
                                    }
                                }

                                // Presser-foot parking is checked only when rowsYc is empty (no
                                // carrier moves, or the direction is auto) and the row parks a
                                // presser foot.
                                if (!rowsYc.Any() && (parkingOfW || parkingOfE))
                                {
                                    var machData = State.FindMachineData().Attrib;
                                    var insideRange = false;
                                    foreach (var yc in ycToCheckArr)
                                    {
                                        if (yc.entryValid)
                                        {
                                            var ycState = stateDict[yc.colorId].current;
                                            // A carrier that stopped exactly on its fabric piece's
                                            // shape edge is dropped from the candidates.
                                            var shapeEdgeLeft = shapeBorderData.ShapeEdgesLeft[ycState.FabricPieceNumber];
                                            var shapeEdgeRight = shapeBorderData.ShapeEdgesRight[ycState.FabricPieceNumber];

                                            if (ycState.MoveTo == shapeEdgeLeft || ycState.MoveTo == shapeEdgeRight)
                                            {
                                                RemoveFromYcToCheckArr(yc.colorId);
                                            }
                                            else
                                            {
                                                var ycInsideRange = 0;
                                                // The track group index selects which presser-foot
                                                // ranges apply to this carrier's track.
                                                var trackIndex = shared.GetTrackGroupIndex(basePosDict[yc.colorId].Track, machData.TrackYcConfig.TrackCount);
                                                var isResult = false;

                                                if (parkingOfW)
                                                {
                                                    // The W parking range is widened by the offsets
                                                    // before and after the reference point, picked by
                                                    // swivel state and direction. Moving left to right,
                                                    // the before offset lowers the left range end and
                                                    // the after offset raises the right range begin;
                                                    // moving right to left, the offsets swap sides. This
                                                    // enlarges the span between the two, which
                                                    // AnyYcCollisionWithPresserFoot below also treats as
                                                    // the inside zone.
                                                    var x = new CombinedPresserFootRanges(overrunCalculator.WPresserFootRanges(trackIndex, ycState.FabricPieceNumber));

                                                    if (ycState.Swiveled)
                                                    {
                                                        if (ycState.LeftToRight)
                                                        {
                                                            x.Parking.LeftRangeEndNic32 -= sharedData.OffsetBeforeRefPointSwiveledNic32;
                                                            x.Parking.RightRangeBeginNic32 += sharedData.OffsetAfterRefPointSwiveledNic32;
                                                        }
                                                        else
                                                        {
                                                            x.Parking.LeftRangeEndNic32 -= sharedData.OffsetAfterRefPointSwiveledNic32;
                                                            x.Parking.RightRangeBeginNic32 += sharedData.OffsetBeforeRefPointSwiveledNic32;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (ycState.LeftToRight)
                                                        {
                                                            x.Parking.LeftRangeEndNic32 -= sharedData.OffsetBeforeRefPointNotSwiveledNic32;
                                                            x.Parking.RightRangeBeginNic32 += sharedData.OffsetAfterRefPointNotSwiveledNic32;
                                                        }
                                                        else
                                                        {
                                                            x.Parking.LeftRangeEndNic32 -= sharedData.OffsetAfterRefPointNotSwiveledNic32;
                                                            x.Parking.RightRangeBeginNic32 += sharedData.OffsetBeforeRefPointNotSwiveledNic32;
                                                        }
                                                    }

                                                    x.LeftPresserFootRangeValid = true;
                                                    x.RightPresserFootRangeValid = true;
                                                    isResult = overrunCalculator.IsParkingYcInsidePresserFootRange(x, ycState, out ycInsideRange, false);
                                                }

                                                // E ranges are only checked when W found nothing,
                                                // and they get no offsets.
                                                if (!isResult && parkingOfE)
                                                {
                                                    var y = new CombinedPresserFootRanges(overrunCalculator.EPresserFootRanges(trackIndex, ycState.FabricPieceNumber));
                                                    y.LeftPresserFootRangeValid = true;
                                                    y.RightPresserFootRangeValid = true;
                                                    isResult = overrunCalculator.IsParkingYcInsidePresserFootRange(y, ycState, out ycInsideRange, false);
                                                }

                                                // The entry keeps the reported distance; its sign
                                                // later picks the kick direction.
                                                if (isResult)
                                                {
                                                    var ycListIndex = FindYcinYcToCheckArr(yc.colorId);
                                                    if (ycListIndex >= 0)
                                                    {
                                                        ycToCheckArr[ycListIndex].additionalDistance = ycInsideRange;
                                                        ycToCheckArr[ycListIndex].isInsidePresserFootRange = true;
                                                    }
                                                    insideRange = true;
                                                }
                                            }
                                        }
                                    }

                                    // Check mode stops at the first carrier parked inside a
                                    // presser-foot range.
                                    if (checkOnly && insideRange)
                                        return false;

                                    // With no candidate left the row is done, because no carrier
                                    // moves in it and the remaining checks would find nothing.
                                    if (!AnyYcToCheck())
                                        continue;

                                    // Sorted so that the first carrier inside a range, in carriage
                                    // order with kicked carriers first, is the one moved.
                                    SortYarnCarriers(carriageDir, ref carriageLeftToRight);
                                    foreach (var yc in ycToCheckArr)
                                    {
                                        if (yc.entryValid && yc.isInsidePresserFootRange)
                                        {
                                            // A negative distance means kicking in the opposite
                                            // direction. A carrier on the shape border with a
                                            // non-negative distance cannot go further out and is
                                            // skipped. Only the first carrier needing a move is
                                            // handled: success rewinds the scan, failure ends Run.
                                            var opposite = yc.additionalDistance < 0;
                                            if (opposite || !IsYcOnShapeBorder(stateDict[yc.colorId].current))
                                            {
                                                if (MoveYcOutsidePresserFootRange(opposite, yc.colorId, false, yc.additionalDistance, row, ref rowIndex))
                                                {
                                                    alreadyChangedRow = true;
                                                    break;
                                                }
                                                return false;
                                            }
                                        }
                                    }
                                }

                                if (alreadyChangedRow)
                                {
                                    RestoreYcState(rowIndex);
                                    continue;
                                }

                                // The remaining candidates are filtered: swiveled, clamped or
                                // collection-clamp-bed carriers are dropped, and the rest keep
                                // their entry only if a raise lies in their binding range.
                                foreach (var yc in ycToCheckArr)
                                {
                                    if (yc.entryValid)
                                    {
                                        var state = stateDict[yc.colorId];

                                        if (state.current.Swiveled || state.current.InClamp || state.current.IsOverCollectionClampBed)
                                        {
                                            RemoveFromYcToCheckArr(yc.colorId);
                                        }
                                        else
                                        {
                                            var proofed = false;
                                            // With a single fabric piece, an unkicked carrier
                                            // outside the knit border is not checked.
                                            var outsideTheShapeBorder = State.MultiFabricPieceCount == 1 && state.current.OutsideKnitBorder && !yc.isKicked;
                                            if (!outsideTheShapeBorder)
                                            {
                                                // The range comes from the kick data for kicked
                                                // carriers and from the state otherwise. A true
                                                // result means nothing is to be checked (dontKick,
                                                // or row 0) and the entry is dropped.
                                                if (yc.isKicked)
                                                {
                                                    outsideTheShapeBorder = GetRangeToCheck(row, rowKickMetaDict[yc.colorId], yc.colorId, false, out ranges);
                                                }
                                                else
                                                {
                                                    outsideTheShapeBorder = GetRangeToCheck(row, yc.colorId, state, out ranges);
                                                }

                                                if (!outsideTheShapeBorder)
                                                {
                                                    // For carriers inside the presser-foot range or
                                                    // kicked by it, the binding needle itself may raise;
                                                    // a rear-bed binding needle is shifted by the
                                                    // racking.
                                                    int presserFootPos = int.MinValue;
                                                    if (yc.isInsidePresserFootRange || (yc.isKicked && rowKickMetaDict[yc.colorId].kickedByPresserFoot))
                                                    {
                                                        presserFootPos = dictBindingData[yc.colorId].needlePos;
                                                        if (dictBindingData[yc.colorId].onRearBed)
                                                            presserFootPos += rackingValue;
                                                    }

                                                    proofed = CheckNeedleRaise(row, ranges, out bindingPos, out needleCollisionPos, true, presserFootPos);
                                                    // With several pieces, a carrier outside its knit
                                                    // border counts as blocked only when the found
                                                    // needle is not in its own piece. Example: carrier
                                                    // in piece 2 and a raise at a needle within piece
                                                    // 2's edges, so the hit is dropped.
                                                    if (proofed && State.MultiFabricPieceCount > 1 && !yc.isKicked && state.current.OutsideKnitBorder)
                                                    {
                                                        // a carrier can only move inside the knit border of the fabric piece he is located at
                                                        int checkPosition;
                                                        if (bindingPos != int.MinValue)
                                                            checkPosition = bindingPos;
                                                        else
                                                            checkPosition = needleCollisionPos;

                                                        if (GetFabricPieceNumberFromPosition(row, checkPosition) == state.current.FabricPieceNumber)
                                                            proofed = false;
                                                    }

                                                    // The found needles are kept in the entry; the
                                                    // repair below reads them.
                                                    if (proofed)
                                                    {
                                                        var listIndex = FindYcinYcToCheckArr(yc.colorId);
                                                        if (listIndex >= 0)
                                                        {
                                                            ycToCheckArr[listIndex].bindingPos = bindingPos;
                                                            ycToCheckArr[listIndex].needleCollisionPos = needleCollisionPos;
                                                        }
                                                    }
                                                }
                                            }

                                            if (!proofed)
                                                RemoveFromYcToCheckArr(yc.colorId);
                                        }
                                    }
                                }

                                // After sorting, slot 0 holds the carrier to repair: the kicked
                                // one with the highest row number, or else the first in carriage
                                // order.
                                SortYarnCarriers(carriageDir, ref carriageLeftToRight);

                                // kicked yarn carriers have to be checked at first
                                if (AnyYcToCheck())
                                {
                                    // Only one carrier is repaired per pass; the rescan the repair
                                    // triggers picks up any others.
                                    var ycNotMoved = ycToCheckArr[0];

                                    if (checkOnly)
                                        return false;

                                    YcStateContainer state = stateDict[ycNotMoved.colorId];
                                    IRowData rowNotMoved = State.GetRowByUid(ycNotMoved.rowUid);
                                    IControlDataYcRw ycToMove = rowNotMoved.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable().FirstOrDefault(ycToFind => ycToFind.YcColorKey.Key == ycNotMoved.colorId.Key);
                                    // The current needle, the binding needle (racking-adjusted on
                                    // the rear bed) and whether a transfer moved the binding
                                    // needle decide where the float goes.
                                    int currentPosNeedle = converter.Nic32PositionToNeedle(state.current.AbsolutePosNic32, RoundingType.RoundCommercial);
                                    int bindingPosition = dictBindingData[ycNotMoved.colorId].needlePos;
                                    if (dictBindingData[ycNotMoved.colorId].onRearBed)
                                        bindingPosition += rackingValue;
                                    var bindingPosMovedByTransfer = dictBindingData[ycNotMoved.colorId].bindingPosMovedByTransfer;

                                    // By default the carrier is kicked outside; the cases below
                                    // may turn this into a float in place or a move back.
                                    forceMovingOutside = true;
                                    bool floatOnMoveBack = false;
                                    bool moveUpNextRowNecessary = false;
                                    if (ycNotMoved.isKicked)
                                    {
                                        kickData = new YcKickData(rowKickMetaDict[ycNotMoved.colorId]);
                                        // if the yarn carrier was moved back, it has possibly to moved up again
                                        if (ycNotMoved.bindingPos > int.MinValue)
                                        {
                                            // A carrier already kicked and now blocked in its
                                            // binding range has to be moved back up.
                                            moveUpNextRowNecessary = true;
                                        }
                                    }
                                    else
                                    {
                                        // A fresh kick remembers where the carrier was meant to
                                        // stop (the binding needle if a transfer moved it), its
                                        // direction and its swivel state, so it can be moved back
                                        // later.
                                        kickData = new YcKickData();
                                        kickData.originalPosition = bindingPosMovedByTransfer ? bindingPosition : state.current.MoveTo;
                                        kickData.originalLeftToRight = state.current.LeftToRight;
                                        kickData.wasSwiveled = state.current.Swiveled;
                                        kickData.kickedByCollision = false;
                                    }

                                    // The carrier stopped short of its binding needle in its
                                    // direction, so a one-needle float at the binding needle is
                                    // enough. Example: left to right with binding 120 and current
                                    // needle 115 gives floatFrom = floatTo = 120.
                                    if (!ycNotMoved.isKicked)
                                    {
                                        // hanging position in shape is reliable start position for restoring on move back -> color position float will be inserted at binding position and afterwards module moved down to original colour position
                                        if (state.current.LeftToRight && bindingPosition > currentPosNeedle)
                                        {
                                            forceMovingOutside = false;
                                            kickData.floatFrom = bindingPosition;
                                            kickData.floatTo = kickData.floatFrom;
                                        }
                                        else if (!state.current.LeftToRight && bindingPosition < currentPosNeedle)
                                        {
                                            forceMovingOutside = false;
                                            kickData.floatFrom = bindingPosition;
                                            kickData.floatTo = kickData.floatFrom;
                                        }
                                    }

                                    // A collision without binding hit within 3 needles of the
                                    // binding needle: instead of a kick outside, a float across
                                    // the collision range is tried, shortened by twice the default
                                    // overrun width.
                                    if (!moveUpNextRowNecessary && ycNotMoved.needleCollisionPos != int.MinValue && ycNotMoved.bindingPos == int.MinValue && Math.Abs(bindingPosition - ycNotMoved.needleCollisionPos) < 3)
                                    {
                                        //hanging position in shape is indicator for movement of binding needle caused by aux transfer
                                        //one row above restore is not possible because of collision raise at moving marker position -> new approach, try to move yarn carrier over collision position to the other side and split at binding position if moveup/insert is too late
                                        int distance = currentPosNeedle - bindingPosition;

                                        kickData.leftToRight = state.current.LeftToRight;
                                        // distanceToMove is twice the default not-swiveled
                                        // overrun, converted to needles and rounded down.
                                        var distanceToMove = converter.Nic32RangeToNeedle((int)defOvDict[ycNotMoved.colorId].NotSwiveledNic * 2, RoundingType.RoundDown);
                                        if (state.current.LeftToRight)
                                        {
                                            // Example, left to right: binding 100, MoveTo 98,
                                            // collision range end 110 and distanceToMove 4 give
                                            // floatFrom = max(100, 99) = 100 and floatTo = 111,
                                            // shortened to 107 because 11 > 4. When the span is
                                            // not longer than distanceToMove the float shrinks to
                                            // one needle.
                                            kickData.floatFrom = Math.Max(bindingPosition, state.current.MoveTo + 1);
                                            kickData.floatTo = state.current.NeedleCollisionRangeEnd + 1;
                                            if (kickData.floatTo - kickData.floatFrom > distanceToMove)
                                            {
                                                kickData.floatTo -= distanceToMove;
                                            }
                                            else
                                            {
                                                kickData.floatTo = kickData.floatFrom;
                                            }

                                            // A negative distance (carrier left of its binding
                                            // needle) skips the check in the row where it stayed.
                                            // Either way the float must be possible in every later
                                            // row up to the current one.
                                            if (distance < 0 || IsMovementPossible(rowNotMoved, ycToMove, kickData, dictBindingData, false, true, false, ycNotMoved.isInsidePresserFootRange))
                                            {
                                                //check if move up to binding position is possible in all following modules
                                                bool canMove = true;
                                                for (int i = rowNotMoved.RowIndex + 1; i <= row.RowIndex; i++)
                                                {
                                                    IRowData checkRow = State.GetRowByIndex(i);
                                                    var dictBindingDataCheckRow = (Dictionary<Key16, YcBindingMetaData>)checkRow.MetaData.GetCustomMetaData("BindingDict").Value;
                                                    if (!IsMovementPossible(checkRow, ycToMove, kickData, dictBindingDataCheckRow, false, false, false, ycNotMoved.isInsidePresserFootRange))
                                                    {
                                                        canMove = false;
                                                        break;
                                                    }
                                                }
                                                // If so, the float is applied on the move back
                                                // instead of kicking outside; otherwise only an
                                                // already kicked carrier is marked for a move up.
                                                if (canMove)
                                                {
                                                    forceMovingOutside = false;
                                                    floatOnMoveBack = true;
                                                }
                                                else
                                                {
                                                    moveUpNextRowNecessary = ycNotMoved.isKicked;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Right to left mirrors this: the float ends at the
                                            // binding needle or one needle before MoveTo and
                                            // starts one needle before the collision range,
                                            // shortened from the left by distanceToMove.
                                            kickData.floatTo = Math.Min(bindingPosition, state.current.MoveTo - 1);
                                            kickData.floatFrom = state.current.NeedleCollisionRangeBegin - 1;
                                            if (kickData.floatTo - kickData.floatFrom > distanceToMove)
                                            {
                                                kickData.floatFrom += distanceToMove;
                                            }
                                            else
                                            {
                                                kickData.floatFrom = kickData.floatTo;
                                            }

                                            if (distance > 0 || IsMovementPossible(rowNotMoved, ycToMove, kickData, dictBindingData, false, true, false, ycNotMoved.isInsidePresserFootRange))
                                            {
                                                //check if move up to binding position is possible in all following modules
                                                bool canMove = true;
                                                for (int i = rowNotMoved.RowIndex + 1; i <= row.RowIndex; i++)
                                                {
                                                    IRowData checkRow = State.GetRowByIndex(i);
                                                    var dictBindingDataCheckRow = (Dictionary<Key16, YcBindingMetaData>)checkRow.MetaData.GetCustomMetaData("BindingDict").Value;
                                                    if (!IsMovementPossible(checkRow, ycToMove, kickData, dictBindingDataCheckRow, false, false, false, ycNotMoved.isInsidePresserFootRange))
                                                    {
                                                        canMove = false;
                                                        break;
                                                    }
                                                }
                                                if (canMove)
                                                {
                                                    forceMovingOutside = false;
                                                    floatOnMoveBack = true;
                                                }
                                                else
                                                {
                                                    moveUpNextRowNecessary = ycNotMoved.isKicked;
                                                }
                                            }
                                        }
                                    }

                                    // Move up: the stored kick is reloaded, and
                                    // MoveBackToOriginalPosition below rewrites its float range
                                    // and direction.
                                    if (moveUpNextRowNecessary)
                                    {
                                        // if the yarn carrier was already moved back earlier it is possible that an unnecessary move back was executed and therefore no kick action happened
                                        // this causes a move up of the moved back yarn carrier too
                                        kickData = new YcKickData(rowKickMetaDict[ycNotMoved.colorId]);
                                        var posPref = converter.Nic32PositionToNeedle(state.current.AbsolutePosNic32, RoundingType.RoundCommercial);
                                        // Tests whether the original position lies ahead of the
                                        // current needle in the carriage direction, and then
                                        // compares it with carriers on the same track moving in
                                        // this row.
                                        if ((kickData.originalPosition > posPref) == carriageLeftToRight)
                                        {
                                            foreach (var yc in rowsYc.Where(yc => tableYc[yc.YcColorKey].Track == tableYc[ycNotMoved.colorId].Track))
                                            {
                                                if (carriageLeftToRight && kickData.originalPosition < yc.ColorPosLeftNeedle)
                                                {
                                                    if (!false /* declared nowhere: SplitRow(row, yc.ColorPosLeftNeedle - 1, false, ycNotMoved.colorId) */)
                                                        return false;
                                                    alreadyChangedRow = true;
                                                    rowIndex--;
                                                    break;
                                                }
                                                else if (!carriageLeftToRight && kickData.originalPosition > yc.ColorPosLeftNeedle)
                                                {
                                                    if (!false /* declared nowhere: SplitRow(row, yc.ColorPosRightNeedle + 1, true, ycNotMoved.colorId) */)
                                                        return false;
                                                    alreadyChangedRow = true;
                                                    rowIndex--;
                                                    break;
                                                }
                                            }
                                        }

                                        //move back
                                        if (!alreadyChangedRow)
                                            forceMovingOutside = !MoveBackToOriginalPosition(kickData, state.current, row, ycNotMoved.colorId);
                                    }
                                    else if (forceMovingOutside)
                                    {
                                        // Outside kick: a one-needle float at the binding needle,
                                        // travelling against the carrier's current direction.
                                        kickData.leftToRight = !state.current.LeftToRight;
                                        kickData.floatFrom = bindingPosition;
                                        kickData.floatTo = kickData.floatFrom;
                                    }
                                    else
                                    {
                                        // A float in place keeps the carrier's direction.
                                        kickData.leftToRight = state.current.LeftToRight;
                                    }

                                    if (alreadyChangedRow)
                                    {
                                        RestoreYcState(rowIndex);
                                        continue;
                                    }

                                    // The move is applied directly when the float was already
                                    // validated or IsMovementPossible accepts it in this row;
                                    // otherwise the row is split at the binding position.
                                    if (floatOnMoveBack || IsMovementPossible(row, ycToMove, kickData, dictBindingData, moveUpNextRowNecessary, false, false, ycNotMoved.isInsidePresserFootRange))
                                    {
                                        //move directly
                                        bool moveOutside = forceMovingOutside;
                                        // Before inserting a new row, a float module in the row
                                        // where the carrier stayed is tried. The float is shifted
                                        // by the racking difference of the two rows; example:
                                        // current racking 3 and stay-row racking 1 give 2, so both
                                        // float ends move 2 needles left. A float ending exactly
                                        // at the move end is extended by one needle.
                                        if (!floatOnMoveBack && !forceMovingOutside)
                                        {
                                            // check if inserting a float module at binding position instead of a wide move is possible (marker movement collision case)
                                            RestoreYcState(rowNotMoved.RowIndex);
                                            YcStateContainer stateHlp = stateDict[ycNotMoved.colorId];
                                            var rackingVal = rowNotMoved.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
                                            int hlpRackingVal = rackingValue - rackingVal;
                                            YcKickData kickDataHlp = new YcKickData(kickData);
                                            kickDataHlp.floatFrom -= hlpRackingVal;
                                            kickDataHlp.floatTo -= hlpRackingVal;
                                            if (stateHlp.current.LeftToRight)
                                            {
                                                if (kickDataHlp.floatTo == stateHlp.current.MoveTo)
                                                {
                                                    kickDataHlp.floatTo++;
                                                }
                                            }
                                            else
                                            {
                                                if (kickDataHlp.floatFrom == stateHlp.current.MoveFrom)
                                                {
                                                    kickDataHlp.floatFrom--;
                                                }
                                            }

                                            // The shifted float has to be possible as an extension
                                            // of the move in every row from the stay row to the
                                            // current row; one failure forces the outside move.
                                            for (int index = rowNotMoved.RowIndex; index <= row.RowIndex; index++)
                                            {
                                                IRowData row2 = State.GetRowByIndex(index);
                                                var dictBindingData2 = (Dictionary<Key16, YcBindingMetaData>)row2.MetaData.GetCustomMetaData("BindingDict").Value;
                                                if (!IsMovementPossible(row2, ycToMove, kickDataHlp, dictBindingData2, moveUpNextRowNecessary, true, false, ycNotMoved.isInsidePresserFootRange))
                                                {
                                                    moveOutside = true;
                                                    break;
                                                }
                                            }

                                            if (!moveOutside)
                                            {
                                                kickData = kickDataHlp;
                                                moveUpNextRowNecessary = false;
                                            }
                                        }

                                        // Outside move: state back at the current row, then a new
                                        // row with the moving carrier; the scan resumes at the
                                        // inserted row.
                                        if (moveOutside)
                                        {
                                            RestoreYcState(row.RowIndex);
                                            var newRow = InsertRowAndMoveYc(row, ycToMove, kickData, moveUpNextRowNecessary, false, false);
                                            if (newRow != null)
                                                rowIndex = newRow.RowIndex - 1;
                                            else
                                                rowIndex = row.RowIndex - 1;
                                        }
                                        else
                                        {
                                            // Float in the stay row. A move up restores the swing
                                            // flag and ends the kick there; otherwise the kick is
                                            // recorded from that row down, merged with an existing
                                            // kick's float. Example: existing 100..105 and new
                                            // 103..110 give 100..110.
                                            RestoreYcState(rowNotMoved.RowIndex);
                                            InsertKnittingElement(rowNotMoved, ycNotMoved.colorId, kickData);

                                            if (moveUpNextRowNecessary)
                                            {
                                                IControlDataYcsRw ycsNotMoved = rowNotMoved.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                                                ycsNotMoved.FirstOrDefault(ycToFind => ycToFind.YcColorKey.Key == ycNotMoved.colorId.Key).IsSwing = kickData.wasSwiveled;
                                                rowNotMoved.Set(ControlDataKind.Ycs, ycsNotMoved);
                                                RemoveFromKickedMetaData(rowNotMoved.RowIndex, ycNotMoved.colorId);
                                            }
                                            else
                                            {
                                                if (ycNotMoved.isKicked)
                                                {
                                                    kickData.floatFrom = Math.Min(rowKickMetaDict[ycNotMoved.colorId].floatFrom, kickData.floatFrom);
                                                    kickData.floatTo = Math.Max(rowKickMetaDict[ycNotMoved.colorId].floatTo, kickData.floatTo);
                                                }
                                                InsertToKickedMetaData(rowNotMoved.RowIndex, ycNotMoved.colorId, kickData);
                                            }

                                            rowIndex = rowNotMoved.RowIndex - 1;
                                        }
                                    }
                                    else
                                    {
                                        //insert row at binding position in this and all following rows
                                        RestoreYcState(rowNotMoved.RowIndex);
                                        // Before splitting, an existing kick is replaced in this
                                        // row's dictionary by a copy marked as not caused by a
                                        // collision.
                                        if (ycNotMoved.isKicked)
                                        {
                                            kickData = new YcKickData(rowKickMetaDict[ycNotMoved.colorId]);
                                            kickData.kickedByCollision = false;
                                            rowKickMetaDict[ycNotMoved.colorId] = kickData;
                                        }
                                        if (!SplitRowAtBindingPosition(row, ycNotMoved.colorId))
                                            return false;
                                    }

                                    if (forceMovingOutside)
                                    {
                                        rowIndex -= 1;
                                    }
                                    else
                                    {
                                        rowIndex = rowNotMoved.RowIndex - 1;
                                    }
                                    alreadyChangedRow = true;
                                }

                                if (alreadyChangedRow)
                                {
                                    RestoreYcState(rowIndex);
                                }
                                else
                                {
                                    //search collision of aux moving yarn carrier with standard moving carrier
                                    YarnCarrierCollisionInfo collisionInfo = default;
                                    // Defaults so the fields read below are defined when no
                                    // presser-foot conflict sets them.
                                    collisionInfo.additionalDistance = 0;
                                    collisionInfo.blockingYc.Key = 0;
                                    collisionInfo.movedYc.Key = 0;
                                    collisionInfo.passing = false;
                                    collisionInfo.adfMoveBackCollision = false;
                                    // Fourth check, for each moving carrier: first presser-foot
                                    // conflicts with every carrier, nearest first, then ordinary
                                    // carrier collisions from the calculator; the first one found
                                    // is repaired.
                                    foreach (var yc in rowsYc)
                                    {
                                        var collision = false;
                                        var ycKey = yc.YcColorKey;
                                        var movedYcState = stateDict[ycKey];
                                        // Float ends of the moving carrier in Nic32, used to sort
                                        // the other carriers by distance.
                                        var leftFloat = converter.NeedlePositionToNic32(yc.ColorPosLeftNeedle);
                                        var rightFloat = converter.NeedlePositionToNic32(yc.ColorPosRightNeedle);

                                        //convention of lowest parking pos for pervious aux moving yarn carrier to avoid adf detection
                                        ClearYcToCheckArr();

                                        // Every carrier with a state enters the scratch list,
                                        // keyed by the smaller distance of its position to either
                                        // float end; only the first 32 fit.
                                        foreach (var iterateYcKey in stateDict.Keys)
                                        {
                                            SortableYarnCarriers sy;
                                            sy.colorId = iterateYcKey;
                                            sy.rowUid = 0;
                                            sy.needleCollisionPos = int.MinValue;
                                            sy.bindingPos = int.MinValue;
                                            sy.additionalDistance = 0;
                                            sy.entryValid = true;
                                            sy.isInsidePresserFootRange = false;
                                            var ycState = stateDict[iterateYcKey].current;
                                            sy.orderCriterion1 = (int)Math.Min(Math.Abs(leftFloat - ycState.AbsolutePosNic32), Math.Abs(rightFloat - ycState.AbsolutePosNic32));
                                            sy.orderCriterion2 = 0;
                                            sy.isKicked = false;
                                            AddToYcToCheckArr(sy);
                                        }

                                        // Deferred query over the scratch list; it is enumerated
                                        // in the presser-foot loop below.
                                        var selection = from x in ycToCheckArr where x.entryValid select x;
                                        var ycToCheckArrOrdered = selection.OrderBy(y => y.orderCriterion1);

                                        // check for collisions with presser foot --> reorder movement if collision is detected
                                        if (parkingOfW || parkingOfE)
                                        {
                                            foreach (var sy in ycToCheckArrOrdered)
                                            {
                                                var collidedYcStateCurrent = stateDict[sy.colorId].current;

                                                // The moved carrier checked against itself uses its
                                                // previous state. It is ignored unless it reversed
                                                // direction, and also when it is autarkic and was
                                                // swiveled.
                                                if (ycKey.Key == sy.colorId.Key)
                                                {
                                                    collidedYcStateCurrent = stateDict[sy.colorId].prev;

                                                    // ignore collided yc if it has the same direction as the moved yc
                                                    if (movedYcState.current.LeftToRight == movedYcState.prev.LeftToRight)
                                                        continue;

                                                    // ignore collided yc if it is an autarkic yc and swiveled
                                                    if (IsAutarkicYarnCarrier(sy.colorId) && collidedYcStateCurrent.Swiveled)
                                                        continue;
                                                }
                                                else if (movedYcState.current.RowMoved == collidedYcStateCurrent.RowMoved)
                                                {
                                                    // parking in the same row: ignore collided yc if its direction did not change
                                                    if (stateDict[sy.colorId].current.LeftToRight == stateDict[sy.colorId].prev.LeftToRight)
                                                        continue;

                                                    // Another carrier that moved in the same row is
                                                    // compared by its previous state, and only if it
                                                    // reversed direction.
                                                    collidedYcStateCurrent = stateDict[sy.colorId].prev;

                                                    // ignore collided yc if it is an autarkic yc and swiveled
                                                    if (IsAutarkicYarnCarrier(sy.colorId) && collidedYcStateCurrent.Swiveled)
                                                        continue;
                                                }

                                                collision = overrunCalculator.IsYcInsidePresserFootRange(ycKey, sy.colorId, out var addDistPresserFoot);
                                                if (collision)
                                                {
                                                    collisionInfo.movedYc.Key = ycKey.Key;
                                                    collisionInfo.blockingYc.Key = sy.colorId.Key;
                                                    collisionInfo.additionalDistance = addDistPresserFoot;
                                                    collisionInfo.passing = false;
                                                    collisionInfo.adfMoveBackCollision = false;

                                                    // The scan stops at a conflict with non-positive
                                                    // distance or with a carrier not on its shape
                                                    // border; otherwise it keeps looking further out.
                                                    if (collisionInfo.additionalDistance <= 0 || !IsYcOnShapeBorder(collidedYcStateCurrent))
                                                        break;
                                                }
                                            }
                                        }

                                        // The ordinary collision check runs only when no
                                        // presser-foot conflict was found.
                                        var collisionFound = false;
                                        if (!collision)
                                        {
                                            collisionFound = overrunCalculator.CheckYcCollision(ycKey, out collisionInfo, false);
                                            isAfdMoveBackCollision = collisionInfo.adfMoveBackCollision;
                                        }

                                        // process collision or presser foot collision
                                        if (collisionFound || collision)
                                        {
                                            Key16 ycKeyCollided = collisionInfo.blockingYc;
                                            // True when the moved carrier collides with itself;
                                            // the blocking carrier's previous state is then used.
                                            bool movedYcDetectedAsCollLeftToRight = collisionInfo.movedYc.Key == collisionInfo.blockingYc.Key;
                                            // sometimes a presser foot collision is determined with 2 moving pathes affected
                                            // 1st in backward movement and 2nd in forward movement of the collided yarn carrier
                                            // differences of mentioned moving paths:
                                            // - LeftToRight flag
                                            // - MoveFrom/MoveTo
                                            // --> when detecting a presser foot collision - check if the detected collided yarn carrier is still moved in this row
                                            //     if not, use the state of the preceding row
                                            if (collision && stateDict[ycKeyCollided].current.RowMoved.RowIndex == stateDict[ycKey].current.RowMoved.RowIndex)
                                                movedYcDetectedAsCollLeftToRight = true;

                                            // State of the blocking carrier that the repair below
                                            // works on.
                                            YarnCarrierState yarnCarrierState = movedYcDetectedAsCollLeftToRight ? stateDict[ycKeyCollided].prev : stateDict[ycKeyCollided].current;

                                            if (checkOnly)
                                                return false;

                                            // A passing collision cannot be solved by kicking
                                            // unless it is a parking collision. That is an aux
                                            // move back, or both carriers outside the knit border
                                            // with the moved carrier's YDLeftDeziNic at 1600.
                                            if (collisionInfo.passing)
                                            {
                                                var stateBlock = stateDict[collisionInfo.blockingYc];
                                                var isParkingCollision = false;
                                                if (collisionInfo.adfMoveBackCollision)
                                                {
                                                    isParkingCollision = true;
                                                }
                                                else if (stateDict[collisionInfo.movedYc].current.YDLeftDeziNic == 1600 && stateDict[collisionInfo.movedYc].current.OutsideKnitBorder && stateBlock.current.OutsideKnitBorder)
                                                {
                                                    isParkingCollision = true;
                                                }

                                                if (!isParkingCollision)
                                                {
                                                    var ycToMoveTableItem = tableYc[collisionInfo.movedYc];
                                                    var blockingYcTableItem = tableYc[collisionInfo.blockingYc];
                                                    int needlePosition = overrunCalculator.Converter.Nic32PositionToNeedle(stateBlock.current.AbsolutePosNic32, RoundingType.RoundCommercial);
                                                    Position<uint> positionIds = State.GetPositionIdsAtIndex(needlePosition, row.RowIndex);
                                                    var rowSearchSyntax = searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                                                    AddMessage(new COP_NotSolvableCollisionMessage($"{ycToMoveTableItem.Track}{ycToMoveTableItem.BasePosition}",
                                                        $"{blockingYcTableItem.Track}{blockingYcTableItem.BasePosition}", State, rowSearchSyntax, positionIds));
                                                    return false;
                                                }
                                            }

                                            // A blocking carrier with the SEN flag is unsolvable
                                            // when the clamp is used and not disabled after
                                            // knit-in, or when YD optimisation is off.
                                            if (stateDict[ycKeyCollided].current.SEN_Flag)
                                            {
                                                // Not known yet, what exact condition are needed to set SEN=1 in such a case.
                                                // At the moment only option is used to verify yarn carriers of type parking collision, what is get by SEN expert engine.
                                                if ((Configuration.UseClamp && !Configuration.IsClampingDisableAfterKnitIn) || !Configuration.DoOptimizeYd)
                                                {
                                                    var ycToMoveTableItem = tableYc[collisionInfo.movedYc];
                                                    var blockingYcTableItem = tableYc[collisionInfo.blockingYc];
                                                    var positionIds = State.GetPositionIdsAtIndex(stateDict[ycKey].current.MoveTo, row.RowIndex);
                                                    var rowSearchSyntax = searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                                                    AddMessage(new COP_NotSolvableCollisionMessage($"{ycToMoveTableItem.Track}{ycToMoveTableItem.BasePosition}",
                                                        $"{blockingYcTableItem.Track}{blockingYcTableItem.BasePosition}", State, rowSearchSyntax, positionIds));
                                                    return false;
                                                }
                                            }

                                            if (collisionFound && yarnCarrierState.RowMoved.RowIndex == rowIndex)
                                            {
                                                if (isAfdMoveBackCollision)
                                                {
                                                    if (stateDict[ycKeyCollided].current.LeftToRight)
                                                        splitRowResult = false /* declared nowhere: SplitRow(row, yc.ColorPosLeftNeedle - 1, false, ycKeyCollided) */;
                                                    else
                                                        splitRowResult = false /* declared nowhere: SplitRow(row, yc.ColorPosRightNeedle + 1, true, ycKeyCollided) */;
                                                }
                                                else
                                                {
                                                    if (stateDict[ycKeyCollided].current.LeftToRight)
                                                        splitRowResult = false /* declared nowhere: SplitRow(row, yc.ColorPosRightNeedle, false, ycKeyCollided) */;
                                                    else
                                                        splitRowResult = false /* declared nowhere: SplitRow(row, yc.ColorPosLeftNeedle, true, ycKeyCollided) */;
                                                }

                                                if (!splitRowResult)
                                                    return false;

                                                alreadyChangedRow = true;
                                                rowIndex--;
                                                break;
                                            }

                                            // Direction of the kick. For the presser foot, a
                                            // negative distance means opposite. Otherwise carriers
                                            // moving in opposite directions force the blocking
                                            // carrier outside, inverted for an aux move back
                                            // collision. In the same direction the carrier earlier
                                            // on the track (lower index left to right, higher
                                            // right to left) is not forced; otherwise it is forced
                                            // only when the moved carrier is ahead of it.
                                            if (collision)
                                                forceMovingOutside = collisionInfo.additionalDistance < 0;
                                            else
                                            {
                                                forceMovingOutside = !(movedYcState.current.LeftToRight == yarnCarrierState.LeftToRight);
                                                if (collisionInfo.adfMoveBackCollision)
                                                {
                                                    forceMovingOutside = movedYcState.current.LeftToRight == yarnCarrierState.LeftToRight;
                                                }
                                                else if (movedYcState.current.LeftToRight == yarnCarrierState.LeftToRight)
                                                {
                                                    var trackAssignmentCollided = basePosDict[ycKeyCollided];
                                                    var trackAssignmentMoved = basePosDict[ycKey];
                                                    if (movedYcState.current.LeftToRight)
                                                    {
                                                        if (trackAssignmentMoved.IndexOnTrack < trackAssignmentCollided.IndexOnTrack)
                                                        {
                                                            forceMovingOutside = false;
                                                        }
                                                        else
                                                        {
                                                            forceMovingOutside = movedYcState.current.AbsolutePosNic32 > yarnCarrierState.AbsolutePosNic32;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (trackAssignmentMoved.IndexOnTrack > trackAssignmentCollided.IndexOnTrack)
                                                        {
                                                            forceMovingOutside = false;
                                                        }
                                                        else
                                                        {
                                                            forceMovingOutside = movedYcState.current.AbsolutePosNic32 < yarnCarrierState.AbsolutePosNic32;
                                                        }
                                                    }
                                                }
                                            }

                                            // Infinite loop guard: the blocking carrier was kicked
                                            // in the row just above, or moved back there, and
                                            // would now be forced outside again.
                                            bool isLoopWarning = false;
                                            if (rowKickMetaDict.TryGetValue(ycKeyCollided, out var kickDataCollided))
                                            {
                                                if (State.GetRowByUid(kickDataCollided.rowUidKicked).RowIndex == rowIndex - 1 && forceMovingOutside)
                                                    isLoopWarning = true;
                                            }
                                            else if (rowIndex > 0)
                                            {
                                                var rowBefore = State.GetRowByIndex(rowIndex - 1);
                                                if (movedBackYc.TryGetValue(rowBefore.RowId, out var ycKeyMovedBack) && ycKeyCollided.Key == ycKeyMovedBack.Key && forceMovingOutside)
                                                    isLoopWarning = true;
                                            }

                                            if (isLoopWarning)
                                            {
                                                var rowSearchSyntaxInfLoop = searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                                                Position<uint> positionIdsInfLoop = State.GetPositionIdsAtIndex(movedYcState.current.MoveTo, row.RowIndex);
                                                AddMessage(new COP_InfiniteLoopDetectedMessage(row.RowNumber, State, rowSearchSyntaxInfLoop, positionIdsInfLoop));
                                                return false;
                                            }

                                            // A carrier on its shape border cannot be pushed
                                            // further in its direction, so it is only handled when
                                            // forced outside. A failed move ends Run; success
                                            // rewinds the scan.
                                            if (forceMovingOutside || !IsYcOnShapeBorder(yarnCarrierState))
                                            {
                                                if (collision)
                                                {
                                                    if (MoveYcOutsidePresserFootRange(forceMovingOutside, ycKeyCollided, movedYcDetectedAsCollLeftToRight, collisionInfo.additionalDistance, row, ref rowIndex))
                                                    {
                                                        alreadyChangedRow = true;
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    if (MoveYc(forceMovingOutside, ycKeyCollided, ycKey, yarnCarrierState, collisionInfo.additionalDistance, row, ref rowIndex))
                                                    {
                                                        alreadyChangedRow = true;
                                                        break;
                                                    }
                                                }
                                                return false;
                                            }
                                        }
                                    }

                                    if (alreadyChangedRow)
                                        RestoreYcState(rowIndex);
                                }
                            }
                        }
                    }
                }
            }

            // Check mode: no conflict found.
            if (checkOnly)
                return true;

            // Repairs can leave the replay short of the last row; the remaining rows are replayed
            // so the calculator has seen the whole pattern.
            if (overrunCalculator.LastProcessedRowIndex < State.NrOfRows - 1)
                overrunCalculator.Start(overrunCalculator.LastProcessedRowIndex + 1, State.NrOfRows - 1);

            overrunCalculator.ReleaseMemory();

            // Autarkic movements and plating checks cover all rows collected in rowsInserted and
            // rowsInsertedByMoveBack.
            var rows = rowsInserted.Union(rowsInsertedByMoveBack).ToList();
            if (rows.Any())
                common.InsertAutarkicMovements(rows, overrunCalculator);

            common.CheckPlatingColors(rowsInserted.Union(rowsInsertedByMoveBack));

            // The final presser-foot scan runs unless the first carrier in stateDict is autarkic;
            // a finding there fails the run.
            var ycKeyHlp = stateDict.Keys.First();
            if (!IsAutarkicYarnCarrier(ycKeyHlp) && AnyYcCollisionWithPresserFoot())
                return false;

            if (overlappingPresserFootRangesSearchSyntax.Any())
            {
                COP_OverlappingPresserFootRangesMessage msg = new COP_OverlappingPresserFootRangesMessage(State, overlappingPresserFootRangesSearchSyntax, overlappingPresserFootRanges);
                AddMessage(msg);
            }

            // Both post-passes walk the whole pattern again.
            SetESCI50();
            CheckCycles();
            return true;

        }

        /// <summary>
        /// True when the carrier stopped exactly on the shape edge in its direction: the right edge
        /// moving left to right, the left edge otherwise. Edges come from the row it moved in;
        /// without shape metadata the whole bed, 0 to NrOfNeedles - 1, is used. Example: edges
        /// 10..90, moving right, MoveTo 90 gives true and MoveTo 89 false.
        /// </summary>
        private bool IsYcOnShapeBorder(YarnCarrierState collidingYc)
        {
            var customMetaDataItemShapeBorder = collidingYc.RowMoved.MetaData.GetCustomMetaData("ShapeBorderMetaData");
            int leftEdge, rightEdge;
            if (customMetaDataItemShapeBorder != null)
            {
                var borderHlp = (ShapeBorderMetaData)customMetaDataItemShapeBorder.Value;
                leftEdge = borderHlp.ShapeEdgesLeft[collidingYc.FabricPieceNumber];
                rightEdge = borderHlp.ShapeEdgesRight[collidingYc.FabricPieceNumber];
            }
            else
            {
                leftEdge = 0;
                rightEdge = State.NrOfNeedles - 1;
            }

            if (collidingYc.LeftToRight && collidingYc.MoveTo == rightEdge)
                return true;
            if (!collidingYc.LeftToRight && collidingYc.MoveTo == leftEdge)
                return true;

            return false;
        }

        /// <summary>
        /// Repairs a carrier collision by moving the blocking carrier (colorIdColl) out of the
        /// moved carrier's way. Without moveOppositeDirection, its last move is extended step by
        /// step in the row it moved in until the calculator reports no collision, and a float is
        /// inserted there if its route is free. Otherwise, or when the route is blocked, a new row
        /// moves it from its hanging needle, or the row is split at the binding needle. Sets
        /// currentRowIndex one before the row to rescan; false means unsolvable.
        /// </summary>
        private bool MoveYc(bool moveOppositeDirection, Key16 colorIdColl, Key16 colorIdMoved, YarnCarrierState collidingYc, int additionalDistance, IRowData row, ref int currentRowIndex)
        {
            YcKickData kickDataBefore;
            YcKickData kickData;
            var kickedBefore = false;
            // Corrections are cleared on the state object passed in, so the extension below is
            // computed without them.
            collidingYc.CorrectionValueLeftDeziNic = 0;
            collidingYc.CorrectionValueRightDeziNic = 0;

            var rowKickMetaDict = (Dictionary<Key16, YcKickData>)row.MetaData.GetCustomMetaData("YcKickDataDict").Value;
            var rowBindingMetaDict = (Dictionary<Key16, YcBindingMetaData>)row.MetaData.GetCustomMetaData("BindingDict").Value;
            sbyte rackingValue = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
            // Hanging needle: the binding needle in this row, shifted by the racking when it is on
            // the rear bed.
            var hangingYarnCarrierNeedle = rowBindingMetaDict[colorIdColl].needlePos;
            if (rowBindingMetaDict[colorIdColl].onRearBed)
                hangingYarnCarrierNeedle += rackingValue;

            bool canMoveDirectly = false;
            IControlDataYcRw ycToMove;
            if (!moveOppositeDirection)
            {
                var rowKickMetaDictCol = (Dictionary<Key16, YcKickData>)collidingYc.RowMoved.MetaData.GetCustomMetaData("YcKickDataDict").Value;
                var rowBindingMetaDictCol = (Dictionary<Key16, YcBindingMetaData>)collidingYc.RowMoved.MetaData.GetCustomMetaData("BindingDict").Value;
                // No kick yet in the row it moved in, so an empty float starts just past its stop
                // needle. Example: moving right with MoveTo 80 gives floatFrom 81 and floatTo 80,
                // which the loop grows.
                if (!rowKickMetaDictCol.TryGetValue(colorIdColl, out kickDataBefore))
                {
                    kickData = new YcKickData
                    {
                        leftToRight = collidingYc.LeftToRight,
                        wasSwiveled = collidingYc.Swiveled,
                        originalLeftToRight = collidingYc.LeftToRight,
                        originalPosition = collidingYc.MoveTo,
                        rowUidKicked = collidingYc.RowMoved.RowId,
                        kickedByPresserFoot = false,
                        kickedByCollision = true,
                        currentCycles = collidingYc.RowMoved.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles)
                    };
                    if (kickData.leftToRight)
                    {
                        kickData.floatFrom = collidingYc.MoveTo + 1;
                        kickData.floatTo = collidingYc.MoveTo;
                    }
                    else
                    {
                        kickData.floatTo = collidingYc.MoveTo - 1;
                        kickData.floatFrom = collidingYc.MoveTo;
                    }
                }
                else
                {
                    // Already kicked, so the new kick continues from that kick's float.
                    kickedBefore = true;
                    kickData = new YcKickData(kickDataBefore);
                }

                var rowModBefore = collidingYc.RowMoved;
                var shapeBorderItem = (ShapeBorderMetaData)rowModBefore.MetaData.GetCustomMetaData("ShapeBorderMetaData").Value;
                var shapeEdgeLeft = shapeBorderItem.ShapeEdgesLeft[collidingYc.FabricPieceNumber];
                var shapeEdgeRight = shapeBorderItem.ShapeEdgesRight[collidingYc.FabricPieceNumber];

                var finalMoveToCorrect = false;
                // The shape borders of the row it moved in apply during the loop; those of the
                // current row are restored after it.
                overrunCalculator.RestoreNativeShapeBordersFromMetaData(rowModBefore);
                // Each pass grows the float by additionalDistance, clamped to the shape edge,
                // moves the stop needle there and rechecks. Example: MoveTo 80, distance 5 and
                // edge 90 give floatTo 85; if the check still asks for 3 more, 88. The loop ends
                // when the collision is gone, turns passing, or the edge is reached.
                while (true)
                {
                    if (kickData.leftToRight)
                    {
                        kickData.floatTo = Math.Min(kickData.floatTo + additionalDistance, shapeEdgeRight);
                        collidingYc.MoveTo = kickData.floatTo;
                        finalMoveToCorrect = kickData.floatTo == shapeEdgeRight;
                    }
                    else
                    {
                        kickData.floatFrom = Math.Max(shapeEdgeLeft, kickData.floatFrom - additionalDistance);
                        collidingYc.MoveTo = kickData.floatFrom;
                        finalMoveToCorrect = kickData.floatFrom == shapeEdgeLeft;
                    }

                    //Swiveling should never be restored, because of possible failures in subsequent collision checks.
                    collidingYc.Swiveled = false;

                    //check if ok
                    overrunCalculator.CalculateVirtualPosition(colorIdColl);
                    if (overrunCalculator.CheckYcCollision(colorIdMoved, out var result, false))
                    {
                        if (result.passing)
                            break;

                        // The next step uses the distance the calculator still asks for.
                        additionalDistance = result.additionalDistance;
                        // At the edge: with YD optimisation the loop gives up quietly and goes on
                        // below; otherwise the collision is reported as unsolvable by YD.
                        if (IsYcOnShapeBorder(collidingYc))
                        {
                            if (Configuration.DoOptimizeYd)
                            {
                                break;
                            }
                            ITableItemRefYc movingYc = tableYc[result.movedYc];
                            ITableItemRefYc collidingYcTableItem = tableYc[result.blockingYc];
                            Position<uint> ids = State.GetPositionIdsAtIndex(stateDict[colorIdMoved].current.MoveTo, row.RowIndex);
                            string rowSearchSyntax = searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                            AddMessage(new COP_NotSolvableCollisionByYDMessage($"{movingYc.Track}{movingYc.BasePosition}",
                                                        $"{collidingYcTableItem.Track}{collidingYcTableItem.BasePosition}",
                                                        State, rowSearchSyntax, ids));
                            return false;
                        }
                    }
                    else
                    {
                        canMoveDirectly = true;
                        break;
                    }
                }
                overrunCalculator.RestoreNativeShapeBordersFromMetaData(row);

                // ok --> check if must move up next row and a route is free
                var movingOk = true;
                // The route check runs only when a range applies and the carrier is not swiveled:
                // a raise in any row from the one it moved in up to the current row blocks the
                // float.
                var movedBlockedYc = stateDict[colorIdColl].current;
                if (!GetRangeToCheck(collidingYc, row, kickData, colorIdColl, true, out var ranges) && !movedBlockedYc.Swiveled)
                {
                    for (int checkRowdIndex = collidingYc.RowMoved.RowIndex; checkRowdIndex <= row.RowIndex; checkRowdIndex++)
                    {
                        var checkRow = State.GetRowByIndex(checkRowdIndex);
                        if (CheckNeedleRaise(checkRow, ranges, out int bindingPos, out int needleCollisionPos))
                        {
                            movingOk = false;
                            break;
                        }
                    }
                }

                if (movingOk)
                {
                    // Route free: float into the row it moved in, record the kick from there down,
                    // and rescan from that row.
                    InsertKnittingElement(rowModBefore, colorIdColl, kickData);

                    //restore swivel state
                    if (finalMoveToCorrect && movedBlockedYc.Swiveled)
                    {
                        // A float reaching the shape edge ends the swing of a swiveled carrier in
                        // that row.
                        var ycs = rowModBefore.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                        ycs.FirstOrDefault(ycHlp => ycHlp.YcColorKey.Key == colorIdColl.Key).IsSwing = false;
                        kickData.wasSwiveled = false;
                        rowModBefore.Set(ControlDataKind.Ycs, ycs);
                    }

                    InsertToKickedMetaData(rowModBefore.RowIndex, colorIdColl, kickData);
                    currentRowIndex = collidingYc.RowMoved.RowIndex - 1;
                    return true;
                }
                if (kickedBefore)
                {
                    var customMetaData = collidingYc.RowMoved.MetaData.GetCustomMetaData("IsInsertedByCollisionPrevention");
                    // If the moved carrier does not appear between the kick row and here, and the
                    // kick row was not inserted by this class, the old float is removed and the
                    // color position shortened back. Otherwise the new kick continues from the old
                    // float's end.
                    var isRowInserted = customMetaData != null ? (bool)customMetaData.Value : false;
                    //prev row was not inserted by collision prevention
                    if ((common.FindYarnCarrier(currentRowIndex - 1, colorIdMoved, out IRowData prevRow) == null || prevRow.RowIndex < collidingYc.RowMoved.RowIndex) && !isRowInserted)
                    {
                        var ycsHlp = collidingYc.RowMoved.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                        var ycItem = ycsHlp.FirstOrDefault(ycHlp => ycHlp.YcColorKey.Key == colorIdColl.Key);
                        int leftPos, rightPos;
                        if (collidingYc.LeftToRight)
                        {
                            leftPos = kickDataBefore.floatFrom;
                            rightPos = kickDataBefore.floatTo;
                            // The color range ends one needle before the old float start, undoing
                            // the earlier kick.
                            ycItem.ColorPosRightNeedle = (ushort)(kickDataBefore.floatFrom - 1);
                        }
                        else
                        {
                            leftPos = kickDataBefore.floatTo;
                            rightPos = kickDataBefore.floatFrom;
                            ycItem.ColorPosLeftNeedle = (ushort)(kickDataBefore.floatTo + 1);
                        }
                        RemoveFloatModule(rowModBefore, leftPos, rightPos);
                        collidingYc.RowMoved.Set(ControlDataKind.Ycs, ycsHlp);

                        RemoveFromKickedMetaData(collidingYc.RowMoved.RowIndex, colorIdColl);
                    }
                    else if (kickData.leftToRight)
                    {
                        kickData.floatFrom = kickDataBefore.floatTo;
                    }
                    else
                    {
                        kickData.floatTo = kickDataBefore.floatFrom;
                    }
                }
            }
            else
            {
                // Opposite direction: a one-needle float at the hanging needle, moving against its
                // last direction; an existing kick in this row supplies the original position and
                // swivel state.
                var isBindingPosMovedByTransfer = rowBindingMetaDict[colorIdColl].bindingPosMovedByTransfer;
                if (!rowKickMetaDict.TryGetValue(colorIdColl, out kickDataBefore))
                {
                    kickDataBefore = new YcKickData();
                    kickDataBefore.wasSwiveled = collidingYc.Swiveled;
                    kickDataBefore.originalLeftToRight = collidingYc.LeftToRight;
                    kickDataBefore.originalPosition = isBindingPosMovedByTransfer ? hangingYarnCarrierNeedle : collidingYc.MoveTo;
                    kickDataBefore.kickedByPresserFoot = false;
                    kickDataBefore.kickedByCollision = true;
                }
                kickData = new YcKickData(kickDataBefore);
                kickData.leftToRight = !collidingYc.LeftToRight;
                kickData.floatFrom = hangingYarnCarrierNeedle;
                kickData.floatTo = hangingYarnCarrierNeedle;
                kickData.currentCycles = collidingYc.RowMoved.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
            }

            // The carrier's record in the row it moved in is the template for the inserted move.
            ycToMove = collidingYc.RowMoved.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable().FirstOrDefault(ycHlp => ycHlp.YcColorKey.Key == colorIdColl.Key);
            // No binding dictionary is passed, so no binding needle is excused from the raise
            // check.
            if (IsMovementPossible(row, ycToMove, kickData, null, false, false, kickedBefore, kickData.kickedByPresserFoot))
            {
                IRowData newRowMoved = InsertRowAndMoveYc(row, ycToMove, kickData, false, false, false);
                if (newRowMoved != null)
                {
                    currentRowIndex = newRowMoved.RowIndex;
                }
            }
            else
            {
                //insert row for both in same row
                if (!SplitRowAtBindingPosition(row, colorIdColl))
                    return false;
            }
            // With a new row, currentRowIndex was set to it first, so the decrement makes the scan
            // resume at the inserted row.
            currentRowIndex = currentRowIndex - 1;
            return true;
        }

        /// <summary>
        /// Moves a carrier out of a presser-foot range. Without moveOppositeDirection, its last
        /// move (the one before for sameYc) is extended by additionalDistance, and a float goes
        /// into that row if no raise or presser-foot conflict appears up to the current row.
        /// Otherwise a new row kicks it back from its hanging needle, or the row is split at the
        /// binding needle. Returns true when handled, with currentRowIndex one before the row to
        /// rescan.
        /// </summary>
        private bool MoveYcOutsidePresserFootRange(bool moveOppositeDirection, Key16 colorIdColl, bool sameYc, int additionalDistance, IRowData row, ref int currentRowIndex)
        {
            YcKickData kickData = null;
            var collidingYc = stateDict[colorIdColl].current;

            var rowKickMetaDict = (Dictionary<Key16, YcKickData>)row.MetaData.GetCustomMetaData("YcKickDataDict").Value;
            var rowBindingMetaDict = (Dictionary<Key16, YcBindingMetaData>)row.MetaData.GetCustomMetaData("BindingDict").Value;
            sbyte rackingValue = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
            var hangingYarnCarrierNeedle = rowBindingMetaDict[colorIdColl].needlePos;
            if (rowBindingMetaDict[colorIdColl].onRearBed)
                hangingYarnCarrierNeedle += rackingValue;

            if (!moveOppositeDirection)
            {
                // For sameYc the carrier collided with its own earlier move, so that earlier
                // move's row is used.
                IRowData rowMoved = sameYc ? stateDict[colorIdColl].prev.RowMoved : stateDict[colorIdColl].current.RowMoved;
                RestoreYcState(rowMoved.RowIndex);
                overrunCalculator.RestoreNativeShapeBordersFromMetaData(rowMoved);
                var rowKickMetaDictInserted = (Dictionary<Key16, YcKickData>)collidingYc.RowMoved.MetaData.GetCustomMetaData("YcKickDataDict").Value;
                if (!rowKickMetaDictInserted.TryGetValue(colorIdColl, out kickData))
                {
                    kickData = new YcKickData
                    {
                        leftToRight = collidingYc.LeftToRight,
                        wasSwiveled = collidingYc.Swiveled,
                        originalLeftToRight = collidingYc.LeftToRight,
                        originalPosition = collidingYc.MoveTo,
                        rowUidKicked = collidingYc.RowMoved.RowId,
                        kickedByPresserFoot = true,
                        kickedByCollision = false,
                        currentCycles = collidingYc.RowMoved.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles)
                    };
                    if (kickData.leftToRight)
                    {
                        kickData.floatFrom = collidingYc.MoveTo + 1;
                        kickData.floatTo = collidingYc.MoveTo;
                    }
                    else
                    {
                        kickData.floatTo = collidingYc.MoveTo - 1;
                        kickData.floatFrom = collidingYc.MoveTo;
                    }
                }
                else
                {
                    kickData = new YcKickData(kickData);
                }

                // The extension is clamped to 0 and NrOfNeedles, not to shape edges as in MoveYc.
                if (kickData.leftToRight)
                {
                    kickData.floatTo = Math.Min(kickData.floatTo + additionalDistance, State.NrOfNeedles);
                    collidingYc.MoveTo = kickData.floatTo;
                }
                else
                {
                    kickData.floatFrom = Math.Max(0, kickData.floatFrom - additionalDistance);
                    collidingYc.MoveTo = kickData.floatFrom;
                }

                collidingYc.Swiveled = false;
                overrunCalculator.CalculateVirtualPosition(colorIdColl);
                // A true result (dontKick in the control column) reports success without editing;
                // Run then moves on to the next row.
                if (GetRangeToCheck(collidingYc, collidingYc.RowMoved, kickData,
                                         colorIdColl, true, out var ranges))
                    return true;

                var refRow = collidingYc.RowMoved;
                IRowData rowCollFromAbove = null;
                IRowData rowCollFromBelow = null;
                var ok = true;
                // Rows from the one it moved in up to the current one, stopping at the next row
                // where the carrier moves again. Later rows are replayed without binding
                // calculation so the presser-foot query sees their state. A raise in the range,
                // ignoring the hanging needle, marks a conflict from above; another carrier of the
                // row inside the presser-foot range marks one from below.
                for (int checkRowIndex = refRow.RowIndex; checkRowIndex <= row.RowIndex; checkRowIndex++)
                {
                    IRowData checkRow = State.GetRowByIndex(checkRowIndex);
                    var ycChk = checkRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                    if (checkRowIndex > refRow.RowIndex)
                    {
                        if (ycChk.Any(x => x.YcColorKey.Key == colorIdColl.Key))
                            break;
                    }

                    GetRangeToCheck(collidingYc, checkRow, kickData, colorIdColl, true, out ranges);
                    if (checkRowIndex > refRow.RowIndex)
                    {
                        overrunCalculator.IsCalculateBindings = false;
                        overrunCalculator.Start(checkRowIndex, checkRowIndex);
                        overrunCalculator.IsCalculateBindings = true;
                    }

                    if (CheckNeedleRaise(checkRow, ranges, out int bindingPos, out int needleCollisionPos, true, hangingYarnCarrierNeedle))
                        rowCollFromAbove = checkRow;

                    if (checkRowIndex > refRow.RowIndex)
                    {
                        foreach (var yArrray in ycChk)
                        {
                            if (yArrray.YcColorKey.Key != colorIdColl.Key)
                            {
                                if (overrunCalculator.IsYcInsidePresserFootRange(yArrray.YcColorKey, colorIdColl, out var addDist))
                                    rowCollFromBelow = checkRow;
                            }
                        }
                    }

                    if (rowCollFromAbove != null || rowCollFromBelow != null)
                        ok = false;
                }

                // select upper row if both rows are not being modified
                if (rowCollFromAbove == null && rowCollFromBelow != null && rowCollFromBelow.RowIndex == row.RowIndex)
                    ok = true;

                // can movement be inserted before current row?
                if (ok)
                {
                    // The float is inserted when nothing conflicts, or when the only conflict is
                    // from below in the current row itself.
                    InsertKnittingElement(refRow, colorIdColl, kickData);
                    InsertToKickedMetaData(refRow.RowIndex, colorIdColl, kickData);

                    currentRowIndex = refRow.RowIndex - 1;
                    return true;
                }

                //check if you can move from right row to the left
                if (rowCollFromAbove != null && rowCollFromAbove.RowIndex == row.RowIndex)
                {
                    // A raise in the current row itself: the opposite direction is tried instead.
                    moveOppositeDirection = true;
                }

                // The current row's state and borders are restored before the new row is built.
                RestoreYcState(row.RowIndex);
                overrunCalculator.RestoreNativeShapeBordersFromMetaData(row);
            }


            collidingYc = stateDict[colorIdColl].current;
            if (moveOppositeDirection)
            {
                //insert row for both in same row
                var isBindingPosMovedByTransfer = rowBindingMetaDict[colorIdColl].bindingPosMovedByTransfer;
                // The same one-needle reverse kick at the hanging needle as in MoveYc, but marked
                // as caused by the presser foot.
                if (!rowKickMetaDict.TryGetValue(colorIdColl, out kickData))
                {
                    kickData = new YcKickData();
                    kickData.wasSwiveled = collidingYc.Swiveled;
                    kickData.originalLeftToRight = collidingYc.LeftToRight;
                    kickData.originalPosition = isBindingPosMovedByTransfer ? hangingYarnCarrierNeedle : collidingYc.MoveTo;
                    kickData.kickedByPresserFoot = true;
                    kickData.kickedByCollision = false;
                }
                kickData = new YcKickData(kickData);
                kickData.leftToRight = !collidingYc.LeftToRight;
                kickData.floatFrom = hangingYarnCarrierNeedle;
                kickData.floatTo = hangingYarnCarrierNeedle;
                kickData.currentCycles = collidingYc.RowMoved.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
            }

            var ycToMove = collidingYc.RowMoved.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable().FirstOrDefault(ycHlp => ycHlp.YcColorKey.Key == colorIdColl.Key);
            IRowData newRow = null;
            // The presser-foot flag is passed so the carrier's binding needle may raise during the
            // check.
            if (IsMovementPossible(row, ycToMove, kickData, rowBindingMetaDict, false, false, false, true))
            {
                newRow = InsertRowAndMoveYc(row, ycToMove, kickData, false, false, false);
            }
            else
            {
                //insert row for both in same row
                if (!SplitRowAtBindingPosition(row, colorIdColl))
                    return false;

                currentRowIndex = currentRowIndex - 1;
                return true;
            }

            //deactivate swiveling of autarkic yarn carriers during next movement
            if (IsAutarkicYarnCarrier(colorIdColl))
            {
                // An autarkic carrier's new move gets IsNoAutarcicMovement set, unless both this
                // row and the row above use knitting systems 1 to 6 that differ by more than one.
                // Example: 2 and 5 differ by 3, so the flag is false.
                IControlDataYcsRw ycs = newRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                IControlDataYcRw yc = ycs.FirstOrDefault(x => x.YcColorKey.Key == colorIdColl.Key);
                bool ok = true;
                if (row.RowIndex > 0)
                {
                    IRowData prev = State.GetRowByIndex(row.RowIndex - 1);
                    IControlDataKnittingSystem knittingSys = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
                    IControlDataKnittingSystem knittingSysPrev = prev.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
                    if (knittingSys.KnittingSystemInstruction.HasValue && knittingSysPrev.KnittingSystemInstruction.HasValue)
                    {
                        if ((int)knittingSys.KnittingSystemInstruction.Value >= 1 && (int)knittingSys.KnittingSystemInstruction.Value <= 6 &&
                            (int)knittingSysPrev.KnittingSystemInstruction.Value >= 1 && (int)knittingSysPrev.KnittingSystemInstruction.Value <= 6)
                        {
                            if (Math.Abs((int)knittingSys.KnittingSystemInstruction.Value - (int)knittingSysPrev.KnittingSystemInstruction.Value) > 1)
                            {
                                ok = false;
                            }
                        }
                    }
                }
                yc.IsNoAutarcicMovement = ok;
                newRow.Set(ControlDataKind.Ycs, ycs);
            }

            // The scan resumes at the inserted row.
            currentRowIndex = newRow.RowIndex - 1;
            return true;
        }

        /// <summary>
        /// In auto direction rows, the direction is taken from the candidate whose current move
        /// lies in the latest row. Valid entries are then rewritten to the front: kicked ones by
        /// row number descending, then the others by orderCriterion1, orderCriterion2 and key,
        /// ascending left to right and descending otherwise. The slots after them are invalidated.
        /// </summary>
        private void SortYarnCarriers(IControlDataCarriageDirection carriageDir, ref bool carriageLeftToRight)
        {
            if (carriageDir.IsAuto && AnyYcToCheck())
            {
                var maxIndex = -1;
                SortableYarnCarriers sx;
                sx.colorId = Key16.Empty;
                sx.rowUid = 0;
                sx.orderCriterion1 = -1;
                sx.orderCriterion2 = -1;
                sx.isKicked = false;
                sx.bindingPos = int.MinValue;
                sx.needleCollisionPos = int.MinValue;
                sx.entryValid = true;
                sx.isInsidePresserFootRange = false;
                foreach (var yc in ycToCheckArr)
                {
                    if (yc.entryValid && stateDict[yc.colorId].current.RowMoved.RowIndex > maxIndex)
                    {
                        maxIndex = stateDict[yc.colorId].current.RowMoved.RowIndex;
                        sx = yc;
                    }
                }
                carriageLeftToRight = stateDict[sx.colorId].current.LeftToRight;
            }

            var orderedList = carriageLeftToRight ?
                from x in ycToCheckArr where x.entryValid && !x.isKicked orderby x.orderCriterion1, x.orderCriterion2, x.colorId select x
                :
                from x in ycToCheckArr where x.entryValid && !x.isKicked orderby x.orderCriterion1 descending, x.orderCriterion2 descending, x.colorId descending select x;

            var orderedKickedList = from x in ycToCheckArr where x.entryValid && x.isKicked orderby x.orderCriterion1 descending select x;

            int copyIndex = 0;
            foreach (var sy in orderedKickedList)
                ycToCheckArr[copyIndex++] = sy;
            foreach (var sy in orderedList)
                ycToCheckArr[copyIndex++] = sy;
            for (; copyIndex < ycToCheckArr.Length; copyIndex++)
                ycToCheckArr[copyIndex].entryValid = false;
        }

        /// <summary>
        /// Reads the CheckAreaYcOffset column. With several items of one kind the last one wins;
        /// without a list all offsets are zero and dontKick is false.
        /// </summary>
        private void GetControlColumnData(IRowData row, out ControlColumnData restrictions)
        {
            var controlColumnItemList = row.GetOrDefault<IControlDataCheckAreaYcOffset>(ControlDataKind.CheckAreaYcOffset).Values;

            restrictions.dontKick = false;
            restrictions.knitOverRange = 0;
            restrictions.knitOverRangeKickedBack = 0;
            restrictions.transferRange = 0;
            restrictions.transferRangeKickedBack = 0;

            if (controlColumnItemList == null)
                return;

            foreach (var item in controlColumnItemList)
            {
                switch (item.CheckAreaYcOffsetKind)
                {
                    case CheckAreaYcOffsetKind.NoMoveYc:
                        restrictions.dontKick = true;
                        break;
                    case CheckAreaYcOffsetKind.KnitOverFloatYcOffset:
                        restrictions.knitOverRange = item.OffsetNeedles;
                        break;
                    case CheckAreaYcOffsetKind.KnitOverYcBack:
                        restrictions.knitOverRangeKickedBack = item.OffsetNeedles;
                        break;
                    case CheckAreaYcOffsetKind.TransferFloatingYcOffset:
                        restrictions.transferRange = item.OffsetNeedles;
                        break;
                    case CheckAreaYcOffsetKind.TransferFloatingYcBack:
                        restrictions.transferRangeKickedBack = item.OffsetNeedles;
                        break;
                }
            }
        }

        /// <summary>
        /// Turns kick data into a move back to where the carrier was meant to stop. The hanging
        /// needle of the row above is pushed inside the shape both ways; if it lay in a gap, the
        /// current position picks the side. The original position falls back to that binding needle
        /// when it lies outside the shape. Returns true when the carrier has not passed the binding
        /// needle yet (only a one-needle float there is set); otherwise the float spans original to
        /// binding and the direction is reversed.
        /// </summary>
        private bool MoveBackToOriginalPosition(YcKickData kickData, YarnCarrierState ycState, IRowData row, Key16 colorId)
        {
            bool forceMovingOutside = false;
            var rowPrevBindingDict = (Dictionary<Key16, YcBindingMetaData>)State.GetRowByIndex(row.RowIndex - 1).MetaData.GetCustomMetaData("BindingDict").Value;
            sbyte rackingValue = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
            var hangingNeedlePos = rowPrevBindingDict[colorId].needlePos;
            if (rowPrevBindingDict[colorId].onRearBed)
                hangingNeedlePos += rackingValue;

            var currentPos = converter.Nic32PositionToNeedle(ycState.AbsolutePosNic32, RoundingType.RoundCommercial);
            int bindingPosition = hangingNeedlePos;
            var hangingPosForced = hangingNeedlePos;
            int hangingPushed = hangingNeedlePos;
            // Forced searches right and pushed searches left; both equal the hanging needle when
            // it is inside a span. Example: spans ending at 29 and restarting at 40 with hanging
            // needle 35 give forced 40 and pushed 29.
            ForceInsideShape(row, ref hangingPosForced, true);
            ForceInsideShape(row, ref hangingPushed, false);
            var hangPushedDist = hangingNeedlePos - hangingPushed;
            var hangPosDist = hangingPosForced - hangingNeedlePos;

            // Left to right in a gap: the right candidate is taken when the carrier is at or
            // beyond it, else the left one.
            if (kickData.leftToRight)
            {
                if (hangPosDist > 0)
                {
                    if (currentPos >= hangingPosForced)
                        bindingPosition = hangingPosForced;
                    else
                        bindingPosition = hangingPushed;
                }
            }
            else
            {
                if (hangPushedDist > 0)
                {
                    if (currentPos <= hangingPushed)
                        bindingPosition = hangingPushed;
                    else
                        bindingPosition = hangingPosForced;
                }
            }

            var originalPosition = kickData.originalPosition;
            if (ForceInsideShape(row, ref originalPosition, kickData.leftToRight))
                originalPosition = bindingPosition;

            // Example, left to right: binding 50, original 40 and current needle 70 give floatFrom
            // 40, floatTo 50, and the direction becomes right to left. With current needle 45 the
            // result is floatFrom = floatTo = 50 and true.
            if (kickData.leftToRight)
            {
                if (converter.Nic32PositionToNeedle(ycState.AbsolutePosNic32, RoundingType.RoundDown) < bindingPosition)
                {
                    kickData.floatFrom = bindingPosition;
                    kickData.floatTo = bindingPosition;
                    forceMovingOutside = true;
                }
                else
                {
                    kickData.floatFrom = Math.Min(bindingPosition, originalPosition);
                    kickData.floatTo = Math.Max(bindingPosition, kickData.floatFrom);
                    kickData.leftToRight = !kickData.leftToRight;
                }
            }
            else
            {
                // Right to left mirrors this: the float runs from the binding needle to
                // max(binding, original).
                if (converter.Nic32PositionToNeedle(ycState.AbsolutePosNic32, RoundingType.RoundUp) > bindingPosition)
                {
                    kickData.floatFrom = bindingPosition;
                    kickData.floatTo = bindingPosition;
                    forceMovingOutside = true;
                }
                else
                {
                    kickData.floatTo = Math.Max(bindingPosition, originalPosition);
                    kickData.floatFrom = Math.Min(bindingPosition, kickData.floatTo);
                    kickData.leftToRight = !kickData.leftToRight;
                }
            }
            return forceMovingOutside;
        }

        /// <summary>
        /// Scans the collision range for the first needle with a raising action on the front bed or
        /// on the rear needle offset by the racking. It also scans the binding range for the first
        /// raising needle other than currentBindingPos. Returns true when either found position is
        /// positive; out values stay int.MinValue when nothing is found.
        /// </summary>
        public bool CheckNeedleRaise(IRowData row, CollisionRanges ranges, out int bindingPos, out int needleCollisionPos,
            bool ignoreTuck = true, int currentBindingPos = int.MinValue)
        {
            var na = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            var nar = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
            sbyte rackingValue = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
            var ti = row.GetOrDefault<INeedleDataTechnicInsertion>(NeedleDataKind.TechnicInsertion);
            bindingPos = int.MinValue;
            needleCollisionPos = int.MinValue;
            if (ranges.needleCollisionRangeBegin != int.MinValue && ranges.needleCollisionRangeEnd != int.MinValue)
            {
                for (int pos = ranges.needleCollisionRangeBegin; pos <= ranges.needleCollisionRangeEnd; pos++)
                {
                    if (pos >= 0 && pos < State.NrOfNeedles && shared.IsNeedleRaisingAction(na[pos]))
                    {
                        needleCollisionPos = pos;
                        break;
                    }

                    // Rear needle facing front needle pos is pos minus the racking. Example:
                    // racking 2 and pos 10 check rear needle 8.
                    var pos2 = pos - rackingValue;
                    if (pos2 >= 0 && pos2 < State.NrOfNeedles && shared.IsNeedleRaisingAction(nar[pos2]))
                    {
                        needleCollisionPos = pos;
                        break;
                    }
                }
            }

            if (ranges.bindingRangeBegin != int.MinValue && ranges.bindingRangeEnd != int.MinValue)
            {
                for (int pos = ranges.bindingRangeBegin; pos <= ranges.bindingRangeEnd; pos++)
                {
                    //at binding position execution of raise action is allowed, because a raised movement is also allowed to execute binding action by color position
                    if (pos != currentBindingPos)
                    {
                        if (pos >= 0 && pos < State.NrOfNeedles)
                        {
                            // A cast-off on the front needle skips the whole position, rear needle
                            // included.
                            if (na[pos].IsCastOff() || false /* other version: na[pos] == NeedleActionId.Hold */)
                                continue;

                            if (shared.IsNeedleRaisingAction(na[pos]))
                            {
                                // With ignoreTuck, a tuck counts only where the technic insertion
                                // value is 0.
                                if (!ignoreTuck || !na[pos].IsTuck() || ti[pos] == 0)
                                {
                                    bindingPos = pos;
                                    break;
                                }
                            }
                        }

                        var posRear = pos - rackingValue;
                        if (posRear >= 0 && posRear < State.NrOfNeedles && !nar[posRear].IsCastOff() && true /* other version: nar[posRear] != NeedleActionId.Hold */ && shared.IsNeedleRaisingAction(nar[posRear]))
                        {
                            if (!ignoreTuck || !nar[posRear].IsTuck() || ti[posRear] == 0)
                            {
                                bindingPos = pos;
                                break;
                            }
                        }
                    }
                }
            }
            return bindingPos > 0 || needleCollisionPos > 0;
        }

        /// <summary>
        /// Restores the snapshot of the given row; without one, the calculator replays from row 0
        /// up to it.
        /// </summary>
        public void RestoreYcState(int currentRowIndex)
        {
            if (!overrunCalculator.RestoreState(currentRowIndex))
                overrunCalculator.Start(0, currentRowIndex);
            lastSavedRowIndex = currentRowIndex;
        }

        /// <summary>
        /// Clears front and rear needle actions over the inclusive range; the length is end - begin
        /// + 1.
        /// </summary>
        private void RemoveFloatModule(IRowData rowToChange, int rangeBegin, int rangeEnd)
        {
            keInsert.ClearContent(rowToChange, rangeBegin, rangeEnd - rangeBegin + 1, NeedleDataKind.NeedleActionFront | NeedleDataKind.NeedleActionRear /* other version: NeedleDataKind.ImportantData */,
                State.DefaultNeedleData, false);
        }

        /// <summary>
        /// Writes the float-kick module into an existing row so the carrier's color range grows by
        /// the kick float. The float is clamped to its fabric piece's edges, starts just beyond the
        /// current color end in the kick direction, and the color end moves to its far end.
        /// Example, left to right: color right 90 and floatTo 100 give a float on 91..100 and color
        /// right 100. Also stamps kickData.rowUidKicked with this row.
        /// </summary>
        private void InsertKnittingElement(IRowData rowToChange, Key16 ycToMove, YcKickData kickData)
        {
            // Nothing is written when the module is invalid; Run stops at the next row.
            if (!LoadAndLocalizeKe())
                return;

            // modify ycs for colored cross-knit
            var tableColor = PatternProject.TableColor;
            var ycsHlp = rowToChange.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
            var ycItem = ycsHlp.FirstOrDefault(ycHlp => ycHlp.YcColorKey.Key == ycToMove.Key);
            kickData.rowUidKicked = rowToChange.RowId;
            var customDataItemShapeBorder = rowToChange.MetaData.GetCustomMetaData("ShapeBorderMetaData");
            ShapeBorderMetaData generalShapeBorders = (ShapeBorderMetaData)customDataItemShapeBorder.Value;
            YcStateContainer movedYcContainer = stateDict[ycToMove];
            int ycLeftBorder = generalShapeBorders.ShapeEdgesLeft[movedYcContainer.current.FabricPieceNumber];
            int ycRightBorder = generalShapeBorders.ShapeEdgesRight[movedYcContainer.current.FabricPieceNumber];

            var newFloatFrom = Math.Max(ycLeftBorder, kickData.floatFrom);
            newFloatFrom = Math.Min(ycRightBorder, newFloatFrom);
            var newFloatTo = Math.Max(ycLeftBorder, kickData.floatTo);
            newFloatTo = Math.Min(ycRightBorder, newFloatTo);
            if (kickData.leftToRight)
            {
                newFloatFrom = ycItem.ColorPosRightNeedle + 1;
                ycItem.ColorPosRightNeedle = (ushort)newFloatTo;
            }
            else
            {
                newFloatTo = ycItem.ColorPosLeftNeedle - 1;
                ycItem.ColorPosLeftNeedle = (ushort)newFloatFrom;
            }
            ycItem.IsSwing = false;

            var pos_src = new Position<int>(0, 1);
            var pos_dst = new Position<int>(newFloatFrom, rowToChange.RowIndex);
            this.keInsert.Color = tableColor[ycItem.UsedDesignColorKey].Key;
            keInsert.YCColor = ycItem.UsedYcDefinitionColorKey;
            keInsert.IsRelativeRacking = true;
            keInsert.IsTechnicMode = true;
            keInsert.InsertTo(keFloatKick.StateData, State, pos_src, pos_dst, 1, newFloatTo - newFloatFrom + 1, NeedleDataKind.NeedleActionFront | NeedleDataKind.NeedleActionRear /* other version: NeedleDataKind.ImportantData & ~NeedleDataKind.ColPositionError */,
                             false, false, EdgingType.Exact, false);
            rowToChange.Set(ControlDataKind.Ycs, ycsHlp);
        }

        /// <summary>
        /// Puts a carrier move into a row next to baseRow. It reuses a neighbouring row already
        /// holding a move with the same plating key when positions match; otherwise it inserts a
        /// new row copying baseRow's control data and adjusts cycles, carriage direction and shape.
        /// It then adds the carrier with the kick float, writes the float module, and either
        /// records a kick or, for a move back to the original position, clears it. Returns the row
        /// written to.
        /// </summary>
        private IRowData InsertRowAndMoveYc(IRowData baseRow, IControlDataYcRw ycToMove, YcKickData kickData,
                                            bool moveToOriginalPos, bool insertAbove, bool setCorrectionValue, bool withCycles = false)
        {
            IRowData newRow = null;
            var rowAbove = false;
            Dictionary<Key16, YcKickData> rowKickMetaDict;
            // Float end before LimitToShapeBorders, used to size the correction when the shape cut
            // the float short.
            var originalFloatTo = kickData.floatTo;

            LoadAndLocalizeKe();

            var controlColumn = baseRow.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow);
            var useUpperRowLock = false /* other version: controlColumn.LockInstruction == LockInstructionKind.Upper */;
            var useLowerRowLock = false /* other version: controlColumn.LockInstruction == LockInstructionKind.Lower */;

            // don't use auxTransferDown or the row after auxTransferUp --> insert in row before
            if ((baseRow.IsAnyAuxTransferDownInRow() || useUpperRowLock) && !insertAbove)
            {
                // A row with an aux transfer down is not used as base; the row before it is used
                // instead, and the row after an aux up row when inserting above.
                baseRow = State.GetPreviousRow(baseRow);
            }
            else if ((baseRow.IsAnyAuxTransferUpInRow() || useLowerRowLock) && insertAbove)
            {
                baseRow = State.GetNextRow(baseRow);
            }

            var movedYcStateContainer = stateDict[ycToMove.YcColorKey];

            // is another yc using the same plating color moved in a directly neighboring row?
            if (ycToMove.UsedYcPlatingColorKey.Key != Key16.Empty.Key && Order.TablePlatingYarnCarrier[ycToMove.UsedYcPlatingColorKey].NonZeroYcColorKeys.Count() > 1)
            {
                // Reuse needs the recorded row to be the base row itself (above) or at most one
                // row away (below). Its direction must be fixed and equal to the kick's, and every
                // carrier in it must have color ends within one needle of the float ends.
                if (platingYcMoved.TryGetValue(ycToMove.UsedYcPlatingColorKey, out var rowUid))
                {
                    newRow = State.GetRowByUid(rowUid);
                    if (Math.Abs(newRow.RowIndex - baseRow.RowIndex) > (insertAbove ? 0 : 1))
                        newRow = null;

                    if (newRow != null)
                    {
                        var carriageDir = newRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                        if (carriageDir.IsAuto)
                        {
                            newRow = null;
                        }
                        else
                        {
                            bool leftToRight;
                            switch (carriageDir.CarriageDirectionInstruction)
                            {
                                case CarriageDirection.LeftToRight:
                                // other version: case CarriageDirection.Round:
                                    leftToRight = true;
                                    break;
                                case CarriageDirection.RightToLeft:
                                // other version: case CarriageDirection.Counter:
                                    leftToRight = false;
                                    break;
                                default:
                                    throw new Exception("Invalid carriage direction found!");
                            }

                            if (kickData.leftToRight != leftToRight)
                                newRow = null;
                        }
                    }

                    if (newRow != null)
                    {
                        var existingYcs = newRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);

                        foreach (var yc in existingYcs)
                        {
                            if ((Math.Abs(kickData.floatFrom - yc.ColorPosLeftNeedle) > 1)
                                || (Math.Abs(kickData.floatTo - yc.ColorPosRightNeedle) > 1))
                            {
                                newRow = null;
                                break;
                            }
                        }
                    }
                }
            }

            // new row required
            if (newRow == null)
            {
                // New row next to baseRow; source row and source needle data are cloned from it.
                newRow = State.InsertRows(baseRow.RowIndex, 1, insertAbove, false, false).First();

                // copy design and needle color info from the copied row
                newRow.Set(NeedleDataKind.SourceRow, (INeedleDataBaseRw)baseRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone());
                newRow.Set(NeedleDataKind.SourceNeedle, (INeedleDataBaseRw)baseRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone());
                // rowAbove is set only for a newly inserted row, not for a reused one.
                rowAbove = true;

                rowsInserted.Add(newRow);
            }

            // add the new ycs
            var ycs = newRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();

            var tableColor = PatternProject.TableColor;

            if (rowAbove)
            {
                // Marks the row so MoveYc does not remove the float of a kick recorded in it.
                newRow.MetaData.SetCustomMetaData("IsInsertedByCollisionPrevention", new CustomMetaDataItem() { Value = true });

                // ignore front/rear dependency
                var copyNeedleDataKindMask = new NeedleDataKind[] { /* other version: NeedleDataKind.Front, NeedleDataKind.FrontBlockProgram */ };
                // Copies baseRow's control data of the insert-row group; the needle data mask is
                // empty.
                newRow.CopyRowData(baseRow, ProcessUnitBase.GetControlDataCopyKinds(CopyControlDataKindGroup.InsertRow, withCycles),
                    copyNeedleDataKindMask, true, false, false);
                // other version: newRow.Set(ControlDataKind.Position, null);

                //move yc structs of relevant carriers to new row if combined with cycle movements
                var rowHelperBelow = State.GetRowByIndex(newRow.RowIndex + 1);
                // Cycle markers of the new row are rebuilt from its neighbours. Cycles in both
                // carry over. A cycle only above or only below is added when the first or last row
                // of the carrier in that cycle runs against the kick direction. An empty result
                // clears the column.
                var rowHelperAbove = State.GetRowByIndex(newRow.RowIndex - 1);
                var cyclesBelow = rowHelperBelow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                var cyclesAbove = rowHelperAbove.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                var newCycles = newRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();

                HashSet<Key16> ycKeystoAdd = new HashSet<Key16>();
                //transfer left
                foreach (var ycKeyToCheck in cyclesBelow.Keys)
                {
                    if (!cyclesAbove.Keys.Contains(ycKeyToCheck))
                        ycKeystoAdd.Add(ycKeyToCheck);
                }
                HashSet<Key16> ycKeystoRemove = new HashSet<Key16>();
                //transfer right
                foreach (var ycKeyToCheck in cyclesAbove.Keys)
                {
                    if (!cyclesBelow.Keys.Contains(ycKeyToCheck))
                        ycKeystoRemove.Add(ycKeyToCheck);
                }

                foreach (var ycKeyToAddCycleLeft in ycKeystoRemove)
                {
                    IRowData rowIndexStartingCycleRow = null;
                    IRowData rowIndexEndingCycleRow = null;
                    FindYcInsideCycle(ycKeyToAddCycleLeft, ycToMove.YcColorKey, rowHelperAbove.RowIndex, false, out rowIndexStartingCycleRow, out rowIndexEndingCycleRow);
                    if (rowIndexStartingCycleRow != null)
                    {
                        var carriageHlp = rowIndexStartingCycleRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                        if ((kickData.leftToRight && carriageHlp.CarriageDirectionInstruction == CarriageDirection.RightToLeft) ||
                            (!kickData.leftToRight && carriageHlp.CarriageDirectionInstruction == CarriageDirection.LeftToRight))
                        {
                            newCycles.Add(ycKeyToAddCycleLeft);
                        }
                    }
                }

                foreach (var ycKeyToRemoveCycleLeft in ycKeystoAdd)
                {
                    IRowData rowIndexStartingCycleRow = null;
                    IRowData rowIndexEndingCycleRow = null;
                    FindYcInsideCycle(ycKeyToRemoveCycleLeft, ycToMove.YcColorKey, rowHelperBelow.RowIndex, true, out rowIndexStartingCycleRow, out rowIndexEndingCycleRow);
                    if (rowIndexEndingCycleRow != null)
                    {
                        var carriageHlp = rowIndexEndingCycleRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                        if ((kickData.leftToRight && carriageHlp.CarriageDirectionInstruction == CarriageDirection.RightToLeft) ||
                            (!kickData.leftToRight && carriageHlp.CarriageDirectionInstruction == CarriageDirection.LeftToRight))
                        {
                            newCycles.Add(ycKeyToRemoveCycleLeft);
                        }

                    }
                }
                //transfer without movement
                foreach (var yccToReview in rowHelperAbove.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys.Intersect(rowHelperBelow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys))
                {
                    newCycles.Add(yccToReview);
                }

                //replace cycles if there are no cycles left for new row
                if (newCycles.Keys.Length == 0)
                {
                    newRow.Set(ControlDataKind.Cycles, null);
                }
                else
                {
                    newRow.Set(ControlDataKind.Cycles, newCycles);
                }

                // kickData keeps the new row's cycles; CheckCycles and EvaluateCycleEnding read
                // them later.
                kickData.currentCycles = (IControlDataCycles)newCycles;

                // The new row's carriage direction follows the kick.
                var carriageDirNew = newRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
                if (kickData.leftToRight)
                {
                    carriageDirNew.SetCarriageDirectionInstruction(CarriageDirection.LeftToRight);
                }
                else
                {
                    carriageDirNew.SetCarriageDirectionInstruction(CarriageDirection.RightToLeft);
                }
                newRow.Set(ControlDataKind.CarriageDirection, carriageDirNew);

                // ensure that the kick is inside the width of the base row
                LimitToShapeBorders(baseRow, kickData);

                // try to copy the shape information, otherwise keep the border default values
                shared.CopyOutsideFormInformation(baseRow, newRow, false);

                // indicate all yc kicked in the row above
                rowKickMetaDict = new Dictionary<Key16, YcKickData>();
                // A new row inherits kick data: from baseRow when inserted above, otherwise from
                // the row two indices above baseRow's current index.
                if (insertAbove)
                {
                    var tmpKickMetaDict = (Dictionary<Key16, YcKickData>)this.State.GetRowByIndex(baseRow.RowIndex).MetaData.GetCustomMetaData("YcKickDataDict").Value;
                    this.DuplicateKickedMetaData(tmpKickMetaDict, rowKickMetaDict);
                }
                else if (baseRow.RowIndex >= 2)
                {
                    var tmpKickMetaDict = (Dictionary<Key16, YcKickData>)this.State.GetRowByIndex(baseRow.RowIndex - 2).MetaData.GetCustomMetaData("YcKickDataDict").Value;
                    this.DuplicateKickedMetaData(tmpKickMetaDict, rowKickMetaDict);
                }
            }
            else
            {
                // A reused row keeps its kick dictionary.
                rowKickMetaDict = (Dictionary<Key16, YcKickData>)newRow.MetaData.GetCustomMetaData("YcKickDataDict").Value;
            }

            // color & pos
            var ycItem = ycs.CreateYc();
            ycItem.YcColorKey = ycToMove.YcColorKey;
            ycItem.UsedYcPlatingColorKey = ycToMove.UsedYcPlatingColorKey;
            ycItem.UsedDesignColorKey = ycToMove.UsedDesignColorKey;
            ycItem.UsedYcDefinitionColorKey = ycToMove.UsedYcDefinitionColorKey;
            ycItem.ColorPosLeftNeedle = (ushort)kickData.floatFrom;
            ycItem.ColorPosRightNeedle = (ushort)kickData.floatTo;

            // needles
            var importantNeedleData = NeedleDataKind.NeedleActionFront | NeedleDataKind.NeedleActionRear /* other version: NeedleDataKind.ImportantData & ~(NeedleDataKind.ElementCarrierColor | NeedleDataKind.ColPositionError) */;
            var posSrc = new Position<int>(0, 1);
            var posDst = new Position<int>(kickData.floatFrom, newRow.RowIndex);

            this.keInsert.Color = tableColor[ycItem.UsedDesignColorKey].Key;
            keInsert.YCColor = ycItem.UsedYcDefinitionColorKey;
            keInsert.IsRelativeRacking = true;
            keInsert.IsTechnicMode = true;
            keInsert.InsertTo(keFloatKick.StateData, State, posSrc, posDst, 1, kickData.floatTo - kickData.floatFrom + 1, importantNeedleData,
                             false, false, EdgingType.Exact, false);
            

            // Records the row for a later carrier with the same plating key.
            if (ycToMove.UsedYcPlatingColorKey.Key != Key16.Empty.Key)
            {
                platingYcMoved[ycToMove.UsedYcPlatingColorKey] = newRow.RowId;
            }

            // Kick, unless this is a move back to the original position of a carrier already
            // kicked here.
            if (!rowKickMetaDict.ContainsKey(ycToMove.YcColorKey) || !moveToOriginalPos)
            {
                // kick
                kickData.rowUidKicked = newRow.RowId;
                kickData.currentCycles = newRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                rowKickMetaDict[ycToMove.YcColorKey] = kickData;
                // Non-autarkic carriers get both corrections set to ten times the default
                // not-swiveled overrun when setCorrectionValue is true.
                if (!IsAutarkicYarnCarrier(ycToMove.YcColorKey) && setCorrectionValue)
                {
                    ycItem.CorrectionLeftDeziNic = (short)(defOvDict[ycToMove.YcColorKey].NotSwiveledNic * 10.0);
                    ycItem.CorrectionRightDeziNic = (short)(defOvDict[ycToMove.YcColorKey].NotSwiveledNic * 10.0);
                }

                var customMetaDataItemShapeBorder = baseRow.MetaData.GetCustomMetaData("ShapeBorderMetaData");
                int leftEdge, rightEdge;
                if (customMetaDataItemShapeBorder != null)
                {
                    var borderHlp = (ShapeBorderMetaData)customMetaDataItemShapeBorder.Value;
                    leftEdge = borderHlp.ShapeEdgesLeft[movedYcStateContainer.current.FabricPieceNumber];
                    rightEdge = borderHlp.ShapeEdgesRight[movedYcStateContainer.current.FabricPieceNumber];
                }
                else
                {
                    leftEdge = 0;
                    rightEdge = State.NrOfNeedles - 1;
                }
                // If the shape limit cut the float on its far side and the float does not end on
                // an edge, the cut distance becomes the correction on that side when it exceeds
                // the default. Left to right that means the original end was further right. The
                // distance is converted to Nic32, rounded up and scaled by 5 before the
                // comparison.
                if (kickData.floatTo != leftEdge && kickData.floatTo != rightEdge)
                {
                    var distPos = Math.Abs(originalFloatTo - kickData.floatTo);
                    var distValueNic = converter.NeedleRangeToNic32(distPos, RoundingType.RoundUp) * 5;
                    if (distValueNic > defOvDict[ycToMove.YcColorKey].NotSwiveledNic * 10.0)
                    {
                        if (kickData.leftToRight)
                        {
                            if (originalFloatTo > kickData.floatTo)
                            {
                                ycItem.CorrectionRightDeziNic = (short)distValueNic;
                            }
                        }
                        else
                        {
                            if (originalFloatTo < kickData.floatTo)
                            {
                                ycItem.CorrectionLeftDeziNic = (short)distValueNic;
                            }
                        }
                    }
                }
                newRow.MetaData.SetCustomMetaData("YcKickDataDict", new CustomMetaDataItem() { Value = rowKickMetaDict });

                InsertToKickedMetaData(newRow.RowIndex, ycToMove.YcColorKey, kickData);
            }
            else
            {
                // move back
                newRow.MetaData.SetCustomMetaData("YcKickDataDict", new CustomMetaDataItem() { Value = rowKickMetaDict });

                // Move back: the carrier's kick ends here, and the row is noted in movedBackYc for
                // the loop guard in Run.
                RemoveFromKickedMetaData(newRow.RowIndex, ycToMove.YcColorKey);
                movedBackYc[newRow.RowId] = ycToMove.YcColorKey;

                // Corrections are set only for non-autarkic carriers that were not swiveled. The
                // swing flag is restored when a swiveled carrier returns to its original position.
                if (!IsAutarkicYarnCarrier(ycToMove.YcColorKey) && !kickData.wasSwiveled && setCorrectionValue)
                {
                    ycItem.CorrectionLeftDeziNic = (short)(defOvDict[ycToMove.YcColorKey].NotSwiveledNic * 10.0);
                    ycItem.CorrectionRightDeziNic = (short)(defOvDict[ycToMove.YcColorKey].NotSwiveledNic * 10.0);
                }

                // move back to original position with swiveling
                ycItem.IsSwing = moveToOriginalPos && kickData.wasSwiveled;
            }


            ycs.Add(ycItem);

            newRow.Set(ControlDataKind.Ycs, ycs);

            //copy check area y/color
            var checkCol = (IControlDataCheckAreaYcOffsetRw)movedYcStateContainer.current.RowMoved.GetOrDefault<IControlDataCheckAreaYcOffset>(ControlDataKind.CheckAreaYcOffset).PhxClone();
            // The check area column is copied from the row the carrier last moved in, so the new
            // move keeps its restrictions.
            newRow.Set(ControlDataKind.CheckAreaYcOffset, checkCol);

            // Refreshes the not-moved carrier lists from the new row on.
            common.UpdateNotMovedYarnCarriers(newRow.RowIndex, true);
            return newRow;
        }

        /// <summary>
        /// Clamps both float ends into the base row's inside-shape spans. floatFrom searches in the
        /// kick direction. If floatFrom was already inside, floatTo searches the opposite way, so
        /// it ends at the nearest span end behind a gap; if floatFrom had to move, floatTo also
        /// searches in the kick direction.
        /// </summary>
        private void LimitToShapeBorders(IRowData baseRow, YcKickData kickData)
        {
            var leftToRightCall = !ForceInsideShape(baseRow, ref kickData.floatFrom, kickData.leftToRight);
            ForceInsideShape(baseRow, ref kickData.floatTo, leftToRightCall ? !kickData.leftToRight : kickData.leftToRight);
        }

        /// <summary>
        /// Moves position into the nearest inside-shape span; returns false when it already lies in
        /// one, true otherwise. Before the first span it goes to that span's start, after the last
        /// to its end, and in a gap to the next start (searchToRight) or the previous end. Example:
        /// spans 10..29 and 40..59 turn 35 into 40 or 29, 5 into 10 and 70 into 59. Without spans
        /// the position stays and true is returned.
        /// </summary>
        private bool ForceInsideShape(IRowData baseRow, ref int position, bool searchToRight)
        {
            var insideShapeSpans = baseRow.GetInsideShapeSpans();
            for (int index = 0; index < insideShapeSpans.Count; index++)
            {
                var availableSpan = insideShapeSpans[index];
                if (availableSpan.Start <= position && availableSpan.Start + availableSpan.Count > position)
                    return false;
            }

            for (int index = 0; index < insideShapeSpans.Count; index++)
            {
                var span = insideShapeSpans[index];
                int leftPosSpan = span.Start + span.Count - 1;
                if (index == 0 && position < span.Start)
                {
                    position = span.Start;
                    break;
                }
                if (index == insideShapeSpans.Count - 1)
                {
                    if (position <= leftPosSpan)
                        break;
                    position = leftPosSpan;
                    break;
                }
                int rightSpan = insideShapeSpans[index + 1].Start;
                if (position > leftPosSpan && position < rightSpan)
                {
                    position = searchToRight ? rightSpan : leftPosSpan;
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Fills the first free slot; with all 32 taken the item is dropped.
        /// </summary>
        private void AddToYcToCheckArr(SortableYarnCarriers item)
        {
            for (int i = 0; i < ycToCheckArr.Length; i++)
            {
                if (!ycToCheckArr[i].entryValid)
                {
                    ycToCheckArr[i] = item;
                    return;
                }
            }
        }

        /// <summary>
        /// Invalidates only the first valid slot with that key.
        /// </summary>
        private void RemoveFromYcToCheckArr(Key16 colorId)
        {
            for (int i = 0; i < ycToCheckArr.Length; i++)
            {
                if (ycToCheckArr[i].entryValid && ycToCheckArr[i].colorId.Key == colorId.Key)
                {
                    ycToCheckArr[i].entryValid = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Index of the first valid slot with that key, or -1 when none.
        /// </summary>
        private int FindYcinYcToCheckArr(Key16 colorId)
        {
            for (int i = 0; i < ycToCheckArr.Length; i++)
            {
                if (ycToCheckArr[i].entryValid && ycToCheckArr[i].colorId.Key == colorId.Key)
                {
                    return i;
                }
            }
            return -1;
        }

        private bool AnyYcToCheck()
        {
            return ycToCheckArr.Any(x => x.entryValid);
        }

        private void ClearYcToCheckArr()
        {
            for (int i = 0; i < ycToCheckArr.Length; i++)
            {
                ycToCheckArr[i].entryValid = false;
                ycToCheckArr[i].isInsidePresserFootRange = false;
            }
        }

        /// <summary>
        /// Works out the needle at which the row would be split around the carrier's binding
        /// needle, and which part goes up. It uses the carriage direction, whether the binding lies
        /// right of its needle and which side the carrier parks on. When the binding needle lies
        /// inside an aux transfer, the case is reported, added to ignoreList and counted as
        /// handled.
        /// </summary>
        private bool SplitRowAtBindingPosition(IRowData row, Key16 colorId)
        {
            int needlePosition;

            var state = stateDict[colorId].current;
            var custData = (Dictionary<Key16, YcBindingMetaData>)row.MetaData.GetCustomMetaData("BindingDict").Value;
            int xBinding = custData[colorId].needlePos;
            if (custData[colorId].onRearBed)
            {
                IControlDataRackingRearValue rackingValue = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                xBinding += rackingValue.Value ?? 0;
            }

            // Auto direction uses the near-side rules; left to right marks the far side; right to
            // left clears both flags.
            var nearSide = true;
            var farSide = false;
            var carriageDir = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
            if (!carriageDir.IsAuto)
            {
                switch (carriageDir.CarriageDirectionInstruction)
                {
                    case CarriageDirection.LeftToRight:
                    // other version: case CarriageDirection.Round:
                        farSide = true;
                        nearSide = false;
                        break;
                    case CarriageDirection.RightToLeft:
                    // other version: case CarriageDirection.Counter:
                        farSide = false;
                        nearSide = false;
                        break;
                }
            }

            var isLeftFromBindingPosition = converter.Nic32PositionToNeedle(state.AbsolutePosNic32, RoundingType.RoundCommercial) < xBinding;

            // Near side examples: a binding 50 not right of its needle with the carrier left of it
            // gives 49; a binding right of its needle with the carrier right of it gives 51.
            if (nearSide)
            {
                //yarn carrier is parking left from binding position
                if (!custData[colorId].rightOfNeedle && isLeftFromBindingPosition)
                {
                    needlePosition = xBinding - 1;
                    lastRightPartUp = false;
                }
                //yarn carrier is parking right from binding position
                else if (custData[colorId].rightOfNeedle && !isLeftFromBindingPosition)
                {
                    needlePosition = xBinding + 1;
                    lastRightPartUp = true;
                }
                //yarn carrier is parking right from binding position but actual moving yarn carrier is lifted one position more left
                else if (!custData[colorId].rightOfNeedle && !isLeftFromBindingPosition)
                {
                    needlePosition = xBinding;
                    lastRightPartUp = true;
                }
                else
                {
                    needlePosition = xBinding;
                    lastRightPartUp = false;
                }
            }
            else
            {
                lastRightPartUp = farSide;

                if (farSide)
                {
                    //yarn carrier is parking right from binding position
                    if (custData[colorId].rightOfNeedle)
                    {
                        needlePosition = xBinding + 1;
                    }
                    else
                    {
                        needlePosition = xBinding;
                    }
                }
                else
                {

                    //yarn carrier is parking right from binding position
                    if (custData[colorId].rightOfNeedle)
                    {
                        needlePosition = xBinding;
                    }
                    else
                    {
                        needlePosition = xBinding - 1;
                    }
                }
            }

            // For rows with aux needle actions, the binding needle is first checked against the
            // aux transfer.
            if (row.IsAnyAuxNeedleActionInRow())
            {
                if (IsPositionInsideAuxTransfer(row, xBinding))
                {
                    var ycItemTable = tableYc[colorId];
                    var msg = new COP_NoSolutionFoundMessage($"{ycItemTable.Track}{ycItemTable.BasePosition}", State,
                        searchSyntaxGenerator.SearchRowById(row.RowId),
                        State.GetPositionIdsAtIndex(xBinding, row.RowIndex));
                    AddMessage(msg);
                    ignoreList.Add((row, colorId));
                    return true;
                }
                return false /* declared nowhere: SplitAuxTransferRow(row, needlePosition, lastRightPartUp) */;
            }
            return false /* declared nowhere: SplitRow(row, needlePosition, lastRightPartUp, colorId) */;
        }

        /// <summary>
        /// Pairs an aux transfer up row with the row after it, or a down row with the row before.
        /// It compares positions left and right of refPosFront, mapped across the beds by the main
        /// and additional racking values of both rows. Returns false for a row without aux
        /// transfer.
        /// </summary>
        private bool IsPositionInsideAuxTransfer(IRowData row, int refPosFront)
        {
            IRowData aux1, aux2;
            if (row.IsAnyAuxTransferUpInRow())
            {
                aux1 = row;
                aux2 = State.GetNextRow(row);
            }
            else if (row.IsAnyAuxTransferDownInRow())
            {
                aux2 = row;
                aux1 = State.GetPreviousRow(row);
            }
            else
                return false;

            var na_f1 = aux1.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            var na_r1 = aux1.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
            sbyte rack1 = aux1.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
            sbyte rack_f1 = aux1.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).Value ?? 0;
            sbyte rack_r1 = aux1.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).Value ?? 0;

            var rowPrev = State.GetPreviousRow(aux1);
            var na_alloc_f1 = rowPrev.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront);
            var na_alloc_r1 = rowPrev.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear);

            var na_f2 = aux2.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            var na_r2 = aux2.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
            sbyte rack2 = aux2.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
            sbyte rack_f2 = aux2.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).Value ?? 0;
            sbyte rack_r2 = aux2.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).Value ?? 0;

            // -1 means not found; each search keeps only its first hit, the one nearest
            // refPosFront.
            int leftXferFront = -1;
            int leftXferFrontFix = -1;
            int leftXferRear = -1;
            int rightXferFront = -1;
            int rightXferFrontFix = -1;
            int rightXferRear = -1;
            int leftXferFrontRearPos = -1;
            int leftXferFrontFixRearPos = -1;
            int leftXferRearFrontPos = -1;
            int rightXferFrontRearPos = -1;
            int rightXferFrontFixRearPos = -1;
            int rightXferRearFrontPos = -1;

            for (int posLp = refPosFront - 1; posLp >= 0; posLp--)
            {
                // Rear needle opposite front needle posLp under the first row's racking.
                var dependendPosRear = posLp - rack1;

                if (true /* other version: na_alloc_f1[posLp] != NeedleAllocationId.NOP */)
                {
                    if (dependendPosRear >= 0 && dependendPosRear < State.NrOfNeedles && leftXferFront < 0)
                    {
                        if (false /* other version: na_f1[posLp] == NeedleActionId.XferToFront */ || false /* other version: na_f1[posLp] == NeedleActionId.XferToBoth */)
                        {
                            leftXferFront = posLp;
                            leftXferFrontRearPos = dependendPosRear;
                        }
                    }

                    var dependendPosRearFix = posLp - rack_r1;
                    if (dependendPosRearFix >= 0 && dependendPosRearFix < State.NrOfNeedles && leftXferFrontFix < 0)
                    {
                        if (false /* other version: na_f1[posLp] == NeedleActionId.XferToRear */ || false /* other version: na_f1[posLp] == NeedleActionId.HoldToBack */)
                        {
                            leftXferFrontFix = posLp;
                            leftXferFrontFixRearPos = dependendPosRearFix;
                        }
                    }
                }
                if (dependendPosRear >= 0 && dependendPosRear < State.NrOfNeedles && true /* other version: na_alloc_r1[dependendPosRear] != NeedleAllocationId.NOP */)
                {
                    var dependendPosFrontFix = posLp - rack_f1;
                    if (dependendPosFrontFix >= 0 && dependendPosFrontFix < State.NrOfNeedles && leftXferRear < 0)
                    {
                        if (false /* other version: na_r1[dependendPosRear] == NeedleActionId.XferToRear */ || false /* other version: na_r1[dependendPosRear] == NeedleActionId.HoldToBack */)
                        {
                            leftXferRear = posLp;
                            leftXferRearFrontPos = dependendPosFrontFix;
                        }
                    }
                }
            }

            for (int posLp = refPosFront + 1; posLp < State.NrOfNeedles; posLp++)
            {
                var dependendPosRear = posLp - rack1;

                if (true /* other version: na_alloc_f1[posLp] != NeedleAllocationId.NOP */)
                {
                    if (dependendPosRear >= 0 && dependendPosRear < State.NrOfNeedles && rightXferFront < 0)
                    {
                        if (false /* other version: na_f1[posLp] == NeedleActionId.XferToFront */ || false /* other version: na_f1[posLp] == NeedleActionId.XferToBoth */)
                        {
                            rightXferFront = posLp;
                            rightXferFrontRearPos = dependendPosRear;
                        }
                    }

                    var dependendPosRearFix = posLp - rack_r1;
                    if (dependendPosRearFix >= 0 && dependendPosRearFix < State.NrOfNeedles && rightXferFrontFix < 0)
                    {
                        if (false /* other version: na_f1[posLp] == NeedleActionId.XferToRear */ || false /* other version: na_f1[posLp] == NeedleActionId.HoldToBack */)
                        {
                            rightXferFrontFix = posLp;
                            rightXferFrontFixRearPos = dependendPosRearFix;
                        }
                    }
                }
                if (dependendPosRear >= 0 && dependendPosRear < State.NrOfNeedles && true /* other version: na_alloc_r1[dependendPosRear] != NeedleAllocationId.NOP */)
                {
                    var dependendPosFrontFix = posLp - rack_f1;
                    if (dependendPosFrontFix >= 0 && dependendPosFrontFix < State.NrOfNeedles && rightXferRear < 0)
                    {
                        if (false /* other version: na_r1[dependendPosRear] == NeedleActionId.XferToRear */ || false /* other version: na_r1[dependendPosRear] == NeedleActionId.HoldToBack */)
                        {
                            rightXferRear = posLp;
                            rightXferRearFrontPos = dependendPosFrontFix;
                        }
                    }
                }
            }

            if (leftXferFrontRearPos > 0 || rightXferFrontRearPos > 0)
            {
                //check collision with transfer (trans becomes side parameter) check only if more left/right as from needle position
                if (rack1 - rack2 < 0)
                {
                    if (leftXferFrontRearPos > 0 && (false /* other version: na_r2[leftXferFrontRearPos] == NeedleActionId.XferToFront */ || false /* other version: na_r2[leftXferFrontRearPos] == NeedleActionId.XferToBoth */))
                    {
                        var dependendPosStatePref = leftXferFrontRearPos + rack2;
                        if (leftXferFront < refPosFront && dependendPosStatePref > refPosFront)
                            return true;
                    }
                }
                else if (rightXferFrontRearPos > 0)
                {
                    if (false /* other version: na_r2[rightXferFrontRearPos] == NeedleActionId.XferToFront */ || false /* other version: na_r2[rightXferFrontRearPos] == NeedleActionId.XferToBoth */)
                    {
                        var dependendPosStatePref = rightXferFrontRearPos + rack2;
                        if (rightXferFront > refPosFront && dependendPosStatePref < refPosFront)
                            return true;
                    }
                }
            }

            if (leftXferFrontFixRearPos > 0 || rightXferFrontFixRearPos > 0)
            {
                //check collsion for fixed needle (no trans becomes points to UL0 for priority)
                if (rack_r1 - rack_r2 < 0)
                {
                    if (leftXferFrontFixRearPos > 0)
                    {
                        var dependendPosStatePref = leftXferFrontFixRearPos + rack_r2;
                        if ((false /* other version: na_f2[dependendPosStatePref] == NeedleActionId.ClearanceCam */ || na_f2[dependendPosStatePref] == NeedleActionId.Float)
                            && (leftXferFrontFix < refPosFront && dependendPosStatePref > refPosFront))
                            return true;
                    }
                }
                else if (rightXferFrontFixRearPos > 0)
                {
                    var dependendPosStatePref = rightXferFrontFixRearPos + rack_r2;
                    if (false /* other version: na_f2[dependendPosStatePref] == NeedleActionId.ClearanceCam */ || na_f2[dependendPosStatePref] == NeedleActionId.Float)
                    {
                        if (rightXferFrontFix > refPosFront && dependendPosStatePref < refPosFront)
                            return true;
                    }
                }
            }

            if (leftXferRearFrontPos > 0 || rightXferRearFrontPos > 0)
            {
                if (rack_f1 - rack_f2 < 0)
                {
                    if (leftXferRearFrontPos > 0)
                    {
                        var posRear2 = leftXferRearFrontPos + rack_f2 - rack2;
                        if (false /* other version: na_r2[posRear2] == NeedleActionId.ClearanceCam */ || na_r2[posRear2] == NeedleActionId.Float)
                        {
                            var dependendPosStatePref = posRear2 + rack2;
                            if (leftXferRear < refPosFront && dependendPosStatePref > refPosFront)
                                return true;
                        }
                    }
                    else
                    {
                        var posRear2 = rightXferRearFrontPos + rack_f2 - rack2;
                        if (false /* other version: na_r2[posRear2] == NeedleActionId.ClearanceCam */ || na_r2[posRear2] == NeedleActionId.Float)
                        {
                            var dependendPosStatePref = posRear2 + rack2;
                            if (rightXferRear > refPosFront && dependendPosStatePref < refPosFront)
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Copies entries by reference, so several rows share one YcKickData object and a change to
        /// it shows in all of them; the repair paths copy with new YcKickData(...) before changing
        /// fields.
        /// </summary>
        private void DuplicateKickedMetaData(Dictionary<Key16, YcKickData> srcKickMetaDict,
            Dictionary<Key16, YcKickData> dstKickMetaDict)
        {
            foreach (Key16 ycToCopy in srcKickMetaDict.Keys)
            {
                dstKickMetaDict[ycToCopy] = srcKickMetaDict[ycToCopy];
            }
        }

        private static bool RangesOverlap(int range1Left, int range1Right, int range2Left, int range2Right)
        {
            if (range1Left >= range2Left && range1Left <= range2Right)
                return true;
            if (range1Right >= range2Left && range1Right <= range2Right)
                return true;
            if (range1Left <= range2Left && range1Right >= range2Right)
                return true;
            return false;
        }

        /// <summary>
        /// Tests whether a kick can be applied in row. It rewinds the calculator to the row before
        /// (before the previous row for an aux transfer down row), writes the kick into the
        /// carrier's current state as a new move or, with appendMovement, as an extension, and
        /// recalculates. A raise in the range in that row, or in the row after an aux up, blocks
        /// it; for collision kicks so does a raise between the blocking carrier's target and its
        /// clearance. The calculator and stateDict stay in this trial state; callers use
        /// RestoreYcState before editing.
        /// </summary>
        private bool IsMovementPossible(IRowData row, IControlDataYcRw ycToMove, YcKickData kickData,
            Dictionary<Key16, YcBindingMetaData> currentRowBindingDict, bool restoreSwivelState, bool appendMovement, bool skipAdfMoveBackCheck,
            bool isPresserFoodUsed = false)
        {
            YarnCarrierState ycStateTemp = null;
            YarnCarrierState ycPrevStateTemp = null;
            var rowHelperPrev = row;
            if (row.IsAnyAuxTransferDownInRow())
            {
                rowHelperPrev = State.GetPreviousRow(row);
            }
            // The first row has no row before it to check.
            if (rowHelperPrev.RowIndex <= 0)
                return true;
            // appendMovement needs this row's current state, so it is copied before the rewind
            // overwrites it.
            if (appendMovement)
            {
                ycStateTemp = new YarnCarrierState();
                ycPrevStateTemp = new YarnCarrierState();
                stateDict[ycToMove.YcColorKey].current.CopyTo(ycStateTemp);
                stateDict[ycToMove.YcColorKey].prev.CopyTo(ycPrevStateTemp);
            }
            // During an aux move back collision the state is not rewound.
            if (!isAfdMoveBackCollision)
                RestoreYcState(rowHelperPrev.RowIndex - 1);
            // A carrier unknown to the calculator gets an empty state entry.
            if (!stateDict.TryGetValue(ycToMove.YcColorKey, out var ycState))
            {
                ycState = new YcStateContainer();
                ycState.current = new YarnCarrierState();
                ycState.prev = new YarnCarrierState();
                stateDict[ycToMove.YcColorKey] = ycState;
            }

            if (appendMovement)
            {
                ycStateTemp.CopyTo(ycState.current);
                ycPrevStateTemp.CopyTo(ycState.prev);
                if (ycState.current.LeftToRight)
                {
                    ycState.current.MoveTo = kickData.floatTo;
                }
                else
                {
                    ycState.current.MoveTo = kickData.floatFrom;
                }
            }
            else
            {
                // New move from floatFrom to floatTo in the kick direction; swiveled only when
                // restoring the swivel state; no correction.
                ycState.current.MoveFrom = kickData.leftToRight ? kickData.floatFrom : kickData.floatTo;
                ycState.current.MoveTo = kickData.leftToRight ? kickData.floatTo : kickData.floatFrom;
                ycState.current.LeftToRight = kickData.leftToRight;
                ycState.current.Swiveled = restoreSwivelState && kickData.wasSwiveled;
                ycState.current.CorrectionValueLeftDeziNic = 0;
                ycState.current.CorrectionValueRightDeziNic = 0;
            }
            // Raise markers are cleared so CalculateVirtualPosition recomputes them.
            ycState.current.FirstRaisedNeedle = int.MinValue;
            ycState.current.LastRaisedNeedle = int.MinValue;

            overrunCalculator.CalculateVirtualPosition(ycToMove.YcColorKey);
            int bindingPos, needleCollisionPos;
            if (!ycState.current.Swiveled && !GetRangeToCheck(rowHelperPrev, kickData,
                                     ycToMove.YcColorKey, appendMovement, out var ranges))
            {
                var bindingPosOfYc = int.MinValue;
                // With a presser foot, the carrier's binding needle from the given dictionary may
                // raise.
                if (isPresserFoodUsed && currentRowBindingDict != null && currentRowBindingDict.ContainsKey(ycToMove.YcColorKey))
                    bindingPosOfYc = currentRowBindingDict[ycToMove.YcColorKey].needlePos;
                if (CheckNeedleRaise(rowHelperPrev, ranges, out bindingPos,
                                             out needleCollisionPos, true, bindingPosOfYc))
                    return false;

                // After an aux transfer up row, the next row is checked too.
                if (rowHelperPrev.IsAnyAuxTransferUpInRow())
                {
                    var ls_Row = State.GetNextRow(rowHelperPrev);
                    if (CheckNeedleRaise(ls_Row, ranges, out var bindingPosBehind, out needleCollisionPos, true, bindingPosOfYc))
                        if (ycState.current.Swiveled)
                        {
                            if (bindingPosBehind != int.MinValue)
                                return false;
                        }
                        else
                            return false;
                }
            }


            if (kickData.kickedByCollision &&
                overrunCalculator.CheckYcCollision(ycToMove.YcColorKey,
                    out YarnCarrierCollisionInfo collInfo, skipAdfMoveBackCheck))
            {
                // the movement to the collided position should not be affected by conditions of the previous row
                var ls_yc = stateDict[collInfo.blockingYc];
                // For two kicks between the same pair of carriers, the movement is refused if the
                // blocking carrier moves the other way, is itself kicked, and moved at most one
                // row before.
                var blockingRowKickMetaDict = (Dictionary<Key16, YcKickData>)ls_yc.current.RowMoved.MetaData.GetCustomMetaData("YcKickDataDict").Value;

                // triple movement of 2 ycs possible
                if (kickData.leftToRight != ls_yc.current.LeftToRight && blockingRowKickMetaDict.ContainsKey(collInfo.blockingYc) &&
                    (rowHelperPrev.RowIndex - ls_yc.current.RowMoved.RowIndex <= 1))
                    return false;

                var bindingDict = (Dictionary<Key16, YcBindingMetaData>)State.GetRowByIndex(appendMovement ? row.RowIndex : row.RowIndex - 1)
                                                                    .MetaData.GetCustomMetaData("BindingDict").Value;

                // Target of the blocking carrier: its binding needle (racking added on the rear
                // bed) when known, else its MoveTo.
                var movingYcTargetPos = ls_yc.current.MoveTo;
                if (bindingDict.ContainsKey(collInfo.blockingYc))
                {
                    if (bindingDict[collInfo.blockingYc].onRearBed)
                    {
                        var rackingItem = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                        movingYcTargetPos = bindingDict[collInfo.blockingYc].needlePos + (rackingItem.Value ?? 0);
                    }
                    else
                    {
                        movingYcTargetPos = bindingDict[collInfo.blockingYc].needlePos;
                    }
                }

                // The binding range spans from the target to a needle keeping at least twice the
                // default overrun (swiveled or not) plus a margin. Example, blocking carrier
                // moving right: position needle 100 and additionalDistance 3 give 97. With target
                // 105 and distance 10, 105 - 97 = 8 < 10 gives 95; if the margin converts to 1
                // needle, 94, so the range is 94..105.
                var distanceAggr = converter.Nic32RangeToNeedle(6, RoundingType.RoundUp);
                int distance;
                if (ycState.current.Swiveled)
                {
                    distance = converter.Nic32RangeToNeedle((int)defOvDict[collInfo.blockingYc].SwiveledNic * 2, RoundingType.RoundUp);
                }
                else
                {
                    distance = converter.Nic32RangeToNeedle((int)defOvDict[collInfo.blockingYc].NotSwiveledNic * 2, RoundingType.RoundUp);
                }

                int newPosition;
                if (ls_yc.current.LeftToRight)
                {
                    newPosition = converter.Nic32PositionToNeedle(ls_yc.current.AbsolutePosNic32, RoundingType.RoundDown) - collInfo.additionalDistance;
                    if (movingYcTargetPos - newPosition < distance)
                        newPosition = movingYcTargetPos - distance;
                    newPosition = newPosition - distanceAggr;
                }
                else
                {
                    newPosition = converter.Nic32PositionToNeedle(ls_yc.current.AbsolutePosNic32, RoundingType.RoundUp) + collInfo.additionalDistance;
                    if (newPosition - movingYcTargetPos < distance)
                        newPosition = movingYcTargetPos + distance;
                    newPosition = newPosition + distanceAggr;
                }

                ranges.bindingRangeBegin = Math.Min(movingYcTargetPos, newPosition);
                ranges.bindingRangeEnd = Math.Max(movingYcTargetPos, newPosition);
                ranges.needleCollisionRangeEnd = ranges.needleCollisionRangeBegin = int.MinValue;
                // Only the binding range is checked here.
                ranges.additionalKawRangeEnd = ranges.additionalKawRangeBegin = 0;

                int bindingPosOfYcHlp = int.MinValue;
                if (isPresserFoodUsed && currentRowBindingDict != null && currentRowBindingDict.ContainsKey(ycToMove.YcColorKey))
                    bindingPosOfYcHlp = currentRowBindingDict[ycToMove.YcColorKey].needlePos;

                if (CheckNeedleRaise(rowHelperPrev, ranges, out bindingPos, out needleCollisionPos, true, bindingPosOfYcHlp))
                    return false;

                return true;
            }

            return true;
        }

        /// <summary>
        /// Overload using the carrier's current state.
        /// </summary>
        private bool GetRangeToCheck(IRowData row, YcKickData kickData,
            Key16 colorId, bool appendMovement, out CollisionRanges ranges)
        {
            var ycState = stateDict[colorId].current;
            return GetRangeToCheck(ycState, row, kickData, colorId, appendMovement, out ranges);
        }

        /// <summary>
        /// Range for a kicked carrier. The collision range comes from the state, and the binding
        /// range lies between where the carrier must go and its current needle, shrunk by the
        /// control column offset. Returns true without a binding range when the column forbids
        /// kicking, false otherwise.
        /// </summary>
        private bool GetRangeToCheck(YarnCarrierState ycState, IRowData row, YcKickData kickData,
            Key16 colorId, bool appendMovement, out CollisionRanges ranges)
        {
            ranges.needleCollisionRangeBegin = ycState.NeedleCollisionRangeBegin;
            ranges.needleCollisionRangeEnd = ycState.NeedleCollisionRangeEnd;
            GetControlColumnData(ycState.RowMoved, out var ccRestrictions);
            if (ccRestrictions.dontKick)
            {
                ranges.additionalKawRangeBegin = int.MinValue;
                ranges.additionalKawRangeEnd = int.MinValue;
                ranges.bindingRangeBegin = int.MinValue;
                ranges.bindingRangeEnd = int.MinValue;
                return true;
            }

            // Binding data come from the row before, or from row itself when extending its move.
            var bindingDict = (Dictionary<Key16, YcBindingMetaData>)State.GetRowByIndex(appendMovement ? row.RowIndex : row.RowIndex - 1).MetaData.GetCustomMetaData("BindingDict").Value;

            sbyte rackingValue = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
            var moveYcTo = ycState.MoveTo;

            if (bindingDict.ContainsKey(colorId))
            {
                if (bindingDict[colorId].onRearBed)
                {
                    moveYcTo = bindingDict[colorId].needlePos + rackingValue;
                }
                else
                {
                    moveYcTo = bindingDict[colorId].needlePos;
                }
            }

            // A move back onto the original direction uses the plain offsets, the reversed
            // direction the KickedBack ones. Transfer and deliver rows use transfer offsets, knit
            // rows knit-over offsets, other rows none.
            var movingBackToOriginalTrack = ycState.LeftToRight == kickData.originalLeftToRight;
            var ccRestrict = 0;
            if (row.IsTransferRow || row.IsDeliverOrCastOffFloatRow)
            {
                ccRestrict = movingBackToOriginalTrack ? ccRestrictions.transferRange : ccRestrictions.transferRangeKickedBack;
            }
            else if (row.IsKnitRow)
            {
                ccRestrict = movingBackToOriginalTrack ? ccRestrictions.knitOverRange : ccRestrictions.knitOverRangeKickedBack;
            }

            var nicPositionOfYarnCarrier = converter.Nic32PositionToNeedle(ycState.AbsolutePosNic32, RoundingType.RoundCommercial);

            // Back to original, left to right: from one past the further of target and original
            // position (plus racking), plus the offset, up to the current needle, at least one
            // needle. Example: target 50, original 48, racking 2 and offset 0 give begin 51;
            // current needle 60 gives 51..60.
            if (movingBackToOriginalTrack)
            {
                if (kickData.originalLeftToRight)
                {
                    ranges.bindingRangeBegin = Math.Max(moveYcTo, kickData.originalPosition + rackingValue) + 1 + ccRestrict;
                    ranges.bindingRangeEnd = Math.Max(nicPositionOfYarnCarrier, ranges.bindingRangeBegin);
                    ranges.additionalKawRangeBegin = int.MinValue;
                    ranges.additionalKawRangeEnd = int.MinValue;
                }
                else
                {
                    ranges.bindingRangeEnd = Math.Min(moveYcTo, kickData.originalPosition + rackingValue) - 1 - ccRestrict;
                    ranges.bindingRangeBegin = Math.Min(ranges.bindingRangeEnd, nicPositionOfYarnCarrier);
                    ranges.additionalKawRangeBegin = int.MinValue;
                    ranges.additionalKawRangeEnd = int.MinValue;
                }
            }
            else
            {
                // Reversed direction: between the target, shifted by one needle depending on
                // rightOfNeedle, and the current needle. The offset trims the start for an
                // original right-to-left move and the end for an original left-to-right move.
                if (!kickData.originalLeftToRight)
                {
                    int addPos = bindingDict[colorId].rightOfNeedle ? 1 : 0;
                    ranges.bindingRangeBegin = Math.Min(moveYcTo + addPos, nicPositionOfYarnCarrier) + ccRestrict;
                    ranges.bindingRangeEnd = Math.Max(moveYcTo + addPos, nicPositionOfYarnCarrier);
                    ranges.additionalKawRangeBegin = int.MinValue;
                    ranges.additionalKawRangeEnd = int.MinValue;
                }
                else
                {
                    int addPos = bindingDict[colorId].rightOfNeedle ? 0 : 1;
                    ranges.bindingRangeBegin = Math.Min(moveYcTo - addPos, nicPositionOfYarnCarrier);
                    ranges.bindingRangeEnd = Math.Max(moveYcTo - addPos, nicPositionOfYarnCarrier) - ccRestrict;
                    ranges.additionalKawRangeBegin = int.MinValue;
                    ranges.additionalKawRangeEnd = int.MinValue;
                }
            }

            return false;
        }

        /// <summary>
        /// Binding range for a carrier that did not move this row: the part of its way from the
        /// current needle to the binding target not already covered by its cumulated float. If it
        /// already passed the target, the range runs from beyond the target, shrunk by the offset,
        /// to its needle. Returns true with nothing to check for row 0 or a no-kick column.
        /// </summary>
        public bool GetRangeToCheck(IRowData row, Key16 colorId, YcStateContainer ycState, out CollisionRanges ranges)
        {
            var rackingRear = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
            if (row.RowIndex < 1)
            {
                ranges.needleCollisionRangeBegin = int.MinValue;
                ranges.needleCollisionRangeEnd = int.MinValue;
                ranges.additionalKawRangeBegin = int.MinValue;
                ranges.additionalKawRangeEnd = int.MinValue;
                ranges.bindingRangeBegin = int.MinValue;
                ranges.bindingRangeEnd = int.MinValue;
                return true;
            }

            var bindingDict = (Dictionary<Key16, YcBindingMetaData>)row.MetaData.GetCustomMetaData("BindingDict").Value;

            // needle collision
            ranges.needleCollisionRangeBegin = ycState.current.NeedleCollisionRangeBegin;
            ranges.needleCollisionRangeEnd = ycState.current.NeedleCollisionRangeEnd;
            GetControlColumnData(ycState.current.RowMoved, out var ccRestrictions);
            if (ccRestrictions.dontKick)
            {
                ranges.additionalKawRangeBegin = int.MinValue;
                ranges.additionalKawRangeEnd = int.MinValue;
                ranges.bindingRangeBegin = int.MinValue;
                ranges.bindingRangeEnd = int.MinValue;
                return true;
            }

            var ccRestrict = 0;
            if (row.IsTransferRow || row.IsDeliverOrCastOffFloatRow)
            {
                ccRestrict = ccRestrictions.transferRange;
            }
            else if (row.IsKnitRow)
            {
                ccRestrict = ccRestrictions.knitOverRange;
            }

            var moveYcTo = ycState.current.MoveTo;
            if (bindingDict.ContainsKey(colorId))
            {
                if (bindingDict[colorId].onRearBed)
                {
                    moveYcTo = bindingDict[colorId].needlePos + (rackingRear.Value ?? 0);
                }
                else
                {
                    moveYcTo = bindingDict[colorId].needlePos;
                }
            }

            // binding & wing needle range
            var nicPositionOfYarnCarrier = converter.Nic32PositionToNeedle(ycState.current.AbsolutePosNic32, RoundingType.RoundCommercial);
            // Example, left to right: current needle 40, target 60 and cumulated float 35..50 give
            // 51..59. A float 35..70 covers it all and leaves no range; a float 45..70 gives
            // 40..44.
            if (ycState.current.LeftToRight)
            {
                if (moveYcTo > nicPositionOfYarnCarrier)
                {
                    if (ycState.current.CumulatedFloatRangeLeft != int.MinValue)
                    {
                        if (ycState.current.CumulatedFloatRangeLeft <= nicPositionOfYarnCarrier)
                        {
                            if (ycState.current.CumulatedFloatRangeRight >= moveYcTo)
                            {
                                ranges.bindingRangeBegin = int.MinValue;
                                ranges.bindingRangeEnd = int.MinValue;
                            }
                            else
                            {
                                ranges.bindingRangeBegin = Math.Max(ycState.current.CumulatedFloatRangeRight + 1, nicPositionOfYarnCarrier);
                                ranges.bindingRangeEnd = moveYcTo - 1;
                            }
                        }
                        else
                        {
                            if (ycState.current.CumulatedFloatRangeRight >= moveYcTo)
                            {
                                ranges.bindingRangeBegin = nicPositionOfYarnCarrier;
                                ranges.bindingRangeEnd = Math.Min(moveYcTo - 1, ycState.current.CumulatedFloatRangeLeft - 1);
                            }
                            else
                            {
                                ranges.bindingRangeBegin = nicPositionOfYarnCarrier;
                                ranges.bindingRangeEnd = moveYcTo - 1;
                            }
                        }
                    }
                    else
                    {
                        ranges.bindingRangeBegin = nicPositionOfYarnCarrier;
                        ranges.bindingRangeEnd = moveYcTo - 1;
                    }
                }
                else
                {
                    // Past the target: from one beyond the larger of target and MoveTo, plus the
                    // offset, up to the current needle, or just that one needle.
                    ranges.bindingRangeBegin = Math.Max(moveYcTo, ycState.current.MoveTo) + 1 + ccRestrict;
                    ranges.bindingRangeEnd = Math.Max(nicPositionOfYarnCarrier, ranges.bindingRangeBegin);
                }

                ranges.additionalKawRangeBegin = int.MinValue;
                ranges.additionalKawRangeEnd = int.MinValue;
            }
            else
            {
                // Right to left mirrors this: the range runs from one past the target to the
                // current needle, minus the cumulated float.
                if (moveYcTo < nicPositionOfYarnCarrier)
                {
                    if (ycState.current.CumulatedFloatRangeLeft != int.MinValue)
                    {
                        if (ycState.current.CumulatedFloatRangeLeft <= moveYcTo)
                        {
                            if (ycState.current.CumulatedFloatRangeRight >= nicPositionOfYarnCarrier)
                            {
                                ranges.bindingRangeBegin = int.MinValue;
                                ranges.bindingRangeEnd = int.MinValue;
                            }
                            else
                            {
                                ranges.bindingRangeBegin = Math.Max(moveYcTo + 1, ycState.current.CumulatedFloatRangeRight + 1);
                                ranges.bindingRangeEnd = nicPositionOfYarnCarrier;
                            }
                        }
                        else
                        {
                            if (ycState.current.CumulatedFloatRangeRight >= nicPositionOfYarnCarrier)
                            {
                                ranges.bindingRangeBegin = moveYcTo + 1;
                                ranges.bindingRangeEnd = Math.Min(nicPositionOfYarnCarrier, ycState.current.CumulatedFloatRangeLeft - 1);
                            }
                            else
                            {
                                ranges.bindingRangeBegin = moveYcTo + 1;
                                ranges.bindingRangeEnd = nicPositionOfYarnCarrier;
                            }
                        }
                    }
                    else
                    {
                        ranges.bindingRangeBegin = moveYcTo + 1;
                        ranges.bindingRangeEnd = nicPositionOfYarnCarrier;
                    }
                }
                else
                {
                    ranges.bindingRangeEnd = Math.Min(moveYcTo, ycState.current.MoveTo) - 1 - ccRestrict;
                    ranges.bindingRangeBegin = Math.Min(nicPositionOfYarnCarrier, ranges.bindingRangeEnd);
                }

                ranges.additionalKawRangeBegin = int.MinValue;
                ranges.additionalKawRangeEnd = int.MinValue;
            }

            return false;
        }

        /// <summary>
        /// Removes the carrier's kick from startRowIndex down, stopping at the first row without a
        /// kick dictionary or without the entry, so only the contiguous run is cleared.
        /// </summary>
        private void RemoveFromKickedMetaData(int startRowIndex, Key16 colorIdColl)
        {
            for (int rowIndex = startRowIndex; rowIndex < State.NrOfRows; rowIndex++)
            {
                IRowData row = State.GetRowByIndex(rowIndex);
                var kickMetaInfo2 = row.MetaData.GetCustomMetaData("YcKickDataDict");
                if (kickMetaInfo2 == null)
                    break;

                var kickMetaData = (Dictionary<Key16, YcKickData>)kickMetaInfo2.Value;
                if (!kickMetaData.Remove(colorIdColl))
                    break;

                row.MetaData.SetCustomMetaData("YcKickDataDict", new CustomMetaDataItem { Value = kickMetaData });
            }
        }

        /// <summary>
        /// Stores the kick from startRowIndex down until a later row where the carrier appears in
        /// the carrier list (that row still gets it) or a row without a dictionary. Every row gets
        /// the same object.
        /// </summary>
        private void InsertToKickedMetaData(int startRowIndex, Key16 colorIdColl, YcKickData ycKickData)
        {
            for (int rowIndex = startRowIndex; rowIndex < State.NrOfRows; rowIndex++)
            {
                IRowData row = State.GetRowByIndex(rowIndex);
                var ycs = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                var kickMetaInfo2 = row.MetaData.GetCustomMetaData("YcKickDataDict");
                if (kickMetaInfo2 == null)
                    break;

                var kickMetaData = (Dictionary<Key16, YcKickData>)kickMetaInfo2.Value;
                kickMetaData[colorIdColl] = ycKickData;
                row.MetaData.SetCustomMetaData("YcKickDataDict", new CustomMetaDataItem { Value = kickMetaData });

                if (rowIndex != startRowIndex)
                {
                    if (ycs.Any(y => y.YcColorKey.Key == colorIdColl.Key))
                        break;
                }
            }
        }

        private bool IsAutarkicYarnCarrier(Key16 colorId)
        {
            var ycItem = tableYc[colorId];
            return ycItem.YarnCarrierType == YcType.Autarkic;
        }

        private bool IsWarpYarnCarrier(Key16 colorId)
        {
            var ycItem = tableYc[colorId];
            return (ycItem.YarnCarrierType == YcType.AutarcWarp1Inch || ycItem.YarnCarrierType == YcType.AutarcWarp2Inch ||
                    ycItem.YarnCarrierType == YcType.AutarcWarpHole);
        }

        /// <summary>
        /// Walks rows from searchBeginIndex up or down while they carry the cycle, and records the
        /// first and last rows containing the carrier. Searching up, lowestRow is the first hit and
        /// highestRow the last; searching down, the other way round. Example: down from 20 with the
        /// cycle in rows 20..15 and the carrier in 18 and 16 gives highest 18 and lowest 16.
        /// Returns whether any row had the carrier.
        /// </summary>
        private bool FindYcInsideCycle(Key16 cycle, Key16 yc, int searchBeginIndex, bool searchUpwards, out IRowData lowestRow, out IRowData highestRow)
        {
            lowestRow = null;
            highestRow = null;

            int searchBreakCondition = searchUpwards ? State.NrOfRows : -1;
            int searchDirection = searchUpwards ? 1 : -1;
            int searchPos = searchBeginIndex;

            while (searchPos != searchBreakCondition)
            {
                var rowHlp = State.GetRowByIndex(searchPos);
                var ycHlp = rowHlp.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                if (!rowHlp.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys.Contains(cycle))
                    break;

                if (ycHlp.Any(y => y.YcColorKey.Key == yc.Key))
                {
                    if (lowestRow == null)
                    {
                        highestRow = lowestRow = rowHlp;
                    }
                    else
                    {
                        if (searchUpwards)
                            highestRow = rowHlp;
                        else
                            lowestRow = rowHlp;
                    }
                }
                searchPos += searchDirection;
            }


            return lowestRow != null;
        }

        /// <summary>
        /// Final check after all repairs. It re-initializes the calculator and replays every row.
        /// For rows with a parked presser foot it collects carriers whose move here started from a
        /// swiveled state, and unswiveled carriers standing between the left range end and right
        /// range begin of track group 0. Adds one message per kind; true when anything was found.
        /// </summary>
        private bool AnyYcCollisionWithPresserFoot()
        {
            var ycListRow = new List<string>();
            var ycListColumn = new List<string>();
            var ycIdsColumn = new List<(uint?, uint, ControlDataKind?)>();
            var ycIdsRow = new List<(uint?, uint, ControlDataKind?)>();

            overrunCalculator.Initialize();
            // Local stateDict of the re-initialized calculator, hiding the field.
            var stateDict = overrunCalculator.GetCurrentYcState();

            // search collisions with presser foot
            for (int rowIndex = 0; rowIndex < State.NrOfRows; rowIndex++)
            {
                var row = State.GetRowByIndex(rowIndex);
                var sly = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                var carriageDir = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                overrunCalculator.Start(rowIndex, rowIndex);

                var parkingOfW = false;
                var parkingOfE = false;
                if (presserFootType == Phx.Components.Data.PatternData.Machine.PresserFootType.TypeW || presserFootType == Phx.Components.Data.PatternData.Machine.PresserFootType.TypeWK)
                {
                    parkingOfW = !row.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW).IsAuto;
                    parkingOfE = !row.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE).IsAuto;
                }

                if (parkingOfW || parkingOfE)
                {
                    var custMetaData = (ShapeBorderMetaData)row.MetaData.GetCustomMetaData("ShapeBorderMetaData").Value;
                    for (int fabricPiece = 0; fabricPiece < custMetaData.ShapeEdgesLeft.Length; fabricPiece++)
                    {
                        // Per fabric piece the widest zone of W and E: the lower left range end
                        // and the higher right range begin.
                        var leftRangeEnd = Math.Min(parkingOfW ? overrunCalculator.WPresserFootRanges(0, fabricPiece).Parking.LeftRangeEndNic32 : int.MaxValue,
                                                    parkingOfE ? overrunCalculator.EPresserFootRanges(0, fabricPiece).Parking.LeftRangeEndNic32 : int.MaxValue);
                        var rightRangeBegin = Math.Max(parkingOfW ? overrunCalculator.WPresserFootRanges(0, fabricPiece).Parking.RightRangeBeginNic32 : int.MinValue,
                                                       parkingOfE ? overrunCalculator.EPresserFootRanges(0, fabricPiece).Parking.RightRangeBeginNic32 : int.MinValue);

                        foreach (var key in stateDict.Keys)
                        {
                            var ycState = stateDict[key].current;
                            var ycStatePrev = stateDict[key].prev;

                            if (ycState.RowMoved.RowIndex == row.RowIndex && ycStatePrev.Swiveled)
                            {
                                (uint?, uint, ControlDataKind?) t = (State.GetColumnByIndex(ycState.MoveFrom).ColumnId, row.RowId, null);
                                ycIdsColumn.Add(t);
                                ycListColumn.Add(searchSyntaxGenerator.SearchRowById(row.RowId));
                            }

                            if (!ycState.Swiveled && ycState.AbsolutePosNic32 >= leftRangeEnd && ycState.AbsolutePosNic32 <= rightRangeBegin)
                            {
                                (uint?, uint, ControlDataKind?) t = (State.GetColumnByIndex(converter.Nic32PositionToNeedle(ycState.AbsolutePosNic32, RoundingType.RoundCommercial)).ColumnId, row.RowId, null);
                                ycIdsRow.Add(t);
                                ycListRow.Add(searchSyntaxGenerator.SearchRowById(row.RowId));
                            }
                        }
                    }
                }
            }

            if (ycListRow.Any())
            {
                var msg = new COP_YarnCarrierInsidePresserFootDownRangeMessage(State, ycListRow, ycIdsRow);
                AddMessage(msg);
            }

            if (ycListColumn.Any())
            {
                var msgcarry = new COP_CannotSwingBackInsidePresserFootDownRangeMessage(State, ycListColumn, ycIdsColumn);
                AddMessage(msgcarry);
            }

            if (ycListRow.Any() || ycListColumn.Any())
                return true;
            return false;
        }

        /// <summary>
        /// Replays the pattern again. In rows with W parking and 'IsInversePlating' metadata, a row
        /// without correction key, or whose key has a W down correction below 14, is switched to
        /// key 50, which is created or raised to 14 as needed. Each replaced key is reported once.
        /// </summary>
        private void SetESCI50()
        {
            overrunCalculator.Initialize();
            HashSet<Key16> fixedEscis = new HashSet<Key16>();
            Key16 minESCI = new Key16(50);

            // search collisions with presser foot
            for (int rowIndex = 0; rowIndex < State.NrOfRows; rowIndex++)
            {
                var row = State.GetRowByIndex(rowIndex);
                overrunCalculator.Start(rowIndex, rowIndex);

                var parkingOfW = false;
                var parkingOfE = false;
                if (presserFootType == Phx.Components.Data.PatternData.Machine.PresserFootType.TypeW || presserFootType == Phx.Components.Data.PatternData.Machine.PresserFootType.TypeWK)
                {
                    parkingOfW = !row.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW).IsAuto;
                    parkingOfE = !row.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE).IsAuto;
                }

                if (parkingOfW)
                {
                    var custData = row.MetaData.GetCustomMetaData("IsInversePlating");
                    if (custData != null && (bool)custData.Value == true)
                    {
                        var tablePresserFootCorrection = PatternProject.TablePresserFootCorrection;

                        var ps = row.GetOrDefault<IControlDataPresserFootCorrection>(ControlDataKind.PresserFootCorrection).GetWriteable();
                        int currentPresserFootCorrectionIndex = 0;
                        bool intervention = true;
                        // A row without key gets the replacement but no message.
                        if (ps.Key != null)
                        {
                            var psItem = tablePresserFootCorrection[(Key16)ps.Key];
                            currentPresserFootCorrectionIndex = psItem.GetWPresserFootDownCorrectionNic32(SinglePattern);
                            var dummy = psItem.GetWPresserFootUpCorrectionNic32(SinglePattern);
                            var dummy1 = psItem.GetEPresserFootDownCorrectionNic32(SinglePattern);
                            var dummy2 = psItem.GetEPresserFootUpCorrectionNic32(SinglePattern);

                            //Automatically change presser foot correction setting to interim value of 1.4 mm in case of using GC930K, Type W or WK and joint width < 1.4 mm
                            intervention = currentPresserFootCorrectionIndex < 14;

                            if (intervention)
                            {
                                if (!fixedEscis.Contains((Key16)ps.Key))
                                {
                                    var custDataShapeBorderMetaData = (ShapeBorderMetaData)row.MetaData.GetCustomMetaData("ShapeBorderMetaData").Value;

                                    string rowSearchSyntax = searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                                    var range = State.GetPositionIdsAtIndex(custDataShapeBorderMetaData.ShapeEdgesLeft[0], row.RowIndex);

                                    AddMessage(new COP_ESCIReplacedMessage((int)ps.Key.Value.Key, State, rowSearchSyntax, range));
                                    fixedEscis.Add((Key16)ps.Key);
                                }

                            }
                        }

                        if (intervention)
                        {
                            if (!tablePresserFootCorrection.ContainsKey(minESCI))
                            {
                                var newItem = tablePresserFootCorrection.CreateItem(minESCI);
                                (newItem.MainNode).WPresserFootDownCorrectionNic32 = 14;
                                (newItem.MainNode).WPresserFootUpCorrectionNic32 = 0;
                                (newItem.MainNode).EPresserFootDownCorrectionNic32 = 0;
                                (newItem.MainNode).EPresserFootUpCorrectionNic32 = 0;
                            }
                            else
                            {
                                var item = tablePresserFootCorrection[minESCI];

                                currentPresserFootCorrectionIndex = item.GetWPresserFootDownCorrectionNic32(SinglePattern);
                                if (currentPresserFootCorrectionIndex < 14)
                                {
                                    // The value is raised in this single pattern's node when there
                                    // is one, else in the main node.
                                    var subItem = (item.Nodes).FirstOrDefault(x => x.SinglePatternKey.Key == SinglePattern.Key.Key);
                                    if (subItem == null)
                                        item.MainNode.WPresserFootDownCorrectionNic32 = 14;
                                    else
                                        subItem.WPresserFootDownCorrectionNic32 = 14;
                                }
                            }

                            ps.SetKey(minESCI);
                            row.Set(ControlDataKind.PresserFootCorrection, ps);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Index of the fabric piece whose edges contain pos, searched from piece 1 on; -1 when
        /// none matches.
        /// </summary>
        private int GetFabricPieceNumberFromPosition(IRowData row, int pos)
        {
            ShapeBorderMetaData shapeData = (ShapeBorderMetaData)row.MetaData.GetCustomMetaData("ShapeBorderMetaData").Value;
            for (int i = 1; i < shapeData.ShapeEdgesLeft.Length; i++)
            {
                if (pos >= shapeData.ShapeEdgesLeft[i] && pos <= shapeData.ShapeEdgesRight[i])
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Post-pass for cycle markers, run where a cycle starts in a row. A carrier kicked in the
        /// row above gets the cycle added to the last row where it moved up to here, if it appears
        /// in only one row of that cycle and its kick data lacks the cycle.
        /// </summary>
        private void CheckCycles()
        {
            Dictionary<Key16, IRowData> leftTrackHlp = new Dictionary<Key16, IRowData>();
            for (int rowIndex = 1; rowIndex < State.NrOfRows; rowIndex++)
            {
                IRowData rowHlp = State.GetRowByIndex(rowIndex);
                IControlDataCycles cycleHlp = rowHlp.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                IRowData prevHlp = State.GetRowByIndex(rowIndex - 1);
                IControlDataCycles cycleHlpPrev = prevHlp.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                foreach (var yc in rowHlp.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs))
                {
                    var ycKey = yc.YcColorKey;
                    // Last row in which each carrier moved, up to and including this row.
                    leftTrackHlp[ycKey] = rowHlp;
                }

                Key16[] helper = cycleHlp.Keys.Except(cycleHlpPrev.Keys).ToArray();
                if (helper.Any())
                {
                    var improvements = (Dictionary<Key16, YcKickData>)prevHlp.MetaData.GetCustomMetaData("YcKickDataDict").Value;
                    // No kicks in the row above, so nothing to patch.
                    if (improvements.Count() == 0)
                        continue;
                    foreach (var helperKey in helper)
                    {
                        foreach (Key16 movKey in improvements.Keys)
                        {
                            if (FindYcInsideCycle(helperKey, movKey, rowIndex, true, out IRowData lowest, out IRowData highest))
                            {
                                if (lowest == highest)
                                {
                                    YcKickData data = improvements[movKey];
                                    if (!data.currentCycles.Keys.Contains(helperKey))
                                    {
                                        IControlDataCyclesRw cycles = leftTrackHlp[movKey].GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();
                                        cycles.Add(helperKey);
                                        leftTrackHlp[movKey].Set(ControlDataKind.Cycles, cycles);
                                        data.currentCycles = (IControlDataCycles)cycles;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the float-kick module once and caches it; a negative ValidOfVersion adds a message
        /// and sets invalidModule.
        /// </summary>
        private bool LoadAndLocalizeKe()
        {
            if (keFloatKick == null)
            {
                keFloatKick = shared.LoadAndLocalizeKe(Guid.Parse("ABE61EAC-3BAC-4DC7-8992-8C9A43AE7882"));
                if (keFloatKick.MetaData.ValidOfVersion < 0) //Check validity of module
                {
                    AddMessage(new COP_IvalidKnittingElementMessage(null));
                    invalidModule = true;
                    return false;
                }
            }
            return true;

        }

        /// <summary>
        /// When cycles end in currentRow, each carrier kicked in the row above is checked against
        /// the cycle span it lies in, in kick row order and skipping kicks of currentRow. If it
        /// moved past its start position between the span's rows, the kick is rebuilt as a move
        /// back. That move back goes into the row where it last moved when no raise blocks it, else
        /// a row is inserted above prevRow. Returns true and rewinds currentRowIndex after a
        /// change.
        /// </summary>
        private bool EvaluateCycleEnding(IRowData currentRow, IRowData prevRow, Dictionary<Key16, YcKickData> prevRowKickMetaDict, List<Key16> endedCycles, ref int currentRowIndex)
        {
            //evaluate the yarncarriers being moved in prior row (inserted movement done wrong)
            foreach (var ycKickInfo in prevRowKickMetaDict.OrderBy(e => State.GetRowByUid(e.Value.rowUidKicked).RowNumber))
            {
                YcKickData improvement = ycKickInfo.Value;
                if (improvement.rowUidKicked == currentRow.RowId)
                    continue;

                //check if move of ending cycle is overlapping an standard movement of a yc in between (overlapping_syntayx_cycleending)
                var multipleCyclesResolvable = false;
                // Narrowest span over the ended cycles the kick belongs to: the latest start row
                // and the earliest end row.
                var ycKey = ycKickInfo.Key;
                IRowData cycleStartRow = null;
                IRowData cycleEndRow = null;
                foreach (var endedCycle in endedCycles)
                {
                    // Kick data without cycles count for every ended cycle.
                    if (ycKickInfo.Value.currentCycles != null)
                        if (!ycKickInfo.Value.currentCycles.Keys.Contains(endedCycle))
                            continue;
                    IRowData startHlp, endHlp;
                    FindYcInsideCycle(endedCycle, ycKey, currentRowIndex - 1, false, out startHlp, out endHlp);
                    if (startHlp != null)
                    {
                        if (cycleStartRow == null || cycleStartRow.RowNumber < startHlp.RowNumber)
                            cycleStartRow = startHlp;
                    }
                    if (endHlp != null)
                    {
                        if (cycleEndRow == null || cycleEndRow.RowNumber > endHlp.RowNumber)
                            cycleEndRow = endHlp;
                    }
                }

                double colCheckPosHlp = 0;
                Dictionary<Key16, YcStateContainer> states = null;
                Dictionary<Key16, YcStateContainer> states2 = null;
                // Saved snapshots at span start and span end decide whether the kick can be
                // resolved.
                if (cycleStartRow != null && cycleEndRow != null)
                {
                    if (cycleStartRow != null)
                        overrunCalculator.GetSavedState(cycleStartRow.RowIndex, out states);
                    if (cycleEndRow != null)
                        overrunCalculator.GetSavedState(cycleEndRow.RowIndex, out states2);

                    if (states != null && states2 != null)
                    {
                        // Autarkic: resolvable when at the span end it stands beyond its start
                        // position in the start row's direction. Others: beyond one needle before
                        // MoveFrom, or moving the same way at both rows.
                        if (IsAutarkicYarnCarrier(ycKey))
                        {
                            colCheckPosHlp = states[ycKey].current.AbsoluteStartPosNic32;
                            if (states[ycKey].current.LeftToRight)
                            {
                                multipleCyclesResolvable = states2[ycKey].current.AbsolutePosNic32 > colCheckPosHlp;
                            }
                            else
                            {
                                multipleCyclesResolvable = states2[ycKey].current.AbsolutePosNic32 < colCheckPosHlp;
                            }
                        }
                        else
                        {
                            if (states[ycKey].current.LeftToRight)
                            {
                                colCheckPosHlp = converter.NeedlePositionToNic32(states[ycKey].current.MoveFrom - 1);
                                multipleCyclesResolvable = states2[ycKey].current.AbsolutePosNic32 > colCheckPosHlp;
                            }
                            else
                            {
                                colCheckPosHlp = converter.NeedlePositionToNic32(states[ycKey].current.MoveFrom + 1);
                                multipleCyclesResolvable = states2[ycKey].current.AbsolutePosNic32 < colCheckPosHlp;
                            }
                            multipleCyclesResolvable = multipleCyclesResolvable || states[ycKey].current.LeftToRight == states2[ycKey].current.LeftToRight;
                        }
                    }
                }

                //create new kick improvement with changed positions
                if (multipleCyclesResolvable)
                {
                    YcStateContainer ycState = stateDict[ycKickInfo.Key];
                    YcKickData newImprovement = new YcKickData(improvement);

                    bool ok;
                    // Autarkic: float from just past the current stop to the start position, or to
                    // the previous stop when it moved the same way before; accepted only if the
                    // direction matches the old kick.
                    if (IsAutarkicYarnCarrier(ycKey))
                    {
                        if (ycState.current.AbsolutePosNic32 < colCheckPosHlp)
                        {
                            newImprovement.leftToRight = true;
                            newImprovement.floatFrom = ycState.current.MoveTo + 1;
                            newImprovement.floatTo = converter.Nic32PositionToNeedle(colCheckPosHlp, RoundingType.RoundCommercial);
                            if (states[ycKey].prev.LeftToRight)
                            {
                                newImprovement.floatTo = states[ycKey].prev.MoveTo;
                            }
                        }
                        else
                        {
                            newImprovement.leftToRight = false;
                            newImprovement.floatFrom = converter.Nic32PositionToNeedle(colCheckPosHlp, RoundingType.RoundCommercial);
                            newImprovement.floatTo = ycState.current.MoveTo - 1;
                            if (!states[ycKey].prev.LeftToRight)
                            {
                                newImprovement.floatFrom = states[ycKey].prev.MoveTo;
                            }
                        }

                        ok = improvement.leftToRight == newImprovement.leftToRight;
                    }
                    else
                    {
                        // Others: MoveBackToOriginalPosition rewrites the float, and its result is
                        // the accept flag.
                        ok = MoveBackToOriginalPosition(newImprovement, ycState.current, currentRow, ycKickInfo.Key);
                    }

                    if (!checkOnly)
                    {
                        //move partial yarn carrier back to inserted position
                        if (ok)
                        {
                            // first search all not moved pass the previous row
                            var rowModBefore = ycState.current.RowMoved;
                            var moveBackPossible = true;
                            // A non-swiveled carrier is replayed with the new move in the row
                            // where it last moved. The move back is refused if a raise lies in its
                            // range in any row from there up to the row before currentRow.
                            if (!newImprovement.wasSwiveled)
                            {
                                RestoreYcState(rowModBefore.RowIndex - 1);

                                //check if ok
                                //no matter what it is knitting or transfer yarn carrier can be moved forward, but not behind first row where it has been backuped, because of affectation on not moved in pattern educated pass
                                overrunCalculator.RestoreNativeShapeBordersFromMetaData(rowModBefore);
                                ycState.current.MoveFrom = newImprovement.leftToRight ? newImprovement.floatFrom : newImprovement.floatTo;
                                ycState.current.MoveTo = newImprovement.leftToRight ? newImprovement.floatTo : newImprovement.floatFrom;
                                ycState.current.LeftToRight = newImprovement.leftToRight;
                                ycState.current.Swiveled = newImprovement.wasSwiveled;
                                ycState.current.CorrectionValueLeftDeziNic = 0;
                                ycState.current.CorrectionValueRightDeziNic = 0;
                                ycState.current.FirstRaisedNeedle = int.MinValue;
                                ycState.current.LastRaisedNeedle = int.MinValue;
                                overrunCalculator.CalculateVirtualPosition(ycKey);
                                if (!GetRangeToCheck(ycState.current, rowModBefore, newImprovement, ycKey, false, out var ranges))
                                {
                                    for (var i = rowModBefore.RowIndex; i < currentRow.RowIndex; i++)
                                        if (CheckNeedleRaise(State.GetRowByIndex(i), ranges, out var bindingP, out var colPos))
                                        {
                                            moveBackPossible = false;
                                            break;
                                        }
                                }
                            }

                            //if yarn carrier is moved back move will be inserted before next module
                            if (moveBackPossible)
                            {
                                if (checkOnly)
                                    continue;

                                // Move back into that row, end the kick there and restore the
                                // swing flag when it was swiveled; the scan resumes at that row.
                                InsertKnittingElement(rowModBefore, ycKickInfo.Key, newImprovement);
                                RemoveFromKickedMetaData(rowModBefore.RowIndex, ycKickInfo.Key);
                                if (newImprovement.wasSwiveled)
                                {
                                    IControlDataYcsRw ycsHlp = rowModBefore.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                                    ycsHlp.FirstOrDefault(ycToFind => ycToFind.YcColorKey.Key == ycKickInfo.Key.Key).IsSwing = true;
                                    rowModBefore.Set(ControlDataKind.Ycs, ycsHlp);
                                }
                                currentRowIndex = rowModBefore.RowIndex - 1;
                                return true;
                            }
                        }

                        //prior row was already pushed up --> cannot be backup'ed again, insert new row before currentRow
                        IControlDataYcsRw ycs = State.GetRowByUid(ycKickInfo.Value.rowUidKicked).GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                        // Otherwise a row with a move to the original position, copying cycles, is
                        // inserted above prevRow, using the carrier record of the row where it was
                        // kicked.
                        var ySclyInitial = ycs.FirstOrDefault(ycToFind => ycToFind.YcColorKey.Key == ycKickInfo.Key.Key);

                        IRowData insertedRow = InsertRowAndMoveYc(prevRow, ySclyInitial, newImprovement, true, true, false, true);

                        if (insertedRow != null)
                            currentRowIndex = insertedRow.RowIndex - 1;
                        else
                            currentRowIndex -= 1;
                        return true;
                    }
                }
            }
            return false;
        }


        #endregion
    }
}
