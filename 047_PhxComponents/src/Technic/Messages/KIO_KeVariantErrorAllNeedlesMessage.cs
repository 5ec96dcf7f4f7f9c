using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// A message informing the user that the knitting element for knit-in/out rows has no variant for the 'all needles' technique.
/// </summary>
public sealed class KIO_KeVariantErrorAllNeedlesMessage : EvidenceMessage
{
    /// <summary>
    /// Initializes a new instance of the message.
    /// </summary>
    /// <param name="pinPosition">Die Position im Muster.</param>
    public KIO_KeVariantErrorAllNeedlesMessage(Position<uint> pinPosition)
    : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_KeVariantErrorAllNeedles, true)
    {
        // Exactly one pin is always added, because Position<uint> is a non-nullable struct here.
        // The message carries no parameters or Context.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        // The \n splits the text into the problem and the instruction to choose a variant and
        // restart technique processing. There is no placeholder, so no parameter is added.
        DevelopmentMessage = "Das ausgewählte Strickelement für Ein/Ausstrickreihen enthält keine Variante für die Stricktechnik 'alle Nadeln'!\n" +
                             "Wählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
    }

    /// <summary>
    /// Initializes a new instance of the message.
    /// </summary>
    /// <param name="pinPositions">Die Positionen im Muster.</param>
    public KIO_KeVariantErrorAllNeedlesMessage(IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_KeVariantErrorAllNeedles, true)
    {
        // Null clears the pin list rather than leaving it; an empty sequence adds nothing.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

        DevelopmentMessage = "Das ausgewählte Strickelement für Ein/Ausstrickreihen enthält keine Variante für die Stricktechnik 'alle Nadeln'!\n" +
                             "Wählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
    }
}
