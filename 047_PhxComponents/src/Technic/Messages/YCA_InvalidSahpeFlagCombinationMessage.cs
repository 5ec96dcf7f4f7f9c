/*
 * Evidence message reporting an invalid combination of form flags, tied to pattern positions
 * through back-reference pins. Both constructors pass the same evidence kind and recolor kind to
 * the base and set the same development text. They differ only in how pins are supplied, and the
 * message carries no parameters.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using ControlDataKind = Phx.Components.Data.PatternData.State.ControlDataKind;

namespace Phx.Components.Technic.Messages;

public sealed class YCA_InvalidSahpeFlagCombinationMessage : EvidenceMessage
{
    public YCA_InvalidSahpeFlagCombinationMessage(Position<uint> pinPosition)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_InvalidSahpeFlagCombination, true)
    {
        // A single position becomes one pin whose X is widened to uint? and whose control data
        // kind is null.
        BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
        DevelopmentMessage = "Invalid combination of Form Flags";
    }

    public YCA_InvalidSahpeFlagCombinationMessage(
        IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? Kind)> pinPositions)
        : base((EvidenceMessageKind)212992, RecolorCommonFunctionsMessageKind.YCA_InvalidSahpeFlagCombination, true)
    {
        // A null sequence is accepted: the pin list is cleared rather than an exception being
        // thrown.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

        DevelopmentMessage = "Invalid combination of Form Flags";
    }
}
