/*
 * Builds an AKZ evidence message reporting that a correction could not be made. Its three
 * constructors differ only in how pin positions and selection queries are passed in. Each one sets
 * the same development text, holds the caller's context through a weak reference and fills the
 * inherited pin and selection-query lists. Unlike the OYD messages, it passes false as the last
 * base argument.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class AKZ_CorrectionNotPossibleMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-query form. A null pinPosition adds no pin, so the message then refers back only
        /// through the selection query.
        /// </summary>
        public AKZ_CorrectionNotPossibleMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.AKZ, ProcessUnitKwAutomaticWideningCorrectionMessageKind.AKZ_CorrectionNotPossible, false)
        {
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPositionX: pinPosition.Value.X, pinPositionY: pinPosition.Value.Y, controlDataForPin: null));
            }
            DevelopmentMessage = "Die Zunahme konnte nicht korrigiert werden.";
            // A weak reference lets the context object be garbage-collected while this message
            // still exists, so readers of Context must handle a target that is already gone.
            this.Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        
        public AKZ_CorrectionNotPossibleMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.AKZ, ProcessUnitKwAutomaticWideningCorrectionMessageKind.AKZ_CorrectionNotPossible, false)
        {
            // The position here is not nullable, so this form always adds one pin, with no control
            // data attached.
            BackReferencePins.PinPositions.Add((pinPositionX: pinPosition.X, pinPositionY: pinPosition.Y, controlDataForPin: null));
            DevelopmentMessage = "Die Zunahme konnte nicht korrigiert werden.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }


        public AKZ_CorrectionNotPossibleMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.AKZ, ProcessUnitKwAutomaticWideningCorrectionMessageKind.AKZ_CorrectionNotPossible, false)
        {
            DevelopmentMessage = "Die Zunahme konnte nicht korrigiert werden.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence clears the inherited pin list instead of leaving it as it is. A
            // non-null sequence is added tuple by tuple with its control data kept, and an empty
            // one adds nothing.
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
