/*
 * Builds an RAZ evidence message, sub-kind RAZ_InvalidFabricTypeAtNarrowing, reporting a narrowing
 * element whose fabric type is wrong. Both constructors store the element string as the "Module"
 * parameter and in KnittingElement, attach back-reference pins and set a fixed English development
 * text. They differ only in whether they take one position or a sequence of pin tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class RAZ_InvalidFabricTypeAtNarrowingMessage : EvidenceMessage
    {
        public string KnittingElement { get; private set; }

        public RAZ_InvalidFabricTypeAtNarrowingMessage(string KnittingElement, Position<uint> pinPosition)
            : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_InvalidFabricTypeAtNarrowing, false)
        {
            // A null KnittingElement throws NullReferenceException at ToString, before the
            // property or any pin is set.
            this.AddParameter("Module", KnittingElement.ToString());
            this.KnittingElement = KnittingElement;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Narrowing element has wrong fabric type";
        }

        public RAZ_InvalidFabricTypeAtNarrowingMessage(string KnittingElement, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_InvalidFabricTypeAtNarrowing, false)
        {
            this.AddParameter("Module", KnittingElement.ToString());
            this.KnittingElement = KnittingElement;
            // A null sequence clears the pin list instead of throwing. An empty sequence adds
            // nothing, and each tuple it yields is appended unchanged.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Narrowing element has wrong fabric type";
        }
    }
}
