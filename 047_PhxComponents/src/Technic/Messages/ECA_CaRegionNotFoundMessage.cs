using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages {
    /// <summary>
    /// Represents a message indicating that a color arrangement could not be found.
    /// </summary>
    public sealed class ECA_CaRegionNotFoundMessage : EvidenceMessage {
        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_CaRegionNotFoundMessage"/> class.
        /// </summary>
        /// <param name="CaName">The color arrangement name.</param>
        /// <param name="context">The object that raised the message.</param>
        /// <param name="selectionQuery">Query to the selection whose variant of Color Arrangement is searched for.</param>
        /// <param name="pinPosition">The pin position referencing the cell defining the node making use of the unfound color arrangement</param>
        public ECA_CaRegionNotFoundMessage(string CaName, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_CaRegionNotFound, true) {
            // CaName.ToString() dereferences the name, so a null name throws here before anything
            // is recorded. CaName is therefore never null on a constructed message.
            AddParameter("CaName", CaName.ToString());
            this.CaName = CaName;

            if (pinPosition != null) {
                // The column is cast to fit the tuple's nullable column slot. The control data
                // kind stays null because a plain position carries none. A null pinPosition leaves
                // this message without any pin.
                BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // The template has one placeholder, and CaName is the only parameter this class adds.
            DevelopmentMessage = "Variant of Color Arrangement '{0}' not found!";

            // The raising object is held weakly so the message does not keep it alive. Readers
            // must expect the target to be gone.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_CaRegionNotFoundMessage"/> class.
        /// </summary>
        /// <param name="CaName">The color arrangement name.</param>
        /// <param name="context">The object that raised the message.</param>
        /// <param name="selectionQueryList">Query to the selections whose variants of Color Arrangement are searched for.</param>
        /// <param name="pinPosition">The pin position referencing the cell defining the node making use of the unfound color arrangement.</param>
        public ECA_CaRegionNotFoundMessage(string CaName, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_CaRegionNotFound, true) {
            AddParameter("CaName", CaName.ToString());
            this.CaName = CaName;

            // This overload always records exactly one pin, since the position is not nullable.
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Variant of Color Arrangement '{0}' not found!";

            Context = new WeakReference<object>(context);
            // Queries are added in the order the sequence yields them.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_CaRegionNotFoundMessage"/> class.
        /// </summary>
        /// <param name="CaName">The color arrangement name.</param>
        /// <param name="context">The object that raised the message.</param>
        /// <param name="selectionQueryList">Queries to the selections whose variants of Color Arrangement are searched for.</param>
        /// <param name="pinPositions">The pin positions referencing the cells defining the node making use of the unfound color arrangement.</param>
        public ECA_CaRegionNotFoundMessage(string CaName, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? col, uint row, ControlDataKind? ctrlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_CaRegionNotFound, true) {
            AddParameter("CaName", CaName.ToString());
            this.CaName = CaName;

            DevelopmentMessage = "Variant of Color Arrangement '{0}' not found!";

            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if(pinPositions is not null) {
                pinPositions.ForEach(pinPosition => {
                    // Tuples are stored unchanged, so column and control data kind may be null
                    // here, unlike in the position-based overloads.
                    BackReferencePins.PinPositions.Add(pinPosition);
                });
            } else {
                // With no positions given, the pin list is emptied, so the message offers no cell
                // to navigate back to.
                BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// Gets the color arrangement name
        /// </summary>
        public string CaName { get; private set; }
    }
}
