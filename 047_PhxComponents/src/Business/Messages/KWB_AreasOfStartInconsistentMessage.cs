/*
 * Builds an evidence message reporting that the areas of the start cannot be determined, and ties
 * it to a context object, selection queries and pin positions. The three constructors set the same
 * kind, flag, text and context. They differ only in how queries and pins arrive: one query with an
 * optional pin, a query list with exactly one pin, or a query list with a ready-made pin sequence.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

public sealed class KWB_AreasOfStartInconsistentMessage : EvidenceMessage
    {
        public KWB_AreasOfStartInconsistentMessage(Object context, String selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_AreasOfStartInconsistent, true)
        {
            // When no position is given, no pin is added, so the message can carry a selection
            // query without any pin.
            if (pinPosition.HasValue)
            {
                // The position's X and Y become the first two tuple items and the control data
                // kind is null, so X 3 and Y 7 give (3, 7, null).
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "Die Bereiche des Anfanges können nicht ermittelt werden.";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public KWB_AreasOfStartInconsistentMessage(Object context, IEnumerable<String> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_AreasOfStartInconsistent, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Die Bereiche des Anfanges können nicht ermittelt werden.";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public KWB_AreasOfStartInconsistentMessage(Object context, IEnumerable<String> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_AreasOfStartInconsistent, true)
        {
            DevelopmentMessage = "Die Bereiche des Anfanges können nicht ermittelt werden.";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                // Each tuple is added as given, keeping its nullable first coordinate and its
                // control data kind. A null sequence is not enumerated; the else branch clears the
                // pin list instead.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
