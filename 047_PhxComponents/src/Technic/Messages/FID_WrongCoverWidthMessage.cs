/*
 * Builds an evidence message of kind FID_WrongCoverWidth with a fixed development text, the
 * selection queries and the pin positions it refers to. All three constructors pass the same two
 * kinds and a true flag to the base and keep the context only as a weak reference. They differ
 * only in their input: one query with an optional pin, many queries with one pin, or many queries
 * with an optional list of pin tuples.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class FID_WrongCoverWidthMessage : EvidenceMessage
    {
        public FID_WrongCoverWidthMessage(object context, String selectionQuery, Position<UInt32>? pinPosition)
            : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_WrongCoverWidth, true)
        {
            // A null pin adds nothing, and a single pin always gets a null control-data kind.
            if (pinPosition.HasValue) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            DevelopmentMessage = "Nur Überdeckweite 1 oder 2 in Doublingmarkierungen erlaubt";
            // The weak reference does not keep the context alive, so it may be gone when the
            // message is read.
            Context = new WeakReference<Object>(context);

            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public FID_WrongCoverWidthMessage(object context, IEnumerable<String> selectionQueryList, Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_WrongCoverWidth, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Nur Überdeckweite 1 oder 2 in Doublingmarkierungen erlaubt";
            Context = new WeakReference<Object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public FID_WrongCoverWidthMessage(object context, IEnumerable<String> selectionQueryList, IEnumerable<(UInt32?, UInt32, ControlDataKind?)>? pinPositions)
            : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_WrongCoverWidth, true)
        {
            DevelopmentMessage = "Nur Überdeckweite 1 oder 2 in Doublingmarkierungen erlaubt";
            Context = new WeakReference<Object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Tuples are added as given, with their own nullable X and control-data kind; a null
            // sequence clears the list instead.
            if (pinPositions != null) pinPositions.ForEach(BackReferencePins.PinPositions.Add);
            else BackReferencePins.PinPositions.Clear();
        }
    }
}
