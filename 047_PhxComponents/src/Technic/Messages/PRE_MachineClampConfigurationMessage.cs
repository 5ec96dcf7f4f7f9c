/*
 * Reports a pattern whose configuration asks for clamping on a machine that cannot clamp. Both
 * constructors pass PRE, PRE_MachineClampConfiguration and true to EvidenceMessage, then set the
 * same development text. Unlike the sibling messages, this one stores no context and no selection
 * queries, only pin back references.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_MachineClampConfigurationMessage : EvidenceMessage
    {
        public PRE_MachineClampConfigurationMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MachineClampConfiguration, true)
        {
            // The single position becomes an (X, Y, null) tuple because no ControlDataKind is
            // known here.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "The clamp setting in configuration is not allowed, because this machine is not able to clamp";
        }

        public PRE_MachineClampConfigurationMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MachineClampConfiguration, true)
        {
            // Tuples are copied in order with their kinds. A null argument clears the pin list
            // instead of adding nothing.
            if (pinPositions != null)
                pinPositions.ForEach(a =>
                {
                    this.BackReferencePins.PinPositions.Add(a);
                });
            else
                this.BackReferencePins.PinPositions.Clear();

            DevelopmentMessage = "The clamp setting in configuration is not allowed, because this machine is not able to clamp";
        }
    }
}
