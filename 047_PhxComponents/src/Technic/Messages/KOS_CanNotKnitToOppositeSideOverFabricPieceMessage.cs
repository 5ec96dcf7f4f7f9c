using System;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Implements a message <see cref="ProcessUnitKnitToOppositeSideMessageKind.KOS_CanNotKnitToOppositeSideOverFabricPiece"/> informing about
    /// knitting of opposite yarninsert for an active yarn carrier YarnCarrier1 over a fabric piece buffer.
    /// </summary>
    public sealed class KOS_CanNotKnitToOppositeSideOverFabricPieceMessage : EvidenceMessage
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
        public KOS_CanNotKnitToOppositeSideOverFabricPieceMessage(String YarnCarrier1, Object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_CanNotKnitToOppositeSideOverFabricPiece, true)
        {
            // YarnCarrier1 must be non-null, since ToString() on a null reference throws before
            // the message is built. nameof ties the key to the argument name.
            AddParameter(nameof(YarnCarrier1), YarnCarrier1.ToString());
            this.YarnCarrier1 = YarnCarrier1;
            // With a null position no pin is recorded, and the selection query becomes the only
            // back-reference.
            if (pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            // {0} takes YarnCarrier1, the only parameter added.
            this.DevelopmentMessage = "Yarncarrier {0} cannot knitted to opposite side over an other fabric piece.";
            // The weak reference lets the context be collected while the message still lives, so
            // consumers must handle a missing target.
            Context = new WeakReference<Object>(context);
            // The single query is stored as passed, with no check for null or empty.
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
        public KOS_CanNotKnitToOppositeSideOverFabricPieceMessage(String YarnCarrier1, Object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_CanNotKnitToOppositeSideOverFabricPiece, true)
        {
            AddParameter(nameof(YarnCarrier1), YarnCarrier1.ToString());
            this.YarnCarrier1 = YarnCarrier1;
            // The position is not nullable in this overload, so exactly one pin with a null kind
            // is always added.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Yarncarrier {0} cannot knitted to opposite side over an other fabric piece.";
            Context = new WeakReference<Object>(context);
            // Each query from the list is added in order.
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
        public KOS_CanNotKnitToOppositeSideOverFabricPieceMessage(String YarnCarrier1, Object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? kind)> pinPositions)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_CanNotKnitToOppositeSideOverFabricPiece, true)
        {
            AddParameter(nameof(YarnCarrier1), YarnCarrier1.ToString());
            this.YarnCarrier1 = YarnCarrier1;
            this.DevelopmentMessage = "Yarncarrier {0} cannot knitted to opposite side over an other fabric piece.";
            Context = new WeakReference<Object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null pin sequence clears the pins instead of throwing. Otherwise each tuple is
            // added with its own kind.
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
