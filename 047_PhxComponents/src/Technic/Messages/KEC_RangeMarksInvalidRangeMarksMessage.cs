using Phx.Extensions;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;
using System.Collections.Generic;
namespace Phx.Components.Technic.Messages;

/// <summary>
/// Message kind 'KEC_RangeMarksInvalidRangeMarks'. This message is used if invalid range marks are present.
/// </summary>
public sealed class KEC_RangeMarksInvalidRangeMarksMessage : EvidenceMessage
{
    /// <summary>
    /// The constructor of a 'KEC_RangeMarksInvalidRangeMarks' message.
    /// </summary>
    /// <param name="context">The context object.</param>
    /// <param name="selectionQuery">The selection query for the target.</param>
    /// <param name="pinPosition">The pin position of the message. If no pin position is given one won't be set.</param>
    public KEC_RangeMarksInvalidRangeMarksMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_RangeMarksInvalidRangeMarks, false)
    {
        // No pin is added when the position is null; the selection query then is the only pointer.
        if (pinPosition != null)
        {
            // Control data kind is null because Position holds only X and Y.
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "Ungültige Bereichsmarkierungen vorhanden";
        // Held weakly so the message does not pin the checked object in memory; it may be
        // collected.
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// The constructor of a 'KEC_RangeMarksInvalidRangeMarks' message.
    /// </summary>
    /// <param name="context">The context object.</param>
    /// <param name="selectionQueryList">The list of selection queries for the target.</param>
    /// <param name="pinPosition">The pin position of the message.</param>
    public KEC_RangeMarksInvalidRangeMarksMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_RangeMarksInvalidRangeMarks, false)
    {
        // The non-nullable position guarantees exactly one pin in this overload.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Ungültige Bereichsmarkierungen vorhanden";
        Context = new WeakReference<object>(context);
        // Queries keep their order; an empty sequence selects nothing, duplicates are kept.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// The constructor of a 'KEC_RangeMarksInvalidRangeMarks' message.
    /// </summary>
    /// <param name="context">The context object.</param>
    /// <param name="selectionQueryList">The list of selection queries for the target.</param>
    /// <param name="pinPositions">The pin positions of the message.</param>
    public KEC_RangeMarksInvalidRangeMarksMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_RangeMarksInvalidRangeMarks, false)
    {
        DevelopmentMessage = "Ungültige Bereichsmarkierungen vorhanden";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // Each tuple is stored as given, including null x and any control data kind.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // Null clears the pins rather than leaving them, so earlier pins from the base are
            // dropped.
            BackReferencePins.PinPositions.Clear();
        }
    }
}
