/*
 * Plans yarn-carrier clamping and border positions for each cp colour and carrier colour in
 * colorFieldsWithGap. ProcessCPT makes two passes per carrier. The first writes border-position
 * and clamp-open instructions into the rows' Ycs data. The second works out clamp target rows and
 * merges them into clampRowList through AddToClampList. Every refusal is logged as a pin position
 * plus a row search expression in one of several paired conflict lists. The comparisons only see
 * clampRowList entries that already exist when ProcessCPT runs, such as those marked
 * isFromControlColumn. GetEndOfColorField and GetCPTColor are lookups over the field dictionary
 * and the colour tables.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using Phx.Components.Technic.Messages;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitClamp : ProcessUnitTechnicBase, IProcessUnitClamp
    {
        /// <summary>
        /// Clamp kind, clamp offsets, clamp-open mode and border instruction are read once per cp
        /// colour from tableCp. The same settings then apply to every carrier colour and field
        /// below it. doClamp only gates the second pass; the first pass always runs.
        /// </summary>
        private void ProcessCPT(bool doClamp)
        {
            var tableCycle = this.PatternProject.TableCycle;

            foreach (var cplColor in this.colorFieldsWithGap.Keys)
            {
                var cp = this.tableCp[cplColor];

                var clampKind = cp.Clamp.GetKind();
                var clampOffsetRows = cp.Clamp.GetRowOffset();
                var clampOpenOffsetRows = cp.Clamp.GetOpenRowOffset();
                var clampOpen = cp.Clamp.GetOpen();

                var startUnlockPosAndOffsetInstruction = cp.Additional.GetYcBorderPosInstruction();
                var yccropNeedleOffset = cp.Additional.GetYcBorderPosNeedleOffset();

                foreach (var ycColor in this.colorFieldsWithGap[cplColor].Keys)
                {
                    foreach (var field in this.colorFieldsWithGap[cplColor][ycColor])
                    {
                        // Both flags stay false when either float-and-lock bound is null, so every
                        // field then counts as outside that range. Example: with bounds 10 and 20,
                        // a field on rows 15..25 gives between true (it begins inside) and atEnd
                        // false (it ends at 25).
                        bool atEnd = false, between = false;

                        if (this.lastFloatAndLockRow != null && this.firstFloatAndLockRow != null)
                        {
                            between = field.rowBegin.RowIndex >= this.firstFloatAndLockRow.RowIndex && !(field.rowBegin.RowIndex > this.lastFloatAndLockRow.RowIndex);
                            atEnd = field.rowEnd.RowIndex >= this.firstFloatAndLockRow.RowIndex && !(field.rowEnd.RowIndex > this.lastFloatAndLockRow.RowIndex);
                        }

                        // Border positions are written on the field's end row, and only when that
                        // end row lies outside the float-and-lock range. Instructions other than
                        // WPos and SenPos leave the row untouched.
                        if (!atEnd && (startUnlockPosAndOffsetInstruction == YcBorderPosInstruction.WPos || startUnlockPosAndOffsetInstruction == YcBorderPosInstruction.SenPos))
                        {
                            var currentField = field.rowEnd;
                            var ctr = currentField.GetOrDefault<IControlDataYcPreset>(ControlDataKind.YcPreset);
                            // The edited Ycs data is stored back with Set only when no preset
                            // conflict is found for the row.
                            var ycs = currentField.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();

                            var yc = (IControlDataYcRw)ycs.GetYC(field.ycColor);

                            var hasConflict = false;
                            bool senBorderConflict = false;

                            if (startUnlockPosAndOffsetInstruction == YcBorderPosInstruction.SenPos)
                            {
                                yc.BorderPos = IControlDataEnums.YCBorderPos.SenPos;

                                // A SenPos setting clashes with a preset that is explicit (neither
                                // auto nor transparent), defined, and names any border position
                                // other than SenPos.
                                if (!ctr.IsAuto && !ctr.IsTransparent && ctr.YcBorderPos != IControlDataEnums.YCBorderPos.Undefined &&
                                    ctr.YcBorderPos != IControlDataEnums.YCBorderPos.SenPos)
                                {
                                    hasConflict = true;
                                }
                            }
                            else
                            {
                                yc.BorderPos = IControlDataEnums.YCBorderPos.WPos;
                                // The unchecked cast keeps only the low 8 bits of the offset. For
                                // example, 300 becomes 44 and -1 becomes 255.
                                yc.BorderPosOffsetNeedle = unchecked((byte)yccropNeedleOffset);

                                // For WPos, an explicit defined preset is accepted only when it is
                                // also WPos with the same needle offset. A preset of WPos with
                                // offset 3 against a setting of 5 is a conflict, and so is any
                                // other border position.
                                if (!ctr.IsAuto && !ctr.IsTransparent && ctr.YcBorderPos != IControlDataEnums.YCBorderPos.Undefined)
                                {
                                    if (ctr.YcBorderPos == IControlDataEnums.YCBorderPos.WPos)
                                    {
                                        if (ctr.YcBorderPosOffsetNeedle.Value != yccropNeedleOffset)
                                        {
                                            senBorderConflict = true;
                                        }
                                    }
                                    else
                                    {
                                        senBorderConflict = true;
                                    }
                                }
                            }

                            // A conflict adds the row to both the pin-position list and the search
                            // list, so the two lists grow in step. The row keeps its previous Ycs
                            // data.
                            if (hasConflict || senBorderConflict)
                            {
                                this.senBorderConflictPinPositions.Add((null, currentField.RowId, ControlDataKind.YcPreset));
                                this.senBorderConflictList.Add(this.searchSyntaxGenerator.SearchRowById(currentField.RowId));
                            }
                            else
                            {
                                currentField.Set(ControlDataKind.Ycs, ycs);
                            }
                        }

                        // Clamp-open instructions are placed only for fields that do not begin
                        // inside the float-and-lock range, and only in the ClampOpenAfterRows
                        // mode.
                        if (!between && clampOpen == ClampOpen.ClampOpenAfterRows)
                        {
                            var rClampOpenRow = field.rowBegin;


                            // A field beginning before the last float-and-lock row has its target
                            // moved to the first row after that bound where this carrier appears
                            // again. Example: with the bound at 20 and a field on 5..30, a carrier
                            // first seen at 23 gives row 23. If it is never seen, the scan ends on
                            // row 30. If the bound is at or past the field end, the loop does not
                            // run and the field's begin row stays the target.
                            if (this.lastFloatAndLockRow != null && rClampOpenRow.RowIndex < this.lastFloatAndLockRow.RowIndex)
                            {
                                for (int i = this.lastFloatAndLockRow.RowIndex + 1; i <= field.rowEnd.RowIndex; i++)
                                {
                                    rClampOpenRow = this.State.GetRowByIndex(i);

                                    if (rClampOpenRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).Any(x => x.YcColorKey.Key == field.ycColor.Key))
                                    {
                                        break;
                                    }
                                }
                            }


                            var ciBor = rClampOpenRow.GetOrDefault<IControlDataYcPreset>(ControlDataKind.YcPreset);
                            var hasConflict = false;

                            if (true /* other version: ciBor.ClampOpenInstruction != ClampInstruction.Char_H */ && true /* other version: ciBor.ClampOpenInstruction != ClampInstruction.Char_G */ && true /* other version: ciBor.ClampOpenInstruction != ClampInstruction.Char_I */)
                            {
                                var ycs = rClampOpenRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                                var yc = (IControlDataYcRw)ycs.GetYC(field.ycColor);

                                if (yc != null)
                                {
                                    // The instruction is written unless the carrier already
                                    // carries a clamp instruction on a row listed in
                                    // rowsFloatLock. A null Yc, meaning the carrier is not on that
                                    // row, leaves the row unchanged.
                                    if (!(yc.Clamp != ClampInstruction.Undefined && this.rowsFloatLock.Contains(rClampOpenRow)))
                                    {
                                        yc.Clamp = ClampInstruction.ClampOpenAfterRows;
                                        yc.ClampOffsetRow = unchecked((byte)clampOpenOffsetRows);

                                        rClampOpenRow.Set(ControlDataKind.Ycs, ycs);
                                    }
                                }
                            }
                            else if (true /* other version: ciBor.ClampInstruction != ClampInstruction.Char_G */ ||
                                (ciBor.ClampOpenOffsetRows.HasValue && ciBor.ClampOpenOffsetRows.Value != clampOpenOffsetRows))
                            {
                                hasConflict = true;
                            }

                            if (hasConflict)
                            {
                                this.clampOpenConflictPinPositions.Add((null, rClampOpenRow.RowId, ControlDataKind.YcPreset));
                                this.clampOpenConflictList.Add(this.searchSyntaxGenerator.SearchRowById(rClampOpenRow.RowId));
                            }
                        }
                    }

                    // With doClamp false, clamp rows are still computed for comb-thread cp
                    // colours, unless the configuration disables clamping after knit-in.
                    if (!doClamp && (!this.IsCombThreadColor(cplColor) || this.Configuration.IsClampingDisableAfterKnitIn))
                    {
                        continue;
                    }

                    foreach (var field in this.colorFieldsWithGap[cplColor][ycColor])
                    {
                        var processClampOnOneField = false;
                        var separateRowRequired = false;

                        // Clamp rows are computed here for Automatic and ClampOnStartEnd. The
                        // target starts as the field's own end row.
                        if (clampKind == ClampKind.Automatic || false /* other version: clampKind == ClampKind.ClampOnColorFieldEnd */ || clampKind == ClampKind.ClampOnStartEnd)
                        {
                            var clampField = field;
                            var clampRow = clampField.rowEnd;

                            if (clampKind == ClampKind.Automatic || clampKind == ClampKind.ClampOnStartEnd)
                            {
                                // For Automatic and ClampOnStartEnd only the carrier's last field is
                                // clamped, once; processClampOnOneField ends the loop after the
                                // first handled field.
                                clampField = this.colorFieldsWithGap[cplColor][ycColor].Last();
                                processClampOnOneField = true;

                                clampRow = clampField.rowEnd;

                                if (clampKind == ClampKind.Automatic && this.lastYcRows.ContainsKey(ycColor))
                                {
                                    // For Automatic, the clamp is skipped when the last field does not
                                    // end on the carrier's recorded last row.
                                    if (clampField.rowEnd != this.lastYcRows[ycColor])
                                    {
                                        continue;
                                    }
                                }

                                if (clampKind == ClampKind.ClampOnStartEnd)
                                {
                                    // For ClampOnStartEnd, a missing last start row, or a field
                                    // that begins after it, stops clamping for all remaining
                                    // fields of this carrier.
                                    if (this.lastStartRow == null)
                                    {
                                        break;
                                    }

                                    if (field.rowBegin.RowIndex > this.lastStartRow.RowIndex)
                                    {
                                        break;
                                    }

                                    var hasMemberOfYccSoon = false;
                                    var r = this.lastStartRow;

                                    // The loop walks forward from the last start row and stops
                                    // only at the first knit row after it.
                                    do
                                    {
                                        r = this.State.GetNextRow(r);
                                    }
                                    while (!r.IsKnitRow);

                                    // If the next knit row already uses this carrier, clamping at
                                    // the start row is refused. It is logged against the start row
                                    // as a carrier that knits soon.
                                    if (r.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).Any(a => a.YcColorKey.Key == ycColor.Key))
                                    {
                                        this.ycKnitsSoonPinPositions.Add((null, this.lastStartRow.RowId, ControlDataKind.YcPreset));
                                        this.ycKnitsSoonList.Add(this.searchSyntaxGenerator.SearchRowById(this.lastStartRow.RowId));

                                        hasMemberOfYccSoon = true;
                                    }

                                    if (hasMemberOfYccSoon)
                                    {
                                        break;
                                    }

                                    // The clamp moves to the last start row. A separate row is
                                    // needed unless the field ends exactly there: a field end of
                                    // 40 with the start row at 40 gives false, and 38 gives true.
                                    clampRow = this.lastStartRow;

                                    separateRowRequired = !(clampField.rowEnd.RowIndex == this.lastStartRow.RowIndex);
                                }
                            }

                            // A positive offset always asks for a separate row. The target becomes
                            // the row at the index returned by GetVRowOffset for the current
                            // target and the offset.
                            if (clampOffsetRows > 0)
                            {
                                separateRowRequired = true;
                                var virtualOffsetRow = this.GetVRowOffset(clampRow.RowIndex, clampOffsetRows);

                                clampRow = this.State.GetRowByIndex(virtualOffsetRow);
                                var hasMemberOfYccAlready = false;

                                // Every row after the field end, up to and including the offset
                                // target, is checked. If this carrier knits in any of them, the
                                // clamp would fall after the yarn is used again, so the field is
                                // logged as "already knits" and skipped.
                                for (int i = clampField.rowEnd.RowIndex + 1; i <= clampRow.RowIndex; i++)
                                {
                                    var yccInRow = this.State.GetRowByIndex(i).GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);

                                    if (yccInRow.Any(a => a.YcColorKey.Key == clampField.ycColor.Key))
                                    {
                                        this.ycKnitsAlreadyPinPositions.Add((null, clampField.rowEnd.RowId, ControlDataKind.YcPreset));
                                        this.ycKnitsAlreadyList.Add(this.searchSyntaxGenerator.SearchRowById(clampField.rowEnd.RowId));

                                        hasMemberOfYccAlready = true;

                                        break;
                                    }
                                }

                                if (hasMemberOfYccAlready)
                                {
                                    continue;
                                }
                            }
                            else if (clampKind == ClampKind.Automatic)
                            {
                                // Without an offset, an Automatic clamp needs a separate row when any
                                // switchable cycle on the end row is not complete for this
                                // carrier, or when the end row is row 0.
                                var cycleIds = clampField.rowEnd.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys;

                                // Only cycles that exist in the table's cycle list and are
                                // switchable are checked. The position and feeder values returned
                                // by IsYcCompleteInCycle are not used here.
                                if (cycleIds.Any())
                                {
                                    foreach (var cycID in cycleIds)
                                    {
                                        if (tableCycle.ContainsKey(cycID))
                                        {
                                            var cycle = tableCycle[cycID];

                                            if (this.IsSwitchableCycle(cycle))
                                            {
                                                var yarnFeederKey = (Key16)0;
                                                var currentYCPosInCycle = 0;
                                                var nextYCPosInCycle = 0;

                                                // The first row of the pattern is recognised by
                                                // comparing the row with the object at index 0.
                                                if ((clampField.rowEnd == this.State.GetRowByIndex(0)) ||
                                                    this.IsYcCompleteInCycle(clampField.rowEnd, clampField.ycColor, ref currentYCPosInCycle,
                                                    ref nextYCPosInCycle, ref yarnFeederKey) == false)
                                                {
                                                    separateRowRequired = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            var anyConflict = false;

                            // Compare with clamp rows that came from the control column for the
                            // same carrier. An identical entry means nothing needs to be added.
                            // The same field with another target is recorded, except for an Automatic
                            // clamp that targets the last start row, and it blocks the plan when
                            // that target is not before the field end. An earlier field clamped
                            // beyond this target is recorded and blocks the plan.
                            foreach (var cv in this.clampRowList)
                            {
                                if (cv.isFromControlColumn && cv.ycColor.Key == clampField.ycColor.Key)
                                {
                                    // A control-column entry for the same field end and the same
                                    // target stops the search, and this field adds nothing.
                                    if (cv.colorFieldRow.RowIndex == clampField.rowEnd.RowIndex && cv.rowDest.RowIndex == clampRow.RowIndex)
                                    {
                                        anyConflict = true;
                                        break;
                                    }

                                    if (cv.colorFieldRow.RowIndex == clampField.rowEnd.RowIndex && cv.rowDest.RowIndex != clampRow.RowIndex)
                                    {
                                        //return mem element rowclamp conflict
                                        if (clampKind != ClampKind.Automatic || cv.rowDest != this.lastStartRow)
                                        {
                                            this.clampConflictPinPositions.Add((null, cv.colorFieldRow.RowId, ControlDataKind.YcPreset));
                                            this.clampConflictList.Add(this.searchSyntaxGenerator.SearchRowById(cv.colorFieldRow.RowId));
                                        }

                                        // Example: the control column clamps the field ending at
                                        // 45 onto row 50, while this pass computed 48. The entry
                                        // is logged, and because 50 is not before 45 the computed
                                        // clamp is dropped.
                                        if (cv.rowDest.RowIndex >= clampField.rowEnd.RowIndex)
                                        {
                                            anyConflict = true;
                                            break;
                                        }
                                    }

                                    // Example: an earlier field ending at 30 is clamped by the
                                    // control column onto row 60, while this field's target is 55.
                                    // The earlier clamp would overlap this one, so it is logged
                                    // and the plan is dropped.
                                    if (cv.colorFieldRow.RowIndex < clampField.rowEnd.RowIndex && cv.rowDest.RowIndex > clampRow.RowIndex)
                                    {
                                        this.clampConflictPinPositions.Add((null, cv.colorFieldRow.RowId, ControlDataKind.YcPreset));
                                        this.clampConflictList.Add(this.searchSyntaxGenerator.SearchRowById(cv.colorFieldRow.RowId));

                                        anyConflict = true;
                                        break;
                                    }
                                }
                            }

                            if (!anyConflict)
                            {
                                var hasCTRConflict = false;
                                var ctr = clampField.rowEnd.GetOrDefault<IControlDataYcPreset>(ControlDataKind.YcPreset);

                                if (false /* other version: ctr.ClampInstruction == ClampInstruction.Char_C */ || false /* other version: ctr.ClampInstruction == ClampInstruction.Char_D */ ||
                                    false /* other version: ctr.ClampOpenInstruction == ClampInstruction.Char_H */ || (false /* other version: ctr.ClampOpenInstruction == ClampInstruction.Char_G */ && ctr.ClampOpenOffsetRows.Value <= clampOffsetRows))
                                {
                                    this.clampConflictPinPositions.Add((null, clampField.rowEnd.RowId, ControlDataKind.YcPreset));
                                    this.clampConflictList.Add(this.searchSyntaxGenerator.SearchRowById(clampField.rowEnd.RowId));

                                    hasCTRConflict = true;
                                }

                                if (!hasCTRConflict)
                                {
                                    // Inlay carriers without a separate row get their clamp moved
                                    // to the following row, which then counts as separate.
                                    if (!separateRowRequired)
                                    {
                                        if (IsInlayType(this.tableYc[clampField.ycColor].YarnCarrierType))
                                        {
                                            clampRow = this.State.GetNextRow(clampRow);
                                            separateRowRequired = true;
                                        }

                                        // The technic colour is looked up by the loop's carrier
                                        // colour key. A carrier assigned from a Sintral function
                                        // always needs a separate row.
                                        var item = this.tableYc.TableTechnicColor.FirstOrDefault(x => x.AssignedYarnCarrierKey.Key == ycColor.Key);

                                        if (item != null && item.IsFromSintralFunction)
                                        {
                                            separateRowRequired = true;
                                        }
                                    }

                                    // For any field but the last of this carrier, a target inside
                                    // rowsFloatLock stops the clamp from being added.
                                    if (clampField != this.colorFieldsWithGap[cplColor][ycColor].Last() && this.rowsFloatLock.Contains(clampRow))
                                    {
                                        hasCTRConflict = true;
                                    }

                                    if (!hasCTRConflict)
                                    {
                                        // The new entry is merged rather than appended, so a clamp
                                        // on a row that already holds this carrier's clamp does
                                        // not make a second entry.
                                        var cv = new ClampRow
                                        {
                                            ycColor = clampField.ycColor,
                                            designColor = clampField.designColor,
                                            rowDest = clampRow,
                                            colorFieldRow = clampField.rowEnd,
                                            separateRowRequired = separateRowRequired
                                        };

                                        this.AddToClampList(cv);
                                    }
                                }
                            }
                        }

                        // NotClamp forbids clamping, so every control-column clamp for this
                        // carrier is logged as a conflict.
                        if (clampKind == ClampKind.NotClamp)
                        {
                            foreach (var ct in this.clampRowList)
                            {
                                if (ct.isFromControlColumn && ct.ycColor.Key == field.ycColor.Key)
                                {
                                    this.clampConflictPinPositions.Add((null, ct.colorFieldRow.RowId, ControlDataKind.YcPreset));
                                    this.clampConflictList.Add(this.searchSyntaxGenerator.SearchRowById(ct.colorFieldRow.RowId));
                                }
                            }
                        }

                        // ClampEndPattern only allows clamping on the last row before cast-off.
                        // Control-column clamps for this carrier on any other row are logged
                        // against the field's end row.
                        if (clampKind == ClampKind.ClampEndPattern)
                        {
                            var ycTyp = this.tableYc[field.ycColor].YarnCarrierType;

                            foreach (var clampRow in this.clampRowList)
                            {
                                if (clampRow.isFromControlColumn && clampRow.ycColor.Key == field.ycColor.Key && clampRow.rowDest.RowIndex != this.lastRowBeforeCastOff.RowIndex)
                                {
                                    this.clampConflictPinPositions.Add((null, field.rowEnd.RowId, ControlDataKind.YcPreset));
                                    this.clampConflictList.Add(this.searchSyntaxGenerator.SearchRowById(field.rowEnd.RowId));
                                }
                            }

                            // Clamps for devoré or flex-ply front systems and for inlay carriers
                            // are added on the last row before cast-off, always as a separate row.
                            // If that row is unknown, nothing is added.
                            if (this.isDevoreOnFrontSystemOrFlexPly || IsInlayType(ycTyp))
                            {
                                if (this.lastRowBeforeCastOff != null)
                                {
                                    var clampRow = new ClampRow
                                    {
                                        ycColor = field.ycColor,
                                        designColor = field.designColor,
                                        rowDest = this.lastRowBeforeCastOff,
                                        colorFieldRow = field.rowEnd,
                                        separateRowRequired = true
                                    };

                                    this.AddToClampList(clampRow);
                                }
                            }
                        }

                        // Automatic and ClampOnStartEnd set this flag after handling the carrier's
                        // last field, so the remaining fields are not visited.
                        if (processClampOnOneField)
                        {
                            break;
                        }
                    }
                }
            }
        }

        // es wird ein IRowData als return geliefert, abh. von der angegebene cpl-, ycFarbe und Reihenab/teilung
        // --> innerhalb der Reihenabteilung farbe nicht gefunden wird, wird null geliefert
        //berücksichtigt aber keine Clamps oder Openclamps
        private IRowData GetEndOfColorField(Dictionary<Key16, Dictionary<Key16, List<colorField>>> colorFields, Key16 cptColor, Key16 ycColor, IRowData row)
        {
            if (!colorFields.ContainsKey(cptColor))
            {
                return null;
            }

            if (!colorFields[cptColor].ContainsKey(ycColor))
            {
                return null;
            }

            // The first field whose inclusive row range holds the row gives the result. Example:
            // with fields on 5..9 and 12..20, row 14 returns row 20, and row 10 returns null.
            foreach (var cf in colorFields[cptColor][ycColor])
            {
                if (row.RowIndex >= cf.rowBegin.RowIndex && row.RowIndex <= cf.rowEnd.RowIndex)
                {
                    return cf.rowEnd;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps the carrier colour of a Yc entry to the matching design colour key, going through
        /// the plating and multi-system tables by position. The key type of the design colour picks
        /// one of three lookups.
        /// </summary>
        private Key16 GetCPTColor(IControlDataYcRw yc)
        {
            var tabTp = this.PatternProject.TablePlatingColor;
            var tabTw = this.Order.TablePlatingYarnCarrier;

            var tabLp = this.PatternProject.TableMultiSystemColor;
            var tabLw = this.Order.TableMultiSystemYarnCarrier;

            var ycFar = yc.YcColorKey;
            Key16 result;

            if (yc.UsedDesignColorKey.GetTableColorType() == TableColorTypes.PlatingColor)
            {
                // Plating: the carrier's position in the plating carrier list picks the colour at
                // the same position in the plating colour. Example: for carrier keys [A, B] and
                // carrier B, index 1 is used. IndexOf gives -1 when the carrier is absent, and
                // that value is passed on.
                var ycFarIx = tabTw[yc.UsedYcPlatingColorKey].YcColorKeys.ToList().IndexOf(ycFar);
                result = tabTp[yc.UsedDesignColorKey].GetColorKey(ycFarIx);
            }
            else if (yc.UsedDesignColorKey.GetTableColorType() == TableColorTypes.MultiSystemColor)
            {
                result = Key16.Empty;

                // The two arrays are read as parallel slots: slot n of the carrier definition
                // pairs with slot n of the multi-system design colour.
                var farbAtZs = tabLw[yc.UsedYcDefinitionColorKey].NonZeroYcOrPlatingYcColorKeys.ToArray();
                var ktyAtZs = tabLp[yc.UsedDesignColorKey].ColorKeys.ToArray();

                for (var n = 0; n < farbAtZs.Length; n++)
                {
                    // A plating slot counts only when it is the Yc's own plating carrier colour.
                    // Inside it the carrier's position picks the colour, as in the plating case.
                    // Other plating slots are skipped.
                    if (farbAtZs[n].GetTableColorType() == TableColorTypes.PlatingYcColor)
                    {
                        if (farbAtZs[n].Key != yc.UsedYcPlatingColorKey.Key)
                        {
                            continue;
                        }

                        var index = tabTw[farbAtZs[n]].YcColorKeys.ToList().IndexOf(ycFar);
                        result = tabTp[ktyAtZs[n]].GetColorKey(index);

                        break;
                    }

                    // A plain carrier slot that matches the carrier colour gives the design colour
                    // in the same slot. When no slot matches, the result stays Key16.Empty.
                    if (farbAtZs[n].Key == yc.YcColorKey.Key)
                    {
                        result = ktyAtZs[n];
                        break;
                    }
                }
            }
            else
            {
                // Any other colour type is used as it is.
                result = yc.UsedDesignColorKey;
            }

            return result;
        }

        /// <summary>
        /// Entries are identified by target row id and carrier colour key, so each carrier keeps at
        /// most one entry per target row. A new entry with no match is appended.
        /// </summary>
        private void AddToClampList(ClampRow clampRow)
        {
            foreach (var cr in this.clampRowList)
            {
                if (clampRow.rowDest.RowId == cr.rowDest.RowId && clampRow.ycColor.Key == cr.ycColor.Key)
                {
                    // A computed entry never replaces one that came from the control column.
                    if (cr.isFromControlColumn && !clampRow.isFromControlColumn)
                    {
                        return;
                    }

                    // Otherwise the existing entry takes the later field end and its design
                    // colour. Example: an existing end row 30 merged with a new 35 becomes 35,
                    // while a new 25 changes nothing. The existing separateRowRequired flag is
                    // kept in every case.
                    if (cr.colorFieldRow.RowIndex < clampRow.colorFieldRow.RowIndex)
                    {
                        cr.colorFieldRow = clampRow.colorFieldRow;
                        cr.designColor = clampRow.designColor;
                    }

                    return;
                }
            }

            this.clampRowList.Add(clampRow);
        }
    }
}
