using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages {
    /// <summary>
    /// Represents a message that CaWithWarnings was found.
    /// </summary>
    public sealed class ECA_CaWithWarningsMessage : EvidenceMessage {
        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_CaWithWarningsMessage"/> class.
        /// </summary>
        /// <param name="context">The raising context object.</param>
        /// <param name="selectionQuery">Query to the selection whose variant of Color Arrangement is searched for.</param>
        /// <param name="pinPosition">The pin position referencing the cell defining the node making use of the color arrangement.</param>
        public ECA_CaWithWarningsMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_CaWithWarnings, false) {
            // A null position means the message carries no pin. Otherwise the column is cast to
            // nullable and no control data kind is set.
            if (pinPosition != null) {
                BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // The text is fixed, with no placeholder. No parameter is added, since this message
            // names no color arrangement.
            DevelopmentMessage = "Im Muster sind ColorArrangements zugewiesen, die Warnungen enthalten.";

            // The raising object is held weakly and may already be collected when the message is
            // read.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_CaWithWarningsMessage"/> class.
        /// </summary>
        /// <param name="context">The raising context object.</param>
        /// <param name="selectionQueryList">Queries to the selections whose variants of Color Arrangement are searched for.</param>
        /// <param name="pinPosition">The pin position referencing the cell defining the node making use of the color arrangement.</param>
        public ECA_CaWithWarningsMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_CaWithWarnings, false) {
            // This overload always adds one pin.
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Im Muster sind ColorArrangements zugewiesen, die Warnungen enthalten.";

            Context = new WeakReference<object>(context);
            // Queries are appended in the order the sequence yields them.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_CaWithWarningsMessage"/> class.
        /// </summary>
        /// <param name="context">The raising context object.</param>
        /// <param name="selectionQueryList">Queries to the selections whose variants of Color Arrangement are searched for.</param>
        /// <param name="pinPositions">The pin positions referencing the cells defining the node making use of the color arrangement.</param>
        public ECA_CaWithWarningsMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? col, uint row, ControlDataKind? ctrlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_CaWithWarnings, false) {

            DevelopmentMessage = "Im Muster sind ColorArrangements zugewiesen, die Warnungen enthalten.";

            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if(pinPositions is not null) {
                pinPositions.ForEach(pinPosition => {
                    // Tuples pass through as given, so a null column or control data kind is kept.
                    BackReferencePins.PinPositions.Add(pinPosition);
                });
            } else {
                // Without positions, the pin list is emptied and the message points at no cell.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
