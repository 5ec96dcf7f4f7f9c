/*
 * Builds the JBD evidence message reported when no range is found for extending a jacquard. It
 * carries only pin back references, with no parameters, context or selection queries. One
 * constructor takes a single pin and the other takes a pin list.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    public sealed class JBD_NoJacquardRangeFoundToExtendMessage : EvidenceMessage
    {
        public JBD_NoJacquardRangeFoundToExtendMessage(Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.JBD,
                JacquardBorderDesignMessageKind.JBD_NoJacquardRangeFoundToExtend, false)
        {
            // The single-pin form always adds one pin, and its ControlDataKind is null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Kein Bereich gefunden, um Jacquard zu erweitern";
        }
        public JBD_NoJacquardRangeFoundToExtendMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(
                EvidenceMessageKind.JBD,
                JacquardBorderDesignMessageKind.JBD_NoJacquardRangeFoundToExtend, false)
        {
            // Passing null clears the pins instead of adding, leaving the message without any; a
            // non-null list is copied in tuple by tuple.
            if (pinPositions != null)
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            else
                this.BackReferencePins.PinPositions.Clear();

            this.DevelopmentMessage = "Kein Bereich gefunden, um Jacquard zu erweitern";
        }
    }
}
