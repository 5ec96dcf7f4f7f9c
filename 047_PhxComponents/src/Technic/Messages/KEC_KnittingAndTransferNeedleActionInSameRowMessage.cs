using Phx.Extensions;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;
using System.Collections.Generic;
namespace Phx.Components.Technic.Messages;

/// <summary>
/// Message kind 'KEC_KnittingAndTransferNeedleActionInSameRow'. This message is used if
/// a row contains a transfer needle action and a knitting needle action.
/// </summary>
public sealed class KEC_KnittingAndTransferNeedleActionInSameRowMessage : EvidenceMessage
{
    /// <summary>
    /// The constructor of a 'KEC_KnittingAndTransferNeedleActionInSameRow' message.
    /// </summary>
    /// <param name="context">The context object.</param>
    /// <param name="selectionQuery">The selection query for the target.</param>
    /// <param name="pinPosition">The pin position of the message. If no pin position is given one won't be set.</param>
    public KEC_KnittingAndTransferNeedleActionInSameRowMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_KnittingAndTransferNeedleActionInSameRow, false)
    {
        // With no pin position no pin is added, and only the selection query marks the row.
        if (pinPosition != null)
        {
            // The control data kind is left null since the single Position has no such field.
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "Umhängevorgabe und Strickvorgabe in einer Reihe gefunden!";
        // The context is kept through a weak reference so the message never extends its lifetime;
        // it may be collected before use.
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// The constructor of a 'KEC_KnittingAndTransferNeedleActionInSameRow' message.
    /// </summary>
    /// <param name="context">The context object.</param>
    /// <param name="selectionQueryList">The list of selection queries for the target.</param>
    /// <param name="pinPosition">The pin position of the message.</param>
    public KEC_KnittingAndTransferNeedleActionInSameRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_KnittingAndTransferNeedleActionInSameRow, false)
    {
        // The position cannot be null in this overload, so the message always has one pin.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Umhängevorgabe und Strickvorgabe in einer Reihe gefunden!";
        Context = new WeakReference<object>(context);
        // Every query is added in order; an empty sequence means nothing to select, and duplicates
        // stay.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// The constructor of a 'KEC_KnittingAndTransferNeedleActionInSameRow' message.
    /// </summary>
    /// <param name="context">The context object.</param>
    /// <param name="selectionQueryList">The list of selection queries for the target.</param>
    /// <param name="pinPositions">The pin positions of the message.</param>
    public KEC_KnittingAndTransferNeedleActionInSameRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_KnittingAndTransferNeedleActionInSameRow, false)
    {
        DevelopmentMessage = "Umhängevorgabe und Strickvorgabe in einer Reihe gefunden!";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // Each tuple goes in as given, keeping a null x and any control data kind.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // Passing null clears the pin list, removing pins the base may already hold.
            BackReferencePins.PinPositions.Clear();
        }
    }
}
