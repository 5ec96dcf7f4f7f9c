/*
 * Reports that no knitting element for knitting in or out was found, as a KIO evidence message
 * with true as its last base argument. Like the knot variant it holds only pin back-references,
 * built from one position or from a sequence of pin tuples.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class KIO_KnittingElementNotFoundMessage : EvidenceMessage
    {
        public KIO_KnittingElementNotFoundMessage(Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_KnittingElementNotFound, true)
        {
            // The control flag stays null because a position carries none. (8, 1) is stored as (8,
            // 1, null).
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Knitting element for knit in/out not found!";
        }

        public KIO_KnittingElementNotFoundMessage(IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlFlag)> pinPositions)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_KnittingElementNotFound, true)
        {
            // Given tuples keep their own control flags. A null sequence results in a cleared pin
            // list.
            if (pinPositions != null)
            {
                pinPositions.ForEach((a) => { this.BackReferencePins.PinPositions.Add(a); });

            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Knitting element for knit in/out not found!";
        }
    }
}
