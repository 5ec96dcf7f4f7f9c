/*
 * Builds the evidence message for a reference column that has no pattern column. Each of three
 * constructors sets this fixed development text, wraps the given context in a weak reference and
 * adds pin positions and state-selection queries to collections inherited from the base message.
 * The overloads accept either one query or a list, and the pin as an optional position, a required
 * position or a sequence of tuples.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_ReferenceColumnWithoutPatternColumnMessage : EvidenceMessage
    {
        public CAC_ReferenceColumnWithoutPatternColumnMessage(object context, string selectionQuery, Data.Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_ReferenceColumnWithoutPatternColumn, true)
        {
            // For position (2, 6) the pin (2, 6, null) is added. Nothing is added when the
            // position is null.
            if (pinPosition.HasValue) { BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null)); }
            DevelopmentMessage = "A reference column requires at least one pattern column!";
            // The weak reference lets the context be collected while the message is still alive.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_ReferenceColumnWithoutPatternColumnMessage(object context, IEnumerable<string> selectionQueryList, Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_ReferenceColumnWithoutPatternColumn, true)
        {
            // A required position, so exactly one pin without a control data kind is added.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "A reference column requires at least one pattern column!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_ReferenceColumnWithoutPatternColumnMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? pinId, uint pinIndex, Data.PatternData.State.ControlDataKind? controlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_ReferenceColumnWithoutPatternColumn, true)
        {
            DevelopmentMessage = "A reference column requires at least one pattern column!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence clears the pins, so the message then carries no pin reference.
            // Otherwise each tuple is added unchanged.
            if (pinPositions != null) { pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a)); }
            else { BackReferencePins.PinPositions.Clear(); }
        }
    }
}
