/*
 * Warns, as a KIO evidence message with false as its last base argument, that a knitting element
 * does not conform to the current pattern type. The module name fills the {0} placeholder through
 * a parameter keyed "Module" and is kept in the Module property. Pins come from one position or a
 * tuple sequence.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class KIO_WrongFabricTypeMessage : EvidenceMessage
    {
        public KIO_WrongFabricTypeMessage(string Module, Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_WrongFabricType, false)
        {
            // ToString is called on Module, so the name must not be null.
            base.AddParameter(nameof(Module), Module.ToString());
            this.Module = Module;
            // The position becomes a tuple with a null control flag, e.g. (7, 5, null).
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Knitting element ‘{0}’ does not conform to the current pattern type!";
        }
        public KIO_WrongFabricTypeMessage(string Module, IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlFlag)> pinPositions)
    : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_WrongFabricType, false)
        {
            base.AddParameter(nameof(Module), Module.ToString());
            this.Module = Module;
            // A null sequence clears the pin list. Otherwise each tuple is appended unchanged.
            if (pinPositions != null)
            {
                pinPositions.ForEach((a) => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Knitting element ‘{0}’ does not conform to the current pattern type!";
        }
        public string Module { get; private set; }
    }
}
