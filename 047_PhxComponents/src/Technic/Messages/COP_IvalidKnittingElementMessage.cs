/*
 * Reports an invalid knitting element during collision prevention. The message carries only pin
 * positions and a fixed development text, with no parameters, context or selection queries.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class COP_IvalidKnittingElementMessage : EvidenceMessage
    {
        /// <summary>
        /// Adds exactly one pin, with x always set and no ControlDataKind.
        /// </summary>
        public COP_IvalidKnittingElementMessage(Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_IvalidKnittingElement, true)
        {

            BackReferencePins.PinPositions.Add(new (pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = @"Invalid knitting element for moving yarn carrier.";
        }

        public COP_IvalidKnittingElementMessage(IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? controlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_IvalidKnittingElement, true)
        {

            // Pins are copied as given in enumeration order. A null sequence empties the pin list
            // instead.
            if (pinPositions is {}) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();
            DevelopmentMessage = @"Invalid knitting element for moving yarn carrier.";
        }
    }
}
