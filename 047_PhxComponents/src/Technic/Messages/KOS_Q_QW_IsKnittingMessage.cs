using System;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Implements a message <see cref="ProcessUnitKnitToOppositeSideMessageKind.KOS_Q_QW_IsKnitting"/> informing about
    /// knitting of opposite yarninsert for an active yarn carrier YarnCarrier1.
    /// </summary>
    public sealed class KOS_Q_QW_IsKnittingMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="YarnCarrier1">Cited yarn carrier.</param>
        /// <param name="context"></param>
        /// <param name="selectionQuery"></param>
        /// <param name="pinPosition"></param>
        /// <returns>Message</returns>
        public KOS_Q_QW_IsKnittingMessage(String YarnCarrier1, Object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_Q_QW_IsKnitting, false)
        {
            // ToString() on a null YarnCarrier1 throws, so callers must pass a name. The key
            // follows the argument name through nameof.
            AddParameter(nameof(YarnCarrier1), YarnCarrier1.ToString());
            this.YarnCarrier1 = YarnCarrier1;
            // A null position adds no pin, so the message can end up pointing only through its
            // selection query.
            if (pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            this.DevelopmentMessage = "Q or QW Yarncarrier {0} knitted to opposite side instead of inlaying";
            // Context is held weakly and does not keep the object alive. Readers must expect
            // TryGetTarget to fail once it has been collected.
            Context = new WeakReference<Object>(context);
            // The query is added even when null or empty, because nothing here filters it.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="YarnCarrier1">Cited yarn carrier.</param>
        /// <param name="context"></param>
        /// <param name="selectionQueryList"></param>
        /// <param name="pinPosition"></param>
        /// <returns>Message</returns>
        public KOS_Q_QW_IsKnittingMessage(String YarnCarrier1, Object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_Q_QW_IsKnitting, false)
        {
            AddParameter(nameof(YarnCarrier1), YarnCarrier1.ToString());
            this.YarnCarrier1 = YarnCarrier1;
            // This overload takes a non-nullable position, so a pin is always recorded.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Q or QW Yarncarrier {0} knitted to opposite side instead of inlaying";
            Context = new WeakReference<Object>(context);
            // Queries are appended in the order the sequence yields them.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="YarnCarrier1">Cited yarn carrier.</param>
        /// <param name="context"></param>
        /// <param name="selectionQueryList"></param>
        /// <param name="pinPositions"></param>
        /// <returns>Message</returns>
        public KOS_Q_QW_IsKnittingMessage(String YarnCarrier1, Object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? kind)> pinPositions)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_Q_QW_IsKnitting, false)
        {
            AddParameter(nameof(YarnCarrier1), YarnCarrier1.ToString());
            this.YarnCarrier1 = YarnCarrier1;
            this.DevelopmentMessage = "Q or QW Yarncarrier {0} knitted to opposite side instead of inlaying";
            Context = new WeakReference<Object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Here pins are added after the queries. A null pin list clears the pins, but the
            // query list has already been consumed by then.
            if(pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }

        /// <summary>
        /// Record of cited yarn carrier.
        /// </summary>
        public string YarnCarrier1 { get; private set; }
    }
}
