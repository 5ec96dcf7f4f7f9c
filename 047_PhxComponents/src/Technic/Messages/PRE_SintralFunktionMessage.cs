/*
 * Builds an evidence message of kind PRE_SintralFunktion with a fixed development text, the
 * selection queries and the pin positions it refers to. All three constructors pass the PRE kinds
 * and a false flag to the base and keep the context only as a weak reference. They differ only in
 * their input: one query with an optional pin, many queries with one pin, or many queries with an
 * optional list of pin tuples.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_SintralFunktionMessage : EvidenceMessage
    {
        public PRE_SintralFunktionMessage(object context, String selectionQuery, Position<UInt32>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_SintralFunktion, false)
        {
            // A null pin adds nothing, and a single pin always gets a null control-data kind.
            if (pinPosition.HasValue) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            DevelopmentMessage = "Bei der Sintral-Funktion steht bei Ausführung undefiniert.";
            // The weak reference does not keep the context alive, so it may be gone when the
            // message is read.
            Context = new WeakReference<Object>(context);

            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PRE_SintralFunktionMessage(object context, IEnumerable<String> selectionQueryList, Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_SintralFunktion, false)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Bei der Sintral-Funktion steht bei Ausführung undefiniert.";
            Context = new WeakReference<Object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PRE_SintralFunktionMessage(object context, IEnumerable<String> selectionQueryList, IEnumerable<(UInt32?, UInt32, ControlDataKind?)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_SintralFunktion, false)
        {
            DevelopmentMessage = "Bei der Sintral-Funktion steht bei Ausführung undefiniert.";
            Context = new WeakReference<Object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Tuples are added as given; a null sequence clears the list, so the message ends with
            // no pins.
            if (pinPositions != null) pinPositions.ForEach(BackReferencePins.PinPositions.Add);
            else BackReferencePins.PinPositions.Clear();
        }
    }
}
