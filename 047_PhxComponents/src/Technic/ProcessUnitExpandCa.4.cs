/*
 * Picks and prepares the row that receives the next expanded result row. GetDestRow chooses the
 * row: the current row itself, the next existing row up to maxRow, or a newly inserted row. Reused
 * rows are emptied through DeleteUsedDataInRow first, so no stale data is carried into them.
 * GetDestRow then sets the chosen row's visual row number from the row just before it. The ref
 * flag doCreateNewVisualRow forces a new visual number once and is then cleared.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitExpandCa : ProcessUnitExpandedBase, IProcessUnitExpandCa
    {
        /// <summary>
        /// A caLastRowNrVisual of -1 makes the current row the target. Any other value moves on to
        /// the following row. incVisualRow decides whether the target continues the previous row's
        /// visual number (0) or starts a new one (1).
        /// </summary>
        private IRowData GetDestRow(IRowData actRow, IRowData maxRow, int caActRowNrVisual, int caLastRowNrVisual, ref bool doCreateNewVisualRow)
        {
            IRowData destRow;
            int incVisualRow;
            //Verwendung der aktuellen Zeile
            if (caLastRowNrVisual == -1)
            {
                // The current row is reused in place, so its old contents must be cleared before
                // anything is written into it.
                destRow = actRow;
                DeleteUsedDataInRow(destRow);
                incVisualRow = 1;
            }
            else
            {
                //Verwendung der nächsten Zeile falls vorhanden, ansonsten neue Zeile einfügen
                if (GetNextRow(actRow.RowId, maxRow.RowId, 1, out destRow))
                {
                    DeleteUsedDataInRow(destRow);
                }
                else
                {
                    // No next row exists before maxRow, so one row is inserted at actRow's index.
                    // Its front and rear needle actions are first set to Not, and then actRow's
                    // data is copied over it.
                    destRow = State.InsertRows(actRow.RowIndex, 1, true, false, false)[0];
                    INeedleDataNeedleActionRw needleFront = destRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                    INeedleDataNeedleActionRw needleRear = destRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                    needleFront.Fill(0, needleFront.Length, NeedleActionId.Not);
                    needleRear.Fill(0, needleFront.Length, NeedleActionId.Not);
                    destRow.Set(NeedleDataKind.NeedleActionFront, needleFront);
                    destRow.Set(NeedleDataKind.NeedleActionRear, needleRear);
                    // other version: ControlDataKind[] exceptKind = { ControlDataKind.CADL_INSERTED_ROW_CONSUMPTION, ControlDataKind.CADL_INSERTED_ROW_INFO };
                    // other version: NeedleDataKind[] exceptNeedleKind = { NeedleDataKind.NADL_SECTION_PROGRAM_FRONT, NeedleDataKind.NADL_SECTION_PROGRAM_REAR };
                    // Insertion info and section programs are left out of the copy, so the new row
                    // does not take over the source row's insertion bookkeeping.
                    // The written CopyRowData takes the kinds to copy; none of the excepted kinds exists here.
                    destRow.CopyRowData(actRow, Enum.GetValues<ControlDataKind>(), Enum.GetValues<NeedleDataKind>(), false);
                }
                // For example, with caActRowNrVisual 5, caLastRowNrVisual 5 and the flag false,
                // incVisualRow is 0. The row then shares the previous row's visual number. Any
                // other combination gives previous plus 1.
                if (caActRowNrVisual == caLastRowNrVisual && !doCreateNewVisualRow)
                {
                    incVisualRow = 0;
                }
                else
                {
                    incVisualRow = 1;
                }
                // Clearing the flag here means a forced new visual row takes effect for only one
                // call.
                doCreateNewVisualRow = false;
            }
            // A row at index 0 has no predecessor, so its VisualRowNumber is left as it is.
            if (destRow.RowIndex > 0)
            {
                IRowData beforeRow = this.State.GetRowByIndex(destRow.RowIndex - 1);
                destRow.VisualRowNumber = beforeRow.VisualRowNumber + incVisualRow;
            }
            return destRow;
        }

        /// <summary>
        /// Resets each data kind the row currently uses. Every control kind is set to null. Colour
        /// indexes are filled with Key16(0) and needle actions with Not, both over their full
        /// length. All other needle kinds are set to null.
        /// </summary>
        private void DeleteUsedDataInRow(IRowData row)
        {
            foreach (ControlDataKind controlKind in row.UsedControlData)
            {
                if (true /* other version: controlKind != ControlDataKind.CADL_INSERTED_ROW_CONSUMPTION && controlKind != ControlDataKind.CADL_INSERTED_ROW_INFO */)
                {
                    row.Set(controlKind, (IControlDataBaseRw)null);
                }
            }
            foreach (NeedleDataKind dataKind in row.UsedNeedleData)
            {
                switch (dataKind)
                {
                    case NeedleDataKind.ColorIndexFront:
                        // GetWriteable yields an object that can be edited. After filling, it is
                        // written back with Set so the cleared values are stored on the row.
                        INeedleDataColorIndexFrontRw colorIdxFront = (INeedleDataColorIndexFrontRw)row.GetOrDefault(dataKind).GetWriteable();
                        colorIdxFront.Fill(0, colorIdxFront.Length, new Key16(0));
                        row.Set(dataKind, colorIdxFront);
                        break;
                    case NeedleDataKind.ColorIndexRear:
                        INeedleDataColorIndexRearRw colorIdxRear = (INeedleDataColorIndexRearRw)row.GetOrDefault(dataKind).GetWriteable();
                        colorIdxRear.Fill(0, colorIdxRear.Length, new Key16(0));
                        row.Set(dataKind, colorIdxRear);
                        break;
                    case NeedleDataKind.NeedleActionFront:
                        INeedleDataNeedleActionFrontRw needleFront = (INeedleDataNeedleActionFrontRw)row.GetOrDefault(dataKind).GetWriteable();
                        needleFront.Fill(0, needleFront.Length, NeedleActionId.Not);
                        row.Set(dataKind, needleFront);
                        break;
                    case NeedleDataKind.NeedleActionRear:
                        INeedleDataNeedleActionRearRw needleRear = (INeedleDataNeedleActionRearRw)row.GetOrDefault(dataKind).GetWriteable();
                        needleRear.Fill(0, needleRear.Length, NeedleActionId.Not);
                        row.Set(dataKind, needleRear);
                        break;
                    // other version: case NeedleDataKind.NADL_SECTION_PROGRAM_FRONT:
                    // other version: case NeedleDataKind.NADL_SECTION_PROGRAM_REAR:
                    // other version:     break;
                    default:
                        // Setting null drops this needle kind from the row rather than filling it
                        // with a value.
                        row.Set(dataKind, (INeedleDataBaseRw)null);
                        break;
                }
            }
        }
    }
}
