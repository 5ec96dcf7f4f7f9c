/*
 * Decodes an element's value into typed arrays. Each private typed wrapper forwards to one generic
 * routine. That routine fetches the raw bytes through NativeCaller.phx.DecodeValueBytes,
 * reinterprets them as elements of the target type and copies them into the caller's array. An
 * optional set collects the distinct values met. The caller must size the array beforehand; when
 * the bytes do not fit, nothing is written and -1 comes back.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;

using Phx.Framework;

namespace System.Xml.Linq
{
    /// <summary>
    /// The decoders behind <see cref="YElement.DecodeValue(byte[], HashSet{byte})"/> and its overloads:
    /// the element's value holds an array as the base64 of its raw bytes; the caller sizes
    /// <c>arr</c> by <see cref="YElement.DecodeValueGetArrayLen"/>.
    /// </summary>
    public partial class YElement
    {
        /// <summary>
        /// Each wrapper only fixes T for DecodeArray. Enum types are read at the width of their
        /// underlying integer type, and a value outside the declared members is copied unchanged,
        /// since no step checks it.
        /// </summary>
        private int DecodeFormPieceSeparationFlags(FormPieceSeparationFlags[] arr, HashSet<FormPieceSeparationFlags> setOccurances) => DecodeArray(arr, setOccurances);

        private int DecodeSystemModificationKind(SystemModificationKind[] arr, HashSet<SystemModificationKind> setOccurances) => DecodeArray(arr, setOccurances);

        private int DecodeWarpRotationKind(WarpRotationKind[] arr, HashSet<WarpRotationKind> setOccurances) => DecodeArray(arr, setOccurances);

        private int DecodeDeleteFlags(DeleteFlags[] arr, HashSet<DeleteFlags> setOccurances) => DecodeArray(arr, setOccurances);

        private int DecodeOldFormFlags(OldFormFlags[] arr, HashSet<OldFormFlags> setOccurances) => DecodeArray(arr, setOccurances);

        private int DecodeKwLayer(KwLayer[] arr, HashSet<KwLayer> setOccurances) => DecodeArray(arr, setOccurances);

        private int DecodeFormFlags(FormFlags[] arr, HashSet<FormFlags> setOccurances) => DecodeArray(arr, setOccurances);

        private int DecodeSelectionKind(SelectionKind[] arr, HashSet<SelectionKind> setOccurances) => DecodeArray(arr, setOccurances);

        private int DecodeNeedleAllocationId(NeedleAllocationId[] arr, HashSet<NeedleAllocationId> setOccurances) => DecodeArray(arr, setOccurances);

        private int DecodeExpandFlags(ExpandFlags[] arr, HashSet<ExpandFlags> setOccurances) => DecodeArray(arr, setOccurances);

        private int DecodeStitchLengthSecondKind(StitchLengthSecondKind[] arr, HashSet<StitchLengthSecondKind> setOccurances) => DecodeArray(arr, setOccurances);

        private int DecodeNeedleRangeMark(NeedleRangeMark[] arr, HashSet<NeedleRangeMark> setOccurances) => DecodeArray(arr, setOccurances);

        private int DecodeNeedleTransparency(NeedleTransparency[] arr, HashSet<NeedleTransparency> setOccurances) => DecodeArray(arr, setOccurances);

        private int DecodeNeedleActionId(NeedleActionId[] arr, HashSet<NeedleActionId> setOccurances) => DecodeArray(arr, setOccurances);

        private int DecodeSymbolId(SymbolId[] arr, HashSet<SymbolId> setOccurances) => DecodeArray(arr, setOccurances);

        private int DecodeFKey32(FKey32[] arr, HashSet<FKey32> setOccurances) => DecodeArray(arr, setOccurances);

        private int DecodeJKey16(JKey16[] arr, HashSet<JKey16> setOccurances) => DecodeArray(arr, setOccurances);

        private int DecodeKeKey16(KeKey16[] arr, HashSet<KeKey16> setOccurances) => DecodeArray(arr, setOccurances);

        private int DecodeKey16(Key16[] arr, HashSet<Key16> setOccurances) => DecodeArray(arr, setOccurances);

        private int DecodeUInt32(uint[] arr, HashSet<uint> setOccurances) => DecodeArray(arr, setOccurances);

        private int DecodeInt32(int[] arr, HashSet<int> setOccurances) => DecodeArray(arr, setOccurances);

        private int DecodeUInt16(ushort[] arr, HashSet<ushort> setOccurances) => DecodeArray(arr, setOccurances);

        private int DecodeInt16(short[] arr, HashSet<short> setOccurances) => DecodeArray(arr, setOccurances);

        /// <summary>
        /// With byte, the size is 1, so both length checks reduce to bytes.Length being at most
        /// arr.Length.
        /// </summary>
        private int DecodeByte(byte[] arr, HashSet<byte> setOccurances) => DecodeArray(arr, setOccurances);

        /// <summary>
        /// Fills <paramref name="arr"/> from the element's value and notes each value met in
        /// <paramref name="setOccurances"/> (when given). Returns the number of values, or -1 when the
        /// value is no encoded array or does not fit <paramref name="arr"/>.
        /// </summary>
        private int DecodeArray<T>(T[] arr, HashSet<T> setOccurances) where T : struct
        {
            // The value X goes to the native helper; a null result is treated as failure by the
            // check below.
            byte[] bytes = NativeCaller.phx.DecodeValueBytes(X);
            // Gives the byte width of one element, e.g. 4 for int or uint, 2 for short or ushort,
            // 1 for byte.
            int size = Unsafe.SizeOf<T>();
            // Rejects bytes that are not a whole number of elements or that hold more elements
            // than arr. With int (size 4), 10 bytes fail the first test, and 12 bytes into a
            // 2-slot array give 3 > 2 and fail the second. Fewer elements than arr.Length are
            // accepted, and slots past the count keep their earlier contents.
            if (bytes == null || bytes.Length % size != 0 || bytes.Length / size > arr.Length)
            {
                return -1;
            }

            // MemoryMarshal.Cast reinterprets the byte buffer without copying it, in the machine's
            // native byte order.
            ReadOnlySpan<T> values = MemoryMarshal.Cast<byte, T>(bytes);
            values.CopyTo(arr);
            // The set is never cleared, so across calls it accumulates values. Duplicates collapse
            // into one entry, while the return value counts every element.
            if (setOccurances != null)
            {
                foreach (T value in values)
                {
                    setOccurances.Add(value);
                }
            }

            // An empty byte array passes every check and returns 0.
            return values.Length;
        }
    }
}
