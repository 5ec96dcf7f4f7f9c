using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// A message informing the user that a knitting element could not be localized.
/// </summary>
public sealed class KIS_KeLocalizeFailedMessage : EvidenceMessage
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
    public KIS_KeLocalizeFailedMessage(string keName, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_KeLocalizeFailed, true)
    {
        // A null keName throws NullReferenceException here, so no pin is recorded for it.
        this.AddParameter("keName", keName.ToString());
        this.keName = keName;

        // The single pin is the message's only back reference; no Context or selection query is
        // set.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // This text is English, unlike the German texts of the sibling messages; its one
        // placeholder is {0}.
        DevelopmentMessage = "Knitting element'{0}' could not be localized!";
    }

    /// <summary>
    /// Initializes a new instance of the message.
    /// </summary>
    /// <param name="keName">Der Name des Strickelement.</param>
    /// <param name="pinPositions">Die Positionen im Muster.</param>
    public KIS_KeLocalizeFailedMessage(string keName, IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_KeLocalizeFailed, true)
    {
        this.AddParameter("keName", keName.ToString());
        this.keName = keName;

        // Null clears the pin list instead of skipping; an empty sequence adds no pins.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

        DevelopmentMessage = "Knitting element'{0}' could not be localized!";
    }
}
