/*
 * Inserts blocks of suspend rows into a copy of a pattern element, and deletes suspend rows from
 * the selected area of a state. SuspendRowsInsert checks its inputs and a knitting-layer
 * precondition, then calls an upward or a downward variant. Each variant clones the element and
 * inserts rowCountSuspend rows at a fixed step. Every inserted row gets suspend form flags and
 * empty colors; when both layers have a border, it also gets form borders and transparency, taken
 * from the nearest main-state row of the same layer. SuspendRowsDelete turns the selection into a
 * rectangle, groups flagged cells into rectangles per arrow flag, and deletes them inside one
 * transaction.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Extensions.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Technic;
using Phx.Components.Infrastructure;

namespace Phx.Components.Business
{
    /// <summary>
    /// Responsible for creating a transformation pattern element with per design row.
    /// </summary>
    internal partial class PatternElementTransformation : IPatternElementTransformation
    {
        /// <summary>
        /// Returns a new element with suspend rows, or null. Null comes back when the row or
        /// element is null, when no ICheckPreConditions instance is returned, or when the layer
        /// check stops the insert. The toTop flag picks the upward or downward variant; the other
        /// counts are passed on unchanged.
        /// </summary>
        public IPatternElementData SuspendRowsInsert(IRowData firstSelectionRow, IPatternElementData patternElement, bool toTop, int additionalRowCount, int rowCountKnit, int rowCountSuspend)
        {
            if (firstSelectionRow is null)
            {
                return null;
            }
            if (patternElement is null)
            {
                return null;
            }
            // The checker is resolved at call time instead of being held in a field; a null result
            // ends the call with null before any element is cloned.
            ICheckPreConditions checkPreConditions = DependencyInjectionFactory.GetInstance<ICheckPreConditions>();
            if (checkPreConditions is null)
            {
                return null;
            }
            var messages = new List<EvidenceMessage>();
            // The check hands its findings back through the ref list. Only a true result with at
            // least one collected message stops the insert. The messages are first copied onto the
            // selection's state, so they stay recorded even though the caller gets null. A false
            // result lets the insert go ahead whatever the list holds.
            if (checkPreConditions.CheckMissingKwKnittingLayer(firstSelectionRow.State, ref messages))
            {
                foreach (var message in messages)
                {
                    firstSelectionRow.State.AddEvidenceMessage(message.Data);
                }
                if (messages.Any())
                {
                    return null;
                }
            }
            // Both variants take the same counts; they differ in where blocks start, which way the
            // border search walks, and which suspend flag they write.
            if (toTop)
            {
                return SuspendRowsInsertUp(firstSelectionRow, patternElement, additionalRowCount, rowCountKnit, rowCountSuspend);
            }
            else
            {
                return SuspendRowsInsertDown(firstSelectionRow, patternElement, additionalRowCount, rowCountKnit, rowCountSuspend);
            }
        }

        /// <summary>
        /// Works on a clone, so the caller's element is left as it was. Blocks are placed from row
        /// 0 upward. Example with rowCountKnit 4, rowCountSuspend 2 and additionalRowCount 5:
        /// blocks start at rows 0, 6 and 12 while the count falls 5, 3, 1, -1. That makes three
        /// blocks of two rows, so the count is rounded up to whole blocks unless the row limit
        /// stops the loop first.
        /// </summary>
        private IPatternElementData SuspendRowsInsertUp(IRowData firstSelectionRow, IPatternElementData patternElement, int additionalRowCount, int rowCountKnit, int rowCountSuspend)
        {
            IPatternElementData newPatternElement = patternElement.PhxClone();
            newPatternElement.StateData.IsUndoAbility = false;
            IStateDataBase state = firstSelectionRow.State;
            int nrOfNeedles = newPatternElement.StateData.NrOfNeedles;
            Guid designId = Guid.NewGuid();
            // Changing identity and clearing the key separate the clone from the source element,
            // so the result does not carry the source's identity or key.
            newPatternElement.ChangeIdentity(true);
            newPatternElement.Key = Key16.Empty;
            int index = 0;
            // The loop runs while some of the requested rows are still missing. Each pass inserts
            // a whole block of rowCountSuspend rows, even if fewer rows remain.
            while (additionalRowCount > 0)  // suspend rows to insert
            {
                // Positions are counted in the growing clone. The earlier blocks have already
                // added rowCountSuspend rows each, so a step of knit plus suspend leaves exactly
                // rowCountKnit original rows between blocks. Example with knit 4 and suspend 2:
                // after the first two rows are inserted at 0, row 6 of the clone is the fifth
                // original row.
                int suspendRow = index * (rowCountKnit + rowCountSuspend);
                // NrOfRows grows with every block, so the limit moves too. The negative test
                // catches a block start that has overflowed int. Stopping here can leave part of
                // additionalRowCount unused.
                if (suspendRow >= newPatternElement.StateData.NrOfRows || suspendRow < 0)
                {
                    break;  // Safety restriction
                }
                // read border colors
                BorderColor borderColorKw0 = SearchBorderColorForKwLayer(true, suspendRow, newPatternElement.StateData, firstSelectionRow, KwLayer.L0);
                // Both searches start at the block start and walk toward higher row indexes in the
                // main state, looking for the first row whose knitting layer is L0 or L1.
                BorderColor borderColorKw1 = SearchBorderColorForKwLayer(true, suspendRow, newPatternElement.StateData, firstSelectionRow, KwLayer.L1);
                // Border handling runs only when both layers gave a valid border. If either is
                // missing, the inserted rows get just the flags and the empty colors.
                bool isFormBorderColorTarget = borderColorKw0.IsValid && borderColorKw1.IsValid;

                // The returned rows are handled in order; the running suspendRow keeps each one
                // paired with its own position.
                var insertedRows = newPatternElement.StateData.InsertRows(suspendRow, rowCountSuspend, false, false, false);
                foreach (IRowData rowData in insertedRows) // Suspend rows can insert with one step
                {
                    // The position inside the clone is moved into the main state by adding the
                    // first selected row's index. It is taken before the increment, so the first
                    // inserted row maps to the block start.
                    int insertRowInState = firstSelectionRow.RowIndex + suspendRow;
                    suspendRow++;
                    // Every inserted row is marked as a design row, whatever its neighbours are.
                    rowData.IsDesignRow = true;
                    // FormFlags
                    INeedleDataFormFlagsRw formFlagsRw = rowData.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
                    // The upward variant fills every needle with BasicSuspendDown;
                    // SuspendRowsDelete later finds rows by this flag.
                    formFlagsRw.Fill(0, nrOfNeedles, FormFlags.BasicSuspendDown);
                    rowData.Set(NeedleDataKind.FormFlags, formFlagsRw);
                    // Needle colors
                    INeedleDataColorIndexFrontRw colorFrontRw = rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                    INeedleDataColorIndexRearRw colorRearRw = rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                    // Front and rear color keys are cleared across all needles, so the suspend
                    // rows carry no color of their own.
                    colorFrontRw.Fill(0, nrOfNeedles, Key16.Empty);
                    colorRearRw.Fill(0, nrOfNeedles, Key16.Empty);
                    rowData.Set(NeedleDataKind.ColorIndexFront, colorFrontRw);
                    rowData.Set(NeedleDataKind.ColorIndexRear, colorRearRw);
                    // The main-state row at insertRowInState gives the layer that picks which
                    // border shapes this row. A row of any other layer, including the NoLayer
                    // default, keeps its border and transparency data as read, but still has it
                    // written back.
                    if (isFormBorderColorTarget)
                    {
                        // FormBorderColorKey
                        KwLayer knittingLayer = state.GetRowByIndex(insertRowInState).GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer.GetValueOrDefault(NoLayer);
                        INeedleDataFormBorderColorKeyRw formBorderColorRw = rowData.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
                        INeedleDataTransparencyRw transparencyRw = rowData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                        INeedleDataNeedleActionFrontRw actionFrontRw = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                        INeedleDataNeedleActionRearRw actionRearRw = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                        // Kw0 first
                        if (knittingLayer == KwLayer.L0 && borderColorKw0.IsValid)
                        {
                            // Equal first and last keys mean a single border color. Its Direction
                            // in TableFormBorderColor decides which side of the form is open. A
                            // direction that is neither Left nor Right changes nothing in this
                            // row.
                            if (borderColorKw0.firstColor.Key == borderColorKw0.lastColor.Key)
                            {
                                // Left case: the form runs from needle 0 to lastPos, with the
                                // border on lastPos and the needle before it. Example with lastPos
                                // 10 and 20 needles: border keys go on 9 and 10, needles 0 to 10
                                // become InsideForm and 11 to 19 become Transparent.
                                DirectionType direction = newPatternElement.TableFormBorderColor[borderColorKw0.firstColor].Direction;
                                if (direction == DirectionType.Left)
                                {
                                    formBorderColorRw[borderColorKw0.lastPos] = borderColorKw0.lastColor;
                                    formBorderColorRw[borderColorKw0.lastPos - 1] = borderColorKw0.lastColor;
                                    for (int ix = 0; ix < nrOfNeedles; ix++)
                                    {
                                        if (ix <= borderColorKw0.lastPos)
                                        {
                                            transparencyRw[ix] = NeedleTransparency.InsideForm;
                                        }
                                        else
                                        {
                                            transparencyRw[ix] = NeedleTransparency.Transparent;
                                            // other version: actionFrontRw[ix] = NeedleActionId.KnitBack;    // Suspend rows must be knitted on the back
                                            // other version: actionRearRw[ix] = NeedleActionId.KnitBack;     // Suspend rows must be knitted on the back
                                        }
                                    }
                                }
                                else if (direction == DirectionType.Right)
                                {
                                    // Right case, the mirror image: the border is on firstPos and
                                    // firstPos + 1, and every needle from firstPos to the end is
                                    // inside the form.
                                    formBorderColorRw[borderColorKw0.firstPos] = borderColorKw0.firstColor;
                                    formBorderColorRw[borderColorKw0.firstPos + 1] = borderColorKw0.firstColor;
                                    for (int ix = 0; ix < nrOfNeedles; ix++)
                                    {
                                        if (ix >= borderColorKw0.firstPos)
                                        {
                                            transparencyRw[ix] = NeedleTransparency.InsideForm;
                                        }
                                        else
                                        {
                                            transparencyRw[ix] = NeedleTransparency.Transparent;
                                            // other version: actionFrontRw[ix] = NeedleActionId.KnitBack;    // Suspend rows must be knitted on the back
                                            // other version: actionRearRw[ix] = NeedleActionId.KnitBack;     // Suspend rows must be knitted on the back
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Two different colors: each end gets a border two needles wide,
                                // and only the span between them is inside. Example with firstPos
                                // 3 and lastPos 12: border keys go on 3, 4, 11 and 12, needles 3
                                // to 12 are InsideForm and the rest are Transparent.
                                formBorderColorRw[borderColorKw0.firstPos] = borderColorKw0.firstColor;
                                formBorderColorRw[borderColorKw0.firstPos + 1] = borderColorKw0.firstColor;
                                formBorderColorRw[borderColorKw0.lastPos] = borderColorKw0.lastColor;
                                formBorderColorRw[borderColorKw0.lastPos -1] = borderColorKw0.lastColor;
                                for (int ix = 0; ix < nrOfNeedles; ix++)
                                {
                                    if (ix >= borderColorKw0.firstPos && ix <= borderColorKw0.lastPos)
                                    {
                                        transparencyRw[ix] = NeedleTransparency.InsideForm;
                                    }
                                    else
                                    {
                                        transparencyRw[ix] = NeedleTransparency.Transparent;
                                        // other version: actionFrontRw[ix] = NeedleActionId.KnitBack;    // Suspend rows must be knitted on the back
                                        // other version: actionRearRw[ix] = NeedleActionId.KnitBack;     // Suspend rows must be knitted on the back
                                    }
                                }
                            }
                        }
                        // Kw1 second
                        if (knittingLayer == KwLayer.L1 && borderColorKw1.IsValid)
                        {
                            // Same rules for layer L1. The row has a single layer value, so at
                            // most one of the two blocks runs.
                            if (borderColorKw1.firstColor.Key == borderColorKw1.lastColor.Key)
                            {
                                DirectionType direction = newPatternElement.TableFormBorderColor[borderColorKw1.firstColor].Direction;
                                if (direction == DirectionType.Left)
                                {
                                    formBorderColorRw[borderColorKw1.lastPos] = borderColorKw1.lastColor;
                                    formBorderColorRw[borderColorKw1.lastPos - 1] = borderColorKw1.lastColor;
                                    for (int ix = 0; ix < nrOfNeedles; ix++)
                                    {
                                        if (ix <= borderColorKw1.lastPos)
                                        {
                                            transparencyRw[ix] = NeedleTransparency.InsideForm;
                                        }
                                        else
                                        {
                                            transparencyRw[ix] = NeedleTransparency.Transparent;
                                            // other version: actionFrontRw[ix] = NeedleActionId.KnitBack;    // Suspend rows must be knitted on the back
                                            // other version: actionRearRw[ix] = NeedleActionId.KnitBack;     // Suspend rows must be knitted on the back
                                        }
                                    }
                                }
                                else if (direction == DirectionType.Right)
                                {
                                    formBorderColorRw[borderColorKw1.firstPos] = borderColorKw1.firstColor;
                                    formBorderColorRw[borderColorKw1.firstPos + 1] = borderColorKw1.firstColor;
                                    for (int ix = 0; ix < nrOfNeedles; ix++)
                                    {
                                        if (ix >= borderColorKw1.firstPos)
                                        {
                                            transparencyRw[ix] = NeedleTransparency.InsideForm;
                                        }
                                        else
                                        {
                                            transparencyRw[ix] = NeedleTransparency.Transparent;
                                            // other version: actionFrontRw[ix] = NeedleActionId.KnitBack;    // Suspend rows must be knitted on the back
                                            // other version: actionRearRw[ix] = NeedleActionId.KnitBack;     // Suspend rows must be knitted on the back
                                        }
                                    }
                                }
                            }
                            else
                            {
                                formBorderColorRw[borderColorKw1.firstPos] = borderColorKw1.firstColor;
                                formBorderColorRw[borderColorKw1.firstPos + 1] = borderColorKw1.firstColor;
                                formBorderColorRw[borderColorKw1.lastPos] = borderColorKw1.lastColor;
                                formBorderColorRw[borderColorKw1.lastPos - 1] = borderColorKw1.lastColor;
                                for (int ix = 0; ix < nrOfNeedles; ix++)
                                {
                                    if (ix >= borderColorKw1.firstPos && ix <= borderColorKw1.lastPos)
                                    {
                                        transparencyRw[ix] = NeedleTransparency.InsideForm;
                                    }
                                    else
                                    {
                                        transparencyRw[ix] = NeedleTransparency.Transparent;
                                        // other version: actionFrontRw[ix] = NeedleActionId.KnitBack;    // Suspend rows must be knitted on the back
                                        // other version: actionRearRw[ix] = NeedleActionId.KnitBack;     // Suspend rows must be knitted on the back
                                    }
                                }
                            }
                        }
                        // Functions set to state data
                        rowData.Set(NeedleDataKind.FormBorderColorKey, formBorderColorRw);
                        // All four kinds are written back. The needle actions are stored exactly
                        // as read, since nothing above changes them.
                        rowData.Set(NeedleDataKind.Transparency, transparencyRw);
                        rowData.Set(NeedleDataKind.NeedleActionFront, actionFrontRw);
                        rowData.Set(NeedleDataKind.NeedleActionRear, actionRearRw);
                    }
                }
                // One whole block counts against the request, even when fewer rows were still
                // wanted.
                additionalRowCount -= rowCountSuspend;
                index++;
            }
            // Control data become transparent
            foreach(ControlDataKind kind in Enum.GetValues(typeof(ControlDataKind)))
            {
                // For each control data kind that the element defines by default, the default is
                // marked transparent and each row's own value of that kind is cleared. The loop
                // walks the element's rows after insertion, so the new suspend rows are included.
                if (newPatternElement.StateData.DefaultControlData.ContainsKind(kind))
                {
                    IControlDataBaseRw rwData = newPatternElement.StateData.DefaultControlData.Get(kind).GetWriteable();
                    rwData.IsTransparent = true;
                    newPatternElement.StateData.DefaultControlData.Set(rwData);
                    foreach (IRowData rowData in newPatternElement.StateData.Rows)
                    {
                        rowData.Set(kind, null);
                    }
                }
            }
            // The result is tagged as a moved element so callers treat it as a placement of an
            // existing element.
            // other version: newPatternElement.MetaData.Source = PatternElementSource.MovePatternElement;
            return newPatternElement;
        }

        /// <summary>
        /// Mirror of the upward variant: blocks are placed from the last row toward row 0, and the
        /// rows get BasicSuspendUp. Example with 10 rows, knit 4 and suspend 2: the first block
        /// starts at row 9; after it the clone has 12 rows, so the next start is 12 - 6 - 1 = 5.
        /// </summary>
        private IPatternElementData SuspendRowsInsertDown(IRowData firstSelectionRow, IPatternElementData patternElement, int additionalRowCount, int rowCountKnit, int rowCountSuspend)
        {
            IPatternElementData newPatternElement = patternElement.PhxClone();
            newPatternElement.StateData.IsUndoAbility = false;
            IStateDataBase state = firstSelectionRow.State;
            int nrOfNeedles = newPatternElement.StateData.NrOfNeedles;
            Guid designId = Guid.NewGuid();
            newPatternElement.ChangeIdentity(true);
            newPatternElement.Key = Key16.Empty;
            int index = 0;
            while (additionalRowCount > 0) // suspend rows to insert
            {
                // The start is recomputed from the current row count on every pass, so rows
                // inserted by earlier blocks at the bottom are stepped over.
                int suspendRow = newPatternElement.StateData.NrOfRows - (index * (rowCountKnit + rowCountSuspend)) - 1; // insert with one step
                // Only the lower bound needs checking here, because the start is derived from
                // NrOfRows and cannot pass it.
                if (suspendRow < 0)
                {
                    break; // Safety restriction
                }
                // read border colors
                BorderColor borderColorKw0 = SearchBorderColorForKwLayer(false, suspendRow, newPatternElement.StateData, firstSelectionRow, KwLayer.L0);
                // The searches walk down toward row 0 of the main state from the block start.
                BorderColor borderColorKw1 = SearchBorderColorForKwLayer(false, suspendRow, newPatternElement.StateData, firstSelectionRow, KwLayer.L1);
                bool isFormBorderColorTarget = borderColorKw0.IsValid && borderColorKw1.IsValid;

                // Unlike the upward variant, the third InsertRows argument is true.
                var insertedRows = newPatternElement.StateData.InsertRows(suspendRow, rowCountSuspend, true, false, false);
                // The rows are walked in reverse, so the last inserted row is paired with
                // suspendRow and each following one with the row below it.
                var reverseInsertedRows = insertedRows.Reverse();
                foreach (IRowData rowData in reverseInsertedRows) // Suspend rows can insert with one step
                {
                    // The main-state row is taken before the decrement, so the layer lookup
                    // matches the row currently paired with this inserted row.
                    int insertRowInState = firstSelectionRow.RowIndex + suspendRow;
                    suspendRow--;
                    rowData.IsDesignRow = true;
                    // FormFlags
                    INeedleDataFormFlagsRw formFlagsRw = rowData.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
                    // Here every needle gets BasicSuspendUp; the upward variant writes
                    // BasicSuspendDown.
                    formFlagsRw.Fill(0, nrOfNeedles, FormFlags.BasicSuspendUp);
                    rowData.Set(NeedleDataKind.FormFlags, formFlagsRw);
                    // Needle colors
                    INeedleDataColorIndexFrontRw colorFrontRw = rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                    INeedleDataColorIndexRearRw colorRearRw = rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                    colorFrontRw.Fill(0, nrOfNeedles, Key16.Empty);
                    colorRearRw.Fill(0, nrOfNeedles, Key16.Empty);
                    rowData.Set(NeedleDataKind.ColorIndexFront, colorFrontRw);
                    rowData.Set(NeedleDataKind.ColorIndexRear, colorRearRw);
                    // The border logic below is the same as in the upward variant; only the rows
                    // it works on differ.
                    if (isFormBorderColorTarget)
                    {
                        // FormBorderColorKey
                        KwLayer knittingLayer = state.GetRowByIndex(insertRowInState).GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer.GetValueOrDefault(NoLayer);
                        INeedleDataFormBorderColorKeyRw formBorderColorRw = rowData.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
                        INeedleDataTransparencyRw transparencyRw = rowData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                        INeedleDataNeedleActionFrontRw actionFrontRw = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                        INeedleDataNeedleActionRearRw actionRearRw = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                        // Kw0 first
                        if (knittingLayer == KwLayer.L0 && borderColorKw0.IsValid)
                        {
                            // One color: the open side comes from the color's Direction. Two
                            // colors: the form lies between the two double-needle borders.
                            if (borderColorKw0.firstColor.Key == borderColorKw0.lastColor.Key)
                            {
                                DirectionType direction = newPatternElement.TableFormBorderColor[borderColorKw0.firstColor].Direction;
                                if (direction == DirectionType.Left)
                                {
                                    formBorderColorRw[borderColorKw0.lastPos] = borderColorKw0.lastColor;
                                    formBorderColorRw[borderColorKw0.lastPos - 1] = borderColorKw0.lastColor;
                                    for (int ix = 0; ix < nrOfNeedles; ix++)
                                    {
                                        if (ix <= borderColorKw0.lastPos)
                                        {
                                            transparencyRw[ix] = NeedleTransparency.InsideForm;
                                        }
                                        else
                                        {
                                            transparencyRw[ix] = NeedleTransparency.Transparent;
                                            // other version: actionFrontRw[ix] = NeedleActionId.KnitBack;    // Suspend rows must be knitted on the back
                                            // other version: actionRearRw[ix] = NeedleActionId.KnitBack;     // Suspend rows must be knitted on the back
                                        }
                                    }
                                }
                                else if (direction == DirectionType.Right)
                                {
                                    formBorderColorRw[borderColorKw0.firstPos] = borderColorKw0.firstColor;
                                    formBorderColorRw[borderColorKw0.firstPos + 1] = borderColorKw0.firstColor;
                                    for (int ix = 0; ix < nrOfNeedles; ix++)
                                    {
                                        if (ix >= borderColorKw0.firstPos)
                                        {
                                            transparencyRw[ix] = NeedleTransparency.InsideForm;
                                        }
                                        else
                                        {
                                            transparencyRw[ix] = NeedleTransparency.Transparent;
                                            // other version: actionFrontRw[ix] = NeedleActionId.KnitBack;    // Suspend rows must be knitted on the back
                                            // other version: actionRearRw[ix] = NeedleActionId.KnitBack;     // Suspend rows must be knitted on the back
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Example with firstPos 2 and lastPos 7: border keys go on 2, 3, 6
                                // and 7, and needles 2 to 7 become InsideForm.
                                formBorderColorRw[borderColorKw0.firstPos] = borderColorKw0.firstColor;
                                formBorderColorRw[borderColorKw0.firstPos + 1] = borderColorKw0.firstColor;
                                formBorderColorRw[borderColorKw0.lastPos] = borderColorKw0.lastColor;
                                formBorderColorRw[borderColorKw0.lastPos - 1] = borderColorKw0.lastColor;
                                for (int ix = 0; ix < nrOfNeedles; ix++)
                                {
                                    if (ix >= borderColorKw0.firstPos && ix <= borderColorKw0.lastPos)
                                    {
                                        transparencyRw[ix] = NeedleTransparency.InsideForm;
                                    }
                                    else
                                    {
                                        transparencyRw[ix] = NeedleTransparency.Transparent;
                                        // other version: actionFrontRw[ix] = NeedleActionId.KnitBack;    // Suspend rows must be knitted on the back
                                        // other version: actionRearRw[ix] = NeedleActionId.KnitBack;     // Suspend rows must be knitted on the back
                                    }
                                }
                            }
                        }
                        // Kw1 second
                        if (knittingLayer == KwLayer.L1 && borderColorKw1.IsValid)
                        {
                            // The L1 handling repeats the L0 rules with borderColorKw1.
                            if (borderColorKw1.firstColor.Key == borderColorKw1.lastColor.Key)
                            {
                                DirectionType direction = newPatternElement.TableFormBorderColor[borderColorKw1.firstColor].Direction;
                                if (direction == DirectionType.Left)
                                {
                                    formBorderColorRw[borderColorKw1.lastPos] = borderColorKw1.lastColor;
                                    formBorderColorRw[borderColorKw1.lastPos - 1] = borderColorKw1.lastColor;
                                    for (int ix = 0; ix < nrOfNeedles; ix++)
                                    {
                                        if (ix <= borderColorKw1.lastPos)
                                        {
                                            transparencyRw[ix] = NeedleTransparency.InsideForm;
                                        }
                                        else
                                        {
                                            transparencyRw[ix] = NeedleTransparency.Transparent;
                                            // other version: actionFrontRw[ix] = NeedleActionId.KnitBack;    // Suspend rows must be knitted on the back
                                            // other version: actionRearRw[ix] = NeedleActionId.KnitBack;     // Suspend rows must be knitted on the back
                                        }
                                    }
                                }
                                else if (direction == DirectionType.Right)
                                {
                                    formBorderColorRw[borderColorKw1.firstPos] = borderColorKw1.firstColor;
                                    formBorderColorRw[borderColorKw1.firstPos +1] = borderColorKw1.firstColor;
                                    for (int ix = 0; ix < nrOfNeedles; ix++)
                                    {
                                        if (ix >= borderColorKw1.firstPos)
                                        {
                                            transparencyRw[ix] = NeedleTransparency.InsideForm;
                                        }
                                        else
                                        {
                                            transparencyRw[ix] = NeedleTransparency.Transparent;
                                            // other version: actionFrontRw[ix] = NeedleActionId.KnitBack;    // Suspend rows must be knitted on the back
                                            // other version: actionRearRw[ix] = NeedleActionId.KnitBack;     // Suspend rows must be knitted on the back
                                        }
                                    }
                                }
                            }
                            else
                            {
                                formBorderColorRw[borderColorKw1.firstPos] = borderColorKw1.firstColor;
                                formBorderColorRw[borderColorKw1.firstPos + 1] = borderColorKw1.firstColor;
                                formBorderColorRw[borderColorKw1.lastPos] = borderColorKw1.lastColor;
                                formBorderColorRw[borderColorKw1.lastPos - 1] = borderColorKw1.lastColor;
                                for (int ix = 0; ix < nrOfNeedles; ix++)
                                {
                                    if (ix >= borderColorKw1.firstPos && ix <= borderColorKw1.lastPos)
                                    {
                                        transparencyRw[ix] = NeedleTransparency.InsideForm;
                                    }
                                    else
                                    {
                                        transparencyRw[ix] = NeedleTransparency.Transparent;
                                        // other version: actionFrontRw[ix] = NeedleActionId.KnitBack;    // Suspend rows must be knitted on the back
                                        // other version: actionRearRw[ix] = NeedleActionId.KnitBack;     // Suspend rows must be knitted on the back
                                    }
                                }
                            }
                        }
                        // Set functions into state data
                        rowData.Set(NeedleDataKind.FormBorderColorKey, formBorderColorRw);
                        // The actions are again written back unchanged, next to the new borders
                        // and transparency.
                        rowData.Set(NeedleDataKind.Transparency, transparencyRw);
                        rowData.Set(NeedleDataKind.NeedleActionFront, actionFrontRw);
                        rowData.Set(NeedleDataKind.NeedleActionRear, actionRearRw);
                    }
                }
                // The same whole-block rounding as in the upward variant.
                additionalRowCount -= rowCountSuspend;
                index++;
            }
            // Control data become transparent
            foreach (ControlDataKind kind in Enum.GetValues(typeof(ControlDataKind)))
            {
                // Same control data step as the upward variant: the defaults become transparent
                // and each row loses its own value of that kind.
                if (newPatternElement.StateData.DefaultControlData.ContainsKind(kind))
                {
                    IControlDataBaseRw rwData = newPatternElement.StateData.DefaultControlData.Get(kind).GetWriteable();
                    rwData.IsTransparent = true;
                    newPatternElement.StateData.DefaultControlData.Set(rwData);
                    foreach (IRowData rowData in newPatternElement.StateData.Rows)
                    {
                        rowData.Set(kind, null);
                    }
                }
            }
            // other version: newPatternElement.MetaData.Source = PatternElementSource.MovePatternElement;
            return newPatternElement;
        }

        /// <summary>
        /// Returns false when nothing is selected or when no flagged cells lie in the selected
        /// area; otherwise it deletes every found rectangle inside one transaction and returns
        /// true. The area is built in one of three ways. A column selection takes all rows and the
        /// first to last selected needle, with any gaps between them included. A row selection
        /// takes all needles and the first to last selected row. A cell selection takes the first
        /// unbroken run of rows that hold selected needles.
        /// </summary>
        public bool SuspendRowsDelete(IStateDataBase state)
        {
            if (!state.IsSelected)
            {
                return false;
            }
            int nrOfNeedles = state.NrOfNeedles;
            int nrOfRows = state.NrOfRows;
            // Calculate rectangle to delete suspend rows
            SuspendRect selectRect = new SuspendRect(-1, -1, -1, -1);
            if (state.IsNeedleColumnSelected)
            {
                selectRect.firstRow = 0;
                selectRect.lastRow = nrOfRows - 1;
                // Despite its name, the loop variable walks needle columns here.
                for (int row = 0; row < nrOfNeedles; row++)
                {
                    if (state.GetColumnByIndex(row).IsColumnSelected)
                    {
                        if (selectRect.firstCol == -1)
                        {
                            selectRect.firstCol = row;
                        }
                        selectRect.lastCol = row;
                    }
                }
            }
            else if (state.IsRowSelected)
            {
                selectRect.firstCol = 0;
                selectRect.lastCol = nrOfNeedles - 1;
                for (int row = 0; row < nrOfRows; row++)
                {
                    if (state.GetRowByIndex(row).IsRowSelected)
                    {
                        if (selectRect.firstRow == -1)
                        {
                            selectRect.firstRow = row;
                        }
                        selectRect.lastRow = row;
                    }
                }
            }
            else
            {
                // Cell selection. Example with selected needles in rows 3, 4, 5 and 8: rows 3 to 5
                // are used and the scan stops at row 6, so row 8 is ignored.
                for (int row = 0; row < nrOfRows; row++)
                {
                    INeedleDataSelection selection = state.GetRowByIndex(row).GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                    // A needle counts as selected when the Selection bit is set, whatever other
                    // SelectionKind bits it carries.
                    if (selection.Any(e => (e & SelectionKind.Selection) == SelectionKind.Selection))
                    {
                        if (selectRect.firstRow == -1)
                        {
                            selectRect.firstRow = row;
                            // The column range is taken from the first selected row only; later
                            // rows extend the rows but never the columns.
                            selectRect.firstCol = selection.IndexOf(e => (e & SelectionKind.Selection) == SelectionKind.Selection);
                            selectRect.lastCol = selection.LastIndexOf(e => (e & SelectionKind.Selection) == SelectionKind.Selection);
                        }
                        selectRect.lastRow = row;
                    }
                    else
                    {
                        // The first row without a selection after a run ends the scan.
                        if (selectRect.lastRow != -1)
                        {
                            break;
                        }
                    }
                }
            }
            // Each flag is scanned on its own, so one cell that carries both flags can end up in
            // an up rectangle and in a down rectangle.
            List<SuspendRect> upRect = CreateArrowRectangles(state, selectRect, FormFlags.BasicSuspendUp);
            List<SuspendRect> downRectList = CreateArrowRectangles(state, selectRect, FormFlags.BasicSuspendDown);
            // If neither scan found anything, no transaction is opened and the state is left as it
            // was.
            if (!upRect.Any() && !downRectList.Any())
            {
                return false;
            }
            // All deletions share one transaction with the delete-suspend-rows id, which is closed
            // after both loops.
            TransactionUnit transaction = new(TransactionId.Kw_Delete_Suspend_Rows, true);
            // Up-arrow rectangles are deleted before down-arrow rectangles.
            foreach (SuspendRect rectUp in upRect)
            {
                SuspendRowsDeleteWithUpArrow(state, rectUp);
            }
            foreach (SuspendRect rectDown in downRectList)
            {
                SuspendRowsDeleteWithDownArrow(state, rectDown);
            }
            transaction?.Close();
            return true;
        }

        /// <summary>
        /// Scans one row between firstCol and lastCol, inclusive, for suspend flags. isSuspendUp
        /// and isSuspendDown are ORed over every matching column, lastCol moves to each later
        /// match, and firstCol is set only while the result is not yet Defined. A row with no flags
        /// in range comes back with both columns at -1 and both flags false.
        /// </summary>
        private SuspendRow IsSuspendRow(IStateDataBase state, int rowNr, int firstCol, int lastCol)
        {
            IRowData rowData = state.GetRowByIndex(rowNr);
            FormFlags[] formFlags = state.GetRowByIndex(rowNr).GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).ToArray();
            SuspendRow suspendRow = new SuspendRow(rowNr, -1, -1, false, false);
            for (int col = firstCol; col <= lastCol; col++)
            {
                FormFlags formFlag = formFlags[col];
                // A flag counts only when all of its bits are set, so a value sharing just part of
                // the bits does not match.
                bool isSuspendUp = (formFlag & FormFlags.BasicSuspendUp) == FormFlags.BasicSuspendUp;
                bool isSuspendDown = (formFlag & FormFlags.BasicSuspendDown) == FormFlags.BasicSuspendDown;
                if (isSuspendUp || isSuspendDown)
                {
                    suspendRow.isSuspendUp |= isSuspendUp;
                    suspendRow.isSuspendDown |= isSuspendDown;
                    if (!suspendRow.Defined)
                    {
                        suspendRow.firstCol = col;
                    }
                    suspendRow.lastCol = col;
                }
            }
            return suspendRow;
        }

        /// <summary>
        /// Finds, for one layer, the first and last border-color needle of the nearest matching
        /// row. Layers are read from the main state at firstSelectionRow.RowIndex + suspendRow,
        /// while border keys are read from the element's own row at suspendRow. If no row of that
        /// layer is found, the result keeps the values set by Init.
        /// </summary>
        private BorderColor SearchBorderColorForKwLayer(bool toTop, int suspendRow, IStateDataBase patternElementState, IRowData firstSelectionRow, KwLayer kwLayer)
        {
            BorderColor borderColor = new();
            borderColor.Init();
            IStateDataBase mainState = firstSelectionRow.State;
            int borderColorRow = -1;
            if (toTop)// Search upward
            {
                // The upward walk is bounded by the element's row count, not by the main state's.
                for (; suspendRow < patternElementState.NrOfRows; suspendRow++)
                {
                    KwLayer rowKwLayer = firstSelectionRow.State.GetRowByIndex(firstSelectionRow.RowIndex + suspendRow).GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer.GetValueOrDefault(NoLayer);
                    if (rowKwLayer == kwLayer)
                    {
                        borderColorRow = suspendRow;
                        break;
                    }
                }
            }
            else// Suspend rows below to the first selected row, search downward
            {
                // The downward walk ends at row 0, the first row of the element.
                for (; suspendRow >= 0; suspendRow--)
                {
                    KwLayer rowKwLayer = firstSelectionRow.State.GetRowByIndex(firstSelectionRow.RowIndex + suspendRow).GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer.GetValueOrDefault(NoLayer);
                    if (rowKwLayer == kwLayer)
                    {
                        borderColorRow = suspendRow;
                        break;
                    }
                }
            }
            if (borderColorRow >= 0)
            {
                // A matching row exists; its form border keys are read from the element's state.
                INeedleDataFormBorderColorKey borderColors = patternElementState.GetRowByIndex(borderColorRow).GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey);
                // A key counts as set when it differs from Key16.Empty. A row with no set key
                // gives -1 for both positions, and the colors fall back to Key16.Empty.
                int firstPos = borderColors.IndexOf(e => e.Key != Key16.Empty.Key);
                int lastPos = borderColors.LastIndexOf(e => e.Key != Key16.Empty.Key);
                borderColor.firstPos = firstPos;
                borderColor.firstColor = firstPos >= 0 ? borderColors[firstPos] : Key16.Empty;
                borderColor.lastPos = lastPos;
                borderColor.lastColor = lastPos >= 0 ? borderColors[lastPos] : Key16.Empty;
            }
            return borderColor;
        }

        /// <summary>
        /// Collects, for one flag, rectangles of flagged cells inside selectRect. In each row it
        /// finds the first and last flagged column, cuts that span into unbroken runs and offers
        /// each run to the existing rectangles through Merge. A run that no rectangle takes becomes
        /// a new rectangle spanning all rows of the selection and the run's columns.
        /// </summary>
        private List<SuspendRect> CreateArrowRectangles(IStateDataBase state, SuspendRect selectRect, FormFlags flag)
        {
            List<SuspendRect> arrowRectList = new();
            for (int row = selectRect.firstRow; row <= selectRect.lastRow; row++)
            {
                IRowData rowData = state.GetRowByIndex(row);
                FormFlags[] formFlags = state.GetRowByIndex(row).GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).ToArray();
                int firstScanCol = -1;
                int lastScanCol = -1;
                // The first flagged column from the left starts the run scan; a row without one is
                // skipped.
                for (int col = selectRect.firstCol; col <= selectRect.lastCol; col++)
                {
                    if ((formFlags[col] & flag) == flag)
                    {
                        firstScanCol = col;
                        break;
                    }
                }
                if (firstScanCol != -1)
                {
                    // The last flagged column from the right bounds the run scan, so gaps after it
                    // are never looked at.
                    for (int col = selectRect.lastCol; col >= selectRect.firstCol; col--)
                    {
                        if ((formFlags[col] & flag) == flag)
                        {
                            lastScanCol = col;
                            break;
                        }
                    }
                    int firstCol = -1;
                    int entersRow = 0;
                    // Example with the flag in columns 2, 3, 4 and 7 and selected columns 0 to 9:
                    // at column 5 the run 2 to 4 is closed, and at column 7 the run 7 to 7 is
                    // closed because it is the last flagged column.
                    for (int col = firstScanCol; col <= lastScanCol; col++)
                    {
                        bool isFlag = (formFlags[col] & flag) == flag;
                        if (isFlag)
                        {
                            if (entersRow == 0) { firstCol = col; }
                            entersRow++;
                        }
                        // A run is closed either on a gap after flagged cells or on the last
                        // flagged column itself; entersRow is then reset for the next run.
                        if ((isFlag && col == lastScanCol) || (!isFlag && entersRow > 0))
                        {
                            // The run length counts its cells, so the end is firstCol + length -
                            // 1. Example: firstCol 2 with three cells ends at 4.
                            int lastCol = firstCol + entersRow - 1;
                            bool mergeHit = false;
                            for (int arrowRect = 0; arrowRect < arrowRectList.Count; arrowRect++)
                            {
                                // The first rectangle whose Merge returns true takes the run, and
                                // the search ends there.
                                if (arrowRectList[arrowRect].Merge(row, firstCol, lastCol))
                                {
                                    mergeHit = true;
                                    break;
                                }
                            }
                            if (!mergeHit)
                            {
                                // A new rectangle takes the selection's full row range rather than
                                // the current row.
                                arrowRectList.Add(new SuspendRect(selectRect.firstRow, selectRect.lastRow, firstCol, lastCol));
                            }
                            entersRow = 0;
                        }
                    }
                }
            }
            return arrowRectList;
        }

    }
}
