/*
 * Defines five SSE evidence messages, each saying why a selection can't be inserted into or
 * deleted from the pattern. Every class has two constructors: one takes a single pin position, the
 * other a sequence of pin positions. Both pass the same kind and false to the EvidenceMessage
 * base, record the pins in BackReferencePins, then set a fixed German DevelopmentMessage. No named
 * parameters are added, so the texts have no placeholders to fill.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    /// Reports that inserting a selection upward or downward is refused in the module editor.
    /// </summary>
    public sealed class SSE_InsertUpBelowInKnittingElementMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        public SSE_InsertUpBelowInKnittingElementMessage(Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.SSE, StateSelectionMessageKind.SSE_InsertUpBelowInKnittingElement, false)
        {
            // A single position carries no control data, so the third tuple element is always
            // null; X becomes the nullable uint the tuple expects.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The text matches the one in the sequence constructor, so both constructors give the
            // same message for this kind.
            this.DevelopmentMessage = "Im Moduleditor ist Selektion einfügen nach oben oder unten nicht möglich.";
        }

        public SSE_InsertUpBelowInKnittingElementMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions) : base(EvidenceMessageKind.SSE, StateSelectionMessageKind.SSE_InsertUpBelowInKnittingElement, false)
        {
            // A null sequence adds nothing and clears any pins BackReferencePins already holds,
            // leaving the message with no back references; an empty sequence also adds none.
            if (pinPositions != null)
            {
                // Tuples are added in the order the sequence yields them, with their control data
                // kept; for example, (3, 7, null) and (null, 9, some kind) give two back
                // references.
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Im Moduleditor ist Selektion einfügen nach oben oder unten nicht möglich.";
        }
    }

    /// <summary>
    /// Reports that deleting a selection and filling it from above or below is not possible in
    /// knitting elements.
    /// </summary>
    public sealed class SSE_DeleteAboveBelowInKnittingElementMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        public SSE_DeleteAboveBelowInKnittingElementMessage(Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.SSE, StateSelectionMessageKind.SSE_DeleteAboveBelowInKnittingElement, false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Selektion löschen und von oben / unten auffüllen ist in Strickelementen nicht möglich!";
        }

        public SSE_DeleteAboveBelowInKnittingElementMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions) : base(EvidenceMessageKind.SSE, StateSelectionMessageKind.SSE_DeleteAboveBelowInKnittingElement, false)
        {
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Selektion löschen und von oben / unten auffüllen ist in Strickelementen nicht möglich!";
        }
    }

    /// <summary>
    /// Reports that there is no selection, so nothing can be inserted.
    /// </summary>
    public sealed class SSE_NoSelectionMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        public SSE_NoSelectionMessage(Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.SSE, StateSelectionMessageKind.SSE_NoSelection, false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Keine Selektion vorhanden: Selektion kann nicht eingefügt werden.";
        }

        /// <summary>
        /// The pin handling here is the same in all five classes; a change to how pins are copied
        /// or how null is treated must be made in each.
        /// </summary>
        public SSE_NoSelectionMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions) : base(EvidenceMessageKind.SSE, StateSelectionMessageKind.SSE_NoSelection, false)
        {
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Keine Selektion vorhanden: Selektion kann nicht eingefügt werden.";
        }
    }

    /// <summary>
    /// Reports that a selection as tall as the pattern cannot be inserted.
    /// </summary>
    public sealed class SSE_SelectionHeighAsPatternMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        public SSE_SelectionHeighAsPatternMessage(Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.SSE, StateSelectionMessageKind.SSE_SelectionHeighAsPattern, false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Selektion so hoch wie das Muster: Selektion kann nicht eingefügt werden.";
        }

        public SSE_SelectionHeighAsPatternMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions) : base(EvidenceMessageKind.SSE, StateSelectionMessageKind.SSE_SelectionHeighAsPattern, false)
        {
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Selektion so hoch wie das Muster: Selektion kann nicht eingefügt werden.";
        }
    }

    /// <summary>
    /// Reports that a selection as wide as the pattern cannot be inserted.
    /// </summary>
    public sealed class SSE_SelectionWideAsPatternMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        public SSE_SelectionWideAsPatternMessage(Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.SSE, StateSelectionMessageKind.SSE_SelectionWideAsPattern, false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Selektion so breit wie das Muster: Selektion kann nicht eingefügt werden.";
        }

        public SSE_SelectionWideAsPatternMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions) : base(EvidenceMessageKind.SSE, StateSelectionMessageKind.SSE_SelectionWideAsPattern, false)
        {
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Selektion so breit wie das Muster: Selektion kann nicht eingefügt werden.";
        }
    }
}
