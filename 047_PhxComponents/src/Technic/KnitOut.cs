using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure.SequentialIO;

namespace Phx.Components.Technic
{
    /// <summary>
    /// One knit-out record of a yarn; instances are created empty by CreateArray and filled by Read
    /// through their object id.
    /// </summary>
    internal class KnitOut
    {
        internal int IndexForUi;
        internal int ColorIndex;
        internal int FromCol, ToCol;
        internal UInt16 OriginalColor;
        internal bool validToTheLeft;
        internal bool validToTheRight;
        internal ITableItemRefColorParameter CpEntry;
        internal KnitOutDirection knitOutDirection;
        internal KnitOutDirection knitOutDirectionFromCPEntry;
        internal bool IsFullWidthRow;
        internal int DelayUnitlEndOfMultisystemRangeAtThisRow;

        /// <summary>
        /// IndexForUi, ToCol, knitOutDirectionFromCPEntry and
        /// DelayUnitlEndOfMultisystemRangeAtThisRow are not part of this comparison; CpEntry is
        /// compared by reference.
        /// </summary>
        internal static void Chk4Differences(KnitOut yNative, KnitOut k2, bool doThrow, ref bool identical)
        {
            if (yNative.ColorIndex != k2.ColorIndex) DebugSupport.HandleDifference(doThrow, ref identical);

            if (yNative.FromCol != k2.FromCol) DebugSupport.HandleDifference(doThrow, ref identical);

            if (yNative.OriginalColor != k2.OriginalColor) DebugSupport.HandleDifference(doThrow, ref identical);

            if (yNative.validToTheLeft != k2.validToTheLeft) DebugSupport.HandleDifference(doThrow, ref identical);

            if (yNative.validToTheRight != k2.validToTheRight) DebugSupport.HandleDifference(doThrow, ref identical);

            if (yNative.CpEntry != k2.CpEntry) DebugSupport.HandleDifference(doThrow, ref identical);

            if (yNative.knitOutDirection != k2.knitOutDirection) DebugSupport.HandleDifference(doThrow, ref identical);


            if (yNative.IsFullWidthRow != k2.IsFullWidthRow) DebugSupport.HandleDifference(doThrow, ref identical);

        }

        internal void Read(TypedReader r, ImportArrays a)
        {
            Int32 serializingVersion = -1, _Oid;
            r.ReadVersionHeader(14123401, out serializingVersion, out _Oid);
            // The record is filled through the object id from the header, not through this
            // instance; the id must index the knitOut array.
            KnitOut ko = a.knitOut[_Oid];

            // The field order must match the writer exactly; CpEntry is not read here.
            r.Read(out ko.IndexForUi);

            r.Read(out ko.ColorIndex);

            r.Read(out ko.FromCol);

            r.Read(out ko.ToCol);

            ko.OriginalColor = r.ReadUInt16();

            r.Read(out ko.validToTheLeft);

            r.Read(out ko.validToTheRight);

            ko.knitOutDirection = (KnitOutDirection)r.ReadInt();

            ko.knitOutDirectionFromCPEntry = (KnitOutDirection)r.ReadInt();

            r.Read(out ko.IsFullWidthRow);

            r.Read(out ko.DelayUnitlEndOfMultisystemRangeAtThisRow);

        }

        internal static KnitOut ReadLink(TypedReader r, ImportArrays a)
        {
            long index = r.ReadInt();
            if (index < 0) return null;
            return a.knitOut[index];
        }

        internal static KnitOut[] CreateArray(int nrOfElements)
        {
            KnitOut[] result = new KnitOut[nrOfElements];
            for (int i = 0; i < result.Length; ++i)
            {
                result[i] = new KnitOut();
            }

            return result;
        }
    }
}
