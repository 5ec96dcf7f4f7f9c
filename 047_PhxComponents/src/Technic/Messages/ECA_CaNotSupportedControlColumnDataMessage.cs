using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages {
    /// <summary>
    /// Represents a message indicating that not supported control column data was found.
    /// </summary>
    public sealed class ECA_CaNotSupportedControlColumnDataMessage : EvidenceMessage {
        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_CaNotSupportedControlColumnDataMessage"/> class.
        /// </summary>
        /// <param name="CaName">The color arrangement name.</param>
        /// <param name="pinPosition">The pin position referencing the cell making use of the unsupported color arrangement.</param>
        public ECA_CaNotSupportedControlColumnDataMessage(string CaName, Position<uint> pinPosition)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_CaNotSupportedControlColumnData, true) {
            // A null name throws on ToString() before the pin is added.
            AddParameter("CaName", CaName.ToString());
            this.CaName = CaName;

            // Exactly one pin is always recorded, with the column made nullable and no control
            // data kind.
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));

            // This class sets neither a context nor selection queries. Only the pins refer back to
            // the pattern.
            DevelopmentMessage = "Ca enthält nicht unterstützte Steuerspaltendaten\nCa: {0}";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_CaNotSupportedControlColumnDataMessage"/> class.
        /// </summary>
        /// <param name="CaName">The color arrangement name.</param>
        /// <param name="pinPositions">The pin positions referencing the cells defining the node making use of the unsupported color arrangement.</param>
        public ECA_CaNotSupportedControlColumnDataMessage(string CaName, IEnumerable<(uint? col, uint row, ControlDataKind? ctrlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_CaNotSupportedControlColumnData, true) {

            AddParameter("CaName", CaName.ToString());
            this.CaName = CaName;

            if(pinPositions is not null) {
                pinPositions.ForEach(pinPosition => {
                    // Tuples are added as given, keeping any null column or control data kind.
                    BackReferencePins.PinPositions.Add(pinPosition);
                });
            } else {
                // With a null sequence the pin list is emptied, leaving the message with no back
                // reference at all.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = "Ca enthält nicht unterstützte Steuerspaltendaten\nCa: {0}";
        }

        /// <summary>
        /// Gets the color arrangement name
        /// </summary>
        public string CaName { get; private set; }
    }
}
