/*
 * Builds a RAZ evidence message of kind RAZ_StartWrongTypeOfKnittingElement that carries one
 * knitting element text and its pins. Each constructor adds the text as the "Module" parameter,
 * keeps it in KnittingElement, fills BackReferencePins.PinPositions and sets the development text.
 * The two constructors differ only in the pin input: one Position<uint> or a sequence of tuples.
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
    public sealed class RAZ_StartWrongTypeOfKnittingElementMessage : EvidenceMessage
    {
        public RAZ_StartWrongTypeOfKnittingElementMessage(string KnittingElement, Position<uint> pinPosition) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_StartWrongTypeOfKnittingElement, false)
        {
            // With a null argument this ToString call throws NullReferenceException, so the
            // parameter, the property and the pins are never set.
            AddParameter("Module", KnittingElement.ToString());
            this.KnittingElement = KnittingElement;
            // The position's X and Y form the tuple, and its ControlDataKind is null.
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Wrong type of knitting element for start: KE/NA {0} ";
        }

        public RAZ_StartWrongTypeOfKnittingElementMessage(string KnittingElement, IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>> pinPositions) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_StartWrongTypeOfKnittingElement, false)
        {
            AddParameter("Module", KnittingElement.ToString());
            this.KnittingElement = KnittingElement;
            // Tuples from a non-null sequence are added unchanged; null clears the pin list and
            // the constructor still finishes.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Wrong type of knitting element for start: KE/NA {0} ";
        }

        /// <summary>
        /// Keeps the text given as "Module"; only the constructors assign it.
        /// </summary>
        public string KnittingElement { get; private set; }
    }
}
