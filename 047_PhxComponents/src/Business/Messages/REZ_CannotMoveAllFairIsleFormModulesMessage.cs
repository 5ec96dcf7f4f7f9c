/*
 * Builds a form-update evidence message saying that not all fair isle marks could be moved by the
 * move adjustment. It carries no parameters. Each constructor sets the template, keeps a weak link
 * to a context object, and records selection queries and pins. The constructors differ only in
 * whether pins come from an optional position, a required position or a tuple sequence, and in
 * whether one query or a list is given.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using Dalranix.Cps.Presentation;

namespace Phx.Components.Business.Messages
{
    public sealed class REZ_CannotMoveAllFairIsleFormModulesMessage :
        EvidenceMessage
    {
        public REZ_CannotMoveAllFairIsleFormModulesMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.REZ, PendingFormUpdaterMessageKind.REZ_CannotMoveAllFairIsleFormModules,false)
        {
            // A null position adds no pin, leaving only the selection query as a back-reference.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "Not all fair isle marks could be moved according the move adjustment";
            // The context is held weakly, so it can be collected while the message lives and must
            // be checked before use.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public REZ_CannotMoveAllFairIsleFormModulesMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.REZ, PendingFormUpdaterMessageKind.REZ_CannotMoveAllFairIsleFormModules,false)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Not all fair isle marks could be moved according the move adjustment";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public REZ_CannotMoveAllFairIsleFormModulesMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)> pinPositions)
            : base(EvidenceMessageKind.REZ, PendingFormUpdaterMessageKind.REZ_CannotMoveAllFairIsleFormModules,false)
        {
            DevelopmentMessage = "Not all fair isle marks could be moved according the move adjustment";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Queries are recorded first. A null pin sequence then clears the pins without
            // touching the queries.
            if (pinPositions != null)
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
