using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages {
    /// <summary>
    /// Represents a message indicating that there is a conflicting machine length in a JAC module.
    /// </summary>
    public sealed class ECA_JacWithConflictingMLMessage : EvidenceMessage {
        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_JacWithConflictingMLMessage"/> class.
        /// </summary>
        /// <param name="context">The raising context object.</param>
        /// <param name="selectionQuery">Query to the selection whose variant of Color Arrangement is searched for.</param>
        /// <param name="pinPosition">The pin position referencing the cell defining the node making use of the color arrangement.</param>
        public ECA_JacWithConflictingMLMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_JacWithConflictingML, false) {
            // Only a non-null position adds a back reference. Its column is cast to nullable and
            // its control data kind is left null.
            if (pinPosition != null) {
                BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // This message has no CaName. The text has no placeholder, and no parameter is added
            // to fill one.
            DevelopmentMessage = "Es gibt einen Konflikt bei der Maschenlänge. Diese ist im CA vorhanden und soll auch vom Modul verwendet werden. Es wird die Maschenlänge vom Modul verwendet.";

            // The reference is weak, so the raising object can be collected while the message is
            // still listed. Consumers must handle a missing target.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_JacWithConflictingMLMessage"/> class.
        /// </summary>
        /// <param name="context">The raising context object.</param>
        /// <param name="selectionQueryList">Queries to the selections whose variants of Color Arrangement are searched for.</param>
        /// <param name="pinPosition">The pin position referencing the cell defining the node making use of the color arrangement.</param>
        public ECA_JacWithConflictingMLMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_JacWithConflictingML, false) {
            // Exactly one pin is always recorded, because the position is not nullable in this
            // overload.
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Es gibt einen Konflikt bei der Maschenlänge. Diese ist im CA vorhanden und soll auch vom Modul verwendet werden. Es wird die Maschenlänge vom Modul verwendet.";

            Context = new WeakReference<object>(context);
            // Each query is appended in enumeration order.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_JacWithConflictingMLMessage"/> class.
        /// </summary>
        /// <param name="context">The raising context object.</param>
        /// <param name="selectionQueryList">Queries to the selections whose variants of Color Arrangement are searched for.</param>
        /// <param name="pinPositions">The pin positions referencing the cells defining the node making use of the color arrangement.</param>
        public ECA_JacWithConflictingMLMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? col, uint row, ControlDataKind? ctrlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_JacWithConflictingML, false) {

            DevelopmentMessage = "Es gibt einen Konflikt bei der Maschenlänge. Diese ist im CA vorhanden und soll auch vom Modul verwendet werden. Es wird die Maschenlänge vom Modul verwendet.";

            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if(pinPositions is not null) {
                pinPositions.ForEach(pinPosition => {
                    // Each tuple keeps its own column and control data kind, including nulls.
                    BackReferencePins.PinPositions.Add(pinPosition);
                });
            } else {
                // A null sequence empties the pin list, leaving no cell reference for
                // back-navigation.
                BackReferencePins.PinPositions.Clear();
            }

        }
    }
}
