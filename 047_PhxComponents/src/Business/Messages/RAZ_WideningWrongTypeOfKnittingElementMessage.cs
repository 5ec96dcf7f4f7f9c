/*
 * Builds a RAZ evidence message of kind RAZ_WideningWrongTypeOfKnittingElement from one knitting
 * element text. Each constructor adds the text as the "Module" parameter, keeps it in
 * KnittingElement, records the pins in BackReferencePins.PinPositions and then sets the
 * development text. One constructor takes a single Position<uint>, the other a sequence of pin
 * tuples that may carry a ControlDataKind.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class RAZ_WideningWrongTypeOfKnittingElementMessage : EvidenceMessage
    {
        public RAZ_WideningWrongTypeOfKnittingElementMessage(string KnittingElement, Position<uint> pinPosition) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_WideningWrongTypeOfKnittingElement, false)
        {
            // The argument is already a string, so ToString just returns it; null throws
            // NullReferenceException before anything is stored.
            AddParameter("Module", KnittingElement.ToString());
            this.KnittingElement = KnittingElement;
            // A single pin is stored as (X, Y, null): X is widened to uint? and no ControlDataKind
            // is set.
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Wrong type of knitting element for widening: ShapeLine {0} => KE/NA {1}";

        }

        public RAZ_WideningWrongTypeOfKnittingElementMessage(string KnittingElement, IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>> pinPositions) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_WideningWrongTypeOfKnittingElement, false)
        {
            AddParameter("Module", KnittingElement.ToString());
            this.KnittingElement = KnittingElement;
            // Each tuple from a non-null sequence is appended unchanged; a null sequence clears
            // the list, giving a message with no pins.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Wrong type of knitting element for widening: ShapeLine {0} => KE/NA {1}";
        }

        /// <summary>
        /// Assigned only in the constructors, so it stays equal to the "Module" parameter.
        /// </summary>
        public string KnittingElement { get; private set; }
    }
}
