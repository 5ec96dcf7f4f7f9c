/*
 * Builds an MCJ evidence message reporting that the highest Jacquard line number is above its
 * limit, and fills the base message's pin and state-selection back-references. The three
 * constructors differ only in how positions and queries arrive: one query with an optional single
 * position, a query list with one required position, or a query list with an optional sequence of
 * typed pins. Each sets the same development text and wraps the given context.
 */
using System.Collections.Generic;

using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using EvidenceMessage = Phx.Components.Infrastructure.EvidenceMessage;
using Position = Phx.Components.Data.Position<uint>;

namespace Phx.Components.Business.Messages;

public sealed class MCJ_LastJacLineNumberTooGreatMessage : EvidenceMessage
{
    public MCJ_LastJacLineNumberTooGreatMessage(object context, string selectionQuery, Position? pinPosition)
        : base(EvidenceMessageKind.MCJ, McJacquardMessageKind.MCJ_LastJacLineNumberTooGreat)
    {
        // A null position adds no pin; otherwise the X and Y are stored with no control-data kind.
        if (pinPosition.HasValue) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, (ControlDataKind?)null));

        DevelopmentMessage = "Die höchste Jacquard-Zeilennummber ist größer als die Vorgabe.";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public MCJ_LastJacLineNumberTooGreatMessage(object context, IEnumerable<string> selectionQueryList, Position pinPosition)
    : base(EvidenceMessageKind.MCJ, McJacquardMessageKind.MCJ_LastJacLineNumberTooGreat)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "Die höchste Jacquard-Zeilennummber ist größer als die Vorgabe.";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public MCJ_LastJacLineNumberTooGreatMessage(object context, IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? Type)>? pinPositions)
    : base(EvidenceMessageKind.MCJ, McJacquardMessageKind.MCJ_LastJacLineNumberTooGreat)
    {
        DevelopmentMessage = "Die höchste Jacquard-Zeilennummber ist größer als die Vorgabe.";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // When pins are given, each tuple is added as it is, keeping its own nullable X and kind,
        // and the constructor returns early.
        if (pinPositions is not null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            return;
        }

        // With no pin sequence the pin list is cleared, so the message points at no pin.
        BackReferencePins.PinPositions.Clear();
    }
}
