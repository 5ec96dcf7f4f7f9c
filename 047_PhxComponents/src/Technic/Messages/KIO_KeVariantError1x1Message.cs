using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// A message informing the user that the knitting element for knit-in/out rows has no variant for the '1x1' technique.
/// </summary>
public sealed class KIO_KeVariantError1x1Message : EvidenceMessage
{
    /// <summary>
    /// Initializes a new instance of the message.
    /// </summary>
    /// <param name="pinPosition">Die Position im Muster.</param>
    public KIO_KeVariantError1x1Message(Position<uint> pinPosition)
        : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_KeVariantError1x1, true)
    {
        // The message adds no parameters, and its text has no placeholder. The pin, with a null
        // control data kind, is its only back reference.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        // Two lines joined by \n: first the problem, then the instruction to pick a variant and
        // rerun technique processing.
        DevelopmentMessage = "Das ausgewählte Strickelement für Ein/Ausstrickreihen enthält keine Variante für die Stricktechnik '1x1'!\n" +
                             "Wählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
    }

    /// <summary>
    /// Initializes a new instance of the message.
    /// </summary>
    /// <param name="pinPositions">Die Positionen im Muster.</param>
    public KIO_KeVariantError1x1Message(IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_KeVariantError1x1, true)
    {
        // A null sequence empties the pin list; an empty one adds no pins.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

        DevelopmentMessage = "Das ausgewählte Strickelement für Ein/Ausstrickreihen enthält keine Variante für die Stricktechnik '1x1'!\n" +
                             "Wählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
    }
}
