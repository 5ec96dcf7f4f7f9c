/*
 * Builds a RAZ evidence message of kind RAZ_FadeOutWrongTypeOfKnittingElement around one knitting
 * element text. Each constructor adds the text as the "Module" parameter, keeps a copy in
 * KnittingElement, fills BackReferencePins.PinPositions and sets the development text. Callers
 * pick the constructor by whether they hold a single Position<uint> or a sequence of pin tuples.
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
    public sealed class RAZ_FadeOutWrongTypeOfKnittingElementMessage : EvidenceMessage
    {
        public RAZ_FadeOutWrongTypeOfKnittingElementMessage(string KnittingElement, Position<uint> pinPosition) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_FadeOutWrongTypeOfKnittingElement, false)
        {
            // Calling ToString on the string argument makes a null value throw
            // NullReferenceException before anything else in the constructor runs.
            AddParameter("Module", KnittingElement.ToString());
            this.KnittingElement = KnittingElement;
            // The position's X and Y go into the tuple; the third slot, the ControlDataKind, stays
            // null.
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Wrong type of knitting element for fade out: ShapeLine {0} => KE/NA {1}";
        }

        public RAZ_FadeOutWrongTypeOfKnittingElementMessage(string KnittingElement, IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>> pinPositions) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_FadeOutWrongTypeOfKnittingElement, false)
        {
            AddParameter("Module", KnittingElement.ToString());
            this.KnittingElement = KnittingElement;
            // When pinPositions is null the list is cleared rather than filled, so the message is
            // still built but points at no pin.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Wrong type of knitting element for fade out: ShapeLine {0} => KE/NA {1}";
        }

        /// <summary>
        /// Private setter, written only in the constructors.
        /// </summary>
        public string KnittingElement { get; private set; }
    }
}
