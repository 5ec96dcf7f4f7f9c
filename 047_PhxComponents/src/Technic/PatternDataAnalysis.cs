/*
 * Decides whether an empty pattern row can be dropped, and measures how wide a row's cast-out
 * needle actions span. IsThisAEmptyRowToRemove checks the row's control data in a fixed order and
 * returns false at the first field that keeps the row. A row with SintralPrint or SintralFunction
 * content is kept and also has its KnittingSystem and CarriageDirection entries written back.
 * GetWidhtOfNeedleCastOut merges the cast-out ranges of the front and rear needle actions into one
 * span, shifting the rear range by the row's RackingRearValue first.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    internal class PatternDataAnalysis
    {
        /// <summary>
        /// Returns true only when IsEmptyOrNANotRow holds and every checked control field is Auto
        /// or default. The presser-foot fields are checked after the Sintral step, so a row with
        /// Sintral content is never reported as removable.
        /// </summary>
        internal static bool IsThisAEmptyRowToRemove(IRowData row, ITechnicStateData technikState, Data.PatternData.Tables.ITableRefSintralPrint tableRefSinPrint)
        {
            if (!row.IsEmptyOrNANotRow)
            {
                return false;
            }
            if (!row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).IsAuto && !row.IsDefault(ControlDataKind.Ycs))
            {
                return false;
            }
            var f3System = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
            var f3Carriage = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
            if (!f3System.IsAuto && false /* other version: f3System.KnittingSystemInstruction.Value == IControlDataEnums.KnittingSystem.F3 */)
            {
                if (!f3Carriage.IsAuto && (f3Carriage.CarriageDirectionInstruction == CarriageDirection.RightToLeft ||
                                           f3Carriage.CarriageDirectionInstruction == CarriageDirection.LeftToRight))
                {
                    return false;
                }
            }
            if (!row.GetOrDefault<IControlDataComb>(ControlDataKind.Comb).IsAuto && !row.IsDefault(ControlDataKind.Comb))
            {
                return false;
            }
            var hasSinFunction = false;
            var sinPrint = row.GetOrDefault<IControlDataSintralPrint>(ControlDataKind.SintralPrint);
            if (!sinPrint.IsAuto && !row.IsDefault(ControlDataKind.SintralPrint))
            {
                // Keys of zero or below count as unused and are never looked up in
                // tableRefSinPrint.
                var usedKeys = sinPrint.Keys.Where(key => key.Key > 0);

                foreach (var key in usedKeys)
                {
                    var tableItem = tableRefSinPrint[key];
                    var instruction = tableItem.Instruction;
                    var command = tableItem.Command;

                    var foundTimes = instruction.IndexOf("=^=", StringComparison.Ordinal);
                    var foundTima = command.IndexOf("=^=", StringComparison.Ordinal);
                    // A "=^=" marker in either the instruction or the command text of a used table
                    // entry marks the row as holding a Sintral function.
                    if (foundTimes >= 0 || foundTima >= 0)
                    {
                        hasSinFunction = true;
                        break;
                    }
                }
                // Any used key at all also marks the row, so a print entry with at least one key
                // above zero keeps the row even without the marker.
                if (usedKeys.Any())
                {
                    hasSinFunction = true;
                }
            }
            if (!row.GetOrDefault<IControlDataSintralFunction>(ControlDataKind.SintralFunction).IsAuto && !row.IsDefault(ControlDataKind.SintralFunction))
            {
                hasSinFunction = true;
            }
            // A row with Sintral content is kept, and its carriage direction is set to alternate
            // with the row before it.
            if (hasSinFunction)
            {
                var f3SystemWriteable = (IControlDataKnittingSystemRw)f3System.GetWriteable();
                // other version: f3SystemWriteable.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.F3);
                row.Set(ControlDataKind.KnittingSystem, f3SystemWriteable);
                IControlDataCarriageDirectionRw carWriteable = (IControlDataCarriageDirectionRw)(row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable());
                var previousRow = technikState.GetPreviousRow(row);
                // Example: a previous row with LeftToRight gives RightToLeft here, and one with
                // RightToLeft gives LeftToRight. Any other previous value, or no previous row,
                // gives RightToLeft.
                if (previousRow != null)
                {
                    var previousCarInstruction = previousRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
                    if (previousCarInstruction == CarriageDirection.RightToLeft)
                    {
                        carWriteable.SetCarriageDirectionInstruction(CarriageDirection.LeftToRight);
                    }
                    else
                    {
                        carWriteable.SetCarriageDirectionInstruction(CarriageDirection.RightToLeft);
                    }
                }
                else
                {
                    carWriteable.SetCarriageDirectionInstruction(CarriageDirection.RightToLeft);
                }
                row.Set(ControlDataKind.CarriageDirection, carWriteable);
                return false;
            }

            // Any non-Auto PresserFootW or PresserFootE setting keeps the row, even a default one,
            // unlike the earlier fields, where a default value still allows removal.
            if (!row.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW).IsAuto)
            {
                return false;
            }
            if (!row.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE).IsAuto)
            {
                return false;
            }

            var pressSinter = row.GetOrDefault<IControlDataPresserFootS>(ControlDataKind.PresserFootS);
            var pressInst = pressSinter.PresserFootInstruction;
            if (!pressSinter.IsAuto && !row.IsDefault(ControlDataKind.PresserFootS) || pressInst != null)
            {
                if (false /* other version: pressInst == PresserFootS.Off */ || false /* other version: pressInst == PresserFootS.StPatent */ || false /* other version: pressInst == PresserFootS.StTubular */)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the number of needles from the first to the last cast-out position across both
        /// needle-action buffers, or 0 when no cast-out action is found. naIscastOut is indexed by
        /// the byte value of each needle action, so it must cover every value present in the
        /// buffers.
        /// </summary>
        internal static int GetWidhtOfNeedleCastOut(IRowData row, bool[] naIscastOut)
        {
            row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var na);
            row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var nar);

            var firstCastOut = int.MaxValue;
            var lastCastOut = int.MinValue;
            for (var i = 0; i < na.Length; i++)
            {
                if (naIscastOut[(byte)na[i]])
                {
                    firstCastOut = Math.Min(firstCastOut, i);
                    lastCastOut = Math.Max(lastCastOut, i);
                }
            }

            var rearFirst = int.MaxValue;
            var rearLast = int.MinValue;
            for (var i = 0; i < nar.Length; i++)
            {
                if (naIscastOut[(byte)nar[i]])
                {
                    rearFirst = Math.Min(rearFirst, i);
                    rearLast = Math.Max(rearLast, i);
                }
            }

            // The rear racking value shifts the rear positions before they are merged with the
            // front range; a row without a racking entry uses a shift of 0.
            var mod = 0;
            if (row.GetOrDefault(ControlDataKind.RackingRearValue) is IControlDataRackingRearValue value)
            {
                mod = value.Value.Value;
            }

            // The shift is skipped when the rear buffer has no cast-out, so the int.MaxValue and
            // int.MinValue sentinels stay intact and cannot overflow.
            if (rearFirst != int.MaxValue)
            {
                rearFirst -= mod;
                rearLast -= mod;
            }

            firstCastOut = Math.Min(firstCastOut, rearFirst);
            lastCastOut = Math.Max(lastCastOut, rearLast);

            // Example: front cast-outs at 3..7 and rear cast-outs at 10..12 with racking 4 give a
            // rear range of 6..8, a merged span of 3..8 and a width of 6. With no cast-outs at
            // all, the sentinels leave first above last and the result is 0.
            if (firstCastOut > lastCastOut)
            {
                return 0;
            }
            return lastCastOut - firstCastOut + 1;
        }
    }
}
