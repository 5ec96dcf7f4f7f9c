/*
 * Builds an evidence message reporting that the control column lacks the layer information of a
 * row, and carries a context object, selection queries and pin positions. The three constructors
 * set the same kind, flag, text and context. They differ in input: one query with an optional pin,
 * a query list with one pin, or a query list with a pin tuple sequence.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

public sealed class KWB_RowLayerMissingMessage : EvidenceMessage
    {
        public KWB_RowLayerMissingMessage(Object context, String selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_RowLayerMissing, true)
        {
            // Without a position no pin is added, but the selection query is still recorded below.
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "In der Steuerspalte fehlt die Lageninformation der Reihe.";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public KWB_RowLayerMissingMessage(Object context, IEnumerable<String> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_RowLayerMissing, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "In der Steuerspalte fehlt die Lageninformation der Reihe.";
            Context = new(context);
            // Every query in the list is added, in order, to the back-reference selections.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public KWB_RowLayerMissingMessage(Object context, IEnumerable<String> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_RowLayerMissing, true)
        {
            DevelopmentMessage = "In der Steuerspalte fehlt die Lageninformation der Reihe.";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Queries are added before pins. A null pin sequence clears the pin list rather than
            // being enumerated.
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
