/*
 * Defines the CAC evidence message raised when a colour segment carries more than one rotation
 * direction in a row. Each constructor sets the fixed kind values through the base call, assigns
 * the German development text and Context, and registers selection queries and pin positions as
 * back-references. The overloads cover a single query with an optional pin, a list with one
 * required pin, and a list with an optional tuple collection.
 */
namespace Phx.Components.Technic.Messages;
using Data;
using Data.PatternData.State;
using Extensions;
using Infrastructure;

using System.Collections.Generic;

public sealed class CAC_WarpRotationPerColorSegmentMessage : EvidenceMessage
{
    public CAC_WarpRotationPerColorSegmentMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WarpRotationPerColorSegment, true)
    {
        if (pinPosition.HasValue)
            BackReferencePins.PinPositions.Add(((uint?, uint, ControlDataKind?))(pinPosition.Value.X, pinPosition.Value.Y, default));
        // The text states the rule the message reports: each colour segment may specify only one
        // rotation direction per row.
        DevelopmentMessage = $"Kettfaden-Technik: je Farb-Segment darf je Reihe nur eine Drehrichtung angegeben werden.";
        Context            = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public CAC_WarpRotationPerColorSegmentMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WarpRotationPerColorSegment, true)
    {
        BackReferencePins.PinPositions.Add(((uint?, uint, ControlDataKind?))(pinPosition.X, pinPosition.Y, default));
        DevelopmentMessage = $"Kettfaden-Technik: je Farb-Segment darf je Reihe nur eine Drehrichtung angegeben werden.";
        Context            = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Tuples are added exactly as supplied, including any kind or null X. Passing null for the
    /// collection clears PinPositions.
    /// </summary>
    public CAC_WarpRotationPerColorSegmentMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WarpRotationPerColorSegment, true)
    {
        DevelopmentMessage = $"Kettfaden-Technik: je Farb-Segment darf je Reihe nur eine Drehrichtung angegeben werden.";
        Context            = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();
    }
}
