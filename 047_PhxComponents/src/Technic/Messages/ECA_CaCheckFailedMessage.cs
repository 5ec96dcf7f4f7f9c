/*
 * Builds the ECA evidence message stating that a named color arrangement is invalid. It carries
 * the CaCheckFailed kind. Its only data is the arrangement name, kept as a string parameter that
 * fills the single {0} placeholder and as a read-only property. Each constructor also holds the
 * context weakly and attaches selection queries and pin positions as back-references. The
 * overloads take one query with an optional pin, a query list with one pin, or a query list with
 * an optional pin list.
 */
namespace Phx.Components.Technic.Messages
{
    using System;
    using System.Collections.Generic;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;

    public sealed class ECA_CaCheckFailedMessage
        : EvidenceMessage
    {
        /// <summary>
        /// CaName must be non-null because ToString is called on it. A pin is added only when
        /// pinPosition has a value.
        /// </summary>
        public ECA_CaCheckFailedMessage(
            string CaName,
            object context,
            string selectionQuery,
            Data.Position<uint>? pinPosition)
            : base(
                EvidenceMessageKind.ECA,
                ProcessUnitExpandCaMessageKind.ECA_CaCheckFailed,
                true)
        {
            this.AddParameter("CaName", CaName.ToString());

            this.CaName = CaName;
            if (pinPosition.HasValue)
            {
                // The control kind in the tuple is left null.
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "Color Arrangement '{0}' is invalid!";

            // The weak reference lets the context be collected even while this message is kept.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// This overload always adds one pin and all queries from the list.
        /// </summary>
        public ECA_CaCheckFailedMessage(
            string CaName,
            object context,
            IEnumerable<string> selectionQueryList,
            Data.Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.ECA,
                ProcessUnitExpandCaMessageKind.ECA_CaCheckFailed,
                true)
        {
            this.AddParameter("CaName", CaName.ToString());

            this.CaName = CaName;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Color Arrangement '{0}' is invalid!";

            this.Context = new WeakReference<object>(context);
            selectionQueryList
                .ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Pin tuples are added as given, including any null X or control kind.
        /// </summary>
        public ECA_CaCheckFailedMessage(
            string CaName,
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlKind)>? pinPositions)
            : base(
                EvidenceMessageKind.ECA,
                ProcessUnitExpandCaMessageKind.ECA_CaCheckFailed,
                true)
        {
            this.AddParameter("CaName", CaName.ToString());

            this.CaName = CaName;
            this.DevelopmentMessage = "Color Arrangement '{0}' is invalid!";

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
                // A null pin list clears the pins, so no pin back-reference remains.
                this.BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// The name is set only by the constructors, since its setter is private.
        /// </summary>
        public string CaName { get; private set; }
    }
}
