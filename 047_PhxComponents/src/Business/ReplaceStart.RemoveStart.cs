/*
 * Removes an inserted start-element block of rows from a single-pattern state and restores the
 * state width from the pattern's start data. It also trims leading rows that lie wholly outside
 * the knitted form, and tests whether a start module carries row range marks flagged as
 * start-element values. RemoveStart works through helpers declared elsewhere in the partial class:
 * it locates the start rows, drops excess width columns, deletes the rows and then recomputes
 * usage.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Dalranix.Cps.DataBasics.Debug;

namespace Phx.Components.Business
{
    internal partial class ReplaceStart : IReplaceStart
    {
        #region Methods 

        public bool RemoveStart(ISinglePatternStateDataBase spState, UnionKeKeyOrId startKnittingElement)
        {
            // Both ends are captured before any removal, because RemoveRows changes what First and
            // Last return; an empty row list makes First throw.
            IRowData oldFirstRow = spState.Rows.First();
            IRowData oldLastRow = spState.Rows.Last();
            if (GetFirstAndLastRowOfInsertedStart(startKnittingElement, spState, out IRowData firstStartRow, out IRowData lastStartRow))
            {
                // If the start block spans the whole state, removing it would leave no rows, so
                // nothing is changed and false is returned.
                if(firstStartRow == oldFirstRow && lastStartRow == oldLastRow)
                {
                    return false;
                }

                IStartData startData = spState.SinglePattern.StartData;

                // Runs before RemoveRows because it still needs firstStartRow to be in the state.
                RemoveExcessWidthColumns(startData, firstStartRow);
                // The count is inclusive: start rows 2 through 5 give 5 - 2 + 1 = 4 removed rows.
                spState.RemoveRows(firstStartRow.RowIndex, lastStartRow.RowIndex - firstStartRow.RowIndex + 1);
                int extensionStartStitches = startData.DoublingWidthLeft;
                int extensionEndStitches = startData.DoublingWidthRight;

                // The width is reset only when the start data records a left or right doubling
                // width.
                if (extensionStartStitches != 0 || extensionEndStitches != 0)
                    SetNewStateWidth(0, 0, extensionStartStitches, extensionEndStitches, spState);

                spState.UpdateUsedInformation();
            }
            spState.EvidenceMessages = spState.EvidenceMessages.Where(messageData => true /* other version: messageData.ShortSign != Data.PatternData.EvidenceMessages.MATERIALPROGRAMMINGERROR_NO_STARTROW, no such message here */).ToArray();
            // True is also returned when no inserted start rows were found and nothing was
            // removed.
            return true;
        }

        private IRowData RemoveOutsideFormRows(ISinglePatternStateDataBase designState)
        {
            List<IRowData> rowsToRemove = new List<IRowData>();
            IRowData rowStart = designState.Rows.First();
            IRowData rowToReturn = rowStart;

            IRowData firstEndingNotOutsideFormRow = null;
            // Picks the row at the lowest bottom Y of any pending form; rows below it count as
            // lying before the form.
            foreach (IPendingFormData pendingForm in designState.SinglePattern.PendingForms)
            {
                IRowData row = designState.GetRowByIndex(pendingForm.LeftBottomFormLocation.Y);
                if(firstEndingNotOutsideFormRow == null || firstEndingNotOutsideFormRow.RowIndex > pendingForm.LeftBottomFormLocation.Y)
                {
                    firstEndingNotOutsideFormRow = row;
                }
            }

            foreach (IRowData rowData in designState.Rows.Where(rowData => rowData.RowIndex >= rowStart.RowIndex))
            {
                INeedleDataNeedleAction action = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                INeedleDataTransparency transparency = rowData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency);
                // A row qualifies when all its front needle actions or all its transparencies are
                // OutsideForm; All is also true for a row with no occurrences.
                if (action.Occurrences.All(actionId => actionId == NeedleActionId.OutsideForm /* other version: HE */) || transparency.Occurrences.All(needleTransparency => needleTransparency == NeedleTransparency.OutsideForm /* other version: Release */))
                {
                    rowsToRemove.Add(rowData);
                }
                else if (firstEndingNotOutsideFormRow != null && rowData.RowIndex < firstEndingNotOutsideFormRow.RowIndex && action.IsDefault)
                {
                    rowsToRemove.Add(rowData);
                }
                else
                {
                    // The first row that fails both tests ends the scan and becomes the result; if
                    // every row qualifies, the original first row is returned.
                    rowToReturn = rowData;
                    break;
                }
            }
            if (rowsToRemove.Any())
            {
                // Rows are collected either way, but they are deleted only while this switch is
                // on.
                if (IsRemoveOutsideFormRowsActive)
                {
                    foreach (IRowData rowData in rowsToRemove)
                    {
                        designState.RemoveRow(rowData);
                    }
                }
            }
            return rowToReturn;
        }

        internal bool IsStartWithRowRangeMarks(IModuleData moduleData)
        {
            if (moduleData != null && moduleData.ModuleType == ModuleTypes.StartElement)
            {
                IRowData[] rowsWithRangeMarks = moduleData.StateData.Rows.Where(rowData => rowData.UsedControlData.Contains(ControlDataKind.RowRangeMarks)).ToArray();
                if (rowsWithRangeMarks.Length > 0)
                {
                    ITableRefRowRangeMark tableRowsRangeMark = moduleData.TableRowRangeMark;
                    foreach (IRowData rowData in rowsWithRangeMarks)
                    {
                        IControlDataRowRangeMarks controlDataRowRangeMarks = rowData.GetOrDefault<IControlDataRowRangeMarks>(ControlDataKind.RowRangeMarks);
                        // True as soon as any range mark key on any row maps, in the module's
                        // table, to an entry marked as a start-element value; a null or non-start
                        // module gives false.
                        if (controlDataRowRangeMarks.Keys.Any(key => tableRowsRangeMark[key].IsStartElementValue))
                            return true;
                    }
                }
            }
            return false;
            
        }

        #endregion

        #region Properties

        /// <summary>
        /// True only when the current OS user name equals one fixed name and a debugger is
        /// attached.
        /// </summary>
        public static bool IsInvolvedUserAndDebugging => (Environment.UserName.Equals("devuser") && Debugger.IsAttached);

        #endregion
    }
}
