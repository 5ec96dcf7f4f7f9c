using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Represents a message indicating that no yarn carrier color is defined for a yarn color used for binding off.
    /// </summary>
    public sealed class BIO_RangeNoSuitableYCMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_RangeNoSuitableYCMessage"/> class.
        /// </summary>
        /// <param name="YarnColor">The yarn color without a yarn carrier color.</param>
        /// <param name="pinPosition">The pin position associated with the message.</param>
        public BIO_RangeNoSuitableYCMessage(ushort YarnColor, Position<uint> pinPosition) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_RangeNoSuitableYC, true)
        {
            // The parameter key comes from nameof, so renaming the constructor parameter also
            // renames the key. The value is the plain decimal text of the color; for example, 12
            // becomes "12".
            AddParameter(nameof(YarnColor), YarnColor.ToString());
            this.YarnColor = YarnColor;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The text holds one placeholder, {0}, matching the one parameter added above. This
            // message sets no Context and no selection queries.
            DevelopmentMessage = "For the Yarncolor {0} is no Yarncarrier-Color defined.\nYou have to define the necessary Yarncarrier-Color and start the technical run again.";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BIO_RangeNoSuitableYCMessage"/> class.
        /// </summary>
        /// <param name="YarnColor">The yarn color without a yarn carrier color.</param>
        /// <param name="pinPositions">The pin positions associated with the message, if any.</param>
		public BIO_RangeNoSuitableYCMessage(ushort YarnColor, IEnumerable<(uint? PinPicture, uint PinPlacement, ControlDataKind? TypePin)>? pinPositions) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_RangeNoSuitableYC, true)
        {
            AddParameter(nameof(YarnColor), YarnColor.ToString());
			this.YarnColor = YarnColor;

			// A null sequence leaves no pins. Given tuples are added as they are.
			if (pinPositions != null)
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			else
				BackReferencePins.PinPositions.Clear();

			DevelopmentMessage = "For the Yarncolor {0} is no Yarncarrier-Color defined.\nYou have to define the necessary Yarncarrier-Color and start the technical run again.";
		}

        /// <summary>
        /// Set only in the constructors. It keeps the numeric color next to its text form in the
        /// parameter.
        /// </summary>
        public ushort YarnColor { get; private set; }
    }
}
