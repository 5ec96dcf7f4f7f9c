using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    public sealed class JBD_NoJacquardInSearchAreaMessage : EvidenceMessage
    {
        /// <summary>
        /// Builds the JBD evidence message for a search area that contains no jacquard. It has no
        /// parameters, context or selection queries, and its two constructors differ only in taking
        /// one pin or a pin list.
        /// </summary>
        public JBD_NoJacquardInSearchAreaMessage(Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.JBD,
                JacquardBorderDesignMessageKind.JBD_NoJacquardInSearchArea, false)
        {
            // Always exactly one pin, with a null ControlDataKind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Im Suchbereich ist kein Jacquard vorhanden";
        }
        public JBD_NoJacquardInSearchAreaMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(
                EvidenceMessageKind.JBD,
                JacquardBorderDesignMessageKind.JBD_NoJacquardInSearchArea, false)
        {
            // A null list clears the pin collection, so the message has no pins; otherwise every
            // tuple is appended as given.
            if (pinPositions != null)
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            else
                this.BackReferencePins.PinPositions.Clear();

            this.DevelopmentMessage = "Im Suchbereich ist kein Jacquard vorhanden";
        }
    }
}
