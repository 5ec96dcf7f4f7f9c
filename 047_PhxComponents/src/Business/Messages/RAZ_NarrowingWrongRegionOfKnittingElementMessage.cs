/*
 * Builds a RAZ evidence message of kind RAZ_NarrowingWrongRegionOfKnittingElement from a knitting
 * element text and a region text. Both constructors add the "Module" and "Region" parameters in
 * that order, store the two texts in properties, record the pins in BackReferencePins.PinPositions
 * and set the development text. They differ only in taking one Position<uint> or a sequence of pin
 * tuples.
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
    public sealed class RAZ_NarrowingWrongRegionOfKnittingElementMessage : EvidenceMessage
    {
        public RAZ_NarrowingWrongRegionOfKnittingElementMessage(string KnittingElement, string Region, Position<uint> pinPosition) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_NarrowingWrongRegionOfKnittingElement, false)
        {
            // A null KnittingElement throws NullReferenceException here; a null Region throws on
            // the next line, after "Module" has been added.
            AddParameter("Module", KnittingElement.ToString());
            AddParameter("Region", Region.ToString());
            this.KnittingElement = KnittingElement;
            this.Region = Region;
            // The pin is converted to (X, Y, null): X becomes uint? and the ControlDataKind slot
            // stays empty.
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Wrong region of knitting element for narrowing";
        }

        public RAZ_NarrowingWrongRegionOfKnittingElementMessage(string KnittingElement, string Region, IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>> pinPositions) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_NarrowingWrongRegionOfKnittingElement, false)
        {
            AddParameter("Module", KnittingElement.ToString());
            AddParameter("Region", Region.ToString());
            this.KnittingElement = KnittingElement;
            this.Region = Region;
            // Tuples are copied from the sequence one by one; a null sequence clears the list and
            // the message carries no pins.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Wrong region of knitting element for narrowing";
        }

        /// <summary>
        /// Holds the "Module" parameter value; private setter.
        /// </summary>
        public string KnittingElement { get; private set; }

        /// <summary>
        /// Holds the "Region" parameter value; private setter.
        /// </summary>
        public string Region { get; private set; }
    }
}
