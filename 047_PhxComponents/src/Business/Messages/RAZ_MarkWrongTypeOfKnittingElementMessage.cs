/*
 * Builds a RAZ evidence message of kind RAZ_MarkWrongTypeOfKnittingElement from a shape mark and a
 * knitting element text. Each constructor adds two parameters in a fixed order, "ShapeMark" then
 * "Module", stores both texts in properties, records pins in BackReferencePins.PinPositions and
 * sets the development text. The constructors differ only in whether the pins arrive as one
 * Position<uint> or as a sequence of tuples.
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
    public sealed class RAZ_MarkWrongTypeOfKnittingElementMessage : EvidenceMessage
    {
        public RAZ_MarkWrongTypeOfKnittingElementMessage(string ShapeMark, string KnittingElement, Position<uint> pinPosition) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MarkWrongTypeOfKnittingElement, false)
        {
            // ShapeMark's ToString runs first, so a null ShapeMark throws NullReferenceException
            // before "Module" is added; a null KnittingElement throws on the next line after
            // "ShapeMark" is already in place.
            AddParameter("ShapeMark", ShapeMark.ToString());
            AddParameter("Module", KnittingElement.ToString());
            this.ShapeMark = ShapeMark;
            this.KnittingElement = KnittingElement;
            // One pin becomes (X, Y, null), carrying no ControlDataKind.
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Wrong type of knitting element for mark: Element {0}, ShapeLine {1}, ShapeMark {2} => KE/NA {3}";
        }

        public RAZ_MarkWrongTypeOfKnittingElementMessage(string ShapeMark, string KnittingElement, IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>> pinPositions) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MarkWrongTypeOfKnittingElement, false)
        {
            AddParameter("ShapeMark", ShapeMark.ToString());
            AddParameter("Module", KnittingElement.ToString());
            this.ShapeMark = ShapeMark;
            this.KnittingElement = KnittingElement;
            // A null pin sequence is not an error; the list is cleared and the message keeps no
            // pins.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Wrong type of knitting element for mark: Element {0}, ShapeLine {1}, ShapeMark {2} => KE/NA {3}";
        }

        /// <summary>
        /// Matches the "ShapeMark" parameter value; only the constructors set it.
        /// </summary>
        public string ShapeMark { get; private set; }

        /// <summary>
        /// Matches the "Module" parameter value; only the constructors set it.
        /// </summary>
        public string KnittingElement { get; private set; }
    }
}
