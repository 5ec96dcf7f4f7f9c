/*
 * Builds the FOJ evidence message for a fade-out jacquard element that could not be inserted
 * because there is not enough room for the requested fade-out width. It has no text parameters.
 * The three constructors share the kind and development text and differ in how back references
 * arrive: an optional pin with one selection query, a required pin with several queries, or a pin
 * list with several queries. The context is always stored behind a WeakReference.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    public sealed class FOJ_CannotInsertFadeOutJacquardModuleMessage : EvidenceMessage
    {
        public FOJ_CannotInsertFadeOutJacquardModuleMessage(
            object context, string selectionQuery, Position<uint>? pinPosition)
            : base(
                EvidenceMessageKind.FOJ,
                FadeOutJacquardMessageKind.FOJ_CannotInsertFadeOutJacquardModule, false)
        {
            // Only a present pin is added, and it gets a null ControlDataKind.
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            this.DevelopmentMessage = "Fade out jacuqard knittingelement could not be inserted. There not enough space for the desired fade out width.";

            // The weak reference keeps the message from holding the context object alive.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public FOJ_CannotInsertFadeOutJacquardModuleMessage(
            object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.FOJ,
                FadeOutJacquardMessageKind.FOJ_CannotInsertFadeOutJacquardModule, false)
        {
            // The non-nullable pin means this form always adds exactly one pin.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Fade out jacuqard knittingelement could not be inserted. There not enough space for the desired fade out width.";

            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        public FOJ_CannotInsertFadeOutJacquardModuleMessage(
            object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(
                EvidenceMessageKind.FOJ,
                FadeOutJacquardMessageKind.FOJ_CannotInsertFadeOutJacquardModule, false)
        {
            this.DevelopmentMessage = "Fade out jacuqard knittingelement could not be inserted. There not enough space for the desired fade out width.";

            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // A null pin list clears the pins; otherwise each tuple, including its possibly null X
            // and kind, is appended unchanged.
            if (pinPositions != null)
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }
}
