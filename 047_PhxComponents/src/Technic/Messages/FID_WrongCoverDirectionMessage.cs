/*
 * Builds an evidence message of kind FID_WrongCoverDirection with a fixed development text, the
 * selection queries and the pin positions it refers to. All three constructors pass the same two
 * kinds and a true flag to the base and hold the context weakly. They differ only in their input:
 * one query with an optional pin, many queries with one pin, or many queries with an optional list
 * of pin tuples.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class FID_WrongCoverDirectionMessage : EvidenceMessage
    {
        public FID_WrongCoverDirectionMessage(object context, String selectionQuery, Position<UInt32>? pinPosition)
            : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_WrongCoverDirection, true)
        {
            // A null pin adds nothing, and a single pin always gets a null control-data kind.
            if (pinPosition.HasValue) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            DevelopmentMessage = "Die Richtungen der Formmarkierungen sind unterschiedlich";
            // With a weak reference the context can be collected while the message lives, so
            // readers must expect TryGetTarget to fail.
            Context = new WeakReference<Object>(context);

            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public FID_WrongCoverDirectionMessage(object context, IEnumerable<String> selectionQueryList, Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_WrongCoverDirection, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Die Richtungen der Formmarkierungen sind unterschiedlich";
            Context = new WeakReference<Object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public FID_WrongCoverDirectionMessage(object context, IEnumerable<String> selectionQueryList, IEnumerable<(UInt32?, UInt32, ControlDataKind?)>? pinPositions)
            : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_WrongCoverDirection, true)
        {
            DevelopmentMessage = "Die Richtungen der Formmarkierungen sind unterschiedlich";
            Context = new WeakReference<Object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence clears the pin list, so the message ends with no pins whatever the
            // base set up.
            if (pinPositions != null) pinPositions.ForEach(BackReferencePins.PinPositions.Add);
            else BackReferencePins.PinPositions.Clear();
        }
    }
}
