/*
 * Describes the precondition failure where a stitch needle action sits in a system whose stitch
 * function is unavailable. Each constructor calls EvidenceMessage with PRE,
 * PRE_NeedleActionInSystemStitch and true. Each then sets the development text, keeps the context
 * only through a WeakReference, and records selection queries and pin positions as back
 * references. The first overload takes one query and an optional pin, the second takes many
 * queries and one pin, and the third takes many queries and a tuple list.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_NeedleActionInSystemStitchMessage : EvidenceMessage
    {
        public PRE_NeedleActionInSystemStitchMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleActionInSystemStitch, true)
        {
            // Only a non-null position adds a pin, so a message with no pin location can still be
            // built.
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            this.DevelopmentMessage = "System function for stitch not available";
            // Wrapping the context weakly lets it be garbage-collected while the message lives on.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PRE_NeedleActionInSystemStitchMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleActionInSystemStitch, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "System function for stitch not available";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PRE_NeedleActionInSystemStitchMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleActionInSystemStitch, true)
        {
            this.DevelopmentMessage = "System function for stitch not available";
            this.Context = new WeakReference<object>(context);
            // Queries are appended in the order the sequence yields them.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // A null pinPositions clears the pin list. Otherwise each tuple, including a null X or
            // Kind, is appended unchanged.
            if (pinPositions != null)
                pinPositions.ForEach(a =>
                {
                    this.BackReferencePins.PinPositions.Add(a);
                });
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }
}
