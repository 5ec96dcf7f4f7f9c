/*
 * Creates the PRE_NotSunkenStitchAndTuckInSameRowNotAllowed evidence message, stating that a
 * not-sunken stitch and a tuck may not share a row. It passes true as the base constructor's third
 * argument, where the neighbouring messages pass false. The rest follows the common pattern of
 * fixed text, a weakly held context, selection queries and pin back-references across three
 * constructor overloads.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class PRE_NotSunkenStitchAndTuckInSameRowNotAllowedMessage : EvidenceMessage
{
    public PRE_NotSunkenStitchAndTuckInSameRowNotAllowedMessage(object context, string selectionQuery, Data.Position<uint>? pinPosition) :
        base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NotSunkenStitchAndTuckInSameRowNotAllowed, true)
    {
        // Without a position no pin is recorded, but the selection query is still added.
        if (pinPosition != null)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

        DevelopmentMessage = "Die Nadelaktionen 'Nicht kulierte Masche' und 'Fang' sind in einer Reihe nicht erlaubt.";
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PRE_NotSunkenStitchAndTuckInSameRowNotAllowedMessage(object context, IEnumerable<string> selectionQueryList, Data.Position<uint> pinPosition) :
        base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NotSunkenStitchAndTuckInSameRowNotAllowed, true)
    {
        // The single pin becomes the tuple (X, Y, null) to match the pin list's element type.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "Die Nadelaktionen 'Nicht kulierte Masche' und 'Fang' sind in einer Reihe nicht erlaubt.";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public PRE_NotSunkenStitchAndTuckInSameRowNotAllowedMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions) :
        base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NotSunkenStitchAndTuckInSameRowNotAllowed, true)
    {
        DevelopmentMessage = "Die Nadelaktionen 'Nicht kulierte Masche' und 'Fang' sind in einer Reihe nicht erlaubt.";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // Null clears the pin list rather than adding to it.
        if (pinPositions != null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}
