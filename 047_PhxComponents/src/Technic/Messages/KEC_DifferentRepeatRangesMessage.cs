/*
 * Builds a KEC evidence message of kind KEC_DifferentRepeatRanges that ties a finding to pattern
 * pins and to state selection queries. All three constructors set the same development text and
 * hold the context only through a WeakReference. Each also fills BackReferencePins and
 * BackReferenceStateSelections. The constructors differ in what they take: one query with an
 * optional pin, several queries with one pin, or several queries with a pin list.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_DifferentRepeatRangesMessage : EvidenceMessage
    {
        /// <summary>
        /// When pinPosition is null, no pin is added, and the selection query becomes the only back
        /// reference.
        /// </summary>
        public KEC_DifferentRepeatRangesMessage(Object context, String selectionQuery, Position<UInt32>? pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DifferentRepeatRanges, true)
        {
            if(pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Unterschiedliche Wiederhol-Bereiche nicht zulässig";
            // The WeakReference does not keep the context alive, so whoever reads Context later
            // must handle a target that has been collected.
            Context = new WeakReference<Object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }


        public KEC_DifferentRepeatRangesMessage(Object context, IEnumerable<String> selectionQueryList, Position<UInt32> pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DifferentRepeatRanges, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Unterschiedliche Wiederhol-Bereiche nicht zulässig";
            Context = new WeakReference<Object>(context);
            // Every query in the list is appended in enumeration order, so duplicates in the input
            // stay duplicated.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }


        public KEC_DifferentRepeatRangesMessage(Object context, IEnumerable<String> selectionQueryList, IEnumerable<(UInt32? X, UInt32 Y, ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DifferentRepeatRanges, true)
        {
            DevelopmentMessage = "Unterschiedliche Wiederhol-Bereiche nicht zulässig";
            Context = new WeakReference<Object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // A null pin list clears BackReferencePins, and the queries added above remain.
            if(pinPositions != null)
            {
                pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
            }
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
}
