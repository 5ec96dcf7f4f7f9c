/*
 * Defines the evidence messages raised by the start-replacement (RST) checks. They cover a missing
 * 1x1 or all-needles variant, multistep narrow and widen marker count, range and overlap errors, a
 * left-right marker overlap, unchecked or invalid knitting elements and a wrong knitting technique
 * for doubling. Every class has two constructors that follow one pattern: pass the RST kind and
 * its own message kind to the base, record any numeric values as named string parameters and
 * read-only properties, fill BackReferencePins with the affected positions, then set
 * DevelopmentMessage. Only the two variant messages pass true as the base's third argument.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages {
    /// <summary>
    /// start variant error for 1x1
    /// </summary>
    public sealed class RST_KeVariantError1x1Message : EvidenceMessage {
        /// <summary>
        /// Wraps the single position as one pin entry with no control data kind. X widens from uint
        /// to uint? so the entry fits the tuple type used by the sequence constructor.
        /// </summary>
        public RST_KeVariantError1x1Message(Data.Position<uint> pinPosition) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KeVariantError1x1, true) {
            BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            // The text is identical in both constructors, so the message reads the same whichever
            // way the pins were passed.
            DevelopmentMessage = "Das ausgewählte Strickelement für den Anfang enthält keine Variante für die Stricktechnik '1x1'!";
            }

        /// <summary>
        /// Copies each supplied pin tuple in enumeration order, duplicates included. For a null
        /// sequence it clears the pin list instead of enumerating it, so the message ends up with
        /// no back-reference pins.
        /// </summary>
        public RST_KeVariantError1x1Message(IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? Kind)> pinPositions) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KeVariantError1x1, true) {
            if (pinPositions is not null) {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Das ausgewählte Strickelement für den Anfang enthält keine Variante für die Stricktechnik '1x1'!";
        }
    }

    /// <summary>
    /// start variant error for all needles
    /// </summary>
    public sealed class RST_KeVariantErrorAllNeedlesMessage : EvidenceMessage {
        /// <summary>
        /// Has the same shape as the 1x1 variant message, including true as the base's third
        /// argument. Only the message kind and the text name the all-needles technique instead.
        /// </summary>
        public RST_KeVariantErrorAllNeedlesMessage(Data.Position<uint> pinPosition) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KeVariantErrorAllNeedles, true) {
            BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Das ausgewählte Strickelement für den Anfang enthält keine Variante für die Stricktechnik 'alle Nadeln'!";
            }

        /// <summary>
        /// An empty sequence adds nothing and leaves the pin list as the base created it, while a
        /// null sequence clears the list outright.
        /// </summary>
        public RST_KeVariantErrorAllNeedlesMessage(IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? Kind)> pinPositions) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KeVariantErrorAllNeedles, true) {
            if (pinPositions is not null) {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Das ausgewählte Strickelement für den Anfang enthält keine Variante für die Stricktechnik 'alle Nadeln'!";
        }
    }

    /// <summary>
    /// multistep narrow preset count error
    /// </summary>
    public sealed class RST_MultiStepNarrowCountErrorMessage : EvidenceMessage {
        /// <summary>
        /// PresetCount and RequiredCount are stored twice: as string parameters for the message
        /// text and as typed properties for code that inspects the message. For example, a preset
        /// sum of 5 against a required 6 gives the parameters "5" and "6" and the ints 5 and 6 on
        /// the properties.
        /// </summary>
        public RST_MultiStepNarrowCountErrorMessage(int PresetCount, int RequiredCount, Data.Position<uint> pinPosition) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_MultiStepNarrowCountError, false) {
            AddParameter("PresetCount", PresetCount.ToString());
            AddParameter("RequiredCount", RequiredCount.ToString());
            this.PresetCount = PresetCount;
            this.RequiredCount = RequiredCount;
            BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            // Placeholders {0} and {1} match the order in which PresetCount and RequiredCount were
            // added as parameters. Keep the two in step if either the text or the calls change.
            this.DevelopmentMessage = "Die Summe der Überdeckweiten {0} passt nicht zur benötigten Anzahl {1} beim Doubling";
            }

        /// <summary>
        /// Matches the single-pin constructor except for how the pins arrive. Keep the parameters,
        /// properties and text identical between the two.
        /// </summary>
        public RST_MultiStepNarrowCountErrorMessage(int PresetCount, int RequiredCount, IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? Kind)> pinPositions) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_MultiStepNarrowCountError, false) {
            AddParameter("PresetCount", PresetCount.ToString());
            AddParameter("RequiredCount", RequiredCount.ToString());
            this.PresetCount = PresetCount;
            this.RequiredCount = RequiredCount;
            if (pinPositions is not null) {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else {
                BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Die Summe der Überdeckweiten {0} passt nicht zur benötigten Anzahl {1} beim Doubling";
        }

        /// <summary>
        /// Set only by the constructors, so it always equals the PresetCount argument.
        /// </summary>
        public int PresetCount { get; private set; }

        /// <summary>
        /// Likewise fixed to the RequiredCount argument at construction.
        /// </summary>
        public int RequiredCount { get; private set; }
    }

    /// <summary>
    /// multistep narrow position error
    /// </summary>
    public sealed class RST_MultiStepNarrowPosErrorMessage : EvidenceMessage {
        /// <summary>
        /// Position is recorded as the "Position" parameter and as a property. The development text
        /// has no placeholder, so it does not insert this value.
        /// </summary>
        public RST_MultiStepNarrowPosErrorMessage(int Position, Data.Position<uint> pinPosition) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_MultiStepNarrowPosError, false) {
            AddParameter("Position", Position.ToString());
            this.Position = Position;
            BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Stufenmarkierung ist außerhalb des gültigen Bereichs";
            }

        /// <summary>
        /// No range check happens here. The position is stored as given, whether negative or beyond
        /// any limit, because reporting the bad value is the point of the message.
        /// </summary>
        public RST_MultiStepNarrowPosErrorMessage(int Position, IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? Kind)> pinPositions) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_MultiStepNarrowPosError, false) {
            AddParameter("Position", Position.ToString());
            this.Position = Position;
            if (pinPositions is not null) {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else {
                BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Stufenmarkierung ist außerhalb des gültigen Bereichs";
        }

        public int Position { get; private set; }
    }

    /// <summary>
    /// multistep widen preset count error
    /// </summary>
    public sealed class RST_MultiStepWidenCountErrorMessage : EvidenceMessage {
        /// <summary>
        /// Widen counterpart of the narrow count message, with the same two parameters in the same
        /// order. Only the message kind and the inverse-doubling wording differ.
        /// </summary>
        public RST_MultiStepWidenCountErrorMessage(int PresetCount, int RequiredCount, Data.Position<uint> pinPosition) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_MultiStepWidenCountError, false) {
            AddParameter("PresetCount", PresetCount.ToString());
            AddParameter("RequiredCount", RequiredCount.ToString());
            this.PresetCount = PresetCount;
            this.RequiredCount = RequiredCount;
            BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Die Summe der Überdeckweiten {0} passt nicht zur benötigten Anzahl {1} beim Invers Doubling";
            }

        /// <summary>
        /// Sequence form of the widen count message. A null sequence clears the pins; otherwise
        /// each tuple is appended in order.
        /// </summary>
        public RST_MultiStepWidenCountErrorMessage(int PresetCount, int RequiredCount, IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? Kind)> pinPositions) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_MultiStepWidenCountError, false) {
            AddParameter("PresetCount", PresetCount.ToString());
            AddParameter("RequiredCount", RequiredCount.ToString());
            this.PresetCount = PresetCount;
            this.RequiredCount = RequiredCount;
            if (pinPositions is not null) {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else {
                BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Die Summe der Überdeckweiten {0} passt nicht zur benötigten Anzahl {1} beim Invers Doubling";
        }

        /// <summary>
        /// Fixed at construction to the PresetCount argument, as RequiredCount is to its own
        /// argument.
        /// </summary>
        public int PresetCount { get; private set; }

        public int RequiredCount { get; private set; }
    }

    /// <summary>
    /// multistep widen position error
    /// </summary>
    public sealed class RST_MultiStepWidenPosErrorMessage : EvidenceMessage {
        /// <summary>
        /// Widen counterpart of the narrow position message. Both share the same development text,
        /// so only the message kind tells them apart.
        /// </summary>
        public RST_MultiStepWidenPosErrorMessage(int Position, Data.Position<uint> pinPosition) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_MultiStepWidenPosError, false) {
            AddParameter("Position", Position.ToString());
            this.Position = Position;
            BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Stufenmarkierung ist außerhalb des gültigen Bereichs";
            }

        /// <summary>
        /// Same pin handling as the single-pin form apart from the source. A null sequence leaves
        /// no pins after the clear.
        /// </summary>
        public RST_MultiStepWidenPosErrorMessage(int Position, IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? Kind)> pinPositions) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_MultiStepWidenPosError, false) {
            AddParameter("Position", Position.ToString());
            this.Position = Position;
            if (pinPositions is not null) {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else {
                BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Stufenmarkierung ist außerhalb des gültigen Bereichs";
        }

        public int Position { get; private set; }
    }

    /// <summary>
    /// multistep narrow overlap error
    /// </summary>
    public sealed class RST_MultiStepNarrowOverlapErrorMessage : EvidenceMessage {
        /// <summary>
        /// Records three values as parameters in the order Index1, Index2, Needlepos, so the {2} in
        /// the development text is the third one, Needlepos. The two indexes appear only as
        /// parameters and properties, not in the text.
        /// </summary>
        public RST_MultiStepNarrowOverlapErrorMessage(int Index1, int Index2, int Needlepos, Data.Position<uint> pinPosition) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_MultiStepNarrowOverlapError, false) {
            AddParameter("Index1", Index1.ToString());
            AddParameter("Index2", Index2.ToString());
            AddParameter("Needlepos", Needlepos.ToString());
            this.Index1 = Index1;
            this.Index2 = Index2;
            this.Needlepos = Needlepos;
            BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Die vorgebenen Stufenmarkierungen belegen die gleiche Nadelposition {2} beim Doubling";
            }

        /// <summary>
        /// Pins are handled as in the other sequence constructors: copied in order, or cleared when
        /// the sequence is null.
        /// </summary>
        public RST_MultiStepNarrowOverlapErrorMessage(int Index1, int Index2, int Needlepos, IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? Kind)> pinPositions) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_MultiStepNarrowOverlapError, false) {
            AddParameter("Index1", Index1.ToString());
            AddParameter("Index2", Index2.ToString());
            AddParameter("Needlepos", Needlepos.ToString());
            this.Index1 = Index1;
            this.Index2 = Index2;
            this.Needlepos = Needlepos;
            if (pinPositions is not null) {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else {
                BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Die vorgebenen Stufenmarkierungen belegen die gleiche Nadelposition {2} beim Doubling";
        }

        /// <summary>
        /// Index1, Index2 and Needlepos are set only in the constructors and exposed read-only, so
        /// they always mirror the arguments.
        /// </summary>
        public int Index1 { get; private set; }

        public int Index2 { get; private set; }

        public int Needlepos { get; private set; }
    }

    /// <summary>
    /// multistep widen overlap error
    /// </summary>
    public sealed class RST_MultiStepWidenOverlapErrorMessage : EvidenceMessage {
        /// <summary>
        /// Widen counterpart of the narrow overlap message, with the same three parameters in the
        /// same order. Only the message kind and the inverse-doubling wording differ, so {2} still
        /// refers to Needlepos.
        /// </summary>
        public RST_MultiStepWidenOverlapErrorMessage(int Index1, int Index2, int Needlepos, Data.Position<uint> pinPosition) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_MultiStepWidenOverlapError, false) {
            AddParameter("Index1", Index1.ToString());
            AddParameter("Index2", Index2.ToString());
            AddParameter("Needlepos", Needlepos.ToString());
            this.Index1 = Index1;
            this.Index2 = Index2;
            this.Needlepos = Needlepos;
            BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Die vorgebenen Stufenmarkierungen belegen die gleiche Nadelposition {2} beim Invers Doubling";
            }

        /// <summary>
        /// Sequence form. A null sequence clears the pins instead of enumerating them.
        /// </summary>
        public RST_MultiStepWidenOverlapErrorMessage(int Index1, int Index2, int Needlepos, IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? Kind)> pinPositions) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_MultiStepWidenOverlapError, false) {
            AddParameter("Index1", Index1.ToString());
            AddParameter("Index2", Index2.ToString());
            AddParameter("Needlepos", Needlepos.ToString());
            this.Index1 = Index1;
            this.Index2 = Index2;
            this.Needlepos = Needlepos;
            if (pinPositions is not null) {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else {
                BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Die vorgebenen Stufenmarkierungen belegen die gleiche Nadelposition {2} beim Invers Doubling";
        }

        public int Index1 { get; private set; }

        public int Index2 { get; private set; }

        public int Needlepos { get; private set; }
    }

    /// <summary>
    /// multistep overlap left-right error
    /// </summary>
    public sealed class RST_MultiStepOverlapLeftRightErrorMessage : EvidenceMessage {
        /// <summary>
        /// Carries no parameters. The left-right overlap is reported only through the message kind,
        /// the pins and the fixed text.
        /// </summary>
        public RST_MultiStepOverlapLeftRightErrorMessage(Data.Position<uint> pinPosition) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_MultiStepOverlapLeftRightError, false) {
            BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Die vorgebenen Stufenmarkierungen links und rechts überschneiden sich";
            }

        /// <summary>
        /// Pin tuples keep whatever Kind the caller supplied, unlike the single-pin form, which
        /// always stores null.
        /// </summary>
        public RST_MultiStepOverlapLeftRightErrorMessage(IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? Kind)> pinPositions) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_MultiStepOverlapLeftRightError, false) {
            if (pinPositions is not null) {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else {
                BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Die vorgebenen Stufenmarkierungen links und rechts überschneiden sich";
        }
    }

    /// <summary>
    /// KE not checked or invalid
    /// </summary>
    public sealed class RST_KeNotCheckedOrInvalidMessage : EvidenceMessage {
        /// <summary>
        /// Has no parameters for an unchecked or invalid start element. The single pin is the only
        /// location information the message holds.
        /// </summary>
        public RST_KeNotCheckedOrInvalidMessage(Data.Position<uint> pinPosition) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KeNotCheckedOrInvalid, false) {
            BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Das ausgewählte Strickelement für den Anfang ist nicht geprüft oder fehlerhaft!";
            }

        /// <summary>
        /// A null sequence clears the pins; a non-null one is appended to them in order.
        /// </summary>
        public RST_KeNotCheckedOrInvalidMessage(IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? Kind)> pinPositions) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KeNotCheckedOrInvalid, false) {
            if (pinPositions is not null) {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Das ausgewählte Strickelement für den Anfang ist nicht geprüft oder fehlerhaft!";
        }
    }

    /// <summary>
    /// picking up KE not checked or invalid
    /// </summary>
    public sealed class RST_KePickingUpNotCheckedOrInvalidMessage : EvidenceMessage {
        /// <summary>
        /// Same shape as the previous message but with its own message kind and text for the
        /// picking-up element, so the two failures can be told apart by kind.
        /// </summary>
        public RST_KePickingUpNotCheckedOrInvalidMessage(Data.Position<uint> pinPosition) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KePickingUpNotCheckedOrInvalid, false) {
            BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Das ausgewählte Strickelement für Sauberstricken ist nicht geprüft oder fehlerhaft!";
            }

        /// <summary>
        /// Same null handling as the other sequence constructors.
        /// </summary>
        public RST_KePickingUpNotCheckedOrInvalidMessage(IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? Kind)> pinPositions) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KePickingUpNotCheckedOrInvalid, false) {
            if (pinPositions is not null) {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Das ausgewählte Strickelement für Sauberstricken ist nicht geprüft oder fehlerhaft!";
        }
    }

    /// <summary>
    /// KE for doubling wrong knitting technology
    /// </summary>
    public sealed class RST_KeDoublingWrongKnittingTechnologyMessage : EvidenceMessage {
        /// <summary>
        /// Reports a wrong knitting technique on the doubling element, again with no parameters and
        /// false as the base's third argument.
        /// </summary>
        public RST_KeDoublingWrongKnittingTechnologyMessage(Data.Position<uint> pinPosition) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KeDoublingWrongKnittingTechnology, false) {
            BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Strickelement für Doubling hat falsche Stricktechnik!";
            }

        /// <summary>
        /// Pin handling matches every other sequence constructor in this file. When changing the
        /// pattern, change all of them together so the messages stay consistent.
        /// </summary>
        public RST_KeDoublingWrongKnittingTechnologyMessage(IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? Kind)> pinPositions) : base(EvidenceMessageKind.RST, ReplaceStartMessageKind.RST_KeDoublingWrongKnittingTechnology, false) {
            if (pinPositions is not null) {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Strickelement für Doubling hat falsche Stricktechnik!";
        }
    }
}
