/*
 * Builds an update-start-service evidence message reporting a failed design-state start update,
 * attaching the affected pin positions as back references and a fixed development text.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class USS_UpdateDesignStateStartFailMessage : EvidenceMessage
    {
        /// <summary>
        /// Records the single pin with no control data kind, so the tuple's third element is null.
        /// </summary>
        public USS_UpdateDesignStateStartFailMessage(Position<uint> pinPosition) : base(EvidenceMessageKind.USS, UpdateStartServiceMessageKind.USS_UpdateDesignStateStartFail, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = $"Anfang kann nicht gelöscht werden!";

        }

        public USS_UpdateDesignStateStartFailMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions) : base(EvidenceMessageKind.USS, UpdateStartServiceMessageKind.USS_UpdateDesignStateStartFail, true)
        {
            // Each supplied tuple is appended as-is; a null sequence instead clears any pin
            // positions already held by BackReferencePins.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
            this.DevelopmentMessage = $"Anfang kann nicht gelöscht werden!";

        }
    }
}
