/*
 * Reports that no knitting element was found for a knot, as a KIO evidence message with true as
 * its last base argument. It carries pin back-references only, with no context, selection query or
 * parameter, taken either from one position or from a sequence of pin tuples.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class KIO_KnittingElementForKnotNotFoundMessage : EvidenceMessage
    {
        public KIO_KnittingElementForKnotNotFoundMessage(Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_KnittingElementForKnotNotFound, true)
        {
            // A plain position has no control flag, so the tuple gets null, e.g. (2, 6, null).
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Knitting element for knot not found!";
        }

        public KIO_KnittingElementForKnotNotFoundMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlFlag)> pinPositions)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_KnittingElementForKnotNotFound, true)
        {
            // When no sequence is given, the pin list is cleared instead of an exception being
            // thrown.
            if(pinPositions != null)
            {
                pinPositions.ForEach((a) => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Knitting element for knot not found!";
        }
    }
}
