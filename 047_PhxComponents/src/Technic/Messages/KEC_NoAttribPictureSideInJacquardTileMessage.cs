using Phx.Extensions;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;
using System.Collections.Generic;
namespace Phx.Components.Technic.Messages;

/// <summary>
/// Message kind 'KEC_NoAttribPictureSideInJacquardTile'. This message is used if a tile has no attribute for the picture side.
/// </summary>
public sealed class KEC_NoAttribPictureSideInJacquardTileMessage : EvidenceMessage
{
    /// <summary>
    /// The constructor of a 'KEC_NoAttribPictureSideInJacquardTile' message.
    /// </summary>
    /// <param name="context">The context object.</param>
    /// <param name="selectionQuery">The selection query for the target.</param>
    /// <param name="pinPosition">The pin position of the message. If no pin position is given one won't be set.</param>
    public KEC_NoAttribPictureSideInJacquardTileMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoAttribPictureSideInJacquardTile, false)
    {
        // A null pin position leaves the message without a pin, so only the selection query points
        // at the target.
        if (pinPosition != null)
        {
            // The control data kind is always null here, since a single Position carries only X
            // and Y.
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "Kachel ohne Angabe der Bildseite in den Attributen gefunden!";
        // The context is held weakly, so the message does not keep the checked object alive;
        // readers must expect it may be collected.
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// The constructor of a 'KEC_NoAttribPictureSideInJacquardTile' message.
    /// </summary>
    /// <param name="context">The context object.</param>
    /// <param name="selectionQueryList">The list of selection query for the target.</param>
    /// <param name="pinPosition">The pin position of the message.</param>
    public KEC_NoAttribPictureSideInJacquardTileMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoAttribPictureSideInJacquardTile, false)
    {
        // The pin position is not nullable in this overload, so exactly one pin is always added.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Kachel ohne Angabe der Bildseite in den Attributen gefunden!";
        Context = new WeakReference<object>(context);
        // Queries are appended in the order given; an empty list leaves the selection empty, and
        // duplicates are kept.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// The constructor of a 'KEC_NoAttribPictureSideInJacquardTile' message.
    /// </summary>
    /// <param name="context">The context object.</param>
    /// <param name="selectionQueryList">The list of selection query for the target.</param>
    /// <param name="pinPositions">The pin positions of the message.</param>
    public KEC_NoAttribPictureSideInJacquardTileMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoAttribPictureSideInJacquardTile, false)
    {
        DevelopmentMessage = "Kachel ohne Angabe der Bildseite in den Attributen gefunden!";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // Each tuple is added as given, so a null x and a control data kind pass through
        // unchanged.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // Null pin positions clear the pin list rather than adding nothing, so any pins
            // already present from the base are removed.
            BackReferencePins.PinPositions.Clear();
        }
    }
}
