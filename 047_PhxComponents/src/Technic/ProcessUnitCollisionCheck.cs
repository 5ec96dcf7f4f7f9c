/*
 * Walks every row in order and feeds each one on its own to an overrun calculator, then, for rows
 * with a left or right carriage direction, asks the calculator whether any yarn carrier collides.
 * The first collision where a carrier passes another and which is not an ADF move-back collision
 * produces one collision message, and processing ends there. The shared helpers and the calculator
 * are bound to the same state before the loop. The carrier state dictionary is fetched once and
 * read for carrier lookups and for the blocking carrier's position.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Checks whether yarn carriers collide with each other.
    /// </summary>
    public class ProcessUnitCollisionCheck : ProcessUnitTechnicBase, IProcessUnitCollisionCheck
    {
        private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

        /// <summary>
        /// Returns the unit abbreviation.
        /// </summary>
        /// <returns>The unit abbreviation.</returns>
        public override string UnitAbbreviation => EvidenceMessageKind.COC.ToString();


        /// <summary>Starts processing of the pattern data.</summary>
        public override void Start()
        {
            // The full run covers the first through the last row index; a state with no rows gives
            // a range of 0 to -1.
            Start(0, State.NrOfRows - 1);
        }

        /// <summary>Starts in the specified row range.</summary>
        /// <param name="fromRowIndex">The row to start with.</param>
        /// <param name="toRowIndex">The row to end with.</param>
        public void Start(int fromRowIndex, int toRowIndex)
        {
            IProcessUnitSharedMethods sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
            IYarnCarrierCommonFunctions yarnCarrierFunctions = DependencyInjectionFactory.GetInstance<IYarnCarrierCommonFunctions>();
            IProcessUnitOverrunCalculator carrierCalculator = DependencyInjectionFactory.GetInstance<IProcessUnitOverrunCalculator>();
            // The helpers must point at this unit's state before the calculator is initialized,
            // because they all read the same rows.
            sharedMethods.State = State;
            yarnCarrierFunctions.StateData = State;
            carrierCalculator.Init(State);
            carrierCalculator.Initialize();
            Dictionary<Key16, YcStateContainer> overallYcState = carrierCalculator.GetCurrentYcState();
            
            for (int rowIndex = 0; rowIndex < State.NrOfRows; rowIndex++)
            {
                IRowData rowData = State.GetRowByIndex(rowIndex);
                IControlDataYcsRw ycRW = rowData.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                IControlDataCarriageDirection carDirectionData = rowData.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                // The calculator is advanced with a one-row range before the direction check, so
                // it reaches each row in sequence.
                carrierCalculator.Start(rowIndex, rowIndex);
                IEnumerable<IControlDataYcRw> cds;
                switch (carDirectionData.CarriageDirectionInstruction)
                {
                    // Carriers are checked in the order they are passed in the carriage direction;
                    // rows with any other direction are skipped but the calculator has still
                    // advanced.
                    // case CarriageDirection.IN: (other version)
                    case CarriageDirection.RightToLeft:
                        cds = ycRW;
                        break;
                    // case CarriageDirection.OUT: (other version)
                    case CarriageDirection.LeftToRight:
                        cds = ycRW.Reverse();
                        break;
                    default: continue;
                }

                foreach (var dataYcRw in cds)
                {
                    Key16 yc = dataYcRw.YcColorKey;
                    // The dictionary indexer throws when the carrier has no entry, so every
                    // carrier named in a row must already be known to the calculator.
                    _ = overallYcState[yc];
                    YarnCarrierCollisionInfo collisionInfo;
                    if (carrierCalculator.CheckYcCollision(yc, out collisionInfo))
                    {
                        // Only a passing collision yields a message; a collision flagged as an ADF
                        // move-back is ignored here and the scan goes on.
                        if (collisionInfo.passing && !collisionInfo.adfMoveBackCollision)
                        {
                            ITableRefYc tableYc = Order.TableYc;
                            ITableItemRefYc ycMovedTableEntry = tableYc[collisionInfo.movedYc];
                            ITableItemRefYc ycBlockingTableEntry = tableYc[collisionInfo.blockingYc];
                            YcStateContainer blockingYcState = overallYcState[collisionInfo.blockingYc];
                            // The blocking carrier's Nic32 position is turned into a needle with
                            // commercial rounding, and that needle and the row locate the message.
                            int needle = carrierCalculator.Converter.Nic32PositionToNeedle(blockingYcState.current.AbsolutePosNic32, RoundingType.RoundCommercial);
                            Position<uint> positionId = State.GetPositionIdsAtIndex(needle, rowData.RowIndex);
                            string res = searchSyntaxGenerator.SearchRowByIndex(rowData.RowIndex);
                            // Each carrier is named by its track followed by its base position.
                            var message = new COC_CollisionMessage(ycMovedTableEntry.Track.ToString()+ycMovedTableEntry.BasePosition, ycBlockingTableEntry.Track.ToString()+ycBlockingTableEntry.BasePosition, State, res, positionId);
                            AddMessage(message);
                            // Returning here means at most one collision message is added per run,
                            // even if later rows collide too.
                            return;
                        }
                    }
                }
            }
        }
    }
}
