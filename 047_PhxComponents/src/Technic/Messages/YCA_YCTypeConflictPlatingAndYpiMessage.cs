/*
 * Creates a YCA evidence message for a color whose yarn carrier type is defined twice with two
 * values. Three strings, the color name and both carrier types, are each stored as a named
 * parameter and as a read-only property. Pins come from one position or from a sequence of tuples.
 * Both constructors add the parameters in the same order and finish with the same development
 * text.
 */
namespace Phx.Components.Technic.Messages
{
    using Phx.Components.Infrastructure;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.State;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Phx.Extensions;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Sealed; the three properties have private setters and are assigned only in the constructors.
    /// </summary>
    public sealed class YCA_YCTypeConflictPlatingAndYpiMessage : EvidenceMessage
    {
        /// <summary>
        /// Messagetext: Yc Type is definded multiple times. Color: {0}, Yarn Carrier Type 1: {1}, Yarn Carrier Type 2: {2}
        /// Parameter:
        /// ColorName: ColorName
        /// YcType1: YcType1
        /// YcType2: YcType2
        /// BackReferences:
        /// YCA_YCTypeConflictPlatingAndYpiMessage: PinPosition
        /// User infos: Please contact support, mentioning this message
        /// </summary>
        public YCA_YCTypeConflictPlatingAndYpiMessage(string ColorName, string YcType1, string YcType2, Phx.Components.Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_YCTypeConflictPlatingAndYpi, true)
        {
            // Parameters are added as ColorName, YcType1, YcType2, the order of the {0}, {1} and
            // {2} placeholders; a null argument throws at its ToString call before the properties
            // are set.
            this.AddParameter("ColorName", ColorName.ToString());
            this.AddParameter("YcType1", YcType1.ToString());
            this.AddParameter("YcType2", YcType2.ToString());
            this.ColorName = ColorName;
            this.YcType1 = YcType1;
            this.YcType2 = YcType2;
            // A single position yields one pin tuple with a null ControlDataKind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Yc Type is definded multiple times. Color: {0}, Yarn Carrier Type 1: {1}, Yarn Carrier Type 2: {2}";
        }

        public YCA_YCTypeConflictPlatingAndYpiMessage(string ColorName, string YcType1, string YcType2, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_YCTypeConflictPlatingAndYpi, true)
        {
            this.AddParameter("ColorName", ColorName.ToString());
            this.AddParameter("YcType1", YcType1.ToString());
            this.AddParameter("YcType2", YcType2.ToString());
            this.ColorName = ColorName;
            this.YcType1 = YcType1;
            this.YcType2 = YcType2;
            // A null sequence clears the pin list instead of failing.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

            // Assigned last, as in the single-pin constructor.
            this.DevelopmentMessage = "Yc Type is definded multiple times. Color: {0}, Yarn Carrier Type 1: {1}, Yarn Carrier Type 2: {2}";
        }

        /// <summary>
        /// Color
        /// </summary>
		public string ColorName { get; private set; }

        /// <summary>
        /// Yarn Carrier Type 1
        /// </summary>
		public string YcType1 { get; private set; }

        /// <summary>
        /// Yarn Carrier Type 2
        /// </summary>
		public string YcType2 { get; private set; }

    }
}
