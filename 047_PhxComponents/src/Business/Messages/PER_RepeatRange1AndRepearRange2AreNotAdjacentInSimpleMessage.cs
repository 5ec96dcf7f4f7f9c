/*
 * Builds a PER evidence message stating that the two repeat ranges of a simple repetition must be
 * adjacent but are not. Like the size message for the same ranges, it passes true as a third
 * argument to the base constructor. It carries no parameters, only the development text, the
 * wrapped context and the back-references. The three constructors differ only in how selection
 * queries and pins are supplied.
 */
using System.Collections.Generic;

using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using EvidenceMessage = Phx.Components.Infrastructure.EvidenceMessage;
using Position = Phx.Components.Data.Position<uint>;

namespace Phx.Components.Business.Messages;

public sealed class PER_RepeatRange1AndRepearRange2AreNotAdjacentInSimpleMessage : EvidenceMessage
{
    public PER_RepeatRange1AndRepearRange2AreNotAdjacentInSimpleMessage(object context, string selectionQuery, Position? pinPosition)
        : base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_RepeatRange1AndRepearRange2AreNotAdjacentInSimple, true)
    {
        // The pin is added only when a position is given, with X and Y copied and no control-data
        // kind.
        if (pinPosition.HasValue) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, (ControlDataKind?)null));

        DevelopmentMessage = "RepeatRange1 and RepeatRange2 are not adjacent, but they have to be!";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PER_RepeatRange1AndRepearRange2AreNotAdjacentInSimpleMessage(object context, IEnumerable<string> selectionQueryList, Position pinPosition)
        : base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_RepeatRange1AndRepearRange2AreNotAdjacentInSimple, true)
    {
        // Here the position is required, so one pin is always recorded.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "RepeatRange1 and RepeatRange2 are not adjacent, but they have to be!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public PER_RepeatRange1AndRepearRange2AreNotAdjacentInSimpleMessage(object context, IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? Type)>? pinPositions)
    : base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_RepeatRange1AndRepearRange2AreNotAdjacentInSimple, true)
    {

        DevelopmentMessage = "RepeatRange1 and RepeatRange2 are not adjacent, but they have to be!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // Given pins are added unchanged and the constructor returns; without them the pin list is
        // cleared and the message has no pin.
        if (pinPositions is not null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            return;
        }

        BackReferencePins.PinPositions.Clear();
    }
}
