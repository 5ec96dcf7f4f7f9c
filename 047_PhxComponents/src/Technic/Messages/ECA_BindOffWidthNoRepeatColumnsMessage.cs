/*
 * Builds the ECA evidence message for a color arrangement where bind-off cannot be applied because
 * the segment contains no repeat columns. It carries the NoRepeatColumns kind. Each constructor
 * adds CaName and CaColumn as string parameters, in the order that matches the {0} and {1}
 * placeholders of the format text, and keeps them as read-only properties. Each stores the context
 * behind a weak reference and fills the back-reference lists of selection queries and pins. The
 * three overloads accept those back-references as a single query with an optional pin, a query
 * list with one pin, or a query list with an optional pin list.
 */
namespace Phx.Components.Technic.Messages
{
    using System;
    using System.Collections.Generic;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;

    public sealed class ECA_BindOffWidthNoRepeatColumnsMessage
        : EvidenceMessage
    {
        /// <summary>
        /// A null CaName throws at the ToString call. An empty pinPosition just skips the pin.
        /// </summary>
        public ECA_BindOffWidthNoRepeatColumnsMessage(
            string CaName,
            int CaColumn,
            object context,
            string selectionQuery,
            Data.Position<uint>? pinPosition)
            : base(
                EvidenceMessageKind.ECA,
                ProcessUnitExpandCaMessageKind.ECA_BindOffWidthNoRepeatColumns,
                true)
        {
            this.AddParameter("CaName", CaName.ToString());
            this.AddParameter("CaColumn", CaColumn.ToString());

            this.CaName = CaName;
            this.CaColumn = CaColumn;
            if (pinPosition.HasValue)
            {
                // The control kind in the tuple is null, because the position supplies only
                // coordinates.
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "Abketteln in Color-Arrangement kann nicht angewendet werden!\n" +
                               "Segment enthält keine Wiederholspalten! \nCa:{0}, Spalte im Ca: {1}";

            // The context is referenced weakly, so the message never keeps it alive by itself.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Here the pin is mandatory, so exactly one is added, together with every query in the
        /// list.
        /// </summary>
        public ECA_BindOffWidthNoRepeatColumnsMessage(
            string CaName,
            int CaColumn,
            object context,
            IEnumerable<string> selectionQueryList,
            Data.Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.ECA,
                ProcessUnitExpandCaMessageKind.ECA_BindOffWidthNoRepeatColumns,
                true)
        {
            this.AddParameter("CaName", CaName.ToString());
            this.AddParameter("CaColumn", CaColumn.ToString());

            this.CaName = CaName;
            this.CaColumn = CaColumn;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Abketteln in Color-Arrangement kann nicht angewendet werden!\n" +
                               "Segment enthält keine Wiederholspalten! \nCa:{0}, Spalte im Ca: {1}";

            this.Context = new WeakReference<object>(context);
            // The queries are appended in the list's order, one call per query.
            selectionQueryList
                .ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Ready-made pin tuples, each possibly with a null X and an optional control kind, are
        /// added without change.
        /// </summary>
        public ECA_BindOffWidthNoRepeatColumnsMessage(
            string CaName,
            int CaColumn,
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlKind)>? pinPositions)
            : base(
                EvidenceMessageKind.ECA,
                ProcessUnitExpandCaMessageKind.ECA_BindOffWidthNoRepeatColumns,
                true)
        {
            this.AddParameter("CaName", CaName.ToString());
            this.AddParameter("CaColumn", CaColumn.ToString());

            this.CaName = CaName;
            this.CaColumn = CaColumn;
            this.DevelopmentMessage = "Abketteln in Color-Arrangement kann nicht angewendet werden!\n" +
                               "Segment enthält keine Wiederholspalten! \nCa:{0}, Spalte im Ca: {1}";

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
                // A null pin list empties the pins rather than adding any.
                this.BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// The properties are assigned only inside the constructors, because their setters are
        /// private.
        /// </summary>
        public string CaName { get; private set; }

        public int CaColumn { get; private set; }
    }
}
