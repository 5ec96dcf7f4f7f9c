/*
 * Holds static lookup tables, keyed by span type code, that mark each code as valid, drop,
 * transfer, knitting, four-bed, transparent or outside-form. A further table folds a span's
 * knitting, transfer and drop flags into one content category. The static constructor fills every
 * table once before first use; the arrays are public and writable, so any later change to them is
 * seen by every reader. TwoBedRackingDescriptor groups the rear racking value, rear racking type
 * and racking correction objects, and orders descriptors by value and then by type.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Phx.Components.Technic
{
    public class SpanType
    {
        /// <summary>
        /// Content category of a span; contensTable maps each combination of knitting, transfer and
        /// drop to one of these values.
        /// </summary>
        public enum SpanContens { EmptySpan = 0, KnittingSpan, TransferSpan, DropSpan, TransferAndDropSpan, SpanWithEverything };
        /// <summary>
        /// Each flag array has 141 entries, so span type codes 0 through 140 can be looked up; a
        /// larger code throws IndexOutOfRangeException.
        /// </summary>
        static public bool[] naIsValid;
        static public bool[] naIsDrop;
        static public bool[] naIsTransfer;
        static public bool[] naIsKnitting;
        static public bool[] naIs4Bed;
        static public bool[] naIsTransparent;
        static public bool[] naIsOutsideForm;
        /// <summary>
        /// Indexed [knitting, transfer, drop], with 0 or 1 in each position.
        /// </summary>
        static public SpanContens[,,] contensTable;

        static SpanType()
        {
            naIsValid = new bool[141];
            naIsDrop = new bool[141];
            naIsTransfer = new bool[141];
            naIsKnitting = new bool[141];
            naIs4Bed = new bool[141];
            naIsTransparent = new bool[141];
            naIsOutsideForm = new bool[141];
            naIsValid = new bool[141];
            naIsDrop = new bool[141];
            naIsTransfer = new bool[141];
            naIsKnitting = new bool[141];
            naIs4Bed = new bool[141];
            naIsTransparent = new bool[141];
            naIsOutsideForm = new bool[141];

            contensTable = new SpanContens[2, 2, 2];

            // Every code starts out valid with all other flags cleared, and the lists below set
            // the exceptions; the loop bound taken from naIsValid covers the other arrays because
            // all of them have the same length.
            for (int i = 0; i < naIsValid.Length; i++)
            {
                naIsValid[i] = true;
                naIsDrop[i] = false;
                naIsTransfer[i] = false;
                naIsKnitting[i] = false;
                naIs4Bed[i] = false;
                naIsTransparent[i] = false;
                naIsOutsideForm[i] = false;
            }
            // These four reserved codes are the only ones marked invalid.
            naIsValid[(int)SaveSupportTechnic.SpanType.reserved_0_for_nothing] = false;
            naIsValid[(int)SaveSupportTechnic.SpanType.reserved_1_for_set_new_colors] = false;
            naIsValid[(int)SaveSupportTechnic.SpanType.reserved_2_for_color_escape] = false;
            naIsValid[(int)SaveSupportTechnic.SpanType.reserved_4_for_technic_describe] = false;

            // Codes 33, 34 and 137 are the only drop codes.
            naIsDrop[33] = true;
            naIsDrop[34] = true;
            naIsDrop[137] = true;

            // Transfer codes are 64 to 71, 80 to 93, 136 and 140.
            naIsTransfer[64] = true;
            naIsTransfer[65] = true;
            naIsTransfer[66] = true;
            naIsTransfer[67] = true;
            naIsTransfer[68] = true;
            naIsTransfer[69] = true;
            naIsTransfer[70] = true;
            naIsTransfer[71] = true;
            naIsTransfer[80] = true;
            naIsTransfer[81] = true;
            naIsTransfer[82] = true;
            naIsTransfer[83] = true;
            naIsTransfer[84] = true;
            naIsTransfer[85] = true;
            naIsTransfer[86] = true;
            naIsTransfer[87] = true;
            naIsTransfer[88] = true;
            naIsTransfer[89] = true;
            naIsTransfer[90] = true;
            naIsTransfer[91] = true;
            naIsTransfer[92] = true;
            naIsTransfer[93] = true;
            naIsTransfer[136] = true;
            naIsTransfer[140] = true;

            // Knitting codes are the reserved code named here, 128 to 135, 138 and 139.
            naIsKnitting[(int)SaveSupportTechnic.SpanType.reserved_newKnotKnittingInSameRow_32] = true;
            naIsKnitting[128] = true;
            naIsKnitting[129] = true;
            naIsKnitting[130] = true;
            naIsKnitting[131] = true;
            naIsKnitting[132] = true;
            naIsKnitting[133] = true;
            naIsKnitting[134] = true;
            naIsKnitting[135] = true;
            naIsKnitting[138] = true;
            naIsKnitting[139] = true;

            // Every four-bed code also appears in the transfer list above.
            naIs4Bed[65] = true;
            naIs4Bed[66] = true;
            naIs4Bed[68] = true;
            naIs4Bed[69] = true;
            naIs4Bed[88] = true;
            naIs4Bed[89] = true;
            naIs4Bed[90] = true;
            naIs4Bed[91] = true;

            // The color escape code is the only transparent code, and it is also one of the
            // invalid codes.
            naIsTransparent[(int)SaveSupportTechnic.SpanType.reserved_2_for_color_escape] = true;

            //         contensTable[knitting,transfer,drop]
            contensTable[0, 0, 0] = SpanContens.EmptySpan;
            contensTable[1, 0, 0] = SpanContens.KnittingSpan;
            contensTable[0, 1, 0] = SpanContens.TransferSpan;
            // Knitting together with transfer or drop always gives SpanWithEverything; for
            // example, a span with transfer and drop but no knitting reads contensTable[0, 1, 1]
            // and gets TransferAndDropSpan.
            contensTable[1, 1, 0] = SpanContens.SpanWithEverything;
            contensTable[0, 0, 1] = SpanContens.DropSpan;
            contensTable[1, 0, 1] = SpanContens.SpanWithEverything;
            contensTable[0, 1, 1] = SpanContens.TransferAndDropSpan;
            contensTable[1, 1, 1] = SpanContens.SpanWithEverything;            

            // Code 4 is the only code flagged as outside the form.
            naIsOutsideForm[4] = true;
        }
    }

    /// <summary>
    /// Bundles the three racking control objects of a two-bed setting so that descriptors can be
    /// sorted.
    /// </summary>
    public class TwoBedRackingDescriptor : IComparable<TwoBedRackingDescriptor>
    {
        public IControlDataRackingRearValue RearRackingValue = null;
        public IControlDataRackingRearType RearRackingType = null;
        public IControlDataRackingCorrection RackingCorrection = null;

        public TwoBedRackingDescriptor(IControlDataRackingRearValue rearRackingValue, IControlDataRackingRearType rearRackingType, IControlDataRackingCorrection rackingCorrection)
        {
            RearRackingValue = rearRackingValue;
            RearRackingType = rearRackingType;
            RackingCorrection = rackingCorrection;
        }

        /// <summary>
        /// Orders by rear racking value and then by racking type. The checks compare references; when
        /// two distinct value objects hold equal values, the comparison moves on to the racking type.
        /// RackingCorrection is not part of the ordering.
        /// </summary>
        public int CompareTo(TwoBedRackingDescriptor other)
        {
            // A subtraction happens only for distinct references; for example, values 3 and 5 give
            // -2, so this descriptor sorts first. When the references differ, both value objects
            // must be non-null, and the same holds for the type objects below.
            if (RearRackingValue != other.RearRackingValue)
            {
                int valueDiff = (int)RearRackingValue.Value - (int)other.RearRackingValue.Value;
                if (valueDiff != 0)
                {
                    return valueDiff;
                }
            }
            if (RearRackingType != other.RearRackingType)
            {
                return (int)RearRackingType.RackingType - (int)other.RearRackingType.RackingType;
            }
            return 0;
        }
    }
}
