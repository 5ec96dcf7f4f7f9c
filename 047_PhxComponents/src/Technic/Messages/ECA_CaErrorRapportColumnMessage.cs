/*
 * Builds the ECA evidence message for a color arrangement where repeating the rapport column
 * cannot be applied, because computing the number of repeats gives a whole number in none of the
 * shaped parts. It carries the CaErrorRapportColumn kind. The arrangement name is its one
 * parameter, filling the {0} placeholder, and is also kept as a property. Each constructor holds
 * the context weakly and records selection queries and pin positions as back-references. The
 * overloads take these as one query with an optional pin, a query list with one pin, or a query
 * list with an optional pin list.
 */
namespace Phx.Components.Technic.Messages
{
    using System;
    using System.Collections.Generic;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;

    public sealed class ECA_CaErrorRapportColumnMessage
        : EvidenceMessage
    {
        /// <summary>
        /// CaName is dereferenced by ToString, so a null name throws. A missing pinPosition leaves
        /// the pins untouched.
        /// </summary>
        public ECA_CaErrorRapportColumnMessage(
            string CaName,
            object context,
            string selectionQuery,
            Data.Position<uint>? pinPosition)
            : base(
                EvidenceMessageKind.ECA,
                ProcessUnitExpandCaMessageKind.ECA_CaErrorRapportColumn,
                true)
        {
            this.AddParameter("CaName", CaName.ToString());

            this.CaName = CaName;
            if (pinPosition.HasValue)
            {
                // The pin is stored as X, Y and a null control kind.
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "Wiederholung der Rapport-Spalte in Color-Arrangement kann nicht angewendet werden! \n" +
                               "Die Berechnung der Anzahl Wiederholungen ergibt in keinem Formteil einen ganzzahligen Wert. \n" +
                               "Ca: {0}";

            // Holding the context weakly means the message does not prevent its collection, so
            // Context may point to nothing later.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// The position cannot be null here, so one pin is always added, followed by each query in
        /// the list.
        /// </summary>
        public ECA_CaErrorRapportColumnMessage(
            string CaName,
            object context,
            IEnumerable<string> selectionQueryList,
            Data.Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.ECA,
                ProcessUnitExpandCaMessageKind.ECA_CaErrorRapportColumn,
                true)
        {
            this.AddParameter("CaName", CaName.ToString());

            this.CaName = CaName;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Wiederholung der Rapport-Spalte in Color-Arrangement kann nicht angewendet werden! \n" +
                               "Die Berechnung der Anzahl Wiederholungen ergibt in keinem Formteil einen ganzzahligen Wert. \n" +
                               "Ca: {0}";

            this.Context = new WeakReference<object>(context);
            selectionQueryList
                .ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Pins come as finished tuples with a nullable X and an optional control kind, and are
        /// appended unchanged.
        /// </summary>
        public ECA_CaErrorRapportColumnMessage(
            string CaName,
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlKind)>? pinPositions)
            : base(
                EvidenceMessageKind.ECA,
                ProcessUnitExpandCaMessageKind.ECA_CaErrorRapportColumn,
                true)
        {
            this.AddParameter("CaName", CaName.ToString());

            this.CaName = CaName;
            this.DevelopmentMessage = "Wiederholung der Rapport-Spalte in Color-Arrangement kann nicht angewendet werden! \n" +
                               "Die Berechnung der Anzahl Wiederholungen ergibt in keinem Formteil einen ganzzahligen Wert. \n" +
                               "Ca: {0}";

            this.Context = new WeakReference<object>(context);
            selectionQueryList
                .ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                pinPositions
                    .ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null pin list clears the pins instead of adding any.
                this.BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// The private setter leaves the constructors as the only place where CaName is assigned.
        /// </summary>
        public string CaName { get; private set; }
    }
}
