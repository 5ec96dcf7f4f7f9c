/*
 * Builds a RAZ evidence message of kind RAZ_BindOffMustBeKnittingElement that only records
 * back-reference pins. Both constructors pass the same kind pair and a false flag to
 * EvidenceMessage, fill BackReferencePins.PinPositions and then set the fixed development text; no
 * parameters are added.
 */
using Phx.Components.Infrastructure;
using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class RAZ_BindOffMustBeKnittingElementMessage : EvidenceMessage
    {
        public RAZ_BindOffMustBeKnittingElementMessage(Position<uint> pinPosition) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_BindOffMustBeKnittingElement, false)
        {
            // The single pin becomes an (X, Y, null) tuple: X is widened to uint? and the
            // ControlDataKind slot is left null.
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Bind off requires a knitting element";
        }

        public RAZ_BindOffMustBeKnittingElementMessage(IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>> pinPositions) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_BindOffMustBeKnittingElement, false)
        {
            // Each tuple the sequence yields is added as given, so callers can supply their own
            // ControlDataKind per pin.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null sequence does not throw; the pin list is emptied instead, leaving the
                // message with no back-reference pins.
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Bind off requires a knitting element";
        }
    }
}
