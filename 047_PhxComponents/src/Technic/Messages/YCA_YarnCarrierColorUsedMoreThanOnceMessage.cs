/*
 * Builds a YCA evidence message for a yarn carrier used more than once, identified by the
 * YarnCarrierName parameter and property. Back-reference pins are taken from a single position or
 * copied from a sequence, and both constructors assign the same development text with one
 * placeholder.
 */
namespace Phx.Components.Technic.Messages
{
    using Phx.Components.Infrastructure;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.State;
    using System.Collections;
    using System.Collections.Generic;
    using Phx.Extensions;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Sealed; YarnCarrierName is set only here.
    /// </summary>
    public sealed class YCA_YarnCarrierColorUsedMoreThanOnceMessage : EvidenceMessage
    {
        /// <summary>
        /// Messagetext: Yarn Carrier is used more than once. Yarn Carrier: {0}
        /// Parameter:
        /// YarnCarrierName: YarnCarrierName
        /// BackReferences:
        /// YCA_YarnCarrierColorUsedMoreThanOnceMessage: PinPositions
        /// User infos: Please contact support, mentioning this message
        /// </summary>
        public YCA_YarnCarrierColorUsedMoreThanOnceMessage(string YarnCarrierName, Phx.Components.Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_YarnCarrierColorUsedMoreThanOnce, true)
        {
            // The name goes in as a parameter first, then into the property; a null name throws
            // NullReferenceException at ToString.
            this.AddParameter("YarnCarrierName", YarnCarrierName.ToString());
            this.YarnCarrierName = YarnCarrierName;
            // The pin tuple keeps X and Y and leaves ControlDataKind null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Yarn Carrier is used more than once. Yarn Carrier: {0}";
        }

        public YCA_YarnCarrierColorUsedMoreThanOnceMessage(string YarnCarrierName, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_YarnCarrierColorUsedMoreThanOnce, true)
        {
            this.AddParameter("YarnCarrierName", YarnCarrierName.ToString());
            this.YarnCarrierName = YarnCarrierName;
            if (pinPositions != null)
            {
                // Every tuple the sequence yields is appended as given, in order.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Clearing on null leaves the message without any pin back-reference.
                this.BackReferencePins.PinPositions.Clear();
            }

            this.DevelopmentMessage = "Yarn Carrier is used more than once. Yarn Carrier: {0}";
        }

        /// <summary>
        /// Name of the yarn carrier
        /// </summary>
		public string YarnCarrierName { get; private set; }

    }
}
