using Phx.Extensions;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;
using System.Collections.Generic;
namespace Phx.Components.Technic.Messages;

/// <summary>
/// Message kind 'KEC_MissingRegionKey'. This message is used if there are rows without a region assignment.
/// </summary>
public sealed class KEC_MissingRegionKeyMessage : EvidenceMessage
{
    /// <summary>
    /// The constructor of a 'KEC_MissingRegionKey' message.
    /// </summary>
    /// <param name="pinPosition">The pin position of the message.</param>
    public KEC_MissingRegionKeyMessage(Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_MissingRegionKey, false)
    {
        // This message has no context and no selection query; the pin is the only back reference.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Es sind Reihen ohne Regionzuweisung vorhanden!";
    }

    /// <summary>
    /// The constructor of a 'KEC_MissingRegionKey' message.
    /// </summary>
    /// <param name="pinPositions">The pin positions of the message.</param>
    public KEC_MissingRegionKeyMessage(IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_MissingRegionKey, false)
    {
        // Tuples are added unchanged; null x and control data kind values are preserved.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // A null sequence empties the pin list, leaving the message with no back reference at
            // all.
            BackReferencePins.PinPositions.Clear();
        }

        DevelopmentMessage = "Es sind Reihen ohne Regionzuweisung vorhanden!";
    }
}
