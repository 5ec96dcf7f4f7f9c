/*
 * Reports, as a KIO evidence message with true as its last base argument, that a yarn carrier
 * cannot be reached. The carrier name is registered as the parameter for the {0} in the German
 * development text and is also kept in YarnCarrier. Like the other context-bearing KIO messages,
 * it holds its context weakly and records selection queries and pins through three constructor
 * shapes: one query with an optional pin, many queries with one pin, or many queries with a pin
 * sequence.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class KIO_YcNotReachableMessage : EvidenceMessage
    {
        public KIO_YcNotReachableMessage(string YarnCarrier, object context, string selectionQuery, Data.Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_YcNotReachable, true)
        {
            // YarnCarrier must be non-null because ToString is called on it. The parameter key is
            // "YarnCarrier".
            base.AddParameter(nameof(YarnCarrier), YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            // Without a position no pin is recorded, and the message points only at the selection
            // query.
            if (pinPosition.HasValue)
            {
                // The unwrapped position is stored with no control flag, so (9, 14) becomes (9,
                // 14, null).
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "Fadenführer {0} kann nicht erreicht werden.";
            // A weak reference is used, so the message does not keep the context from being
            // collected.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public KIO_YcNotReachableMessage(string YarnCarrier, object context, IEnumerable<string> selectionQueryList, Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_YcNotReachable, true)
        {
            base.AddParameter(nameof(YarnCarrier), YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            // This overload always adds exactly one pin, since its position is not nullable.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Fadenführer {0} kann nicht erreicht werden.";
            this.Context = new WeakReference<object>(context);
            // The queries are appended in enumeration order.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public KIO_YcNotReachableMessage(string YarnCarrier, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlFlag)> pinPositions)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_YcNotReachable, true)
        {
            base.AddParameter(nameof(YarnCarrier), YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            this.DevelopmentMessage = "Fadenführer {0} kann nicht erreicht werden.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            // Given tuples keep their control flags. A null sequence clears the pin list.
            if (pinPositions != null)
            {
                pinPositions.ForEach((a) => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }

        public string YarnCarrier { get; private set; }
    }
}
