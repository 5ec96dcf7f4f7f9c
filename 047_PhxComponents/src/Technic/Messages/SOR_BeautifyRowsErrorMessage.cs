using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

#region Messages

/// <summary>
///     Der Algorithmus zum verschönern der Reihen hat nicht in allen Fällen erfolgreich die korrekte Farbe
///     ausgefüllt
/// </summary>
[ExcludeFromCodeCoverage]
public sealed class SOR_BeautifyRowsErrorMessage : EvidenceMessage {
    /// <summary>
    ///     Instantiates the <see cref="SOR_BeautifyRowsErrorMessage" /> message.
    /// </summary>
    /// <param name="pinPosition">Xy-Coordinates of the scheme error</param>
    public SOR_BeautifyRowsErrorMessage(Position<uint> pinPosition)
        : base(EvidenceMessageKind.SOR, ProcessUnitSortRowsMessageKind.SOR_BeautifyRowsError, false) {
        // This message carries only pins, with no context or selection query, and is raised as not
        // substantial. The control data kind stays null.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Fill spaces with the correct color was not in all cases successful";
    }

    /// <summary>
    ///     Instantiates the <see cref="SOR_BeautifyRowsErrorMessage" /> message.
    /// </summary>
    /// <param name="pinPositions">Xy-Coordinates of the scheme errors</param>
    public SOR_BeautifyRowsErrorMessage(IEnumerable<(uint? x, uint y, ControlDataKind? cd)>? pinPositions)
        : base(EvidenceMessageKind.SOR, ProcessUnitSortRowsMessageKind.SOR_BeautifyRowsError, false) {
        // Entries are added in enumeration order; they may carry a null x and a control data kind.
        if (pinPositions != null) {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        } else {
            // A null list empties the pin collection, while an empty list leaves it unchanged.
            BackReferencePins.PinPositions.Clear();
        }

        this.DevelopmentMessage = "Fill spaces with the correct color was not in all cases successful";
    }
}

#endregion
