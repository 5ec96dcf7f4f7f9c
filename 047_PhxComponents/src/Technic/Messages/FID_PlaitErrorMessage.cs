/*
 * Builds an evidence message reporting that a plait is too wide to be knitted, and links it to the
 * affected state selections and pin positions. The three constructors share one base kind code,
 * message kind and true flag. They differ only in how selections and pins arrive: one query with
 * an optional pin, many queries with one pin, or many queries with prebuilt pin tuples. Each
 * constructor sets the same German development text and keeps the context through a weak
 * reference.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class FID_PlaitErrorMessage : EvidenceMessage
    {
        public FID_PlaitErrorMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base((EvidenceMessageKind)241664, FairIsleDoublingMessageKind.FID_PlaitError, true)
        {
            // Without a pin, only the selection query is recorded as a back-reference.
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "Falte ist zu breit. Sricken der Falte nicht möglich.";
            // A weak reference lets the context be collected even while this message is still
            // held.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public FID_PlaitErrorMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base((EvidenceMessageKind)241664, FairIsleDoublingMessageKind.FID_PlaitError, true)
        {
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Falte ist zu breit. Sricken der Falte nicht möglich.";
            Context = new WeakReference<object>(context);
            // Each query is appended in the order the sequence yields it.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        public FID_PlaitErrorMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>> pinPositions)
            : base((EvidenceMessageKind)241664, FairIsleDoublingMessageKind.FID_PlaitError, true)
        {
            DevelopmentMessage = "Falte ist zu breit. Sricken der Falte nicht möglich.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Passing null instead of a pin list empties the pin collection rather than adding
                // to it.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
