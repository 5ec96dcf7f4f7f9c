/*
 * Builds an evidence message reporting that no matching tile could be found in a module, and ties
 * it to the state selections and pin positions where the search failed. Each of the three
 * constructors passes the same kind code, message kind and true flag to the base. The first takes
 * one query and an optional pin. The second takes several queries and one pin. The third takes
 * several queries and a ready-made list of pin tuples. Every constructor then fills the base's
 * back-reference collections and sets the fixed German development text and the context.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class FID_NoModulTileFoundMessage : EvidenceMessage
    {
        public FID_NoModulTileFoundMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base((EvidenceMessageKind)241664, FairIsleDoublingMessageKind.FID_NoModulTileFound, true)
        {
            // A null pin adds no position, so the message then points only at the selection.
            if (pinPosition.HasValue)
            {
                // X goes into the first, nullable tuple slot and Y into the second; the third slot
                // is left null.
                BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "Es konnte keine passende Kachel im Modul gefunden werden";
            // Held weakly, so the message alone does not keep the context object alive.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public FID_NoModulTileFoundMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base((EvidenceMessageKind)241664, FairIsleDoublingMessageKind.FID_NoModulTileFound, true)
        {
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Es konnte keine passende Kachel im Modul gefunden werden";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        public FID_NoModulTileFoundMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>> pinPositions)
            : base((EvidenceMessageKind)241664, FairIsleDoublingMessageKind.FID_NoModulTileFound, true)
        {
            DevelopmentMessage = "Es konnte keine passende Kachel im Modul gefunden werden";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null pin list clears the pin collection, leaving the message with no pin
                // back-references.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
