/*
 * Defines three evidence messages for preconditions where needle actions clash with half racking,
 * with transfer racking, or with a split in the same row. The classes share one shape: each
 * constructor hands the PRE kind and its own CheckPreConditionsMessageKind to EvidenceMessage, and
 * sets a fixed development text. It then wraps the context in a WeakReference and records
 * selection queries and pin positions as back-references. These messages add no parameters, so
 * their texts hold no placeholders.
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
    /// Reported for a half-racking conflict; besides the context it keeps only back-references, no
    /// row or carrier value.
    /// </summary>
    public sealed class PRE_HalfRackingConflictsWithNeedleActionsMessage : EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition adds no pin; a present one becomes a tuple of its X and Y with a null
        /// kind, since a bare position has no control-data kind.
        /// </summary>
        public PRE_HalfRackingConflictsWithNeedleActionsMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_HalfRackingConflictsWithNeedleActions, true)
        {
            if(pinPosition is not null) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Needleaction conflicts with halfracking";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// The position is not nullable, so this form always records exactly one pin, and it adds
        /// every query in the list to the state-selection back-references.
        /// </summary>
        public PRE_HalfRackingConflictsWithNeedleActionsMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_HalfRackingConflictsWithNeedleActions, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Needleaction conflicts with halfracking";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Pins here already carry an optional X and a ControlDataKind, so they are added
        /// unchanged; a pin such as (null, 5, null) keeps its null X.
        /// </summary>
        public PRE_HalfRackingConflictsWithNeedleActionsMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PinX, uint PinY, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_HalfRackingConflictsWithNeedleActions, true)
        {
            DevelopmentMessage = "Needleaction conflicts with halfracking";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Null and empty differ: null calls Clear on the pin list, while an empty sequence
            // adds nothing and leaves the list as it was.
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
    /// Built exactly like the half-racking message; only the message kind and the development text
    /// change.
    /// </summary>
    public sealed class PRE_TransferRackingConflictsWithNeedleActionsMessage : EvidenceMessage
    {
        public PRE_TransferRackingConflictsWithNeedleActionsMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_TransferRackingConflictsWithNeedleActions, true)
        {
            if(pinPosition is not null) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Needleaction conflicts with transfer racking";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        
        /// <summary>
        /// Only a weak reference to the context is kept, so the caller's object can still be
        /// collected while this message exists.
        /// </summary>
        public PRE_TransferRackingConflictsWithNeedleActionsMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_TransferRackingConflictsWithNeedleActions, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Needleaction conflicts with transfer racking";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PRE_TransferRackingConflictsWithNeedleActionsMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PinX, uint PinY, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_TransferRackingConflictsWithNeedleActions, true)
        {
            DevelopmentMessage = "Needleaction conflicts with transfer racking";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // As in the other list forms, a null pin sequence clears the pin list instead of
            // adding to it.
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
    /// Carries the transfer-racking-versus-split kind, while its text speaks of a needle action
    /// clashing with a split in the same row.
    /// </summary>
    public sealed class PRE_TransferRackingConflictsWithSplitMessage : EvidenceMessage
    {
        /// <summary>
        /// One query and at most one pin; with a null pinPosition the message points only at the
        /// selected state.
        /// </summary>
        public PRE_TransferRackingConflictsWithSplitMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_TransferRackingConflictsWithSplit, true)
        {
            if(pinPosition is not null) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Needleaction conflicts with Split in the same row";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PRE_TransferRackingConflictsWithSplitMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_TransferRackingConflictsWithSplit, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Needleaction conflicts with Split in the same row";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Accepts several pins with their kinds; each tuple is added as given, and a null sequence
        /// clears the pin list.
        /// </summary>
        public PRE_TransferRackingConflictsWithSplitMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PinX, uint PinY, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_TransferRackingConflictsWithSplit, true)
        {
            DevelopmentMessage = "Needleaction conflicts with Split in the same row";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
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
