/*
 * Extension methods on IRowData that read or rewrite a row's control data and needle data. Most
 * writes follow one pattern: fetch a value with GetOrDefault, obtain a writeable form, change it,
 * and store it back with Set. A change therefore takes effect only once Set is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Data.PatternData.State
{
    public static class RowDataExtensions
    {
        /// <summary>
        /// Maps the row's knitting-system instruction to a number: a null instruction gives 0,
        /// KnittingSystem.None gives -1, and any other value gives its numeric enum value.
        /// </summary>
        public static int GetSystemNumber(this IRowData row)
        {
            var controlDataKnittingSystem = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
            if (controlDataKnittingSystem.KnittingSystemInstruction == null) 
            {
                return (int)(controlDataKnittingSystem.KnittingSystemInstruction ?? 0);
            }
            switch (controlDataKnittingSystem.KnittingSystemInstruction)
            {
                case IControlDataEnums.KnittingSystem.None:
                    return -1;
                // other version: case IControlDataEnums.KnittingSystem.MAC: (no such kind here)
                    // return 0;
                default:
                    return (int)(controlDataKnittingSystem.KnittingSystemInstruction ?? 0);
            }
        }

        /// <summary>
        /// Copies the listed control and needle data kinds from srcRow to destRow. It can also mark
        /// every other control kind as automatic and copy the row numbers.
        /// </summary>
        public static void CopyRowData(this IRowData destRow, IRowData srcRow, ControlDataKind[] controlData, NeedleDataKind[] needleData, bool setNotCopiedControlDataToEmpty, bool doCopyDefaultControlData = false, bool doCopyRowNumbers = false)
        {
            // Every ControlDataKind not named in controlData has its destination value flagged
            // IsAuto and written back; when controlData is null this applies to all kinds.
            if (setNotCopiedControlDataToEmpty)
            {
                var allControlData = Enum.GetValues(typeof(ControlDataKind));
                for (var i = 0; i < allControlData.Length; i++)
                {
                    var kind = (ControlDataKind)allControlData.GetValue(i);
                    var isInSource = false;
                    if(controlData != null)
                    {
                        if(controlData.Any(entry => entry == kind))
                        {
                            isInSource = true;
                        }
                    }
                    if (!isInSource && true /* kind != ControlDataKind.LoopMovement: other version, no such member here */)// Always copy LoopMovement (only needed for split tiles)
                    {
                        var destRowData = destRow.GetOrDefault<IControlDataBase>(kind);
                        IControlDataBaseRw destRowRw = destRowData.GetWriteable();
                        destRowRw.IsAuto = true;
                        destRow.Set(kind, destRowRw);
                    }
                }
            }
            if (controlData != null)
            {
                foreach (var kind in controlData)
                {
                    // A source kind that holds its default is not copied. Only when
                    // doCopyDefaultControlData is set is a non-default destination entry removed,
                    // so the destination also reads back as default.
                    if (srcRow.IsDefault(kind))
                    {
                        if (doCopyDefaultControlData)
                        {
                            if (!destRow.IsDefault(kind))
                            {
                                destRow.Remove(kind);
                            }
                        }
                    }
                    else
                    {
                        // Non-default values go through PhxClone and GetWriteable before they are
                        // set on the destination.
                        destRow.Set(kind, srcRow.GetOrDefault(kind).PhxClone().GetWriteable());
                    }
                }
            }
            if (doCopyRowNumbers)
            {
                destRow.RowNumber = srcRow.RowNumber;
                destRow.VisualRowNumber = srcRow.VisualRowNumber;
            }
            if (needleData != null)
            {
                foreach (var kind in needleData)
                {
                    // Needle data kinds are copied without the default check that control data
                    // gets.
                    destRow.Set(kind, srcRow.GetOrDefault<INeedleDataBase>(kind).PhxClone());
                }
            }
        }

        /// <summary>
        /// Marks every needle inside the given spans as OutsideForm on both the front and the rear
        /// bed; each span covers Count needles starting at Start.
        /// </summary>
        public static void SetOutsideFormToRow(this IRowData row, IEnumerable<PhxSpan<int>> outsideRanges)
        {
            var needleActionFrontData = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            var needleActionRearData = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);


            var needleActionFront = needleActionFrontData.GetWriteable();
            var needleActionRear = needleActionRearData.GetWriteable();

            foreach (PhxSpan<int> index in outsideRanges)
            {
                needleActionFront.Fill(index.Start, index.Count, NeedleActionId.OutsideForm);
                needleActionRear.Fill(index.Start, index.Count, NeedleActionId.OutsideForm);
            }

            row.Set(NeedleDataKind.NeedleActionFront, needleActionFront);
            row.Set(NeedleDataKind.NeedleActionRear, needleActionRear);
        }

        /// <summary>
        /// Empties the entries of each listed needle data kind wherever positions is set; bit i
        /// stands for needle position fromPosition + i.
        /// </summary>
        public static void ClearContent(this IRowData row, int fromPosition, BitArray positions, NeedleDataKind[] needleData)
        {
            foreach (var kind in needleData)
            {
                var needleText = row.GetOrDefault<INeedleDataBase>(kind).GetWriteable();
                // The bound keeps both the bit array and the needle text in range. With a text
                // length of 10, fromPosition 7 and 5 bits, only positions 7, 8 and 9 are checked.
                // A fromPosition past the end of the text gives a negative bound and clears
                // nothing.
                var maxPosition = System.Math.Min(positions.Length, needleText.Length - fromPosition);
                for (int i = 0; i < maxPosition; i++)
                {
                    if (positions[i])
                    {
                        needleText.SetEmptyAt(fromPosition + i);
                    }
                }
                row.Set(kind, needleText);
            }
        }

    }
}
