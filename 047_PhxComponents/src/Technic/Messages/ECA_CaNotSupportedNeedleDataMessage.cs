using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages {
    /// <summary>
    /// Represents a message indicating that not supported needle data was found
    /// </summary>
    public sealed class ECA_CaNotSupportedNeedleDataMessage : EvidenceMessage {
        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_CaNotSupportedNeedleDataMessage"/> class.
        /// </summary>
        /// <param name="CaName">The color arrangement name.</param>
        /// <param name="context">The raising context object.</param>
        /// <param name="selectionQuery">Query to the selection whose variant of Color Arrangement is searched for.</param>
        /// <param name="pinPosition">The pin position referencing the cell making use of the unsupported color arrangement.</param>
        public ECA_CaNotSupportedNeedleDataMessage(string CaName, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_CaNotSupportedNeedleData, true) {
            // Calling ToString() on a null name throws, so CaName is guaranteed non-null after
            // construction.
            AddParameter("CaName", CaName.ToString());
            this.CaName = CaName;

            if (pinPosition != null) {
                // The pin is optional. When present, the column is cast to fit the nullable slot
                // and the control data kind is null.
                BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            // The single placeholder matches CaName, which is the only parameter added.
            DevelopmentMessage = "Ca enthält nicht unterstützte Nadeldaten\nCa: {0}";

            // A weak reference avoids keeping the raising object alive through the message.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_CaNotSupportedNeedleDataMessage"/> class.
        /// </summary>
        /// <param name="CaName">The color arrangement name.</param>
        /// <param name="context">The raising context object.</param>
        /// <param name="selectionQueryList">Queries to the selections whose variants of Color Arrangement are searched for.</param>
        /// <param name="pinPosition">The pin position referencing the cell making use of the unsupported color arrangement.</param>
        public ECA_CaNotSupportedNeedleDataMessage(string CaName, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_CaNotSupportedNeedleData, true) {

            // A null name throws here, before any pin or query is recorded.
            AddParameter("CaName", CaName.ToString());
            this.CaName = CaName;

            // The position is not nullable here, so exactly one pin is always added.
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Ca enthält nicht unterstützte Nadeldaten\nCa: {0}";

            Context = new WeakReference<object>(context);
            // Queries keep their enumeration order.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ECA_CaNotSupportedNeedleDataMessage"/> class.
        /// </summary>
        /// <param name="CaName">The color arrangement name.</param>
        /// <param name="context">The raising context object.</param>
        /// <param name="selectionQueryList">Queries to the selections whose variants of Color Arrangement are searched for.</param>
        /// <param name="pinPositions">The pin positions referencing the cells defining the node making use of the unsupported color arrangement.</param>
        public ECA_CaNotSupportedNeedleDataMessage(string CaName, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? col, uint row, ControlDataKind? ctrlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.ECA, ProcessUnitExpandCaMessageKind.ECA_CaNotSupportedNeedleData, true) {

            AddParameter("CaName", CaName.ToString());
            this.CaName = CaName;

            DevelopmentMessage = "Ca enthält nicht unterstützte Nadeldaten\nCa: {0}";

            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if(pinPositions is not null) {
                pinPositions.ForEach(pinPosition => {
                    // Stored unchanged, each tuple can carry a null column and its own control
                    // data kind.
                    BackReferencePins.PinPositions.Add(pinPosition);
                });
            } else {
                // A null sequence empties the pin list, so no cell is offered for back-navigation.
                BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// Gets the color arrangement name
        /// </summary>
        public string CaName { get; private set; }
    }
}
