/*
 * Builds a RAZ evidence message of kind RAZ_MultiNarrowingDistanceError that only records
 * back-reference pins and takes no parameters. Both constructors call EvidenceMessage with the
 * same kind pair and false flag, add the pins and set the fixed development text.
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
    public sealed class RAZ_MultiNarrowingDistanceErrorMessage : EvidenceMessage
    {
        public RAZ_MultiNarrowingDistanceErrorMessage(Position<uint> pinPosition) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MultiNarrowingDistanceError, false)
        {
            // The position is stored as (X, Y, null); X is widened to uint? and no ControlDataKind
            // is attached.
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Cannot insert multinarrowing, the range is to small";
        }

        public RAZ_MultiNarrowingDistanceErrorMessage(IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>> pinPositions) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MultiNarrowingDistanceError, false)
        {
            // Tuples from the sequence are added one by one as given, including any
            // ControlDataKind they carry.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null sequence clears the pin list rather than throwing, so the message can
                // exist with no pins.
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Cannot insert multinarrowing, the range is to small";
        }
    }
}
