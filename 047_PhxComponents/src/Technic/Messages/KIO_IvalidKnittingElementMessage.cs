/*
 * Reports an invalid knitting element by module name as a KIO evidence message with true as its
 * last base argument. One constructor takes a single pin and the other a pin sequence. Both
 * register the name as the parameter for the text's single {0} placeholder and also expose it
 * through the ModuleName property.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class KIO_IvalidKnittingElementMessage : EvidenceMessage
    {
        public KIO_IvalidKnittingElementMessage(string ModuleName, Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_IvalidKnittingElement, true)
        {
            // ToString is called on ModuleName, so a null name fails here. The parameter key is
            // the literal "ModuleName" produced by nameof.
            base.AddParameter(nameof(ModuleName), ModuleName.ToString());
            this.ModuleName = ModuleName;
            // The single position is stored with a null control flag, e.g. (4, 9) becomes (4, 9,
            // null).
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Knitting element ‘{0}’ is invalid!";
        }
        public KIO_IvalidKnittingElementMessage(string ModuleName, IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlFlag)> pinPositions)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_IvalidKnittingElement, true)
        {
            base.AddParameter(nameof(ModuleName), ModuleName.ToString());
            this.ModuleName = ModuleName;
            // A null sequence leaves an empty, cleared pin list. Otherwise each tuple is copied
            // unchanged.
            if (pinPositions != null)
            {
                pinPositions.ForEach((a) => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Knitting element ‘{0}’ is invalid!";
        }
        public string ModuleName { get; private set; }
    }
}
