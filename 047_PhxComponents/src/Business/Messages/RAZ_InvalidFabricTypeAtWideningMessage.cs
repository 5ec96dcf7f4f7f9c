/*
 * Builds an RAZ evidence message, sub-kind RAZ_InvalidFabricTypeAtWidening, reporting a widening
 * element with the wrong fabric type. The element string goes both into the "Module" parameter and
 * into KnittingElement. Pins come either from a single position or from a ready-made tuple
 * sequence, and the development text is the same in both constructors.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class RAZ_InvalidFabricTypeAtWideningMessage : EvidenceMessage
    {
        public string KnittingElement { get; private set; }

        public RAZ_InvalidFabricTypeAtWideningMessage(string KnittingElement, Position<uint> pinPosition)
            : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_InvalidFabricTypeAtWidening, false)
        {
            this.AddParameter("Module", KnittingElement.ToString());
            this.KnittingElement = KnittingElement;
            // The position becomes the tuple (X, Y, null): X fills the nullable first slot, and
            // the ControlDataKind slot stays null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Widening element has wrong fabric type";
        }

        public RAZ_InvalidFabricTypeAtWideningMessage(string KnittingElement, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_InvalidFabricTypeAtWidening, false)
        {
            this.AddParameter("Module", KnittingElement.ToString());
            this.KnittingElement = KnittingElement;
            // Null input leaves the pin list cleared, while a non-null sequence has every tuple
            // appended as enumerated.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Widening element has wrong fabric type";
        }
    }
}
