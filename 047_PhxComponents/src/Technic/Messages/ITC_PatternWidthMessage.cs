/*
 * Defines the evidence messages of the technic stage: a pattern wider than the needle bed, a
 * pattern that cannot be centred, a required recolouring, and a needle bed middle outside the
 * machine's range. Every class follows one scheme: the base receives the ITC kind, the class's own
 * sub-kind and true; the pin list is filled; and a fixed development text is set. Each class has
 * two constructors, one for a single pin position and one for a sequence of positions, and both
 * give the same text. Unlike the yarn carrier message, none of these classes sets a context or
 * selection queries.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    internal static class InitTechnicEvidenceKinds
    {
        /// <summary>
        /// The kind value is kept as a constant of the evidence kind type, while the constructors
        /// below pass EvidenceMessageKind.ITC to the base.
        /// </summary>
        internal const EvidenceMessageKind InitTechnic = (EvidenceMessageKind)0x21000;
    }

    #region Definitions of the evidences

    /// <summary>
    /// TECHNIKBILDUNG: ITC_PatternWidth Muster liegt nicht innerhalb des bestückten Bereichs
    /// </summary>
    public sealed class ITC_PatternWidthMessage : EvidenceMessage
    {
        public ITC_PatternWidthMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.ITC, ProcessUnitInitTechnicMessageKind.ITC_PatternWidth, true)
        {
            // A single position becomes one pin entry with no control kind, which is the same
            // tuple shape that the sequence constructor adds.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "The pattern ist wider than the needlebed width";
        }

        public ITC_PatternWidthMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlKind)>? pinPositions)
            : base(EvidenceMessageKind.ITC, ProcessUnitInitTechnicMessageKind.ITC_PatternWidth, true)
        {
            // Each tuple is added as given, so entries keep their own nullable X and control kind.
            // A null sequence clears the list and leaves the message with no pin reference.
            if (pinPositions is not null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();

            DevelopmentMessage = "The pattern ist wider than the needlebed width";
        }
    }

    /// <summary>
    /// TECHNIKBILDUNG: ITC_PatternCenter kann nicht genau mittig platziert werden (da ungeradzahlige breite)
    /// </summary>
    public sealed class ITC_PatternCenterMessage : EvidenceMessage
    {
        public ITC_PatternCenterMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.ITC, ProcessUnitInitTechnicMessageKind.ITC_PatternCenter, true)
        {
            // As in the width message, one position gives exactly one pin entry with a null
            // control kind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Die Mustermitte kann nicht auf die Nadelbettmitte platziert werden";
        }

        public ITC_PatternCenterMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlKind)>? pinPositions)
            : base(EvidenceMessageKind.ITC, ProcessUnitInitTechnicMessageKind.ITC_PatternCenter, true)
        {
            // The null check keeps ForEach from being called on null and clears the pin list
            // instead, as in the other sequence constructors here.
            if (pinPositions is not null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();

            DevelopmentMessage = "Die Mustermitte kann nicht auf die Nadelbettmitte platziert werden";
        }
    }

    /// <summary>
    /// TECHNIKBILDUNG: Umfärbung des Musters ist notwendig, da es *nach* der Garnzuweisung geschieht
    /// </summary>
    public sealed class ITC_RecolorRequiredMessage : EvidenceMessage
    {
        public ITC_RecolorRequiredMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.ITC, ProcessUnitInitTechnicMessageKind.ITC_RecolorRequired, true)
        {
            // One pin entry is added, with X taken as a non-null value and the control kind left
            // null.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = $"Yarn carrier have to be defined before technic";
        }

        public ITC_RecolorRequiredMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlKind)>? pinPositions)
            : base(EvidenceMessageKind.ITC, ProcessUnitInitTechnicMessageKind.ITC_RecolorRequired, true)
        {
            // Tuples are copied one by one in sequence order, and a null sequence empties the pin
            // list.
            if (pinPositions is not null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();

            DevelopmentMessage = $"Yarn carrier have to be defined before technic";
        }
    }

    /// <summary>
    /// TECHNIKBILDUNG: Die Nadelbettmittelstelle ist ausserhalb des Nadelbetts eingestellt
    /// </summary>
    public sealed class ITC_NeedleBedMiddlePositionInvalidMessage : EvidenceMessage
    {
        public ITC_NeedleBedMiddlePositionInvalidMessage(Position<uint> pinPosition)
                   : base(EvidenceMessageKind.ITC, ProcessUnitInitTechnicMessageKind.ITC_NeedleBedMiddlePositionInvalid, true)
        {
            // The position is recorded exactly as the caller passes it, and no range check on it
            // happens here.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "The needlebed middle position ist set outside the needlecount range of the machine.";
        }

        public ITC_NeedleBedMiddlePositionInvalidMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlKind)>? pinPositions)
            : base(EvidenceMessageKind.ITC, ProcessUnitInitTechnicMessageKind.ITC_NeedleBedMiddlePositionInvalid, true)
        {
            // Pin handling matches the other sequence constructors: each tuple is copied, or the
            // list is cleared when the sequence is null.
            if (pinPositions is not null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();

            DevelopmentMessage = "The needlebed middle position ist set outside the needlecount range of the machine.";
        }
    }
    #endregion
}
