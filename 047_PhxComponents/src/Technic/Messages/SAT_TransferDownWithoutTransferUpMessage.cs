using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

/// <summary>
///     Umhängen von einem Zusatzbett auf ein Hauptnadelbett ohne vorheriges Umhängen auf das Zusatzbett nicht möglich
/// </summary>
[ExcludeFromCodeCoverage]
public sealed class SAT_TransferDownWithoutTransferUpMessage : EvidenceMessage {
    /// <summary>
    ///     Instantiates the <see cref="SAT_TransferDownWithoutTransferUpMessage" /> message.
    /// </summary>
    /// <param name="context">Context.</param>
    /// <param name="selectionQuery">Selection query.</param>
    /// <param name="pinPosition">Xy-Coordinates of the problem</param>
    public SAT_TransferDownWithoutTransferUpMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.SAT, ProcessUnitSortAdditionalTransferMessageKind.SAT_TransferDownWithoutTransferUp, true) {
        // Without a position no pin is recorded, but the selection query is still added, so the
        // message can point at a selection alone.
        if (pinPosition.HasValue) {
            // A single position carries no control data kind, so that slot stays null; only the
            // list overload can attach one.
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        this.DevelopmentMessage = "Umhängen von einem Zusatzbett auf ein Hauptnadelbett ohne vorheriges Umhängen auf das Zusatzbett nicht möglich";
        this.Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    ///     Instantiates the <see cref="SAT_TransferDownWithoutTransferUpMessage" /> message.
    /// </summary>
    /// <param name="selectionQueryList">Selection query List.</param>
    /// <param name="context">Context.</param>
    /// <param name="pinPosition">Xy-Coordinates of the problem</param>
    public SAT_TransferDownWithoutTransferUpMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.SAT, ProcessUnitSortAdditionalTransferMessageKind.SAT_TransferDownWithoutTransferUp, true) {
        // The position is required here, so this overload always records exactly one pin, before
        // the selection queries.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Umhängen von einem Zusatzbett auf ein Hauptnadelbett ohne vorheriges Umhängen auf das Zusatzbett nicht möglich";
        this.Context = new(context);
        // Queries are added in enumeration order, with no filtering or de-duplication in this
        // constructor; a lazy sequence is enumerated once here.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    ///     Instantiates the <see cref="SAT_TransferDownWithoutTransferUpMessage" /> message.
    /// </summary>
    /// <param name="selectionQueryList">Selection query List.</param>
    /// <param name="context">Context.</param>
    /// <param name="pinPositions">Xy-Coordinates of the problem</param>
    public SAT_TransferDownWithoutTransferUpMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? cd)>? pinPositions)
        : base(EvidenceMessageKind.SAT, ProcessUnitSortAdditionalTransferMessageKind.SAT_TransferDownWithoutTransferUp, true) {
        this.DevelopmentMessage = "Umhängen von einem Zusatzbett auf ein Hauptnadelbett ohne vorheriges Umhängen auf das Zusatzbett nicht möglich";
        this.Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // Entries may have a null x and a control data kind, which the single-position overloads
        // cannot express.
        if (pinPositions != null) {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        } else {
            // A null list empties the pin collection, whereas an empty list adds nothing and
            // leaves it as it was.
            BackReferencePins.PinPositions.Clear();
        }
    }

}
