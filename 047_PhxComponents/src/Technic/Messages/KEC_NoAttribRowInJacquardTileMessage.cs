using Phx.Extensions;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;
using System.Collections.Generic;
namespace Phx.Components.Technic.Messages;

/// <summary>
/// Message kind 'KEC_NoAttribRowInJacquardTile'. This message is used if a tile has no attribute row.
/// </summary>
public sealed class KEC_NoAttribRowInJacquardTileMessage : EvidenceMessage
{
    /// <summary>
    /// The constructor of a 'KEC_NoAttribRowInJacquardTile' message.
    /// </summary>
    /// <param name="context">The context object.</param>
    /// <param name="selectionQuery">The selection query for the target.</param>
    /// <param name="pinPosition">The pin position of the message. If no pin position is given one won't be set.</param>
    public KEC_NoAttribRowInJacquardTileMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoAttribRowInJacquardTile, false)
    {
        // Without a pin position the message carries no pin and relies on the selection query
        // alone.
        if (pinPosition != null)
        {
            // The control data kind stays null, because a Position supplies only the two
            // coordinates.
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "Kachel ohne Attributreihe gefunden!";
        // A weak reference keeps this message from holding the checked object alive; the context
        // may already be gone when read.
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// The constructor of a 'KEC_NoAttribRowInJacquardTile' message.
    /// </summary>
    /// <param name="context">The context object.</param>
    /// <param name="selectionQueryList">The list of selection queries for the target.</param>
    /// <param name="pinPosition">The pin position of the message.</param>
    public KEC_NoAttribRowInJacquardTileMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoAttribRowInJacquardTile, false)
    {
        // This overload takes a non-nullable position, so one pin is always present.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Kachel ohne Attributreihe gefunden!";
        Context = new WeakReference<object>(context);
        // Queries keep their input order; an empty sequence gives no selection, and duplicates are
        // not removed.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// The constructor of a 'KEC_NoAttribRowInJacquardTile' message.
    /// </summary>
    /// <param name="context">The context object.</param>
    /// <param name="selectionQueryList">The list of selection queries for the target.</param>
    /// <param name="pinPositions">The pin positions of the message.</param>
    public KEC_NoAttribRowInJacquardTileMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoAttribRowInJacquardTile, false)
    {
        DevelopmentMessage = "Kachel ohne Attributreihe gefunden!";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // Tuples are copied in unchanged, including a null x or a set control data kind.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // A null sequence clears the pins instead of only skipping the add, which drops any
            // pins set before.
            BackReferencePins.PinPositions.Clear();
        }
    }
}
