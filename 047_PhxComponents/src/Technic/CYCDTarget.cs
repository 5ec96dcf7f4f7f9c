/*
 * Defines a public pairing of a racking amount with its kind, and an internal per-row record for
 * machine data. The record holds the row's needle actions per bed, its racking differences, feeder
 * movements and feeder indexes, its carriage direction, flag bits, row data and shape-part
 * replacements. EmptyRowInfo builds a blank record to start from.
 */
using System;
using System.Collections.Generic;
using System.Numerics;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Tools;


namespace Phx.Components.Technic
{
    public struct CYCRackingDifference
    {
        public int Amount;
        public CYCRackingKind Kind;

        public CYCRackingDifference(int amount, CYCRackingKind kind)
        {
            Amount = amount;
            Kind = kind;
        }

        /// <summary>
        /// Yields the kind's name, a space, then the amount, so amount 3 prints as that name
        /// followed by " 3".
        /// </summary>
        public override string ToString()
        {
            return Kind.ToString() + " " + Amount.ToString();
        }
    }

    struct CYCRowInfo
    {
        /// <summary>
        /// Each value is its own bit, so flags combine: 1 | 4 = 5 marks ContainsMg and Contains4ed
        /// together.
        /// </summary>
        [Flags]
        internal enum RowFlags
        {
            ContainsMg = 1,
            ContainsBindOff = 2,
            Contains4ed = 4,

        }
        /// <summary>
        /// A struct local must have every field assigned before it is returned, so all eleven are
        /// set. Arrays and lists are null, the count and flags are zero, and both directions point
        /// leftward; OriginalCD gets a value rather than null.
        /// </summary>
        static internal CYCRowInfo EmptyRowInfo()
        {
            CYCRowInfo info;
            info.RackDiff = null;
            info.NAs = null;
            info.IgnoreDuringOrder = null;
            info.CD = CYCCarriageDirection.CD_ToTheLeft;
            info.OriginalCD = CarriageDirection.RightToLeft;
            info.FdfMovement = null;
            info.NumFdfMovements = 0;
            info.FDFIndexes = null;
            info.flags = 0;
            info.rowData = null;
            info.ShapePartNumbers = null;
            return info;
        }

        internal CYCRackingDifference[] RackDiff;
        internal CYCNeedleAction[][] NAs; // [bed(front, back)][needle(separate for every bed)]
        internal bool[] IgnoreDuringOrder; // [needle(separate for every bed)]
        internal CYCFdfMovement[] FdfMovement; // [needle(separate for every bed)]
        internal byte[][] FDFIndexes; // [needle(separate for every bed)][feeder]
        internal CYCCarriageDirection CD;
        internal CarriageDirection? OriginalCD; // nullable for Row 1
        internal int NumFdfMovements; // number of feeder movements in this row (single and combined count separately)

        internal RowFlags flags;
        internal IRowData rowData;
        /// <summary>
        /// Each entry ties a needle range to its original part number and the number that replaces
        /// it.
        /// </summary>
        internal IReadOnlyList<(PhxSpan<int> range, byte origPart, byte replacementPart)> ShapePartNumbers;

    }
}
