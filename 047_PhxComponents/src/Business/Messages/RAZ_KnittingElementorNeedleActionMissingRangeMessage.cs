/*
 * Builds a RAZ evidence message of kind RAZ_KnittingElementorNeedleActionMissingRange that carries
 * a knitting range description and the affected pins. Each constructor registers the description
 * as a parameter under the key "KnittingRangeDescription", the same name as the property that also
 * keeps it. It then fills BackReferencePins.PinPositions from one Position<uint> or from a
 * sequence of tuples and sets the development text.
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
    public sealed class RAZ_KnittingElementorNeedleActionMissingRangeMessage : EvidenceMessage
    {
        public RAZ_KnittingElementorNeedleActionMissingRangeMessage(string KnittingRangeDescription, Position<uint> pinPosition) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_KnittingElementorNeedleActionMissingRange, false)
        {
            // The description is a string, so ToString only returns it; passing null throws
            // NullReferenceException at this call.
            AddParameter("KnittingRangeDescription", KnittingRangeDescription.ToString());
            this.KnittingRangeDescription = KnittingRangeDescription;
            // The single pin is converted to (X, Y, null): X becomes a non-null uint? and no
            // ControlDataKind is attached.
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Knitting element or needle action not found in KnittingRangeType";
        }

        public RAZ_KnittingElementorNeedleActionMissingRangeMessage(string KnittingRangeDescription, IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>> pinPositions) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_KnittingElementorNeedleActionMissingRange, false)
        {
            AddParameter("KnittingRangeDescription", KnittingRangeDescription.ToString());
            this.KnittingRangeDescription = KnittingRangeDescription;
            // Every tuple in a non-null sequence is added unchanged, keeping any ControlDataKind
            // it carries; a null sequence instead empties the pin list.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Knitting element or needle action not found in KnittingRangeType";
        }

        /// <summary>
        /// Holds the same text that was added as the parameter; it cannot change after
        /// construction.
        /// </summary>
        public string KnittingRangeDescription { get; private set; }
    }
}
