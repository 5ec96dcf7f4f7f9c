/*
 * Models rows of form spans, which are column ranges with a part number, and reads them back from
 * a typed stream. FormSpan and FormSpanRow follow the same import protocol: CreateArray
 * preallocates instances, ReadLink turns a stored index into one of them, and Read fills fields
 * after a version header. FormSpanRow also tracks the leftmost and rightmost column over its
 * spans. Chk4Differences reports mismatches through DebugSupport while ThrowOnDifferences throws
 * directly. FourBedRackingDescriptor adds two racking values to its base and orders descriptors by
 * value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Business;
using System.Collections;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure.SequentialIO;

namespace Phx.Components.Technic
{
    /// <summary>
    /// to enumerate the system spans in column/countersink order
    /// </summary>
    internal class FormSpan
    {
        /// <summary>
        /// No doubling happens here: leftCol and rightCol are stored exactly as given.
        /// </summary>
        internal FormSpan(int partNumber, int leftCol, int rightCol)
        {
            this.PartNumber = partNumber;
            this.LeftColTimes2 = leftCol;
            this.RightColTimes2 = rightCol;
        }

        internal FormSpan() { }
        /// <summary>
        /// Fills this instance. Only version 1 reads the fields, so any other version leaves the
        /// span at 0..0 with part 0, while _ObjId is still set from the header.
        /// </summary>
        internal void Read(TypedReader r, ImportArrays a)
        {
            int serializingVersion = -1;

            //beginning 10132014
            r.ReadVersionHeader(9231234, out serializingVersion, out _ObjId);
            //end 10132014

            if (serializingVersion == 1)
            {
                r.Read(out LeftColTimes2);

                r.Read(out RightColTimes2);

                r.Read(out PartNumber);
            }
        }
        internal static FormSpan ReadLink(TypedReader r, ImportArrays a)
        {
            // A negative index means a null link; other indices must address a span already
            // created in a.formSpans.
            long index = r.ReadInt();
            if (index < 0) return null;
            return a.formSpans[index];

        }

        internal static FormSpan[] CreateArray(int nrOfElements)
        {
            FormSpan[] result = new FormSpan[nrOfElements];
            for (int i = 0; i < result.Length; ++i)
            {
                result[i] = new FormSpan();
            }

            return result;
        }

        internal int LeftColTimes2, RightColTimes2;
        internal int PartNumber;

        public override string ToString()
        {
            // Prints the stored doubled values; for example, a span with 4 and 10 shows as
            // (4..10).
            return "(" + LeftColTimes2.ToString() + ".." + RightColTimes2.ToString() + ")";
        }

        internal int _ObjId;

        /// <summary>
        /// Checks only the column values, not PartNumber, and each mismatch clears identical.
        /// </summary>
        internal static void Chk4Differences(FormSpan yNative, FormSpan yManaged, bool doThrow, ref bool identical)
        {

            if (yNative.LeftColTimes2 != yManaged.LeftColTimes2) DebugSupport.HandleDifference(doThrow, ref identical);

            if (yNative.RightColTimes2 != yManaged.RightColTimes2) DebugSupport.HandleDifference(doThrow, ref identical);
        }

        /// <summary>
        /// StackFrame(1) names the method that called this one; file and line appear only when
        /// debug symbols are available.
        /// </summary>
        internal static void ThrowOnDifferences(FormSpan f1, FormSpan f2)
        {
            if (f1.LeftColTimes2 != f2.LeftColTimes2)
            {
                // Identify the calling function
                StackFrame fr = new StackFrame(1, true);
                throw new Exception(fr.GetMethod().Name + "(...)  File:" + fr.GetFileName() + " Line:" + fr.GetFileLineNumber());
            }
            if (f1.RightColTimes2 != f2.RightColTimes2)
            {
                // Identify the calling function
                StackFrame fr = new StackFrame(1, true);
                throw new Exception(fr.GetMethod().Name + "(...)  File:" + fr.GetFileName() + " Line:" + fr.GetFileLineNumber());
            }
        }
    }

    internal class FormSpanRow : IEnumerable<FormSpan>
    {
        #region IEnumerable<FormSpan> Members
        public IEnumerator<FormSpan> GetEnumerator()
        {
            foreach (FormSpan f in spansOfRow) yield return f;
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        private List<FormSpan> spansOfRow;
        int leftTimes2, rightTimes2; //sollen immer ein gerader Wert sein, um die Spannen mit den YarnAreas vergleichen zu können

        internal FormSpanRow()
        {
            spansOfRow = new List<FormSpan>();
            // These start values make an empty row report left MaxValue and right MinValue, so the
            // first span in UpdateBorders replaces both.
            leftTimes2 = int.MaxValue;
            rightTimes2 = int.MinValue;
        }

        internal void Read(TypedReader r, ImportArrays a)
        {
            int serializingVersion = -1;

            //beginning 10132014
            r.ReadVersionHeader(913513, out serializingVersion, out _ObjId);
            //end 10132014

            if (serializingVersion == 1)
            {
                // Span links are resolved through FormSpan.ReadLink, so a.formSpans must be
                // created before rows are read; the borders then come from the stream rather than
                // from UpdateBorders.
                long linkCount = r.ReadLinkCount();
                spansOfRow = new List<FormSpan>((int)linkCount);
                for (long i = 0; i < linkCount; ++i)
                {
                    FormSpan span = FormSpan.ReadLink(r, a);
                    spansOfRow.Add(span);
                }
                r.Read(out leftTimes2);
                r.Read(out rightTimes2);
            }
        }

        internal static FormSpanRow ReadLink(TypedReader r, ImportArrays a)
        {
            long index = r.ReadInt();
            if (index < 0) return null;
            return a.formSpanRows[index];
        }

        internal static FormSpanRow[] CreateArray(int nrOfElements)
        {
            FormSpanRow[] result = new FormSpanRow[nrOfElements];
            for (int i = 0; i < result.Length; ++i)
            {
                result[i] = new FormSpanRow();
            }

            return result;
        }

        internal void Add(FormSpan span)
        {
            spansOfRow.Add(span);
        }

        internal int Length
        {
            get
            {
                return spansOfRow.Count;
            }
        }

        internal FormSpan this[int index]
        {
            get
            {
                return spansOfRow[index];
            }
        }

        internal int LeftTimes2
        {
            get
            {
                return leftTimes2;
            }
        }
        internal int RightTimes2
        {
            get
            {
                return rightTimes2;
            }
        }

        /// <summary>
        /// Recomputes both borders from scratch. For example, spans (4..10) and (14..20) give 4 and
        /// 20, while an empty row falls back to MaxValue and MinValue, with left above right.
        /// </summary>
        internal void UpdateBorders() //as a span-row may have been updated in place something like this is necessary
        {

            leftTimes2 = int.MaxValue;
            rightTimes2 = int.MinValue;
            foreach (FormSpan span in spansOfRow)
            {
                leftTimes2 = Math.Min(leftTimes2, span.LeftColTimes2);
                rightTimes2 = Math.Max(rightTimes2, span.RightColTimes2);
            }
        }
        internal int _ObjId;

        internal static void Chk4Differences(FormSpanRow yNative, FormSpanRow yManaged, bool doThrow, ref bool identical)
        {
            // The loop uses the native row's count to index the managed row, so the managed row
            // needs at least as many spans or the indexer throws.
            for (int i = 0; i < yNative.spansOfRow.Count; ++i)
            {
                FormSpan.Chk4Differences(yNative.spansOfRow[i], yManaged.spansOfRow[i], doThrow, ref identical);
            }
            if (yNative.leftTimes2 != yManaged.leftTimes2) DebugSupport.HandleDifference(doThrow, ref identical);

            if (yNative.rightTimes2 != yManaged.rightTimes2) DebugSupport.HandleDifference(doThrow, ref identical);
        }

        internal static void ThrowOnDifferences(FormSpanRow f1, FormSpanRow f2)
        {
            // A span mismatch throws before the borders are checked and is reported under this
            // method, since it is the caller of FormSpan.ThrowOnDifferences.
            for (int i = 0; i < f1.spansOfRow.Count; ++i)
            {
                FormSpan.ThrowOnDifferences(f1.spansOfRow[i], f2.spansOfRow[i]);
            }
            if (f1.leftTimes2 != f2.leftTimes2)
            {
                // Identify the calling function
                StackFrame fr = new StackFrame(1, true);
                throw new Exception(fr.GetMethod().Name + "(...)  File:" + fr.GetFileName() + " Line:" + fr.GetFileLineNumber());
            }
            if (f1.rightTimes2 != f2.rightTimes2)
            {
                // Identify the calling function
                StackFrame fr = new StackFrame(1, true);
                throw new Exception(fr.GetMethod().Name + "(...)  File:" + fr.GetFileName() + " Line:" + fr.GetFileLineNumber());
            }
        }

    }




    /// <summary>
    /// Holds racking settings for four beds: the base rear value, type and correction plus extra
    /// front and rear values. CompareTo orders by rear value, extra front value, extra rear value,
    /// then rear type, and leaves the correction out.
    /// </summary>
    public class FourBedRackingDescriptor : TwoBedRackingDescriptor, IComparable<FourBedRackingDescriptor>
    {
        public IControlDataRackingAdditionalFrontValue AdditionalFrontValue;
        public IControlDataRackingAdditionalRearValue AdditionalRearValue;

        public FourBedRackingDescriptor(IControlDataRackingRearValue rearRackingValue, IControlDataRackingRearType rearRackingType,
        IControlDataRackingCorrection rackingCorrection, IControlDataRackingAdditionalFrontValue additionalFrontValue, IControlDataRackingAdditionalRearValue additionalRearValue)
        : base(rearRackingValue, rearRackingType, rackingCorrection)
        {
            AdditionalFrontValue = additionalFrontValue;
            AdditionalRearValue = additionalRearValue;
        }
        public int CompareTo(FourBedRackingDescriptor other)
        {
            // Fields are compared by reference first; two distinct objects with equal values
            // then move on to the next field.
            if (RearRackingValue != other.RearRackingValue && RearRackingValue.Value.GetValueOrDefault() != other.RearRackingValue.Value.GetValueOrDefault()) return RearRackingValue.Value.GetValueOrDefault() - other.RearRackingValue.Value.GetValueOrDefault();
            // Null values count as 0; for example, equal rear values with extra front values 3 and
            // 5 return -2, so this descriptor sorts first.
            if (AdditionalFrontValue != other.AdditionalFrontValue && AdditionalFrontValue.Value.GetValueOrDefault() != other.AdditionalFrontValue.Value.GetValueOrDefault()) return AdditionalFrontValue.Value.GetValueOrDefault() - other.AdditionalFrontValue.Value.GetValueOrDefault();
            if (AdditionalRearValue != other.AdditionalRearValue && AdditionalRearValue.Value.GetValueOrDefault() != other.AdditionalRearValue.Value.GetValueOrDefault()) return AdditionalRearValue.Value.GetValueOrDefault() - other.AdditionalRearValue.Value.GetValueOrDefault();
            // The racking type is compared through its integer value, and 0 means every compared
            // field matched.
            if (RearRackingType != other.RearRackingType && (int)RearRackingType.RackingType.GetValueOrDefault() != (int)other.RearRackingType.RackingType.GetValueOrDefault()) return (int)RearRackingType.RackingType.GetValueOrDefault() - (int)other.RearRackingType.RackingType.GetValueOrDefault();
            return 0;
        }
    }
}
