/*
 * Builds a KEC evidence message of kind KEC_AttributRowNotFound. The message points back at
 * pattern pins and carries a fixed development text. Both constructors pass true to the base
 * constructor. One takes a single position and the other takes a ready-made list of pin tuples.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_AttributRowNotFoundMessage : EvidenceMessage
    {
        public KEC_AttributRowNotFoundMessage(Position<UInt32> pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_AttributRowNotFound, true)
        {
            // A bare Position has only X and Y, so the tuple's ControlDataKind slot is filled with
            // null.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "No attribute row found!";
        }


        public KEC_AttributRowNotFoundMessage(IEnumerable<(UInt32? X, UInt32 Y, ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_AttributRowNotFound, true)
        {
            // A null list clears BackReferencePins, so the message ends with no pins at all.
            if(pinPositions != null)
            {
                pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
            }
            else
                BackReferencePins.PinPositions.Clear();
            DevelopmentMessage = "No attribute row found!";
        }
    }
}
