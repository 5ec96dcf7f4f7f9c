/*
 * Builds an RAZ evidence message, sub-kind RAZ_MultiWideningWrongTypeOfKnittingElement, for a
 * multi widening that uses the wrong type of knitting element. Each constructor records the
 * element string under "Module" and in KnittingElement, then adds back-reference pins and a fixed
 * development text. One constructor wraps one position, and the other copies pin tuples,
 * ControlDataKind included.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
namespace Phx.Components.Business.Messages
{
    public sealed class RAZ_MultiWideningWrongTypeOfKnittingElementMessage : EvidenceMessage
    {
        public string KnittingElement { get; private set; }

        public RAZ_MultiWideningWrongTypeOfKnittingElementMessage(string KnittingElement, Position<uint> pinPosition) :
            base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MultiWideningWrongTypeOfKnittingElement, false)
        {

            // ToString on a null KnittingElement throws here, so both constructors need a non-null
            // element string.
            this.AddParameter("Module", KnittingElement.ToString());
            this.KnittingElement = KnittingElement;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Wrong type of knitting element for multi widening: ShapeLine {0} => KE/NA {1} ";
        }

        public RAZ_MultiWideningWrongTypeOfKnittingElementMessage(string KnittingElement, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions) :
            base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MultiWideningWrongTypeOfKnittingElement, false)
        {
            this.AddParameter("Module", KnittingElement.ToString());
            this.KnittingElement = KnittingElement;
            // With null pinPositions the list is cleared, and with an empty sequence it is left as
            // the base set it.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Wrong type of knitting element for multi widening: ShapeLine {0} => KE/NA {1} ";

        }

    }
}
