/*
 * Builds a RAZ evidence message of kind RAZ_MultiNarrowingWrongRegionOfKnittingElement from a
 * knitting element text and a region text. Each constructor adds "Module" and then "Region" as
 * parameters, mirrors both values into properties, records pins in BackReferencePins.PinPositions
 * and sets the development text. Callers choose the constructor by passing one Position<uint> or a
 * sequence of pin tuples.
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
    public sealed class RAZ_MultiNarrowingWrongRegionOfKnittingElementMessage : EvidenceMessage
    {
        public RAZ_MultiNarrowingWrongRegionOfKnittingElementMessage(string KnittingElement, string Region, Position<uint> pinPosition) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MultiNarrowingWrongRegionOfKnittingElement, false)
        {
            // Both arguments are strings; ToString returns them unchanged, and a null in either
            // throws NullReferenceException, with KnittingElement checked first.
            AddParameter("Module", KnittingElement.ToString());
            AddParameter("Region", Region.ToString());
            this.KnittingElement = KnittingElement;
            this.Region = Region;
            // A single pin is stored as (X, Y, null).
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Wrong region of knitting element for multi narrowing";
        }

        public RAZ_MultiNarrowingWrongRegionOfKnittingElementMessage(string KnittingElement, string Region, IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>> pinPositions) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MultiNarrowingWrongRegionOfKnittingElement, false)
        {
            AddParameter("Module", KnittingElement.ToString());
            AddParameter("Region", Region.ToString());
            this.KnittingElement = KnittingElement;
            this.Region = Region;
            // Each tuple of a non-null sequence is appended unchanged; when the sequence is null
            // the list is cleared instead.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Wrong region of knitting element for multi narrowing";
        }

        /// <summary>
        /// Same text as the "Module" parameter; set only during construction.
        /// </summary>
        public string KnittingElement { get; private set; }

        /// <summary>
        /// Same text as the "Region" parameter; set only during construction.
        /// </summary>
        public string Region { get; private set; }
    }
}
