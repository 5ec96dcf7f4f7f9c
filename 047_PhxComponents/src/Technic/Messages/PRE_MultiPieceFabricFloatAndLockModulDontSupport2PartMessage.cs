/*
 * Builds a parameterless precondition evidence message that records only the pins it points back
 * to, plus a fixed German development text. It offers the same two entry points as its sibling
 * messages: a single position, or a collection of tuples with an optional column and state. The
 * base call passes false as its third argument, as do all the messages here that store no context.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_MultiPieceFabricFloatAndLockModulDontSupport2PartMessage : EvidenceMessage
    {
        public PRE_MultiPieceFabricFloatAndLockModulDontSupport2PartMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiPieceFabricFloatAndLockModulDontSupport2Part, false)
        {
            // One tuple with a null state is added for the given X and Y.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Float-And-Lock-Modul unterstützt kein mehrteiliges Stricken.";
        }

        public PRE_MultiPieceFabricFloatAndLockModulDontSupport2PartMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? State)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiPieceFabricFloatAndLockModulDontSupport2Part, false)
        {
            if (pinPositions != null)
            {
                // Each supplied tuple, including any with a null X, is appended as it is.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Passing null clears the pins, so no back reference remains.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = "Float-And-Lock-Modul unterstützt kein mehrteiliges Stricken.";
        }
    }
}
