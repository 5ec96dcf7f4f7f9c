/*
 * Checks technic or design state rows against machine capabilities for ADF carriage directions,
 * interlock knitting systems and knitting system counts. Each check first adjusts its row range in
 * place, then walks the rows from GetRowRange. Design states get EvidenceMessage entries added to
 * the caller's error list, built from row search queries made by searchSyntaxGenerator. For
 * non-design states, CheckADFSystemAndCarriageDir rewrites the affected rows' control data instead
 * of reporting. The overloads without an error list pass a throwaway list, so callers get only the
 * boolean.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic {
    public partial class CheckPreConditions : ICheckPreConditions {
        /// <summary>
        /// Returns true only when a design state had offending rows and messages were added.
        /// Non-design states have their rows rewritten and get false.
        /// </summary>
        public bool CheckADFSystemAndCarriageDir(ITechnicStateData state, ref List<EvidenceMessage> errorList,
            int fromRowIndex = -1, int toRowIndex = -1) {
            bool back = false;
            // The range indexes are adjusted in place before GetRowRange uses them.
            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);
            // Machines whose supported yarn carrier type is Autarc skip the check entirely and
            // report no problem.
            if (state.FindMachineData().Attrib.SupportedYc.IsYcTypeAutarc) return false;
            // The sets keep each row at most once, so one message can list every offending row
            // without duplicates.
            var rowsLeftAdf = new HashSet<IRowData>();
            var rowsInterlock = new HashSet<IRowData>();
            foreach (var row in state.GetRowRange(fromRowIndex, toRowIndex)) {
                var cr = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                var sys = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem)
                    .KnittingSystemInstruction;

                if (false /* cr.CarriageDirectionInstruction == CarriageDirection.LeftAdf: other version */ ||
                    false /* cr.CarriageDirectionInstruction == CarriageDirection.RightAdf: other version */) {
                    rowsLeftAdf.Add(row);
                }

                if (false /* sys == IControlDataEnums.KnittingSystem.InterlockAdf: other version */ ||
                    false /* sys == IControlDataEnums.KnittingSystem.InterlockRight: other version */) {
                    rowsInterlock.Add(row);
                }
            }

            // Design states are only reported on, and no row is modified. Every other state kind
            // goes to the else branch, which changes rows and leaves back false.
            if (state is IDesignStateData) {
                if (rowsLeftAdf.Any()) {
                    var searchQuery = new List<string>();
                    // Each entry pairs a row id with the control data kind to set, leaving the
                    // from-row empty. It lines up index for index with searchQuery.
                    var errorRowIndices = new List<(uint? fromRow, uint toRow, ControlDataKind? toControlData)>();
                    foreach (var row in rowsLeftAdf) {
                        errorRowIndices.Add((null, row.RowId, ControlDataKind.CarriageDirection));
                        searchQuery.Add(
                            searchSyntaxGenerator.SearchControlDataToSetByRowId(row.RowId, ControlDataKind
                                .CarriageDirection));
                    }

                    // All carriage direction problems are gathered into one message rather than
                    // one message per row.
                    errorList.Add(
                        new PRE_MachineADFCarriageDirMessage(state, searchQuery,
                            errorRowIndices));
                    back = true;
                }

                if (rowsInterlock.Any()) {
                    var searchQuery = new List<string>();
                    var errorRowIndices = new List<(uint? fromRow, uint toRow, ControlDataKind? toControlData)>();
                    foreach (var row in rowsInterlock) {
                        errorRowIndices.Add((null, row.RowId, ControlDataKind.KnittingSystem));
                        searchQuery.Add(searchSyntaxGenerator.SearchControlDataToSetByRowId(row.RowId,
                            ControlDataKind.KnittingSystem));
                    }

                    // Interlock rows get their own message, separate from the carriage direction
                    // one, so both can be added in a single call.
                    errorList.Add(
                        new PRE_MachineADFSystemMessage(state, searchQuery,
                            errorRowIndices));
                    back = true;
                }
            } else {
                foreach (var row in rowsLeftAdf) {
                    var currentInstruction =
                        row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
                    // Rows with no carriage direction instruction are left unchanged.
                    if (currentInstruction.HasValue) {
                        CarriageDirection? cr = null;
                        if (false /* currentInstruction.Value == CarriageDirection.LeftAdf: other version */) {
                            cr = CarriageDirection.RightToLeft;
                        }
                        else if (false /* currentInstruction.Value == CarriageDirection.RightAdf: other version */) {
                            cr = CarriageDirection.LeftToRight;
                        }

                        // The row is only written back when a replacement direction was chosen.
                        if (cr.HasValue) {
                            // The stored control data is read-only, so a writeable copy is edited
                            // and then set back on the row under the same kind.
                            var cdRw = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
                            cdRw.SetCarriageDirectionInstruction(cr.Value);
                            row.Set(ControlDataKind.CarriageDirection, cdRw);
                        }
                        
                    }
                }

                foreach (var row in rowsInterlock) {
                    // Each collected interlock row has its knitting system control data set to
                    // null.
                    row.Set(ControlDataKind.KnittingSystem, null);
                }
            }

            return back;
        }

        public bool CheckSystemCount(ITechnicStateData state, int fromRowIndex = -1,
            int toRowIndex = -1) {
            List<EvidenceMessage> ignoreList = new List<EvidenceMessage>();
            return CheckSystemCount(state, ref ignoreList, fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// Only a complete and valid design state can produce errors. For other states the loop
        /// still runs, but errorRows stays empty.
        /// </summary>
        public bool CheckSystemCount(ITechnicStateData state, ref List<EvidenceMessage> errorList,
            int fromRowIndex = -1,
            int toRowIndex = -1) {
            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);
            // machineSysCount and machineAdfSys are read here but not used in the switch below.
            var machineSysCount = state.FindMachineData().Attrib.System.SysCount;
            var machineAdfSys = state.FindMachineData().Attrib.SupportedYc.IsYcTypeAutarc;
            // The check runs fully only when the whole design is known, because checking part of
            // the rows cannot show a missing system.
            var completeCheck = state.StateKind == StateKind.Design && state.IsCompleteAndValid;
            var errorRows = new HashSet<IRowData>();
            foreach (var row in state.GetRowRange(fromRowIndex, toRowIndex)) {
                var ks = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);

                var instr = ks.KnittingSystemInstruction;
                // Rows with no instruction skip the switch and fall through to the error step.
                if (instr.HasValue) {
                    // Only None breaks out of the switch to reach the error step. Any other value
                    // goes to default and continues with the next row. For example, in a complete
                    // design a None row and a row without an instruction are both flagged, while
                    // any other system value is skipped.
                    switch (instr.GetValueOrDefault()) {
                        case IControlDataEnums.KnittingSystem.None:
                            break;
                        // case IControlDataEnums.KnittingSystem.Standard: (other version)
                            //no system interference
                        //    continue;
                        //adfSys:
                        // case IControlDataEnums.KnittingSystem.InterlockAdf: (other version)
                        // case IControlDataEnums.KnittingSystem.InterlockRight: (other version)
                            // Interlock is an error only on machines without the Autarc type.
                        //    if (machineAdfSys) continue;
                        //    errorRows.Add(row);
                        //    continue;
                        // case IControlDataEnums.KnittingSystem.Wide: (other version)
                        // case IControlDataEnums.KnittingSystem.Wide2: (other version)
                        // case IControlDataEnums.KnittingSystem.WideStriper: (other version)
                        // case IControlDataEnums.KnittingSystem.Wide4: (other version)
                        // case IControlDataEnums.KnittingSystem.WideStriper2: (other version)
                            //power systems -> only if machine has no regular system count
                        //    if ((int)ks.KnittingSystemInstruction.Value <= machineSysCount) continue;
                        //    errorRows.Add(row);
                        //    continue;
                        default:
                            continue;
                    }
                }

                if (completeCheck) {
                    //if not all rows are checked, there is no error here
                    errorRows.Add(row);
                }
            }

            // Any flagged row makes the result true and produces exactly one message.
            var back = errorRows.Any();
            if (back) {
                var searchQuery = new List<string>();
                foreach (var row in errorRows) {
                    searchQuery.Add(searchSyntaxGenerator.SearchRowByIndex(row.RowIndex));
                }

                // The message position comes from whichever row the set enumerates first, looked
                // up at index 0 by its RowIndex.
                var position = state.GetPositionIdsAtIndex(0, errorRows.First().RowIndex);
                errorList.Add(
                    new PRE_SystemCountMessage(state, searchQuery, position));
            }

            return back;
        }

        /// <summary>
        /// Delegates to the overload that takes an error list, and returns only its boolean result.
        /// </summary>
        public bool CheckNeedleActionInSystem(ITechnicStateData state, int fromRowIndex = -1,
            int toRowIndex = -1) {
            List<EvidenceMessage> ignoreList = new List<EvidenceMessage>();
            // Runs the needle action check and discards its messages.
            return CheckNeedleActionInSystem(state, ref ignoreList, fromRowIndex, toRowIndex);
        }
    }
}
