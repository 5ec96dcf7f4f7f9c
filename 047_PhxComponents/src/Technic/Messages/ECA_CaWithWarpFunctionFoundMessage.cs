using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages {
    /// <summary>
    /// Represents a message indicating that a color arrangement with warp knit thread support was found
    /// </summary>
    public sealed class ECA_CaWithWarpFunctionFoundMessage : EvidenceMessage {
        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_CaWithWarpFunctionFoundMessage"/> class.
        /// </summary>
        /// <param name="CaName">The color arrangement name.</param>
        /// <param name="context">The raising context object.</param>
        /// <param name="selectionQuery">Query to the selection whose variant of Color Arrangement is searched for.</param>
        /// <param name="pinPosition">The pin position referencing the cell making use of the unsupported color arrangement.</param>
        public ECA_CaWithWarpFunctionFoundMessage(string CaName, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_CaWithWarpFunctionFound, true) {
            // ToString() on a null name throws, so CaName is never null once the message exists.
            AddParameter("CaName", CaName.ToString());
            this.CaName = CaName;

            if (pinPosition != null) {
                // A null position adds no pin. Otherwise the column is cast to nullable and the
                // control data kind stays null.
                BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // The placeholder after "Ca:" is the only one, matching the single CaName parameter.
            DevelopmentMessage = "Es wurde ein Ca mit Kettfaden-Unterstützung gefunden. Dieses kann mit der aktuellen Maschine nicht behandelt werden\nCa:{0}";

            // The raising object is referenced weakly and may be gone when the message is shown.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_CaWithWarpFunctionFoundMessage"/> class.
        /// </summary>
        /// <param name="CaName">The color arrangement name.</param>
        /// <param name="context">The raising context object.</param>
        /// <param name="selectionQueryList">Query to the selections whose variants of Color Arrangement is searched for.</param>
        /// <param name="pinPosition">The pin position referencing the cell making use of the unsupported color arrangement.</param>
        public ECA_CaWithWarpFunctionFoundMessage(string CaName, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_CaWithWarpFunctionFound, true) {
            // A null name fails here before the pin and queries are recorded.
            AddParameter("CaName", CaName.ToString());
            this.CaName = CaName;

            // This overload always records one pin, since the position is required.
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Es wurde ein Ca mit Kettfaden-Unterstützung gefunden. Dieses kann mit der aktuellen Maschine nicht behandelt werden\nCa:{0}";

            Context = new WeakReference<object>(context);
            // Queries are appended in enumeration order.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_CaWithWarpFunctionFoundMessage"/> class.
        /// </summary>
        /// <param name="CaName">The color arrangement name.</param>
        /// <param name="context">The raising context object.</param>
        /// <param name="selectionQueryList">Queries to the selections whose variant of Color Arrangements are searched for.</param>
        /// <param name="pinPositions">The pin positions referencing the cells making use of the unsupported color arrangement.</param>
        public ECA_CaWithWarpFunctionFoundMessage(string CaName, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? col, uint row, ControlDataKind? ctrlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_CaWithWarpFunctionFound, true) {
            AddParameter("CaName", CaName.ToString());
            this.CaName = CaName;

            DevelopmentMessage = "Es wurde ein Ca mit Kettfaden-Unterstützung gefunden. Dieses kann mit der aktuellen Maschine nicht behandelt werden\nCa:{0}";

            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if(pinPositions is not null) {
                pinPositions.ForEach(pinPosition => {
                    // Each tuple is kept as passed, so its column and control data kind may be
                    // null.
                    BackReferencePins.PinPositions.Add(pinPosition);
                });
            } else {
                // A null sequence clears the pins, so the message points at no cell.
                BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// Gets the color arrangement name
        /// </summary>
        public string CaName { get; private set; }
    }
}
