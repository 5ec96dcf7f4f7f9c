/*
 * Defines three evidence messages raised when a needle bed's racking value is too big: for the
 * rear bed, the additional front bed and the additional rear bed. Each passes the PRE kind and its
 * own CheckPreConditionsMessageKind to EvidenceMessage and sets a fixed development text. It keeps
 * the context only through a WeakReference and fills the selection-query and pin back-reference
 * collections. The racking value and its limit are not stored, so the text says only that the
 * value is too big, not by how much.
 */
namespace Phx.Components.Technic.Messages
{
    using Data;
    using Data.PatternData.State;
    using Infrastructure;
    using Phx.Extensions;
    using System;
    using System.Collections.Generic;


    /// <summary>
    /// Flags a racking value on the rear needle bed that is too big; the offending value itself is
    /// not kept on the message.
    /// </summary>
    public sealed class PRE_WrongNBRearRackingValueMessage : EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition adds nothing, so the message then points only at the selected state;
        /// otherwise the pin's X and Y go in with a null kind.
        /// </summary>
        public PRE_WrongNBRearRackingValueMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_WrongNBRearRackingValue, true)
        {
            if(pinPosition is not null) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "The value of racking of rear needlebed is too big";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// This form always adds one pin and passes every query of the list to the query
        /// collection's Add.
        /// </summary>
        public PRE_WrongNBRearRackingValueMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_WrongNBRearRackingValue, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "The value of racking of rear needlebed is too big";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Pins keep their own optional X and kind, for example (3, 7, null) is added as is.
        /// </summary>
        public PRE_WrongNBRearRackingValueMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PinX, uint PinY, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_WrongNBRearRackingValue, true)
        {
            DevelopmentMessage = "The value of racking of rear needlebed is too big";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence calls Clear on the pin list; an empty one leaves the list untouched.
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

    /// <summary>
    /// Same shape as the rear-bed message, but reports the additional front needle bed through its
    /// own message kind.
    /// </summary>
    public sealed class PRE_WrongAdditionalNBFrontRackingValueMessage : EvidenceMessage
    {
        /// <summary>
        /// With pinPosition null the pin collection stays as the base constructor left it.
        /// </summary>
        public PRE_WrongAdditionalNBFrontRackingValueMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_WrongAdditionalNBFrontRackingValue, true)
        {
            if(pinPosition is not null) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "The value of racking of aditional front needlebed is too big";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PRE_WrongAdditionalNBFrontRackingValueMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_WrongAdditionalNBFrontRackingValue, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "The value of racking of aditional front needlebed is too big";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Pins arrive with their kind already attached, so no null kind is filled in here, unlike
        /// the single-pin forms.
        /// </summary>
        public PRE_WrongAdditionalNBFrontRackingValueMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PinX, uint PinY, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_WrongAdditionalNBFrontRackingValue, true)
        {
            DevelopmentMessage = "The value of racking of aditional front needlebed is too big";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Null means Clear on the pin list rather than adding, so the two null cases differ
            // from the empty-sequence case.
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

    /// <summary>
    /// Reports a racking value that is too big on the additional rear needle bed, the third of the
    /// three racking checks.
    /// </summary>
    public sealed class PRE_WrongAdditionalNBRearRackingValueMessage : EvidenceMessage
    {
        public PRE_WrongAdditionalNBRearRackingValueMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_WrongAdditionalNBRearRackingValue, true)
        {
            if(pinPosition is not null) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "The value of racking of aditional rear needlebed is too big";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// A non-nullable position guarantees one pin; the context is held weakly, so the caller's
        /// object may still be collected.
        /// </summary>
        public PRE_WrongAdditionalNBRearRackingValueMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_WrongAdditionalNBRearRackingValue, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "The value of racking of aditional rear needlebed is too big";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PRE_WrongAdditionalNBRearRackingValueMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PinX, uint PinY, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_WrongAdditionalNBRearRackingValue, true)
        {
            DevelopmentMessage = "The value of racking of aditional rear needlebed is too big";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Null pins call Clear; each tuple of a non-null sequence is added unchanged.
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
