/*
 * Builds the KEC evidence message for more than one region of the same type, pointing back to the
 * offending pins. It carries no context object and no state selection queries, only pin positions
 * and a fixed development text.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_DuplicateRegionsMessage : EvidenceMessage
{
    #region Constructors

    public KEC_DuplicateRegionsMessage(Position<uint> pinPosition) : base(
        EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DuplicateRegions, true)
    {
        // The position becomes a tuple with a nullable X, the Y and an unset control data kind, so
        // X=3, Y=7 gives (3, 7, null).
        BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, default));
        DevelopmentMessage = "Es sind mehrere Regionen gleichen Typs vorhanden!";
    }

    public KEC_DuplicateRegionsMessage(IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>>? pinPositions) : base(
        EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DuplicateRegions, true)
    {
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // A null sequence leaves the pin list empty instead of throwing.
            BackReferencePins.PinPositions.Clear();
        }

        DevelopmentMessage = "Es sind mehrere Regionen gleichen Typs vorhanden!";
    }

    #endregion
}
