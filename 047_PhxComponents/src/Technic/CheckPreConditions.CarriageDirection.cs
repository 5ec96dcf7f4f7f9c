/*
 * Validates the rows of a technic state in two ways: it checks the carriage direction and knitting
 * system settings, and it checks the carriage direction at each yarn carrier's first use. Findings
 * are gathered as evidence messages in a list the caller supplies. Each check comes as a pair of
 * overloads. The overload with a list records every finding and returns whether any was found. The
 * overload without one passes a null list, so the check stops and returns true at the first
 * finding. Both checks first normalize the requested row range, then walk the state's rows in
 * order and build messages with the class's search syntax generator so each finding can be
 * located.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;

namespace Phx.Components.Technic;

public partial class CheckPreConditions : ICheckPreConditions
{
    #region Check for CarriageDirection and KnittingSystem error

    /// <summary>
    /// <para>Checks if the order of the <see cref="IControlDataKnittingSystem"/> and the <see
    /// cref="IControlDataCarriageDirection"/> is correct.</para>
    /// <para>If errors are found the <paramref name="errorList"/> parameter will be added the
    /// corresponding error messages</para>
    /// </summary>
    /// <param name="state">the state to check</param>
    /// <param name="errorList">a list which could already be filled with other
    /// <see cref="EvidenceMessage"/>s. If there are any further error messages, they will
    /// also be added to this list</param>
    /// <param name="fromRowIndex">index of the first row to check. If -1 it will be the stetes
    /// first row.</param>
    /// <param name="toRowIndex">index of the last row to check. If -1 it will be the stetes last
    /// row.</param>
    public bool CheckForCarriageDirectionAndKnittingSystemError(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
    {
        // Turns the -1 defaults into real row bounds; GetRowRange below relies on the corrected
        // values.
        CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);

        // These track the most recent row that has both a direction and a system. Rows missing
        // either are skipped, so the order comparison bridges over them to the last complete row.
        IControlDataCarriageDirection? lastCarriageDirectionControlData = null;
        IControlDataKnittingSystem? lastKnittingSystemControlData = null;

        // Findings are grouped by kind, so each kind yields at most one message listing all of its
        // rows; the sets keep a row from being listed twice.
        HashSet<IRowData> rowsWithMissingCarriageDirection = [];
        HashSet<IRowData> rowsWithMissingKnittingSystem = [];
        HashSet<IRowData> rowsWithWrongKnittingSystemOrder = [];

        bool error = false;

        foreach (var row in state.GetRowRange(fromRowIndex, toRowIndex))
        {
            var cdControlData = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
            var ksControlData = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);

            bool cdMissing = false;

            // An automatic direction counts as missing, the same as an absent instruction.
            if (cdControlData.CarriageDirectionInstruction == null || cdControlData.IsAuto)
            {
                cdMissing = true;
                error = true;

                // A null list means the caller only wants a yes or no, so the first finding ends
                // the check; as a result, the sets are only ever filled when a list was supplied.
                if (errorList == null)
                {
                    return true;
                }

                rowsWithMissingCarriageDirection.Add(row);
            }

            var ksMissing = false;

            // KnittingSystem.None is treated the same as having no instruction.
            if (ksControlData.KnittingSystemInstruction == null || ksControlData.KnittingSystemInstruction == KnittingSystem.None)
            {
                ksMissing = true;
                error = true;

                if (errorList == null)
                {
                    return true;
                }

                rowsWithMissingKnittingSystem.Add(row);
            }


            // The order comparison only runs for rows that have both settings, so a row missing
            // either setting never causes an order finding.
            if (!cdMissing && !ksMissing)
            {
                // On the first complete row both trackers start at that row, so it compares
                // against itself and cannot be reported. Example: complete row A has direction d
                // and a system that compares higher than that of the next complete row B, which
                // also has direction d, so B is reported. If B had a different direction, nothing
                // would be reported and B would simply become the new reference.
                lastCarriageDirectionControlData ??= cdControlData;
                lastKnittingSystemControlData ??= ksControlData;

                // Order only matters while the carriage keeps the same direction, and only among
                // systems up to Normal (here the numbered systems, up to S6). Within that group, a
                // system that sorts below the previous row's system is reported.
                if (lastCarriageDirectionControlData.CarriageDirectionInstruction == cdControlData.CarriageDirectionInstruction
                    && ksControlData.KnittingSystemInstruction <= KnittingSystem.S6
                    && lastKnittingSystemControlData.KnittingSystemInstruction <= KnittingSystem.S6
                    && ksControlData.KnittingSystemInstruction < lastKnittingSystemControlData.KnittingSystemInstruction)
                {
                    error = true;

                    if (errorList == null)
                    {
                        return true;
                    }

                    rowsWithWrongKnittingSystemOrder.Add(row);
                }

                // The reference moves to every complete row, including rows reported as out of
                // order, so in a run of steadily descending systems each step is reported.
                lastCarriageDirectionControlData = cdControlData;
                lastKnittingSystemControlData = ksControlData;
            }
        }

        // The row search strings and parameter tuples are filled in the same order, one entry per
        // row. No notation position is given because these findings concern whole rows.
        if (rowsWithMissingCarriageDirection.Any())
        {
            List<string> allForCondition = new List<string>();
            List<(uint? NotationPosition, uint RowId, ControlDataKind? ControlDataKind)> allParameters = new List<(uint? NotationPosition, uint RowId, ControlDataKind? ControlDataKind)>();

            foreach (var row in rowsWithMissingCarriageDirection)
            {
                allForCondition.Add(searchSyntaxGenerator.SearchRowById(row.RowId));
                allParameters.Add((NotationPosition: null, RowId: row.RowId, ControlDataKind: ControlDataKind.CarriageDirection));
            }

            errorList.Add(new PRE_CarriageDirectionIsMissingMessage(state, allForCondition, allParameters));

            error = true;
        }

        if (rowsWithMissingKnittingSystem.Any())
        {
            List<string> allForCondition = new List<string>();
            List<(uint? NotationPosition, uint RowId, ControlDataKind? ControlDataKind)> allParameters = new List<(uint? NotationPosition, uint RowId, ControlDataKind? ControlDataKind)>();

            foreach (var row in rowsWithMissingKnittingSystem)
            {
                allForCondition.Add(searchSyntaxGenerator.SearchRowById(row.RowId));
                allParameters.Add((NotationPosition: null, RowId: row.RowId, ControlDataKind: ControlDataKind.KnittingSystem));
            }

            errorList.Add(new PRE_KnittingSystemIsMissingMessage(state, allForCondition, allParameters));

            error = true;
        }

        if (rowsWithWrongKnittingSystemOrder.Any())
        {
            List<string> allForCondition = new List<string>();
            List<(uint? NotationPosition, uint RowId, ControlDataKind? ControlDataKind)> allParameters = new List<(uint? NotationPosition, uint RowId, ControlDataKind? ControlDataKind)>();

            foreach (var row in rowsWithWrongKnittingSystemOrder)
            {
                allForCondition.Add(searchSyntaxGenerator.SearchRowById(row.RowId));
                // Order findings are tagged with the knitting system kind, the same as
                // missing-system findings.
                allParameters.Add((NotationPosition: null, RowId: row.RowId, ControlDataKind: ControlDataKind.KnittingSystem));
            }

            errorList.Add(new PRE_WrongKnittingSystemOrderMessage(state, allForCondition, allParameters));

            error = true;
        }

        return error;
    }

    /// <summary>
    /// Passes a null list, so the result is true as soon as any row fails and no messages are
    /// built.
    /// </summary>
    public bool CheckForCarriageDirectionAndKnittingSystemError(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
    {
        List<EvidenceMessage>? errorList = null;

        return CheckForCarriageDirectionAndKnittingSystemError(state, ref errorList, fromRowIndex ,toRowIndex);
    }

    #endregion

    #region Check for InitialYcPosWrongForCarriageDirection error

    /// <summary>
    /// For each yarn carrier the state uses, looks at the carriage direction of the first row in
    /// the range where that carrier appears, adding one message for each carrier reported.
    /// </summary>
    public bool CheckIfInitialYcPosWrongForCarriageDirection(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
    {
        CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);

        bool error = false;

        ITableRefYc tableYc;

        // Only technic states are supported; any other kind throws before a row is read, even when
        // the range is empty.
        if (state.StateKind == StateKind.Technic)
        {
            tableYc = state.SinglePattern.Order.TableYc;
        }
        else
        {
            throw new NotSupportedException();
        }

        // This working list holds the table entries of the carriers the state uses; entries are
        // removed as each carrier is first met.
        List<ITableItemRefYc> tableYcItmsUsed = tableYc.Where(itm => state.UsedYarnCarriers.Contains(itm.Key)).ToList();

        foreach (IRowData currentRow in state.GetRowRange(fromRowIndex, toRowIndex))
        {
            foreach (IControlDataYc yarnCarrier in currentRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs))
            {
                // Carriers are matched on the inner Key of their color key. A carrier that is not
                // in the working list, either because it is unused or because it was already seen,
                // is ignored.
                ITableItemRefYc? yarnCarrierTableItem = tableYcItmsUsed.FirstOrDefault(tYc => tYc.Key.Key == yarnCarrier.YcColorKey.Key);

                if (yarnCarrierTableItem != null)
                {
                    // Removing the entry means only the carrier's first appearance in the range is
                    // examined; later rows that use it are not checked.
                    tableYcItmsUsed.Remove(yarnCarrierTableItem);

                    var row = currentRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);

                    // A row whose carriage direction is automatic produces no message, but the
                    // carrier was already removed above, so its later rows are not checked either.
                    if (row.IsAuto == false
                        && true /* yarnCarrier.Clamp != ClampInstruction.Close: other version */
                        && true /* yarnCarrier.Clamp != ClampInstruction.CloseAfterwards: other version */)
                    {
                        bool wrongDirection = false;

                        // Base positions L, LL, LLL and LLLL form one group; every other base
                        // position takes the second branch.
                        if (yarnCarrierTableItem.BasePosition == BasePosition.L || yarnCarrierTableItem.BasePosition == BasePosition.LL || yarnCarrierTableItem.BasePosition == BasePosition.LLL || yarnCarrierTableItem.BasePosition == BasePosition.LLLL)
                        {
                            if (true /* row.CarriageDirectionInstruction != CarriageDirection.Active: other version */)
                            {
                                wrongDirection = true;
                            }
                        }
                        else if (true /* row.CarriageDirectionInstruction != CarriageDirection.Passive: other version */)
                        {
                            wrongDirection = true;
                        }

                        if (wrongDirection == true)
                        {
                            // As in the first check, a null list ends the check at the first
                            // finding.
                            if (errorList == null)
                            {
                                return true;
                            }

                            var posAtUsedYcInRow = state.GetPositionIdsAtIndex(0, currentRow.RowIndex);
                            // Rows are located here by index, whereas the first check locates rows
                            // by id.
                            var searchRow = searchSyntaxGenerator.SearchRowByIndex(currentRow.RowIndex);

                            // Each message names the row number and carrier key, together with the
                            // row's search string and the position ids read for that row.
                            errorList.Add(new PRE_InitialYCPosWrongForCarriageDirectionMessage(currentRow.RowNumber, yarnCarrier.YcColorKey.Key, state, searchRow, posAtUsedYcInRow));
                            error = true;
                        }
                    }
                }
            }
        }

        // This returns true only when this check added a message to the list.
        return error;
    }

    /// <summary>
    /// Passes a null list, so this returns true at the first reported carrier without building any
    /// messages.
    /// </summary>
    public bool CheckIfInitialYcPosWrongForCarriageDirection(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
    {
        List<EvidenceMessage>? errorList = null;

        return CheckIfInitialYcPosWrongForCarriageDirection(state, ref errorList, fromRowIndex, toRowIndex);
    }

    #endregion

}
