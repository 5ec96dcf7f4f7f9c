/*
 * Builds the precondition (PRE) evidence message of kind PRE_ColumnCycleWithCombThreadTypeModule,
 * passing true as the base constructor's third argument, and records the pin positions the finding
 * refers back to. One constructor takes a single position and the other a sequence of position
 * tuples. Both set the same German development text: column cycles are only possible with a
 * Sintral comb start, so Sintral/Setup cannot be created.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_ColumnCycleWithCombThreadTypeModuleMessage : EvidenceMessage
    {
        public PRE_ColumnCycleWithCombThreadTypeModuleMessage(Data.Position<uint> pinPosition) : base(Infrastructure.EvidenceMessageKind.PRE, (Enum)CheckPreConditionsMessageKind.PRE_ColumnCycleWithCombThreadTypeModule, true)
        {
            // The single position becomes a tuple whose X is widened to uint? and whose
            // control-data kind is null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = $"Breitenrapporte sind nur mit einem Sintral-Kammanfang möglich. Sintral/Setup kann nicht erstellt werden.";
        }
        public PRE_ColumnCycleWithCombThreadTypeModuleMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(Infrastructure.EvidenceMessageKind.PRE, (Enum)CheckPreConditionsMessageKind.PRE_ColumnCycleWithCombThreadTypeModule, true)
        {
            // Tuples are appended in enumeration order and keep their control-data kind. A null
            // sequence clears the pin list instead of throwing, and an empty sequence adds
            // nothing.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = $"Breitenrapporte sind nur mit einem Sintral-Kammanfang möglich. Sintral/Setup kann nicht erstellt werden.";
        }
    }
}
