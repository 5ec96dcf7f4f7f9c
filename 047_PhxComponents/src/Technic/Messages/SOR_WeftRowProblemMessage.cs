using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

/// <summary>
///     Schussfaden Einlegereihen und Schussfaden Fixierreihen dürfen nicht aufgeteilt und nicht voneinander getrennt
///     werden
/// </summary>
[ExcludeFromCodeCoverage]
public sealed class SOR_WeftRowProblemMessage : EvidenceMessage {
    /// <summary>
    ///     Instantiates the <see cref="SOR_WeftRowProblemMessage" /> message.
    /// </summary>
    /// <param name="context">Context.</param>
    /// <param name="selectionQuery">Selection query.</param>
    /// <param name="pinPosition">Xy-Coordinates of the scheme error</param>
    public SOR_WeftRowProblemMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.SOR, ProcessUnitSortRowsMessageKind.SOR_WeftRowProblem, true) {
        // With no position, only the selection query identifies the split weft rows.
        if (pinPosition.HasValue) {
            // The control data kind is left null for a single position.
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        // Raised as substantial, like the additional-transfer message and unlike the
        // carriage-direction and beautify messages.
        this.DevelopmentMessage = "Schussfaden Einlegereihen und Schussfaden Fixierreihen dürfen nicht aufgeteilt und nicht voneinander getrennt werden";
        this.Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    ///     Instantiates the <see cref="SOR_WeftRowProblemMessage" /> message.
    /// </summary>
    /// <param name="context">Context.</param>
    /// <param name="selectionQueryList">Selection query List.</param>
    /// <param name="pinPosition">Xy-Coordinates of the scheme error</param>
    public SOR_WeftRowProblemMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.SOR, ProcessUnitSortRowsMessageKind.SOR_WeftRowProblem, true) {
        // This overload requires a position, so it always adds exactly one pin ahead of the
        // queries.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Schussfaden Einlegereihen und Schussfaden Fixierreihen dürfen nicht aufgeteilt und nicht voneinander getrennt werden";
        this.Context = new(context);
        // Queries are appended in enumeration order without de-duplication; a lazy sequence is
        // enumerated once here.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    ///     Instantiates the <see cref="SOR_WeftRowProblemMessage" /> message.
    /// </summary>
    /// <param name="context">Context.</param>
    /// <param name="selectionQueryList">Selection query List.</param>
    /// <param name="pinPositions">Xy-Coordinates of the scheme error</param>
    public SOR_WeftRowProblemMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? cd)>? pinPositions)
        : base(EvidenceMessageKind.SOR, ProcessUnitSortRowsMessageKind.SOR_WeftRowProblem, true) {
        this.DevelopmentMessage = "Schussfaden Einlegereihen und Schussfaden Fixierreihen dürfen nicht aufgeteilt und nicht voneinander getrennt werden";
        this.Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // Entries may leave x null or name a control data kind, neither of which a single position
        // can carry.
        if (pinPositions != null) {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        } else {
            // A null list clears the pin collection, whereas an empty list leaves it untouched.
            BackReferencePins.PinPositions.Clear();
        }
    }

}
