/*
 * Defines four sealed ITC evidence messages, each tying a fixed ProcessUnitInitTechnicMessageKind
 * and a fixed text to the pattern positions it concerns. Every class has two constructors: one
 * takes a single Position<uint>, the other takes a sequence of pin tuples. Both constructors pass
 * the kind and a flag to the EvidenceMessage base first, then fill BackReferencePins.PinPositions,
 * then set DevelopmentMessage. The text and flag are written out in both overloads of a class, so
 * they must be edited together. Three classes pass true as the flag, and the clamp-command message
 * passes false.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Reports errors in the expanded state. It carries pins but no parameters.
    /// </summary>
    public sealed class ITC_ExpandedStateHasErrorsMessage : EvidenceMessage
    {
		/// <summary>
		/// In this single-pin overload the uint X widens into the nullable XPos slot and the
		/// control data kind is left null, so position (5, 12) is stored as the tuple (5, 12,
		/// null).
		/// </summary>
		public ITC_ExpandedStateHasErrorsMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.ITC, (ProcessUnitInitTechnicMessageKind.ITC_ExpandedStateHasErrors), true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "The expanded state has errors.";

        }

        /// <summary>
        /// In this multi-pin overload each tuple goes unchanged to PinPositions.Add through the
        /// ForEach extension, so any ControlDataKind the caller supplies is kept.
        /// </summary>
        public ITC_ExpandedStateHasErrorsMessage(IEnumerable<(uint? XPos, uint YPos, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.ITC,ProcessUnitInitTechnicMessageKind.ITC_ExpandedStateHasErrors,true)
        {
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null sequence does not throw. The list is cleared instead, so the message ends
                // with no pins, even if the base constructor had added some.
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "The expanded state has errors.";
        }
    }

    /// <summary>
    /// Reports that the machine type 'design' is not valid. It follows the same construction steps
    /// and passes the same true flag as the expanded-state message.
    /// </summary>
    public sealed class ITC_InvalidMachineTypeDesignMachineMessage : EvidenceMessage
    {
		public ITC_InvalidMachineTypeDesignMachineMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.ITC, (ProcessUnitInitTechnicMessageKind.ITC_InvalidMachineTypeDesignMachine), true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "The current machine type 'design' is not valid. Please change the machine type.";

        }

        public ITC_InvalidMachineTypeDesignMachineMessage(IEnumerable<(uint? XPos, uint YPos, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.ITC,ProcessUnitInitTechnicMessageKind.ITC_InvalidMachineTypeDesignMachine,true)
        {
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "The current machine type 'design' is not valid. Please change the machine type.";
        }
    }

    /// <summary>
    /// Reports that commands from the collection clamp control column were ignored because
    /// automatic clamping is enabled in the configuration. It is the only class here that passes
    /// false to the base.
    /// </summary>
    public sealed class ITC_CollectionClampCommandsIgnoredAtAutomaticClampProcessMessage : EvidenceMessage
    {
		public ITC_CollectionClampCommandsIgnoredAtAutomaticClampProcessMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.ITC, (ProcessUnitInitTechnicMessageKind.ITC_CollectionClampCommandsIgnoredAtAutomaticClampProcess), false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Es wurden Befehle der Steuerspalte 'Sammelklemme' ignoriert, da in der Konfiguration automatisches Klemmen aktiviert ist.";

        }

        public ITC_CollectionClampCommandsIgnoredAtAutomaticClampProcessMessage(IEnumerable<(uint? XPos, uint YPos, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.ITC,ProcessUnitInitTechnicMessageKind.ITC_CollectionClampCommandsIgnoredAtAutomaticClampProcess,false)
        {
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Es wurden Befehle der Steuerspalte 'Sammelklemme' ignoriert, da in der Konfiguration automatisches Klemmen aktiviert ist.";
        }
    }

    /// <summary>
    /// Reports that technic processing cannot start because of severe errors during expansion. It
    /// passes the flag true.
    /// </summary>
    public sealed class ITC_TechicProcessingCanNotStartMessage : EvidenceMessage
    {
		public ITC_TechicProcessingCanNotStartMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.ITC, (ProcessUnitInitTechnicMessageKind.ITC_TechicProcessingCanNotStart), true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Die Technikbearbeitung kann nicht gestartet werden, wegen schwerer Fehler beim Expandieren.";

        }

        public ITC_TechicProcessingCanNotStartMessage(IEnumerable<(uint? XPos, uint YPos, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.ITC,ProcessUnitInitTechnicMessageKind.ITC_TechicProcessingCanNotStart,true)
        {
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Die Technikbearbeitung kann nicht gestartet werden, wegen schwerer Fehler beim Expandieren.";
        }
    }
}
