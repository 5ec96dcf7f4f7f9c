/*
 * Describes one knit-out record: a color index, a column range, validity to each side, two
 * knit-out directions and a link to a color-parameter entry. Records are loaded in two passes.
 * CreateArray preallocates every instance, ReadLink resolves stored indices to those instances,
 * and Read fills the instance chosen by the object id in the stream. Chk4Differences compares two
 * records and reports mismatches through DebugSupport.
 */
using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure.SequentialIO;

namespace Phx.Components.Technic
{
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
        /// Compares ColorIndex, FromCol, OriginalColor, both validity flags, CpEntry by reference,
        /// knitOutDirection and IsFullWidthRow. Each mismatch clears identical, and with doThrow
        /// the first mismatch throws.
        /// </summary>
        internal static void Chk4Differences(KnitOut yNative, KnitOut yManaged, bool doThrow, ref bool identical)
        {
            if (yNative.ColorIndex != yManaged.ColorIndex) DebugSupport.HandleDifference(doThrow, ref identical);

            if (yNative.FromCol != yManaged.FromCol) DebugSupport.HandleDifference(doThrow, ref identical);

            if (yNative.OriginalColor != yManaged.OriginalColor) DebugSupport.HandleDifference(doThrow, ref identical);

            if (yNative.validToTheLeft != yManaged.validToTheLeft) DebugSupport.HandleDifference(doThrow, ref identical);

            if (yNative.validToTheRight != yManaged.validToTheRight) DebugSupport.HandleDifference(doThrow, ref identical);

            if (yNative.CpEntry != yManaged.CpEntry) DebugSupport.HandleDifference(doThrow, ref identical);

            if (yNative.knitOutDirection != yManaged.knitOutDirection) DebugSupport.HandleDifference(doThrow, ref identical);


            if (yNative.IsFullWidthRow != yManaged.IsFullWidthRow) DebugSupport.HandleDifference(doThrow, ref identical);

        }

        internal void Read(TypedReader r, ImportArrays a)
        {
            Int32 serializingVersion = -1, objectId;
            r.ReadVersionHeader(14123401, out serializingVersion, out objectId);
            // The record filled is the one at objectId in the import array, not necessarily this
            // instance, so that array must already exist and be populated.
            KnitOut knitOut = a.knitOut[objectId];

            // Fields are read in a fixed order that has to match the stream layout; the
            // serializing version is read but does not select fields.
            r.Read(out knitOut.IndexForUi);

            r.Read(out knitOut.ColorIndex);

            r.Read(out knitOut.FromCol);

            r.Read(out knitOut.ToCol);

            knitOut.OriginalColor = r.ReadUInt16();

            r.Read(out knitOut.validToTheLeft);

            r.Read(out knitOut.validToTheRight);

            knitOut.knitOutDirection = (KnitOutDirection)r.ReadInt();

            knitOut.knitOutDirectionFromCPEntry = (KnitOutDirection)r.ReadInt();

            r.Read(out knitOut.IsFullWidthRow);

            r.Read(out knitOut.DelayUnitlEndOfMultisystemRangeAtThisRow);

        }

        internal static KnitOut ReadLink(TypedReader r, ImportArrays a)
        {
            long index = r.ReadInt();
            // Any negative stored index stands for a null link; every other index must lie inside
            // a.knitOut.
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
