/*
 * Produces the CAC evidence message stating that one repeat in the repeat column may not give
 * different repetition values. All three constructors hand the same kind pair to EvidenceMessage,
 * then fill the development text, a weak Context and the back-reference collections. The first
 * takes one selection query and an optional position. The second takes several queries and always
 * adds exactly one pin. The third takes several queries and a full pin list, which may carry a
 * null X and control data per entry.
 */
namespace Phx.Components.Technic.Messages
{
    using System.Collections.Generic;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;

    public sealed class CAC_DifferentRepetitionSymbolsInRepeatColumnMessage : EvidenceMessage
    {
        public CAC_DifferentRepetitionSymbolsInRepeatColumnMessage(
            object context,
            string selectionQuery,
            Position<uint>? pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_DifferentRepetitionSymbolsInRepeatColumn, true)
        {
            // Position<uint>? is a nullable struct, so the coordinates come from Value. The uint X
            // widens to the tuple's uint? and control data stays null.
            if (pinPosition is not null)
            {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = $"Innerhalb eines Rapportes in der Rapportspalte dürfen keine unterschiedlichen Wiederholungswerte angegeben werden";
            // Wrapping the context in a WeakReference means this message does not extend the
            // lifetime of the object under check.
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
            return;
        }

        public CAC_DifferentRepetitionSymbolsInRepeatColumnMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_DifferentRepetitionSymbolsInRepeatColumn, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = $"Innerhalb eines Rapportes in der Rapportspalte dürfen keine unterschiedlichen Wiederholungswerte angegeben werden";
            this.Context = new System.WeakReference<object>(context);
            // ForEach hands every query to the list's Add method as a method group.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            return;
        }

        public CAC_DifferentRepetitionSymbolsInRepeatColumnMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_DifferentRepetitionSymbolsInRepeatColumn, true)
        {
            this.DevelopmentMessage = $"Innerhalb eines Rapportes in der Rapportspalte dürfen keine unterschiedlichen Wiederholungswerte angegeben werden";
            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // A non-null list is copied tuple by tuple, including any null X or control data, and
            // the early return skips the clear below. For a null list, the clear leaves the
            // message with an empty pin list.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
                return;
            }
            this.BackReferencePins.PinPositions.Clear();
        }
    }
}
