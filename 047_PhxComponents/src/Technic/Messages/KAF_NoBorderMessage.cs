/*
 * Builds an evidence message reporting that no form border could be detected in a selection, and
 * records the selections and pins it concerns. All three constructors use the same base kind code
 * and message kind, but pass false as the base's third argument where the two other message types
 * pass true. The constructors accept one query with an optional pin, many queries with one pin, or
 * many queries with pin tuples. Each constructor sets the development text and a weakly held
 * context.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class KAF_NoBorderMessage : EvidenceMessage
    {
        public KAF_NoBorderMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base((EvidenceMessageKind)466944, KAFromSelectionMessageKind.KAF_NoBorder, false)
        {
            // No pin position is stored when the optional pin is absent.
            if(pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "Es konnte kein Formrand erkannt werden.";
            // Stored weakly, so holding this message does not extend the context's lifetime.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public KAF_NoBorderMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base((EvidenceMessageKind)466944, KAFromSelectionMessageKind.KAF_NoBorder, false)
        {
            // The pin is required here, so exactly one position tuple is always added, with a null
            // third slot.
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Es konnte kein Formrand erkannt werden.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public KAF_NoBorderMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>> pinPositions)
            : base((EvidenceMessageKind)466944, KAFromSelectionMessageKind.KAF_NoBorder, false)
        {
            DevelopmentMessage = "Es konnte kein Formrand erkannt werden.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if(pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null pin list clears all pin back-references instead of adding any.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
