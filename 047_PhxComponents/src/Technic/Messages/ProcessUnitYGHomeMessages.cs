/*
 * Defines the error messages raised by YG-Home checks. Each class passes kind YGH, its own message
 * id and the error flag to the base constructor, which creates the message data. The constructor
 * body then records where in the pattern the problem lies as pin back-references and sets a
 * development text. Every class offers two constructors: one for a single pin position and one for
 * a sequence of pin tuples.
 */
namespace Phx.Components.Technic.Messages
{
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using System.Collections.Generic;
    using Phx.Extensions;
    using Phx.Components.Data;

    /// <summary>
    /// For YG-Home H4: The knitting element selected for YG-Home standard cannot be used; only modules without tiles are allowed.
    /// </summary>
    public sealed class YGH_WrongModuleTypeForStandardMessage : EvidenceMessage
    {
        /// <summary>
        /// The base constructor runs first and creates the message data, so BackReferencePins can
        /// already be filled in the body.
        /// </summary>
        public YGH_WrongModuleTypeForStandardMessage(Position<uint> pinPosition) 
            : base(EvidenceMessageKind.YGH, ProcessUnitYGHomeMessageKind.YGH_WrongModuleTypeForStandard, true)
        {
            // A single position becomes one tuple with a null control kind. The uint X widens to
            // the tuple's nullable uint.
            this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
            this.DevelopmentMessage = "Das ausgewählte Strickelement für YG-Home Standard in der Konfiguration kann nicht verwendet werden. Es sind nur Module ohne Kacheln erlaubt.";
        }
        public YGH_WrongModuleTypeForStandardMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlKind)> pinPositions)
            : base(EvidenceMessageKind.YGH, ProcessUnitYGHomeMessageKind.YGH_WrongModuleTypeForStandard, true)
        {
            // Each tuple is appended as given, including its control kind. A null sequence clears
            // the pin list, so the message then carries no pin reference.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
            this.DevelopmentMessage = "Das ausgewählte Strickelement für YG-Home Standard in der Konfiguration kann nicht verwendet werden. Es sind nur Module ohne Kacheln erlaubt.";
        }
    }

    /// <summary>
    /// For YG-Home H4: The knitting element selected for YG-Home across the neckline cannot be used; only modules with tiles are allowed.
    /// </summary>
    public sealed class YGH_WrongModuleTypeForVNeckMessage : EvidenceMessage
    {
        /// <summary>
        /// Same pattern as the standard-module message; only the message id and text differ.
        /// </summary>
        public YGH_WrongModuleTypeForVNeckMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.YGH, ProcessUnitYGHomeMessageKind.YGH_WrongModuleTypeForVNeck, true)
        {
            this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
            this.DevelopmentMessage = "Das ausgewählte Strickelement für YG-Home über den Halsausschnitt hinweg in der Konfiguration kann nicht verwendet werden. Es sind nur Module mit Kacheln erlaubt.";
        }
        /// <summary>
        /// Accepts any number of pin tuples, including none; null behaves like an empty sequence.
        /// </summary>
        public YGH_WrongModuleTypeForVNeckMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlKind)> pinPositions)
            : base(EvidenceMessageKind.YGH, ProcessUnitYGHomeMessageKind.YGH_WrongModuleTypeForVNeck, true)
        {
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
            this.DevelopmentMessage = "Das ausgewählte Strickelement für YG-Home über den Halsausschnitt hinweg in der Konfiguration kann nicht verwendet werden. Es sind nur Module mit Kacheln erlaubt.";
        }
    }

    /// <summary>
    /// For YG-Home H4: An invalid knitting element is assigned for knitting the yarn carrier to its home position.
    /// </summary>
    public sealed class YGH_IvalidKnittingElementMessage : EvidenceMessage
    {
        /// <summary>
        /// Raised as an error of kind YGH like the others. Its text has no placeholders, so no
        /// parameters are added.
        /// </summary>
        public YGH_IvalidKnittingElementMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.YGH, ProcessUnitYGHomeMessageKind.YGH_IvalidKnittingElement, true)
        {
            this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
            this.DevelopmentMessage = "Invalid knitting element for knit yarn carrier to home position assigned.";
        }
        /// <summary>
        /// A null sequence is accepted and leaves the message without pin back-references.
        /// </summary>
        public YGH_IvalidKnittingElementMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlKind)> pinPositions)
            : base(EvidenceMessageKind.YGH, ProcessUnitYGHomeMessageKind.YGH_IvalidKnittingElement, true)
        {
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
            this.DevelopmentMessage = "Invalid knitting element for knit yarn carrier to home position assigned.";
        }
    }
}
