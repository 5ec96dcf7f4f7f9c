using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// A message informing the user that a variant in a knitting element was not found.
/// </summary>
public sealed class KIS_KeRegionNotFoundMessage : EvidenceMessage
{
    /// <summary>
    /// Der Name des Strickelements.
    /// </summary>
    public string keName { get; private set; }

    /// <summary>
    /// Initializes a new instance of the message.
    /// </summary>
    /// <param name="keName">Der Name des Strickelement.</param>
    /// <param name="pinPosition">Die Position im Muster.</param>
    public KIS_KeRegionNotFoundMessage(string keName, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_KeRegionNotFound, true)
    {
        // ToString on a null keName throws NullReferenceException before the pin is added.
        this.AddParameter("keName", keName.ToString());
        this.keName = keName;

        // This message sets no Context or selection query. The pin, with a null control data kind,
        // is its only link into the pattern.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Variante in Strickelement '{0}' nicht gefunden!";
    }

    /// <summary>
    /// Initializes a new instance of the message.
    /// </summary>
    /// <param name="keName">Der Name des Strickelement.</param>
    /// <param name="pinPositions">Die Position im Muster.</param>
    public KIS_KeRegionNotFoundMessage(string keName, IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_KeRegionNotFound, true)
    {
        this.AddParameter("keName", keName.ToString());
        this.keName = keName;

        // Null clears the pin list rather than leaving it alone; an empty sequence adds nothing.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

        DevelopmentMessage = "Variante in Strickelement '{0}' nicht gefunden!";
    }
}
