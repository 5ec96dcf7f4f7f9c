using System;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Implements a message <see cref="ProcessUnitKnitToOppositeSideMessageKind.KOS_YcBlocked"/> informing about
    /// invocation of opposite knitting operation for yarn carrier YarnCarrier1 while
    /// carrier YarnCarrier2 is still active.
    /// </summary>
    public sealed class KOS_YcBlockedMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="YarnCarrier1">Cited yarn carrier.</param>
        /// <param name="YarnCarrier2">Cited second yarn carrier.</param>
        /// <param name="pinPosition"></param>
        /// <returns>Message</returns>
        public KOS_YcBlockedMessage(String YarnCarrier1, String YarnCarrier2, Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_YcBlocked, true)
        {
            // ToString() on a null carrier name throws, so both carrier arguments must be
            // non-null. The keys come from nameof and follow the argument names.
            AddParameter(nameof(YarnCarrier1), YarnCarrier1.ToString());
            AddParameter(nameof(YarnCarrier2), YarnCarrier2.ToString());
            this.YarnCarrier1 = YarnCarrier1;
            this.YarnCarrier2 = YarnCarrier2;
            // Only one pin is recorded, with a null kind, even though two carriers are cited.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // {0} and {1} line up with YarnCarrier1 and YarnCarrier2 in the order they were added
            // above. Keep the two in step when reordering either.
            this.DevelopmentMessage = "Yarncarrier {0} cannot knitted to opposite because blocking of yarncarrier {1}";
        }

        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="YarnCarrier1">Cited yarn carrier.</param>
        /// <param name="YarnCarrier2">Cited second yarn carrier.</param>
        /// <param name="pinPositions"></param>
        /// <returns>Message</returns>
        public KOS_YcBlockedMessage(string YarnCarrier1, string YarnCarrier2, IEnumerable<(uint? x, uint y, ControlDataKind? kind)> pinPositions)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_YcBlocked, true)
        {
            AddParameter(nameof(YarnCarrier1), YarnCarrier1.ToString());
            AddParameter(nameof(YarnCarrier2), YarnCarrier2.ToString());
            this.YarnCarrier1 = YarnCarrier1;
            this.YarnCarrier2 = YarnCarrier2;
            // Null clears the pin list rather than failing. Otherwise entries are added in the
            // order enumerated, each with its kind.
            if(pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
            this.DevelopmentMessage = "Yarncarrier {0} cannot knitted to opposite because blocking of yarncarrier {1}";
        }

        /// <summary>
        /// Record of cited yarn carrier.
        /// </summary>
        public string YarnCarrier1 { get; private set; }

        /// <summary>
        /// Record of cited second yarn carrier.
        /// </summary>
        public string YarnCarrier2 { get; private set; }
    }
}
