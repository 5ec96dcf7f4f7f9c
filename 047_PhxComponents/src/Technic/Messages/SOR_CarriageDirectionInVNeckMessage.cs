using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

/// <summary>
///     Ein Algorithmus zum über das standard definierten Weg finden der Schlittenbewegungen in Bereichen der fertig
///     abgearbeiteten Bereiche ist unbrauchbar (error message).
/// </summary>
[ExcludeFromCodeCoverage]
public sealed class SOR_CarriageDirectionInVNeckMessage : EvidenceMessage {
    /// <summary>
    ///     Instantiates the <see cref="SOR_CarriageDirectionInVNeckMessage" /> message.
    /// </summary>
    /// <param name="context">Context.</param>
    /// <param name="selectionQuery">Selection query.</param>
    /// <param name="pinPosition">Xy-Coordinates of the scheme error</param>
    public SOR_CarriageDirectionInVNeckMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.SOR, ProcessUnitSortRowsMessageKind.SOR_CarriageDirectionInVNeck, false) {
        // A missing position records no pin, but the selection query below is still attached.
        if (pinPosition.HasValue) {
            // A single position has no control data kind, so the third slot is null.
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        // Unlike the weft-row and transfer messages, this one is raised as not substantial.
        this.DevelopmentMessage = "Defined carriage direction in area of separate rows with standard method found. Therefore this method can not be used in the complete area.";
        this.Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    ///     Instantiates the <see cref="SOR_CarriageDirectionInVNeckMessage" /> message.
    /// </summary>
    /// <param name="context">Context.</param>
    /// <param name="selectionQueryList">Selection query List.</param>
    /// <param name="pinPosition">Xy-Coordinates of the scheme error</param>
    public SOR_CarriageDirectionInVNeckMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.SOR, ProcessUnitSortRowsMessageKind.SOR_CarriageDirectionInVNeck, false) {
        // The position is mandatory in this overload, so exactly one pin is always recorded.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Defined carriage direction in area of separate rows with standard method found. Therefore this method can not be used in the complete area.";
        this.Context = new(context);
        // Every query is added as given, in enumeration order; nothing here removes duplicates.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    ///     Instantiates the <see cref="SOR_CarriageDirectionInVNeckMessage" /> message.
    /// </summary>
    /// <param name="context">Context.</param>
    /// <param name="selectionQueryList">Selection query List.</param>
    /// <param name="pinPositions">Xy-Coordinates of the scheme error</param>
    public SOR_CarriageDirectionInVNeckMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? cd)>? pinPositions)
        : base(EvidenceMessageKind.SOR, ProcessUnitSortRowsMessageKind.SOR_CarriageDirectionInVNeck, false) {
        this.DevelopmentMessage = "Defined carriage direction in area of separate rows with standard method found. Therefore this method can not be used in the complete area.";
        this.Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // List entries may have a null x or a control data kind, which the single-position
        // overloads cannot express.
        if (pinPositions != null) {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        } else {
            // A null list leaves the message with an empty pin collection. An empty list only adds
            // nothing.
            BackReferencePins.PinPositions.Clear();
        }
    }

}
