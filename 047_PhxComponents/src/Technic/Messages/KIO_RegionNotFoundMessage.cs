/*
 * Reports that a variant in a knitting element was not found, as a KIO evidence message with true
 * as its last base argument. A module name fills the {0} placeholder through a parameter keyed
 * "Module" and is also exposed as the Module property. Pins come from one position or from a tuple
 * sequence.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class KIO_RegionNotFoundMessage : EvidenceMessage
    {
        public KIO_RegionNotFoundMessage(string Module, Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_RegionNotFound, true)
        {
            // Calling ToString on Module requires a non-null name. nameof gives the key "Module".
            base.AddParameter(nameof(Module), Module.ToString());
            this.Module = Module;
            // The single position is stored with no control flag, e.g. (1, 4, null).
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Variant in knitting element ‘{0}’ not found!";
        }

        public KIO_RegionNotFoundMessage(string Module, IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlFlag)> pinPositions)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_RegionNotFound, true)
        {
            base.AddParameter(nameof(Module), Module.ToString());
            this.Module = Module;
            // Missing pins are treated as none by clearing the list, and supplied tuples keep
            // their flags.
            if (pinPositions != null)
            {
                pinPositions.ForEach((a) => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Variant in knitting element ‘{0}’ not found!";
        }

        public string Module { get; private set; }
    }
}
