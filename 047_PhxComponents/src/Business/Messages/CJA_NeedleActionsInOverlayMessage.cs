/*
 * Builds the CJA evidence message for needle actions from a shape lying over a jacquard; unlike
 * the other CJA messages it carries no text parameters. All three constructors use the same
 * message kind and fixed development text. They differ only in how pins and selection queries are
 * supplied: an optional pin with one query, a required pin with several queries, or a pin list
 * with several queries. In each of them the context is kept behind a WeakReference.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business.Messages
{
    public sealed class CJA_NeedleActionsInOverlayMessage : EvidenceMessage
    {
        public CJA_NeedleActionsInOverlayMessage(
            object context, string selectionQuery, Position<uint>? pinPosition)
            : base(
                EvidenceMessageKind.CJA,
                CreateDesignJacquardMessageKind.CJA_NeedleActionsInOverlay, false)
        {
            // A pin is added only when one is given, and its ControlDataKind slot is null.
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            this.DevelopmentMessage = "Needle actions from shape over jacquard";

            // The weak reference lets the context object be collected even while this message
            // exists.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public CJA_NeedleActionsInOverlayMessage(
            object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.CJA,
                CreateDesignJacquardMessageKind.CJA_NeedleActionsInOverlay, false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));


            this.DevelopmentMessage = "Needle actions from shape over jacquard";

            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        public CJA_NeedleActionsInOverlayMessage(
            object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(
                EvidenceMessageKind.CJA,
                CreateDesignJacquardMessageKind.CJA_NeedleActionsInOverlay, false)
        {
            this.DevelopmentMessage = "Needle actions from shape over jacquard";

            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // A null list clears the pins, so the message carries none; otherwise each tuple is
            // appended as given.
            if (pinPositions != null)
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }
}
