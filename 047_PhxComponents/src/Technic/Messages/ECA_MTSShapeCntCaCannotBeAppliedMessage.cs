using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages {
    /// <summary>
    /// Represents a message indicating that the ca cannot be applied for the amount of knitted parts.
    /// </summary>
    public sealed class ECA_MTSShapeCntCaCannotBeAppliedMessage : EvidenceMessage {
        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_MTSShapeCntCaCannotBeAppliedMessage"/> class.
        /// </summary>
        /// <param name="CaName">The color arrangement name.</param>
        /// <param name="context">The raising context object.</param>
        /// <param name="selectionQuery">Query to the selection whose variant of Color Arrangement is searched for.</param>
        /// <param name="pinPosition">The pin position referencing the cell making use of the color arrangement in its definition.</param>
        public ECA_MTSShapeCntCaCannotBeAppliedMessage(string CaName, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_MTSShapeCntCaCannotBeApplied, true) {
            // Calling ToString() on the name makes a null CaName throw at this point.
            AddParameter("CaName", CaName.ToString());
            this.CaName = CaName;

            if (pinPosition != null) {
                // The pin is recorded only for a non-null position. Its control data kind is left
                // null.
                BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // One placeholder, filled by the CaName parameter, which is the only one this class
            // adds.
            DevelopmentMessage = "Ca kann nicht für benötigte Anzahl Strickteile angepasst werden. Ca:{0}";

            // A weak reference lets the raising object be collected independently of the message.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_MTSShapeCntCaCannotBeAppliedMessage"/> class.
        /// </summary>
        /// <param name="CaName">The color arrangement name.</param>
        /// <param name="context">The raising context object.</param>
        /// <param name="selectionQueryList">Queries to the selections whose variants of Color Arrangement are searched for.</param>
        /// <param name="pinPosition">The pin position referencing the cell making use of the color arrangement in its definition.</param>
        public ECA_MTSShapeCntCaCannotBeAppliedMessage(string CaName, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_MTSShapeCntCaCannotBeApplied, true) {
            // A null name throws here, before anything else is recorded.
            AddParameter("CaName", CaName.ToString());
            this.CaName = CaName;

            // A non-nullable position means exactly one pin is always added.
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Ca kann nicht für benötigte Anzahl Strickteile angepasst werden. Ca:{0}";

            Context = new WeakReference<object>(context);
            // Each query is added in the order the sequence yields it.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_MTSShapeCntCaCannotBeAppliedMessage"/> class.
        /// </summary>
        /// <param name="CaName">The color arrangement name.</param>
        /// <param name="context">The raising context object.</param>
        /// <param name="selectionQueryList">Queries to the selections whose variants of Color Arrangement are searched for.</param>
        /// <param name="pinPositions">The pin positions referencing the cells defining the node making use of the color arrangement.</param>
        public ECA_MTSShapeCntCaCannotBeAppliedMessage(string CaName, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? col, uint row, ControlDataKind? ctrlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_MTSShapeCntCaCannotBeApplied, true) {
            AddParameter("CaName", CaName.ToString());
            this.CaName = CaName;

            DevelopmentMessage = "Ca kann nicht für benötigte Anzahl Strickteile angepasst werden. Ca:{0}";

            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if(pinPositions is not null) {
                pinPositions.ForEach(pinPosition => {
                    // Tuples are stored unchanged, so a null column or control data kind survives.
                    BackReferencePins.PinPositions.Add(pinPosition);
                });
            } else {
                // Without positions, the pin list is emptied and no cell can be navigated to.
                BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// Gets the color arrangement name
        /// </summary>
        public string CaName { get; private set; }
    }
}
