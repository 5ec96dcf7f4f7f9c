/*
 * Builds an evidence message of kind PRE_SintralAnweisung with a fixed development text, the
 * selection queries and the pin positions it refers to. Unlike the FID messages, all three
 * constructors pass a false flag to the base, and each holds the context weakly. They differ only
 * in their input: one query with an optional pin, many queries with one pin, or many queries with
 * an optional list of pin tuples.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_SintralAnweisungMessage : EvidenceMessage
    {
        public PRE_SintralAnweisungMessage(object context, String selectionQuery, Position<UInt32>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_SintralAnweisung, false)
        {
            // A null pin adds nothing, and a single pin always gets a null control-data kind.
            if (pinPosition.HasValue) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            DevelopmentMessage = "Bei den Sintral-Anweisungen steht bei Ausführung undefiniert.";
            Context = new WeakReference<Object>(context);

            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PRE_SintralAnweisungMessage(object context, IEnumerable<String> selectionQueryList, Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_SintralAnweisung, false)
        {
            // This overload always adds exactly one pin, and its X becomes the tuple's nullable
            // first element.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Bei den Sintral-Anweisungen steht bei Ausführung undefiniert.";
            Context = new WeakReference<Object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PRE_SintralAnweisungMessage(object context, IEnumerable<String> selectionQueryList, IEnumerable<(UInt32?, UInt32, ControlDataKind?)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_SintralAnweisung, false)
        {
            DevelopmentMessage = "Bei den Sintral-Anweisungen steht bei Ausführung undefiniert.";
            Context = new WeakReference<Object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence clears the pin list, so the message ends with no pins whatever the
            // base set up.
            if (pinPositions != null) pinPositions.ForEach(BackReferencePins.PinPositions.Add);
            else BackReferencePins.PinPositions.Clear();
        }
    }
}
