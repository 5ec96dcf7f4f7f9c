using Phx.Extensions;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;
using System.Collections.Generic;
namespace Phx.Components.Technic.Messages;

/// <summary>
/// Message kind 'KEC_RangeMarksTooManyRanges'. This message is used if too many repeat ranges are defined.
/// </summary>
public sealed class KEC_RangeMarksTooManyRangesMessage : EvidenceMessage
{
    /// <summary>
    /// The constructor of a 'KEC_RangeMarksTooManyRanges' message.
    /// </summary>
    /// <param name="context">The context object.</param>
    /// <param name="selectionQuery">The selection query for the target.</param>
    /// <param name="pinPosition">The pin position of the message. If no pin position is given one won't be set.</param>
    public KEC_RangeMarksTooManyRangesMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_RangeMarksTooManyRanges, false)
    {
        // A null position means the message has no pin and only the selection query locates it.
        if (pinPosition != null)
        {
            // The control data kind stays null since a Position carries only coordinates.
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "Zu viele Wiederholbereiche definiert";
        // The weak reference keeps the context collectable; it may no longer exist when the
        // message is shown.
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// The constructor of a 'KEC_RangeMarksTooManyRanges' message.
    /// </summary>
    /// <param name="context">The context object.</param>
    /// <param name="selectionQueryList">The list of selection queries for the target.</param>
    /// <param name="pinPosition">The pin position of the message.</param>
    public KEC_RangeMarksTooManyRangesMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_RangeMarksTooManyRanges, false)
    {
        // This overload always adds one pin, since the position is not nullable.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Zu viele Wiederholbereiche definiert";
        Context = new WeakReference<object>(context);
        // Queries are added in input order; empty input gives no selection and duplicates remain.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// The constructor of a 'KEC_RangeMarksTooManyRanges' message.
    /// </summary>
    /// <param name="context">The context object.</param>
    /// <param name="selectionQueryList">The list of selection queries for the target.</param>
    /// <param name="pinPositions">The pin positions of the message.</param>
    public KEC_RangeMarksTooManyRangesMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_RangeMarksTooManyRanges, false)
    {
        DevelopmentMessage = "Zu viele Wiederholbereiche definiert";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions != null)
        {
            // Tuples go in unchanged, keeping a null x and any control data kind.
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // A null sequence clears the pin list instead of adding nothing, dropping pins set
            // before.
            BackReferencePins.PinPositions.Clear();
        }
    }
}
