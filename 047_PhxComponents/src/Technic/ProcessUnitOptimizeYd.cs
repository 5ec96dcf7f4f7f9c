/*
 * Computes yarn carrier home positions (HL/HR) and optimized YD distances at shape borders for
 * every row of a pattern. The results go into each row's Ycs control data, the yarn carrier table
 * and a YDi table node. Initialize reads machine and configuration values. Run then fixes home
 * positions per track in OptimizeHlHr and three follow-up passes, and YdOptPreProcessing records
 * each excursion of a carrier beyond a border as a BorderInfo. OptimizeYd, ProcessCycles and
 * CalculateYd place YDs from those records, while the overrun calculator is re-initialized and
 * stepped one row at a time to supply each carrier's current state.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Business;
using Phx.Components.Technic.Messages;
using Phx.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Methods share state through fields: ycStateDict for home positions; borderDict,
    /// rowOutToBiListDict and ycOnBorderCache for border records; prevValuesDict for YDs carried
    /// from row to row; and keyToTrack for each carrier's track. Either Run is the entry point or
    /// Initialize has already been called, because both set the services and configuration that
    /// every other method reads. Reported problems become messages through AddMessage and make Run
    /// return false. Missing metadata or machine data raises exceptions instead.
    /// </summary>
    public class ProcessUnitOptimizeYd : ProcessUnitTechnicBase, IProcessUnitOptimizeYd
    {
        /// <summary>
        /// Supplies each carrier's simulated state: positions, flags, presser foot ranges and slot
        /// distances. Most passes call Initialize and then Start(row, row) for each row in
        /// ascending order, so GetCurrentYcState reflects the row just stepped. A pass that skipped
        /// a row would leave later states out of step with the row index.
        /// </summary>
        private IProcessUnitOverrunCalculator overrunCalculator;
        private IProcessUnitSharedMethods shared;
        private IYarnCarrierCommonFunctions common;
        private IConfigurationData configData;
        private NeedlePositionConverter converter;
        private Phx.Components.Data.PatternData.Machine.PresserFootType presserFootType;
        /// <summary>
        /// Clamp-to-outer-needle distance multiplied by 32 and truncated; together with
        /// needleBedWidthNic32 it sets the clamp-bed limits in FindNotClampedYcOverClampBed.
        /// </summary>
        private int distanceClampToNeedleBedNic32;
        /// <summary>
        /// Carrier count per track, read from the YcPerTrack metadata in Run; it bounds the second
        /// index of ycOrderOnTrack, whose first index is the track number as stored in the carrier
        /// table.
        /// </summary>
        private int[] ycOnTrack;
        private int lastModifiedRowIndex;
        /// <summary>
        /// Row from which OptimizeHlHr is applied; FindFirstRowWithYLC sets it to 0, so every row
        /// is processed.
        /// </summary>
        private int ylcStartRow;
        private int trackCount;
        /// <summary>
        /// Highest home position CalculateYd loops over; records needing a YD are placed home
        /// position by home position from 1 up to this count.
        /// </summary>
        private int maxCountPerTrack;
        /// <summary>
        /// Smallest YD in Nic32 above a record's slot position; CalculateYd never writes a YD below
        /// it for a record it places.
        /// </summary>
        private int firstOptimizedYdNic32;
        /// <summary>
        /// YDF from configuration, raised to at least 1 so the modulo on needle gaps in CalculateYd
        /// never divides by zero.
        /// </summary>
        private int ydf;
        private int ydStaggeringNic32;
        private int ydfNic32Rounded;
        /// <summary>
        /// Bolt drop width of the first supported carrier type that has one, or -1 when none has;
        /// CalculateYd adds it to the clearance whenever an inlay-thread QW carrier is involved.
        /// </summary>
        private int boltWidthNic32;
        /// <summary>
        /// Largest number of fabric pieces OptimizeHlHr has seen in any row.
        /// </summary>
        private int fabricPieceCount;
        /// <summary>
        /// Carrier color key at [track, order position]; OptimizeHlHr walks a track forward for HR
        /// and backward for HL, and OptimizeYd walks it to collect each track's YDs.
        /// </summary>
        private Key16[,] ycOrderOnTrack;
        private bool tandemMode;
        private bool clampUsed;
        /// <summary>
        /// Lets Run skip Initialize when a caller has already run it.
        /// </summary>
        private bool initialized;
        private bool leftClampsAvailable;
        private bool rightClampsAvailable;
        /// <summary>
        /// Set by YdOptPreProcessing when any used yarn carrier color is of the Autarkic type; it
        /// switches on the blocked-track limits on border distances in YdOptPreProcessing and Run.
        /// </summary>
        private bool isAdfMachine;
        private int needleBedWidthNic32;
        private double needlesPerInch;
        private double ydfNic32;
        /// <summary>
        /// Border records per [row, border, piece]. Border index 0 is right and 1 is left,
        /// following the Border enum, and pieces count from 1, which is why the last dimension has
        /// one slot more than the piece count. YdOptPreProcessing fills entries only for horizontal
        /// rows; the rest stay null.
        /// </summary>
        private List<BorderInfo>[,,] ycOnBorderCache;
        /// <summary>
        /// Per track index (Track - 1), true while no used yarn carrier color sits on that side of
        /// the track; on ADF machines such tracks cap how far carriers may go beyond the border.
        /// </summary>
        private bool[] tracksBlockedLeft;
        private bool[] tracksBlockedRight;

        /// <summary>
        /// Resolves the shared services and binds them to State, then reads the YD settings from
        /// configuration and the clamp, bed, track, carrier type and gauge data from the machine
        /// attributes. Throws when YD optimization is on with a staggering of zero, or when the
        /// gauge id is unknown. The converter comes from the overrun calculator, so the calculator
        /// must be initialized first.
        /// </summary>
        public void Initialize()
        {
            shared = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
            shared.State = State;

            common = DependencyInjectionFactory.GetInstance<IYarnCarrierCommonFunctions>();
            common.StateData = State;

            overrunCalculator = DependencyInjectionFactory.GetInstance<IProcessUnitOverrunCalculator>();
            overrunCalculator.Init(State);
            overrunCalculator.Initialize();
            converter = overrunCalculator.Converter;

            // Run later reads the YcPerTrack and YcOrderOnTrack metadata; when the first is
            // absent, the overrun calculator is started once here.
            if (State.MetaData.GetCustomMetaData("YcPerTrack") == null)
            {
                overrunCalculator.Start();
            }

            configData = this.Configuration;
            // Configuration distances are divided by 5 to get Nic32 values, the inverse of the ×5
            // that SetYdValue applies when writing DeziNic fields. Integer division truncates, so
            // 23 becomes 4, and any value below 5 gives a staggering of 0, which the check below
            // rejects.
            ydStaggeringNic32 = configData.YdDistanceYcStaggering / 5;
            firstOptimizedYdNic32 = configData.YdDistanceFirstYc / 5;
            ydf = Math.Max(configData.YDF, (ushort)1);
            // YDF converted from a needle range to Nic32 is kept both exact and commercially
            // rounded; GetSlotPositionNic32 and CalculateYd use these as the border clearance.
            ydfNic32 = converter.NeedleRangeToNic32(ydf);
            ydfNic32Rounded = converter.Round(ydfNic32, RoundingType.RoundCommercial);

            if (configData.DoOptimizeYd && ydStaggeringNic32 == 0)
            {
                throw new Exception("YdDistanceYcStaggering must not be 0!");
            }

            var machineAttrib = this.MachineData.Attrib;
            // Machine distances are multiplied by 32 and truncated to whole Nic32 values.
            distanceClampToNeedleBedNic32 = (int)(machineAttrib.Clamp.UsedConfig.DistanceClampToOuterNeedle * 32);
            needleBedWidthNic32 = (int)(machineAttrib.NeedleBed.Width * 32);
            tandemMode = machineAttrib.Tandem.IsEnabled;
            trackCount = machineAttrib.TrackYcConfig.TrackCount;
            clampUsed = configData.UseClamp;
            maxCountPerTrack = machineAttrib.TrackYcConfig.YcCountPerTrack;

            // FirstOrDefault takes the first matching type in list order; with no match the
            // null-conditional falls through to -1.
            var adfBoltItem = machineAttrib.SupportedYc.PossibleYcTypes.FirstOrDefault(x => x.BoltDropWidth != null);
            boltWidthNic32 = adfBoltItem?.BoltDropWidth ?? -1;

            presserFootType = machineAttrib.System.PresserFootType;

            // The gauge supplies only the needles per inch used for the left clamp-bed limit, but
            // an unknown id stops initialization.
            var gauge = GaugeDefinition.Find(machineAttrib.Gauges.GaugeId);
            if (gauge == null)
            {
                throw new Exception("Invalid gauge id found!");
            }

            var clampConfig = machineAttrib.Clamp.UsedConfig;
            // A side counts as having clamps when it has at least one clamp position.
            leftClampsAvailable = clampConfig.CountClampPosLeft > 0;
            rightClampsAvailable = clampConfig.CountClampPosRight > 0;

            needlesPerInch = gauge.NeedlesPerInch;

            initialized = true;
        }

        /// <summary>
        /// Starts at int.MaxValue and is lowered with Math.Min whenever a home position is
        /// rewritten, so it stays int.MaxValue when nothing changed; LastModifiedRowIndex starts at
        /// 0 and only grows.
        /// </summary>
        public int FirstModifiedRowIndex { get { return firstModifiedRowIndex; } }

        public int LastModifiedRowIndex { get { return lastModifiedRowIndex; } }

        public override string UnitAbbreviation => EvidenceMessageKind.OYD.ToString();

        /// <summary>
        /// Processes every row of the pattern.
        /// </summary>
        public override void Start()
        {
            Start(0, State.NrOfRows - 1);
        }

        /// <summary>
        /// Run's boolean result is not passed on; callers learn of failures only through the
        /// messages it adds.
        /// </summary>
        public void Start(int fromRowIndex, int toRowIndex)
        {
            Run(fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// BorderInfo distances start at int.MinValue; CalculateYd treats anything below this value
        /// as a carrier whose distance from the border is not known yet, and leaves it out of
        /// collision checks.
        /// </summary>
        private const double notInitializedThreshold = -10000;

        /// <summary>
        /// Runs the whole pipeline in a fixed order: move carriers back, collect cycles, compute
        /// and normalize home positions, build border records, then either optimize YDs or only
        /// check the existing ones, and finally check clamp-bed use. Each step reads what earlier
        /// steps stored in the fields, so the order cannot be changed freely. Returns false at the
        /// first reported error.
        /// </summary>
        private bool Run(int fromRowIndex, int toRowIndex)
        {
            // The unit can be initialized before Run is called (e.g. from UnitTests).
            // If done so, do not call Initialize a second time.
            if (!initialized)
            {
                Initialize();
            }

            // Step 1: Move yarn carriers to beginning of next knit segment (required by OptimizeHlHr, NeedleOverrunCalculatorMult)
            if (!common.MoveBackYarnCarriers(MoveBackYcMode.onlyYcOnKnitBorder, ref rowsInsertedByMoveBack))
            {
                // The common functions supply the message explaining the failure; no further step
                // runs.
                this.AddMessage(common.ErrorEvidenceMessage);
                return false;
            }
            // Rows inserted by the move-back get their autarkic movements computed with the
            // overrun calculator before any state is read from it.
            if (rowsInsertedByMoveBack.Any())
            {
                common.InsertAutarkicMovements(rowsInsertedByMoveBack, overrunCalculator);
            }

            // The cache is recreated on each run because its size depends on the current row and
            // piece counts.
            ycOnBorderCache = new List<BorderInfo>[State.NrOfRows, 2, State.MultiFabricPieceCount + 1];
            // Both casts throw if the metadata entries are missing.
            ycOnTrack = (int[])State.MetaData.GetCustomMetaData("YcPerTrack").Value;
            ycOrderOnTrack = (Key16[,])State.MetaData.GetCustomMetaData("YcOrderOnTrack").Value;
            var tableCyc = this.PatternProject.TableCycle;
            GetCycles();

            FindFirstRowWithYLC();


            // GetCycles left lastRowMoved at each carrier's last row. Resetting it and inUse lets
            // OptimizeHlHr rebuild both as it walks the rows, so inUse marks only carriers met so
            // far. firstRowMoved and the cycle records keep the values from GetCycles, and
            // Extension C reads both firstRowMoved and the rebuilt lastRowMoved.
            foreach (Key16 colorId in ycStateDict.Keys)
            {
                ycStateDict[colorId].lastRowMoved = -1;
                ycStateDict[colorId].inUse = false;
            }

            // Special HL/HR processing: 
            {
                // A row's home positions depend on carriers met in earlier rows and are written
                // back into those rows, so rows are processed in ascending order.
                for (int rowIndex = 0; rowIndex < State.NrOfRows; rowIndex++)
                {
                    var row = State.GetRowByIndex(rowIndex);
                    // At the beginning there are no yarn carriers, so calculate HL from next appearance
                    if (rowIndex >= ylcStartRow)
                    {
                        OptimizeHlHr(row);
                    }
                }

                // Extension A: normalize HLs and HRs that are set by the algorithm 
                var tableYcComplete = Order.TableYc;
                // Extension A writes the largest HL and HR found for each carrier into the carrier
                // table for this single pattern. It also records the carrier's track in
                // keyToTrack, which OptimizeYd, CalculateYd and GetSlotPositionNic32 read later.
                foreach (Key16 colorId in ycStateDict.Keys)
                {
                    ITableItemRefYc item = tableYcComplete[colorId];
                    item.SetLeftHomePosition(SinglePattern, ycStateDict[colorId].maxHL);
                    item.SetRightHomePosition(SinglePattern, ycStateDict[colorId].maxHR);
                    keyToTrack[colorId] = (int)item.Track;
                }
                // In every row, a carrier with no home position, or 0, gets its maximum. With YD
                // optimization on, both YD fields start at 1600, which is 320 × 5, the same upper
                // bound OptimizeYd and CalculateYd apply. OptimizeYd overwrites them in horizontal
                // rows, while rows with a vertical carriage direction keep this value.
                for (int rowIndex = 0; rowIndex < State.NrOfRows; rowIndex++)
                {
                    var row = State.GetRowByIndex(rowIndex);
                    var cols = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                    foreach (IControlDataYcRw item in cols)
                    {
                        var key = item.YcColorKey;
                        if (!item.HomePosRight.HasValue || item.HomePosRight == 0)
                        {
                            item.HomePosRight = ycStateDict[key].maxHR;
                        }
                        if (!item.HomePosLeft.HasValue || item.HomePosLeft == 0)
                        {
                            item.HomePosLeft = ycStateDict[key].maxHL;
                        }

                        if (configData.DoOptimizeYd)
                        {
                            item.YdOptimizeLeftDeziNic = 1600;
                            item.YdOptimizeRightDeziNic = 1600;
                        }
                    }
                    row.Set(ControlDataKind.Ycs, cols);
                }


                // Extension B: Change HL/HR at first row of each cycle
                for (int i = 0; i < 2; i++) // Run process twice as changing a homeposition might change other homepos as well
                {
                    // Find first row of each cycle
                    foreach (Key16 colorId in ycStateDict.Keys)
                    {
                        // Only cycle records with a row before the cycle are adjusted. Both home
                        // positions start at 1 and are raised to the largest value in the last row
                        // inside the cycle and the last row before it. When the cycle ends at the
                        // carrier's last move, the table value joins the maximum: HL for base
                        // positions 3 to 6, HR for the others.
                        foreach (YcCycleInfo yccycle in ycStateDict[colorId].cycleInfo)
                        {
                            byte firstHLHome = 1;
                            byte firstHRHome = 1;
                            if (yccycle.lastRowBeforeCycle >= 0)
                            {
                                var row = State.GetRowByIndex(yccycle.lastRowInsideCycle);
                                var prevRow = State.GetRowByIndex(yccycle.lastRowBeforeCycle);
                                if (tableCyc.ContainsKey(yccycle.cycleIndex))
                                {
                                    var cycleItem = tableCyc[yccycle.cycleIndex];
                                    
                                    var ycMetaDataDict = (Dictionary<Key16, YarnCarrierMetaData>)row.MetaData.GetCustomMetaData("YcMetaDataDict").Value;
                                    var cols = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                                    var colToChange = cols.FirstOrDefault(ycToFind => ycToFind.YcColorKey.Key == colorId.Key);

                                    var prevCols = prevRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                                    var prevColToChange = prevCols.FirstOrDefault(ycToFind => ycToFind.YcColorKey.Key == colorId.Key);

                                    if (yccycle.lastRowInsideCycle == ycStateDict[colorId].lastRowMoved)
                                    {
                                        ITableItemRefYc yc = tableYcComplete[colorId];
                                        if ((int)yc.BasePosition >= 3 && (int)yc.BasePosition <= 6)
                                        {
                                            firstHLHome = Math.Max(yc.GetLeftHomePosition(SinglePattern), firstHLHome);
                                        }
                                        else
                                        {
                                            firstHRHome = Math.Max(yc.GetRightHomePosition(SinglePattern), firstHRHome);
                                        }
                                    }

                                    firstHLHome = Math.Max(colToChange.HomePosLeft.Value, firstHLHome);
                                    firstHLHome = Math.Max(prevColToChange.HomePosLeft.Value, firstHLHome);

                                    firstHRHome = Math.Max(colToChange.HomePosRight.Value, firstHRHome);
                                    firstHRHome = Math.Max(prevColToChange.HomePosRight.Value, firstHRHome);

                                    // The side adjusted follows the carrier's direction in the
                                    // last row inside the cycle: right to left changes HL,
                                    // otherwise HR.
                                    if (ycMetaDataDict[colorId].currentDirection == CarriageDirection.RightToLeft)
                                    {
                                        byte modifiedHLHomePos = firstHLHome;

                                        // RowHeightCycle uses only the larger value of the two
                                        // rows; RowSwitchableCycle keeps the full maximum,
                                        // including the table value. For any other behaviour,
                                        // continue inside the switch moves on to the next cycle
                                        // record. Example: HL 2 before and 3 inside gives 3 for
                                        // RowHeightCycle; with a table HL of 4 on the last move,
                                        // RowSwitchableCycle gives 4.
                                        switch (cycleItem.CycleBehavior)
                                        {
                                            case CycleBehaviorType.RowHeightCycle:
                                                modifiedHLHomePos = Math.Max(colToChange.HomePosLeft.Value, prevColToChange.HomePosLeft.Value);
                                                break;
                                            case CycleBehaviorType.RowSwitchableCycle:
                                                break;
                                            default:
                                                // Nothing to do
                                                continue;
                                        }

                                        // Only values this unit set itself are rewritten; the row
                                        // is written back and the modified row range widened.
                                        if (colToChange.IsHomePosLeftSetByProcessUnit)
                                        {
                                            if (colToChange.HomePosLeft.Value != modifiedHLHomePos)
                                            {
                                                colToChange.HomePosLeft = modifiedHLHomePos;

                                                row.Set(ControlDataKind.Ycs, cols); // colorId changed
                                                firstModifiedRowIndex = Math.Min(row.RowIndex, firstModifiedRowIndex);
                                                lastModifiedRowIndex = Math.Max(row.RowIndex, lastModifiedRowIndex);
                                            }
                                        }

                                        if (prevColToChange.IsHomePosLeftSetByProcessUnit)
                                        {
                                            if (prevColToChange.HomePosLeft.Value != modifiedHLHomePos)
                                            {
                                                prevColToChange.HomePosLeft = modifiedHLHomePos;

                                                prevRow.Set(ControlDataKind.Ycs, prevCols); // colorId changed
                                                firstModifiedRowIndex = Math.Min(prevRow.RowIndex, firstModifiedRowIndex);
                                                lastModifiedRowIndex = Math.Max(prevRow.RowIndex, lastModifiedRowIndex);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        byte modifiedHROffset = firstHRHome;

                                        // Same rules as the HL case, applied to HR in both rows.
                                        switch (cycleItem.CycleBehavior)
                                        {
                                            case CycleBehaviorType.RowHeightCycle:
                                                modifiedHROffset = Math.Max(colToChange.HomePosRight.Value, prevColToChange.HomePosRight.Value);
                                                break;
                                            case CycleBehaviorType.RowSwitchableCycle:
                                                break;
                                            default:
                                                // Nothing to do
                                                continue;
                                        }

                                        if (colToChange.IsHomePosRightSetByProcessUnit)
                                        {
                                            if (colToChange.HomePosRight.Value != modifiedHROffset)
                                            {
                                                colToChange.HomePosRight = modifiedHROffset;

                                                row.Set(ControlDataKind.Ycs, cols);
                                                firstModifiedRowIndex = Math.Min(row.RowIndex, firstModifiedRowIndex);
                                                lastModifiedRowIndex = Math.Max(row.RowIndex, lastModifiedRowIndex);
                                            }
                                        }

                                        if (prevColToChange.IsHomePosRightSetByProcessUnit)
                                        {
                                            if (prevColToChange.HomePosRight.Value != modifiedHROffset)
                                            {
                                                prevColToChange.HomePosRight = modifiedHROffset;

                                                prevRow.Set(ControlDataKind.Ycs, prevCols);
                                                firstModifiedRowIndex = Math.Min(prevRow.RowIndex, firstModifiedRowIndex);
                                                lastModifiedRowIndex = Math.Max(prevRow.RowIndex, lastModifiedRowIndex);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Extension C: Adapt maxHL/maxHR if they were changed in extension A
                {
                    // Extension C reconciles each carrier's table home position with the value in
                    // its last moved row: HL for base positions 3 to 6, HR for 7 to 10, nothing
                    // for the rest. A row value below the table value is raised to it in that row.
                    // A larger row value becomes the new table value and is also written into the
                    // carrier's first moved row.
                    foreach (Key16 colorId in ycStateDict.Keys)
                    {
                        var lastrow = State.GetRowByIndex(ycStateDict[colorId].lastRowMoved);
                        ITableItemRefYc yc = tableYcComplete[colorId];
                        var cols = lastrow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                        var colToCheck = cols.FirstOrDefault(ycToFind => ycToFind.YcColorKey.Key == colorId.Key);
                        bool modified = false;

                        if ((int)yc.BasePosition >= 3 && (int)yc.BasePosition <= 6)
                        {
                            if (colToCheck.HomePosLeft.Value < yc.GetLeftHomePosition(SinglePattern))
                            {
                                colToCheck.HomePosLeft = yc.GetLeftHomePosition(SinglePattern);
                                modified = true;
                            }
                            else if (colToCheck.HomePosLeft.Value > yc.GetLeftHomePosition(SinglePattern))
                            {
                                yc.SetLeftHomePosition(SinglePattern, colToCheck.HomePosLeft.Value);

                                // lastrow now points at the first moved row, so the Set below
                                // writes that row; the last row only supplied the larger value and
                                // is not rewritten.
                                lastrow = State.GetRowByIndex(ycStateDict[colorId].firstRowMoved);
                                cols = lastrow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                                colToCheck = cols.FirstOrDefault(ycToFind => ycToFind.YcColorKey.Key == colorId.Key);
                                colToCheck.HomePosLeft = yc.GetLeftHomePosition(SinglePattern);
                                modified = true;
                            }
                        }
                        else if ((int)yc.BasePosition >= 7 && (int)yc.BasePosition <= 10)
                        {
                            if (colToCheck.HomePosRight.Value < yc.GetRightHomePosition(SinglePattern))
                            {
                                colToCheck.HomePosRight = yc.GetRightHomePosition(SinglePattern);
                                modified = true;
                            }
                            else if (colToCheck.HomePosRight.Value > yc.GetRightHomePosition(SinglePattern))
                            {
                                yc.SetRightHomePosition(SinglePattern, colToCheck.HomePosRight.Value);

                                lastrow = State.GetRowByIndex(ycStateDict[colorId].firstRowMoved);
                                cols = lastrow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                                colToCheck = cols.FirstOrDefault(ycToFind => ycToFind.YcColorKey.Key == colorId.Key);
                                colToCheck.HomePosRight = yc.GetRightHomePosition(SinglePattern);
                                modified = true;
                            }
                        }

                        if (modified)
                        {
                            lastrow.Set(ControlDataKind.Ycs, cols);
                        }
                    }
                }

                // Step 3: Calculate YD optimization
                overrunCalculator.Start();

                // Just before this, the calculator runs over all rows with the settled home
                // positions. A false result here means a collision with a blocked track was
                // already reported.
                if (!YdOptPreProcessing())
                {
                    return false;
                }

                if (configData.DoOptimizeYd)
                {
                    // Cycle groups are collected before the first OptimizeYd pass, so that
                    // ProcessCycles can compare the YDs this pass produces.
                    FindYcWithCycleYD();
                    OptimizeYd();

                    // Process cycles, recalculate YD on cycle changes
                    if (ProcessCycles())
                    {
                        // If YD was modified, the new YD is taken over and we have to recalculate all YCs that
                        // are not influenced by a cycle...
                        foreach (List<BorderInfo> borderList in borderDict.Values)
                        {
                            foreach (BorderInfo item in borderList)
                            {
                                // Records with a YD requirement lose their YD and distance, so the
                                // second pass places them again around the forced cycle values,
                                // which CalculateYd reapplies through forcedYdNic32. Records
                                // without a requirement keep their values.
                                if (item.ydRequired)
                                {
                                    item.currentYdNic32 = 0;
                                    item.absDistFromBorderNic32 = int.MinValue;
                                }
                            }
                        }
                        // ... and Recalculate
                        OptimizeYd();
                    }

                    // Take YD ranges with disabled tracking to account
                    ProcessDisabledBorderTracking();

                    // Last run only legal, because OverrunCalculator uses the resulting YCState
                    overrunCalculator.Initialize();
                    overrunCalculator.Start();
                }
                else
                {
                    // Check the YD positions when YCs are not optimized
                    Dictionary<Key16, YcStateContainer> state = overrunCalculator.GetCurrentYcState();
                    // Without optimization the existing YDs are only checked. The dictionary is
                    // held by reference and read after each single-row Start call, so it reflects
                    // the row just stepped.
                    state.Clear();

                    IMcAttrib machineAttrib = this.State.FindMachineData()?.Attrib;
                    // Limits for blocked tracks start from the clamp-to-outer-needle distance plus
                    // the catch hook to first clamp distance, scaled by 32; each further track
                    // adds one clamp-position spacing.
                    double defaultRangeStartNic32 = (machineAttrib.Clamp.UsedConfig.DistanceClampToOuterNeedle + machineAttrib.Clamp.UsedConfig.DistanceCatchhook1Clamp1) * 32;
                    double inBetweenClampPosNic32 = machineAttrib.Clamp.UsedConfig.DistanceBetweenClampPos * 32;

                    for (int rowIndex = 0; rowIndex < State.NrOfRows; rowIndex++)
                    {
                        var row = State.GetRowByIndex(rowIndex);
                        // The calculator is stepped before vertical rows are skipped, so carrier
                        // states stay in step with the row index.
                        overrunCalculator.Start(rowIndex, rowIndex);

                        var carrierState = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                        if (shared.IsVerticalDirection(carrierState.CarriageDirectionInstruction))
                        {
                            continue;
                        }

                        // Get ShapeBorderMetaData
                        var metaDataEntry = row.MetaData.GetCustomMetaData("ShapeBorderMetaData");
                        ShapeBorderMetaData shapeBorderMetaData;
                        if (metaDataEntry != null)
                        {
                            shapeBorderMetaData = (ShapeBorderMetaData)metaDataEntry.Value;
                        }
                        else
                        {
                            throw new Exception("No ShapeBorderMetaData found in Row " + row.RowNumber + "! Check shape borders and yarn carrier data");
                        }

                        // Take over the YD values of the current yarn carrier states
                        var cols = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                        foreach (IControlDataYcRw item in cols)
                        {
                            YcStateContainer container = state[item.YcColorKey];
                            item.YdOptimizeLeftDeziNic = (short)container.current.YDLeftDeziNic;
                            item.YdOptimizeRightDeziNic = (short)container.current.YDRightDeziNic;
                        }
                        row.Set(ControlDataKind.Ycs, cols);

                        // Pieces are counted from the non-negative left edges and addressed as 1
                        // up to that count, matching the piece index of the border cache.
                        int numberOfFabricPieces = shapeBorderMetaData.ShapeEdgesLeft.Count(x => x >= 0);
                        var ycKeysAtSamePosition = new List<Key16>();
                        var ycNames = new StringBuilder();
                        var rowSyntaxList = new List<string>();
                        for (int fabricPieceNumber = 1; fabricPieceNumber <= numberOfFabricPieces; fabricPieceNumber++)
                        {
                            int shapeLeft = shapeBorderMetaData.ShapeEdgesLeft[fabricPieceNumber];
                            int shapeRight = shapeBorderMetaData.ShapeEdgesRight[fabricPieceNumber];

                            if (shapeLeft >= 0)
                            {
                                // Left
                                var ycOnLeftBorder = FindAllYcOnBorder(rowIndex, Border.left, fabricPieceNumber);
                                foreach (var item in ycOnLeftBorder)
                                {
                                    YarnCarrierState ycCurrent = state[item.thisYcColorKey].current;
                                    // Only carriers whose maximum absolute position is at least
                                    // 0.1 take part. Carriers on this border within 4 Nic32 of
                                    // this one are grouped with it, and more than three is
                                    // reported. Example: positions 100, 102, 103.5 and 104 form a
                                    // group of four and stop the run.
                                    if (ycCurrent.MaxAbsolutePosNic32 >= 0.1)
                                    {
                                        // Too many yarn carriers at the same position?
                                        ycKeysAtSamePosition.Clear();
                                        ycKeysAtSamePosition.Add(item.thisYcColorKey);
                                        foreach (var other in ycOnLeftBorder)
                                        {
                                            YarnCarrierState otherCurrent = state[other.thisYcColorKey].current;
                                            if (item.thisYcColorKey.Key != other.thisYcColorKey.Key && otherCurrent.MaxAbsolutePosNic32 >= 0.1 && Math.Abs(ycCurrent.MaxAbsolutePosNic32 - otherCurrent.MaxAbsolutePosNic32) <= 4)
                                            {
                                                ycKeysAtSamePosition.Add(other.thisYcColorKey);
                                            }
                                        }
                                        if (ycKeysAtSamePosition.Count > 3)
                                        {
                                            for (int keyIndex = 0; keyIndex < ycKeysAtSamePosition.Count; keyIndex++)
                                            {
                                                Key16 key = ycKeysAtSamePosition[keyIndex];
                                                if (keyIndex > 0)
                                                {
                                                    ycNames.Append(",");
                                                }
                                                ycNames.Append(YcColorToName(key));
                                                rowSyntaxList.Add(this.searchSyntaxGenerator.SearchRowByIndex(state[key].current.RowMoved.RowIndex));
                                            }
                                            var position = this.State.GetPositionIdsAtIndex(converter.Nic32PositionToNeedle(ycCurrent.AbsolutePosNic32, RoundingType.RoundCommercial), row.RowIndex);
                                            AddMessage(new OYD_TooManyYcAtSamePositionMessage(ycNames.ToString(), this.State, rowSyntaxList, position));
                                            return false;
                                        }

                                        // The check applies to a record needing a YD only in its
                                        // own knit-out row. The YD position is the slot position
                                        // plus the state's YD divided by 5 into Nic32. A position
                                        // below the record's minimum distance is reported as too
                                        // small.
                                        if (item.ydRequired && item.knitOutRowIndex == row.RowIndex)
                                        {
                                            var yc = tableYcComplete[item.thisYcColorKey];
                                            int ydPosNic32 = GetSlotPositionNic32(item) + ycCurrent.YDLeftDeziNic / 5;
                                            if (item.minDistNic32 > ydPosNic32)
                                            {
                                                var position = this.State.GetPositionIdsAtIndex(converter.Nic32PositionToNeedle(ycCurrent.AbsolutePosNic32, RoundingType.RoundCommercial), row.RowIndex);
                                                var rowSyntax = this.searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                                                AddMessage(new OYD_YDTooSmallMessage(yc.Track + yc.BasePosition.ToString(), row.RowNumber, this.State, rowSyntax, position));
                                                return false;
                                            }
                                            // On ADF machines, a carrier on a blocked left track
                                            // must stay below the left border plus one clamp
                                            // spacing per track beyond the first, minus its
                                            // cabinet width. Example: border 200, track 3, spacing
                                            // 40 and width 30 give a limit of 250; reaching it is
                                            // reported as too large.
                                            if (isAdfMachine)
                                            {
                                                // shapeLeft + 2 is converted as a needle range; on
                                                // the right side the range runs from shapeRight to
                                                // the last needle.
                                                double leftBorder = converter.NeedleRangeToNic32(shapeLeft + 2) + defaultRangeStartNic32;
                                                if (tracksBlockedLeft[yc.Track - 1])
                                                {
                                                    double maxPosNic32 = leftBorder + (yc.Track - 1) * inBetweenClampPosNic32 - yc.CabinetWidth;
                                                    if (ydPosNic32 >= maxPosNic32)
                                                    {
                                                        var position = this.State.GetPositionIdsAtIndex(converter.Nic32PositionToNeedle(ycCurrent.AbsolutePosNic32, RoundingType.RoundCommercial), row.RowIndex);
                                                        var rowSyntax = this.searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                                                        AddMessage(new OYD_YDTooLargeMessage(yc.Track + yc.BasePosition.ToString(), row.RowNumber, this.State, rowSyntax, position));
                                                        return false;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Right
                                var ycOnRightBorder = FindAllYcOnBorder(rowIndex, Border.right, fabricPieceNumber);
                                // Same checks for carriers on the right border, using the right YD
                                // and the right border limit.
                                foreach (var item in ycOnRightBorder)
                                {
                                    YarnCarrierState ycCurrent = state[item.thisYcColorKey].current;
                                    if (ycCurrent.MaxAbsolutePosNic32 >= 0.1)
                                    {
                                        // Too many yarn carriers at the same position?
                                        ycKeysAtSamePosition.Clear();
                                        ycKeysAtSamePosition.Add(item.thisYcColorKey);
                                        foreach (var other in ycOnRightBorder)
                                        {
                                            YarnCarrierState otherCurrent = state[other.thisYcColorKey].current;
                                            if (item.thisYcColorKey.Key != other.thisYcColorKey.Key && otherCurrent.MaxAbsolutePosNic32 >= 0.1 && Math.Abs(ycCurrent.MaxAbsolutePosNic32 - otherCurrent.MaxAbsolutePosNic32) <= 4)
                                            {
                                                ycKeysAtSamePosition.Add(other.thisYcColorKey);
                                            }
                                        }
                                        if (ycKeysAtSamePosition.Count > 3)
                                        {
                                            for (int keyIndex = 0; keyIndex < ycKeysAtSamePosition.Count; keyIndex++)
                                            {
                                                Key16 key = ycKeysAtSamePosition[keyIndex];
                                                if (keyIndex > 0)
                                                {
                                                    ycNames.Append(",");
                                                }
                                                ycNames.Append(YcColorToName(key));
                                                rowSyntaxList.Add(this.searchSyntaxGenerator.SearchRowByIndex(state[key].current.RowMoved.RowIndex));
                                            }
                                            var position = this.State.GetPositionIdsAtIndex(converter.Nic32PositionToNeedle(ycCurrent.AbsolutePosNic32, RoundingType.RoundCommercial), row.RowIndex);
                                            AddMessage(new OYD_TooManyYcAtSamePositionMessage(ycNames.ToString(), this.State, rowSyntaxList, position));
                                            return false;
                                        }

                                        if (item.ydRequired && item.knitOutRowIndex == row.RowIndex)
                                        {
                                            var yc = tableYcComplete[item.thisYcColorKey];
                                            int ydPosNic32 = GetSlotPositionNic32(item) + ycCurrent.YDRightDeziNic / 5;
                                            if (item.minDistNic32 > ydPosNic32)
                                            {
                                                var position = this.State.GetPositionIdsAtIndex(converter.Nic32PositionToNeedle(ycCurrent.AbsolutePosNic32, RoundingType.RoundCommercial), row.RowIndex);
                                                var rowSyntax = this.searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                                                AddMessage(new OYD_YDTooSmallMessage(yc.Track + yc.BasePosition.ToString(), row.RowNumber, this.State, rowSyntax, position));
                                                return false;
                                            }
                                            if (isAdfMachine)
                                            {
                                                double rightBorder = converter.NeedleRangeToNic32(machineAttrib.Gauges.NeedleCount - 1 - shapeRight) + defaultRangeStartNic32;
                                                if (tracksBlockedRight[yc.Track - 1])
                                                {
                                                    double minPosNic32 = rightBorder + (yc.Track - 1) * inBetweenClampPosNic32 - yc.CabinetWidth;
                                                    if (ydPosNic32 >= minPosNic32)
                                                    {
                                                        var position = this.State.GetPositionIdsAtIndex(converter.Nic32PositionToNeedle(ycCurrent.AbsolutePosNic32, RoundingType.RoundCommercial), row.RowIndex);
                                                        var rowSyntax = this.searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                                                        AddMessage(new OYD_YDTooLargeMessage(yc.Track + yc.BasePosition.ToString(), row.RowNumber, this.State, rowSyntax, position));
                                                        return false;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // CLAMP-BED: Finds sintral commands and use them for FindNotClampedYcOverClampBed-function
            SearchClampBedSintralCommands();

            // CLAMP BED: Find YC that could be used for clamp bed but aren't used
            if (clampUsed && !FindNotClampedYcOverClampBed())
            {
                // A false result means at least one carrier was reported over the clamp bed.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds ycStateDict: one entry per carrier color met in any row, holding its first and
        /// last moved row and one record for each entry into a cycle. A record keeps the carrier's
        /// last row before the cycle and its last row inside it. Example: a carrier in rows 2 (no
        /// cycle), 5 and 7 (cycle C) and 9 (no cycle) gets a record for C with before = 2 and
        /// inside = 7.
        /// </summary>
        private void GetCycles()
        {
            ITableRefYc tableYc = this.Order.TableYc;

            ycStateDict.Clear();

            // Find first row of each cycle
            for (int rowIndex = 0; rowIndex < State.NrOfRows; rowIndex++)
            {
                var row = State.GetRowByIndex(rowIndex);
                var cycles = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                foreach (Key16 colorId in row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).Select(ycFromControlColumn => ycFromControlColumn.YcColorKey))
                {
                    Key16[] prevCycles;
                    if (ycStateDict.ContainsKey(colorId))
                    {
                        prevCycles = ycStateDict[colorId].currentCycles;
                    }
                    else
                    {
                        // On first appearance the current cycles are stored and the carrier may be
                        // marked not optimizable; in tandem mode or with several fabric pieces, no
                        // carrier is marked.
                        var data = new YcHlHrData();
                        data.currentCycles = cycles.Keys;
                        data.cycleInfo = new List<YcCycleInfo>();
                        if (!tandemMode && this.State.MultiFabricPieceCount == 1)
                        {
                            ITableItemRefYc yarnCarrierItem = tableYc[colorId];
                            // Technic colors coming from a sintral function are not optimizable,
                            // except keys 208 and 211; yarn carrier colors coming from a sintral
                            // function are not optimizable either.
                            if (ColorTableKeyExtension.GetTableColorType(colorId) == TableColorTypes.TechnicColor)
                            {
                                if (tableYc.TableTechnicColor[colorId].IsFromSintralFunction)
                                {
                                    if (colorId.Key == 208 || colorId.Key == 211)
                                    {
                                        data.notOptimizable = false;
                                    }
                                    else
                                    {
                                        data.notOptimizable = true;
                                    }
                                }

                            }
                            else if (yarnCarrierItem.YcData.IsFromSintralFunction)
                            {
                                data.notOptimizable = true;
                            }
                        }
                        ycStateDict.Add(colorId, data);
                        // A null previous set makes every current cycle count as newly entered,
                        // with lastRowBeforeCycle -1 on the first appearance, so the later passes
                        // that need a row before the cycle skip such records.
                        prevCycles = null;
                    }

                    // Initialize new cycle info
                    foreach (Key16 key in cycles.Keys)
                    {
                        if (prevCycles == null || !prevCycles.Contains(key))
                        {
                            var item = new YcCycleInfo();
                            item.cycleIndex = key;
                            item.lastRowBeforeCycle = ycStateDict[colorId].lastRowMoved;

                            ycStateDict[colorId].cycleInfo.Add(item);
                        }
                    }

                    // Initialize lastRowInCycle for adjoining cycle if invalid
                    if (prevCycles != null)
                    {
                        // For each cycle the carrier has just left, the first still-open record of
                        // that cycle is closed at the carrier's previous moved row.
                        foreach (Key16 key in prevCycles)
                        {
                            if (!cycles.Keys.Contains(key))
                            {
                                // find first object to fix
                                foreach (YcCycleInfo item in ycStateDict[colorId].cycleInfo)
                                {
                                    if (item.cycleIndex.Key == key.Key)
                                    {
                                        if (item.lastRowInsideCycle < 0)
                                        {
                                            item.lastRowInsideCycle = ycStateDict[colorId].lastRowMoved;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (ycStateDict[colorId].firstRowMoved == -1)
                    {
                        ycStateDict[colorId].firstRowMoved = rowIndex;
                    }
                    ycStateDict[colorId].lastRowMoved = rowIndex;
                    ycStateDict[colorId].currentCycles = cycles.Keys;
                }
            }

            // Records still open after the last row are closed at the carrier's last moved row.
            foreach (Key16 colorId in ycStateDict.Keys)
            {
                foreach (YcCycleInfo item in ycStateDict[colorId].cycleInfo)
                {
                    if (item.lastRowInsideCycle < 0)
                    {
                        item.lastRowInsideCycle = ycStateDict[colorId].lastRowMoved;
                    }
                }
            }
        }


        /// <summary>
        /// Groups of border records that must end with one common YD. Each group starts with the
        /// record of the row before a cycle; groups of one color that share a record are merged by
        /// FindYcWithCycleYD.
        /// </summary>
        private readonly List<List<BorderInfo>> cycleBiLists = new List<List<BorderInfo>>();

        /// <summary>
        /// For each cycle record with a row before the cycle, pairs the carrier's required-YD
        /// border record that knits out at that row with a later record on the same border and
        /// piece that knits out at the last row inside the cycle. A group already started for the
        /// same color and knit-out row is extended instead of creating a new one. Groups are then
        /// merged until no two groups of one color share a record.
        /// </summary>
        private void FindYcWithCycleYD()
        {
            // Search all YCs involved in cycles. 
            // If two YC of the same color are involved in the same cycle, 
            // put all YC involved in a single list of YC that need YDs equal to each other.
            foreach (var colorId in ycStateDict.Keys)
            {
                foreach (YcCycleInfo ycCycle in ycStateDict[colorId].cycleInfo)
                {
                    if (ycCycle.lastRowBeforeCycle >= 0)
                    {
                        // Search existing cycle for this border...
                        List<BorderInfo> newCycleList = cycleBiLists.FirstOrDefault(l => l.First().thisYcColorKey.Key == colorId.Key && l.First().knitOutRowIndex == ycCycle.lastRowBeforeCycle);
                        if (newCycleList == null)
                        {
                            newCycleList = new List<BorderInfo>();
                        }

                        BorderInfo lastBorderInfo = null;
                        // borderDict lists are in creation order, so lastBorderInfo is set before
                        // a later record can match it; until then the null-conditional makes the
                        // border comparison false.
                        foreach (var item in borderDict[colorId])
                        {
                            if (item.ydRequired)
                            {
                                if (item.knitOutRowIndex == ycCycle.lastRowBeforeCycle)
                                {
                                    lastBorderInfo = item;
                                }
                                if (item.border == lastBorderInfo?.border && item.piece == lastBorderInfo.piece && item.knitOutRowIndex == ycCycle.lastRowInsideCycle)
                                {
                                    // A group is registered only once its first pair is found, so
                                    // a cycle without a matching record leaves no empty group.
                                    if (!newCycleList.Any())
                                    {
                                        newCycleList.Add(lastBorderInfo);
                                        cycleBiLists.Add(newCycleList);
                                    }
                                    newCycleList.Add(item);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Put hitted cycles together
            while (true)
            {
                // Each merge changes cycleBiLists, so both loops break and the scan restarts from
                // the start; the outer loop ends when a full scan finds no overlapping pair. Union
                // keeps each record only once.
                bool allDone = true;
                List<BorderInfo> unionList = null;
                foreach (List<BorderInfo> cycleList in cycleBiLists)
                {
                    var colorKey = cycleList.First().thisYcColorKey;
                    foreach (List<BorderInfo> otherCycleList in cycleBiLists)
                    {
                        if (cycleList != otherCycleList && otherCycleList.First().thisYcColorKey.Key == colorKey.Key)
                        {
                            if (cycleList.Intersect(otherCycleList).Any())
                            {
                                unionList = cycleList.Union(otherCycleList).ToList();
                                allDone = false;
                            }
                            if (!allDone)
                            {
                                cycleBiLists.Remove(otherCycleList);
                                cycleBiLists.Remove(cycleList);
                                cycleBiLists.Add(unionList);
                                break;
                            }
                        }
                    }
                    if (!allDone)
                    {
                        break;
                    }
                }
                if (allDone)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Forces every record of a group to the group's largest current YD, and returns true when
        /// any record differed. Example: YDs 10 and 14 give both a forced value of 14 and a true
        /// result. When something changed, the forced values of records on a shared border are then
        /// spread apart.
        /// </summary>
        private bool ProcessCycles()
        {
            bool changed = false;

            // Adapt YDs of all YC involved in a cycle to equal the largest YD of those YC 
            foreach (List<BorderInfo> cycleGroup in cycleBiLists)
            {
                int maxYd = 0;
                foreach (BorderInfo item in cycleGroup)
                {
                    maxYd = Math.Max(maxYd, item.currentYdNic32);
                }
                foreach (BorderInfo item in cycleGroup)
                {
                    if (item.currentYdNic32 != maxYd)
                    {
                        changed = true;
                    }
                    item.forcedYdNic32 = maxYd;
                }
            }

            // YC inside a cycle need the same YD. The cycle expands over borders, because the same plate may switch between knit-direction several times.
            // To avoid collsions when YC are not switching to the same needle, cycles are sorted by the incoming/outgoing row and prosessed in that order. 
            if (changed)
            {
                // For each grouped record, the records on its knit-out border are sorted with
                // BorderInfoComparer. Their forced YDs are then spaced at least ydStaggeringNic32
                // apart in that order, each moved to one staggering above a value it clashes with
                // until it clears every value placed so far. Example with staggering 4: forced
                // values 14, 14 and 16 become 14, 18 and 22.
                var comparer = new BorderInfoComparer();
                HashSet<int> itemsProcessed = new HashSet<int>();
                foreach (List<BorderInfo> eachCycle in cycleBiLists)
                {
                    foreach (BorderInfo biWithYd in eachCycle)
                    {
                        var ycOnBorder = FindAllYcOnBorder(biWithYd.knitOutRowIndex, biWithYd.border, biWithYd.piece);
                        ycOnBorder.Sort(comparer);
                        itemsProcessed.Clear();
                        foreach (var onBorder in ycOnBorder)
                        {
                            if (onBorder.forcedYdNic32 > 0)
                            {
                                var yd = onBorder.forcedYdNic32;
                                bool found;

                                do
                                {
                                    found = true;
                                    foreach (var otherYd in itemsProcessed)
                                    {
                                        if (Math.Abs(yd - otherYd) < ydStaggeringNic32)
                                        {
                                            yd = otherYd + ydStaggeringNic32;
                                            found = false;
                                            break;
                                        }
                                    }
                                } while (!found);
                                itemsProcessed.Add(yd);

                                if (onBorder.forcedYdNic32 != yd)
                                {
                                    // A moved value is copied to every record of the group that
                                    // contains this one, so the group keeps a single YD.
                                    cycleBiLists.Find(x => { return x.FirstOrDefault(y => y == onBorder) != null; }).ForEach(x => x.forcedYdNic32 = yd);
                                }
                            }
                        }
                    }
                }
            }

            return changed;
        }

        /// <summary>
        /// Assigns home positions for one row, per fabric piece, by walking each moved carrier's
        /// track in order. Carriers met so far that head toward a border get consecutive numbers:
        /// HR counted from the track's first order position when moving left to right, HL from its
        /// last when moving right to left. Values are written into each carrier's last moved row,
        /// which may be an earlier row. The largest value per carrier is kept in maxHL and maxHR.
        /// </summary>
        public void OptimizeHlHr(IRowData row)
        {
            var cols = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
            var tableYc = this.Order.TableYc;
            if (!cols.Any())
            {
                // No YC
                return;
            }
            // YC
            var metaDataEntry = row.MetaData.GetCustomMetaData("YcMetaDataDict");
            Dictionary<Key16, YarnCarrierMetaData> ycInfo;
            if (metaDataEntry != null)
            {
                ycInfo = (Dictionary<Key16, YarnCarrierMetaData>)metaDataEntry.Value;
            }
            else
            {
                throw new Exception("No YarnCarrierMetaData found in Row " + row.RowNumber + "! Check shape borders and yarn carrier data");
            }

            // Each key of the row metadata must already be in ycStateDict; the metadata supplies
            // direction, piece number and distances to the fabric borders for the tests below.
            foreach (Key16 key in ycInfo.Keys)
            {
                ycStateDict[key].ycMetaData = ycInfo[key];
            }

            // get spans
            var shapeSpans = row.GetInsideShapeSpansWithPieceNumbers();
            // Pieces are the distinct left piece numbers of the row's inside-shape spans.
            fabricPieces.Clear();
            foreach ((PhxSpan<int> span, byte left, byte right) in shapeSpans)
            {
                fabricPieces.Add(left);
            }
            int numberOfFabricPieces = fabricPieces.Count;
            fabricPieceCount = Math.Max(fabricPieceCount, numberOfFabricPieces);

            for (int piece = 1; piece <= numberOfFabricPieces; piece++)
            {

                // Every carrier of the row is marked as in use and moved at this row before any
                // track is walked, so carriers of the same row see each other.
                foreach (IControlDataYc yc in cols)
                {
                    Key16 colorId = yc.YcColorKey;
                    ycStateDict[colorId].lastRowMoved = row.RowIndex;
                    ycStateDict[colorId].inUse = true;
                }

                // From right to left pass: Maximize HR
                foreach (IControlDataYcRw yc in cols)
                {
                    Key16 colorIdMoved = yc.YcColorKey;
                    ITableItemRefYc item = tableYc[colorIdMoved];
                    int track = item.Track;

                    bool wasMoved = false;
                    bool wasMovedLeft = false;

                    // The moved carrier's not-optimizable flag from GetCycles is cleared before
                    // its track is walked.
                    ycStateDict[colorIdMoved].notOptimizable = false;
                    // The home position on the side opposite the working direction is reset if
                    // this unit set it, so it is recomputed.
                    if (ycStateDict[colorIdMoved].ycMetaData.currentDirection == CarriageDirection.LeftToRight) // Left to right
                    {
                        if (yc.HomePosRight != null && yc.IsHomePosRightSetByProcessUnit)
                        {
                            yc.HomePosRight = 0;
                        }
                    }
                    else
                    {
                        if (yc.HomePosLeft != null && yc.IsHomePosLeftSetByProcessUnit)
                        {
                            yc.HomePosLeft = 0;
                        }
                    }

                    byte elementCount = 0;

                    // Walking from order position 0 upward: carriers not met yet raise their maxHR
                    // only after counting has begun, and only without clamps. Met carriers of this
                    // piece that move left to right are counted when counting has begun, when they
                    // are not optimizable, or when they sit near the right fabric border.
                    for (int orderPos = 0; orderPos < ycOnTrack[track]; orderPos++)
                    {
                        Key16 colorId = ycOrderOnTrack[track, orderPos];
                        if (ycStateDict.ContainsKey(colorId))
                        {
                            if (!ycStateDict[colorId].inUse)
                            {
                                if (!clampUsed)
                                {
                                    if (elementCount > 0)
                                    {
                                        elementCount++;
                                        ycStateDict[colorId].maxHR = Math.Max(ycStateDict[colorId].maxHR, elementCount);
                                    }
                                }
                            }
                            else if (ycStateDict[colorId].ycMetaData.fabricPieceNumber == piece)
                            {
                                item = tableYc[colorId];

                                // With YD optimization on, the carrier must sit exactly on the
                                // right fabric border; without it, within one cabinet width of it.
                                bool ycNearShapeBorder = configData.DoOptimizeYd ? ycStateDict[colorId].ycMetaData.distanceToRightFabricBorderNic32 == 0 : ycStateDict[colorId].ycMetaData.distanceToRightFabricBorderNic32 < item.CabinetWidth;

                                if ((elementCount > 0 || ycStateDict[colorId].notOptimizable || ycNearShapeBorder) && ycStateDict[colorId].ycMetaData.currentDirection == CarriageDirection.LeftToRight)
                                {
                                    // Get HR YC
                                    IRowData changeRow = State.GetRowByIndex(ycStateDict[colorId].lastRowMoved);
                                    IControlDataYcsRw changeRowCols = changeRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                                    IControlDataYcRw colToChange = changeRowCols.FirstOrDefault(ycToFind => ycToFind.YcColorKey.Key == colorId.Key);

                                    elementCount++;

                                    if (colToChange.HomePosRight != null)
                                    {
                                        var colHomePosRight = (int)colToChange.HomePosRight;

                                        // When a larger HR set by this unit is kept, elementCount
                                        // has already advanced, so the next carrier still gets the
                                        // following number. A value not set by this unit is fixed,
                                        // and counting resumes from it. Example: carriers A, B and
                                        // C near the border get 1, 2 and 3; if B has a fixed HR of
                                        // 5, C gets 6.
                                        if (colHomePosRight > elementCount && colToChange.IsHomePosRightSetByProcessUnit)
                                        {
                                            // Position has already been set but is larger - keep it
                                            continue;
                                        }
                                        else if (!colToChange.IsHomePosRightSetByProcessUnit)
                                        {
                                            // Position can't be modified - start counting from there
                                            elementCount = (byte)colHomePosRight;
                                        }
                                    }

                                    ycStateDict[colorId].currentHR = elementCount;
                                    ycStateDict[colorId].maxHR = Math.Max(ycStateDict[colorId].maxHR, elementCount);

                                    colToChange.HomePosRight = elementCount;

                                    changeRow.Set(ControlDataKind.Ycs, changeRowCols); // HRSetByProcesUnit changed

                                    if (colorIdMoved.Key == colorId.Key)
                                    {
                                        wasMoved = true;
                                    }

                                    firstModifiedRowIndex = Math.Min(changeRow.RowIndex, firstModifiedRowIndex);
                                    lastModifiedRowIndex = Math.Max(changeRow.RowIndex, lastModifiedRowIndex);
                                }
                            }
                        }
                    }

                    if (!wasMoved)
                    {
                        // If there is no other yc on the same track on the left, force idle yc position
                        var colors = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                        IControlDataYcsRw colsMoved = colors.GetWriteable();
                        var colToChange = colsMoved.FirstOrDefault(ycToFind => ycToFind.YcColorKey.Key == colorIdMoved.Key);
                        // currentHR holds the last HR assigned to this carrier, or 0 when none has
                        // been assigned yet.
                        colToChange.HomePosRight = ycStateDict[colorIdMoved].currentHR;
                        row.Set(ControlDataKind.Ycs, colsMoved); // HomePosRight changed
                    }

                    // From left to right pass: Maximize HL
                    elementCount = 0;

                    // The HL pass mirrors the HR pass, walking the track from its last order
                    // position and counting carriers that move right to left near the left fabric
                    // border.
                    for (int orderPos = ycOnTrack[track] - 1; orderPos >= 0; orderPos--)
                    {
                        Key16 colorId = ycOrderOnTrack[track, orderPos];
                        if (ycStateDict.ContainsKey(colorId))
                        {
                            if (!ycStateDict[colorId].inUse)
                            {
                                if (!clampUsed)
                                {
                                    if (elementCount > 0)
                                    {
                                        elementCount++;
                                        ycStateDict[colorId].maxHL = Math.Max(ycStateDict[colorId].maxHL, elementCount);
                                    }
                                }
                            }
                            else if (ycStateDict[colorId].ycMetaData.fabricPieceNumber == piece)
                            {
                                item = tableYc[colorId];

                                bool ycNearShapeBorder = configData.DoOptimizeYd ? ycStateDict[colorId].ycMetaData.distanceToLeftFabricBorderNic32 == 0 : ycStateDict[colorId].ycMetaData.distanceToLeftFabricBorderNic32 < item.CabinetWidth;

                                if ((elementCount > 0 || ycStateDict[colorId].notOptimizable || ycNearShapeBorder) && ycStateDict[colorId].ycMetaData.currentDirection == CarriageDirection.RightToLeft)
                                {
                                    // Get HL yc
                                    IRowData changeRow = State.GetRowByIndex(ycStateDict[colorId].lastRowMoved);
                                    IControlDataYcsRw changeRowCols = changeRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                                    IControlDataYcRw colToChange = changeRowCols.FirstOrDefault(ycToFind => ycToFind.YcColorKey.Key == colorId.Key);

                                    elementCount++;

                                    if (colToChange.HomePosLeft != null)
                                    {
                                        var colHomePosLeft = (int)colToChange.HomePosLeft;

                                        if (colHomePosLeft > elementCount && colToChange.IsHomePosLeftSetByProcessUnit)
                                        {
                                            // Position has already been set but is larger - keep it
                                            continue;
                                        }
                                        else if (!colToChange.IsHomePosLeftSetByProcessUnit)
                                        {
                                            // Position can't be modified - start counting from there
                                            elementCount = (byte)colHomePosLeft;
                                        }
                                    }

                                    ycStateDict[colorId].currentHL = elementCount;
                                    ycStateDict[colorId].maxHL = Math.Max(ycStateDict[colorId].maxHL, elementCount);

                                    colToChange.HomePosLeft = elementCount;

                                    changeRow.Set(ControlDataKind.Ycs, changeRowCols); // HLSetByProcesUnit changed

                                    if (colorIdMoved.Key == colorId.Key)
                                    {
                                        wasMovedLeft = true;
                                    }

                                    firstModifiedRowIndex = Math.Min(changeRow.RowIndex, firstModifiedRowIndex);
                                    lastModifiedRowIndex = Math.Max(changeRow.RowIndex, lastModifiedRowIndex);
                                }
                            }
                        }
                    }

                    if (!wasMovedLeft)
                    {
                        // If there is no other YC on the same track on the right, force idle yc position
                        var colors = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                        IControlDataYcsRw colsMoved = colors.GetWriteable();
                        var colToChange = colsMoved.FirstOrDefault(ycToFind => ycToFind.YcColorKey.Key == colorIdMoved.Key);
                        colToChange.HomePosLeft = ycStateDict[colorIdMoved].currentHL;
                        row.Set(ControlDataKind.Ycs, colsMoved); // HomePosLeft changed
                    }
                }
            }
        }

        public void FindFirstRowWithYLC()
        {
            ylcStartRow = 0;
        }

        /// <summary>
        /// Walks the rows in order, keeping one clamp-enable flag per side that the rows collected
        /// by SearchClampBedSintralCommands switch on and off. Reports carriers standing over the
        /// clamp bed of an enabled side when the machine has no collection clamp. Returns true when
        /// nothing was reported.
        /// </summary>
        public bool FindNotClampedYcOverClampBed()
        {            
            bool enableLeft = true;
            bool enableRight = true;
            bool found = false;
            var tableYc = this.Order.TableYc;

            int rightBorder;
            int leftBorder;

            for (int rowIndex = 0; rowIndex < State.NrOfRows; rowIndex++)
            {
                var currentRow = State.GetRowByIndex(rowIndex);
                var currentCols = currentRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                // Disables are tested after enables, so a row listed for both ends with that side
                // disabled.
                if (rowsClampEnableRight.Contains(currentRow))
                {
                    enableRight = true;
                }

                if (rowsClampEnableLeft.Contains(currentRow))
                {
                    enableLeft = true;
                }

                if (rowsClampDisableRight.Contains(currentRow))
                {
                    enableRight = false;
                }

                if (rowsClampDisableLeft.Contains(currentRow))
                {
                    enableLeft = false;
                }

                foreach (IControlDataYc item in currentCols)
                {
                    Key16 colorId = item.YcColorKey;
                    // Carriers at absolute position 0 or at the SEN border position are not
                    // checked.
                    if (item.AbsoluteYcPosNic32 != 0
                        && true /* item.Clamp != ClampInstruction.Disabled: other version */
                        && true /* item.Clamp != ClampInstruction.CollectionClampWait: other version */
                        && item.BorderPos != YCBorderPos.SenPos)
                    {
                        var ycMetaDataDict = (Dictionary<Key16, YarnCarrierMetaData>)currentRow.MetaData.GetCustomMetaData("YcMetaDataDict").Value;
                        bool isOverClampBed = false;
                        // A carrier working left to right is checked against the right clamp bed;
                        // any other direction against the left one.
                        if (ycMetaDataDict[colorId].currentDirection == CarriageDirection.LeftToRight) // currentDirection - working direction from left to right
                        {
                            if ((rightClampsAvailable && enableRight))
                            {
                                // Example: a bed width of 20000 and a clamp distance of 800 give a
                                // right limit of 1920 + 20000 + 800 - 16 = 22704; a carrier beyond
                                // it is over the clamp bed.
                                rightBorder = 1920 + needleBedWidthNic32 + distanceClampToNeedleBedNic32 - 16;
                                if (item.AbsoluteYcPosNic32 > rightBorder)
                                {
                                    isOverClampBed = true;
                                }
                            }
                        }
                        else if (leftClampsAvailable && enableLeft)
                        {
                            // The left limit mirrors the right one and is moved further left by 2
                            // / needlesPerInch × 32, truncated. Example: clamp distance 800 and 8
                            // needles per inch give 1920 - 800 + 16 - 8 = 1128.
                            leftBorder = 1920 - distanceClampToNeedleBedNic32 + 16;
                            leftBorder -= (int)(2 / needlesPerInch * 32);
                            if (item.AbsoluteYcPosNic32 < leftBorder)
                            {
                                isOverClampBed = true;
                            }
                        }

                        var machineAttrib = this.State.FindMachineData()?.Attrib;
                        if (isOverClampBed && machineAttrib != null && !machineAttrib.Clamp.UsedConfig.CollectionClamp)
                        {
                            // The pin position uses the first needle column, or the last one for
                            // base positions 7 to 10.
                            int trackSide = (int)tableYc[colorId].BasePosition >= 7 && (int)tableYc[colorId].BasePosition <= 10 ? machineAttrib.Gauges.NeedleCount - 1 : 0;

                            var info = (column: (uint?)State.GetColumnByIndex(trackSide).ColumnId,
                                        row: (uint)currentRow.RowId,
                                        controlDataKind: (ControlDataKind?)null);
                            // Both per-color lists are created together, so both dictionaries
                            // always hold the same keys.
                            if (!ycNotClampedOverClampBedPinPositions.ContainsKey(colorId))
                            {
                                ycNotClampedOverClampBedPinPositions[colorId] = new List<(uint?, uint, ControlDataKind?)>();
                                ycNotClampedOverClampBedList[colorId] = new List<string>();
                            }
                            ycNotClampedOverClampBedPinPositions[colorId].Add(info);
                            ycNotClampedOverClampBedList[colorId].Add(this.searchSyntaxGenerator.SearchRowById(currentRow.RowId));

                            found = true;

                            this.searchSyntaxGenerator.SearchRowByIndex(currentRow.RowIndex);
                        }
                    }
                }
            }

            // One message per carrier color lists every row where that carrier was found.
            if (found)
            {
                foreach (Key16 colorId in ycNotClampedOverClampBedList.Keys)
                {
                    var item = tableYc[colorId];
                    string trackBasePos = item.Track + item.BasePosition.ToString();

                    AddMessage(new OYD_NotClampedYcOverClampBedMessage(trackBasePos, this.State, ycNotClampedOverClampBedList[colorId], ycNotClampedOverClampBedPinPositions[colorId]));
                }
            }

            return !found;
        }

        /// <summary>
        /// Steps the overrun calculator through all rows. For each horizontal row and fabric piece,
        /// it opens a BorderInfo whenever a carrier leaves a shape border and closes it when the
        /// carrier next appears. Along the way it raises the minimum distances of open records for
        /// racking and presser feet, fills ycOnBorderCache, and on ADF machines caps the maximum
        /// distance on blocked tracks. Returns false when a cap falls below a minimum.
        /// </summary>
        public bool YdOptPreProcessing()
        {
            IMcAttrib machineAttrib = this.State.FindMachineData()?.Attrib;
            var tableYc = this.Order.TableYc;
            if (machineAttrib == null)
            {
                throw new Exception("No machine attributes found!");
            }

            tracksBlockedLeft = new bool[machineAttrib.TrackYcConfig.TrackCount];
            tracksBlockedRight = new bool[machineAttrib.TrackYcConfig.TrackCount];

            // Block tracks that contain YC that are not used in the VK
            for (int track = 0; track < machineAttrib.TrackYcConfig.TrackCount; track++)
            {
                // Every track starts blocked on both sides.
                tracksBlockedLeft[track] = true;
                tracksBlockedRight[track] = true;
            }

            // Each used yarn carrier color unblocks one side of its track, chosen by base
            // position: 3 to 6 unblock the left side, any other the right. Track is 1-based, hence
            // Track - 1.
            tableYc.Where(yc => State.UsedYarnCarriers.Contains(yc.Key) && ColorTableKeyExtension.GetTableColorType(yc.Key) == TableColorTypes.YarnCarrierColor).ForEach(yc =>
            {
                // Block track
                if ((int)yc.BasePosition >= 3 && (int)yc.BasePosition <= 6)
                {
                    tracksBlockedLeft[yc.Track - 1] = false;
                }
                else
                {
                    tracksBlockedRight[yc.Track - 1] = false;
                }

                if (yc.YarnCarrierType == YcType.Autarkic)
                {
                    isAdfMachine = true;
                }
            });

            double defaultRangeStartNic32 = (machineAttrib.Clamp.UsedConfig.DistanceClampToOuterNeedle + machineAttrib.Clamp.UsedConfig.DistanceCatchhook1Clamp1) * 32;
            double inBetweenClampPosNic32 = machineAttrib.Clamp.UsedConfig.DistanceBetweenClampPos * 32;
            // Re-initialized so the row-by-row Start calls below begin again from the first row.
            overrunCalculator.Initialize();
            Dictionary<Key16, YcStateContainer> ycState = overrunCalculator.GetCurrentYcState();
            for (int rowIndex = 0; rowIndex < State.NrOfRows; rowIndex++)
            {
                var row = State.GetRowByIndex(rowIndex);
                var controls = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);

                overrunCalculator.Start(rowIndex, rowIndex);

                var carrierState = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                if (shared.IsVerticalDirection(carrierState.CarriageDirectionInstruction))
                {
                    // Process only horizontal carriage directions
                    continue;
                }

                // Get ShapeBorderMetaData
                var metaDataEntry = row.MetaData.GetCustomMetaData("ShapeBorderMetaData");
                ShapeBorderMetaData shapeBorderMetaData;
                if (metaDataEntry != null)
                {
                    shapeBorderMetaData = (ShapeBorderMetaData)metaDataEntry.Value;
                }
                else
                {
                    throw new Exception("No ShapeBorderMetaData found in Row " + row.RowNumber + "! Check shape borders and yarn carrier data");
                }

                // Get YarnCarrierMetaData
                metaDataEntry = row.MetaData.GetCustomMetaData("YcMetaDataDict");
                Dictionary<Key16, YarnCarrierMetaData> yarnCarrierInfoDict;
                if (metaDataEntry != null)
                {
                    yarnCarrierInfoDict = (Dictionary<Key16, YarnCarrierMetaData>)metaDataEntry.Value;
                }
                else
                {
                    throw new Exception("No YarnCarrierMetaData found in Row " + row.RowNumber + "! Check shape borders and yarn carrier data");
                }

                // A missing racking value counts as 0.
                int rackingOffset = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.GetValueOrDefault();

                bool wfootFbActive = false;
                bool efootFbActive = false;
                // Row presser foot settings apply only for W and WK presser foot types; a foot
                // counts as active when its control is not Auto.
                if (presserFootType == Phx.Components.Data.PatternData.Machine.PresserFootType.TypeW || presserFootType == Phx.Components.Data.PatternData.Machine.PresserFootType.TypeWK)
                {
                    // Use presser foot settings from row control data
                    wfootFbActive = !row.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW).IsAuto;
                    efootFbActive = !row.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE).IsAuto;
                }

                int numberOfFabricPieces = shapeBorderMetaData.ShapeEdgesLeft.Count(x => x >= 0);

                for (int fabricPieceNumber = 1; fabricPieceNumber <= numberOfFabricPieces; fabricPieceNumber++)
                {
                    int shapeLeft = shapeBorderMetaData.ShapeEdgesLeft[fabricPieceNumber];
                    int shapeRight = shapeBorderMetaData.ShapeEdgesRight[fabricPieceNumber];

                    // Each carrier's newest open record tracks the outermost shape edge reached
                    // while it is open: the smallest left edge or the largest right edge.
                    // ProcessDisabledBorderTracking compares this with the edge at knit-out.
                    foreach (var colorId in borderDict.Keys)
                    {
                        var item = borderDict[colorId].Last();
                        if (item.knitInRowIndex == int.MaxValue)
                        {
                            item.outmostBorderPos = item.border == Border.left ? Math.Min(item.outmostBorderPos, shapeLeft) : Math.Max(item.outmostBorderPos, shapeRight);
                        }
                    }

                    double shapeLeftPosNic32 = converter.NeedlePositionToNic32(shapeLeft);
                    double shapeRightPosNic32 = converter.NeedlePositionToNic32(shapeRight);

                    int presserFootMinDistanceTrack0 = 0;
                    int presserFootMinDistanceTrack1 = 0;
                    int presserFootMinDistanceTrack0Moving = 0;
                    int presserFootMinDistanceTrack1Moving = 0;

                    // Rows without carriers that are not empty or NA can only widen minimum
                    // distances, and only for an active W or E foot; all other rows take the
                    // carrier branch.
                    if (!controls.Any() && !row.IsEmptyOrNANotRow)
                    {
                        if (wfootFbActive || efootFbActive)
                        {
                            // W-/E-Feet:
                            // If on shape borders are YC with W-/E-footFb active, the minimum distance
                            // behind shape borders must take the parking areas into account.
                            // Without YC, only WPresserFootRanges / EPresserFootRanges can be used.
                            foreach (var colorKey in borderDict.Keys)
                            {
                                int track = shared.GetTrackGroupIndex(tableYc[colorKey].Track, machineAttrib.TrackYcConfig.TrackCount);
                                int minLeftTrack = Math.Min(wfootFbActive ? overrunCalculator.WPresserFootRanges(track, fabricPieceNumber).Parking.LeftRangeBeginNic32 : int.MaxValue,
                                                            efootFbActive ? overrunCalculator.EPresserFootRanges(track, fabricPieceNumber).Parking.LeftRangeBeginNic32 : int.MaxValue);
                                int maxRightTrack = Math.Max(wfootFbActive ? overrunCalculator.WPresserFootRanges(track, fabricPieceNumber).Parking.RightRangeEndNic32 : int.MinValue,
                                                             efootFbActive ? overrunCalculator.EPresserFootRanges(track, fabricPieceNumber).Parking.RightRangeEndNic32 : int.MinValue);
                                int minLeftTrackMoving = Math.Min(wfootFbActive ? overrunCalculator.WPresserFootRanges(track, fabricPieceNumber).Parking.LeftRangeBeginNic32 : int.MaxValue,
                                                                  efootFbActive ? overrunCalculator.EPresserFootRanges(track, fabricPieceNumber).Parking.LeftRangeBeginNic32 : int.MaxValue);
                                int maxRightTrackMoving = Math.Max(wfootFbActive ? overrunCalculator.WPresserFootRanges(track, fabricPieceNumber).Parking.RightRangeEndNic32 : int.MinValue,
                                                                   efootFbActive ? overrunCalculator.EPresserFootRanges(track, fabricPieceNumber).Parking.RightRangeEndNic32 : int.MinValue);

                                // How far the parking range reaches beyond the rounded shape edge
                                // becomes a minimum distance, plus one when positive. Example: a
                                // left edge at 100.3 rounds up to 101; with parking beginning at
                                // 95 this gives 6, then 7.
                                int diffLeftTrack = Math.Max(0, (int)Math.Ceiling(shapeLeftPosNic32) - minLeftTrack);
                                int diffRightTrack = Math.Max(0, maxRightTrack - (int)Math.Floor(shapeRightPosNic32));
                                int diffLeftTrackMoving = Math.Max(0, (int)Math.Ceiling(shapeLeftPosNic32) - minLeftTrackMoving);
                                int diffRightTrackMoving = Math.Max(0, maxRightTrackMoving - (int)Math.Floor(shapeRightPosNic32));

                                if (diffLeftTrack > 0 || diffRightTrack > 0 || diffLeftTrackMoving > 0 || diffRightTrackMoving > 0)
                                {
                                    // Track group 0 uses the parking values and the other groups
                                    // the moving ones.
                                    int diffLeft = track == 0 ? diffLeftTrack       : diffLeftTrackMoving;
                                    int diffRight = track == 0 ? diffRightTrack     : diffRightTrackMoving;

                                    if (diffLeft > 0)
                                    {
                                        diffLeft++;
                                    }
                                    if (diffRight > 0)
                                    {
                                        diffRight++;
                                    }

                                    var item = borderDict[colorKey].Last();
                                    if (item.knitInRowIndex == int.MaxValue)
                                    {
                                        item.minDistNic32 = Math.Max(item.minDistNic32, item.border == Border.left ? diffLeft : diffRight);
                                    }
                                }
                            }
                        }                        
                    }
                    else
                    {
                        IEnumerable<IControlDataYc> controlList = controls;

                        // Left
                        bool shapeBorderUsed = false;
                        foreach (IControlDataYc yc in controlList)
                        {
                            Key16 colorId = yc.YcColorKey;
                            YarnCarrierMetaData dictEntry = yarnCarrierInfoDict[colorId];

                            // Is yc in the same fabric piece?
                            if (dictEntry.fabricPieceNumber == fabricPieceNumber)
                            {
                                YarnCarrierState state = ycState[colorId].current;

                                // Check shape borders
                                if (!shapeBorderUsed && rackingOffset > 0 && !state.LastRaisedNeedleOnFrontBed)
                                {
                                    // With positive racking, raised needles beyond the right shape
                                    // edge push every open right record out by that needle range,
                                    // rounded up. Negative racking does the same on the left. A
                                    // missing raised needle (int.MinValue) gives no offset. A
                                    // positive-racking check stops the check for later carriers of
                                    // this piece even without an offset; a negative one does so
                                    // only after an offset.
                                    int shapeBorderRaisedNeedlesOffset = state.LastRaisedNeedle == int.MinValue ? int.MinValue : state.LastRaisedNeedle - shapeRight;

                                    if (shapeBorderRaisedNeedlesOffset > 0)
                                    {
                                        var minDistance = converter.NeedleRangeToNic32(shapeBorderRaisedNeedlesOffset, RoundingType.RoundUp);
                                        
                                        foreach (Key16 key in borderDict.Keys)
                                        {
                                            var item = borderDict[key].Last();
                                            if (item.knitInRowIndex == int.MaxValue && item.border == Border.right)
                                            {
                                                item.minDistNic32 = Math.Max(item.minDistNic32, minDistance);
                                            }
                                        }
                                    }

                                    shapeBorderUsed = true;
                                }
                                else if (!shapeBorderUsed && rackingOffset < 0 && !state.FirstRaisedNeedleOnFrontBed)
                                {
                                    int shapeBorderRaisedNeedlesOffset = state.FirstRaisedNeedle == int.MinValue ? int.MinValue : shapeLeft - state.FirstRaisedNeedle;

                                    if (shapeBorderRaisedNeedlesOffset > 0)
                                    {
                                        var minDistance = converter.NeedleRangeToNic32(shapeBorderRaisedNeedlesOffset, RoundingType.RoundUp);

                                        foreach (Key16 key in borderDict.Keys)
                                        {
                                            var item = borderDict[key].Last();
                                            if (item.knitInRowIndex == int.MaxValue && item.border == Border.left)
                                            {
                                                item.minDistNic32 = Math.Max(item.minDistNic32, minDistance);
                                            }
                                        }

                                        shapeBorderUsed = true;
                                    }
                                }

                                // When this carrier's weave or knit-in presser foot is active,
                                // open records of carriers present in this row take the moving
                                // presser foot distance, and others the parking distance, each
                                // plus one when positive. The four presser foot values stay set
                                // for the rest of this piece and also feed the minimum distance of
                                // records opened below.
                                if ((state.IsWeavePresserFootActive || state.IsKnitInPresserFootActive))
                                {
                                    int diffLeft0Track = Math.Max(0, (int)Math.Ceiling(shapeLeftPosNic32) - overrunCalculator.GetLeftmostPresserFootPosNic32Parking(ycState[colorId].current, 0));
                                    int diffRight0Track = Math.Max(0, overrunCalculator.GetRightmostPresserFootPosNic32Parking(ycState[colorId].current, 0) - (int)Math.Floor(shapeRightPosNic32));
                                    int diffLeft1Track = Math.Max(0, (int)Math.Ceiling(shapeLeftPosNic32) - overrunCalculator.GetLeftmostPresserFootPosNic32Parking(ycState[colorId].current, 1));
                                    int diffRight1Track = Math.Max(0, overrunCalculator.GetRightmostPresserFootPosNic32Parking(ycState[colorId].current, 1) - (int)Math.Floor(shapeRightPosNic32));

                                    presserFootMinDistanceTrack0Moving = Math.Max(0, (int)Math.Ceiling(shapeLeftPosNic32) - overrunCalculator.GetLeftmostPresserFootPosNic32Moving(ycState[colorId].current, 0));
                                    presserFootMinDistanceTrack0       = Math.Max(0, overrunCalculator.GetRightmostPresserFootPosNic32Moving(ycState[colorId].current, 0) - (int)Math.Floor(shapeRightPosNic32));
                                    presserFootMinDistanceTrack1Moving = Math.Max(0, (int)Math.Ceiling(shapeLeftPosNic32) - overrunCalculator.GetLeftmostPresserFootPosNic32Moving(ycState[colorId].current, 1));
                                    presserFootMinDistanceTrack1       = Math.Max(0, overrunCalculator.GetRightmostPresserFootPosNic32Moving(ycState[colorId].current, 1) - (int)Math.Floor(shapeRightPosNic32));

                                    foreach (Key16 key in borderDict.Keys)
                                    {
                                        int track = shared.GetTrackGroupIndex(tableYc[key].Track, machineAttrib.TrackYcConfig.TrackCount);
                                        int diffLeft;
                                        int diffRight;
                                        
                                        if (controlList.Any(x => x.YcColorKey.Key == key.Key))
                                        {
                                            diffLeft = track == 0 ? presserFootMinDistanceTrack0Moving : presserFootMinDistanceTrack1Moving;
                                            diffRight = track == 0 ? presserFootMinDistanceTrack0 : presserFootMinDistanceTrack1;
                                        }
                                        else
                                        {
                                            diffLeft = track == 0 ? diffLeft0Track : diffLeft1Track;
                                            diffRight = track == 0 ? diffRight0Track : diffRight1Track;
                                        }

                                        if (diffLeft > 0)
                                        {
                                            diffLeft++;
                                        }
                                        if (diffRight > 0)
                                        {
                                            diffRight++;
                                        }

                                        var item = borderDict[key].Last();
                                        if (item.knitInRowIndex == int.MaxValue)
                                        {
                                            item.minDistNic32 = Math.Max(item.minDistNic32, item.border == Border.left ? diffLeft : diffRight);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Right
                    foreach (IControlDataYc yc in controls)
                    {
                        // This loop handles both working directions. It classifies each carrier of
                        // the piece as outside the left or right border, closes its previous
                        // record and opens new ones.
                        Key16 colorId = yc.YcColorKey;
                        YarnCarrierMetaData dictEntry = yarnCarrierInfoDict[colorId];

                        // Is YC in the same fabric piece?
                        if (dictEntry.fabricPieceNumber == fabricPieceNumber)
                        {
                            // Plating order is the carrier's index among the plating entry's
                            // non-zero keys: -1 if absent, 0 without plating.
                            int platingOrder = 0;
                            if (yc.UsedYcPlatingColorKey.Key != Key16.Empty.Key)
                            {
                                platingOrder = Order.TablePlatingYarnCarrier[yc.UsedYcPlatingColorKey].NonZeroYcColorKeys.ToList().IndexOf(yc.YcColorKey);
                            }

                            // Check whether YC is row out
                            int ycWidth = tableYc[colorId].CabinetWidth;
                            YarnCarrierState state = ycState[colorId].current;

                            // The outside flags persist per carrier between the rows in which it
                            // appears; their old values decide whether a previous record is
                            // closed.
                            YdOptState ydOptState;
                            if (!YdOptStateDict.TryGetValue(colorId, out ydOptState))
                            {
                                ydOptState = new YdOptState();
                                YdOptStateDict[colorId] = ydOptState;
                            }

                            // Save old states
                            bool oldOutsideRight = ydOptState.outsideRight;
                            bool oldOutsideLeft = ydOptState.outsideLeft;

                            bool senYC = false;
                            bool waitYC = false;
                            int waitPos = state.WaitPos ? state.WaitPosOffset : 0;

                            ydOptState.outsideRight = false;
                            ydOptState.outsideLeft = false;

                            // Classification for left to right, first match wins. SEN flag:
                            // outside on the SEN border, needing a YD only when clamps are off. In
                            // a clamp or over the collection clamp bed: outside without YD, or
                            // skipped if already outside last time. Reaching the shape edge:
                            // knitted to the border, needing a YD. Within one cabinet width of the
                            // edge: outside without YD. Example: right color needle 198 with
                            // racking +2 against edge 200 counts as knitted to the border.
                            if (dictEntry.currentDirection == CarriageDirection.LeftToRight)
                            {
                                int rightColorPosNeedle = yc.ColorPosRightNeedle + (rackingOffset > 0 ? rackingOffset : 0);

                                if (state.SEN_Flag)
                                {
                                    waitYC = true;
                                    ydOptState.outsideRight = true;
                                    ydOptState.knittedToBorder = !overrunCalculator.AreClampsEnabled;
                                }
                                else if (state.InClamp || state.IsOverCollectionClampBed)
                                {
                                    if (oldOutsideRight)
                                    {
                                        senYC = true;
                                    }
                                    else
                                    {
                                        ydOptState.outsideRight = true;
                                        ydOptState.knittedToBorder = false;
                                    }
                                }
                                else if (rightColorPosNeedle >= shapeRight)
                                {
                                    ydOptState.outsideRight = true;
                                    ydOptState.knittedToBorder = true;
                                }
                                else if (state.MaxAbsolutePosNic32 > shapeRightPosNic32 - ycWidth)
                                {
                                    ydOptState.outsideRight = true;
                                    ydOptState.knittedToBorder = false;
                                }
                            }
                            else
                            {
                                // The right-to-left case mirrors this against the left edge,
                                // adding negative racking to the left color needle.
                                int leftColorPosNeedle = yc.ColorPosLeftNeedle + (rackingOffset < 0 ? rackingOffset : 0);

                                if (state.SEN_Flag)
                                {
                                    waitYC = true;
                                    ydOptState.outsideLeft = true;
                                    ydOptState.knittedToBorder = !overrunCalculator.AreClampsEnabled;
                                }
                                else if (state.InClamp || state.IsOverCollectionClampBed)
                                {
                                    if (oldOutsideLeft)
                                    {
                                        senYC = true;
                                    }
                                    else
                                    {
                                        ydOptState.outsideLeft = true;
                                        ydOptState.knittedToBorder = false;
                                    }
                                }
                                else if (leftColorPosNeedle <= shapeLeft)
                                {
                                    ydOptState.outsideLeft = true;
                                    ydOptState.knittedToBorder = true;
                                }
                                else if (state.MaxAbsolutePosNic32 < shapeLeftPosNic32 + ycWidth)
                                {
                                    ydOptState.outsideLeft = true;
                                    ydOptState.knittedToBorder = false;
                                }
                            }

                            // Finalize the previous BorderInfo of this YC
                            if (oldOutsideRight || oldOutsideLeft)
                            {
                                // Any record left open from the carrier's previous appearance ends
                                // at this row, even when a new one is opened below.
                                var item = borderDict[colorId].Last();
                                item.knitInRowIndex = rowIndex;
                                item.platingOrder = platingOrder;
                                item.isInlayThread = item.isInlayThread || state.IsInlayThread;
                            }

                            // Moving presser foot distances from this carrier's own state replace
                            // those carried over from the left loop.
                            if (state.IsWeavePresserFootActive || state.IsKnitInPresserFootActive)
                            {
                                presserFootMinDistanceTrack0Moving = Math.Max(0, (int)Math.Ceiling(shapeLeftPosNic32) - overrunCalculator.GetLeftmostPresserFootPosNic32Moving(state, 0));
                                presserFootMinDistanceTrack0       = Math.Max(0, overrunCalculator.GetRightmostPresserFootPosNic32Moving(state, 0) - (int)Math.Floor(shapeRightPosNic32));
                                presserFootMinDistanceTrack1Moving = Math.Max(0, (int)Math.Ceiling(shapeLeftPosNic32) - overrunCalculator.GetLeftmostPresserFootPosNic32Moving(state, 1));
                                presserFootMinDistanceTrack1       = Math.Max(0, overrunCalculator.GetRightmostPresserFootPosNic32Moving(state, 1) - (int)Math.Floor(shapeRightPosNic32));
                            }

                            int track = shared.GetTrackGroupIndex(keyToTrack[colorId], machineAttrib.TrackYcConfig.TrackCount);

                            int diffLeft             = track == 0 ? presserFootMinDistanceTrack0Moving : presserFootMinDistanceTrack1Moving;
                            int diffRight            = track == 0 ? presserFootMinDistanceTrack0       : presserFootMinDistanceTrack1;

                            if (diffLeft > 0)
                            {
                                diffLeft++;
                            }
                            if (diffRight > 0)
                            {
                                diffRight++;
                            }

                            // Only process yarn carriers not behind closed sen
                            if (!senYC)
                            {
                                // A left record stores the edge where the carrier left, its home
                                // position, and the distance from the left edge to needle 0 for
                                // slot calculations. It starts open, with an unknown distance, no
                                // YD and no cap.
                                if (ydOptState.outsideLeft)
                                {
                                    var item = new BorderInfo();
                                    item.border = Border.left;
                                    item.onSenBorder = waitYC;
                                    item.knitOutRowIndex = rowIndex;
                                    item.knitInRowIndex = int.MaxValue;
                                    item.piece = fabricPieceNumber;
                                    item.platingOrder = platingOrder;
                                    item.currentYdNic32 = 0;
                                    item.forcedYdNic32 = 0;
                                    item.minDistNic32 = diffLeft;
                                    item.maxDistNic32 = int.MaxValue;
                                    item.homePos = state.HL;
                                    item.ydRequired = ydOptState.knittedToBorder;
                                    item.thisYcColorKey = colorId;
                                    item.isInlayThread = false;
                                    item.borderPosOut = shapeLeft;
                                    item.outmostBorderPos = shapeLeft;
                                    item.absDistFromBorderNic32 = int.MinValue;
                                    item.distanceBorderToSenNic32 = shapeLeftPosNic32 - converter.NeedlePositionToNic32(0);
                                    item.borderTrackingDisabled = state.BorderTrackingDisabled;
                                    item.waitPos = waitPos;

                                    ITableItemRefYc yarnCarrier = tableYc[colorId];
                                    // Autarkic types take their engaging widths from the state.
                                    // Other types, when a default width and both table widths are
                                    // positive, store the difference to the default; otherwise
                                    // both offsets stay 0. BorderInfoComparer orders closed
                                    // records by these offsets.
                                    if (yarnCarrier.YarnCarrierType == YcType.Autarkic || yarnCarrier.YarnCarrierType == YcType.AutarcWarp1Inch || yarnCarrier.YarnCarrierType == YcType.AutarcWarp2Inch || yarnCarrier.YarnCarrierType == YcType.AutarcWarpHole)
                                    {
                                        item.engagingOffsetLeftNic32 = DeziMMToNic32(state.EngagingWidthLeft);
                                        item.engagingOffsetRightNic32 = DeziMMToNic32(state.EngagingWidthRight);
                                    }
                                    else if (overrunCalculator.DefaultEngagingWidth10mm > 0 && yarnCarrier.EngagingWidthLeft > 0 && yarnCarrier.EngagingWidthRight > 0)
                                    {
                                        item.engagingOffsetLeftNic32 = DeziMMToNic32(yarnCarrier.EngagingWidthLeft - overrunCalculator.DefaultEngagingWidth10mm);
                                        item.engagingOffsetRightNic32 = DeziMMToNic32(yarnCarrier.EngagingWidthRight - overrunCalculator.DefaultEngagingWidth10mm);
                                    }

                                    // Carriers outside without a YD, and not at the SEN or in a
                                    // clamp, get their real distance beyond the edge, which
                                    // CalculateYd treats as occupied.
                                    if (!ydOptState.knittedToBorder && !state.SEN_Flag && !state.InClamp)
                                    {
                                        item.absDistFromBorderNic32 = shapeLeftPosNic32 - state.MaxAbsolutePosNic32;
                                    }

                                    // Each record is indexed by carrier and by knit-out row; each
                                    // carrier's list stays in creation order, so Last() is always
                                    // its newest record.
                                    List<BorderInfo> ycList;
                                    if (!borderDict.TryGetValue(colorId, out ycList))
                                    {
                                        ycList = new List<BorderInfo>();
                                        borderDict[colorId] = ycList;
                                    }
                                    borderDict[colorId].Add(item);

                                    List<BorderInfo> biList;
                                    if (!rowOutToBiListDict.TryGetValue(rowIndex, out biList))
                                    {
                                        biList = new List<BorderInfo>();
                                        rowOutToBiListDict[rowIndex] = biList;
                                    }
                                    rowOutToBiListDict[rowIndex].Add(item);
                                }
                                // The right record mirrors the left one; its SEN distance runs
                                // from the right edge to the last needle.
                                if (ydOptState.outsideRight)
                                {
                                    var item = new BorderInfo();
                                    item.border = Border.right;
                                    item.onSenBorder = waitYC;
                                    item.knitOutRowIndex = rowIndex;
                                    item.knitInRowIndex = int.MaxValue;
                                    item.piece = fabricPieceNumber;
                                    item.platingOrder = platingOrder;
                                    item.currentYdNic32 = 0;
                                    item.forcedYdNic32 = 0;
                                    item.minDistNic32 = diffRight;
                                    item.maxDistNic32 = int.MaxValue;
                                    item.homePos = state.HR;
                                    item.ydRequired = ydOptState.knittedToBorder;
                                    item.thisYcColorKey = colorId;
                                    item.isInlayThread = false;
                                    item.borderPosOut = shapeRight;
                                    item.outmostBorderPos = shapeRight;
                                    item.absDistFromBorderNic32 = int.MinValue;
                                    item.distanceBorderToSenNic32 = converter.NeedlePositionToNic32(State.NrOfNeedles - 1) - shapeRightPosNic32;
                                    item.borderTrackingDisabled = state.BorderTrackingDisabled;
                                    item.waitPos = waitPos;

                                    ITableItemRefYc yarnCarrier = tableYc[colorId];
                                    if (yarnCarrier.YarnCarrierType == YcType.Autarkic || yarnCarrier.YarnCarrierType == YcType.AutarcWarp1Inch || yarnCarrier.YarnCarrierType == YcType.AutarcWarp2Inch || yarnCarrier.YarnCarrierType == YcType.AutarcWarpHole)
                                    {
                                        item.engagingOffsetLeftNic32 = DeziMMToNic32(state.EngagingWidthLeft);
                                        item.engagingOffsetRightNic32 = DeziMMToNic32(state.EngagingWidthRight);
                                    }
                                    else if (overrunCalculator.DefaultEngagingWidth10mm > 0 && yarnCarrier.EngagingWidthLeft > 0 && yarnCarrier.EngagingWidthRight > 0)
                                    {
                                        item.engagingOffsetLeftNic32 = DeziMMToNic32(yarnCarrier.EngagingWidthLeft - overrunCalculator.DefaultEngagingWidth10mm);
                                        item.engagingOffsetRightNic32 = DeziMMToNic32(yarnCarrier.EngagingWidthRight - overrunCalculator.DefaultEngagingWidth10mm);
                                    }

                                    if (!ydOptState.knittedToBorder && !state.SEN_Flag && !state.InClamp)
                                    {
                                        item.absDistFromBorderNic32 = state.MaxAbsolutePosNic32 - shapeRightPosNic32;
                                    }

                                    List<BorderInfo> ycList;
                                    if (!borderDict.TryGetValue(colorId, out ycList))
                                    {
                                        ycList = new List<BorderInfo>();
                                        borderDict[colorId] = ycList;
                                    }
                                    borderDict[colorId].Add(item);

                                    List<BorderInfo> biList;
                                    if (!rowOutToBiListDict.TryGetValue(rowIndex, out biList))
                                    {
                                        biList = new List<BorderInfo>();
                                        rowOutToBiListDict[rowIndex] = biList;
                                    }
                                    rowOutToBiListDict[rowIndex].Add(item);
                                }
                            }
                        }
                    }

                    // Create YcOnBorder cache
                    {
                        // The cache for this row and piece lists each carrier's newest record
                        // still open on this piece, so it also holds carriers that left in earlier
                        // rows. Both lists are allocated even when empty.
                        if (ycOnBorderCache[rowIndex, 1, fabricPieceNumber] == null)
                        {
                            ycOnBorderCache[rowIndex, 1, fabricPieceNumber] = new List<BorderInfo>();
                        }
                        if (ycOnBorderCache[rowIndex, 0, fabricPieceNumber] == null)
                        {
                            ycOnBorderCache[rowIndex, 0, fabricPieceNumber] = new List<BorderInfo>();
                        }

                        foreach (Key16 colorKey in borderDict.Keys)
                        {
                            var item = borderDict[colorKey].Last();
                            if (item.knitInRowIndex == int.MaxValue && item.piece == fabricPieceNumber)
                            {
                                ycOnBorderCache[rowIndex, (int)item.border, fabricPieceNumber].Add(item);
                            }
                        }


                        // Border will limit the position of YC that would usually go to much over the border, 
                        // independant from direction. No existing limit taken from knitting area of YC.
                        if (isAdfMachine)
                        {
                            // Define left/right borders
                            double rightBorder = converter.NeedleRangeToNic32(machineAttrib.Gauges.NeedleCount - 1 - shapeRight) + defaultRangeStartNic32;
                            // Blocked tracks cap the maximum distance of records on that side,
                            // using the same formula as the check in Run. A cap below the minimum
                            // distance means the carrier would collide with an unused carrier, and
                            // processing stops.
                            double leftBorder = converter.NeedleRangeToNic32(shapeLeft + 2) + defaultRangeStartNic32;

                            foreach (var item in FindAllYcOnBorder(rowIndex, Border.left, fabricPieceNumber))
                            {
                                var yc = tableYc[item.thisYcColorKey];
                                if (tracksBlockedLeft[yc.Track - 1])
                                {
                                    // We need to consider the width of the cabinet.
                                    double maxPosNic32 = leftBorder + (yc.Track - 1) * inBetweenClampPosNic32 - yc.CabinetWidth;
                                    
                                    item.maxDistNic32 = Math.Min(item.maxDistNic32, maxPosNic32);

                                    // If subtracting width of cabinet yields larger max pos than min pos then rows are overlapping
                                    if (item.minDistNic32 > item.maxDistNic32)
                                    {
                                        var position = this.State.GetPositionIdsAtIndex(0, row.RowIndex); // not column index
                                        var rowSyntax = this.searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);

                                        AddMessage(new OYD_CollisionWithUnusedYcMessage(yc.Track + yc.BasePosition.ToString(), row.RowNumber, (int)yc.Track, this.State, rowSyntax, position ));
                                        
                                        return false; // return used when calling unit from unittests
                                    }
                                }

                            }

                            foreach (var item in FindAllYcOnBorder(rowIndex, Border.right, fabricPieceNumber))
                            {
                                var yc = tableYc[item.thisYcColorKey];
                                if (tracksBlockedRight[yc.Track - 1])
                                {
                                    double minPosNic32 = rightBorder + (yc.Track - 1) * inBetweenClampPosNic32 - yc.CabinetWidth;

                                    item.maxDistNic32 = Math.Min(item.maxDistNic32, minPosNic32);

                                    // If subtracting width of cabinet yields larger max pos than min pos then rows are overlapping
                                    if (item.minDistNic32 > item.maxDistNic32)
                                    {
                                        var position = this.State.GetPositionIdsAtIndex(0, row.RowIndex); // not column index
                                        var rowSyntax = this.searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);

                                        AddMessage(new OYD_CollisionWithUnusedYcMessage(yc.Track + yc.BasePosition.ToString(), row.RowNumber, (int)yc.Track, this.State, rowSyntax, position));

                                        return false; // return used when calling unit from unittests
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Steps the calculator through all rows, carries each carrier's last YD into every
        /// horizontal row in which it appears, and places YDs on every border with CalculateYd. It
        /// then derives one left and one right YD per track from the required records, spaced by
        /// the staggering. These go to this single pattern's node in the YDi table and into rows
        /// whose YD is still 0.
        /// </summary>
        private void OptimizeYd()
        {
            overrunCalculator.Initialize();

            for (int rowIndex = 0; rowIndex < State.NrOfRows; rowIndex++)
            {
                var row = State.GetRowByIndex(rowIndex);
                var controls = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();

                overrunCalculator.Start(rowIndex, rowIndex);

                var carrierState = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);

                if (shared.IsVerticalDirection(carrierState.CarriageDirectionInstruction))
                {
                    // Process only horizontal carriage directions
                    continue;
                }

                // Get ShapeBorderMetaData
                var metaDataEntry = row.MetaData.GetCustomMetaData("ShapeBorderMetaData");
                ShapeBorderMetaData shapeBorderMetaData;
                if (metaDataEntry != null)
                {
                    shapeBorderMetaData = (ShapeBorderMetaData)metaDataEntry.Value;
                }
                else
                {
                    throw new Exception("No ShapeBorderMetaData found in Row " + row.RowNumber + "! Check shape borders and yarn carrier data");
                }

                foreach (IControlDataYcRw item in controls)
                {
                    var colorId = item.YcColorKey;
                    PrevYdValues values;
                    // Nothing in this class clears prevValuesDict. On the second call after
                    // ProcessCycles every carrier therefore already has an entry, and rows start
                    // from the YDs of the first pass; on the first call, a carrier's first row
                    // gets 0.
                    if (!prevValuesDict.TryGetValue(colorId, out values))
                    {
                        values = new PrevYdValues();
                        item.YdOptimizeLeftDeziNic = 0;
                        item.YdOptimizeRightDeziNic = 0;
                        prevValuesDict[colorId] = values;
                    }
                    else
                    {
                        item.YdOptimizeLeftDeziNic = values.ydLeftDeziNic;
                        item.YdOptimizeRightDeziNic = values.ydRightDeziNic;

                        List<BorderInfo> biLeftList;
                        if (rowOutToBiListDict.TryGetValue(row.RowIndex, out biLeftList))
                        {
                            foreach (BorderInfo bi in biLeftList)
                            {
                                if (!bi.ydRequired && bi.thisYcColorKey.Key == colorId.Key)
                                {
                                    // Records without a YD requirement that knit out here take the
                                    // carried YD for their side, divided by 5 into Nic32.
                                    bi.currentYdNic32 = (bi.border == Border.left ? values.ydLeftDeziNic : values.ydRightDeziNic) / 5;
                                }
                            }
                        }

                    }
                }
                row.Set(ControlDataKind.Ycs, controls); // YDOptimize values changed

                // Update YD minimum distance
                int numberOfFabricPieces = shapeBorderMetaData.ShapeEdgesLeft.Count(x => x >= 0);

                BorderInfoComparer comparer = new BorderInfoComparer();

                // The outermost left and right edges of the row are the reference from which
                // CalculateYd measures SEN carriers.
                int firstEdgeLeft = shapeBorderMetaData.ShapeEdgesLeft.First(x => x >= 0);
                int lastEdgeRight = shapeBorderMetaData.ShapeEdgesRight.Last(x => x >= 0);

                double firstEdgeLeftPosNic32 = converter.NeedlePositionToNic32(firstEdgeLeft);
                double lastEdgeRightPosNic32 = converter.NeedlePositionToNic32(lastEdgeRight);

                for (int fabricPieceNumber = 1; fabricPieceNumber <= numberOfFabricPieces; fabricPieceNumber++)
                {
                    // Left
                    var ycOnBorder = FindAllYcOnBorder(rowIndex, Border.left, fabricPieceNumber);
                    // Sort works on the cached list itself, so the cache keeps this order for
                    // later callers.
                    ycOnBorder.Sort(comparer);

                    // If there was a YC with inlay thread row switching in the last knit segment (which ends at rowIndex), 
                    // set minDistNic32 of all in-yc at same position in the next knit segment 
                    AdjustMinimumDistance(ycOnBorder, fabricPieceNumber);

                    CalculateYd(ycOnBorder, fabricPieceNumber, Border.left, firstEdgeLeftPosNic32);

                    // Right
                    ycOnBorder = FindAllYcOnBorder(rowIndex, Border.right, fabricPieceNumber);
                    ycOnBorder.Sort(comparer);

                    AdjustMinimumDistance(ycOnBorder, fabricPieceNumber);

                    CalculateYd(ycOnBorder, fabricPieceNumber, Border.right, lastEdgeRightPosNic32);
                }
            }

            // Tracks are visited alternately from both ends inward; with four tracks the order is
            // 1, 4, 2, 3.
            int[] order = new int[trackCount];
            int begPos = 1;
            int endPos = trackCount;
            int pos = 0;
            while (endPos > begPos)
            {
                order[pos++] = begPos++;
                order[pos++] = endPos--;
            }

            // Find free positions in YDi Table
            var ycTable = Order.TableYc;
            var ydiTable = this.PatternProject.TableYdi;
            // YC
            HashSet<int> usedLeftYC = new HashSet<int>();
            HashSet<int> usedRightYC = new HashSet<int>();
            // Index: Track Id
            var trackLeftYC = new Dictionary<int, short>();
            var trackRightYC = new Dictionary<int, short>();
            for (pos = 0; pos < trackCount; pos++)
            {
                // Each track's YD starts at 2 and rises to the YD of each carrier's first required
                // record on that side. A side counts as used by the base position of any carrier
                // on the track, or by such a record.
                int maxLeftYd = 2;
                int maxRightYd = 2;
                bool leftUsed = false;
                bool rightUsed = false;
                byte currentTrack = (byte)order[pos];
                for (int orderPos = 0; orderPos < ycOnTrack[currentTrack]; orderPos++)
                {
                    bool turnedLeft = false;
                    bool turnedRight = false;
                    Key16 colorId = ycOrderOnTrack[currentTrack, orderPos];
                    ITableItemRefYc yc = ycTable[colorId];
                    if ((int)yc.BasePosition >= 3 && (int)yc.BasePosition <= 6)
                    {
                        leftUsed = true;
                    }
                    else
                    {
                        rightUsed = true;
                    }

                    if (borderDict.ContainsKey(colorId))
                    {
                        foreach (BorderInfo item in borderDict[colorId])
                        {
                            if (item.ydRequired)
                            {
                                if (item.border == Border.left && !turnedLeft)
                                {
                                    maxLeftYd = Math.Max(maxLeftYd, item.currentYdNic32);
                                    turnedLeft = true;
                                    leftUsed = true;
                                }
                                if ((int)item.border == (int)Border.right && !turnedRight)
                                {
                                    maxRightYd = Math.Max(maxRightYd, item.currentYdNic32);
                                    turnedRight = true;
                                    rightUsed = true;
                                }
                                if (turnedLeft && turnedRight)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                // Throws if the YDi table has no direct-value entry, because directValueItem is
                // then null.
                var directValueItem = ydiTable.FirstOrDefault(x => x.IsDirectValue);
                // The node for this single pattern in the direct-value YDi entry is reused, or
                // created and added.
                var node = directValueItem.Nodes.FirstOrDefault(node => node.SinglePatternKey.Key == this.SinglePattern.Key.Key);
                if (node == null)
                {
                    node = directValueItem.CreateNode(this.SinglePattern.Key);
                    directValueItem.AddNode(node);
                }
                if (leftUsed)
                {
                    // Find right position
                    int leftPos = -1;
                    int lastLeftPos = -1;
                    bool found = false;
                    // The track's YD keeps its value if it fits between two used values with at
                    // least one staggering on each side, the lower bound starting at -1; otherwise
                    // it goes one staggering above the highest used value. Example with staggering
                    // 4 and used {10}: YD 3 stays 3, YD 8 becomes 14. The result is capped at 320
                    // and stored ×5, and the used sets carry it to later tracks.
                    foreach (int usedYPos in usedLeftYC.OrderBy(x => x))
                    {
                        lastLeftPos = usedYPos;
                        if (usedYPos - maxLeftYd >= ydStaggeringNic32 && maxLeftYd - leftPos >= ydStaggeringNic32)
                        {
                            found = true;
                            break;
                        }
                        leftPos = usedYPos;
                    }
                    if (!found && lastLeftPos > 0)
                    {
                        maxLeftYd = Math.Max(maxLeftYd, lastLeftPos + ydStaggeringNic32);
                    }
                    maxLeftYd = Math.Min(maxLeftYd, 320);
                    node[currentTrack].PositionLeft = (ushort)(maxLeftYd * 5);
                    trackLeftYC[currentTrack] = (short)(maxLeftYd * 5);
                    usedLeftYC.Add(maxLeftYd);
                }
                else
                {
                    node[currentTrack].PositionLeft = (ushort)0;
                }
                if (rightUsed)
                {
                    // Find right position
                    int rightPos = -1;
                    int lastRightPos = -1;
                    bool found = false;
                    foreach (int usedYPos in usedRightYC.OrderBy(x => x))
                    {
                        lastRightPos = usedYPos;
                        if (usedYPos - maxRightYd >= ydStaggeringNic32 && maxRightYd - rightPos >= ydStaggeringNic32)
                        {
                            found = true;
                            break;
                        }
                        rightPos = usedYPos;
                    }
                    if (!found && lastRightPos > 0)
                    {
                        maxRightYd = Math.Max(maxRightYd, lastRightPos + ydStaggeringNic32);
                    }
                    maxRightYd = Math.Min(maxRightYd, 320);
                    node[currentTrack].PositionRight = (ushort)(maxRightYd * 5);
                    trackRightYC[currentTrack] = (short)(maxRightYd * 5);
                    usedRightYC.Add(maxRightYd);
                }
                else
                {
                    node[currentTrack].PositionRight = (ushort)0;
                }

                node.Description = "gid:{88EDA426-D3B8-41D9-915C-7D4678E978CA}";
            }

            // Apply to rows
            for (int rowIndex = 0; rowIndex < State.NrOfRows; rowIndex++)
            {
                // Horizontal rows where a carrier's YD field is still 0 take its track's value; a
                // row is written back only when something changed.
                var row = State.GetRowByIndex(rowIndex);
                var controlList = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                var carrierState = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                if (!shared.IsVerticalDirection(carrierState.CarriageDirectionInstruction))
                {
                    bool modified = false;
                    foreach (var item in controlList)
                    {
                        var key = item.YcColorKey;
                        int track = keyToTrack[key];
                        if (item.YdOptimizeLeftDeziNic == 0)
                        {
                            if (trackLeftYC.ContainsKey(track))
                            {
                                item.YdOptimizeLeftDeziNic = trackLeftYC[track];
                                modified = true;
                            }
                        }

                        if (item.YdOptimizeRightDeziNic == 0)
                        {
                            if (trackRightYC.ContainsKey(track))
                            {
                                item.YdOptimizeRightDeziNic = trackRightYC[track];
                                modified = true;
                            }
                        }
                    }

                    if (modified)
                    {
                        row.Set(ControlDataKind.Ycs, controlList); // YDOptimize values changed
                    }
                }
            }
        }


        /// <summary>
        /// Returns the cached list itself, so callers that sort or change it change the cache; a
        /// missing entry gives a new empty list that is not stored.
        /// </summary>
        private List<BorderInfo> FindAllYcOnBorder(int currentRow, Border border, int piece)
        {
            var result = ycOnBorderCache[currentRow, (int)border, piece];
            if (result != null)
            {
                return result;
            }
            return new List<BorderInfo>();
        }

        /// <summary>
        /// For each closed inlay-thread record needing a YD, finds the farthest distance among
        /// records without a YD requirement that share its piece and border and knit out during its
        /// span. Its minimum distance is raised to that distance rounded up, plus one staggering.
        /// Example: distances 7 and 10.2 with staggering 4 give 15.
        /// </summary>
        private void AdjustMinimumDistance(List<BorderInfo> ycOnBorder, int piece)
        {
            foreach (var item in ycOnBorder.Where(x => x.isInlayThread && x.ydRequired && x.knitInRowIndex != int.MaxValue))
            {
                int highestInYc = 0;
                foreach (var otherColorId in borderDict.Keys)
                {
                    foreach (var borderInfo in borderDict[otherColorId].Where(x => x.piece == piece && x.border == item.border && !x.ydRequired && x.absDistFromBorderNic32 > 0))
                    {
                        if (borderInfo.knitOutRowIndex >= item.knitOutRowIndex && borderInfo.knitOutRowIndex < item.knitInRowIndex)
                        {
                            highestInYc = Math.Max(highestInYc, (int)Math.Ceiling(borderInfo.absDistFromBorderNic32));
                        }
                    }
                }
                if (highestInYc > 0)
                {
                    item.minDistNic32 = Math.Max(item.minDistNic32, highestInYc + ydStaggeringNic32);
                }
            }
        }

        // ycOnBorder must be sorted with the BorderInfoComparer
        private void CalculateYd(List<BorderInfo> ycOnBorder, int piece, Border border, double borderNic32)
        {
            int borderPosOut = -1;
            int borderPosIn = -1;
            int elem;

            HashSet<BorderInfo> itemsWithCollision = new HashSet<BorderInfo>();
            HashSet<BorderInfo> itemsProcessed = new HashSet<BorderInfo>();

            // Process cycles and SEN and YC positions
            HashSet<double> processedAbsDist = new HashSet<double>();
            HashSet<double> processedSenDist = new HashSet<double>();
            var tableYc = Order.TableYc;
            double minAbsDistance = (double)int.MinValue;

            // Extend borderPosOut: Process regular YC
            foreach (var item in ycOnBorder)
            {
                // Regular carriers are those outside without a YD and with a known positive
                // distance. The farthest one gives the reference distance and its knit-out edge;
                // the first record needing a YD that is not on the SEN border gives the knit-in
                // edge.
                if (!item.ydRequired && item.absDistFromBorderNic32 > 0)
                {
                    elem = 320;
                    if (item.currentYdNic32 < elem)
                    {
                        SetYdValue(item, elem); // YD-Align for regular YC
                    }
                    if (item.absDistFromBorderNic32 > minAbsDistance)
                    {
                        minAbsDistance = item.absDistFromBorderNic32;
                        borderPosOut = item.borderPosOut;
                    }
                }
                if (item.ydRequired && !item.onSenBorder && borderPosIn < 0)
                {
                    borderPosIn = item.borderPosOut;
                }

                if (item.isInlayThread && item.ydRequired && item.knitInRowIndex != int.MaxValue)
                {
                    itemsWithCollision.Add(item);
                }
            }

            // Get YCs with the same home position and adapt minimum distances
            foreach (var otherItem in ycOnBorder)
            {
                // Closed inlay-thread records pass their minimum distance to non-inlay records
                // with the same home position that are open or close no earlier. Forced cycle
                // values are applied here, and those records count as already placed, as do SEN
                // records without a YD.
                foreach (var item in itemsWithCollision)
                {
                    if (!otherItem.isInlayThread)
                    {
                        if (otherItem.knitInRowIndex == int.MaxValue || otherItem.knitInRowIndex >= item.knitInRowIndex)
                        {
                            if (otherItem.homePos == item.homePos)
                            {
                                otherItem.minDistNic32 = Math.Max(otherItem.minDistNic32, item.minDistNic32);
                            }
                        }
                    }
                }
                if (otherItem.forcedYdNic32 > 0)
                {
                    SetYdValue(otherItem, otherItem.forcedYdNic32);
                    itemsProcessed.Add(otherItem);
                }
                if (otherItem.onSenBorder && !otherItem.ydRequired)
                {
                    itemsProcessed.Add(otherItem);
                }
            }

            // Extend borderPosOut: Process YC
            double minAbsDistLastIndex = minAbsDistance;
            // Home positions are processed from 1 upward, so carriers with lower home positions
            // are placed first and become occupied distances for the ones after them.
            for (int homePos = 1; homePos <= maxCountPerTrack; homePos++)
            {
                foreach (var item in ycOnBorder)
                {
                    if (item.homePos == homePos && item.ydRequired && !itemsProcessed.Contains(item))
                    {
                        var ycOnKnitOutRowBorder = FindAllYcOnBorder(item.knitOutRowIndex, item.border, piece);
                        processedAbsDist.Clear();
                        processedSenDist.Clear();

                        // Occupied distances: SEN records without a YD contribute the distance of
                        // their current position from the row's outer edge, which is also noted as
                        // a SEN distance. Other placed records contribute their stored distance.
                        // Double-arm plating carriers add a second value 12 closer to the border.
                        foreach (var processedItem in itemsProcessed)
                        {
                            if (processedItem.onSenBorder && !processedItem.ydRequired)
                            {
                                YarnCarrierState state = overrunCalculator.GetCurrentYcState()[processedItem.thisYcColorKey].current;

                                if (border == Border.left)
                                {
                                    double absDist = borderNic32 - state.AbsolutePosNic32;
                                    processedAbsDist.Add(absDist);
                                    processedSenDist.Add(absDist);
                                }
                                else
                                {
                                    double absDist = state.AbsolutePosNic32 - borderNic32;
                                    processedAbsDist.Add(absDist);
                                    processedSenDist.Add(absDist);
                                }
                            }
                            else
                            {
                                processedAbsDist.Add(processedItem.absDistFromBorderNic32);
                                if (tableYc[processedItem.thisYcColorKey].YarnCarrierType == YcType.PlatingDoubleArms)
                                {
                                    processedAbsDist.Add(processedItem.absDistFromBorderNic32 - 12);
                                }
                            }
                        }
                        // Find following YC that need yd to not collide routines
                        foreach (var borderInfo in ycOnKnitOutRowBorder)
                        {
                            // Records on the knit-out row's border that are not in this list and
                            // have a known distance count as occupied as well.
                            if (!ycOnBorder.Contains(borderInfo) && borderInfo.absDistFromBorderNic32 >= notInitializedThreshold)
                            {
                                processedAbsDist.Add(borderInfo.absDistFromBorderNic32);
                                if (tableYc[borderInfo.thisYcColorKey].YarnCarrierType == YcType.PlatingDoubleArms)
                                {
                                    processedAbsDist.Add(borderInfo.absDistFromBorderNic32 - 12);
                                }
                            }
                        }

                        var ycItem = tableYc[item.thisYcColorKey];
                        int track = keyToTrack[item.thisYcColorKey];

                        // Calculate optimum YD
                        double ydResult;
                        // The first guess is the larger of the slot minimum and the farthest
                        // regular carrier plus one staggering, that step being at least 12 for
                        // home position 1; it is then raised to the record's minimum distance.
                        // Without a regular carrier the second term starts from int.MinValue and
                        // has no effect.
                        if (homePos == 1)
                        {
                            ydResult = Math.Max(GetSlotPositionNic32(item) + firstOptimizedYdNic32, (minAbsDistLastIndex + Math.Max(12, ydStaggeringNic32)));
                        }
                        else
                        {
                            ydResult = Math.Max(GetSlotPositionNic32(item) + firstOptimizedYdNic32, (minAbsDistLastIndex + ydStaggeringNic32));
                        }
                        ydResult = Math.Max(ydResult, item.minDistNic32);

                        // For home position 1, when the farthest regular carrier left at an edge
                        // above 0, the needle gap between that edge and the knit-in edge modulo
                        // YDF is added. Example: edges 110 and 100 with YDF 4 leave 2 needles,
                        // converted to Nic32 and rounded up.
                        if ((homePos == 1) && (borderPosOut > 0))
                        {
                            int remainderNeedles = (borderPosOut - borderPosIn) % ydf;
                            int remainderNic32 = converter.NeedleRangeToNic32(remainderNeedles, remainderNeedles > 0 ? RoundingType.RoundUp : RoundingType.RoundDown);
                            ydResult += remainderNic32;
                        }

                        // A carrier on the same track and border, with a known distance and a home
                        // position up to this one, needs clearance: its distance plus half the two
                        // cabinet widths plus the rounded YDF width. Example: widths 20 and 30,
                        // distance 40 and YDF width 3 give at least 68. If that carrier needs a YD
                        // too, this YD may not fall below its YD.
                        foreach (var otherBorderInfo in ycOnBorder)
                        {
                            if (item != otherBorderInfo && otherBorderInfo.absDistFromBorderNic32 >= notInitializedThreshold)
                            {
                                ITableItemRefYc otherYc = tableYc[otherBorderInfo.thisYcColorKey];
                                int otherTrack = keyToTrack[otherBorderInfo.thisYcColorKey];
                                if (item.border == otherBorderInfo.border && track == otherTrack && otherBorderInfo.homePos <= homePos)
                                {
                                    int addWidth = (otherYc.CabinetWidth + ycItem.CabinetWidth) / 2;
                                    // When an inlay-thread QW carrier is involved, the width of
                                    // the normal carrier counts twice in the sum and the bolt
                                    // width is added.
                                    if (ycItem.YarnCarrierType == YcType.InlayThreadQw || otherYc.YarnCarrierType == YcType.InlayThreadQw)
                                    {
                                        if (ycItem.YarnCarrierType == YcType.Normal)
                                        {
                                            addWidth = (otherYc.CabinetWidth + 2 * ycItem.CabinetWidth) / 2;
                                        }
                                        else if (otherYc.YarnCarrierType == YcType.Normal)
                                        {
                                            addWidth = (ycItem.CabinetWidth + 2 * otherYc.CabinetWidth) / 2;
                                        }
                                        addWidth += boltWidthNic32;
                                    }
                                    ydResult = Math.Max(ydResult, otherBorderInfo.absDistFromBorderNic32 + addWidth + 0 + ydfNic32Rounded);
                                    if (otherBorderInfo.ydRequired)
                                    {
                                        elem = (int)(ydResult + 0.5) - GetSlotPositionNic32(item);
                                        if (elem < otherBorderInfo.currentYdNic32)
                                        {
                                            ydResult = GetSlotPositionNic32(item) + otherBorderInfo.currentYdNic32;
                                        }
                                    }
                                }
                            }
                        }

                        // Avoid platings arms overlapping when rollback wire < x used:
                        elem = ycItem.YarnCarrierType == YcType.PlatingDoubleArms ? 12 : 0;

                        // The upper limit is the record's maximum distance, rounded, minus its
                        // slot position, and never more than 320.
                        int maxYDAllowed = (int)(item.maxDistNic32 + 0.5) - GetSlotPositionNic32(item);
                        maxYDAllowed = Math.Min(maxYDAllowed, 320);

                        // Next comes an ascending scan for a gap among occupied distances. Before
                        // the first distance, the gap must reach from the slot minimum plus one
                        // staggering and plating margin. Between two distances, it must be twice
                        // that wide, and the guess then moves one staggering past the lower one.
                        // Example with staggering 4, no margin, slot minimum 12, guess 13 and
                        // occupied 14 and 30: 14 is too close, 30 - 14 = 16 fits, and the guess
                        // becomes 18.
                        double previousDist = -1;
                        double lastDist = -1;
                        bool found = false;
                        // Check for overlapping on tip of needles
                        foreach (double dist in processedAbsDist.OrderBy(x => x))
                        {
                            lastDist = dist;
                            if (previousDist < 0)
                            {
                                int minDist = GetSlotPositionNic32(item) + firstOptimizedYdNic32;
                                if (dist >= minDist + ydStaggeringNic32 + elem && dist - ydResult >= ydStaggeringNic32)
                                {
                                    ydResult = Math.Max(ydResult, minDist);
                                    found = true;
                                    break;
                                }
                            }
                            else if (dist - previousDist >= ((ydStaggeringNic32 + elem) * 2) && dist - ydResult >= ydStaggeringNic32)
                            {
                                ydResult = Math.Max(ydResult, previousDist + ydStaggeringNic32 + elem);
                                found = true;
                                break;
                            }
                            previousDist = dist;
                        }
                        // With no suitable gap, the carrier goes one staggering (plus the plating
                        // margin) beyond the outermost occupied distance. When nothing was
                        // occupied, lastDist stays -1 and the result is unchanged.
                        if (!found && lastDist > 0)
                        {
                            ydResult = Math.Max(ydResult, lastDist + ydStaggeringNic32 + elem);
                        }

                        // The absolute result becomes a YD relative to the slot, rounded to
                        // nearest, and is clamped to the allowed range; the absolute result
                        // follows the clamp.
                        elem = (int)(ydResult + 0.5) - GetSlotPositionNic32(item);

                        if (elem < firstOptimizedYdNic32)
                        {
                            elem = firstOptimizedYdNic32;
                            ydResult = GetSlotPositionNic32(item) + firstOptimizedYdNic32;
                        }

                        if (elem > maxYDAllowed)
                        {
                            elem = maxYDAllowed;
                            ydResult = GetSlotPositionNic32(item) + elem;
                        }

                        // An inlay-thread record passes its final distance, or its current
                        // distance if that is farther, as a minimum to the non-inlay records with
                        // the same home position that follow it in sorted order.
                        if (item.isInlayThread)
                        {
                            bool itemFound = false;
                            var compDist = Math.Max(ydResult, item.absDistFromBorderNic32);

                            foreach (var otherBorderInfo in ycOnBorder)
                            {
                                if (itemFound)
                                {
                                    if (!otherBorderInfo.isInlayThread && item.homePos == otherBorderInfo.homePos)
                                    {
                                        otherBorderInfo.minDistNic32 = Math.Max(compDist, otherBorderInfo.minDistNic32);
                                    }
                                }
                                else if (otherBorderInfo == item)
                                {
                                    itemFound = true;
                                }
                            }
                        }

                        // A YD is only raised here. An equal or larger current YD is kept, unless
                        // its distance lies within one staggering of an occupied non-SEN distance.
                        // In that case the gap search is repeated from the current distance, with
                        // a 0.4 tolerance on the first test, and the result is always written.
                        if (item.currentYdNic32 < elem)
                        {
                            SetYdValue(item, elem);
                        }
                        else
                        {
                            bool keepsCurrentYd = true;
                            foreach (double distOther in processedAbsDist)
                            {
                                if (!processedSenDist.Contains(distOther) && Math.Abs(item.absDistFromBorderNic32 - distOther) < ydStaggeringNic32)
                                {
                                    keepsCurrentYd = false;
                                    break;
                                }
                            }

                            if (!keepsCurrentYd)
                            {
                                previousDist = -1;
                                lastDist = -1;
                                found = false;
                                ydResult = item.absDistFromBorderNic32;
                                foreach (double dist in processedAbsDist.OrderBy(x => x))
                                {
                                    lastDist = dist;
                                    if (dist - ydResult + 0.4 >= ydStaggeringNic32 && ydResult - previousDist + 0.4 >= ydStaggeringNic32 + elem)
                                    {
                                        found = true;
                                        break;
                                    }
                                    else if (dist - previousDist >= ((ydStaggeringNic32 + elem) * 2) && dist - ydResult >= ydStaggeringNic32)
                                    {
                                        ydResult = Math.Max(ydResult, previousDist + ydStaggeringNic32 + elem);
                                        found = true;
                                        break;
                                    }
                                    previousDist = dist;
                                }
                                if (!found && lastDist > 0)
                                {
                                    ydResult = Math.Max(ydResult, lastDist + ydStaggeringNic32 + elem);
                                }

                                elem = (int)(ydResult + 0.5) - GetSlotPositionNic32(item);

                                if (elem < firstOptimizedYdNic32)
                                {
                                    elem = firstOptimizedYdNic32;
                                    ydResult = GetSlotPositionNic32(item) + firstOptimizedYdNic32;
                                }

                                if (elem > maxYDAllowed)
                                {
                                    elem = maxYDAllowed;
                                    ydResult = GetSlotPositionNic32(item) + elem;
                                }

                                if (item.isInlayThread)
                                {
                                    bool itemFound = false;
                                    var compDist = Math.Max(ydResult, item.absDistFromBorderNic32);

                                    foreach (var otherBorderInfo in ycOnBorder)
                                    {
                                        if (itemFound)
                                        {
                                            if (!otherBorderInfo.isInlayThread && item.homePos == otherBorderInfo.homePos)
                                            {
                                                otherBorderInfo.minDistNic32 = Math.Max(compDist, otherBorderInfo.minDistNic32);
                                            }
                                        }
                                        else if (otherBorderInfo == item)
                                        {
                                            itemFound = true;
                                        }
                                    }
                                }

                                SetYdValue(item, elem);
                            }
                        }

                        // Once marked as placed, the record's distance counts as occupied for the
                        // records placed after it.
                        itemsProcessed.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Selects records needing a YD, without a wait position and with border tracking disabled,
        /// whose border moved outward after knit-out. It then replays the calculator over all rows,
        /// saving each row's state. For each selected record it restores the state before knit-out
        /// and steps through the record's open span, collecting the positions of the other carriers
        /// of its piece.
        /// </summary>
        private void ProcessDisabledBorderTracking()
        {
            List<BorderInfo> toProcess = new List<BorderInfo>();
            foreach (var borderList in borderDict.Values)
            {
                foreach (BorderInfo item in borderList)
                {
                    if (item.borderTrackingDisabled && item.ydRequired && item.waitPos == 0)
                    {
                        int dist;
                        // Outward drift is the distance between the knit-out edge and the
                        // outermost edge reached. Example: a left record that left at needle 50
                        // with an outermost edge of 46 gives 4 and is selected.
                        if (item.border == Border.left)
                        {
                            dist = item.borderPosOut - item.outmostBorderPos;
                        }
                        else
                        {
                            dist = item.outmostBorderPos - item.borderPosOut;
                        }
                        if (dist > 0)
                        {
                            toProcess.Add(item);
                        }
                    }
                }
            }

            if (toProcess.Count == 0)
            {
                return;
            }

            // Setup last states
            overrunCalculator.Initialize();

            for (int rowIndex = 0; rowIndex < State.NrOfRows; rowIndex++)
            {
                overrunCalculator.Start(rowIndex, rowIndex);
                overrunCalculator.SaveState(rowIndex);
            }

            // Set up yc state pool
            Dictionary<Key16, YcStateContainer> state = overrunCalculator.GetCurrentYcState();
            int maxRow = State.NrOfRows - 1;

            // Records are handled by ascending knit-in row, and for equal knit-in rows by
            // descending knit-out row.
            foreach (BorderInfo item in toProcess.OrderBy(x => x.knitInRowIndex).ThenByDescending(y => y.knitOutRowIndex))
            {
                // The state is restored to the row before knit-out, or to row 0 when the carrier
                // knits out in the first row.
                if (item.knitOutRowIndex > 0)
                {
                    overrunCalculator.RestoreState(item.knitOutRowIndex - 1);
                }
                else
                {
                    overrunCalculator.RestoreState(0);
                }

                int ydYcPos = 0;
                int minNeedleAllowed = Int32.MaxValue;
                int maxSenPos = Int32.MinValue;

                // ownState comes from the live state dictionary, so after the first step it holds
                // the knit-out row's state. Stepping runs from the knit-out row to the knit-in
                // row, or to the last row while the record is still open.
                YarnCarrierState ownState = state[item.thisYcColorKey].current;

                // Calculate min needle of positions
                for (int outRowIndex = item.knitOutRowIndex; outRowIndex <= Math.Min(item.knitInRowIndex, maxRow); outRowIndex++)
                {
                    // Set YC states to given row
                    overrunCalculator.Start(outRowIndex, outRowIndex);

                    if (outRowIndex == item.knitOutRowIndex)
                    {
                        if (item.border == Border.left)
                        {
                            ydYcPos = (int)Math.Floor(ownState.AbsolutePosNic32);
                        }
                        else
                        {
                            ydYcPos = (int)Math.Ceiling(ownState.AbsolutePosNic32);
                        }
                    }

                    foreach (var colState in state)
                    {
                        Key16 colorId = colState.Key;
                        YarnCarrierState otherState = colState.Value.current;
                        // For a left record, only carriers not working left to right are
                        // collected, and for a right record only those working left to right.
                        // Carriers in a clamp, with the SEN flag, or on another piece are ignored.
                        if (item.thisYcColorKey.Key != colorId.Key) // Do not calculate behind own YC
                        {
                            // Ignore YC before
                            if ((item.border != Border.left || !otherState.LeftToRight) && ((int)item.border != (int)Border.right || otherState.LeftToRight))
                            {
                                if (item.piece == otherState.FabricPieceNumber && !otherState.InClamp && !otherState.SEN_Flag) // not SEN-open or in-clamp
                                {
                                    if (item.border == Border.left)
                                    {
                                        minNeedleAllowed = Math.Min(minNeedleAllowed, (int)Math.Floor(otherState.AbsolutePosNic32));
                                    }
                                    else
                                    {
                                        maxSenPos = Math.Max(maxSenPos, (int)Math.Ceiling(otherState.AbsolutePosNic32));
                                    }
                                }
                            }
                        }
                    }
                }

                int offsetNic32 = 0;
                int diff;
                if (item.border == Border.left)
                {
                    diff = item.borderPosOut - item.outmostBorderPos;
                }
                else
                {
                    diff = item.outmostBorderPos - item.borderPosOut;
                }
                if (diff > 0)
                {
                    offsetNic32 = converter.NeedleRangeToNic32(diff, RoundingType.RoundUp);
                }
                if (item.border == Border.left)
                {
                    offsetNic32 = Math.Max(offsetNic32, ydYcPos - minNeedleAllowed);
                }
                else
                {
                    offsetNic32 = Math.Max(offsetNic32, maxSenPos - ydYcPos);
                }
                offsetNic32 += ydStaggeringNic32;

                // (other version: YCBorderPos holds no UserDefined, and this whole branch writes the user-defined
                // border offset of the knit-out row and replays the overrun from there)
                // // Always true after adding a positive staggering. The offset is rounded up to
                // // whole needles.
                // if (offsetNic32 >= 0)
                // {
                //     int to = converter.Nic32RangeToNeedle(offsetNic32, RoundingType.RoundUp);
                //     IRowData row = State.GetRowByIndex(item.knitOutRowIndex);
                //     IControlDataYcsRw ycs = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                //     var control = ycs.First(x => x.YcColorKey.Key == item.thisYcColorKey.Key);
                //     control.BorderPos = YCBorderPos.UserDefined;
                //     control.BorderPosOffsetNeedle = (ushort)to;
                //     row.Set(ControlDataKind.Ycs, ycs);
                // 
                //     overrunCalculator.RestoreState(row.RowIndex > 0 ? row.RowIndex - 1 : 0);
                //     for (int rowIndex = row.RowIndex; rowIndex < State.NrOfRows; rowIndex++)
                //     {
                //         overrunCalculator.Start(rowIndex, rowIndex);
                //         overrunCalculator.SaveState(rowIndex);
                //     }
                // }
            }
        }

        /// <summary>
        /// A record's slot position is the calculator's minimum border distance for its track index
        /// (track - 1) and home position. With a shape, the rounded YDF width is added, or the
        /// border-to-SEN distance rounded down when clamps are off, the record is not on the SEN
        /// border and that distance is shorter than the YDF width. Example: YDF width 12.4 and SEN
        /// distance 7.8 add 7.
        /// </summary>
        private int GetSlotPositionNic32(BorderInfo item)
        {
            int slotPosition = overrunCalculator.GetMinimumBorderDistanceNic32(keyToTrack[item.thisYcColorKey] - 1, item.homePos, item.border == Border.left);
            if (overrunCalculator.HasShape)
            {
                if (!overrunCalculator.AreClampsEnabled && !item.onSenBorder && item.distanceBorderToSenNic32 < ydfNic32)
                {
                    slotPosition += converter.Round(item.distanceBorderToSenNic32, RoundingType.RoundDown);
                }
                else
                {
                    slotPosition += ydfNic32Rounded;
                }
            }
            return slotPosition;
        }

        /// <summary>
        /// Multiplies by a fixed factor, doubles and rounds half up for positive values. Example:
        /// 100 gives 12.598 + 0.5, truncated to 13.
        /// </summary>
        private int DeziMMToNic32(int valueDeziMM)
        {
            return (int)(valueDeziMM * 0.06299212598425197 * 2 + 0.5);
        }

        /// <summary>
        /// Writes a YD given in Nic32, times 5, into the record's side in its knit-out row, and
        /// keeps it in prevValuesDict so later rows start from it. For records needing a YD, the
        /// distance from the border becomes YD plus slot position, which later placements read as
        /// occupied. The prevValuesDict entry exists because OptimizeYd visits the knit-out row,
        /// where the carrier appears, before placing records that reach it.
        /// </summary>
        private void SetYdValue(BorderInfo item, int ydNic32)
        {
            IRowData row = State.GetRowByIndex(item.knitOutRowIndex);
            IControlDataYcsRw controlList = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
            var colCheck = controlList.First(x => x.YcColorKey.Key == item.thisYcColorKey.Key);
            if (item.border == Border.left)
            {
                colCheck.YdOptimizeLeftDeziNic = (short)(ydNic32 * 5);
                prevValuesDict[item.thisYcColorKey].ydLeftDeziNic = colCheck.YdOptimizeLeftDeziNic;
            }
            else
            {
                colCheck.YdOptimizeRightDeziNic = (short)(ydNic32 * 5);
                prevValuesDict[item.thisYcColorKey].ydRightDeziNic = colCheck.YdOptimizeRightDeziNic;
            }
            item.currentYdNic32 = ydNic32;
            if (item.ydRequired)
            {
                item.absDistFromBorderNic32 = ydNic32 + GetSlotPositionNic32(item);
            }

            row.Set(ControlDataKind.Ycs, controlList); // YDOptimize values changed
        }

        /// <summary>
        /// Per-carrier outside flags from its previous appearance; only YdOptPreProcessing uses
        /// them.
        /// </summary>
        private readonly Dictionary<Key16, YdOptState> YdOptStateDict = new Dictionary<Key16, YdOptState>();
        /// <summary>
        /// Per-carrier border records in creation order; the last one is the carrier's newest, and
        /// it is open while knitInRowIndex is int.MaxValue.
        /// </summary>
        private readonly Dictionary<Key16, List<BorderInfo>> borderDict = new Dictionary<Key16, List<BorderInfo>>();
        /// <summary>
        /// Border records keyed by knit-out row; OptimizeYd uses them to hand carried YDs to
        /// records without a YD requirement.
        /// </summary>
        private readonly Dictionary<int, List<BorderInfo>> rowOutToBiListDict = new Dictionary<int, List<BorderInfo>>();
        private List<IRowData> rowsInsertedByMoveBack = new List<IRowData>();
        /// <summary>
        /// Reused for every row by OptimizeHlHr.
        /// </summary>
        private readonly HashSet<byte> fabricPieces = new HashSet<byte>();
        private int firstModifiedRowIndex = int.MaxValue;

        /// <summary>
        /// Scans every row whose sintral print is not Auto for clamp commands, matching by
        /// substring. A side-specific enable or disable command adds the row to that side's list.
        /// The generic form adds it to both sides, but only when no side-specific form matched in
        /// the same command. Because the side-specific texts contain the generic text, the found
        /// flag keeps them from counting for both sides.
        /// </summary>
        private void SearchClampBedSintralCommands()
        {
            // The locals alias the field lists, so every addition lands in the fields that
            // FindNotClampedYcOverClampBed reads.
            var rowsClampEnableLeft = this.rowsClampEnableLeft;
            var rowsClampEnableRight = this.rowsClampEnableRight;
            var rowsClampDisableLeft = this.rowsClampDisableLeft;
            var rowsClampDisableRight = this.rowsClampDisableRight;

            ITableRefSintralPrint table = State.PatternProject.TableSintralPrint;
            foreach (IRowData row in State.Rows)
            {
                IControlDataSintralPrint sintralPrint = row.GetOrDefault(ControlDataKind.SintralPrint) as IControlDataSintralPrint;
                if (sintralPrint != null && !sintralPrint.IsAuto)
                {
                    foreach (Key16 sintralPrintKey in sintralPrint.Keys)
                    {
                        ITableItemRefSintralPrint item = table[sintralPrintKey];
                        bool found = false;
                        if (item.Command.Contains("Y-CR1R"))
                        {
                            rowsClampEnableRight.Add(row);
                            found = true;
                        }
                        if (item.Command.Contains("Y-CR1L"))
                        {
                            rowsClampEnableLeft.Add(row);
                            found = true;
                        }
                        if (!found && item.Command.Contains("Y-CR1"))
                        {
                            rowsClampEnableLeft.Add(row);
                            rowsClampEnableRight.Add(row);
                        }

                        found = false;
                        if (item.Command.Contains("Y-CR0R"))
                        {
                            rowsClampDisableRight.Add(row);
                            found = true;
                        }
                        if (item.Command.Contains("Y-CR0L"))
                        {
                            rowsClampDisableLeft.Add(row);
                            found = true;
                        }
                        if (!found && item.Command.Contains("Y-CR0"))
                        {
                            rowsClampDisableLeft.Add(row);
                            rowsClampDisableRight.Add(row);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a carrier name from its track number followed by the name of its base position.
        /// </summary>
        private string YcColorToName(Key16 colorId)
        {
            ITableItemRefYc yc = Order.TableYc[colorId];
            return $"{yc.Track}{yc.BasePosition}";
        }


        /// <summary>
        /// Per carrier color, the search strings of the rows where it was over the clamp bed; the
        /// pin positions below hold the matching column and row ids.
        /// </summary>
        private readonly Dictionary<Key16, List<string>> ycNotClampedOverClampBedList = new Dictionary<Key16, List<string>>();
        private readonly Dictionary<Key16, List<(uint? column, uint row, ControlDataKind? controlDataKind)>> ycNotClampedOverClampBedPinPositions = new Dictionary<Key16, List<(uint? column, uint row, ControlDataKind? controlDataKind)>>();
        /// <summary>
        /// Rows whose sintral commands switch clamps on or off per side, filled by
        /// SearchClampBedSintralCommands.
        /// </summary>
        private readonly List<IRowData> rowsClampEnableLeft = new List<IRowData>();
        private readonly List<IRowData> rowsClampEnableRight = new List<IRowData>();
        private readonly List<IRowData> rowsClampDisableLeft = new List<IRowData>();
        private readonly List<IRowData> rowsClampDisableRight = new List<IRowData>();
        /// <summary>
        /// Home position data per carrier color, rebuilt by GetCycles and updated by OptimizeHlHr.
        /// </summary>
        private readonly Dictionary<Key16, YcHlHrData> ycStateDict = new Dictionary<Key16, YcHlHrData>();
        /// <summary>
        /// Track per carrier color, filled in Extension A of Run and read by every YD pass.
        /// </summary>
        private readonly Dictionary<Key16, int> keyToTrack = new Dictionary<Key16, int>();

        /// <summary>
        /// Last YD written per carrier, in DeziNic, carried from row to row by OptimizeYd.
        /// </summary>
        private readonly Dictionary<Key16, PrevYdValues> prevValuesDict = new Dictionary<Key16, PrevYdValues>();

        private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

        /// <summary>
        /// One stay of a carrier in a cycle; -1 marks a row not found yet.
        /// </summary>
        private class YcCycleInfo
        {
            public Key16 cycleIndex = default;
            public int lastRowInsideCycle = -1;
            public int lastRowBeforeCycle = -1;
        }

        /// <summary>
        /// Per-carrier state for home position passes: latest and largest HL and HR, current cycles
        /// and cycle stays, and first and last moved rows, -1 before the first.
        /// </summary>
        private class YcHlHrData
        {
            // YC Information
            public YarnCarrierMetaData ycMetaData;

            // Last found home positions
            public byte currentHL;
            public byte currentHR;
            public byte maxHL;
            public byte maxHR;

            public Key16[] currentCycles;
            public List<YcCycleInfo> cycleInfo;
            public bool notOptimizable;
            public bool inUse;
            public int lastRowMoved = -1;
            public int firstRowMoved = -1;
        }

        /// <summary>
        /// One excursion of a carrier beyond a shape border, from knitOutRowIndex until
        /// knitInRowIndex, which stays int.MaxValue while open.
        /// </summary>
        private class BorderInfo
        {
            public Border border;

            /// <summary>
            /// True when the carrier knitted up to the border, so a YD must be placed; false for
            /// carriers that only stand outside.
            /// </summary>
            public bool ydRequired;
            public bool onSenBorder;
            public int waitPos;
            public bool isInlayThread;

            // Datapool for YD operation
            public int piece;
            public int knitOutRowIndex; // KnitSegment.StartIndex
            public int knitInRowIndex; // KnitSegment.EndIndex
            public int currentYdNic32;
            public double minDistNic32;
            public double maxDistNic32;
            public double distanceBorderToSenNic32;
            public int engagingOffsetLeftNic32;
            public int engagingOffsetRightNic32;
            public int platingOrder;
            /// <summary>
            /// Distance beyond the border in Nic32, int.MinValue until known; for records needing a
            /// YD, SetYdValue sets it to YD plus slot position.
            /// </summary>
            public double absDistFromBorderNic32;
            public int homePos;
            /// <summary>
            /// Common YD of the record's cycle group from ProcessCycles, or 0 when none.
            /// </summary>
            public int forcedYdNic32;

            // Calculation related
            public int borderPosOut;
            public int outmostBorderPos;
            public Key16 thisYcColorKey;
            public bool borderTrackingDisabled;
        }

        /// <summary>
        /// Outside flags a carrier had in its last processed row, and whether that excursion needs
        /// a YD.
        /// </summary>
        private class YdOptState
        {
            public bool outsideLeft;
            public bool outsideRight;
            public bool knittedToBorder;
        }

        /// <summary>
        /// YD values in DeziNic, as written into the row's control data.
        /// </summary>
        private class PrevYdValues
        {
            public Int16 ydLeftDeziNic;
            public Int16 ydRightDeziNic;
        }

        /// <summary>
        /// Orders border records for placement. Nulls go last. An inlay-thread record precedes a
        /// non-inlay one that closes no earlier. With equal close rows, open records go by knit-out
        /// row, and closed ones by the engaging offset of the opposite side, then plating order.
        /// Otherwise open records go last and closed ones by ascending close row.
        /// </summary>
        private class BorderInfoComparer : IComparer<BorderInfo>
        {
            public int Compare(BorderInfo a, BorderInfo b)
            {
                if (a == null && b == null)
                {
                    return 0;
                }
                if (a == null)
                {
                    return 1;
                }
                if (b == null)
                {
                    return -1;
                }

                if (a.isInlayThread && !b.isInlayThread && a.knitInRowIndex <= b.knitInRowIndex)
                {
                    return -1;
                }
                if (!a.isInlayThread && b.isInlayThread && b.knitInRowIndex <= a.knitInRowIndex)
                {
                    return 1;
                }

                if (a.knitInRowIndex == b.knitInRowIndex)
                {
                    if (a.knitInRowIndex == int.MaxValue)
                    {
                        return a.knitOutRowIndex.CompareTo(b.knitOutRowIndex);
                    }
                    else
                    {
                        if (a.border == Border.left)
                        {
                            if (a.engagingOffsetRightNic32 == b.engagingOffsetRightNic32)
                            {
                                return a.platingOrder.CompareTo(b.platingOrder);
                            }
                            else
                            {
                                return a.engagingOffsetRightNic32.CompareTo(b.engagingOffsetRightNic32);
                            }
                        }
                        else
                        {
                            if (a.engagingOffsetLeftNic32 == b.engagingOffsetLeftNic32)
                            {
                                return a.platingOrder.CompareTo(b.platingOrder);
                            }
                            else
                            {
                                return a.engagingOffsetLeftNic32.CompareTo(b.engagingOffsetLeftNic32);
                            }
                        }
                    }
                }
                else
                {
                    if (a.knitInRowIndex == int.MaxValue)
                    {
                        return 1;
                    }
                    else if (b.knitInRowIndex == int.MaxValue)
                    {
                        return -1;
                    }
                    else
                    {
                        return a.knitInRowIndex.CompareTo(b.knitInRowIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Values 0 and 1 serve as the border index of ycOnBorderCache.
        /// </summary>
        private enum Border
        {
            right, left
        }
    }
}
