/*
 * Builds a parameterless precondition evidence message that holds its back-reference pins and a
 * fixed German development text. Either constructor fills the same pin list, from one position or
 * from a tuple collection. Nothing else is stored, so the text has no placeholders to fill.
 */
using System.Collections.Generic;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_MultiPieceFabricFloatAndLockModulDontSupportOnePartMessage : EvidenceMessage
    {
        public PRE_MultiPieceFabricFloatAndLockModulDontSupportOnePartMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiPieceFabricFloatAndLockModulDontSupportOnePart, false)
        {
            // Single-position form: X and Y go into one tuple, and its state is left null.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Float-And-Lock-Modul unterstützt kein einteiliges Stricken.";
        }

        public PRE_MultiPieceFabricFloatAndLockModulDontSupportOnePartMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? State)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiPieceFabricFloatAndLockModulDontSupportOnePart, false)
        {
            if (pinPositions != null)
            {
                // Tuples keep their given column and state; an empty sequence results in no pins.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null sequence is treated as "no pins", and the list is cleared.
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Float-And-Lock-Modul unterstützt kein einteiliges Stricken.";
        }
    }
}
