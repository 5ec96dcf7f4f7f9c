/*
 * Builds an SAT evidence message of kind SAT_NoCompletionRowFound. Its three constructors mirror
 * the check-failure messages but carry no element name. Each sets the same development text, holds
 * the context weakly, and records selection queries and pins on the base class's back-reference
 * lists. The constructors differ only in how queries and pins are supplied.
 */
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class SAT_NoCompletionRowFoundMessage : Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// No message parameter is added, which matches the development text having no placeholder.
        /// </summary>
        public SAT_NoCompletionRowFoundMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.SAT,ProcessUnitSortAdditionalTransferMessageKind.SAT_NoCompletionRowFound, true)
        {
            // A null position adds no pin. Otherwise one tuple with a null mode is added, such as
            // (8, 3, null).
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Es wurde keine Reihe gefunden, in welcher alle auf ein Zusatzbett gehängten Maschen wieder nach unten gehängt werden";
            // The weak reference lets the context be collected while the message still exists, so
            // readers must handle a target that is gone.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public SAT_NoCompletionRowFoundMessage(object context,
            IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.SAT,ProcessUnitSortAdditionalTransferMessageKind.SAT_NoCompletionRowFound, true)
        {
            // With a non-nullable position, this constructor always adds exactly one pin.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Es wurde keine Reihe gefunden, in welcher alle auf ein Zusatzbett gehängten Maschen wieder nach unten gehängt werden";
            Context = new WeakReference<object>(context);
            // Each query is passed to the list's Add, one at a time.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public SAT_NoCompletionRowFoundMessage(object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? Mode)>? pinPositions)
            : base(EvidenceMessageKind.SAT,ProcessUnitSortAdditionalTransferMessageKind.SAT_NoCompletionRowFound, true)
        {
            DevelopmentMessage = "Es wurde keine Reihe gefunden, in welcher alle auf ein Zusatzbett gehängten Maschen wieder nach unten gehängt werden";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // Given tuples are added with their modes. A null argument clears the pin list,
            // dropping anything it already held.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
