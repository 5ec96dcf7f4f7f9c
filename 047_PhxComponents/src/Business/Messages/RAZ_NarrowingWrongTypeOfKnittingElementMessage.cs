/*
 * Builds a RAZ evidence message of kind RAZ_NarrowingWrongTypeOfKnittingElement around one
 * knitting element text. Each constructor adds the text as the "Module" parameter, stores it in
 * KnittingElement, records pins in BackReferencePins.PinPositions and sets the development text.
 * The caller chooses between a single Position<uint> and a sequence of ready-made pin tuples.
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
    public sealed class RAZ_NarrowingWrongTypeOfKnittingElementMessage : EvidenceMessage
    {
        public RAZ_NarrowingWrongTypeOfKnittingElementMessage(string KnittingElement, Position<uint> pinPosition) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_NarrowingWrongTypeOfKnittingElement, false)
        {
            // ToString on the string argument returns it unchanged, but it throws
            // NullReferenceException when the argument is null, so no later step runs.
            AddParameter("Module", KnittingElement.ToString());
            this.KnittingElement = KnittingElement;
            // One pin is kept as (X, Y, null), without a ControlDataKind.
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Wrong type of knitting element for narrowing: ShapeLine {0} => KE/NA {1}";
        }

        public RAZ_NarrowingWrongTypeOfKnittingElementMessage(string KnittingElement, IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>> pinPositions) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_NarrowingWrongTypeOfKnittingElement, false)
        {
            AddParameter("Module", KnittingElement.ToString());
            this.KnittingElement = KnittingElement;
            // A non-null sequence appends every tuple as given; a null sequence empties the list
            // instead of failing.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Wrong type of knitting element for narrowing: ShapeLine {0} => KE/NA {1}";
        }

        /// <summary>
        /// Set only here in the constructors; equals the "Module" parameter.
        /// </summary>
        public string KnittingElement { get; private set; }
    }
}
