/*
 * Maintains per-row yarn carrier data in a knitting pattern state. For every carrier a row does
 * not use, each row keeps a "not moved" map that records the RowId of the last row that used that
 * carrier. Collision checks can insert extra rows that move a carrier back from its previous stop
 * over its color range. All methods read and write the shared StateData property, which must be
 * set before any call. MoveBackYarnCarriers drives an overrun calculator row by row and inserts
 * move-back rows. After each insert it calls UpdateNotMovedYarnCarriers, and the short overload
 * then passes every inserted row to CheckPlatingColors. UpdateNotMovedYarnCarriers relies on maps
 * already built by CalculateYcNotMoved, while InsertAutarkicMovements widens autarkic carriers in
 * given rows by stamping the KE module into their needle data.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

using System;
using System.Collections.Generic;
using System.Linq;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;
using System.IO;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Holds no row data of its own: every method works on whatever StateData points to at call
    /// time, plus the two injected helpers below, so the same instance can serve different states
    /// if StateData is reassigned between calls.
    /// </summary>
    internal class YarnCarrierCommonFunctions : IYarnCarrierCommonFunctions
    {
        #region Internal fields
        /// <summary>
        /// Shared KE inserter; Color, YCColor, IsRelativeRacking and IsTechnicMode are set right
        /// before each InsertTo call in this class, so settings from an earlier insert do not leak
        /// into the next one.
        /// </summary>
        private readonly IKEInsert keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
        /// <summary>
        /// Helper for needle-raise tests, shape ranges, KE loading and outside-form copying;
        /// MoveBackYarnCarriers and InsertAutarkicMovements point its State at StateData before
        /// using it.
        /// </summary>
        private readonly IProcessUnitSharedMethods shared = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
        #endregion Internal fields

        #region Public properties

        /// <summary>
        /// State every method reads and writes. CalculateYcNotMoved accepts expanded or technic
        /// states, the move-back and autarkic methods pick the carrier table by StateKind, and the
        /// plating code and MoveBackYarnCarriers cast it to ITechnicStateData.
        /// </summary>
        public ISinglePatternStateDataBase StateData { get; set; }
        public EvidenceMessage ErrorEvidenceMessage { get; set; }

        #endregion Public properties

        #region Internal properties
        #endregion Internal properties

        #region Public methods
        #endregion Public methods

        #region Internal methods

        /// <summary>
        /// Rebuilds the not-moved maps from fromRowIndex onward. For each tracked carrier a row
        /// does not use, the map stores the RowId of the nearest earlier knit row that used it, or
        /// int.MaxValue when there is none. Rows up to toRowIndex are cleared and rebuilt. Later
        /// rows are only corrected, and the walk stops at the first of them whose map already holds
        /// the right values. Only technic states fill the carrier list, so for other states the
        /// rows in range just get their maps cleared.
        /// </summary>
        public void CalculateYcNotMoved(int fromRowIndex, int toRowIndex)
        {
            ITableRefYc tableYc;
            // Only expanded and technic state types give a carrier table here; any other type
            // throws NotImplementedException before any row is touched.
            if (StateData is IExpandedStateData expandedStateData)
            {
                tableYc = expandedStateData.SinglePattern.Order.TableYc;
            }
            else if (StateData is ITechnicStateData technicStateData)
            {
                tableYc = technicStateData.SinglePattern.Order.TableYc;
            }
            else
            {
                throw new NotImplementedException();
            }

            // The first requested row decides below whether the whole pattern must be recomputed.
            var refRow = StateData.GetRowByIndex(fromRowIndex);
            var refYcData = refRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
            // Stays empty for non-technic states, so no carrier is tracked; for technic states it
            // holds the order table entries listed in UsedYarnCarriers.
            var ycList = Enumerable.Empty<ITableItemRefYc>().ToList();
            if (StateData.StateKind == StateKind.Technic)
            {
                ycList = tableYc.Where(yc => ((ITechnicStateData)StateData).UsedYarnCarriers.Contains(yc.Key)).ToList();
            }

            bool overWrite = true;
            bool notChangeExisting = false;
            int nextRowIndex = fromRowIndex;

            var lastFounded = new Dictionary<Key16, uint>();
            // A tracked carrier that appears neither among the start row's carriers nor in its
            // not-moved map shows that the row's data is incomplete, so the range widens to all
            // rows. Example: a carrier newly in UsedYarnCarriers turns a call for rows 10..12 into
            // rows 0..NrOfRows-1.
            foreach (var ycInTable in ycList)
            {

                if (!refYcData.Any(yc => yc.YcColorKey.Key == ycInTable.Key.Key) && !refYcData.NotMovedYCs.Any(yc => yc.Key.Key == ycInTable.Key.Key))
                {
                    fromRowIndex = 0;
                    toRowIndex = StateData.NrOfRows - 1;
                    break;
                }
            }

            overWrite = true;
            notChangeExisting = false;
            nextRowIndex = fromRowIndex;
            // lastFounded caches, per carrier, the RowId of its latest use seen while walking
            // forward, so the backward search below runs at most once per carrier in this call.
            lastFounded = new Dictionary<Key16, uint>();

            // One row per iteration; overWrite only becomes false at a row past toRowIndex that
            // needed no change, and the index check ends the walk after the last row.
            while (overWrite)
            {
                if (nextRowIndex < 0 || nextRowIndex >= StateData.NrOfRows)
                {
                    break;
                }
                bool rowNotChanged = false;
                var row = StateData.GetRowByIndex(nextRowIndex);
                refYcData = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                // Rows past the requested range keep their map and are only rewritten where a
                // value differs; rowNotChanged starts true there and turns false on the first
                // difference. Rows inside the range are cleared and rebuilt in full.
                if (nextRowIndex > toRowIndex)
                {
                    notChangeExisting = true;
                    rowNotChanged = true;
                }
                else
                {
                    //clear existing data
                    refYcData.ClearNotMovedYCs();
                }

                //loop through all existing yc in table
                foreach (var ycInTable in ycList)
                {
                    //find the yc in the current row
                    if (refYcData.Any(yc => yc.YcColorKey.Key == ycInTable.Key.Key))
                    {
                        // The carrier is used here, so later rows that skip it will point to this
                        // row's RowId.
                        lastFounded[ycInTable.Key] = row.RowId;
                    }
                    else
                    {
                        //find the last founded entry of the color
                        uint lastFoundedNumber;
                        // A cached value stays valid for every later row until the carrier is used
                        // again, because rows that skip it do not change its last use.
                        if (lastFounded.Keys.Contains(ycInTable.Key))
                        {
                            lastFoundedNumber = lastFounded[ycInTable.Key];
                        }
                        else
                        {
                            IRowData lastFoundedRow = null;

                            // First miss for this carrier in the walk: step backward from the
                            // current row, skipping rows that are not knit rows, until a knit row
                            // lists the carrier or row index 0 is reached.
                            var searchRow = row;
                            while (searchRow.RowIndex > 0)
                            {
                                searchRow = StateData.GetPreviousRow(searchRow);
                                if (!searchRow.IsKnitRow)
                                {
                                    continue;
                                }

                                var yc = searchRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                                // Equivalent to asking whether any carrier in that row has this
                                // color key.
                                if (!yc.All(yc => yc.YcColorKey.Key != ycInTable.Key.Key))
                                {
                                    lastFoundedRow = searchRow;
                                    break;
                                }
                            }

                            if (lastFoundedRow != null)
                            {
                                lastFoundedNumber = lastFoundedRow.RowId;
                            }
                            else
                            {
                                // int.MaxValue marks a carrier with no earlier use;
                                // FindYarnCarrier treats this value as "no row to follow".
                                lastFoundedNumber = int.MaxValue;
                            }

                            // Cached, so later rows missing the same carrier reuse this result
                            // without searching again.
                            lastFounded[ycInTable.Key] = lastFoundedNumber;
                        }

                        // Outside the requested range, an entry that already holds the same RowId
                        // is left as it is; any other case marks the row as changed and writes the
                        // value.
                        if (notChangeExisting)
                        {
                            var setValue = refYcData.NotMovedYCs.FirstOrDefault(yc => yc.Key.Key == ycInTable.Key.Key);
                            if (setValue.Key.Key != 0)
                            {
                                if (lastFoundedNumber == setValue.Value)
                                {
                                    continue;
                                }
                            }
                            rowNotChanged = false;

                        }
                        refYcData.SetNotMovedYC(ycInTable.Key, lastFoundedNumber);
                    }
                }

                // The walk ends at the first row past the range whose map needed no update.
                if (notChangeExisting && rowNotChanged)
                {
                    overWrite = false;
                }


                // The edited carrier data only reaches the row through this Set; every method here
                // stores edited data back the same way.
                row.Set(ControlDataKind.Ycs, refYcData);
                nextRowIndex++;
            }
        }

        /// <summary>
        /// Returns the carrier entry for colorId as seen from rowIndex. That is the row's own entry
        /// if present, otherwise the entry in the row whose RowId the not-moved map records for
        /// that color, looked up with GetRowByUid. In that case rowFound moves to the looked-up
        /// row. Example: row 7 lacks color A and maps it to RowId 4, so the entry from the row with
        /// RowId 4 is returned. The result is null when the row is missing, the map holds
        /// int.MaxValue, or the target row lacks the color.
        /// </summary>
        public IControlDataYc FindYarnCarrier(int rowIndex, Key16 colorId, out IRowData rowFound)
        {
            rowFound = StateData.GetRowByIndex(rowIndex);
            // With no row at that index, the state type, row count and requested index are written
            // to a text file in the temp folder and null is returned with rowFound null.
            if (rowFound == null)
            {
                var debugWriter = new StreamWriter(Path.GetTempPath() + @"\FindYarnCarrier.txt");
                debugWriter.WriteLine("StateData type = " + StateData.GetType());
                debugWriter.WriteLine("NrOfRows = " + StateData.NrOfRows);
                debugWriter.WriteLine("rowIndex = " + rowIndex);
                debugWriter.Close();
                return null;
            }
            var ycInRow = rowFound.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
            var currenCYc = ycInRow.FirstOrDefault(ycToFind => ycToFind.YcColorKey.Key == colorId.Key);
            if (currenCYc == null)
            {
                var nextRowIndex = ycInRow.NotMovedYCs.FirstOrDefault(elem => (elem.Key.Key == colorId.Key));
                // int.MaxValue is the no-earlier-use marker from CalculateYcNotMoved, so rowFound
                // stays on the original row and the result stays null.
                if (nextRowIndex.Value != int.MaxValue)
                {
                    rowFound = StateData.GetRowByUid(nextRowIndex.Value);
                    if (rowFound != null)
                    {
                        ycInRow = rowFound.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);

                        currenCYc = ycInRow.FirstOrDefault(ycToFind => ycToFind.YcColorKey.Key == colorId.Key);
                    }
                }
            }

            return currenCYc;
        }

        /// <summary>
        /// Runs the move-back over all rows for all carriers, with no limit on float length. It
        /// then rewrites plating colors in every row that was inserted. The split row and the
        /// carrier that caused it are discarded, so false only tells the caller that processing
        /// stopped at a row needing a split.
        /// </summary>
        public bool MoveBackYarnCarriers(MoveBackYcMode operationMode, ref List<IRowData> rowsInsertedByMoveBack)
        {
            bool retValue = MoveBackYarnCarriers(operationMode, 0, StateData.NrOfRows - 1, true, Key16.Empty, ref rowsInsertedByMoveBack, out var _, out var _);
            // Only the rows inserted by this call are passed, so existing rows keep their plating.
            CheckPlatingColors(rowsInsertedByMoveBack);
            return retValue;
        }

        /// <summary>
        /// Walks rows fromRowIndex..toRowIndex with an overrun calculator that gives each carrier's
        /// previous and current state. When a carrier's previous stop would collide with this row's
        /// movement, it inserts a row above that moves the carrier back over its color range. Every
        /// inserted row is appended to rowsInsertedByMoveBack. The method returns false, setting
        /// rowIndexToSplit and ycCausedSplit, when a raised needle lies where the moved-back
        /// carrier would pass. Otherwise it returns true with rowIndexToSplit -1 and ycCausedSplit
        /// empty.
        /// </summary>
        public bool MoveBackYarnCarriers(MoveBackYcMode operationMode, int fromRowIndex, int toRowIndex, bool ignoreFloatLengthLimit, Key16 ycToProcess, ref List<IRowData> rowsInsertedByMoveBack, out int rowIndexToSplit, out Key16 ycCausedSplit, IProcessUnitOverrunCalculator overrunCalculator = null)
        {
            // The shared helper's needle and shape checks below read this state.
            shared.State = StateData;

            var tableColor = StateData.PatternProject.TableColor;
            ITableRefYc tableYc;
            // The carrier table source depends on the state kind; unsupported kinds throw before
            // any row changes.
            switch (StateData.StateKind)
            {
                case StateKind.Design:
                    tableYc = ((IDesignStateData)StateData).SinglePattern.Order.TableYc;
                    break;
                case StateKind.Expanded:
                    tableYc = ((IExpandedStateData)StateData).SinglePattern.Order.TableYc;
                    break;
                case StateKind.Technic:
                    tableYc = ((ITechnicStateData)StateData).SinglePattern.Order.TableYc;
                    break;
                default:
                    throw new NotImplementedException();
            }

            var machineData = StateData.FindMachineData();

            bool endReached = false;
            IModuleData keData = null;
            ITableRefPlatingYarnCarrier platingTable = ((ITechnicStateData)StateData).SinglePattern.Order.TablePlatingYarnCarrier;

            // Holds the design color of the last row inserted here. A later carrier whose current
            // design color differs forces a row of its own (checkAppendRow) instead of joining
            // that row.
            Key16 currentUsedDesignColor = Key16.Empty;

            // -1 means no split; it is only overwritten right before returning false.
            rowIndexToSplit = -1;

            // With no calculator supplied, a new one is built. When starting past row 0, it is run
            // over rows 0..fromRowIndex-1 so the carrier positions match the state entering
            // fromRowIndex. A supplied calculator is used as it stands.
            if (overrunCalculator == null)
            {
                overrunCalculator = DependencyInjectionFactory.GetInstance<IProcessUnitOverrunCalculator>();
                overrunCalculator.Init(StateData);
                overrunCalculator.Initialize();

                if (fromRowIndex > 0)
                {
                    //calculate the current position of the carriages
                    overrunCalculator.Start(0, fromRowIndex - 1);
                }
            }

            // Converts between needle indices and Nic32 positions for the comparisons below.
            var converter = overrunCalculator.Converter;
            //get the current state of the yarn carriers
            var currentYcState = overrunCalculator.GetCurrentYcState();
            // Per-slot cycle data, used below to read Ka and Kb for non-autarkic carriers.
            var collectedRowData = overrunCalculator.CollectedRowData;
            // Per-carrier track and index on track, stored in state metadata under
            // "YcTrackAssignment", used to find the carrier's cycle slot.
            var trackAssignmentDict = (Dictionary<Key16, TrackAssignmentMetaData>)(StateData.MetaData.GetCustomMetaData("YcTrackAssignment").Value);

            // The end is tracked by RowId, not index, because rows inserted above shift the index
            // of the last requested row.
            var lastRowNumber = StateData.GetRowByIndex(toRowIndex).RowId;

            //just have a look at each yc position
            int nextRowIndex = fromRowIndex;
            while (!endReached)
            {
                var row = StateData.GetRowByIndex(nextRowIndex);
                var yc = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                bool rowInserted = false;
                IRowData newRow = null;
                IControlDataYcsRw ycRow = null;

                // The user can choose to calculate moveback only until a certain row. We need to check here we reach a point
                // Where we hit the limit. Once we have done the check for the last user supplied row, that's our exit point.
                if (row.RowId == lastRowNumber)
                {
                    endReached = true;
                }

                // for changing carriers ignore this row
                overrunCalculator.Start(nextRowIndex, nextRowIndex);

                // Rows flagged IsAuto are left unchanged and the calculator has already passed
                // them.
                if (yc.IsAuto)
                {
                    nextRowIndex++;
                    continue;
                }

                // Shape edge needles per fabric piece for this row, indexed below by the carrier's
                // current fabric piece number.
                var currentBorderData = (ShapeBorderMetaData)row.MetaData.GetCustomMetaData("ShapeBorderMetaData").Value;

                // Each carrier of the row is checked on its own. Several carriers can trigger
                // move-backs, and later carriers may join a row already inserted for this row.
                foreach (var movedYc in yc)
                {
                    var colorKey = movedYc.YcColorKey;
                    bool isAutarkic = tableYc[colorKey].YarnCarrierType == YcType.Autarkic;

                    var state = currentYcState[colorKey];
                    bool validForMoveBack = true;

                    // An empty ycToProcess selects every carrier; otherwise only the matching one
                    // is checked.
                    if (ycToProcess.Key == Key16.Empty.Key || colorKey.Key == ycToProcess.Key)
                    {
                        // we only check if we hit the interior or exterior of the knitted material
                        if (state.prev.RowMoved != null)
                        {
                            // Left and right shape edges used to cap the moved-back range and to
                            // decide whether a stop lies outside the fabric.
                            var left = currentBorderData.ShapeEdgesLeft[state.current.FabricPieceNumber];
                            var right = currentBorderData.ShapeEdgesRight[state.current.FabricPieceNumber];

                            // Only carriers moving in the same direction as in their previous
                            // movement are checked; a carrier that reverses is never moved back
                            // here.
                            if (state.current.LeftToRight == state.prev.LeftToRight)
                            {
                                // In onlyYcOnKnitBorder mode both the previous and the current
                                // stop must lie outside the knit border.
                                if (operationMode == MoveBackYcMode.onlyYcOnKnitBorder && (!state.current.OutsideKnitBorder || !state.prev.OutsideKnitBorder))
                                {
                                    // in normal mode slow down/accelerate not needed to move back or we are not on the outside border
                                    continue;
                                }

                                bool collisionDetected;
                                if (state.current.LeftToRight) //Movement to the right
                                {
                                    // Moving right, a previous stop at or beyond the current stop
                                    // collides outright. Example: previous 5000, current 4800
                                    // Nic32 gives a collision.
                                    collisionDetected = state.prev.AbsolutePosNic32 >= state.current.AbsolutePosNic32;

                                    if (!collisionDetected)
                                    {
                                        // Otherwise the previous stop is compared with the current
                                        // start needle converted to Nic32. A stop at or left of
                                        // the start means an autarkic carrier is not moved back,
                                        // while a non-autarkic one collides only if a needle in
                                        // the previous collision range is raised.
                                        double collisionNic32 = converter.NeedlePositionToNic32((int)state.current.MoveFrom);
                                        if (state.prev.AbsolutePosNic32 <= collisionNic32)
                                        {
                                            if (isAutarkic)
                                            {
                                                validForMoveBack = false; // no needsearch at all when autarkic, because there is no collision
                                            }
                                            else
                                            {
                                                // Needle search between needed
                                                var needleFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                                                var needleRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                                                sbyte rearRackingOffset = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.Value;
                                                // Rear needles are checked at the front index minus
                                                // the rear racking offset, skipping indices outside
                                                // the bed. Example: offset 2, front needle 10 is
                                                // checked with rear needle 8.
                                                for (int needle = state.prev.NeedleCollisionRangeBegin; needle <= state.prev.NeedleCollisionRangeEnd; needle++)
                                                {
                                                    if (shared.IsNeedleRaisingAction(needleFront[needle])) // needle is raised
                                                    {
                                                        collisionDetected = true;
                                                        break;
                                                    }

                                                    int iRear = needle - rearRackingOffset;

                                                    if (iRear >= 0 && iRear < StateData.NrOfNeedles && shared.IsNeedleRaisingAction(needleRear[iRear])) // needle is raised
                                                    {
                                                        collisionDetected = true;
                                                        break;
                                                    }
                                                }
                                                // Without a raised needle in range there is no
                                                // collision and no move-back.
                                                validForMoveBack = collisionDetected;
                                            }
                                        }
                                        else
                                        {
                                            // A previous stop between the current start and
                                            // current stop always counts as a collision for
                                            // non-autarkic carriers.
                                            if (!isAutarkic)
                                            {
                                                // We think that we do not collide in this case. But we are not 100% sure. 
                                                // But we can say that if autarkic, we can use the current position. 
                                                // If we run a normal carrier, we must move back the position in any case

                                                collisionDetected = true;
                                            }
                                        }
                                    }
                                }
                                else //Movement to the left
                                {
                                    // Mirror of the rightward case: moving left, a previous stop
                                    // at or left of the current stop collides outright, and the
                                    // start-needle test uses >= instead of <=.
                                    collisionDetected = state.prev.AbsolutePosNic32 <= state.current.AbsolutePosNic32;
                                    if (!collisionDetected)
                                    {
                                        double collisionNic32 = converter.NeedlePositionToNic32((int)state.current.MoveFrom);
                                        if (state.prev.AbsolutePosNic32 >= collisionNic32)
                                        {
                                            if (isAutarkic)
                                            {
                                                validForMoveBack = false; // no needsearch at all when autarkic, because there is no collision
                                            }
                                            else
                                            {
                                                // Needle search between needed
                                                INeedleDataNeedleActionFront needleFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                                                INeedleDataNeedleActionRear needleRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                                                sbyte rearRackingOffset = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.Value;
                                                for (int needle = state.prev.NeedleCollisionRangeBegin; needle <= state.prev.NeedleCollisionRangeEnd; needle++)
                                                {
                                                    if (shared.IsNeedleRaisingAction(needleFront[needle])) // needle is raised
                                                    {
                                                        collisionDetected = true;
                                                        break;
                                                    }

                                                    int iRear = needle - rearRackingOffset;

                                                    if (iRear >= 0 && iRear < StateData.NrOfNeedles && shared.IsNeedleRaisingAction(needleRear[iRear])) // needle is raised
                                                    {
                                                        collisionDetected = true;
                                                        break;
                                                    }
                                                }
                                                validForMoveBack = collisionDetected;
                                            }
                                        }
                                        else
                                        {
                                            if (!isAutarkic)
                                            {
                                                // We think that we do not collide in this case. But we are not 100% sure. 
                                                // But we can say that if autarkic, we can use the current position. 
                                                // If we run a normal carrier, we must move back the position in any case

                                                collisionDetected = true;
                                            }
                                        }
                                    }
                                }



                                // Will yc draw in fabric? Check first the side the carrier comes from...
                                double leftDrift = state.current.LeftToRight ? state.current.AbsoluteStartPosNic32 : state.current.AbsolutePosNic32;
                                // leftDrift..rightDrift is the Nic32 span the current movement
                                // covers from start to stop, whichever way it runs.
                                double rightDrift = state.current.LeftToRight ? state.current.AbsolutePosNic32 : state.current.AbsoluteStartPosNic32;

                                // An inlay movement that sweeps over the previous stop without
                                // colliding cancels the move-back. The exception is a previous
                                // stop already beyond the fabric edge it left toward, with
                                // rounding outward: at or past the right edge when it came moving
                                // right, at or before the left edge when moving left.
                                if (!collisionDetected && ((state.current.IsInlayThread && state.prev.AbsolutePosNic32 >= leftDrift && state.prev.AbsolutePosNic32 <= rightDrift)))
                                {
                                    // The previous one must be moved back under all circumstances, if not drawing in fabric
                                    validForMoveBack = false;

                                    if (state.prev.LeftToRight)
                                    {
                                        // this a yc for a left to right movement
                                        // Check if we want to finally leave on the right when freed from the fabric
                                        if (converter.Nic32PositionToNeedle(state.prev.AbsolutePosNic32, RoundingType.RoundUp) >= right)
                                        {
                                            // position is outside of fabric border
                                            validForMoveBack = true;
                                        }
                                    }
                                    else
                                    {
                                        // this is a yc for a right to left movement
                                        // Check if we want to finally leave on the left when freed from the fabric
                                        if (converter.Nic32PositionToNeedle(state.prev.AbsolutePosNic32, RoundingType.RoundDown) <= left)
                                        {
                                            // position is outside of fabric border
                                            validForMoveBack = true;
                                        }
                                    }
                                }

                                // no moveback needed if on the right side of knitted fabric. From there to the right we have no collision
                                if (!collisionDetected && state.current.IsWeavePresserFootActive && state.prev.Swiveled)
                                {
                                    // This override applies after the inlay check, so an active
                                    // weave presser foot with a swiveled previous carrier cancels
                                    // the move-back whenever there is no collision.
                                    validForMoveBack = false;
                                }

                                if (validForMoveBack)
                                {
                                    IControlDataYcRw newYc;
                                    if (movedYc.ColorPosLeftNeedle != ushort.MaxValue || movedYc.ColorPosRightNeedle != ushort.MaxValue ||
                                        (true /* movedYc.Clamp != ClampInstruction.ADown && movedYc.Clamp != ClampInstruction.EDown: other version */) || (state.prev.Swiveled && !state.prev.OutsideKnitBorder))
                                    {
                                        // only look for moveback missing if there is no collision
                                        // Yc look for their positions in a range of 2 rows. If the yc is not used in the fabric, it don't find it`s position 
                                        // and the values are set to 65.535. This would create an 'underflow' when moving the yarn carrier back

                                        bool changesDesignColor = false;
                                        bool checkAppendRow = false;
                                        // A carrier whose current design color differs from the
                                        // last inserted row's design color needs a separate row.
                                        // When design color changes and both states use plating,
                                        // CanUseCurrentPlatingColor decides instead whether the
                                        // colors must change.
                                        if (currentUsedDesignColor.Key != Key16.Empty.Key && currentUsedDesignColor.Key != state.current.DesignColor.Key)
                                        {
                                            checkAppendRow = true;

                                            // yarn plating can't be solved directly, because we know only the position of the yarn carriers in the world of design colors
                                            if (state.current.DesignColor.Key != state.prev.DesignColor.Key && state.current.YcPlatingColor.Key != Key16.Empty.Key && state.prev.YcPlatingColor.Key != Key16.Empty.Key)
                                            {
                                                // design color changes at this point  
                                                changesDesignColor = !CanUseCurrentPlatingColor(state.current, state.prev);
                                                // With plating involved, changesDesignColor alone
                                                // decides whether a fresh row is needed.
                                                checkAppendRow = false;
                                            }
                                        }

                                        CarriageDirection carriageDirection;
                                        int movedYcCount;
                                        int yscNeedlePos;
                                        // An autarkic carrier without collision gets a row only if
                                        // some needle in its color range has a defined action, on
                                        // the front bed or at the racked rear index; otherwise it
                                        // is skipped.
                                        if (!collisionDetected && isAutarkic) // autarkic carriers don't need collision search
                                        {
                                            bool skipInsertRow = true;

                                            //Needle search only within the yc range
                                            var needleFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                                            for (int needle = movedYc.ColorPosLeftNeedle; needle <= movedYc.ColorPosRightNeedle; needle++)
                                            {
                                                if (needleFront[needle] != NeedleActionId.Undefined)
                                                {
                                                    skipInsertRow = false;
                                                    break;
                                                }
                                            }

                                            if (skipInsertRow)
                                            {
                                                var needleRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                                                sbyte rearRackingOffset = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.Value;
                                                for (int needle = movedYc.ColorPosLeftNeedle - rearRackingOffset; needle <= movedYc.ColorPosRightNeedle - rearRackingOffset; needle++)
                                                {
                                                    if (needle >= 0 && needle < StateData.NrOfNeedles && needleRear[needle] != NeedleActionId.Undefined)
                                                    {
                                                        skipInsertRow = false;
                                                        break;
                                                    }
                                                }
                                            }

                                            if (skipInsertRow)
                                            {
                                                continue;
                                            }
                                        }

                                        // The carrier last moved right, so it is moved back
                                        // right-to-left from its previous stop toward the start of
                                        // its color range, never past the right shape edge.
                                        if (state.prev.LeftToRight)
                                        {
                                            carriageDirection = CarriageDirection.RightToLeft /* | (isAutarkic ? CarriageDirection.AutarkicMovement : CarriageDirection.None): other version, no autarkic movement flag here */;

                                            // Example: color range starts at 20, previous stop 50,
                                            // right edge 40 gives range 20..40, count 21. A range
                                            // starting past the stop, e.g. at 60, gives the single
                                            // needle min(50, 40) = 40.
                                            if (movedYc.ColorPosLeftNeedle <= state.prev.MoveTo)
                                            {
                                                movedYcCount = Math.Min(state.prev.MoveTo, right) - movedYc.ColorPosLeftNeedle + 1;
                                                yscNeedlePos = movedYc.ColorPosLeftNeedle;
                                            }
                                            else
                                            {
                                                movedYcCount = 1;
                                                yscNeedlePos = Math.Min(state.prev.MoveTo, right);
                                            }

                                            newYc = yc.CreateYc();
                                            newYc.YcColorKey = colorKey;

                                            // When plating must change, the new entry drops
                                            // plating. If the previous state had no plating it
                                            // takes that state's plain colors; otherwise it takes
                                            // the design color the plating table gives this
                                            // carrier's slot, with the carrier as definition
                                            // color.
                                            if (changesDesignColor)
                                            {
                                                if (state.current.YcPlatingColor.Key != Key16.Empty.Key)
                                                {
                                                    if (state.prev.YcPlatingColor.Key == Key16.Empty.Key)
                                                    {
                                                        newYc.UsedDesignColorKey = state.prev.DesignColor;
                                                        newYc.UsedYcDefinitionColorKey = state.prev.YcDefinitionColor;
                                                    }
                                                    else
                                                    {
                                                        // The carrier's position in the plating entry's key
                                                        // list selects which design color GetColorAndYpiKey
                                                        // returns for it.
                                                        var platingDesc = platingTable[movedYc.UsedYcPlatingColorKey];
                                                        //LayOnTopFirst shows the color for the lowest yarn carrier (1 / 2 / 3 / 4)
                                                        int ycPlatingIndex = platingDesc.YcColorKeys.ToList().IndexOf(colorKey);
                                                        (Key16 ColorKey, int YpiKey) platingColorYpiKeyPair = platingDesc.GetColorAndYpiKey(ycPlatingIndex);
                                                        newYc.UsedDesignColorKey = platingColorYpiKeyPair.ColorKey;
                                                        newYc.UsedYcDefinitionColorKey = colorKey;
                                                    }
                                                }
                                                else
                                                {
                                                    newYc.UsedDesignColorKey = movedYc.UsedDesignColorKey;
                                                    newYc.UsedYcDefinitionColorKey = movedYc.UsedYcDefinitionColorKey;
                                                }
                                                newYc.UsedYcPlatingColorKey = Key16.Empty;
                                            }
                                            else
                                            {
                                                newYc.UsedDesignColorKey = movedYc.UsedDesignColorKey;
                                                newYc.UsedYcDefinitionColorKey = movedYc.UsedYcDefinitionColorKey;
                                                newYc.UsedYcPlatingColorKey = movedYc.UsedYcPlatingColorKey;
                                            }

                                            // The entry covers
                                            // yscNeedlePos..yscNeedlePos+movedYcCount-1; e.g.
                                            // position 20 and count 21 give 20..40.
                                            newYc.ColorPosLeftNeedle = (ushort)yscNeedlePos;
                                            newYc.ColorPosRightNeedle = (ushort)(yscNeedlePos + movedYcCount - 1);

                                            if (!isAutarkic) //autarkic cycles are not relevant for collision timing. Remove them when all collision relevant bits are shifted back
                                            {
                                                //if YC enters or leaves material to late for yarn cut or for cycle time, set substitute yarn length.
                                                var assignment = trackAssignmentDict[colorKey];//yc.track, ksData.indexOnTrack
                                                // Cycle slot index is (track - 1) × carriers per
                                                // track + index on track; e.g. track 2, 4 per track,
                                                // index 1 gives slot 5.
                                                var cyclesStateData = collectedRowData.GetCurrentYC((assignment.Track - 1) * machineData.Attrib.TrackYcConfig.YcCountPerTrack + (assignment.IndexOnTrack));
                                                // If the carrier's left correction or the slot's Ka
                                                // is non-zero and below 60, the new entry's left
                                                // correction is set to 60; zero values are left
                                                // alone.
                                                if ((movedYc.CorrectionLeftDeziNic != 0 && movedYc.CorrectionLeftDeziNic < 60) || (cyclesStateData.Ka != 0 && cyclesStateData.Ka < 60))
                                                {
                                                    newYc.CorrectionLeftDeziNic = 60;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // the yc goes left so set the direction
                                            carriageDirection = CarriageDirection.LeftToRight /* | (isAutarkic ? CarriageDirection.AutarkicMovement : CarriageDirection.None): other version, no autarkic movement flag here */;

                                            // The carrier last moved left, so the range starts at
                                            // its previous stop, no further left than the left
                                            // edge. Example: stop 15, left edge 10, range end 30
                                            // gives 15..30, count 16. An end at or before the
                                            // stop, or ushort.MaxValue, gives the single needle
                                            // max(10, 15) = 15.
                                            if (movedYc.ColorPosRightNeedle == ushort.MaxValue || movedYc.ColorPosRightNeedle <= state.prev.MoveTo)
                                            {
                                                movedYcCount = 1;
                                                yscNeedlePos = Math.Max(left, state.prev.MoveTo);
                                            }
                                            else
                                            {
                                                yscNeedlePos = Math.Max(left, state.prev.MoveTo);
                                                movedYcCount = movedYc.ColorPosRightNeedle - yscNeedlePos + 1;
                                            }

                                            newYc = yc.CreateYc();
                                            newYc.YcColorKey = colorKey;

                                            // Picks the new entry's colors from the previous
                                            // state, the plating table or the moved carrier, the
                                            // same way as the right-to-left branch.
                                            if (changesDesignColor)
                                            {
                                                if (state.current.YcPlatingColor.Key != Key16.Empty.Key)
                                                {
                                                    if (state.prev.YcPlatingColor.Key == Key16.Empty.Key)
                                                    {
                                                        newYc.UsedDesignColorKey = state.prev.DesignColor;
                                                        newYc.UsedYcDefinitionColorKey = state.prev.YcDefinitionColor;
                                                        newYc.UsedYcPlatingColorKey = Key16.Empty;
                                                    }
                                                    else
                                                    {
                                                        var platingDesc = platingTable[movedYc.UsedYcPlatingColorKey];
                                                        //LayOnTopFirst shows the color for the lowest yarn carrier (1 / 2 / 3 / 4)
                                                        int ycPlatingIndex = platingDesc.YcColorKeys.ToList().IndexOf(colorKey);
                                                        (Key16 ColorKey, int YpiKey) platingColorYpiKeyPair = platingDesc.GetColorAndYpiKey(ycPlatingIndex);
                                                        newYc.UsedDesignColorKey = platingColorYpiKeyPair.ColorKey;
                                                        newYc.UsedYcDefinitionColorKey = colorKey;
                                                    }
                                                }
                                                else
                                                {
                                                    newYc.UsedDesignColorKey = movedYc.UsedDesignColorKey;
                                                    newYc.UsedYcDefinitionColorKey = movedYc.UsedYcDefinitionColorKey;
                                                    newYc.UsedYcPlatingColorKey = movedYc.UsedYcPlatingColorKey;
                                                }
                                            }
                                            else
                                            {
                                                newYc.UsedDesignColorKey = movedYc.UsedDesignColorKey;
                                                newYc.UsedYcDefinitionColorKey = movedYc.UsedYcDefinitionColorKey;
                                                newYc.UsedYcPlatingColorKey = movedYc.UsedYcPlatingColorKey;
                                            }

                                            newYc.ColorPosLeftNeedle = (ushort)yscNeedlePos;
                                            newYc.ColorPosRightNeedle = (ushort)(yscNeedlePos + movedYcCount - 1);

                                            if (!isAutarkic)
                                            {
                                                //if YC enters or leaves material to late for yarn cut or for cycle time, set substitute yarn length.
                                                var assignment = trackAssignmentDict[colorKey];//yc.track, ksData.indexOnTrack
                                                var cyclesStateData = collectedRowData.GetCurrentYC((assignment.Track - 1) * machineData.Attrib.TrackYcConfig.YcCountPerTrack + (assignment.IndexOnTrack));
                                                // Same rule as the left correction, applied to the
                                                // right correction and the slot's Kb.
                                                if ((movedYc.CorrectionRightDeziNic != 0 && movedYc.CorrectionRightDeziNic < 60) || (cyclesStateData.Kb != 0 && cyclesStateData.Kb < 60))
                                                {
                                                    newYc.CorrectionRightDeziNic = 60;
                                                }
                                            }
                                        }

                                        // An autarkic carrier is skipped if the row already has an
                                        // inside shape range exactly matching the new span, so the
                                        // same move is not inserted twice.
                                        if (isAutarkic)
                                        {
                                            //If a shape range between left and right end exists already, don't duplicate it.
                                            var oldNewInside = shared.GetShapeRangesInsideOutside(row);

                                            bool duplicate = false;
                                            foreach (var item in oldNewInside)
                                            {
                                                var i = item;
                                                if (!i.outside && i.span.Start == yscNeedlePos && i.span.Count == movedYcCount)
                                                {
                                                    duplicate = true;
                                                    break;
                                                }
                                            }

                                            if (duplicate)
                                            {
                                                continue;
                                            }
                                        }

                                        // A move-back row is built only when float length is
                                        // ignored, the carrier is autarkic, or the span is at most
                                        // 5 needles; longer spans of other carriers are left as
                                        // they are.
                                        if (ignoreFloatLengthLimit || isAutarkic || movedYcCount <= 5)
                                        {
                                            //Advanced Algorithm
                                            double collissionNic32 = 0;
                                            //The collission calculation is not needed in case of SlowDownOrAccelerate
                                            if (operationMode != MoveBackYcMode.onlyYcOnKnitBorder)
                                            {
                                                // Binding metadata of the row the carrier previously
                                                // moved in can replace the previous stop needle as
                                                // the search boundary, when it holds a non-negative
                                                // needlePos for this carrier.
                                                var bindingDict = (Dictionary<Key16, YcBindingMetaData>)state.prev.RowMoved.MetaData.GetCustomMetaData("BindingDict").Value;
                                                var otherCarrierNeedlePosition = state.prev.MoveTo;
                                                if (bindingDict.ContainsKey(colorKey) && bindingDict[colorKey].needlePos >= 0)
                                                {
                                                    otherCarrierNeedlePosition = bindingDict[colorKey].needlePos;
                                                }

                                                var currentNeedlePosition = state.current.MoveFrom;
                                                var rearRackingOffset = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.Value;

                                                // The current start needle shifts by the rear
                                                // racking offset only when the offset is negative
                                                // for a rightward move or positive for a leftward
                                                // one. Example: moving right from 30 with offset -2
                                                // gives 28.
                                                if (state.current.LeftToRight)
                                                {
                                                    if (rearRackingOffset < 0)
                                                    {
                                                        currentNeedlePosition += rearRackingOffset;
                                                    }
                                                }
                                                else if (rearRackingOffset > 0)
                                                {
                                                    currentNeedlePosition += rearRackingOffset;
                                                }

                                                // The calculator state is saved under key
                                                // int.MaxValue, the current state is flipped to the
                                                // move-back direction and range to compute its
                                                // virtual stop, and the state is restored from the
                                                // same key once the check range is known.
                                                overrunCalculator.SaveState(int.MaxValue);

                                                state.current.LeftToRight = !state.current.LeftToRight;
                                                if (state.current.LeftToRight)
                                                {
                                                    state.current.MoveFrom = yscNeedlePos;
                                                    state.current.MoveTo = yscNeedlePos + movedYcCount - 1;
                                                }
                                                else
                                                {
                                                    state.current.MoveFrom = yscNeedlePos + movedYcCount - 1;
                                                    state.current.MoveTo = yscNeedlePos;
                                                }
                                                overrunCalculator.CalculateVirtualPosition(movedYc.YcColorKey);

                                                collissionNic32 = state.current.AbsolutePosNic32;

                                                int checkNeedleStart;
                                                int checkNeedleEnd;
                                                // Moving right, the check starts one needle past the
                                                // larger of the boundary and current start needles,
                                                // e.g. 40 and 35 give 41, and ends at the trial's
                                                // collision range end; moving left mirrors this.
                                                if (state.current.LeftToRight)
                                                {
                                                    //The current needle position
                                                    checkNeedleStart = Math.Max(otherCarrierNeedlePosition + 1, currentNeedlePosition + 1);
                                                    checkNeedleEnd = state.current.NeedleCollisionRangeEnd;
                                                }
                                                else
                                                {
                                                    checkNeedleStart = state.current.NeedleCollisionRangeBegin;
                                                    checkNeedleEnd = Math.Min(otherCarrierNeedlePosition - 1, currentNeedlePosition - 1);
                                                }

                                                overrunCalculator.RestoreState(int.MaxValue);

                                                var needleFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                                                var needleRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

                                                // Any raised needle in that range means the
                                                // move-back cannot be placed here. The row index is
                                                // reported for splitting and false is returned. If a
                                                // row was already inserted for this row, the
                                                // calculator is first run over it and this row.
                                                for (int needle = checkNeedleStart; needle <= checkNeedleEnd; needle++)
                                                {
                                                    if (shared.IsNeedleRaisingAction(needleFront[needle]))
                                                    {
                                                        if (rowInserted)
                                                        {
                                                            overrunCalculator.Start(nextRowIndex, row.RowIndex);
                                                        }
                                                        rowIndexToSplit = row.RowIndex;
                                                        ycCausedSplit = colorKey;
                                                        return false;
                                                    }

                                                    int iRear = needle - rearRackingOffset;
                                                    if (iRear >= 0 && iRear < StateData.NrOfNeedles && shared.IsNeedleRaisingAction(needleRear[iRear]))
                                                    {
                                                        if (rowInserted)
                                                        {
                                                            overrunCalculator.Start(nextRowIndex, row.RowIndex);
                                                        }
                                                        rowIndexToSplit = row.RowIndex;
                                                        ycCausedSplit = colorKey;
                                                        return false;
                                                    }
                                                }
                                            }//End Advanced Algorithm

                                            int cycleChange = 0;
                                            // A new row is inserted for the first move-back of
                                            // this row, or when colors require a separate row;
                                            // otherwise the carrier joins the row already inserted
                                            // for it.
                                            if (!rowInserted || changesDesignColor || checkAppendRow)
                                            {
                                                if (keData == null)
                                                {
                                                    // The KE module is loaded once per call by its GUID
                                                    // and reused for every later insert.
                                                    keData = shared.LoadAndLocalizeKe(Guid.Parse("29879013-34a6-4df5-9cc9-e5ca055e9e54"));
                                                }

                                                cycleChange = false /* row.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction == LockInstructionKind.LockWithAllCycleMovements: other version */ ? 1 : 0;



                                                // The current row now sits at nextRowIndex+1, while
                                                // prevRow below is the row that preceded it before
                                                // the insert.
                                                newRow = StateData.InsertRows(nextRowIndex - cycleChange, 1, true, false, false).First(); // InsertRows(index, 1): inserted above (the row shifts down); the data is copied below
                                                rowInserted = true;
                                                // Recorded for CheckPlatingColors and the caller,
                                                // and tagged in its metadata as a
                                                // collision-prevention row.
                                                rowsInsertedByMoveBack.Add(newRow);
                                                newRow.MetaData.SetCustomMetaData("IsInsertedByCollisionPrevention", new CustomMetaDataItem() { Value = true });

                                                var ypiKey = row.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).Key;
                                                NeedleDataKind[] dontCopyNeedleDataKinds = new NeedleDataKind[] { /* NeedleDataKind.Typing, NeedleDataKind.ControlKnit: other version */ };
                                                
                                                // When the row has a non-empty Ypi key, Ypi is
                                                // copied along with the standard insert-row control
                                                // data; otherwise only the standard set is copied.
                                                if (ypiKey.HasValue && ypiKey.Value.Key != Key16.Empty.Key)
                                                {
                                                    //Get cycles that are changed
                                                    var cyclesToCopy = ProcessUnitBase.GetControlDataCopyKinds(CopyControlDataKindGroup.InsertRow, false).Append(ControlDataKind.Ypi).ToArray();

                                                    newRow.CopyRowData(row, cyclesToCopy, dontCopyNeedleDataKinds, true);
                                                }
                                                else
                                                {
                                                    newRow.CopyRowData(row, ProcessUnitBase.GetControlDataCopyKinds(CopyControlDataKindGroup.InsertRow, false), dontCopyNeedleDataKinds, true);
                                                }

                                                if (!(operationMode == MoveBackYcMode.onlyYcOnKnitBorder) && isAutarkic)
                                                {
                                                    bool setNonModified = false;
                                                    var currentCf = carriageDirection;
                                                    if (currentCf == CarriageDirection.LeftToRight || false /* currentCf == (CarriageDirection.LeftToRight | CarriageDirection.AutarkicMovement): other version */)
                                                    {
                                                        // collission positon should be inside
                                                        if (converter.Nic32PositionToNeedle(collissionNic32, RoundingType.RoundUp) < right)
                                                        {
                                                            //set space instruction
                                                            setNonModified = true;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // collission positon should be inside
                                                        if (converter.Nic32PositionToNeedle(collissionNic32, RoundingType.RoundDown) > left)
                                                        {
                                                            setNonModified = true;
                                                        }
                                                    }
                                                    if (setNonModified)
                                                    {
                                                        //In this case we don't need to calculate the new needle position, because it's only a space instruction and 
                                                        //needed for position and wear calculation.
                                                        // other version: no Modify knitting system here, the row keeps its knitting system
                                                        // var knittingSystem = (IControlDataKnittingSystemRw)newRow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).GetWriteable();
                                                        // knittingSystem.SetKnittingSystemInstruction(KnittingSystem.Modify);
                                                        // newRow.Set(ControlDataKind.KnittingSystem, knittingSystem);
                                                    }
                                                }

                                                // Carriage speed is cleared, and the source row and
                                                // needle data are cloned from the original row.
                                                newRow.Set(ControlDataKind.CarriageSpeed, null);
                                                newRow.Set(NeedleDataKind.SourceRow, row.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone());
                                                newRow.Set(NeedleDataKind.SourceNeedle, row.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone());
                                                var prevRow = StateData.GetRowByIndex(newRow.RowIndex - 1);

                                                var yarnCarrierTechnics = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                                                var prevYarnCarrierTechnics = prevRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                                                var newYarnCarrierTechnics = newRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();

                                                // Only cycle keys present in both the previous row
                                                // and the current row are kept; with none in common
                                                // the Cycles entry is removed. Example: previous {A,
                                                // B}, current {B, C} gives {B}.
                                                foreach (Key16 existingKey in prevYarnCarrierTechnics.Keys.Intersect(yarnCarrierTechnics.Keys))
                                                {
                                                    newYarnCarrierTechnics.Add(existingKey);
                                                }
                                                if (newYarnCarrierTechnics.Keys.Length == 0)
                                                {
                                                    newRow.Set(ControlDataKind.Cycles, null);
                                                }
                                                else
                                                {
                                                    newRow.Set(ControlDataKind.Cycles, newYarnCarrierTechnics);
                                                }

                                                // The new row starts with an empty carrier list and
                                                // the move-back carriage direction, and its
                                                // outside-form information comes from the original
                                                // row.
                                                ycRow = newRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                                                var carriageDirectionRow = (IControlDataCarriageDirectionRw)newRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
                                                carriageDirectionRow.SetCarriageDirectionInstruction(carriageDirection);
                                                newRow.Set(ControlDataKind.CarriageDirection, carriageDirectionRow);

                                                shared.CopyOutsideFormInformation(row, newRow, false, -1);

                                                ycRow.Clear();
                                                // Later carriers in this row compare their design
                                                // color against this one to decide on a further row.
                                                currentUsedDesignColor = newYc.UsedDesignColorKey;
                                            }

                                            // Entries stay sorted by ColorPosLeftNeedle: the new
                                            // one goes before the first entry starting further
                                            // right, else at the end. Example: entries at 10 and
                                            // 50 and a new one at 30 give 10, 30, 50.
                                            if (ycRow.Any(item => item.ColorPosLeftNeedle > newYc.ColorPosLeftNeedle))
                                            {
                                                ycRow.Insert(ycRow.IndexOf(ycRow.FirstOrDefault(item => item.ColorPosLeftNeedle > newYc.ColorPosLeftNeedle)), newYc);
                                            }
                                            else
                                            {
                                                ycRow.Add(newYc);
                                            }


                                            // newRow is set once any row was inserted for this
                                            // row, so the KE is also stamped when the carrier
                                            // joined an existing inserted row.
                                            if (newRow != null)
                                            {
                                                // The KE module is stamped into the new row at
                                                // needle yscNeedlePos with width movedYcCount,
                                                // writing front and rear needle actions with the
                                                // entry's design and definition colors.
                                                var posYscInKe = new Position<int>(0, 1);
                                                var posYscInSt = new Position<int>(yscNeedlePos, newRow.RowIndex);
                                                keInsert.Color = tableColor[newYc.UsedDesignColorKey].Key;
                                                keInsert.YCColor = newYc.UsedYcDefinitionColorKey;
                                                keInsert.IsRelativeRacking = true;
                                                keInsert.IsTechnicMode = true;
                                                keInsert.InsertTo(keData.StateData, StateData, posYscInKe, posYscInSt, 1, movedYcCount, NeedleDataKind.NeedleActionFront | NeedleDataKind.NeedleActionRear /* NeedleDataKind.AllRearrangeImportKinds: other version; the needle actions ProcessUnitBorderTracking's carrier row insert copies (its hook kind is none here) */, false, false, EdgingType.Exact, false);

                                                //Enter the missing values into the needles
                                                var needleFront = newRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                                                var needleRear = newRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                                                sbyte rearRackingOffset = newRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.GetValueOrDefault();

                                                if (state.current.LeftToRight)
                                                {
                                                    if (yscNeedlePos - 1 > 0 && false /* needleFront[yscNeedlePos - 1] == NeedleActionId.HiddenKnitting: other version */)
                                                    {
                                                        {
                                                            for (int i = yscNeedlePos + movedYcCount; i < state.current.MoveFrom; i++)
                                                            {
                                                                int iRear = i - rearRackingOffset;
                                                                if (false /* needleFront[i] == NeedleActionId.HiddenKnitting: other version */)
                                                                {
                                                                    needleFront[i] = NeedleActionId.Not;
                                                                }
                                                                
                                                                if (iRear >= 0 && iRear < StateData.NrOfNeedles && false /* needleRear[iRear] == NeedleActionId.HiddenKnitting: other version */)
                                                                {
                                                                    needleRear[iRear] = NeedleActionId.Not;
                                                                }

                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (yscNeedlePos + movedYcCount < StateData.NrOfNeedles && false /* needleFront[yscNeedlePos + movedYcCount] == NeedleActionId.HiddenKnitting: other version */)
                                                    {
                                                        {
                                                            for (int i = yscNeedlePos - 1; i > state.current.MoveFrom; i--)
                                                            {
                                                                int iRear = i - rearRackingOffset;
                                                                if (false /* needleFront[i] == NeedleActionId.HiddenKnitting: other version */)
                                                                {
                                                                    needleFront[i] = NeedleActionId.Not;
                                                                }

                                                                if (iRear >= 0 && iRear < StateData.NrOfNeedles && false /* needleRear[iRear] == NeedleActionId.HiddenKnitting: other version */)
                                                                {
                                                                    needleRear[iRear] = NeedleActionId.Not;
                                                                }

                                                            }
                                                        }
                                                    }
                                                }

                                                // The edited needle actions and the carrier list are
                                                // stored back into the new row.
                                                newRow.Set(NeedleDataKind.NeedleActionFront, needleFront);
                                                newRow.Set(NeedleDataKind.NeedleActionRear, needleRear);

                                                newRow.Set(ControlDataKind.Ycs, ycRow);

                                                if (cycleChange != 0)
                                                {
                                                    //We don't need to control the return value in this case, because we do the recalculation
                                                    //in the base-method "MoveBackYarnCarriers".
                                                    //If not restorable -> set to row of insert operation with yc move. Then the start row will be 0
                                                    if (!overrunCalculator.RestoreState(newRow.RowIndex - 1))
                                                    {
                                                        overrunCalculator.Start(0, newRow.RowIndex - 1);
                                                    }
                                                }
                                                // Runs the calculator over the new row, so later
                                                // checks start from the positions after this
                                                // move-back.
                                                overrunCalculator.Start(newRow.RowIndex, nextRowIndex);
                                            }
                                        }
                                    }
                                }
                            }
                        }//end if

                    }//end if
                }//end foreach

                // After an insert, the new row's not-moved map is rebuilt, and the index skips
                // both the new row and the original row, which moved one index down.
                if (rowInserted)
                {
                    UpdateNotMovedYarnCarriers(newRow.RowIndex);
                    nextRowIndex++;
                }
                nextRowIndex++;
                // The walk also ends after the last row, even if the RowId of toRowIndex was never
                // met.
                if (nextRowIndex >= StateData.NrOfRows)
                {
                    break;
                }
            }//end while

            // Success leaves no carrier to report.
            ycCausedSplit = Key16.Empty;

            return true;
        }

        /// <summary>
        /// Rebuilds the not-moved map of the row at destRowIndex from a source row: the row before
        /// it, or for row 0 the first later row holding carrier data. Carriers used in the source
        /// point to its RowId, its not-moved entries carry over, and carriers used in the
        /// destination are dropped. Later rows' existing entries for carriers used in the
        /// destination are then redirected to it, until each carrier is used again.
        /// </summary>
        public void UpdateNotMovedYarnCarriers(int destRowIndex, bool enableException = true)
        {
            var rowFound = StateData.GetRowByIndex(destRowIndex);
            IRowData foundRow = null;

            //get yarn carriers that have to be recovered
            var ycNotMoveValue = rowFound.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
            var alreadyCheckedYcs = new Dictionary<Key16, uint>();

            //Yarn carriers that have to be updated
            var ycsToBeUpdated = new HashSet<Key16>();

            // Becomes true once the source row yields any carrier or not-moved entry.
            bool allColorsWorked = false;
            {
                //recovery the y cs from the last step
                IControlDataYcs lastYc = null;
                if (destRowIndex > 0)
                {
                    foundRow = StateData.GetRowByIndex(destRowIndex - 1);
                    lastYc = foundRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                }
                else
                {
                    //special case destRowIndex = 0
                    for (int i = 1; i < StateData.NrOfRows; i++)
                    {
                        foundRow = StateData.GetRowByIndex(i);
                        lastYc = foundRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);

                        if (lastYc.Any() || lastYc.NotMovedYCs.Any())
                        {
                            break;
                        }
                    }
                }

                if (lastYc != null)
                {
                    foreach (var yc in lastYc)
                    {
                        // Carriers used in the source point to the source's RowId, while its
                        // not-moved entries are copied with their stored RowIds.
                        alreadyCheckedYcs[yc.YcColorKey] = foundRow.RowId;
                        allColorsWorked = true;
                    }

                    foreach (var pair in lastYc.NotMovedYCs)
                    {
                        alreadyCheckedYcs[pair.Key] = pair.Value;
                        allColorsWorked = true;
                    }
                }
            }

            // With enableException false, a source without data is accepted and the destination
            // map ends up empty.
            if (enableException && !allColorsWorked)
            {
                throw new Exception($"No yarn carriers found in technical row {foundRow?.RowNumber}! Please call CalculateYcNotMoved() at least one time!");
            }

            // Carriers used in the destination need no entry there; they are the ones whose later
            // references may now have to point to this row.
            foreach (var currentYc in ycNotMoveValue)
            {
                //update or store the yarn carrier
                alreadyCheckedYcs.Remove(currentYc.YcColorKey);
                ycsToBeUpdated.Add(currentYc.YcColorKey);
            }

            // The old map is replaced, not merged.
            ycNotMoveValue.ClearNotMovedYCs();
            foreach (var currentYc in alreadyCheckedYcs.Keys)
            {
                ycNotMoveValue.SetNotMovedYC(currentYc, alreadyCheckedYcs[currentYc]);
            }

            //save data back to current row
            rowFound.Set(ControlDataKind.Ycs, ycNotMoveValue);

            if (ycsToBeUpdated.Any())
            {
                //update all rows that have the color already set
                for (int i = destRowIndex + 1; i < StateData.NrOfRows; i++)
                {
                    var checkRow = StateData.GetRowByIndex(i);
                    var checkYc = checkRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();

                    // Carriers used in this later row are removed first, so their entries in this
                    // and following rows are left alone.
                    foreach (var yc in checkYc)
                    {
                        ycsToBeUpdated.Remove(yc.YcColorKey);
                    }

                    //any yarn carriers to be updated anymore?
                    if (ycsToBeUpdated.Count == 0)
                    {
                        break;
                    }

                    //update not moved yarn carriers
                    alreadyCheckedYcs.Clear();
                    foreach (var usedYC in checkYc.NotMovedYCs)
                    {
                        if (ycsToBeUpdated.Contains(usedYC.Key))
                        {
                            // Entries for carriers still in the set are redirected to the
                            // destination row; other entries keep their RowId. Example:
                            // destination RowId 120, a later row mapping A to 95 and B to 80, with
                            // only A in the set, ends with A 120 and B 80.
                            alreadyCheckedYcs[usedYC.Key] = rowFound.RowId;
                        }
                        else
                        {
                            alreadyCheckedYcs[usedYC.Key] = usedYC.Value;
                        }
                    }

                    checkYc.ClearNotMovedYCs();
                    foreach (var pair in alreadyCheckedYcs.Keys)
                    {
                        checkYc.SetNotMovedYC(pair, alreadyCheckedYcs[pair]);
                    }

                    checkRow.Set(ControlDataKind.Ycs, checkYc);
                }
            }
        }

        /// <summary>
        /// Does a mini algorithm that checks if the currently used plating color can be used instead of the previous one.
        /// Example: previous plating (1, 2, 3), next plating (3)
        /// In this case, we have back the empty space spaces at the position of 1 and 2. We can use instead the current 
        /// defined plating (3).
        /// </summary>
        /// <param name="current">current state.</param>
        /// <param name="prev">previous state, valid for the last position.</param>
        /// <returns>Is it possible that the used plating after the movement can be remained the same.</returns>
        private bool CanUseCurrentPlatingColor(YarnCarrierState current, YarnCarrierState prev)
        {
            var platingTable = ((ITechnicStateData)StateData).SinglePattern.Order.TablePlatingYarnCarrier;

            //Needed in the state: YcPlatingColor, StartThreadMask, EndThreadMask
            HashSet<Key16> currentNonZeroYcs = new HashSet<Key16>();
            HashSet<Key16> prevNonZeroYcs = new HashSet<Key16>();

            // Both plating keys are looked up in the plating table, so both must have entries
            // there.
            var currentPlatingColorItem = platingTable[current.YcPlatingColor];
            var previousPlatingColorItem = platingTable[prev.YcPlatingColor];

            //Calculate all current defined color key to be not used any more
            foreach (var key in currentPlatingColorItem.NonZeroYcColorKeys)
            {
                //find all entries that are non zero and store it
                if (key.Key != Key16.Empty.Key)
                {
                    currentNonZeroYcs.Add(key);
                }
            }

            foreach (var key in previousPlatingColorItem.NonZeroYcColorKeys)
            {
                //find all entries that are non zero and store it
                if (key.Key != Key16.Empty.Key)
                {
                    prevNonZeroYcs.Add(key);
                }
            }

            // True when every non-empty carrier key of the current plating also appears in the
            // previous one; e.g. previous {1, 2, 3} and current {3, 4} give false. An empty
            // current set gives true.
            return currentNonZeroYcs.Intersect(prevNonZeroYcs).Count() == currentNonZeroYcs.Count;
        }

        /// <summary>
        /// For each given row with a carrier entry that has a plating key, replaces plating with
        /// plain colors in the needle color data and the carrier entries. A single carrier takes
        /// the design color of its slot in its plating entry. With several carriers, every carrier
        /// and its needles take the first plating entry's design key, with its plating key as
        /// definition color. Rows without plating stay unchanged.
        /// </summary>
        public void CheckPlatingColors(IEnumerable<IRowData> rowsToCheck)
        {
            var platingTable = ((ITechnicStateData)StateData).SinglePattern.Order.TablePlatingYarnCarrier;

            foreach (var technicRow in rowsToCheck)
            {
                var yc = technicRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();

                //Find platings to be changed
                var ycMetaData = yc.FirstOrDefault(yc => !(yc.UsedYcPlatingColorKey.Key == Key16.Empty.Key));

                if (ycMetaData != null)
                {
                    var colorFront = technicRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                    var colorRear = technicRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                    // A missing rear racking value leaves the offset at 0, so rear needles line up
                    // with front ones.
                    sbyte rearRackingOffset = 0;
                    var t = technicRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value;
                    if (t != null)
                        rearRackingOffset = (sbyte)t;
                    var yarnCarrierFront = technicRow.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
                    var yarnCarrierRear = technicRow.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();

                    // Edits go through the opened direct data, which is closed with
                    // CloseDirectData(true) before each needle data kind is stored back with Set.
                    var dataColorFront = colorFront.OpenDirectData();
                    var dataColorRear = colorRear.OpenDirectData();

                    var dataYarnCarrierFront = yarnCarrierFront.OpenDirectData();
                    var dataYarnCarrierRear = yarnCarrierRear.OpenDirectData();


                    if (yc.Count == 1)
                    {
                        //lonely yc in used -> we can write to needle or session anything

                        //find design color
                        var platingLine = platingTable[ycMetaData.UsedYcPlatingColorKey];
                        // The carrier's slot in its plating entry picks the design color written
                        // to its needles. Example: slot 1 of entry P gives P's slot-1 color on
                        // ColorPosLeftNeedle..ColorPosRightNeedle.
                        var ycIndex = platingLine.YcColorKeys.ToList().IndexOf(ycMetaData.YcColorKey);
                        var designColorEntry = platingLine.GetColorAndYpiKey(ycIndex).Item1;

                        for (int usedNeedle = ycMetaData.ColorPosLeftNeedle; usedNeedle <= ycMetaData.ColorPosRightNeedle; usedNeedle++)
                        {
                            dataColorFront[usedNeedle] = designColorEntry;
                            dataYarnCarrierFront[usedNeedle] = ycMetaData.YcColorKey;

                            // Rear needles use the index minus the rear racking offset; e.g.
                            // needle 12 with offset -1 writes rear needle 13, and indices outside
                            // the bed are skipped.
                            int iRear = usedNeedle - rearRackingOffset;
                            if (iRear >= 0 && iRear < StateData.NrOfNeedles)
                            {
                                dataColorRear[iRear] = designColorEntry;
                                dataYarnCarrierRear[iRear] = ycMetaData.YcColorKey;
                            }
                        }

                        colorFront.CloseDirectData(true);
                        technicRow.Set(NeedleDataKind.ColorIndexFront, colorFront);

                        colorRear.CloseDirectData(true);
                        technicRow.Set(NeedleDataKind.ColorIndexRear, colorRear);

                        yarnCarrierFront.CloseDirectData(true);
                        technicRow.Set(NeedleDataKind.YcDefinitionColorKeyFront, yarnCarrierFront);

                        yarnCarrierRear.CloseDirectData(true);
                        technicRow.Set(NeedleDataKind.YcDefinitionColorKeyRear, yarnCarrierRear);

                        // The entry no longer refers to plating and names its own carrier as
                        // definition color.
                        ycMetaData.UsedYcPlatingColorKey = Key16.Empty;
                        ycMetaData.UsedYcDefinitionColorKey = ycMetaData.YcColorKey;
                        ycMetaData.UsedDesignColorKey = designColorEntry;

                        technicRow.Set(ControlDataKind.Ycs, yc);
                    }
                    else if (yc.Count > 1)
                    {
                        //if more than on yc is on position, we cant use multiple platings

                        foreach (IControlDataYcRw yarnCarrierItem in yc)
                        {
                            // Each carrier's needle range gets the first plating entry's design
                            // key and plating key, front and racked rear.
                            for (int usedNeedle = yarnCarrierItem.ColorPosLeftNeedle; usedNeedle <= yarnCarrierItem.ColorPosRightNeedle; usedNeedle++)
                            {
                                //set new design color
                                dataColorFront[usedNeedle] = ycMetaData.UsedDesignColorKey;
                                //set new yc definiton color
                                dataYarnCarrierFront[usedNeedle] = ycMetaData.UsedYcPlatingColorKey;

                                //gegenseite
                                int iRear = usedNeedle - rearRackingOffset;
                                if (iRear >= 0 && iRear < StateData.NrOfNeedles)
                                {
                                    //set new design color
                                    dataColorRear[iRear] = ycMetaData.UsedDesignColorKey;
                                    //set new yc definiton color
                                    dataYarnCarrierRear[iRear] = ycMetaData.UsedYcPlatingColorKey;
                                }
                            }
                            // Every carrier entry takes the same colors as its needles, so the
                            // row's carrier list matches its needle data.
                            yarnCarrierItem.UsedYcPlatingColorKey = ycMetaData.UsedYcPlatingColorKey;
                            yarnCarrierItem.UsedDesignColorKey = ycMetaData.UsedDesignColorKey;
                            yarnCarrierItem.UsedYcDefinitionColorKey = ycMetaData.UsedYcPlatingColorKey;
                        }

                        colorFront.CloseDirectData(true);
                        technicRow.Set(NeedleDataKind.ColorIndexFront, colorFront);

                        colorRear.CloseDirectData(true);
                        technicRow.Set(NeedleDataKind.ColorIndexRear, colorRear);

                        yarnCarrierFront.CloseDirectData(true);
                        technicRow.Set(NeedleDataKind.YcDefinitionColorKeyFront, yarnCarrierFront);

                        yarnCarrierRear.CloseDirectData(true);
                        technicRow.Set(NeedleDataKind.YcDefinitionColorKeyRear, yarnCarrierRear);

                        //Change carrier
                        technicRow.Set(ControlDataKind.Ycs, yc);
                    }
                }
            }
        }

        /// <summary>
        /// For each given row, extends each autarkic carrier not flagged IsNoAutarcicMovement
        /// beyond its color range by its pending offset. It stamps the KE module over the added
        /// needles and clears the offset. A whole row is skipped if any such carrier is at a fabric
        /// border (distance 0), is swinging, or would extend from inside a shape past its edge. The
        /// calculator is used only for its converter.
        /// </summary>
        public void InsertAutarkicMovements(IEnumerable<IRowData> rowsInserted, IProcessUnitOverrunCalculator overrunCalculator)
        {
            IModuleData keData = null;
            ITableRefColor tableColor = StateData.PatternProject.TableColor;
            Position<int> posColorKeInKe = new Position<int>(0, 1);
            shared.State = StateData;
            var converter = overrunCalculator.Converter;

            ITableRefYc tableYc;
            switch (StateData.StateKind)
            {
                case StateKind.Design:
                    tableYc = ((IDesignStateData)StateData).SinglePattern.Order.TableYc;
                    break;
                case StateKind.Expanded:
                    tableYc = ((IExpandedStateData)StateData).SinglePattern.Order.TableYc;
                    break;
                case StateKind.Technic:
                    tableYc = ((ITechnicStateData)StateData).SinglePattern.Order.TableYc;
                    break;
                default:
                    throw new NotImplementedException();
            }

            foreach (var currentRow in rowsInserted)
            {

                // Per-carrier metadata for the row; every autarkic carrier processed must have an
                // entry here.
                var ycMetaData = (Dictionary<Key16, YarnCarrierMetaData>)currentRow.MetaData.GetCustomMetaData("YcMetaDataDict").Value;

                var carrierDirection = currentRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
                var knittingSystem = currentRow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).GetWriteable();
                var ycData = currentRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                // Kick data is optional; when present, its float bounds follow the extended range.
                var ycKickDataDict = (Dictionary<Key16, YcKickData>)currentRow.MetaData.GetCustomMetaData("YcKickDataDict")?.Value;
                // Inside shape spans, used to refuse extensions that would leave a shape.
                var insideShapes = currentRow.GetInsideShapeSpans().ToArray();

                bool nextRow = false;
                // The first pass only decides whether the row may change; nothing is written until
                // every autarkic carrier has passed.
                foreach (var currentYcState in ycData)
                {
                    var colorKey = currentYcState.YcColorKey;
                    if (tableYc[colorKey].YarnCarrierType == YcType.Autarkic && !currentYcState.IsNoAutarcicMovement)
                    {
                        var yc = ycMetaData[colorKey];
                        if (yc.distanceToRightFabricBorderNic32 == 0 || yc.distanceToLeftFabricBorderNic32 == 0 || currentYcState.IsSwing)
                        {
                            nextRow = true;
                            break;
                        }

                        int needlePosMoveFrom;
                        int needlePosMoveTo;
                        // Moving right, the extension runs from the range's left needle to the
                        // carrier position rounded up. It is refused if it starts inside a shape
                        // and ends past it, e.g. shape 10..29, from 15, to 32.
                        if (yc.currentDirection == CarriageDirection.LeftToRight)
                        {
                            needlePosMoveFrom = currentYcState.ColorPosLeftNeedle;
                            needlePosMoveTo = converter.Nic32PositionToNeedle(currentYcState.AbsoluteYcPosNic32, RoundingType.RoundUp);

                            foreach (var shape in insideShapes)
                            {
                                int end = shape.Start + shape.Count - 1;
                                if (needlePosMoveFrom >= shape.Start && needlePosMoveFrom <= end && needlePosMoveTo > end)
                                {
                                    nextRow = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Moving left, the extension runs from the carrier position rounded
                            // down to the range's right needle. It is refused if it ends inside a
                            // shape and starts before it, e.g. shape 10..29, to 20, from 7.
                            needlePosMoveFrom = converter.Nic32PositionToNeedle(currentYcState.AbsoluteYcPosNic32, RoundingType.RoundDown);
                            needlePosMoveTo = currentYcState.ColorPosRightNeedle;
                            foreach (var shape in insideShapes)
                            {
                                int end = shape.Start + shape.Count - 1;
                                if (needlePosMoveTo >= shape.Start && needlePosMoveTo <= end && needlePosMoveFrom < shape.Start)
                                {
                                    nextRow = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                // Second pass: only reached when no autarkic carrier blocked the row.
                if (!nextRow)
                {
                    foreach (var currentYcState in ycData)
                    {
                        var colorKey = currentYcState.YcColorKey;
                        if (tableYc[colorKey].YarnCarrierType == YcType.Autarkic && !currentYcState.IsNoAutarcicMovement)//autarkic sets yarn features to space instruction
                        {
                            var yc = ycMetaData[colorKey];
                            if (yc.currentDirection == CarriageDirection.LeftToRight)
                            {
                                // The row's carriage direction follows the carrier; with several
                                // autarkic carriers the last one processed decides.
                                carrierDirection.SetCarriageDirectionInstruction(CarriageDirection.LeftToRight /* | CarriageDirection.AutarkicMovement: other version, no autarkic movement flag here */);

                                if (keData == null)
                                {
                                    keData = shared.LoadAndLocalizeKe(Guid.Parse("29879013-34a6-4df5-9cc9-e5ca055e9e54"));
                                }

                                var posYscInSt = new Position<int>(currentYcState.ColorPosRightNeedle + 1, currentRow.RowIndex);
                                // The right offset divided by 5 is converted to a needle count
                                // rounded up, and the KE is stamped just right of the range.
                                // Example: a count of 3 with the range ending at 40 writes needles
                                // 41..43, and the range then ends at 43.
                                int range = converter.Nic32RangeToNeedle(currentYcState.OffsetPosRightDeziNic / 5d, RoundingType.RoundUp);
                                keInsert.Color = tableColor[currentYcState.UsedDesignColorKey].Key;
                                keInsert.YCColor = currentYcState.UsedYcDefinitionColorKey;
                                keInsert.IsRelativeRacking = true;
                                keInsert.IsTechnicMode = true;
                                keInsert.InsertTo(keData.StateData, StateData, posColorKeInKe, posYscInSt, 1, range, NeedleDataKind.NeedleActionFront | NeedleDataKind.NeedleActionRear /* NeedleDataKind.AllRearrangeImportKinds: other version; the needle actions ProcessUnitBorderTracking's carrier row insert copies (its hook kind is none here) */, false, false, EdgingType.Exact, false);

                                currentYcState.ColorPosRightNeedle += (ushort)range;
                                // The consumed offset and its maximum are cleared once the range
                                // covers them.
                                currentYcState.OffsetPosRightDeziNic = 0;
                                currentYcState.MaxOffsetPosRightDeziNic = 0;
                                // knittingSystem.SetKnittingSystemInstruction(KnittingSystem.Modify); (other version: no Modify knitting system here)
                                YcKickData kickData;
                                if (ycKickDataDict is not null && ycKickDataDict.TryGetValue(colorKey, out kickData))
                                {
                                    // The kick float end follows the new right end of the range.
                                    kickData.floatTo = currentYcState.ColorPosRightNeedle;
                                }

                            }
                            else
                            {
                                carrierDirection.SetCarriageDirectionInstruction(CarriageDirection.RightToLeft /* | CarriageDirection.AutarkicMovement: other version, no autarkic movement flag here */);

                                if (keData == null)
                                {
                                    keData = shared.LoadAndLocalizeKe(Guid.Parse("29879013-34a6-4df5-9cc9-e5ca055e9e54"));
                                }

                                // Mirror for leftward carriers. Example: a count of 3 with the
                                // range starting at 20 writes needles 17..19, and the range then
                                // starts at 17.
                                int range = converter.Nic32RangeToNeedle(currentYcState.OffsetPosLeftDeziNic / 5d, RoundingType.RoundUp);
                                var posYscInSt = new Position<int>(currentYcState.ColorPosLeftNeedle - range, currentRow.RowIndex);
                                keInsert.Color = tableColor[currentYcState.UsedDesignColorKey].Key;
                                keInsert.YCColor = currentYcState.UsedYcDefinitionColorKey;
                                keInsert.IsRelativeRacking = true;
                                keInsert.IsTechnicMode = true;
                                keInsert.InsertTo(keData.StateData, StateData, posColorKeInKe, posYscInSt, 1, range, NeedleDataKind.NeedleActionFront | NeedleDataKind.NeedleActionRear /* NeedleDataKind.AllRearrangeImportKinds: other version; the needle actions ProcessUnitBorderTracking's carrier row insert copies (its hook kind is none here) */, false, false, EdgingType.Exact, false);

                                currentYcState.ColorPosLeftNeedle -= (ushort)range;
                                currentYcState.OffsetPosLeftDeziNic = 0;
                                currentYcState.MaxOffsetPosLeftDeziNic = 0;
                                // knittingSystem.SetKnittingSystemInstruction(KnittingSystem.Modify); (other version: no Modify knitting system here)
                                YcKickData kickData;
                                if (ycKickDataDict is not null && ycKickDataDict.TryGetValue(colorKey, out kickData))
                                {
                                    // The kick float start follows the new left end of the range.
                                    kickData.floatFrom = currentYcState.ColorPosLeftNeedle;
                                }
                            }

                            // Direction, knitting system and carrier list are stored back after
                            // each extended carrier, so the row holds all extensions once the loop
                            // ends.
                            currentRow.Set(ControlDataKind.CarriageDirection, carrierDirection);
                            currentRow.Set(ControlDataKind.KnittingSystem, knittingSystem);
                            currentRow.Set(ControlDataKind.Ycs, ycData);
                        }
                    }
                }
            }
        }
#endregion // Internal methods
    }
}
