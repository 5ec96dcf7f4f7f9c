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
    /// Error message for a yarn carrier with a wrong type. It names the carrier and the type it
    /// should have.
    /// </summary>
    public sealed class YCA_YCTypeConflictMessage : EvidenceMessage
    {
        /// <summary>
        /// Messagetext: Yc Type is not correct. Yarn Carrier: {0} should be:{1}
        /// Parameter:
        /// YcName: YcTypeString
        /// YcTypeCorrect: Suggested YcType
        /// BackReferences:
        /// YCA_YCTypeConflictMessage: Yarn carrier with incorrect type found and turned to another yarn carrier
        /// User infos: Please contact support, mentioning this message
        /// </summary>
        public YCA_YCTypeConflictMessage(string YcName, string YcTypeCorrect, Phx.Components.Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_YCTypeConflict, true)
        {
            // Parameters are registered in the order YcName, YcTypeCorrect, matching {0} and {1}
            // in the text. Swapping them swaps the values in the output. Null for either argument
            // throws on ToString.
            this.AddParameter("YcName", YcName.ToString());
            this.AddParameter("YcTypeCorrect", YcTypeCorrect.ToString());
            this.YcName = YcName;
            this.YcTypeCorrect = YcTypeCorrect;
            // A single pin is stored with no ControlDataKind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Yc Type is not correct. Yarn Carrier: {0} should be:{1}";
        }

        /// <summary>
        /// Overload for several pins, with the same two parameters.
        /// </summary>
        public YCA_YCTypeConflictMessage(string YcName, string YcTypeCorrect, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_YCTypeConflict, true)
        {
            // Keep this order in step with the first constructor and with the placeholders.
            this.AddParameter("YcName", YcName.ToString());
            this.AddParameter("YcTypeCorrect", YcTypeCorrect.ToString());
            this.YcName = YcName;
            this.YcTypeCorrect = YcTypeCorrect;
            // A null sequence leaves the message without back references.
            if (pinPositions != null)
            {
                // Each tuple is added as given.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Empties the list for a null argument.
                this.BackReferencePins.PinPositions.Clear();
            }

            // {0} is YcName and {1} is YcTypeCorrect.
            this.DevelopmentMessage = "Yc Type is not correct. Yarn Carrier: {0} should be:{1}";
        }

        /// <summary>
        /// Yc type part of the yarn carrier
        /// </summary>
		public string YcName { get; private set; }

        /// <summary>
        /// Suggested YcType instead of Yctype used in yarn carrier
        /// </summary>
		public string YcTypeCorrect { get; private set; }

    }
}
