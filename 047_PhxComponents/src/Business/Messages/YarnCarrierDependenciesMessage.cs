using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    /// Melding für MstChange, Fadenführer wurden ins Magazin geschoben.
    /// </summary>
    public sealed class YCD_YarnCarrierMovedToMagazineMessage : EvidenceMessage
    {
        #region Constructor

        /// <inheritdoc cref="YCD_YarnCarrierMovedToMagazineMessage"/>
        /// <param name="pinPosition">Rod,X,Y,Jack Koordinate (0, 0, 0, 0) für Modul</param>
        public YCD_YarnCarrierMovedToMagazineMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCD, YarnCarrierDependenciesMessageKind.YCD_YarnCarrierMovedToMagazine, false)
        {
            // Only X and Y are kept, as one pin with no control data kind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Für die ausgewählte Maschine bzw. deren Konfiguration sind ungültige Fadenführerpositionen vorhanden. Die Fadenführer werden ins Magazin geschoben.";
        }

        /// <inheritdoc cref="YCD_YarnCarrierMovedToMagazineMessage"/>
        /// <param name="pinPositions">Tupel (X, Y, ControlDataKind)</param>
        public YCD_YarnCarrierMovedToMagazineMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.YCD, YarnCarrierDependenciesMessageKind.YCD_YarnCarrierMovedToMagazine, false)
        {
            // A non-null sequence is appended as given. An empty one adds no pins.
            if (pinPositions != null)
            {
                pinPositions.ForEach(BackReferencePins.PinPositions.Add);
            }
            else
            {
                // Null clears the pin list.
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Für die ausgewählte Maschine bzw. deren Konfiguration sind ungültige Fadenführerpositionen vorhanden. Die Fadenführer werden ins Magazin geschoben.";
        }

        #endregion
        #region Parameters
        #endregion
    }

    /// <summary>
    /// Melding für MC-Änderung bzw. Wechsel der Fadenführerdaten für eine ungültige FF auf eine andere.
    /// </summary>
    public sealed class YCD_ChangeMcYarnCarrierCheckMessage : EvidenceMessage
    {
        #region Constructor

        /// <inheritdoc cref="YCD_ChangeMcYarnCarrierCheckMessage"/>
        /// <param name="YarnCarrier">Fadenführer Name der die ungültig ist.</param>
        /// <param name="Machine">Maschine für die der FF ungültig ist.</param>
        /// <param name="pinPosition">Rod,X,Y,Jack Koordinate (0, 0, 0, 0) für Modul</param>
        public YCD_ChangeMcYarnCarrierCheckMessage(string YarnCarrier, string Machine, Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCD, YarnCarrierDependenciesMessageKind.YCD_ChangeMcYarnCarrierCheck, false)
        {
            // The carrier name is added first, for {0}, and the machine second, for {1}.
            // Reordering these calls swaps the names in the text.
            AddParameter(nameof(YarnCarrier), YarnCarrier.ToString());
            AddParameter(nameof(Machine), Machine.ToString());
            this.YarnCarrier = YarnCarrier;
            this.Machine = Machine;
            // Exactly one pin is added, with a null control data kind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Fadenführer {0} ist für Maschine {1} ungültig! Wechsel abgebrochen.";
        }

        /// <inheritdoc cref="YCD_ChangeMcYarnCarrierCheckMessage.YCD_ChangeMcYarnCarrierCheckMessage(string, string, Position{uint})"/>
        /// <param name="pinPositions">Tupel (X, Y, ControlDataKind)</param>
        public YCD_ChangeMcYarnCarrierCheckMessage(string YarnCarrier, string Machine, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.YCD, YarnCarrierDependenciesMessageKind.YCD_ChangeMcYarnCarrierCheck, false)
        {
            // The call order must follow the template placeholders: the carrier fills {0} and the
            // machine fills {1}.
            AddParameter(nameof(YarnCarrier), YarnCarrier.ToString());
            AddParameter(nameof(Machine), Machine.ToString());
            this.YarnCarrier = YarnCarrier;
            this.Machine = Machine;
            // A non-null sequence is appended with its control data kinds kept.
            if (pinPositions != null)
            {
                pinPositions.ForEach(BackReferencePins.PinPositions.Add);
            }
            else
            {
                // A null sequence clears the pins, so the message offers no pin navigation.
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Fadenführer {0} ist für Maschine {1} ungültig! Wechsel abgebrochen.";
        }

        #endregion
        #region Parameters

        /// <summary>
        /// Gets the name of carrier that is invalid.
        /// </summary>
        /// <value>
        /// The name of carrier that is invalid.
        /// </value>
        public string YarnCarrier { get; private set; }

        /// <summary>
        /// Gets the name of machine in which the carrier is invalid.
        /// </summary>
        /// <value>
        /// The name of machine in which the carrier is invalid.
        /// </value>
        public string Machine { get; private set; }

        #endregion
    }
}
