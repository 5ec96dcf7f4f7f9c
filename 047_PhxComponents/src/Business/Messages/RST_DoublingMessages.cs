/*
 * Defines seven sealed RST evidence-message classes that derive from EvidenceMessage. Each
 * constructor passes a fixed EvidenceMessageKind.RST and a class-specific ReplaceStartMessageKind
 * to the base, records one or more pin positions in the inherited BackReferencePins list, and sets
 * a constant DevelopmentMessage. The two classes about moving multi-step form modules also keep a
 * weak reference to a caller-supplied context object and add selection queries to
 * BackReferenceStateSelections. Classes share no state: every instance fills only its own
 * inherited collections, and everything happens inside the constructor, so no later call order is
 * needed.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    #region EvidenceMessageClass Begin

    /// <summary>
    /// RST_KeInversDoublingWrongKnittingTechnology message.
    /// The RST_KeInversDoublingWrongKnittingTechnology is only a development/evidence message. The addressee cannot solve the evidence.
    ///
    /// </summary>
    public sealed class RST_KeInversDoublingWrongKnittingTechnologyMessage : EvidenceMessage
    {
        #region EvidenceMessageConstructor Begin

        /// <summary>
        /// Single-pin constructor: the caller gives only the location, because the base call
        /// already fixes the category and kind.
        /// </summary>
        public RST_KeInversDoublingWrongKnittingTechnologyMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KeInversDoublingWrongKnittingTechnology, false)
        {
            // X is widened to uint? to fit the stored tuple, and the ControlDataKind slot is null
            // because a bare Position carries none; for example, a pin at (5, 12) is stored as (5,
            // 12, null).
            this.BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));

            // The text is a constant, with nothing from the pin inserted, so every instance of
            // this class carries the same DevelopmentMessage.
            this.DevelopmentMessage = "Strickelement für InversDoubling hat falsche Stricktechnik!";
        }

        /// <summary>
        /// Multi-pin overload that takes tuples already in the stored shape, so a null X or a
        /// ControlDataKind passes through unchanged.
        /// </summary>
        public RST_KeInversDoublingWrongKnittingTechnologyMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KeInversDoublingWrongKnittingTechnology, false)
        {
            // Tuples are appended in enumeration order, duplicates included. A null sequence is
            // not rejected; the pin list is cleared instead, so the message still exists but has
            // no back-reference pins.
            if (pinPositions is not null)
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            else
                this.BackReferencePins.PinPositions.Clear();

            this.DevelopmentMessage = "Strickelement für InversDoubling hat falsche Stricktechnik!";
        }
        #endregion EvidenceMessageConstructor End
    }
    #endregion EvidenceMessageClass End

    #region EvidenceMessageClass Begin

    /// <summary>
    /// RST_DoublingNotChecked message.
    /// The RST_DoublingNotChecked is only a development/evidence message. The addressee cannot solve the evidence.
    ///
    /// </summary>
    public sealed class RST_DoublingNotCheckedOrInvalidMessage : EvidenceMessage
    {
        #region EvidenceMessageConstructor Begin

        /// <summary>
        /// Same single-pin pattern as the class above; only the ReplaceStartMessageKind and the
        /// text differ.
        /// </summary>
        public RST_DoublingNotCheckedOrInvalidMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_DoublingNotCheckedOrInvalid, false)
        {
            // Stored as (X, Y, null), with X cast to uint? to match the tuple element type.
            this.BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Das ausgewählte Strickelement für das Doubling ist nicht geprüft oder fehlerhaft!";
        }
        /// <summary>
        /// Multi-pin overload; the caller's tuples are copied into BackReferencePins one by one as
        /// given.
        /// </summary>
        public RST_DoublingNotCheckedOrInvalidMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_DoublingNotCheckedOrInvalid, false)
        {
            // Passing null gives an empty pin list rather than an exception.
            if (pinPositions is not null)
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            else
                this.BackReferencePins.PinPositions.Clear();

            this.DevelopmentMessage = "Das ausgewählte Strickelement für das Doubling ist nicht geprüft oder fehlerhaft!";
        }
        #endregion EvidenceMessageConstructor End
    }
    #endregion EvidenceMessageClass End

    #region EvidenceMessageClass Begin

    /// <summary>
    /// RST_InversDoublingNotChecked message.
    /// The RST_InversDoublingNotChecked is only a development/evidence message. The addressee cannot solve the evidence.
    ///
    /// </summary>
    public sealed class RST_InversDoublingNotCheckedOrInvalidMessage : EvidenceMessage
    {
        #region EvidenceMessageConstructor Begin

        /// <summary>
        /// Single-pin constructor for the InversDoubling variant of the not-checked-or-invalid
        /// case.
        /// </summary>
        public RST_InversDoublingNotCheckedOrInvalidMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_InversDoublingNotCheckedOrInvalid, false)
        {
            this.BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Das ausgewählte Strickelement für das InversDoubling ist nicht geprüft oder fehlerhaft!";
        }

        /// <summary>
        /// Multi-pin overload; the same null handling and ordering apply as in the other sequence
        /// overloads.
        /// </summary>
        public RST_InversDoublingNotCheckedOrInvalidMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_InversDoublingNotCheckedOrInvalid, false)
        {
            if (pinPositions is not null)
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            else
                this.BackReferencePins.PinPositions.Clear();

            this.DevelopmentMessage = "Das ausgewählte Strickelement für das InversDoubling ist nicht geprüft oder fehlerhaft!";
        }
        #endregion EvidenceMessageConstructor End
    }
    #endregion EvidenceMessageClass End

    #region EvidenceMessageClass Begin

    /// <summary>
    /// RST_KeWithRepeatSegmentsHasNotEnoughShapeParts message.
    /// The RST_KeWithRepeatSegmentsHasNotEnoughShapeParts is only a development/evidence message. The addressee cannot solve the evidence.
    ///
    /// </summary>
    public sealed class RST_KeWithRepeatSegmentsHasNotEnoughShapePartsMessage : EvidenceMessage
    {
        #region EvidenceMessageConstructor Begin

        /// <summary>
        /// Single-pin constructor for this message kind; the pin marks the element the evidence
        /// refers to.
        /// </summary>
        public RST_KeWithRepeatSegmentsHasNotEnoughShapePartsMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KeWithRepeatSegmentsHasNotEnoughShapeParts, false)
        {
            this.BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Es sind mehr Strickteile im Muster als Strickbereiche im Anfang vorhanden. Daher kann der ausgewählte Anfang nicht eingesetzt werden!";
        }

        /// <summary>
        /// Multi-pin overload. Every supplied tuple becomes its own back-reference pin, so one
        /// message can point at several elements.
        /// </summary>
        public RST_KeWithRepeatSegmentsHasNotEnoughShapePartsMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KeWithRepeatSegmentsHasNotEnoughShapeParts, false)
        {
            if (pinPositions is not null)
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            else
                this.BackReferencePins.PinPositions.Clear();

            this.DevelopmentMessage = "Es sind mehr Strickteile im Muster als Strickbereiche im Anfang vorhanden. Daher kann der ausgewählte Anfang nicht eingesetzt werden!";
        }
        #endregion EvidenceMessageConstructor End
    }
    #endregion EvidenceMessageClass End

    #region EvidenceMessageClass Begin

    /// <summary>
    /// RST_DoublingSteppingCalculationFailed message.
    /// The RST_DoublingSteppingCalculationFailed is only a development/evidence message. The addressee cannot solve the evidence.
    ///
    /// </summary>
    public sealed class RST_DoublingSteppingCalculationFailedMessage : EvidenceMessage
    {
        #region EvidenceMessageConstructor Begin

        /// <summary>
        /// Single-pin constructor for the stepping-calculation failure.
        /// </summary>
        public RST_DoublingSteppingCalculationFailedMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_DoublingSteppingCalculationFailed, false)
        {
            this.BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Bei der Ermittlung der Doubling Stufen-Markierungen konnte mit den vorgegebenen Einstellungen keine Lösung gefunden werden";
        }

        /// <summary>
        /// Multi-pin overload; a null sequence leaves the message with no pins, and otherwise pins
        /// keep the caller's order.
        /// </summary>
        public RST_DoublingSteppingCalculationFailedMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_DoublingSteppingCalculationFailed, false)
        {
            if (pinPositions is not null)
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            else
                this.BackReferencePins.PinPositions.Clear();

            this.DevelopmentMessage = "Bei der Ermittlung der Doubling Stufen-Markierungen konnte mit den vorgegebenen Einstellungen keine Lösung gefunden werden";
        }
        #endregion EvidenceMessageConstructor End
    }
    #endregion EvidenceMessageClass End

    #region EvidenceMessageClass Begin

    /// <summary>
    /// RST_CannotMoveAllMultiStepNarrowingFormModules message.
    /// The RST_CannotMoveAllMultiStepNarrowingFormModules is only a development/evidence message. The addressee cannot solve the evidence.
    ///
    /// </summary>
    public sealed class RST_CannotMoveAllMultiStepNarrowingFormModulesMessage : EvidenceMessage
    {
        #region EvidenceMessageConstructor Begin

        /// <summary>
        /// Unlike the constructors above, the pin is optional here. A null Position&lt;uint&gt;?
        /// adds no pin, and the message then refers back only through the selection query.
        /// </summary>
        public RST_CannotMoveAllMultiStepNarrowingFormModulesMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_CannotMoveAllMultiStepNarrowingFormModules, false)
        {
            if (pinPosition.HasValue)
            {
                // Value is read only after HasValue is true, so a null pin never throws here.
                this.BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // DevelopmentMessage must always be given in English since it is only logged.
            this.DevelopmentMessage = "Not all doubling marks could be moved according the move adjustment";

            // Context is held through a WeakReference, so this message does not keep the context
            // object alive. A reader must use TryGetTarget and handle the case where the object
            // has already been collected.
            this.Context = new System.WeakReference<object>(context);
            // The single query string is added as given; no null or empty check is made.
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Overload with several selection queries and a required pin. The pin is always added, and
        /// the queries follow in enumeration order.
        /// </summary>
        public RST_CannotMoveAllMultiStepNarrowingFormModulesMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_CannotMoveAllMultiStepNarrowingFormModules, false)
        {
            // Same (X, Y, null) conversion as the single-pin constructors.
            this.BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));

            // DevelopmentMessage must always be given in English since it is only logged.
            this.DevelopmentMessage = "Not all doubling marks could be moved according the move adjustment";

            this.Context = new System.WeakReference<object>(context);
            // Each query is appended to SelectionQueries in order, duplicates included.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Most general overload, taking many queries and many pins. Context and queries are set
        /// before the pins are handled, so a null pin sequence empties only the pin list and leaves
        /// the queries in place.
        /// </summary>
        public RST_CannotMoveAllMultiStepNarrowingFormModulesMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_CannotMoveAllMultiStepNarrowingFormModules, false)
        {
            // DevelopmentMessage must always be given in English since it is only logged.
            this.DevelopmentMessage = "Not all doubling marks could be moved according the move adjustment";

            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Only the pin sequence is null-checked here; its null case clears the list, as in the
            // sequence overloads above.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }

        #endregion EvidenceMessageConstructor End
    }
    #endregion EvidenceMessageClass End

    #region EvidenceMessageClass Begin

    /// <summary>
    /// RST_CannotMoveAllMultiStepWideningFormModules message.
    /// The RST_CannotMoveAllMultiStepWideningFormModules is only a development/evidence message. The addressee cannot solve the evidence.
    ///
    /// </summary>
    public sealed class RST_CannotMoveAllMultiStepWideningFormModulesMessage : EvidenceMessage
    {
        #region EvidenceMessageConstructor Begin

        /// <summary>
        /// Widening counterpart of the narrowing message above, with the same three overloads; only
        /// the message kind and the text differ.
        /// </summary>
        public RST_CannotMoveAllMultiStepWideningFormModulesMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_CannotMoveAllMultiStepWideningFormModules, false)
        {
            // With no pin the message refers back only through the selection query and holds the
            // weak context.
            if (pinPosition.HasValue)
            {
                this.BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // DevelopmentMessage must always be given in English since it is only logged.
            this.DevelopmentMessage = "Not all widening marks could be moved according the move adjustment";

            // Weak reference again: the message does not extend the context's lifetime.
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Queries and a mandatory pin; the pin is added before the queries.
        /// </summary>
        public RST_CannotMoveAllMultiStepWideningFormModulesMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_CannotMoveAllMultiStepWideningFormModules, false)
        {
            this.BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));

            // DevelopmentMessage must always be given in English since it is only logged.
            this.DevelopmentMessage = "Not all widening marks could be moved according the move adjustment";

            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// General overload for widening, handling many queries and pins in the same order as the
        /// narrowing version.
        /// </summary>
        public RST_CannotMoveAllMultiStepWideningFormModulesMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_CannotMoveAllMultiStepWideningFormModules, false)
        {
            // DevelopmentMessage must always be given in English since it is only logged.
            this.DevelopmentMessage = "Not all widening marks could be moved according the move adjustment";

            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // A null pin sequence clears the pin list; the queries added just before it remain.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }

        #endregion EvidenceMessageConstructor End
    }
    #endregion EvidenceMessageClass End
}
