/*
 * Builds a parameterless precondition evidence message whose only payload is its back-reference
 * pins and a fixed German development text. One constructor takes a single position and the other
 * takes a tuple collection. Because there are no parameters, the text has no placeholders.
 */
using System.Collections.Generic;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_MultiPieceFabricCombModulDontSupportOnePartMessage : EvidenceMessage
    {
        public PRE_MultiPieceFabricCombModulDontSupportOnePartMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiPieceFabricCombModulDontSupportOnePart, false)
        {

            // The position's coordinates are wrapped into a tuple with a null state before being
            // added.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Kamm-Modul unterstützt kein einteiliges Stricken.";
        }
        public PRE_MultiPieceFabricCombModulDontSupportOnePartMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? State)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiPieceFabricCombModulDontSupportOnePart, false)
        {

            if (pinPositions != null)
            {
                // Tuples are copied in the order the sequence yields them.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null sequence leaves the pin list empty instead of adding anything.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = "Kamm-Modul unterstützt kein einteiliges Stricken.";
        }
    }

}
