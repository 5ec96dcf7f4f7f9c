/*
 * Builds the ECA evidence message for one case: bind-off in a color arrangement cannot be applied
 * because the width in the pattern does not fit the offset of the repeat range. Each of the three
 * constructors records the arrangement name and column in two forms, as string parameters and as
 * typed properties. Each also sets a format text whose {0} and {1} placeholders follow the order
 * in which CaName and CaColumn are added. Back-references go into two lists: selection queries for
 * the state, and pin positions. The constructors differ only in how these arrive: one query with
 * an optional pin, a query list with one required pin, or a query list with an optional list of
 * pins.
 */
namespace Phx.Components.Technic.Messages
{
    using System;
    using System.Collections.Generic;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;

    public sealed class ECA_BindOffWidthInPatternDependsOnXOffsetMessage
        : EvidenceMessage
    {
        /// <summary>
        /// CaName must not be null, because ToString is called on it. CaColumn is stored twice, for
        /// example 12 becomes the parameter text "12" and the int property 12. A null pinPosition
        /// adds no pin.
        /// </summary>
        public ECA_BindOffWidthInPatternDependsOnXOffsetMessage(
            string CaName,
            int CaColumn,
            object context,
            string selectionQuery,
            Data.Position<uint>? pinPosition)
            : base(
                EvidenceMessageKind.ECA,
                ProcessUnitExpandCaMessageKind.ECA_BindOffWidthInPatternDependsOnXOffset,
                true)
        {
            this.AddParameter("CaName", CaName.ToString());
            this.AddParameter("CaColumn", CaColumn.ToString());

            this.CaName = CaName;
            this.CaColumn = CaColumn;
            if (pinPosition.HasValue)
            {
                // The position becomes a tuple whose control kind is left null, because a Position
                // carries only X and Y.
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "Abketteln in Color-Arrangement kann nicht angewendet werden! \n" +
                               "Breite im Muster muss zum Offset des Wiederholbereiches passen! \n" +
                               "Ca:{0}, Spalte im Ca: {1}";

            // A weak reference does not keep the context alive, so anyone reading Context later
            // must allow for the target having been collected.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// The position is not nullable here, so this form always adds exactly one pin, plus every
        /// query in the list.
        /// </summary>
        public ECA_BindOffWidthInPatternDependsOnXOffsetMessage(
            string CaName,
            int CaColumn,
            object context,
            IEnumerable<string> selectionQueryList,
            Data.Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.ECA,
                ProcessUnitExpandCaMessageKind.ECA_BindOffWidthInPatternDependsOnXOffset,
                true)
        {
            this.AddParameter("CaName", CaName.ToString());
            this.AddParameter("CaColumn", CaColumn.ToString());

            this.CaName = CaName;
            this.CaColumn = CaColumn;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Abketteln in Color-Arrangement kann nicht angewendet werden! \n" +
                               "Breite im Muster muss zum Offset des Wiederholbereiches passen! \n" +
                               "Ca:{0}, Spalte im Ca: {1}";

            this.Context = new WeakReference<object>(context);
            // Each query is appended in turn by the extension ForEach, so an empty list leaves the
            // selection back-references without entries from this call.
            selectionQueryList
                .ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// This form takes pins that may already carry an X of null or a control kind, and adds
        /// them unchanged.
        /// </summary>
        public ECA_BindOffWidthInPatternDependsOnXOffsetMessage(
            string CaName,
            int CaColumn,
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlKind)>? pinPositions)
            : base(
                EvidenceMessageKind.ECA,
                ProcessUnitExpandCaMessageKind.ECA_BindOffWidthInPatternDependsOnXOffset,
                true)
        {
            this.AddParameter("CaName", CaName.ToString());
            this.AddParameter("CaColumn", CaColumn.ToString());

            this.CaName = CaName;
            this.CaColumn = CaColumn;
            this.DevelopmentMessage = "Abketteln in Color-Arrangement kann nicht angewendet werden! \n" +
                               "Breite im Muster muss zum Offset des Wiederholbereiches passen! \n" +
                               "Ca:{0}, Spalte im Ca: {1}";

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
                // A null pin list clears the pins instead of adding any, so the message ends up
                // with no pin back-references.
                this.BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// Both properties have private setters, so only the constructors assign them and callers
        /// can only read them.
        /// </summary>
        public string CaName { get; private set; }

        public int CaColumn { get; private set; }
    }
}
