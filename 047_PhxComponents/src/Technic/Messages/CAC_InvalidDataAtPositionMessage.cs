/*
 * Creates the CAC evidence message for data that is not allowed at a warp-thread technique
 * position. Each constructor fixes the message kind, stores the German development text and the
 * wrapped context, and fills the back-reference lists for state selection queries and pin
 * positions. The overloads differ in input shape: one query with an optional pin, a query list
 * with one pin, or a query list with a pin collection.
 */
namespace Phx.Components.Technic.Messages;
using Data;
using Data.PatternData.State;
using Extensions;
using Infrastructure;

using System.Collections.Generic;

public sealed class CAC_InvalidDataAtPositionMessage : EvidenceMessage
{
    public CAC_InvalidDataAtPositionMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidDataAtPosition, true)
    {
        if (pinPosition.HasValue)
            BackReferencePins.PinPositions.Add(((uint?, uint, ControlDataKind?))(pinPosition.Value.X, pinPosition.Value.Y, default));
        DevelopmentMessage = $"Kettfaden-Technik: Daten sind an dieser Position nicht zulässig.";
        Context            = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// The position here is not nullable, so this constructor always adds exactly one pin. The
    /// query list may add any number of queries, including none.
    /// </summary>
    public CAC_InvalidDataAtPositionMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidDataAtPosition, true)
    {
        BackReferencePins.PinPositions.Add(((uint?, uint, ControlDataKind?))(pinPosition.X, pinPosition.Y, default));
        DevelopmentMessage = $"Kettfaden-Technik: Daten sind an dieser Position nicht zulässig.";
        Context            = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Pins arrive as complete tuples, so callers can supply a ControlDataKind or a null X, which
    /// the other two constructors never produce.
    /// </summary>
    public CAC_InvalidDataAtPositionMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidDataAtPosition, true)
    {
        DevelopmentMessage = $"Kettfaden-Technik: Daten sind an dieser Position nicht zulässig.";
        Context            = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();
    }
}
