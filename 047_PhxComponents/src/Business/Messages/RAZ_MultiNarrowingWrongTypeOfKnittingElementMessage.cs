/*
 * Builds a RAZ evidence message of kind RAZ_MultiNarrowingWrongTypeOfKnittingElement that carries
 * one knitting element text. Each constructor adds the text as the "Module" parameter, keeps it in
 * KnittingElement, fills BackReferencePins.PinPositions and sets the development text. One
 * constructor takes a single Position<uint>, the other a sequence of pin tuples.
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
    public sealed class RAZ_MultiNarrowingWrongTypeOfKnittingElementMessage : EvidenceMessage
    {
        public RAZ_MultiNarrowingWrongTypeOfKnittingElementMessage(string KnittingElement, Position<uint> pinPosition) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MultiNarrowingWrongTypeOfKnittingElement, false)
        {
            // Because ToString is called on the argument, a null knitting element throws
            // NullReferenceException before the property or any pin is set.
            AddParameter("Module", KnittingElement.ToString());
            this.KnittingElement = KnittingElement;
            // The single position becomes (X, Y, null) with no ControlDataKind.
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Wrong type of knitting element for multi narrowing: ShapeLine {0} => KE/NA {1} ";
        }

        public RAZ_MultiNarrowingWrongTypeOfKnittingElementMessage(string KnittingElement, IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>> pinPositions) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MultiNarrowingWrongTypeOfKnittingElement, false)
        {
            AddParameter("Module", KnittingElement.ToString());
            this.KnittingElement = KnittingElement;
            // A non-null sequence has every tuple added as given; a null one leaves the pin list
            // cleared, not an exception.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Wrong type of knitting element for multi narrowing: ShapeLine {0} => KE/NA {1} ";
        }

        /// <summary>
        /// Written only by the constructors, so it keeps the value passed as "Module".
        /// </summary>
        public string KnittingElement { get; private set; }
    }
}
