using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages {
    /// <summary>
    /// Represents a message indicating that a Color Arrangement used for multiple knitted 
    /// parts defines fdf colors, technical colors or magazin colors.
    /// </summary>
    public sealed class ECA_MTSYcTechnicAndMagazinColorsNotAllowedMessage : EvidenceMessage {
        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_MTSYcTechnicAndMagazinColorsNotAllowedMessage"/> class.
        /// </summary>
        /// <param name="CaName">The color arrangement name.</param>
        /// <param name="context">The raising context object.</param>
        /// <param name="selectionQuery">Query to the selection whose variant of Color Arrangement is searched for.</param>
        /// <param name="pinPosition">The pin position referencing the cell making use of the unsupported color arrangement.</param>
        public ECA_MTSYcTechnicAndMagazinColorsNotAllowedMessage(string CaName, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_MTSYcTechnicAndMagazinColorsNotAllowed, true) {
            // CaName.ToString() throws on a null name, so the stored CaName is never null.
            AddParameter("CaName", CaName.ToString());
            this.CaName = CaName;

            if (pinPosition != null) {
                // Only a non-null position yields a pin. The column is cast to nullable and no
                // control data kind is attached.
                BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // The text has a single placeholder, matching the one CaName parameter added above.
            DevelopmentMessage = "Ein Ca, das für mehrere Strickteile verwendet werden soll, darf keine Fdf-, Technik- oder Magazin-Farben enthalten. Ca:{0}";

            // The raising object is held weakly, so consumers must handle a target that no longer
            // exists.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_MTSYcTechnicAndMagazinColorsNotAllowedMessage"/> class.
        /// </summary>
        /// <param name="CaName">The color arrangement name.</param>
        /// <param name="context">The raising context object.</param>
        /// <param name="selectionQueryList">Queries to the selections whose variants of Color Arrangement are searched for.</param>
        /// <param name="pinPosition">The pin position referencing the cell making use of the unsupported color arrangement.</param>
        public ECA_MTSYcTechnicAndMagazinColorsNotAllowedMessage(string CaName, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_MTSYcTechnicAndMagazinColorsNotAllowed, true) {
            // A null name throws here before the pin or queries are recorded.
            AddParameter("CaName", CaName.ToString());
            this.CaName = CaName;

            // This overload always adds one pin, because the position cannot be null.
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Ein Ca, das für mehrere Strickteile verwendet werden soll, darf keine Fdf-, Technik- oder Magazin-Farben enthalten. Ca:{0}";

            Context = new WeakReference<object>(context);
            // Queries are appended in enumeration order.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_MTSYcTechnicAndMagazinColorsNotAllowedMessage"/> class.
        /// </summary>
        /// <param name="CaName">The color arrangement name.</param>
        /// <param name="context">The raising context object.</param>
        /// <param name="selectionQueryList">Queries to the selections whose variants of Color Arrangement are searched for.</param>
        /// <param name="pinPositions">The pin positions referencing the cells defining the node making use of the unsupported color arrangement.</param>
        public ECA_MTSYcTechnicAndMagazinColorsNotAllowedMessage(string CaName, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? col, uint row, ControlDataKind? ctrlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_MTSYcTechnicAndMagazinColorsNotAllowed, true) {
            AddParameter("CaName", CaName.ToString());
            this.CaName = CaName;

            DevelopmentMessage = "Ein Ca, das für mehrere Strickteile verwendet werden soll, darf keine Fdf-, Technik- oder Magazin-Farben enthalten. Ca:{0}";

            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if(pinPositions is not null) {
                pinPositions.ForEach(pinPosition => {
                    // Each tuple is kept as given, including a null column or control data kind.
                    BackReferencePins.PinPositions.Add(pinPosition);
                });
            } else {
                // A null sequence empties the pin list, leaving the message without a cell
                // reference.
                BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// Gets the color arrangement name
        /// </summary>
        public string CaName { get; private set; }
    }
}
