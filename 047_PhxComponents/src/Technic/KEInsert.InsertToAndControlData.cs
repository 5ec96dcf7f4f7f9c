/*
 * Copies knitting-element data from a source state into a destination state, position by position,
 * along with the per-row control data. InsertTo decides whether a protected free-border insert
 * replaces the plain one. InsertToInternal resets the per-call fields, picks the control data
 * kinds and works out the insert positions; for each position it inserts the needle data, then
 * copies control data from the source row to the destination row. The row-level
 * InsertControlDataTo walks controlDataKindsAll and merges, overwrites or marks destination values
 * by rules that depend on the kind. The racking helpers read and set the unknown marker on the
 * racking rear value.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic;

/// <summary>
/// Insert KE's by given line index or one by one
/// </summary>
internal partial class KEInsert : IKEInsert
{
    /// <summary>
    /// Inserts KeData into given KE-State
    /// </summary>
    /// <param name="ikeisData">Source KE's KEState of KE</param>
    /// <param name="insertCount">how often the KE-Data will be triggered</param>
    /// <param name="dataKindMask">Source KE's KEState-Rowtype</param>
    /// <param name="isActiveDrawing">Switch active drawing</param>
    /// <param name="edging">transparency behavior</param>
    public void InsertTo(IKEIStruct ikeisData, int insertCount, NeedleDataKind dataKindMask, bool isActiveDrawing = false, EdgingType edging = EdgingType.Exact)
    {
        // The protection check runs only outside technic mode and only with exact edging; every
        // other combination falls through to the unchecked insert below.
        if (!IsTechnicMode && edging == EdgingType.Exact)
        {
            // Protection is checked only while drawing is active, so a non-drawing call inserts
            // directly even when protected positions lie in range.
            if (isActiveDrawing)
            {
                  // isProctectionOpen => hier heißt "isProtection" nun "freePosition"
                var hasProtection = IsProtectionInRange(ikeisData, insertCount);
                if (hasProtection)
                {
                    // The protected insert fully replaces the plain insert, so the method returns
                    // here and InsertToInternal is not called.
                    InsertProtectedFreeBorderKe(ikeisData, insertCount, dataKindMask);
                    return;
                }
            }
        }
        //Insert KE data without checks
        InsertToInternal(ikeisData, insertCount, dataKindMask);
    }

    /// <summary>
    /// for Device and scripting
    /// Inserts KeData into given KE-State
    /// </summary>
    /// <param name="ikeisData">Source KE's KEState of KE</param>
    /// <param name="insertCount">how often the KE-Data will be triggered</param>
    /// <param name="dataKindMask">Source KE's KEState-Rowtype</param>
    public void InsertToInternal(IKEIStruct ikeisData, int insertCount, NeedleDataKind dataKindMask)
    {
        // If either state is missing, nothing is inserted and the per-call fields below keep their
        // values from the previous call.
        if (ikeisData.KEStateData == null || ikeisData.DestStateData == null)
        {
            return;
        }

        // These fields are shared state for one insert run and are reset before any insertion, so
        // results from an earlier run do not leak into this one.
        insertedRowList.Clear();

        HasKeAnyReferenceRow = false;

        ReferenzRowIdSrc = -1;

        ReferenzRowIdDest = -1;

        UseTransparency = ikeisData.UseTransparency;
        destIsKA = false;

        // The destination counts as the KA case only when it is a module arrangement state and has
        // no module data presenter.
        if (ikeisData.DestStateData.FindModulesDataPresenter() is not IModuleData
            && ikeisData.DestStateData is IModuleArrangementStateData)
        {
            destIsKA = true;
        }

        if (destIsKA)
        {
            // In the KA case the control data kinds are fixed to the racking rear value for every
            // position; otherwise cDK is replaced per source row further down.
            cDK = new[]
            {
                /* other version: ControlDataKind.KeID, */ ControlDataKind.RackingRearValue /* other version: , ControlDataKind.KeRotationAxisJump, ControlDataKind.KeEdge, ControlDataKind.KeDistr */
            }; // reine KE-Zeilen
            if (ikeisData.KETile != null && false /* other version: ModuleTypes.KePattern == ikeisData.KETile.ModuleType */)
            {
                // other version: cDK = cDK.Append(ControlDataKind.SewingLine).ToArray(); // für KE gemischte Strukturen/KE pattern are mixed rows
            }
        }

        // With transparency on, or with no assignment-list destination rows, the positions are
        // recalculated from the design; otherwise the positions already stored on the struct are
        // used as they are.
        if (UseTransparency || !HasAssignmentListDestinationRows(ikeisData))
        {
            // Technic mode wraps the single struct in a list and hands it to the list overload,
            // which then does the whole insertion.
            if (IsTechnicMode)
            {
                var ikeiList = new List<IKEIStruct> { ikeisData };
                InsertTo(ikeiList, insertCount, dataKindMask);
            }
            else
            {
                // The current position list is saved so that the positions computed by
                // CalculateKEIPositionsDesign serve only this insertion and are put back
                // afterwards.
                var t = ikeisData.KEIPosInsert;
                CalculateKEIPositionsDesign(ikeisData);
                // If the calculation leaves no position list, nothing is inserted, but the saved
                // list is still restored.
                if (ikeisData.KEIPosInsert != null)
                {
                    foreach (var dInsert in ikeisData.KEIPosInsert)
                    {
                        // Needle data is inserted first for the span from XYFrom to XYTo, then the
                        // control data of that source row is copied to the destination row.
                        InsertTo(ikeisData.KEStateData, ikeisData.DestStateData, dInsert.XYFrom, dInsert.XYTo, dInsert.SpanLength, insertCount, dataKindMask);
                        //für aktuelle Designzeile aus Ausgangs-KE holen
                        if (!destIsKA)
                        {
                            // Outside the KA case, the kinds to copy are those the source row
                            // itself uses, so each destination row gets exactly the control data
                            // present in its source row.
                            var rd = ikeisData.KEStateData.GetRowByIndex(dInsert.XYFrom.Y);
                            cDK = rd.UsedControlData;
                        }
                        // Control data is written with force on, so requested source values
                        // overwrite non-default destination values.
                        InsertControlDataTo(ikeisData.KEStateData, ikeisData.DestStateData, dInsert.XYFrom.Y, dInsert.XYTo.Y, cDK, true);
                    }
                }
                // Restores the list saved before the design calculation.
                ikeisData.KEIPosInsert = t;
            }
        }
        else
        {
            if (IsTechnicMode)
            {
                var ikeiList = new List<IKEIStruct> { ikeisData };
                InsertTo(ikeiList, insertCount, dataKindMask);
            }
            else
            {
                // In this branch no positions are calculated; the loop runs over whatever
                // KEIPosInsert already holds.
                foreach (var dInsert in ikeisData.KEIPosInsert)
                {
                    InsertTo(ikeisData.KEStateData, ikeisData.DestStateData, dInsert.XYFrom, dInsert.XYTo, dInsert.SpanLength, insertCount, dataKindMask);
                    //für aktuelle Designzeile aus Ausgangs-KE holen
                    if (!destIsKA)
                    {
                        var rd = ikeisData.KEStateData.GetRowByIndex(dInsert.XYFrom.Y);
                        cDK = rd.UsedControlData;
                    }
                    InsertControlDataTo(ikeisData.KEStateData, ikeisData.DestStateData, dInsert.XYFrom.Y, dInsert.XYTo.Y, cDK, true);
                }
            }
        }
    }

    /// <summary>
    /// Returns the design rows of a KE: for a Jacquard element module, the rows flagged as design
    /// rows; for any other source, one row per increasing visual row number.
    /// </summary>
    private static IList<IRowData> GetDesignRowsOfKe(IKEIStruct ikeisData)
    {
        IList<IRowData> rowsOfKe = null;
        if (ikeisData.KEStateData is IModuleStateData kePattern)
        {
            if (kePattern.Module.ModuleType == ModuleTypes.JacquardElement)
            {
                rowsOfKe = kePattern.Rows.Where(dRow => dRow.IsDesignRow).ToList();
            }
        }

        if (rowsOfKe == null)
        {
            //IS DESIGNROW of KAKE for PatternSize
            var cI = 0;
            // The counter keeps a row only when its visual row number is higher than the number of
            // rows kept so far. Example: visual numbers 1,1,2,3,3 keep the first, third and fourth
            // rows. The lambda updates cI, so it depends on Where running once per row in order.
            rowsOfKe = ikeisData.KEStateData.Rows.Where(i =>
            {
                if (cI < i.VisualRowNumber)
                {
                    cI++;
                    return true;
                }

                return false;
            }).ToList();
        }

        return rowsOfKe;
    }

    /// <summary>
    /// Inserts Control data into given KE-State
    /// </summary>
    /// <param name="srcRowData"></param>
    /// <param name="destRowData"></param>
    /// <param name="dataKinds"></param>
    /// <param name="isForceWriting"></param>
    /// <param name="hasSetUsed"></param>
    /// <param name="isSetNotCopiedCdKtoEmpty"></param>
    /// <param name="isCopyVisualRow"></param>
    public void InsertControlDataTo(IRowData srcRowData, IRowData destRowData, ControlDataKind[] dataKinds, bool isForceWriting, bool hasSetUsed = true, bool isSetNotCopiedCdKtoEmpty = false, bool isCopyVisualRow = false)
    {
        // The global switch turns off all control data copying, including the visual row copy
        // below.
        if (!DoInsertControlData)
        {
            return;
        }

        if (srcRowData == null || destRowData == null)
        {
            return;
        }

        // Machine data is used later only in technic mode, to skip kinds the machine does not
        // offer.
        var mc = destRowData.State.FindMachineData();
        var destPattern = false;
        if (hasSetUsed)
        {
            var stB = destRowData.State;
            if (false /* other version: stB.StateKind == StateKind.KnitOff || stB.StateKind == StateKind.Jacquard || stB.StateKind == StateKind.KaJac || stB.StateKind == StateKind.KaKe */)
            {
                if (false /* other version: stB.StateKind == StateKind.Jacquard || stB.StateKind == StateKind.KaJac */)
                {
                    destPattern = true;
                }
            }
        }

        // The visual row number is copied before any control data, whether or not any kind is
        // written afterwards.
        if (isCopyVisualRow)
        {
            destRowData.VisualRowNumber = srcRowData.VisualRowNumber;
        }

        // Maps each requested kind by its integer value for lookup; a kind listed twice in
        // dataKinds makes ToDictionary throw.
        var t4 = dataKinds.ToDictionary(i => (int)i, i => i);
        // Every kind in controlDataKindsAll is visited, not just the requested ones, so the else
        // branch below can also mark destination kinds that were not requested.
        foreach (var cdk in controlDataKindsAll)
        {
            if (cdk != (ControlDataKind)0 /* ControlDataKind.UNDEFINED (other version; 0 is "no control data kind" here) */)
            {
                // In technic mode a kind is skipped when machine data exists and reports it
                // unavailable; outside technic mode all kinds are processed.
                if ((IsTechnicMode && (mc == null || mc.IsControlDataAvailable(cdk))) || !IsTechnicMode)
                {
                    IControlDataBaseRw writeControlDataKind = null;
                    var destCdkData = destRowData.GetOrDefault(cdk).PhxClone() as IControlDataBaseRw;
                    // Only requested kinds get a source value; for any other kind
                    // writeControlDataKind stays null, and the kind goes to the empty-value
                    // handling at the end.
                    if (t4.TryGetValue((int)cdk, out var sourceCdk))
                    {
                        writeControlDataKind = srcRowData.GetOrDefault(sourceCdk).PhxClone() as IControlDataBaseRw;
                    }

                    if (writeControlDataKind != null && destCdkData != null)
                    {
                        // A source value is copied only when it differs from the default, or when
                        // it is a racking '?' marker, and only when it is not transparent.
                        if ((!srcRowData.IsDefault(sourceCdk) || IsRackingQuestionMark(cdk, srcRowData)) && !writeControlDataKind.IsTransparent)
                        {
                            var t3 = destCdkData as IControlDataRackingRearValueRw;
                            if (cdk == ControlDataKind.YcPreset)
                            {
                                if (destCdkData is IControlDataYcPresetRw dcdkt && writeControlDataKind is IControlDataYcPresetRw srct)
                                {
                                    // With force writing, or when the destination preset is still
                                    // default, each preset field set in the source overwrites the
                                    // destination field.
                                    if (isForceWriting || destRowData.IsDefault(sourceCdk))
                                    {
                                        //überschreiben
                                        var cdkset = false;
                                        // A field is taken only when the source has it as non-null
                                        // and, for the instructions and border position, not equal
                                        // to the enum default. An offset is copied only together
                                        // with its own instruction or border position.
                                        if (srct.IsSwing.HasValue)
                                        {
                                            dcdkt.IsSwing = srct.IsSwing;
                                            cdkset = true;
                                        }

                                        if (srct.ClampInstruction != null)
                                        {
                                            if (srct.ClampInstruction != default(ClampInstruction))
                                            {
                                                dcdkt.SetClampInstruction((ClampInstruction)srct.ClampInstruction);
                                                cdkset = true;
                                                if (srct.ClampOffsetRows != null)
                                                {
                                                    dcdkt.SetClampOffsetRows(srct.ClampOffsetRows.Value);
                                                }
                                            }
                                        }

                                        if (srct.ClampOpenInstruction != null)
                                        {
                                            if (srct.ClampOpenInstruction != default(ClampInstruction))
                                            {
                                                dcdkt.SetClampOpenInstruction((ClampInstruction)srct.ClampOpenInstruction);
                                                cdkset = true;
                                                if (srct.ClampOpenOffsetRows != null)
                                                {
                                                    dcdkt.SetClampOpenOffsetRows(srct.ClampOpenOffsetRows.Value);
                                                }
                                            }
                                        }

                                        if (srct.YcBorderPos != null)
                                        {
                                            if (srct.YcBorderPos != default(IControlDataEnums.YCBorderPos))
                                            {
                                                dcdkt.SetYcBorderPos((IControlDataEnums.YCBorderPos)srct.YcBorderPos);
                                                cdkset = true;
                                                if (srct.YcBorderPosOffsetNeedle != null)
                                                {
                                                    dcdkt.SetYcBorderPosOffsetNeedle(srct.YcBorderPosOffsetNeedle.Value);
                                                }
                                            }
                                        }

                                        // The destination is written back only if at least one
                                        // field was taken, so a source with nothing set leaves the
                                        // row unchanged.
                                        if (cdkset)
                                        {
                                            destRowData.Set(cdk, dcdkt);
                                        }
                                    }
                                    else
                                    {
                                        // nur leere Einträge übernehmen
                                        var swingSet = false;
                                        // Without force, only destination fields that are null or
                                        // default are filled. Example: if the destination already
                                        // has a clamp instruction and the source sets a clamp
                                        // instruction and a border position, only the border
                                        // position and its offset needle are taken.
                                        if (dcdkt.IsSwing == null)
                                        {
                                            if (srct.IsSwing != null)
                                            {
                                                dcdkt.IsSwing = srct.IsSwing;
                                                swingSet = true;
                                            }
                                        }

                                        if (dcdkt.ClampInstruction == null || dcdkt.ClampInstruction == default(ClampInstruction))
                                        {
                                            if (srct.ClampInstruction != null)
                                            {
                                                if (srct.ClampInstruction != default(ClampInstruction))
                                                {
                                                    dcdkt.SetClampInstruction((ClampInstruction)srct.ClampInstruction);
                                                    swingSet = true;
                                                    if (srct.ClampOffsetRows != null)
                                                    {
                                                        dcdkt.SetClampOffsetRows((ushort)srct.ClampOffsetRows);
                                                    }
                                                }
                                            }
                                        }

                                        if (dcdkt.ClampOpenInstruction == null || dcdkt.ClampOpenInstruction == default(ClampInstruction))
                                        {
                                            if (srct.ClampOpenInstruction != null)
                                            {
                                                if (srct.ClampOpenInstruction != default(ClampInstruction))
                                                {
                                                    dcdkt.SetClampOpenInstruction((ClampInstruction)srct.ClampOpenInstruction);
                                                    swingSet = true;
                                                    if (srct.ClampOpenOffsetRows != null)
                                                    {
                                                        dcdkt.SetClampOpenOffsetRows((ushort)srct.ClampOpenOffsetRows);
                                                    }
                                                }
                                            }
                                        }

                                        if (dcdkt.YcBorderPos == null || dcdkt.YcBorderPos == default(IControlDataEnums.YCBorderPos))
                                        {
                                            if (srct.YcBorderPos != null)
                                            {
                                                if (srct.YcBorderPos != default(IControlDataEnums.YCBorderPos))
                                                {
                                                    dcdkt.SetYcBorderPos((IControlDataEnums.YCBorderPos)srct.YcBorderPos);
                                                    swingSet = true;
                                                    if (srct.YcBorderPosOffsetNeedle != null)
                                                    {
                                                        dcdkt.SetYcBorderPosOffsetNeedle((ushort)srct.YcBorderPosOffsetNeedle);
                                                    }
                                                }
                                            }
                                        }

                                        if (swingSet)
                                        {
                                            destRowData.Set(cdk, dcdkt);
                                        }
                                    }
                                }
                            }
                            else if (cdk == ControlDataKind.SintralPrint)
                            {
                                // Print entries are merged: every key of the source is added to
                                // the destination set instead of replacing it.
                                if (destRowData.GetOrDefault<IControlDataSintralPrint>(cdk).PhxClone() is IControlDataSintralPrintRw
                                    destCdkus)
                                {
                                    foreach (var setu in srcRowData.GetOrDefault<IControlDataSintralPrint>(cdk).Keys)
                                    {
                                        destCdkus.Add(setu);
                                    }

                                    destRowData.Set(cdk, destCdkus);
                                }
                            }
                            else if ((ControlDataKind.RackingRearValue != cdk && destCdkData.IsAuto)
                                     || (t3 != null && t3.IsUnknown) || isForceWriting || destRowData.IsDefault(sourceCdk))
                            {
                                // Is CKD auto or are we forced to override
                                destCdkData = writeControlDataKind;
                                if (destPattern && ControlDataKind.RackingRearValue == cdk)
                                {
                                    //Pattern
                                    if (destCdkData is IControlDataRackingRearValueRw destr)
                                    {
                                        if (1 == (int)destr.RackingRelationInstruction.GetValueOrDefault())
                                        {
                                            destr.SetRackingRelationInstruction(0);
                                            destCdkData = destr;
                                        }
                                    }
                                }

                                destRowData.Set(cdk, destCdkData);
                            }
                        }
                    }
                    else
                    {
                        // insert default values if kce and isAuto = false
                        if (isSetNotCopiedCdKtoEmpty)
                        {
                            // When requested, kinds that were not copied are reset: racking gets
                            // the unknown marker and every other kind becomes auto.
                            if (ControlDataKind.RackingRearValue == cdk)
                            {
                                if (destCdkData is IControlDataRackingRearValueRw t3)
                                {
                                    t3.IsUnknown = true;
                                    destRowData.Set(cdk, t3);
                                }
                            }
                            else
                            {
                                destCdkData.IsAuto = true;
                                destRowData.Set(cdk, destCdkData);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Inserts Control data into given KE-State
    /// </summary>
    /// <param name="srcStateData"></param>
    /// <param name="destStateData"></param>
    /// <param name="srcRow"></param>
    /// <param name="destRow"></param>
    /// <param name="dataKinds"></param>
    /// <param name="isForceWriting"></param>
    /// <param name="hasSetUsed"></param>
    /// <param name="isSetNotCopiedCdKtoEmpty"></param>
    /// <param name="isCopyVisualRow"></param>
    public void InsertControlDataTo(IStateDataBase srcStateData, IStateDataBase destStateData, int srcRow, int destRow,
        ControlDataKind[] dataKinds, bool isForceWriting, bool hasSetUsed = true, bool isSetNotCopiedCdKtoEmpty = false, bool isCopyVisualRow = false)
    {
        // Resolves both rows by index and delegates to the row overload, which repeats the switch
        // and null checks.
        if (!DoInsertControlData)
        {
            return;
        }

        InsertControlDataTo(srcStateData.GetRowByIndex(srcRow), destStateData.GetRowByIndex(destRow), dataKinds,
            isForceWriting, hasSetUsed, isSetNotCopiedCdKtoEmpty, isCopyVisualRow);
    }

    /// <summary>
    /// Determines if the given ControlDataKind is Racking and if it is set as ?
    /// </summary>
    /// <param name="cdk">the KE-Value we want to test</param>
    /// <param name="rowData">the KE-Data source row</param>
    /// <returns>true a ?-value is encountered  false all other cases</returns>
    public bool IsRackingQuestionMark(ControlDataKind cdk, IRowData rowData)
    {
        // True only for the racking rear value kind, and only when the row holds such a value
        // marked unknown; a null row or any other kind gives false.
        if (ControlDataKind.RackingRearValue == cdk)
        {
            if (rowData != null)
            {
                var t3 = rowData.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                var t4 = t3 as IControlDataRackingRearValue;
                if (t3 != null && t4.IsUnknown)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Set the ?-marker if than not alraedy assigned.
    /// </summary>
    /// <param name="rowData">the source row that should be modified</param>
    public void SetRackingQuestionMark(IRowData rowData)
    {
        // Sets the marker on the writeable racking value and stores it back; if GetWriteable gives
        // no writeable racking value, the row is left unchanged.
        if (rowData.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue)
                .GetWriteable() is IControlDataRackingRearValueRw t3)
        {
            t3.IsUnknown = true;
            rowData.Set(ControlDataKind.RackingRearValue, t3);
        }
    }
}
